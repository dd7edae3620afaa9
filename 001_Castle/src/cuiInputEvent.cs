/*
 * Base input event that stamps its creation time with DateTime.Now and carries a used flag, which
 * handlers set through use() to mark the event as consumed; subclasses override getInputEventType
 * to report their kind.
 */
using System;
using System.Xml.Serialization;

namespace Castle
{
    public class cuiInputEvent : cuiObject
    {
        private DateTime time;
        protected bool used;
        public enum InputEventType { Input, Mouse, Touch, TouchGroup, Key }

        #region Constructor
        public cuiInputEvent()
        {
            time = DateTime.Now;
        }
        #endregion //Constructor
        #region property
        public DateTime TimeStamp 
        {
            get { return time; }
            set { time = value; }
        }
        #endregion //property
        #region method
        public virtual InputEventType getInputEventType()
        {
            return (InputEventType.Input);
        }

        public bool Used
        {
            get { return used; }
        }
        /// <summary>
        /// The flag can only be set, never cleared, so once used an event stays used.
        /// </summary>
        public void use()
        {
            this.used = true;
        }
        #endregion //method
        
    }
}
