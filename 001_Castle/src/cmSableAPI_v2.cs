/*
 * Turns client data into JSON request bodies for authentication, assignment, metric and data-store
 * calls, and turns JSON replies back into the nested reply types. Builders either fill a request
 * type and serialize it with JsonUtility, or add Escape'd fields to a JSONObject. Each public
 * parse method builds a JSONObject from the reply text and passes it to a private run-parse
 * helper. That helper walks the object's keys and values pairwise, copies the keys it knows and
 * ignores the rest. The caller then sets success from the transport status string, and a reply
 * that is not a JSON object leaves every field at its default.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using JSONObject_v2;
using Castle;

public class cmSableAPI_v2
{
	/// <summary>
	/// Filled by parseAssignmentRequestPacket. assignment_id carries the server's numeric attempt
	/// id as text.
	/// </summary>
	public struct AssignmentPacketReply
	{
		public bool success;
		public string message;
		public string assignment_id;
		public string version_status;
		public string update_url;
	}

    public struct MetricPacketReply
    {
        public bool success;
        public string message;
        public int count;
        public string[] messages;
    }

    public class ExceptionPacketReply
    {
        public string message;

        public ExceptionPacketReply()
        {
        }
    }

    public struct ListStoreDataPackage
    {
        public string assignID;
        public string gameID;
        public string courseID;
        public string fileName;
        public string createdDate;
        public string updatedDate;
    }

    public struct ListStoreDataPacketReply
    {
        public bool success;
        public string message;
        public ListStoreDataPackage[] packages;
    }

    public struct StoreDatePacketReply
    {
        public bool success;
        public string message;
    }

    public struct RetrieveDatePacketReply
    {
        public bool success;
        public string message;
        public string data;
        public string assignID;

    }

    /// <summary>
    /// JsonUtility only serializes nested class fields whose types are marked Serializable, so both
    /// attributes are needed for the tuples array to appear in the output.
    /// </summary>
    [Serializable]
    public class MetricPacket
    {
        [Serializable]
        public class Metric
        {
            public string client_time = string.Empty;
            public string access = string.Empty;
            public string uid = string.Empty;
            public string answer = string.Empty;
        }

        public string authentication_token = string.Empty;
        public string assignment_attempt_id = string.Empty;
        public Metric[] tuples;

    }

    public class AuthPacketRequest
    {
        public string username = string.Empty;
        public string app_key = string.Empty;
        public string password = string.Empty;
    }

    public class AuthPacketReply
    {
        public bool success;
        public string token;
        public string message;
        public DateTime serverTime;
        public string user_first_name = string.Empty;
        public string user_last_name = string.Empty;
        public string role = string.Empty;
        /// <summary>
        /// Starts empty, and runParseAuthPacketReply appends to it, so it holds the sections from
        /// one reply.
        /// </summary>
        public List<CourseSection> available_course_sections = new List<CourseSection>();

        public class CourseSection
        {
            public string id;
            public string name;
            public List<string> teacher_fullname = new List<string>();

            public CourseSection(string _id, string _name)
            {
                id = _id;
                name = _name;
            }

            public override string ToString()
            {
                string rc = id + " " + name;
                for (int i = 0; i < teacher_fullname.Count; i++)
                {
                    rc += " " + teacher_fullname[i];
                }
                return rc;
            }
        }

        public AuthPacketReply(bool _s, string _t, string _m)
        {
            success = _s;
            token = _t;
            message = _m;
            // Stays the client's local time unless the reply has a server_time key.
            serverTime = DateTime.Now;
        }

        public override string ToString()
        {
            string rc = string.Format("Token {0} FirstName {1} LastName{2} Role{3} ", token, user_first_name, user_last_name, role);
            for (int i = 0; i < available_course_sections.Count; i++)
            {
                rc += " " + available_course_sections[i].ToString();
            }
            return rc;
        }
    }

    public struct DataStorePacketRequest
    {
        public string authentication_token;
        public string assignment_attempt_id;
        public string data;
    }

	/// <summary>
	/// Filled by parseMetricPacketRequest. assignment_id receives the value of the
	/// assignment_attempt_id key.
	/// </summary>
	public struct MetricPacketRequest
	{
		public string authentication_token;
		public string assignment_id;
		public string[] tuples;
	}

    public static string createAuthPacket(string user, string password, string app)
    {
        AuthPacketRequest req = new AuthPacketRequest();
        req.username = user;
        req.password = password;
        req.app_key = app;
        return JsonUtility.ToJson(req);
    }

    public static string createAssignmentRequestPacket(string sessionToken, string app, string platform, string device_info, string app_version, string course_section_id, string rubric_version_id)
    {
        JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
        // Every value passes through Escape before it is added, and Print(false) produces the
        // compact form.
        rc.AddField("authentication_token", Escape(sessionToken));
        rc.AddField("app_key", Escape(app));
        rc.AddField("course_section_id", Escape(course_section_id));
        rc.AddField("rubric_version_id", Escape(rubric_version_id));
        rc.AddField("platform", Escape(platform));
        rc.AddField("device_info", Escape(device_info));
        rc.AddField("app_version", Escape(app_version));
        return rc.Print(false);
    }

    public static string createMetricPacket(string sessionToken, string assignmentID, List<cmEvent> eventList)
    {
        // Same as createMetricPacketV2 with no time shift, so event times are sent as recorded.
        return createMetricPacketV2(sessionToken, assignmentID, eventList, new TimeSpan(0));
    }

    public static string createMetricPacketV2(string sessionToken, string assignmentID, List<cmEvent> eventList, TimeSpan timeShift)
    {
        MetricPacket packet = new MetricPacket();
        packet.authentication_token = sessionToken;

        // The comparison ignores case, so "None" or "NONE" sends an empty attempt id. assignmentID
        // must not be null, because ToLower is called on it.
        if (assignmentID.ToLower() != "none")
        {
            packet.assignment_attempt_id = assignmentID;
        }
        else
        {
            packet.assignment_attempt_id = string.Empty;
        }

        // One tuple per event, in list order. An empty list gives an empty tuples array.
        packet.tuples = new MetricPacket.Metric[eventList.Count];
        for (int j = 0; j < eventList.Count; j++)
        {
            MetricPacket.Metric ret = new MetricPacket.Metric();
            // timeShift moves every event by the same amount: an event at 10:00:00 with a shift of
            // +2 s is sent as 10:00:02.
            DateTime shiftedTime = eventList[j].FullTime + timeShift;
            // Produces the abbreviated day name, two-digit day, abbreviated month, four-digit
            // year, 24-hour time and the local UTC offset such as +01:00. Day and month names
            // follow the current culture.
            ret.client_time = shiftedTime.ToString("ddd, dd MMM yyyy HH:mm:ss zzz");
            ret.access = eventList[j].Access;
            ret.uid = eventList[j].ID;
            ret.answer = eventList[j].Value;
            packet.tuples[j] = ret;
        }
        Debug.Log("createMetricPacketV2 - assignment_attempt_id: " + packet.assignment_attempt_id + ", tuples: " + packet.tuples.Length);
        return JsonUtility.ToJson(packet);
    }

    public static string createDataStoreListPacket(string sessionToken, string course_section_id, string app_id) {
        JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
        rc.AddField("authentication_token", Escape(sessionToken));
        rc.AddField("app_key", Escape(app_id));
        return rc.Print(false);
    }

    public static string createDataStoreStorePacket(string sessionToken, string assignment_attempt_id, string saveData) {
        DataStorePacketRequest req = new DataStorePacketRequest();
        req.authentication_token = sessionToken;
        req.assignment_attempt_id = assignment_attempt_id;

        //Escaping is neccessary because there can be double quotes which would break the json format
        req.data = System.Security.SecurityElement.Escape(saveData);
        // JsonUtility adds its own JSON escaping on top. The server therefore receives the save
        // data with < > & " ' as XML entities, and whoever reads it back must decode them to get
        // the original text.
        return JsonUtility.ToJson(req);
    }

    public static string createDataStoreRetrievePacket(string sessionToken, string assignment_attempt_id) {
        JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
        rc.AddField("authentication_token", Escape(sessionToken));
        rc.AddField("assignment_attempt_id", Escape(assignment_attempt_id));
        return rc.Print(false);
    }

    /// <summary>
    /// Builds the same body as createDataStoreRetrievePacket.
    /// </summary>
    public static string createDataStoreDeletePacket(string sessionToken, string assignment_attempt_id) {
        JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
        rc.AddField("authentication_token", Escape(sessionToken));
        rc.AddField("assignment_attempt_id", Escape(assignment_attempt_id));
        return rc.Print(false);
    }

    /// <summary>
    /// Reads a metric request body back into a MetricPacketRequest. Keys other than the three
    /// handled ones are ignored.
    /// </summary>
    public static MetricPacketRequest parseMetricPacketRequest(string request)
    {
        MetricPacketRequest packet = new MetricPacketRequest();
        JSONObject obj = new JSONObject(request, -2, false, false);
		
		runParseMetricPacketRequest (obj, ref packet);
		
        return packet;
    }
	
	private static void runParseMetricPacketRequest(JSONObject obj, ref MetricPacketRequest rc)
	{
		if (obj.type == JSONObject.Type.OBJECT)
		{
			for (int i = 0; i < obj.list.Count; i++)
			{
				// keys and list run in parallel: keys[i] names the value held at list[i].
				string key = (string)obj.keys[i];
				JSONObject j = (JSONObject)obj.list[i];
				
				if (key == "authentication_token")
				{
					rc.authentication_token = j.str;
				}
				else if (key == "assignment_attempt_id")
				{
					rc.assignment_id = j.str;
				}
				else if (key == "tuples")
				{
					rc.tuples = new string[j.list.Count];
					for (int k = 0; k < j.list.Count; k++)
					{
						// ToString yields each tuple's JSON text, so an object tuple stays a JSON
						// string that has to be parsed again.
						rc.tuples[k] = j.list[k].ToString();
					}
				}
			}
		}
	}
	
    /// <summary>
    /// The reverse of createAuthPacket. It copies username, password and app_key, and leaves a
    /// field empty when its key is missing.
    /// </summary>
    public static AuthPacketRequest parseAuthPacketRequest(string request)
    {
        AuthPacketRequest packet = new AuthPacketRequest();
        JSONObject obj = new JSONObject(request, -2, false, false);

        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "username")
                {
                    packet.username = j.str;
                }
                else if (key == "password")
                {
                    packet.password = j.str;
                }
                else if (key == "app_key")
                {
                    packet.app_key = j.str;
                }

            }
        }
        return packet;
    }

    public static AuthPacketReply parseAuthPacketReply(string reply, string status)
    {
        AuthPacketReply packet = new AuthPacketReply(false,string.Empty,string.Empty);
        JSONObject obj = new JSONObject(reply, -2, false, false);

        runParseAuthPacketReply(obj, ref packet);

        // Success requires status to be exactly "200". "OK", "ProtocolError" and any other text
        // all give false, whatever the reply body says.
        if (status == "200")
        {
            packet.success = true;
        }
        else if (status == "ProtocolError")
        {
            packet.success = false;
        }
        else
        {
            packet.success = false;
        }

        return packet;
    }

    private static void runParseAuthPacketReply(JSONObject obj, ref AuthPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "authentication_token")
                {
                    rc.token = j.str;
                }
                else if (key == "message")
                {
                    rc.message = j.str;
                }
                else if (key == "user_first_name")
                {
                    rc.user_first_name = j.str;
                }
                else if (key == "user_last_name")
                {
                    rc.user_last_name = j.str;
                }
                else if (key == "role")
                {
                    rc.role = j.str;
                }
                else if (key == "available_course_sections")
                {
                    // Each array element is parsed by parseCourseSection and appended in order.
                    for (int k = 0; k < j.list.Count; k++)
                    {
                        rc.available_course_sections.Add(parseCourseSection(j.list[k]));
                    }
                }
                else if (key == "server_time")
                {
                    // DateTime.Parse uses the current culture. It throws FormatException on text
                    // it cannot read, and that exception propagates out of parseAuthPacketReply.
                    rc.serverTime = DateTime.Parse(j.str);
                }
            }
        }
    }

    private static AuthPacketReply.CourseSection parseCourseSection(JSONObject obj)
    {
        AuthPacketReply.CourseSection rc = new AuthPacketReply.CourseSection(string.Empty,string.Empty);

        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                Debug.Log("KEY: " + key);
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "id")
                {
                    // ToString gives the value's JSON text: a numeric id 12 becomes "12", while a
                    // string id keeps its quote marks.
                    rc.id = j.ToString();
                }
                else if (key == "name")
                {
                    rc.name = j.str;
                }
                else if (key == "teachers")
                {
                }
            }
        }
        // The teachers key is matched but its value is never read, so teacher_fullname is empty in
        // every parsed section.
        Debug.Log("courseSection parsed. id: " + rc.id + ", name: " + rc.name);
        return rc;
    }

    public static ExceptionPacketReply parseExceptionReply(string reply)
    {
        ExceptionPacketReply packet = new ExceptionPacketReply();
        JSONObject obj = new JSONObject(reply, -2, false, false);

        runParseExceptionReply(obj, ref packet);
        return packet;
    }

    private static void runParseExceptionReply(JSONObject obj, ref ExceptionPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
                    rc.message = j.str;
                }
            }
        }
    }

    public static AssignmentPacketReply parseAssignmentRequestPacket(string reply, string status)
    {
        AssignmentPacketReply packet = new AssignmentPacketReply();
        JSONObject obj = new JSONObject(reply, -2, false, false);

        runParseAssignmentPacketReply(obj, ref packet);

        // Success needs status to be exactly "OK". The body is parsed either way, so a failed
        // reply still carries its message.
        if (status == "OK")
        {
            packet.success = true;
        }
        else
        {
            packet.success = false;
        }

        return packet;
    }

    private static void runParseAssignmentPacketReply(JSONObject obj, ref AssignmentPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "assignment_attempt_id")
                {
                    // The attempt id is read as a number, so 42 in the reply becomes "42".
                    rc.assignment_id = j.n.ToString();
                }
                else if (key == "message")
                {
                    rc.message = j.str;
                }
                else if (key == "version_status")
                {
                    rc.version_status = j.str;
                }
                else if (key == "update_url")
                {
                    rc.update_url = j.str;
                }
            }
        }
    }

    public static MetricPacketReply parseMetricPacketReply(string reply, string status)
    {
        MetricPacketReply rc = new MetricPacketReply();
        Debug.Log("parseMetricPacketReply - reply: " + reply + ", status: " + status);
        JSONObject obj = new JSONObject(reply, -2, false,false);

        runParseMetricPacketReply(obj, ref rc);

        // Both the transport status and the body must agree: status "OK" or "200", and message
        // exactly "success". Status "OK" with message "saved" gives false.
        if (status == "OK" || status == "200")
        {
            if (rc.message == "success") { rc.success = true; }
            else { rc.success = false; }
        }
        else
        {
            rc.success = false;
        }
        return rc;
    }

    private static void runParseMetricPacketReply(JSONObject obj, ref MetricPacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
                    rc.message = j.str;
                }
                else if (key == "count")
                {
                    // The cast truncates toward zero, so 3.7 becomes 3.
                    rc.count = (int)j.n;
                }
                else if (key == "messages")
                {
                    rc.messages = new string[j.list.Count];
                    for (int k = 0; k < j.list.Count; k++)
                    {
                        // Each entry keeps its JSON text, so string messages keep their quote
                        // marks.
                        rc.messages[k] = j.list[k].ToString();
                    }
                }
            }
        }
    }

    public static ListStoreDataPacketReply parseListStoreDataPacketReply(string reply, string status) {
        ListStoreDataPacketReply rc = new ListStoreDataPacketReply();

        JSONObject obj = new JSONObject(reply, -2, false, false);

        runParseListStoreDataPacketReply(obj, ref rc);

        Debug.Log(status);

        // Success follows the status only; the message is not consulted.
        if (status == "OK" || status == "200") {
            rc.success = true;
        }
        else {
            rc.success = false;
        }

        return rc;
    }

    private static void runParseListStoreDataPacketReply(JSONObject obj, ref ListStoreDataPacketReply rc) {
        if (obj.type == JSONObject.Type.OBJECT) {
            for (int i = 0; i < obj.list.Count; i++) {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
                    rc.message = j.str;
                }
                else if (key == "assignment_attempts")
                {
                    // packages stays null when the reply has no assignment_attempts key. An empty
                    // array gives a zero-length one.
                    rc.packages = new ListStoreDataPackage[j.list.Count];
                    for (int k = 0; k < j.list.Count; k++)
                    {
                        rc.packages[k] = new ListStoreDataPackage();
                        // Passing the array element by ref fills that struct in place; a copy
                        // would be discarded.
                        runParseListStoreDataPackage(j.list[k], ref rc.packages[k]);
                    }


                }
            }
        }
    }

    private static void runParseListStoreDataPackage(JSONObject obj, ref ListStoreDataPackage rc)
    {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "id")
                {
                    // id, game_id and course_id are read as numbers. The file name and timestamps
                    // are kept as the raw strings sent.
                    rc.assignID = j.n.ToString();
                }
                else if (key == "game_id")
                {
                    rc.gameID = j.n.ToString();
                }
                else if (key == "course_id")
                {
                    rc.courseID = j.n.ToString();
                }
                else if (key == "file_name")
                {
                    rc.fileName = j.str;
                }
                else if (key == "created_at")
                {
                    rc.createdDate = j.str;
                }
                else if (key == "updated_at")
                {
                    rc.updatedDate = j.str;
                }
            }
        }
    }

    public static StoreDatePacketReply parseStoreDataPacketReply(string reply, string status) {
        StoreDatePacketReply rc = new StoreDatePacketReply();
        JSONObject obj = new JSONObject(reply, -2, false, false);

        runParseStoreDatePacketReply(obj, ref rc);

        // As with the list reply, success depends only on status.
        if (status == "OK" || status == "200") {
            rc.success = true;
        }
        else {
            rc.success = false;
        }

        return rc;
    }

    private static void runParseStoreDatePacketReply(JSONObject obj, ref StoreDatePacketReply rc)
    {
        if (obj.type == JSONObject.Type.OBJECT) {
            for (int i = 0; i < obj.list.Count; i++) {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message") {
                    rc.message = j.str;
                }
            }
        }    
    }

    public static RetrieveDatePacketReply parseRetrieveDatePacketReply(string reply, string status) {
        RetrieveDatePacketReply rc = new RetrieveDatePacketReply();

        JSONObject obj = new JSONObject(reply, -2, false, false);

        runParseRetrieveDatePacketReply(obj, ref rc);

        Debug.Log("parseRetrieveDatePacketReply status: " + status);

        if (status == "OK" || status == "200") {
            rc.success = true;
        }
        else {
            rc.success = false;
        }

        return rc;
    }

    private static void runParseRetrieveDatePacketReply(JSONObject obj, ref RetrieveDatePacketReply rc) {
        if (obj.type == JSONObject.Type.OBJECT)
        {
            for (int i = 0; i < obj.list.Count; i++)
            {
                string key = (string)obj.keys[i];
                JSONObject j = (JSONObject)obj.list[i];

                if (key == "message")
                {
                    rc.message = j.str;
                }
                else if (key == "data") {
                    // data is copied as the raw string. Any entity-escaping applied by
                    // createDataStoreStorePacket is not undone here.
                    rc.data = j.str;
                }
                else if (key == "assignment_attempt_id")
                {
                    rc.assignID = j.n.ToString();
                }
            }
        }
    }

    /// <summary>
    /// XML escaping runs first and turns &lt; &gt; &amp; " ' into entities. Backslash and the
    /// control characters \b \f \r \t then become two-character escapes, and a newline becomes
    /// "&lt;br&gt;". Because "&lt;br&gt;" is added after the XML step, it is not itself escaped:
    /// "a&lt;b" plus a newline becomes "a&amp;lt;b&lt;br&gt;".
    /// </summary>
    public static string Escape(string aText)
    {
        aText = System.Security.SecurityElement.Escape(aText);
        string rc = string.Empty;
        if (aText != null)
        {
            StringBuilder sb = new StringBuilder(aText, aText.Length * 2);
            sb = sb.Replace('"', '"');
            // Backslashes are doubled before the later replacements add their own, so those
            // inserted backslashes are not doubled again.
            sb = sb.Replace(@"\", @"\\");
            sb = sb.Replace("\b", @"\b");
            sb = sb.Replace("\f", @"\f");
            sb = sb.Replace("\n", "<br>");
            sb = sb.Replace("\r", @"\r");
            sb = sb.Replace("\t", @"\t");
            return sb.ToString();
        }
        // Reached only when the escaped text is null; the null is logged and returned.
        Debug.LogError("You are trying to clean a null string");
        return aText;
    }

    /// <summary>
    /// Hashes the UTF-8 bytes with SHA-256 and writes the result as 64 lowercase hex digits.
    /// </summary>
    public static string hashPassword(string password)
    {
        var sha = new System.Security.Cryptography.SHA256Managed();
        var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));
        var s = string.Empty;
        for (int i = 0; i < hash.Length; ++i)
        {
            var hex = hash[i].ToString("X").ToLower();
            // "X" drops the leading zero, so byte 0x0A first gives "a". It is padded to "0a" to
            // keep two digits per byte.
            if (hex.Length < 2)
                s += "0" + hex;
            else
                s += hex;
        }

        return s;
    }
}
