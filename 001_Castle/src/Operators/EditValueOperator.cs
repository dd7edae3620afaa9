/*
 * Opens a small popup for editing the value of a text control that was clicked, and records an
 * event when the value changed. A parameterless instance acts as a factory: valid and create find
 * the window under the mouse position in the top window. When that window is a cuiTextControl,
 * create returns a new operator bound to the event and the control. begin builds and shows the
 * popup, the Done button calls end, and end compares the value and tears the popup down.
 */
using Castle;
using Castle.Generics;

using UnityEngine;

using System;

namespace Castle.Operators
{
    public class EditValueOperator : WindowOperator, Operator
    {
        String originalRawValue = null;
        cuiWindow topWindow = null;
        protected cuiMouseEvent ev;
        protected cuiTextControl textControl;

        public EditValueOperator()
        {}

        public EditValueOperator(cuiMouseEvent ev, cuiTextControl textControl)
        {
            this.ev = ev;
            this.textControl = textControl;
        }

        /// <summary>
        /// Only mouse events qualify, since the target window is found from the event position.
        /// </summary>
        public bool valid(cuiInputEvent ev)
        {
            if (ev is cuiMouseEvent)
            {
                cuiMouseEvent mouseEvent = (cuiMouseEvent)ev;
                cuiWindow window = cuiWindowManager_Unity.get().getTopWindow().getWindowByFocus(mouseEvent.Pos);
                return valid(ev, window);
            }
            return false;
        }

        public bool valid(cuiInputEvent ev, cuiWindow window)
        {
            return window is cuiTextControl;
        }

        public Operator create(cuiInputEvent ev)
        {
            if (ev is cuiMouseEvent)
            {
                cuiMouseEvent mouseEvent = (cuiMouseEvent)ev;
                cuiWindow window = cuiWindowManager_Unity.get().getTopWindow().getWindowByFocus(mouseEvent.Pos);
                return create(ev, window);
            }
            return null;
        }

        public WindowOperator create(cuiInputEvent ev, cuiWindow target)
        {
            if (ev is cuiMouseEvent && target is cuiTextControl)
            {
                return new EditValueOperator((cuiMouseEvent)ev, (cuiTextControl)target);
            }
            return null;
        }

        public string Title
        {
            get{ return "Edit Value";}
        }

        /// <summary>
        /// Reads ev and textControl, so it needs an instance made by create or by the two-argument
        /// constructor.
        /// </summary>
        public void begin()
        {
            // The popup is built only once. Calling begin again while it exists just shows it and
            // re-parents it.
            if (topWindow == null)
            {
                topWindow = cuiWindow.makeWindow(null, Title);
                topWindow.Size = new Castle.Units.Vector2i(250, 150);
                topWindow.Pos = new Castle.Units.Vector2i(ev.Pos);
                topWindow.Background = cuiTexturedWindow.makeTexturedWindow(topWindow, "CastleResources/Textures/shadeBackground", string.Empty);
                topWindow.Background.sizeRelativeToParent(1f, 1f);

                cuiButton doneBtn = cuiButton.makeButton(topWindow, string.Empty, "Done.Button");
                doneBtn.Value = "Done";
                doneBtn.Font = dtManager.getDTManager().getFont("DefaultFont");
                doneBtn.Size = new Castle.Units.Vector2i(70, 25);
                // Places the button in the bottom-right corner: 250x150 minus 70x25 gives position
                // 180,125.
                doneBtn.Pos = topWindow.Size - doneBtn.Size;
                doneBtn.onClickDelegate += onDoneClick;

                cuiTextArea textArea = cuiTextArea.makeTextArea(topWindow);
                // Fills the space above the button, which is 250 by 125.
                textArea.Size = new Castle.Units.Vector2i(
                    topWindow.Size.x,
                    topWindow.Size.y-doneBtn.Size.y
                    );
                // The size minus itself gives position 0,0, the popup's top-left corner.
                textArea.Pos = topWindow.Size - topWindow.Size;
                textArea.Text = textControl.Text;

                // Saved so that end can tell whether the value changed while the popup was open.
                originalRawValue = textControl.Text.RawValue;
            }

            this.topWindow.Show = true;
            topWindow.Parent = cuiWindowManager_Unity.get().getTopWindow();
        }

        protected void onDoneClick(cuiButton sender)
        {
            end();
            return;
        }
        
        public void end()
        {
            // String inequality compares contents, so an event is recorded only when the raw value
            // actually differs.
            if (originalRawValue != textControl.Text.RawValue)
            {
                string dbgInfo = "WindowName:[" + textControl.Name 
                    + "]  dt.UID:[" + textControl.Text.getUID() 
                    + "]  OriginalRawValue:[" + originalRawValue + "]";

                cmManager.AddEvent("EditValueOperation"
                    , cmEvent.EventClass.EDIT_COMMENT
                    , cmEvent.EventPriority.HIGH
                    , cmEvent.EventInstance.INSTANCE
                    , dbgInfo
                    , textControl.Text.RawValue
                    );
            }

            // After this the popup is gone and topWindow is null, so a later begin builds a new
            // one.
            this.topWindow.Show = false;
            topWindow.Parent = null;
                topWindow.destroy();
                topWindow = null;
        }
    }
}
