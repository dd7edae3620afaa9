/*
 * Key event holding one KeyState per key code, indexed by the integer value of Defines.Keycode,
 * plus the raw text of the stroke. makeEvent builds an all-UP event with one slot per entry of
 * cuiInputCollector_Unity.keyCodeValues. The query methods read that list by the cast code, and
 * getKeyStates hands out a copy.
 */
using System.Collections.Generic;
using Castle.Units;
using Castle.Serialization;
using System.Xml.Serialization;

namespace Castle
{
    public class cuiKeyEvent : cuiInputEvent, iSerializable
    {
        #region Members
        public enum KeyState { UP, DOWN, PRESS, RELEASE, ERROR }
        public List<KeyState> keyState;
        public string rawValue;
        #endregion //Members
        #region Constructor
        public cuiKeyEvent()
        {
            this.keyState = new List<KeyState>();
        }

        /// <summary>
        /// Copies the state list so that recorded events do not change when the source event is
        /// reused; the copy keeps the source's time stamp.
        /// </summary>
        public cuiKeyEvent(cuiKeyEvent ev)
        {
            this.keyState = new List<KeyState>(ev.keyState);
            this.rawValue = ev.rawValue;
            this.TimeStamp = ev.TimeStamp;
        }

        public cuiKeyEvent(List<KeyState> keys, string raw)
        {
            // Unlike the copy constructor, the given list is kept by reference, so later changes
            // by the caller show through; null falls back to an empty list.
            if (keys != null)
            {
                this.keyState = keys;
            }
            else
            {
                this.keyState = new List<KeyState>();
            }
            this.rawValue = raw;
        }

        public static cuiKeyEvent makeEvent()
        {
            cuiKeyEvent to_return = new cuiKeyEvent();
            // One UP entry per known key code; with 100 codes, for example, key() can read indices
            // 0 to 99.
            for (int i = 0; i < cuiInputCollector_Unity.keyCodeValues.Length; i++)
            {
                to_return.keyState.Add(KeyState.UP);
            }
            return (to_return);
        }
        #endregion //Constructor
        #region Methods

        public override cuiInputEvent.InputEventType getInputEventType()
        {
            return (InputEventType.Key);
        }
        
        public override string ToString()
        {
                return (rawValue);
        }

        /// <summary>
        /// PRESS counts as down along with DOWN; UP, RELEASE and ERROR do not.
        /// </summary>
        public bool keyDown(Defines.Keycode code) { return ((isKey(code, KeyState.DOWN) || isKey(code, KeyState.PRESS))); }

        public bool anyKeysDown(List<Defines.Keycode> codes)
        {
            for (int i = 0; i < codes.Count; i++)
            {
                if (isKey(codes[i], KeyState.DOWN) || isKey(codes[i], KeyState.PRESS))
                {
                    return (true);
                }
            }
            return (false);
        }

        public bool isKey(Defines.Keycode code, KeyState state) { return key(code) == state; }

        /// <summary>
        /// The code is cast straight to an index, so its value must be below the number of entries
        /// in keyState.
        /// </summary>
        public KeyState key(Defines.Keycode code)
        {
            return (keyState[(int)code]);
        }

        /// <summary>
        /// Checks only the codes listed in keyCodeValues, not every slot of keyState;
        /// cuiInputStream uses this to decide whether a recorded key event resets its count of
        /// trailing events.
        /// </summary>
        public bool anyKey()
        {
            for (int i = 0; i < cuiInputCollector_Unity.keyCodeValues.Length; i++)
            {
                if (isKey(cuiInputCollector_Unity.keyCodeValues[i], KeyState.DOWN) || isKey(cuiInputCollector_Unity.keyCodeValues[i], KeyState.PRESS))
                {
                    return (true);
                }
            }
            return (false);
        }

        public List<KeyState> getKeyStates()
        {
            // A copy, so callers such as the stream-driven collector cannot change this event's
            // states.
            return (new List<KeyState>(keyState));
        }

        #endregion //Methods
    }
}
