/*
 * Holds one logged event as public fields: an ID, class, priority, instance type, access level,
 * description, value and a local timestamp. Events are built either through makeEvent, which
 * stamps DateTime.Now, or through the parameterless constructor that XML serialization fills in;
 * no member of the class changes the fields after that. The plain accessors return the fields or
 * their enum names. The Safe accessors pass the same text through regexes that turn ampersands and
 * quote marks into %amp% and %quot% tokens. The timestamp travels through serialization as the
 * eTime string, which keeps only whole seconds.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using Castle.Serialization;
/// <summary>
/// Contains all settings of individual logging events. The base values are set
/// on construction. Events CANNOT be changed, only created with differing
/// values.
/// </summary>
namespace Castle
{
    public class cmEvent : iSerializable
    {
        /// <summary>
        /// Declared from most to least important, so HIGH has the lowest underlying value (0) and
        /// VERBOSE the highest (3). cmManager keeps an event only when its priority is less than or
        /// equal to the threshold, so a threshold of MID admits HIGH and MID.
        /// </summary>
        public enum EventPriority
        {
            HIGH, MID, LOW, VERBOSE
        }
        public enum EventClass
        {
            APP_ERROR, APP_WARNING, APP_LOG, USER_ACTION, USER_CHOICE, DATA, USER_PROGRESS, EDIT_COMMENT
        }
        public enum EventInstance
        {
            INSTANCE, BEGIN, END, CUMULATIVE
        }
        public enum EventAccess
        {
            PUBLIC, PRIVATE
        }
        public cmEvent.EventPriority ePriority;
        public string eID;
        public cmEvent.EventClass eClass;
        public cmEvent.EventInstance eType;
        public string eDescription;
        public string eValue;
        /// <summary>
        /// Left out of XML output because the eTime property carries the same moment as text, so
        /// after a round trip the time has no fractional seconds.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime eTime_original;
        public EventAccess eAccess;

        /// <summary>
        /// Parameterless constructor for the serializer.
        /// </summary>
        public cmEvent()
        {
        }

        /// <summary>
        /// Protected, so outside code creates filled events only through makeEvent, which supplies
        /// the current time; access is PUBLIC when omitted.
        /// </summary>
        protected cmEvent( string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority,
                    cmEvent.EventInstance _type, string _description, string _value, DateTime _time, EventAccess _access = EventAccess.PUBLIC)
        {
            eID = _ID;
            eClass = _class;
            ePriority = _priority;
            eType = _type;
            eDescription = _description;
            eValue = _value;
            eTime_original = _time;
            eAccess = _access;
        }
        /// <summary>
        /// Each pattern is a one-character class: an ampersand, a single or double quote, or a line
        /// feed. The patterns are static and shared by every instance.
        /// </summary>
        private static Regex replaceAmpersance = new Regex(@"[\&]");
        private static Regex replaceQuote = new Regex(@"['""]");
        private static Regex replaceNewLine = new Regex(@"[\n]");

        public static cmEvent makeEvent(string _ID, cmEvent.EventClass _class,
                                cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description,
                                string _value, cmEvent.EventAccess access = EventAccess.PUBLIC)
        {
            // The timestamp is local time at creation, not the time the event reaches a manager or
            // a writer.
            cmEvent event1 = new cmEvent(_ID, _class, _priority, _type, _description, _value, DateTime.Now, access);

            return (event1);
        }


        /// <summary>
        /// Builds one comma-separated line in the order time, priority, class, type, ID, value,
        /// description. Fields are not escaped, so a value or description that contains commas
        /// produces extra columns.
        /// </summary>
        public override string ToString()
        {
            return (eTime_original.ToString("yyyy-MM-dd HH:mm:ss") + "," + ePriority.ToString() + ", " +
                        eClass.ToString() + ", " + eType.ToString() +
                        ", " + eID + ", " + eValue + ", " + eDescription );
        }

        #region Simple Accessors
        public string Priority
        {
            get {
                return (ePriority.ToString());
            }
        }

        public string ID
        {
            get {
                return (eID);
            }
        }

        public string Class
        {
            get {
                return (eClass.ToString());
            }
        }

        public string Type
        {
            get {
                return (eType.ToString());
            }
        }

        public string Description
        {
            get {
                return (eDescription);
            }
        }

        public string Value
        {
            get {
                return (eValue);
            }
        }

        public string Time
        {
            get {
                return (eTime_original.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        public string Access
        {
            get {
                return (eAccess.ToString());
            }
        }

        public DateTime FullTime
        {
            get {
                return (eTime_original);
            }
        }
        #endregion

        #region SafeAccessors
        public string SafePriority
        {
            get
            {
                return SafeRegex(Priority);
            }
        }
        
        public string SafeID
        {
            get
            {
                return SafeRegex(eID);
            }
        }
        
        public string SafeClass
        {
            get
            {
                return SafeRegex(eClass.ToString());
            }
        }
        
        public string SafeType
        {
            get
            {
                return SafeRegex(eType.ToString());
            }
        }
        
        public string SafeDescription
        {
            get
            {
                return SafeRegex(eDescription);
            }
        }
        
        public string SafeValue
        {
            get {
                return (SafeRegex(eValue));
            }
        }
        
        /// <summary>
        /// Not passed through SafeRegex because the fixed date format contains no ampersand or
        /// quote.
        /// </summary>
        public string SafeTime
        {
            get {
                return (eTime_original.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }
        
        public string SafeAccess
        {
            get
            {
                return SafeRegex(eAccess.ToString());
            }
        }


        /// <summary>
        /// Replaces every ampersand, then every single or double quote, with a token; for example
        /// a&amp;"b' becomes a%amp%%quot%b%quot%. Line feeds are left as they are. Regex.Replace
        /// throws ArgumentNullException on null input, so SafeID, SafeDescription and SafeValue
        /// throw when their field is null.
        /// </summary>
        protected static string SafeRegex(string str)
        {
            return ReplaceQuote(ReplaceAmpersand(str));
        }

        protected static string ReplaceAmpersand(string str)
        {
            return replaceAmpersance.Replace(str, "%amp%");
        }

        protected static string ReplaceQuote(string str)
        {
            return replaceQuote.Replace(str, "%quot%");
            
        }

        /// <summary>
        /// Turns each line feed into %newline%; the carriage return of a Windows line ending is
        /// left in place.
        /// </summary>
        protected static string ReplaceNewLine(string str)
        {
            return replaceNewLine.Replace(str, "%newline%");
        }


        #endregion

        #region Full Accessors (for serialization)


        /// <summary>
        /// Full set of accessors for cmEvent equivalent to cmEvent properties
        /// </summary>
        public string eTime
        {
            get
            {
                return eTime_original.ToString("yyyy-MM-dd HH:mm:ss");
            }
            set {
                // Accepts any text DateTime.TryParse understands under the current culture. Text
                // that fails to parse, including null, sets the current time rather than the
                // default DateTime.
                if(!DateTime.TryParse(value, out eTime_original))
                {
                    eTime_original = DateTime.Now;
                }
            }
        }
        #endregion
    }
}
