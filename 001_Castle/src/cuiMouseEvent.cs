/*
 * Mouse event holding a per-button state list and a screen position. makeEvent builds an event
 * with six UP buttons. The copy constructor copies the states, the position and the time stamp,
 * and cuiInputStream records events through it, so replay timing keeps the original times. Button
 * queries index the list by button number, and isDoubleClick compares two events' times against a
 * shared threshold.
 */
using System.Collections.Generic;
using Castle.Units;
using Castle.Serialization;
using System.Xml.Serialization;

namespace Castle
{
    public class cuiMouseEvent : cuiInputEvent, iSerializable
    {
        #region Members
        public enum MouseState {UP, DOWN, PRESS, RELEASE, ERROR}
        /// <summary>
        /// Button indices for isButton and button.
        /// </summary>
        public static class MouseButton
        {
            public const int BUTTON0 = 0;
            public const int BUTTON1 = 1;
            public const int BUTTON2 = 2;
        }
        /// <summary>
        /// Static, so changing it affects double-click checks on every event.
        /// </summary>
        public static int DoubleClickThresholdMilliseconds = 250;
        public List<MouseState> buttonState;
        protected Vector2i posValue = new Vector2i(0,0);
        #endregion //Members
        #region Constructor
        public cuiMouseEvent()
        {
            // Sets capacity only; the list starts empty, and makeEvent reads this capacity to add
            // six UP entries.
            this.buttonState = new List<MouseState>(6);
        }

        public cuiMouseEvent(cuiMouseEvent copy)
        {
            this.buttonState = new List<MouseState>(copy.buttonState);
            this.posValue = new Vector2i(copy.posValue);
            this.TimeStamp = copy.TimeStamp;
        }

        public cuiMouseEvent(List<MouseState> buttons, Vector2i pos)
        {
            if (buttons != null)
            {
                // With null buttons, buttonState stays null; otherwise the list is kept by
                // reference, not copied.
                this.buttonState = buttons;
            }
            this.posValue = pos;
        }

        public cuiMouseEvent(List<MouseState> buttons, Vector2i pos, Vector2i rawPos)
        {
            if (buttons != null)
            {
                this.buttonState = buttons;
            }
            this.posValue = pos;
        }

        public static cuiMouseEvent makeEvent()
        {
            cuiMouseEvent to_return = new cuiMouseEvent();
            for (int i = 0; i < to_return.buttonState.Capacity; i++)
            {
                to_return.buttonState.Add(MouseState.UP);
            }
            return (to_return);
        }
        #endregion //Constructor
        #region Methods 
        public override cuiInputEvent.InputEventType getInputEventType()
        {
            return (InputEventType.Mouse);
        }
        
        public override string ToString()
        {
            string to_return = string.Empty;
            for (int i = 0; i < buttonState.Count; i++)
            {
                to_return += this.buttonState[i];
            }
            return (posValue.ToString() + " -> " + to_return); 
        }

        public bool isDoubleClick(int buttonNum, cuiMouseEvent compare)
        {
            // An event is never a double click of itself.
            if(this == compare)
            {
                return(false);
            }
            // Only one of the two events needs the button in PRESS. Events 100 ms apart in either
            // order give t1 = 100, which is below 250, so true; exactly 250 ms apart gives false
            // because the comparison is strict, and the int cast drops fractions of a millisecond.
            if (isButton(buttonNum, MouseState.PRESS) || compare.isButton(buttonNum, MouseState.PRESS))
            {
                int t1 = (int)this.TimeStamp.Subtract(compare.TimeStamp).TotalMilliseconds;
                if (t1 < 0)
                {
                    t1 *= -1;
                }

                return (t1 < DoubleClickThresholdMilliseconds);
            }
            return (false);
        }

        public bool buttonDown(int buttonNum) { return ((isButton(buttonNum, MouseState.DOWN) || isButton(buttonNum, MouseState.PRESS))); }
        public bool buttonRelease(int buttonNum) { return (isButton(buttonNum, MouseState.RELEASE)); }
        /// <summary>
        /// buttonNum must be below the list count, which is six for events from makeEvent.
        /// </summary>
        public bool isButton(int buttonNum, MouseState state) { return buttonState[buttonNum] == state; }

        public bool isAnyButton(MouseState state)
        {
            // Returns true on the first button in the given state; an empty list gives false.
            for (int i = 0; i < this.buttonState.Count; i++)
            {
                if (state == this.buttonState[i])
                {
                    return(true);
                }
            }
            return (false);
        }
        public MouseState button(int buttonNum)
        {
            return (buttonState[buttonNum]);
        }

        public List<MouseState> getButtonState()
        {
            // A copy, so callers cannot change this event's states.
            return (new List<MouseState>(buttonState));
        }
        #endregion //Methods
        #region Properties
        public Vector2i Pos
        {
            get { return (this.posValue); }
            set { this.posValue = value; }
        }
        #endregion
    }
}
