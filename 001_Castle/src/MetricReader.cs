/*
 * Loads a file of saved metric packets and offers views of their events grouped by assignment
 * attempt ID. loadFromPath replaces the packet list and rebuilds the ID list, and the other
 * properties read that packet list. allMetrics and UnsentMetrics build new lists on every read,
 * and UnsentMetrics keeps only events whose sent flag is false.
 */
using System.Collections.Generic;
using System.Linq;
using Castle.Utilities;


namespace Castle
{
    public class MetricReader
    {
        //has all the packets in a single file
        private List<string> assignmentAttempIDs;
        /// <summary>
        /// Starts empty, so the metric properties return empty lists before loadFromPath runs;
        /// loadFromPath replaces it rather than adding to it.
        /// </summary>
        public List<MetricWriter.savedPackets> deserializedPackets = new List<MetricWriter.savedPackets>();

        public MetricReader()
        {
        }

        /// <summary>
        /// Null until loadFromPath runs; after that it holds one ID per packet in file order, with
        /// duplicates kept.
        /// </summary>
        public List<string> AssignmentAttempIDs
        {
            get
            {
                return this.assignmentAttempIDs;
            }
        }

        /// <summary>
        /// Counts packets that still have unsent events, not the events themselves, and rebuilds
        /// the whole UnsentMetrics list on each read.
        /// </summary>
        public int UnsentMetricCount
        {
            get
            {
                return UnsentMetrics.Count;
            }
        }


        /// <summary>
        /// Yields one pair per packet, even a packet with no events, and keeps every event whatever
        /// its sent flag.
        /// </summary>
        public List<KeyValuePair<string, List<cmEvent>>> allMetrics
        {
            get
            {
                List<KeyValuePair<string, List<cmEvent>>> assignmentIDEvents = new List<KeyValuePair<string, List<cmEvent>>>();
                List<cmEvent> events = new List<cmEvent>();
                for (int i = 0; i < this.deserializedPackets.Count; i++)
                {
                    events = new List<cmEvent>();
                    for (int j = 0; j < this.deserializedPackets[i].events.Count; j++)
                    {
                        events.Add(this.deserializedPackets[i].events[j].Key);
                    }
                    assignmentIDEvents.Add(new KeyValuePair<string, List<cmEvent>>(this.deserializedPackets[i].assignmentAttemptID, events));
                }
                return assignmentIDEvents;
            }
        }

        public List<KeyValuePair<string, List<cmEvent>>> UnsentMetrics
        {
            get
            {
                List<KeyValuePair<string, List<cmEvent>>> assignmentIDEvents = new List<KeyValuePair<string, List<cmEvent>>>();
                List<cmEvent> events = new List<cmEvent>();
                for (int i = 0; i < this.deserializedPackets.Count; i++)
                {
                    events = new List<cmEvent>();
                    for (int j = 0; j < this.deserializedPackets[i].events.Count; j++)
                    {
                        MetricWriter.savedEvent eventFound = this.deserializedPackets[i].events[j];
                        // A false Value marks an event the server does not yet have.
                        if (eventFound.Value == false)
                            events.Add(this.deserializedPackets[i].events[j].Key);
                    }

                    // With packet A holding one sent and one unsent event and packet B only sent
                    // ones, the result is just (A, [unsent event]).
                    if (events.Count > 0)
                        assignmentIDEvents.Add(new KeyValuePair<string, List<cmEvent>>(this.deserializedPackets[i].assignmentAttemptID, events));
                }
                return assignmentIDEvents;
            }
        }

        public void loadFromPath(string path)
        {
            // Deserialize and read from all packets.
            this.deserializedPackets = cauSerializer.deserializeFromFile<List<MetricWriter.savedPackets>>(path, null);

            // Save all assignmentAttemptIds for lookup.
            this.assignmentAttempIDs = new List<string>();
            for (int i = 0; i < this.deserializedPackets.Count; i++)
            {
                this.assignmentAttempIDs.Add(this.deserializedPackets[i].assignmentAttemptID);
            }
        }

    }
}
