/*
 * Adapts the Unity 3D text field for touch use. The drawn cursor is turned off, and text is
 * entered through a virtual keyboard that opens when button 0 is released over the field. Key
 * events are discarded. Sizing and index lookups defer to the inherited anchor.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiTextField_MobileUnity3D : cuiTextField_Unity3D
    {
        protected cuiTextField_MobileUnity3D(cuiWindow parent, string name) : base(parent, name)
        {
            // The multi-line keyboard setting is left as inherited here, unlike the mobile text
            // area.
            drawCursor = false;
        }
        protected cuiTextField_MobileUnity3D(cuiWindow parent, string val, string name) : base(parent, val, name)
        {
            drawCursor = false;
        }
        protected cuiTextField_MobileUnity3D(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
        {
            drawCursor = false;
        }

        /// <summary>
        /// The constructors are protected, so these overloads are the public way to create the
        /// field.
        /// </summary>
        public static cuiTextField_MobileUnity3D makeTextField_MobileUnity3D(cuiWindow parent, string name = "")
        {
            cuiTextField_MobileUnity3D retval = new cuiTextField_MobileUnity3D(parent, name);
            return retval;
        }
        public static cuiTextField_MobileUnity3D makeTextField_MobileUnity3D(cuiWindow parent, string val, string name)
        {
            cuiTextField_MobileUnity3D retval = new cuiTextField_MobileUnity3D(parent, val, name);
            return retval;
        }
        public static cuiTextField_MobileUnity3D makeTextField_MobileUnity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextField_MobileUnity3D retval = new cuiTextField_MobileUnity3D(parent, text, name);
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
            // The keyboard opens only for an editable field, an event not already used, a button-0
            // release, and a position inside the window.
            if (!readOnly && !mouseEvent.Used &&
                mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE) &&
                containsScreenPos(mouseEvent.Pos))
            {


                // The keyboard masks input exactly when the field is in Password mode. It is
                // seeded with the current Value.
                cuiVirtualKeyboard.show(true, this, VirtualKeyboardType, Value, contextWindow, this.VirtualKeyboardMultiLine, ShowInput, mode == TextFieldMode.Password);
            }
            // The base receives the event in every case.
            base.receiveMouseInput(mouseEvent);
        }

        /// <summary>
        /// This is empty and the base is not called, so typed keys never reach this field.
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
