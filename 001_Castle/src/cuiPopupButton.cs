/*
 * A button that opens or closes a modal window on each click. The modal's contents are the top
 * window of an XML layout named by ModalResourcePath, which is set through the ResourcePath
 * attribute. The modal itself is taken from the sub-windows, or created on the first handleInput
 * pass. Mouse and touch input follow one pattern: a press inside an enabled button clicks it,
 * other unused input inside sets hover, and a release sets the button back. A disabled button
 * swallows presses inside it. getWindowData serializes the button with its modal and also writes
 * the modal layout back to its path.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiPopupButton : cuiButton, cuiAnchoredTextWindow, cuiAnchoredWindow
    {
        protected cuiPopupButton(cuiWindow parent, string name)
            : base (parent, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        // make methods:
        public static cuiPopupButton makePopupButton(cuiWindow parent, string name = "")
        {
            cuiPopupButton window = null;
            window = new cuiPopupButton(parent, name);

            return window;
        }


        /// <summary>
        /// The setter ignores the empty string. Any other value is stored in the dtManager text and
        /// loaded synchronously as the modal layout.
        /// </summary>
        private string modalResourcePath = null;
        public string ModalResourcePath
        {
            get { return modalResourcePath; }
            set
            {
                if (value != string.Empty)
                {
                    dtTextInterface text = Castle.dtManager.getDTManager().getText("ModalResourcePath", true);
                    text.RawValue = modalResourcePath = value;
                    
                    cuiLayoutReader_XML _LayoutReader = new cuiLayoutReader_XML();
                    _LayoutReader.loadFromResource(value);
                    modalLayout = (cuiWindow)_LayoutReader.getTopWindow();
                }
            }
        }

        private cuiModalWindow modalWindow = null;
        /// <summary>
        /// The getter caches the first cuiModalWindow sub-window it finds. While there is none, it
        /// returns null and searches again on the next call.
        /// </summary>
        public cuiModalWindow ModalWindow
        {
            get
            {
                if (modalWindow == null)
                {
                    foreach (cuiWindow window in SubWindows)
                    {
                        if (window is cuiModalWindow)
                        {
                            return modalWindow = (cuiModalWindow)window;
                        }
                    }
                    return null;
                }
                else
                    return modalWindow;
            }
            set
            {
                modalWindow = value;
            }
        }


        public override void handleInput(List<cuiInputEvent> inputEvents)
        {
            // The modal is built lazily on the first input pass, once modalLayout may have been
            // loaded, and before the input that may click this button.
            if (ModalWindow == null)
            {
                 modalWindow = cuiModalWindow.makeModalWindow(modalLayout, this, Name);                
            }
            base.handleInput(inputEvents);
        }

        // members: cuiButton
        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            // An enabled button handles the input in this order. First, an unused press of button
            // 0 inside a button that is not Depressed is consumed and clicks it. Otherwise, unused
            // input inside a button that is not in Hover is consumed and enters hover. Leaving the
            // area while in Hover exits hover. Last, a Depressed button is released on RELEASE or
            // UP.
            if (State != ButtonState.Disabled)
            {
                if (containsScreenPos(mouseEvent.Pos))
                {
                    if (State != cuiButton.ButtonState.Depressed 
                        && mouseEvent.button(0) == cuiMouseEvent.MouseState.PRESS 
                    )
                    {
                        if (!mouseEvent.Used)
                        {
                            mouseEvent.use();
                            clicked();
                        }
                    }
                    else if (State != cuiButton.ButtonState.Hover 
                        && !mouseEvent.Used
                    )
                    {
                        mouseEvent.use();
                        enterHover();
                    }
                }
                else if (State == cuiButton.ButtonState.Hover) { exitHover(); }

                if (State == cuiButton.ButtonState.Depressed)
                {
                    if (mouseEvent.button(0) == cuiMouseEvent.MouseState.RELEASE || mouseEvent.button(0) == cuiMouseEvent.MouseState.UP)
                    {
                        released();
                    }
                }
			}
			else if (containsScreenPos(mouseEvent.Pos) && 
						mouseEvent.button(0) == cuiMouseEvent.MouseState.PRESS && 
						!mouseEvent.Used)
			{
				// A disabled button still consumes presses inside it, so windows beneath do not
				// react to them.
				mouseEvent.use();
			}


            base.receiveMouseInput(mouseEvent);
        }


        /// <summary>
        /// Same pattern as mouse input, with touchDown counting as a press and TouchState.ENDED as
        /// the release.
        /// </summary>
        protected override void receiveTouchInput(cuiTouchEvent touchEvent)
        {
            if (State != ButtonState.Disabled)
            {
                if (containsScreenPos(new Vector2i(touchEvent.Pos)))
                {
                    if (State != cuiButton.ButtonState.Depressed 
                        && touchEvent.touchDown()
                    )
                    {
                        if (!touchEvent.Used)
                        {
                            touchEvent.use();
                            clicked();
                        }
                    }
                    else if (State != cuiButton.ButtonState.Hover 
                        && !touchEvent.Used
                    )
                    {
                        touchEvent.use();
                        enterHover();
                    }
                }
                else if (State == cuiButton.ButtonState.Hover) { exitHover(); }

                if (State == cuiButton.ButtonState.Depressed 
                    && touchEvent.State == cuiTouchEvent.TouchState.ENDED
                )
                {
                    released();
                }
			}
			else if (containsScreenPos(new Vector2i(touchEvent.Pos)) && 
						touchEvent.touchDown() && 
						!touchEvent.Used)
			{
				touchEvent.use();
			}


            base.receiveTouchInput(touchEvent);
        }

        /// <summary>
        /// The order is: post a USER_ACTION event, play the exit sound, set Depressed, send the
        /// click delegate, toggle the modal, play the enter sound, then take focus. For example, a
        /// Closed modal raises onOpen and is shown, and a modal in any other state raises onClose
        /// and is hidden.
        /// </summary>
        protected override void clicked()
        {
            if (State != cuiButton.ButtonState.Depressed)
            {
				cmManager.get().addEvent(cmEvent.makeEvent(this.textValue.getUID(),
                                                           cmEvent.EventClass.USER_ACTION,
                                                           EventPriority,
				cmEvent.EventInstance.INSTANCE, "cuiButton.clicked",
				Value,
				cmEvent.EventAccess.PUBLIC));


                playSound(State, cuiButton.ButtonStateTransition.Exit);
                State = cuiButton.ButtonState.Depressed;
                sendOnClickDelegate();
                
                // The modal exists here: handleInput creates it before passing the input on.
                if (modalWindow.State == cuiModalWindow.ModalWindowState.Closed)
                {
                    if (onOpen != null) onOpen(null);
                    ModalWindow.ShowWindow();
                }
                else
                {
                    if(onClose != null) onClose(null);
                    ModalWindow.HideWindow();
                }

                playSound(State, cuiButton.ButtonStateTransition.Enter);

                if (WindowManager != null)
	                WindowManager.setWindowFocus(this);
            }
        }

        /// <summary>
        /// When a modal window is added, the loaded layout is placed inside the modal found by the
        /// ModalWindow getter, which is the first one among the sub-windows.
        /// </summary>
        public override bool addSubWindow(cuiWindow window)
        {
            bool result = base.addSubWindow(window);
            if (window is cuiModalWindow && ModalWindow != null)
            {
                modalWindow.addSubWindow(modalLayout);
            }
            return result;
        }

        public event Defines.BasicWindowDelegate onOpen;
        public event Defines.BasicWindowDelegate onClose;

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();
            attributes.Add(cuiFactory.makeResourcePathAttr(modalResourcePath));
            return attributes;
        }

        public override cuiWindowDataType getWindowData()
        {

            // TrimStart removes any leading characters from the set C, a, s, t, l, e and the dot,
            // not a prefix. "Castle.cuiPopupButton" becomes "cuiPopupButton" because the lowercase
            // c is not in the set.
            cuiWindowDataType windowDataType = new cuiWindowDataType(null, getUnityType().ToString().TrimStart("Castle.".ToCharArray()), Name);
            windowDataType.attributes = getWindowDataAttributes();

            // The modal is added as a child first, and modal windows are skipped in the loop, so
            // the modal appears only once.
            if (modalWindow != null)
            {
                windowDataType.addChild(modalWindow.getWindowData());
            }

            foreach (cuiWindow window in SubWindows)
            {
                if (!isBackground(window) && !(window is cuiModalWindow))
                {
                    windowDataType.children.Add(window.getWindowData());
                }
            }

            // Every call to getWindowData also writes the modal layout file, as long as a layout
            // was loaded.
            SaveModalLayout();

            return windowDataType;
        }

        public void SaveModalLayout()
        {
            if (modalResourcePath != string.Empty && modalLayout != null)
            {
                cuiLayoutWriter_XML _Writer = new cuiLayoutWriter_XML();
                _Writer.write(modalLayout.getWindowData());
                _Writer.saveToPath(modalResourcePath);
            }
        }

        /// <summary>
        /// Here the ResourcePath key names the modal layout, and assigning it loads that layout at
        /// once.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair attr = null;
            for (int i = 0; i < attributes.Count; ++i)
            {
                attr = attributes[i];

                switch (attr.Key)
                {
                    case "ResourcePath":
                        {
                            ModalResourcePath = attr.Value;
                            break;
                        }

                    default:
                        break;
                }
            }
        }

        // interface: cuiAnchoredWindow
        public cuiAnchoredWindow Parent
        {
            get { if (parent is cuiAnchoredWindow) { return (cuiAnchoredWindow)parent; } return null; }
        }

		public cuiWindow getWindow() { return this; }
		public cuiWindowAnchor Anchor
		{
			get { return anchor; }
		}

		protected override void destroyThis() 
		{ 
			anchor.destroyAnchor();
		}
		
        /// <summary>
        /// Top window of the loaded modal layout. ModalResourcePath sets it, addSubWindow places it
        /// in the modal, and SaveModalLayout writes it back.
        /// </summary>
        cuiWindow modalLayout;

        protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor = null;

        public bool clickSendsOnButtonAction = true;
    }
}
