/*
 * Holds a metric streaming reader and a cmWebConnection_SableAPI_v2 connection, both passed to the
 * constructor and kept in private fields.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace Castle
{
    public class MetricPushToServer
    {
        private MetricStreamingReader reader;
        private cmWebConnection_SableAPI_v2 connection;

        public MetricPushToServer(MetricStreamingReader reader, cmWebConnection_SableAPI_v2 connection)
        {
            this.reader = reader;
            this.connection = connection;
        }
        public bool sendAllUnsentMetrics()
        {
            return true;
        }
    }
}
