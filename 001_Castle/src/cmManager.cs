using UnityEngine;
using System.Collections.Generic;
using Castle.Serialization;

///Manager
///Contains a list of cmEvents. There is a function to grab
///all items in the current list.
///Has two accessors:   ToString() and getEventList().


namespace Castle
{
    /// <summary>
    /// Process-wide singleton holding every accepted event and passing each one to the registered
    /// writers.
    /// </summary>
    public class cmManager
    {
        protected static cmManager cm;
        protected LinkedList<cmEvent> eventList;
        protected List<cmWriter> writerList;
        /// <summary>
        /// Lower enum values are more important (HIGH is 0), so an event passes when its priority
        /// is at or above the threshold's importance. VERBOSE lets everything through.
        /// </summary>
        private cmEvent.EventPriority priorityThreshold = cmEvent.EventPriority.VERBOSE;

        protected cmManager()
        {
            eventList = new LinkedList<cmEvent>();
            writerList = new List<cmWriter>();
        }

        /// <summary>
        /// Required in order to access the singleton.
        /// </summary>
        /// <returns></returns>
        public static cmManager get()
        {
            // Created lazily without locking; the first calls should come from a single thread.
            if (cm == null)
            {
                cm = new cmManager();
            }
            return (cm);
        }

        #region ToString / Write

        /// <summary>
        /// Writes out every event in the eventList. 
        /// </summary>
        /// <returns>
        /// The string.
        /// </returns>
        public override string ToString()
        {
            // Builds the string by repeated concatenation, so its cost grows quadratically with
            // the number of events.
            string temp = string.Empty;
            foreach (cmEvent custom in eventList)
            {
                temp += custom.ToString() + "\n";
            }

            return (temp);
        }
        #endregion

        #region CreatingEvents

        /// <summary>
        /// Adds the event.
        /// </summary>
        /// <param name='eventItem'>
        /// event item.
        /// </param>
        public void addEvent(cmEvent eventItem)
        {
            // Events with an empty ID are dropped, as are those below the threshold. A null ID is
            // not empty and is kept.
            if (eventItem.ePriority <= priorityThreshold && eventItem.ID != string.Empty)
            {
                eventList.AddLast(eventItem);

                foreach (cmWriter writer in writerList)
                {
                    // Writers run synchronously on the caller's thread, in the order they were
                    // added.
                    writer.onNewEvent(eventItem);
                }
            }
        }

        /// <summary>
        /// Adds the event.
        /// </summary>
        public void addEvent(string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description, string _value)
        {
            addEvent(cmEvent.makeEvent(_ID, _class, _priority, _type, _description, _value, cmEvent.EventAccess.PUBLIC));
        }

        /// <summary>
        /// Static access to add cmEvent to manager.
        /// </summary>
        /// <param name='eventItem'>
        /// event item.
        /// </param>
        public static void AddEvent(cmEvent eventItem)
        {
            get().addEvent(eventItem);
        }

        /// <summary>
        /// Static version of addEvent.
        /// </summary>
        public static void AddEvent(string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description, string _value)
        {
            cmManager.AddEvent(cmEvent.makeEvent(_ID, _class, _priority, _type, _description, _value, cmEvent.EventAccess.PUBLIC));
        }

        public static void SetPriorityThreshold(cmEvent.EventPriority priorityThreshold)
        {
            get().priorityThreshold = priorityThreshold;
        }
        #endregion

        #region Manager Access

        /// <summary>
        /// Returns the entire event list.
        /// </summary>
        /// <returns>
        /// The event list.
        /// </returns>
        public LinkedList<cmEvent> getEventList()
        {
            // Hands out the live list, not a copy, so callers share it with addEvent.
            return (eventList);
        }
        #endregion

        #region Writer Operators
        public void addWriter(cmWriter writer)
        {
            writerList.Add(writer);
        }

        public static void AddWriter(cmWriter writer)
        {
            get().addWriter(writer);
        }

        public static bool HasWriter()
        {
            return get().writerList.Count > 0;
        }
        #endregion

    }
}
