/*
 * Adapts the Unity 3D text area for touch use. The drawn cursor is switched off and the virtual
 * keyboard is set to multi-line. Editing goes through the on-screen keyboard, which opens when
 * button 0 is released over the area, and direct key events are discarded. Sizing and
 * point-to-index lookups defer to the inherited text-mesh anchor.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiTextArea_MobileUnity3D : cuiTextArea_Unity3D
    {
        protected cuiTextArea_MobileUnity3D(cuiWindow parent, string name)
            : base(parent, name)
        {
            // Each constructor repeats the same two settings after the base constructor has
            // created the anchor.
            drawCursor = false;
            VirtualKeyboardMultiLine = true;
        }
        protected cuiTextArea_MobileUnity3D(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
            drawCursor = false;
            VirtualKeyboardMultiLine = true;
        }
        protected cuiTextArea_MobileUnity3D(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
            drawCursor = false;
            VirtualKeyboardMultiLine = true;
        }

        /// <summary>
        /// This is the public way to build the area, because the constructors are protected.
        /// </summary>
        public static cuiTextArea_MobileUnity3D makeTextArea_MoblieUnity3D(cuiWindow parent, string name = "")
        {
            cuiTextArea_MobileUnity3D retval = new cuiTextArea_MobileUnity3D(parent, name);
            return retval;
        }
        public static cuiTextArea_MobileUnity3D makeTextArea_MoblieUnity3D(cuiWindow parent, string val, string name)
        {
            cuiTextArea_MobileUnity3D retval = new cuiTextArea_MobileUnity3D(parent, val, name);
            return retval;
        }
        public static cuiTextArea_MobileUnity3D makeTextArea_MoblieUnity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextArea_MobileUnity3D retval = new cuiTextArea_MobileUnity3D(parent, text, name);
            return retval;
        }


        public override int getRequiredHeight()
        {
            return anchor.getRequiredHeight();
        }

        public override int getRequiredWidth()
        {
            return anchor.getRequiredWidth();
        }

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // The keyboard opens only for an editable area, an event not already used, a button-0
            // release, and a position inside the window.
            if (!readOnly && !mouseEvent.Used &&
                mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) && 
                containsScreenPos(mouseEvent.Pos))
            {


                bool displayAsPassword = false;
                if (mode == TextFieldMode.Password)
                {
                    displayAsPassword = true;
                }

                // The keyboard is given the current Value, and it masks input when the field mode
                // is Password.
                cuiVirtualKeyboard.show(true, this, VirtualKeyboardType, Value, contextWindow, this.VirtualKeyboardMultiLine, ShowInput, displayAsPassword);
            }
            // The base still receives every mouse event, whether or not the keyboard was opened.
            base.receiveMouseInput(mouseEvent);
        }

        /// <summary>
        /// This is empty and does not call the base, so key events have no effect on this area.
        /// </summary>
        protected override void receiveKeyInput(cuiKeyEvent keyEvent)
        {
        }

        protected override int returnStringIndex(Vector2i pt)
        {
            return anchor.returnStringIndex(pt);
        }
    }
}
