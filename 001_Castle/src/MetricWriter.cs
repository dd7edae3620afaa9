using System.Collections.Generic;
using Castle.Serialization;
using Castle.Utilities;

namespace Castle
{
    public class MetricWriter
    {

        /// <summary>
        /// One saved event and whether the server has it. KeyValuePair's Key and Value are read-only,
        /// so XmlSerializer would write it empty; this pair has the same members as fields.
        /// </summary>
        public struct savedEvent
        {
            public cmEvent Key;
            public bool Value;

            public savedEvent(cmEvent key, bool value)
            {
                Key = key;
                Value = value;
            }
        }

        public class savedPackets : iSerializable
        {
            public string assignmentAttemptID = "";
            public string applicationID = "";
            public string rubricVersionID = "";
            public List<savedEvent> events;

            /// <summary>
            /// Leaves events null. Reader loops would throw on such a packet unless events is set.
            /// </summary>
            public savedPackets()
            {
            }

            /// <summary>
            /// Starts with an empty event list, so readers can loop over it at once.
            /// </summary>
            public savedPackets(string assignmentAttemtID, string applicationID, string rubricVersionID)
            {
                this.assignmentAttemptID = assignmentAttemtID;
                this.applicationID = applicationID;
                this.rubricVersionID = rubricVersionID; 

                this.events = new List<savedEvent>();
            }
        }


        public void SerializeToPath(List<savedPackets> toSave, string path)
        {
            cauSerializer.serializeToFile<List<savedPackets>>(toSave, path, null, true, false);
        }
    }
}
