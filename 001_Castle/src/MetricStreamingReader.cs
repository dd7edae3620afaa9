/*
 * Holds metrics for a single assignment attempt: its ID, all events, unsent events and an unsent
 * count, all left at their defaults by the constructor.
 */
using System.Collections.Generic;
using Castle.Serialization;
using Castle.Utilities;


namespace Castle
{
    public class MetricStreamingReader
    {
        string assignmentAttempID;
        public int UnsentMetricCount;

        public List<cmEvent> allMetrics;
        public List<cmEvent> UnsentMetrics;

        public MetricStreamingReader(string filename)
        {
        }

        public string AssignmentAttempID
        {
            get
            {
                return this.assignmentAttempID;
            }
        }


    }
}
