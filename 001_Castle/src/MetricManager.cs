/*
 * Records metric events in memory, grouped by assignment attempt ID, with a sent flag on each
 * event. After every change it writes the whole list to AllMetrics.xml under the given folder, and
 * it sends events to the server once the current ID is a real one. IDs containing "New" are local
 * placeholders: the current one is swapped for a server-issued ID when the assignment request
 * succeeds, and older placeholder groups (orphans) get their own IDs one at a time through a
 * second connection. Unacknowledged events are resent by a coroutine that waits five seconds
 * first. The constructor loads the saved file, but until StartFresh or Continue runs, the current
 * ID stays "New" and events are only stored.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Castle;
using Castle.Utilities;

public class MetricManager : cmWriter
{
    /// <summary>
    /// Both events pass this manager to subscribers: onRequestAssignIDSerialize fires whenever the
    /// current ID changes so it can be persisted elsewhere, and onAssignIdUpdate fires once a
    /// server-issued ID has been adopted.
    /// </summary>
    public delegate void MetricManagerEvent(MetricManager metricManager);
    public MetricManagerEvent onRequestAssignIDSerialize;
    public MetricManagerEvent onAssignIdUpdate;

    private cmWebConnection_SableAPI_v2 webConnection;
    private string filePath = string.Empty;

    private MetricWriter writer = new MetricWriter();
    private MetricReader reader = new MetricReader();

    /// <summary>
    /// One savedPackets entry per attempt ID, each holding events as pairs of the event and its
    /// sent flag; the add paths check HasAssignID first, so they never create a second group for an
    /// ID that already exists.
    /// </summary>
    private List<MetricWriter.savedPackets> allMetrics = new List<MetricWriter.savedPackets>();
    /// <summary>
    /// Starts as a placeholder, so nothing is sent until it is replaced; GetLatestOrphan cannot
    /// parse a time from it, so it is never adopted as an orphan.
    /// </summary>
    private string assignID = "New";
    /// <summary>
    /// The placeholder whose orphan ID request is in flight; OnOrphanRequestAssignID renames the
    /// groups carrying this value, and only one orphan request is issued at a time.
    /// </summary>
    private string orphanID = string.Empty;
    private cmWebConnection_SableAPI_v2 webConnectionForOld;
    private cmWebConnection_SableAPI_v2 webConnectionForOrphans;

    /// <summary>
    /// True only during the five-second wait of RetryFailedMetricSubmission, so a failure reported
    /// in that window does not start a second wait.
    /// </summary>
    bool retrying = false;
    bool retryOrphanAssignAttempt = false;
    bool retryAssignAttempt = false;

    public MetricManager(cmWebConnection_SableAPI_v2 connection, string pathToSerialize)
    {
        webConnection = connection;
        filePath = pathToSerialize;

        // The connection and path are stored before loading and resending, because the resend
        // reads webConnection and the load reads the path.
        cmManager.AddWriter(this);

        SendAllUnsentMetrics();
    }

    public cmWebConnection_SableAPI_v2 WebConnection
    {
        get { return webConnection; }
        set { webConnection = value; }
    }

    public string FilePath
    {
        get { return filePath; }
        set { filePath = value; }
    }

    private string metricsSerializePath
    {
        // A FilePath of "saves" gives "saves/AllMetrics.xml"; both saving and loading use this
        // path.
        get { return (filePath + "/" + "AllMetrics.xml"); }
    }

    public string AssignID
    {
        get { return assignID;  }
    }

    public void onNewEventList(List<cmEvent> newEvents)
    {
        // Events already in the group, matched by eID, are overwritten with a cleared sent flag;
        // new ones are appended, so the same eID is never stored twice in one group.
        if (HasAssignID(assignID))
        {
            for (int i = 0; i < newEvents.Count; i++)
            {
                if (AssignIDHasMetric(assignID, newEvents[i]))
                {
                    EditAllMetrics(assignID, newEvents[i], false);
                }
                else
                {
                    AddToAllMetrics(assignID, newEvents[i], false);
                }
            }
        }
        else
        {
            // The group is stamped with the connection's current rubric version, which the resend
            // needs later; groups with an empty rubric version are never resent.
            allMetrics.Add(new MetricWriter.savedPackets(assignID, webConnection.ApplicationID, webConnection.RubricVersionID));
            for (int i = 0; i < newEvents.Count; i++)
            {
                AddToAllMetrics(assignID, newEvents[i], false);
            }
        }
        
        //if this assignID is new, don't try to send anything because you'll get 404
        if (!assignID.Contains("New"))
        {
            // On reply, VerifyReceivedPacket sets the sent flags of these events.
            webConnection.sendMetric(newEvents, VerifyReceivedPacket);
        }
        // Saved before any reply arrives, so after a restart the events are still there with their
        // sent flag false and get resent.
        SerializeAllPackets();
    }

    /// <summary>
    /// Single-event version of onNewEventList, with the same grouping, placeholder check and save.
    /// </summary>
    public void onNewEvent(cmEvent newEvent)
    {
        if (HasAssignID(assignID))
        {
            if (AssignIDHasMetric(assignID, newEvent))
            {
                EditAllMetrics(assignID, newEvent, false);
            }
            else
            {
                AddToAllMetrics(assignID, newEvent, false);
            }
        }
        else
        {
            allMetrics.Add(new MetricWriter.savedPackets(assignID, webConnection.ApplicationID, webConnection.RubricVersionID));
            AddToAllMetrics(assignID, newEvent, false);
        }
        //if this assignID is new, don't try to send anything because you'll get 404
        if (!assignID.Contains("New"))
        {
            webConnection.sendMetric(newEvent, VerifyReceivedPacket);
        }

        SerializeAllPackets();
    }

    /// <summary>
    /// Sent flags are set under the connection's AssignmentID, not the current assignID, so the
    /// connection must still carry the ID the events were sent under when this runs.
    /// </summary>
    private void VerifyReceivedPacket(cmWebConnection_SableAPI_v2 connection, List<cmEvent> evs, cmPacket p, cmSableAPI_v2.MetricPacketReply reply)
    {
        if (reply.success)
        {
            for (int i = 0; i < evs.Count; i++)
            {
                EditAllMetrics(connection.AssignmentID, evs[i], true);
            }
        }
        else
        {
            if (!retrying)
            {
                // A failed reply only schedules a resend of every unsent event; nothing in the
                // reply is kept.
                CoroutineManager.get().startCoroutine(this.RetryFailedMetricSubmission);
            }
        }
        SerializeAllPackets();
    }

    IEnumerator RetryFailedMetricSubmission(CoroutineAgentInterface sender, object param = null)
    {
        retrying = true;
        // retrying is cleared once the wait ends, before the resends, so a failure reported for
        // one of these resends can start a new round.
        yield return new WaitForSeconds(5);
        Debug.Log("RetryFailedMetricSubmission");
        retrying = false;

        bool pastFailure = false;

        // Groups with placeholder IDs are skipped here; they are sent only after
        // SendOrphansWithNewID or an assignment reply renames them to a real ID.
        for (int i=0; i<allMetrics.Count; i++)
        {
            //If it contains "New", it's an orphan
            if (!allMetrics[i].assignmentAttemptID.Contains("New") && allMetrics[i].rubricVersionID != string.Empty)
            {
                // An event counts as failed until a success reply sets its flag, so events still
                // waiting for a reply are picked up and sent again too.
                List<cmEvent> metrics = GetFailedMetricsByAssignID(allMetrics[i].assignmentAttemptID);
                if (metrics.Count > 0)
                {
                    // The current attempt goes through the main connection; any other real id
                    // reuses one shared connection whose id and rubric version are switched per
                    // group, and each reply is marked under its own group's id.
                    if (allMetrics[i].assignmentAttemptID == assignID)
                    {
                        webConnection.sendMetric(metrics, VerifyReceivedPacket);
                    }
                    else if (!pastFailure)
                    {
                        string oldID = allMetrics[i].assignmentAttemptID;
                        WebConnectionForOld.assignAssignmentID(oldID);
                        WebConnectionForOld.RubricVersionID = allMetrics[i].rubricVersionID;
                        // oldID is copied on each pass, so the lambda puts this group's ID back on
                        // the shared connection before the reply is matched.
                        WebConnectionForOld.sendMetric(metrics, (connection, evs, p, reply) => { connection.assignAssignmentID(oldID); VerifyReceivedPacket(connection, evs, p, reply); });
                    }
                }
            }
            else if(allMetrics[i].rubricVersionID == string.Empty)
            {
                Debug.LogWarning("<color=red>FailedMetricSubmission Lack Rubric Version. Cannot Send without RubricVersionID</color>");
            }
        }
    }
    public cmWebConnection_SableAPI_v2 WebConnectionForOld
    {
        get
        {
            // Created on first use as a copy of the main connection, then reused for every old ID,
            // with its ID and rubric version overwritten before each send.
            if (webConnectionForOld == null)
            {
                webConnectionForOld = new cmWebConnection_SableAPI_v2(webConnection);
            }
            return webConnectionForOld;
        }
        set { webConnectionForOld = value; }
    }

    private void SendOrphansWithNewID()
    {
        for (int i = 0; i < allMetrics.Count; i++)
        {
            //If it contains "New", it's an orphan
            if (allMetrics[i].assignmentAttemptID.Contains("New") && allMetrics[i].assignmentAttemptID != assignID
                && allMetrics[i].rubricVersionID != string.Empty)
            {
                // Stored in a field because the reply handler has no other way to know which
                // placeholder the returned ID belongs to.
                orphanID = allMetrics[i].assignmentAttemptID;

                //Don't request a new assign ID if there are no metrics to send
                if (GetFailedMetricsByAssignID(orphanID).Count > 0)
                {
                    if(webConnectionForOrphans == null)
                    {
                        webConnectionForOrphans = new cmWebConnection_SableAPI_v2(webConnection);
                    }
                    Debug.Log(string.Format("Getting assign ID for orphans. RubricVersion [{0}]", allMetrics[i].rubricVersionID));
                    webConnectionForOrphans.RubricVersionID = allMetrics[i].rubricVersionID;
                    // Subscribed once per request and removed only on a successful reply, so the
                    // retry after a failure reuses the same subscription.
                    webConnectionForOrphans.onAssignmentRequestReply += OnOrphanRequestAssignID;
                    webConnectionForOrphans.requestAssignmentID();

                    // Only one ID request runs at a time; the success handler calls this method
                    // again to reach the next orphan, which is found because renamed groups no
                    // longer contain "New".
                    break;
                }
            }
            else if (allMetrics[i].rubricVersionID == string.Empty)
            {
                Debug.LogWarning("<color=red>Orphan Metrics Lack Rubric Version. Cannot Send without RubricVersionID</color>");
            }
        }
    }

    void OnOrphanRequestAssignID(cmWebConnectionInterface sender, bool success, string assignmentID)
    {
        if (success)
        {
            // Every group with the stored placeholder takes the server ID, which makes it eligible
            // for the resend started below.
            SwitchMetricAssignIDs(orphanID, assignmentID);
            webConnectionForOrphans.onAssignmentRequestReply -= OnOrphanRequestAssignID;
            //Because the new assignment ID for orphans will not change after first attempt
            //We a new assignment ID to send more orphans is only necessary the first time
            SendOrphansWithNewID();
            Debug.Log("Sent orphans with new ID");
            SerializeAllPackets();

            if (!retrying)
            {
                CoroutineManager.get().startCoroutine(this.RetryFailedMetricSubmission);
            }
        }
        else
        {
            // A failure leads to another request after five seconds, unless one is already pending
            // or the orphan connection has an empty AssignmentID.
            if (!retryOrphanAssignAttempt && webConnectionForOrphans.AssignmentID != string.Empty)
            {
                CoroutineManager.get().startCoroutine(RetryOrphanAssignmentAttempt);
            }
        }
    }

    IEnumerator RetryOrphanAssignmentAttempt(CoroutineAgentInterface sender, object param = null)
    {
        Debug.Log("RetryGetAssignmentAttempt in 5s");
        // The flag covers only the wait; it is cleared after the new request goes out, so a
        // failure reply can schedule the next attempt.
        retryOrphanAssignAttempt = true;
        yield return new WaitForSeconds(5f);
        webConnectionForOrphans.requestAssignmentID();
        retryOrphanAssignAttempt = false;
    }

    public void SerializeAllPackets()
    {
        if (writer == null)
        {
            writer = new MetricWriter();
        }

        // The full list is rewritten each time, not appended, so the file always mirrors memory.
        writer.SerializeToPath(allMetrics, metricsSerializePath);
    }

    private void SerializeAssignID()
    {
        if (onRequestAssignIDSerialize != null)
        {
            onRequestAssignIDSerialize(this);
        }
    }

    private void DeserializeEvents()
    {
        if (reader == null)
        {
            reader = new MetricReader();
        }

        // If there is no file, the in-memory list is left as it was.
        if (File.Exists(metricsSerializePath))
        {
            try
            {
                // A load error is logged and swallowed, so construction continues without the
                // saved data.
                reader.loadFromPath(metricsSerializePath);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            if (reader.deserializedPackets != null)
            {
                // The loaded list replaces memory rather than merging with it; MergeCloudSavedData
                // is the merging path.
                allMetrics = reader.deserializedPackets;
            }
        }
    }

    void SendAllUnsentMetrics()
    {
        // Loading has to come first, so the resend sees the saved unsent events.
        DeserializeEvents();
        if (!retrying)
        {
            CoroutineManager.get().startCoroutine(this.RetryFailedMetricSubmission);
        }
    }

    public void StartFresh()
    {
        // The placeholder is "New_" plus the local time in the current culture's default format,
        // which GetLatestOrphan later parses back with TryParse.
        assignID = "New_" + System.DateTime.Now.ToString();
        webConnection.assignAssignmentID(assignID);
        SerializeAssignID();
        // The ID request goes out before the orphans are handled, so SendOrphansWithNewID already
        // excludes the new placeholder and only older groups are treated as orphans.
        GetAssignID();
        SendOrphansWithNewID();
        SerializeAllPackets();
    }

    public void Continue()
    {
        //Only deserialize local data grabs an ID
        assignID = webConnection.AssignmentID;
        
        //Only the "Create New Session" puts an "OLD"
        if (assignID == "OLD")
        {
            assignID = "New_" + System.DateTime.Now.ToString();
            SerializeAssignID();
            GetAssignID();
        }
        //Only that a RubricVersionID is passed through the inspector will request a new assignmentID
        else if(!assignID.Contains("New"))
        {
            webConnection.assignAssignmentID(assignID);
        }

        //In the situation that there was no ID passed, this pulls the latest orphan ID to keep using
        else
        {
            // Yields null when no placeholder time parses; SwitchMetricAssignIDs then matches no
            // group and nothing is renamed.
            string latestOrphan = GetLatestOrphan();
            string newID = "New_" + System.DateTime.Now.ToString();
            // The newest orphan's events move under the fresh placeholder, so the assignment reply
            // renames them to the new server ID along with any events logged from now on.
            SwitchMetricAssignIDs(latestOrphan, newID);
            assignID = newID;
            SerializeAssignID();
            GetAssignID();
        }

        SendOrphansWithNewID();
    }

    void GetAssignID()
    {
        // The handler stays subscribed through failed attempts and removes itself on success.
        webConnection.onAssignmentRequestReply += OnSableAssignmentRequestReply;
        webConnection.requestAssignmentID();
    }

    private void OnSableAssignmentRequestReply(cmWebConnectionInterface sender, bool success, string assignmentID)
    {
        if (success)
        {
            // Every group under the placeholder, including an orphan adopted by Continue, takes
            // the server ID before assignID changes, so later events land in the same group.
            SwitchMetricAssignIDs(assignID, assignmentID);
            assignID = assignmentID;

            SerializeAssignID();

            // Didn't have a chance to unsubscribe if retrying is already set to 
            // false, which is what caused an infinite loop of failed connection
            // and triple submissions. DE2572
            if (!retrying)
            {
                // Starts a resend so events stored under the placeholder are sent under the real
                // ID.
                CoroutineManager.get().startCoroutine(this.RetryFailedMetricSubmission);
            }
            webConnection.onAssignmentRequestReply -= OnSableAssignmentRequestReply;

            if (onAssignIdUpdate != null)
            {
                onAssignIdUpdate(this);
            }
            SerializeAllPackets();
        }
        else
        {
            if (!retryAssignAttempt) 
            {
                CoroutineManager.get().startCoroutine(this.RetryGetAssignmentAttempt);
            }
        }
    }

    private IEnumerator RetryGetAssignmentAttempt(CoroutineAgentInterface sender, object param = null)
    {
        Debug.Log("RetryGetAssignmentAttempt in 5s");
        // The flag spans the wait and is cleared after the new request is issued.
        retryAssignAttempt = true;
        yield return new WaitForSeconds(5f);
        webConnection.requestAssignmentID();
        retryAssignAttempt = false;
    }

    public void onShutdown()
    {
        
    }

    private bool HasAssignID(string ID) {
        for (int i = 0; i < allMetrics.Count; i++)
        {
            // An exact, case-sensitive match; a placeholder and a real ID never collide.
            if (allMetrics[i].assignmentAttemptID == ID)
            {
                return true;
            }
        }
        return false;
    }

    private bool AssignIDHasMetric(string ID, cmEvent metric)
    {
        for (int i=0; i<allMetrics.Count; i++)
        {
            if (allMetrics[i].assignmentAttemptID == ID)
            {
                for (int j=0; j<allMetrics[i].events.Count; j++)
                {
                    // Events are identified only by eID, so a new event with a known eID replaces
                    // the stored one.
                    if (allMetrics[i].events[j].Key.eID == metric.eID)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    private void AddToAllMetrics(string ID, cmEvent newEvent, bool status)
    {
        for (int i = 0; i < allMetrics.Count; i++)
        {
            if (allMetrics[i].assignmentAttemptID == ID)
            {
                // Appends to every group carrying the ID; if none does, the event is dropped,
                // which is why callers create the group first.
                allMetrics[i].events.Add(new MetricWriter.savedEvent(newEvent, status));
            }
        }
    }

    private void EditAllMetrics(string ID, cmEvent changedEvent, bool changedStatus)
    {
        for (int i = 0; i < allMetrics.Count; i++)
        {
            if (allMetrics[i].assignmentAttemptID == ID)
            {
                for (int j = 0; j < allMetrics[i].events.Count; j++)
                {
                    if (allMetrics[i].events[j].Key.eID == changedEvent.eID)
                    {
                        // The event and flag are replaced as a new pair; this is also how a
                        // success reply sets the sent flag to true.
                        allMetrics[i].events[j] = new MetricWriter.savedEvent(changedEvent, changedStatus);
                    }
                }
            }
        }
    }

    private void SwitchMetricAssignIDs(string oldID, string newID)
    {
        for (int i=0; i<allMetrics.Count; i++)
        {
            if (allMetrics[i].assignmentAttemptID == oldID)
            {
                // Every group with oldID is renamed; if newID already names a group, both groups
                // then share that ID.
                allMetrics[i].assignmentAttemptID = newID;
            }
        }
    }
    
    /// <summary>
    /// Parses the time after "New_" in each placeholder; a placeholder whose time cannot be parsed
    /// is skipped. Returns null when there are no orphans.
    /// </summary>
    private string GetLatestOrphan()
    {
        // The default DateTime is the earliest value, so any parsed time beats it; ties keep the
        // first group found.
        System.DateTime latestOrphanDate = new System.DateTime();

        string mostRecentOrphanID = null;
        for (int i=0; i<allMetrics.Count; i++)
        {
            //If it contains "New", it's an orphan
            if (allMetrics[i].assignmentAttemptID.Contains("New"))
            {
                System.DateTime orphanID;
                // Placeholder times T1 and T2 with T2 later return T2's ID; "New" alone leaves an
                // empty string that does not parse, so it is skipped.
                if (!System.DateTime.TryParse(allMetrics[i].assignmentAttemptID.Replace("New_",string.Empty), out orphanID))
                {
                    continue;
                }
                int comparison = (System.DateTime.Compare(orphanID, latestOrphanDate));
                if (comparison > 0)
                {
                    mostRecentOrphanID = allMetrics[i].assignmentAttemptID;
                    latestOrphanDate = orphanID;
                }
            }
        }
        return mostRecentOrphanID;
    }

    private List<cmEvent> GetFailedMetricsByAssignID(string ID)
    {
        Debug.Log("GetFailedMetricsByAssignID: " + ID);
        List<cmEvent> failedPackets = new List<cmEvent>();
        for (int i=0; i<allMetrics.Count; i++)
        {
            if (allMetrics[i].assignmentAttemptID == ID)
            {
                for (int j = 0; j < allMetrics[i].events.Count; j++)
                {
                    MetricWriter.savedEvent metric = allMetrics[i].events[j];
                    // The flag is false until a success reply, so this collects both failed and
                    // unanswered events.
                    if (!metric.Value)
                    {
                        failedPackets.Add(allMetrics[i].events[j].Key);
                    }
                }
            }
        }
        return failedPackets;
    }

    private cmEvent GetMetric(string assignID, string metricID)
    {
        cmEvent ev = new cmEvent();
        for (int i=0; i<allMetrics.Count; i++)
        {
            if (allMetrics[i].assignmentAttemptID == assignID)
            {
                for (int j=0; j<allMetrics[i].events.Count; j++)
                {
                    MetricWriter.savedEvent found = allMetrics[i].events[j];
                    if (found.Key.eID == metricID)
                    {
                        return allMetrics[i].events[j].Key;
                    }
                }
            }
        }
        // With no match, an empty new event is returned rather than null.
        return ev;
    }

    public void MergeCloudSavedData()
    {
        if (File.Exists(metricsSerializePath))
        {
            if (reader == null)
            {
                reader = new MetricReader();
            }
            // Unlike DeserializeEvents, load errors are not caught here and propagate to the
            // caller.
            reader.loadFromPath(metricsSerializePath);

            // The logged count is the number of ID groups, not events.
            Debug.Log("<color=yellow>allMetrics numMetrics before merge: " + allMetrics.Count + "</color>");
            MergeSavedPackets(reader.deserializedPackets);
            Debug.Log("<color=yellow>allMetrics numMetrics after merge: " + allMetrics.Count + "</color>");
        }
    }

    private void MergeSavedPackets(List<MetricWriter.savedPackets> savedPacketsToMerge)
    {
        for (int i=0; i < savedPacketsToMerge.Count; i++)
        {
            if (HasAssignID(savedPacketsToMerge[i].assignmentAttemptID))
            {
                for (int j=0; j < savedPacketsToMerge[i].events.Count; j++)
                {
                    if (AssignIDHasMetric(savedPacketsToMerge[i].assignmentAttemptID, savedPacketsToMerge[i].events[j].Key))
                    {
                        //allMetrics (the local saved metrics) are more up to date than what was found save on Unity Cloud
                        if (System.DateTime.Compare(
                            System.Convert.ToDateTime(GetMetric(savedPacketsToMerge[i].assignmentAttemptID, savedPacketsToMerge[i].events[j].Key.eID).Time),
                            System.Convert.ToDateTime(savedPacketsToMerge[i].events[j].Key.Time)) < 0)
                        {
                            EditAllMetrics(savedPacketsToMerge[i].assignmentAttemptID, savedPacketsToMerge[i].events[j].Key, savedPacketsToMerge[i].events[j].Value);
                        }
                    }
                    else
                    {
                        AddToAllMetrics(savedPacketsToMerge[i].assignmentAttemptID, savedPacketsToMerge[i].events[j].Key, savedPacketsToMerge[i].events[j].Value);
                    }
                }
            }
            else
            {
                // A group new to memory takes the current connection's application ID but keeps
                // the saved rubric version.
                allMetrics.Add(new MetricWriter.savedPackets(savedPacketsToMerge[i].assignmentAttemptID, webConnection.ApplicationID, savedPacketsToMerge[i].rubricVersionID));
                for (int j=0; j < savedPacketsToMerge[i].events.Count; j++)
                {
                    AddToAllMetrics(savedPacketsToMerge[i].assignmentAttemptID, savedPacketsToMerge[i].events[j].Key, savedPacketsToMerge[i].events[j].Value);
                }
            }
        }
    }
}
