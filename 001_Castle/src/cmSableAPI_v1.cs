/*
 * Turns sign-in, assignment, metric and data-store requests into JSON text, and turns the server's
 * replies back into plain structs. Each create method builds a JSONObject field by field and
 * prints it. Each parse method first sets its strings to empty and its arrays to empty arrays. It
 * then walks the keys of the parsed reply and copies the ones it knows, ignoring all others and
 * ignoring a reply that is not a JSON object. success is decided last. The helpers text, isOK and
 * isSuccess are shared by every parse method.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JSONObject_v2;

namespace Castle
{
	/// <summary>
	/// Builds and reads the JSON bodies of the first SABLE API (cmWebConnection_SableAPI_v1 and
	/// cmWebConnection_SableAPI). It has the shape of cmSableAPI_v2 with the v1 formats:
	/// - sign-in: {"username","app_key","password"} → {"message","authentication_token","server_time"}
	/// - assignment: {"authentication_token","app_key"} → {"message","assignment_attempt_id"}
	/// - metrics: {"authentication_token","assignment_attempt_id","tuples":[{"client_time","access",
	///   "uid","answer"}]} → {"message","count","messages"}
	/// - data store, all posted to one address and told apart by their fields: list
	///   {"authentication_token"} → {"message","assignment_attempts":[{"id","game_id","course_id",
	///   "file_name","created_at","updated_at"}]}; save {"authentication_token",
	///   "assignment_attempt_id","data"} → {"message"}; load {"authentication_token",
	///   "assignment_attempt_id"} → {"message","data","assignment_attempt_id"}.
	/// Values are written JSON-escaped, with no further escaping. A reply's ids may be JSON numbers
	/// or strings; either is read as its text. "success" is compared without regard to case, and a
	/// transport status counts as good when it is "OK" or "200".
	/// </summary>
	public static class cmSableAPI_v1
	{
		/// <summary>
		/// Result of parseAuthPacketReply; token, like message, is empty rather than null when the
		/// reply lacks it.
		/// </summary>
		public struct AuthPacketReply
		{
			public bool success;
			public string message;
			public string token;
			/// <summary>
			/// The server's clock; the local clock when the reply has no server_time.
			/// </summary>
			public DateTime serverTime;
		}

		public struct AssignmentPacketReply
		{
			public bool success;
			public string message;
			/// <summary>
			/// Empty when the reply has no assignment_attempt_id.
			/// </summary>
			public string assignment_id;
		}

		public struct MetricPacketReply
		{
			public bool success;
			public string message;
			/// <summary>
			/// Stays 0 unless the reply's count is a JSON number; a fractional count is truncated
			/// by the int cast.
			/// </summary>
			public int count;
			/// <summary>
			/// An empty array, not null, when the reply has no messages array.
			/// </summary>
			public string[] messages;
		}

		/// <summary>
		/// One saved attempt from the list reply. A field missing from the reply stays null, unlike
		/// the reply structs' strings, which start empty.
		/// </summary>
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
			/// <summary>
			/// An empty array when the reply has no assignment_attempts array.
			/// </summary>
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

		#region requests
		public static string createAuthPacket(string user, string password, string app)
		{
			JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
			rc.AddField("username", user);
			rc.AddField("app_key", app);
			rc.AddField("password", password);
			return rc.Print(false);
		}

		public static string createAssignmentRequestPacket(string sessionToken, string app)
		{
			JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
			rc.AddField("authentication_token", sessionToken);
			rc.AddField("app_key", app);
			return rc.Print(false);
		}

		/// <summary>
		/// One tuple per event, in list order. timeShift (server clock minus local clock) is added
		/// to each event's time. An assignment id of "none" (any case) is sent empty.
		/// </summary>
		public static string createMetricPacket(string sessionToken, string assignmentID, List<cmEvent> eventList, TimeSpan timeShift)
		{
			JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
			rc.AddField("authentication_token", sessionToken);
			// null and "none" in any case both send an empty id, which covers
			// SessionLogManager.NoSession ("None"), the session id before one is set.
			if (assignmentID == null || assignmentID.ToLower() == "none")
			{
				rc.AddField("assignment_attempt_id", string.Empty);
			}
			else
			{
				rc.AddField("assignment_attempt_id", assignmentID);
			}

			// An empty eventList still sends a tuples field holding an empty array.
			JSONObject tuples = new JSONObject(JSONObject.Type.ARRAY);
			for (int i = 0; i < eventList.Count; i++)
			{
				cmEvent ev = eventList[i];
				JSONObject tuple = new JSONObject(JSONObject.Type.OBJECT);
				// timeShift moves each local time onto the server's clock: a local 10:00:00 with a
				// shift of 30 seconds goes out as 10:00:30. Invariant culture makes the day and
				// month names English on any machine.
				tuple.AddField("client_time", (ev.FullTime + timeShift).ToString("ddd, dd MMM yyyy HH:mm:ss zzz", CultureInfo.InvariantCulture));
				tuple.AddField("access", ev.Access);
				tuple.AddField("uid", ev.ID);
				tuple.AddField("answer", ev.Value);
				tuples.Add(tuple);
			}
			rc.AddField("tuples", tuples);
			return rc.Print(false);
		}

		public static string createDataStoreListPacket(string sessionToken)
		{
			JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
			rc.AddField("authentication_token", sessionToken);
			return rc.Print(false);
		}

		public static string createDataStoreStorePacket(string sessionToken, string assignment_attempt_id, string saveData)
		{
			JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
			rc.AddField("authentication_token", sessionToken);
			rc.AddField("assignment_attempt_id", assignment_attempt_id);
			rc.AddField("data", saveData);
			return rc.Print(false);
		}

		public static string createDataStoreRetrievePacket(string sessionToken, string assignment_attempt_id)
		{
			JSONObject rc = new JSONObject(JSONObject.Type.OBJECT);
			rc.AddField("authentication_token", sessionToken);
			rc.AddField("assignment_attempt_id", assignment_attempt_id);
			return rc.Print(false);
		}
		#endregion

		#region replies
		/// <summary>
		/// message is never null (empty when the reply has none), so callers may test it directly.
		/// </summary>
		public static AuthPacketReply parseAuthPacketReply(string reply, string status)
		{
			AuthPacketReply rc = new AuthPacketReply();
			rc.message = string.Empty;
			rc.token = string.Empty;
			rc.serverTime = DateTime.Now;

			// If reply is not a JSON object, for example the "failed" that cmPacket records on a
			// transport failure, type is not OBJECT. The defaults set above then stand, and the
			// status alone decides success.
			JSONObject obj = new JSONObject(reply, -2, false, false);
			if (obj.type == JSONObject.Type.OBJECT)
			{
				// keys and list run in step, so keys[i] names list[i]. A repeated key is read
				// again, and its last value wins.
				for (int i = 0; i < obj.list.Count; i++)
				{
					string key = obj.keys[i];
					JSONObject j = obj.list[i];
					if (key == "message")
					{
						rc.message = text(j);
					}
					else if (key == "authentication_token")
					{
						rc.token = text(j);
					}
					else if (key == "server_time")
					{
						DateTime serverTime;
						// Parsed with invariant culture. A value that does not parse keeps the
						// local-clock fallback instead of failing the reply.
						if (DateTime.TryParse(text(j), CultureInfo.InvariantCulture, DateTimeStyles.None, out serverTime))
						{
							rc.serverTime = serverTime;
						}
					}
				}
			}
			// A "200" status with a message such as "Invalid password" still fails, and so does a
			// "success" body under a bad status.
			rc.success = isOK(status) && isSuccess(rc.message);
			return rc;
		}

		public static AssignmentPacketReply parseAssignmentRequestPacket(string reply, string status)
		{
			AssignmentPacketReply rc = new AssignmentPacketReply();
			rc.message = string.Empty;
			rc.assignment_id = string.Empty;

			JSONObject obj = new JSONObject(reply, -2, false, false);
			if (obj.type == JSONObject.Type.OBJECT)
			{
				for (int i = 0; i < obj.list.Count; i++)
				{
					string key = obj.keys[i];
					JSONObject j = obj.list[i];
					if (key == "message")
					{
						rc.message = text(j);
					}
					else if (key == "assignment_attempt_id")
					{
						rc.assignment_id = text(j);
					}
				}
			}
			// assignment_id may be filled even when success is false, so callers check success
			// first.
			rc.success = isOK(status) && isSuccess(rc.message);
			return rc;
		}

		/// <summary>
		/// success needs a good transport status and the message "success".
		/// </summary>
		public static MetricPacketReply parseMetricPacketReply(string reply, string status)
		{
			MetricPacketReply rc = new MetricPacketReply();
			rc.message = string.Empty;
			rc.messages = new string[0];

			JSONObject obj = new JSONObject(reply, -2, false, false);
			if (obj.type == JSONObject.Type.OBJECT)
			{
				for (int i = 0; i < obj.list.Count; i++)
				{
					string key = obj.keys[i];
					JSONObject j = obj.list[i];
					if (key == "message")
					{
						rc.message = text(j);
					}
					else if (key == "count" && j.type == JSONObject.Type.NUMBER)
					{
						rc.count = (int)j.n;
					}
					else if (key == "messages" && j.type == JSONObject.Type.ARRAY)
					{
						// Each entry goes through text, so a number becomes its printed form and a
						// JSON null becomes empty.
						rc.messages = new string[j.list.Count];
						for (int k = 0; k < j.list.Count; k++)
						{
							rc.messages[k] = text(j.list[k]);
						}
					}
				}
			}
			rc.success = isOK(status) && isSuccess(rc.message);
			return rc;
		}

		public static ListStoreDataPacketReply parseListStoreDataPacketReply(string reply, string status)
		{
			ListStoreDataPacketReply rc = new ListStoreDataPacketReply();
			rc.message = string.Empty;
			rc.packages = new ListStoreDataPackage[0];

			JSONObject obj = new JSONObject(reply, -2, false, false);
			if (obj.type == JSONObject.Type.OBJECT)
			{
				for (int i = 0; i < obj.list.Count; i++)
				{
					string key = obj.keys[i];
					JSONObject j = obj.list[i];
					if (key == "message")
					{
						rc.message = text(j);
					}
					else if (key == "assignment_attempts" && j.type == JSONObject.Type.ARRAY)
					{
						rc.packages = new ListStoreDataPackage[j.list.Count];
						for (int k = 0; k < j.list.Count; k++)
						{
							// Every array element gives a package, even one that is not an object;
							// such a package has all its fields null.
							rc.packages[k] = parseListStoreDataPackage(j.list[k]);
						}
					}
				}
			}
			// Only the transport status counts here. The message is read but not checked, unlike
			// sign-in, assignment and metrics.
			rc.success = isOK(status);
			return rc;
		}

		private static ListStoreDataPackage parseListStoreDataPackage(JSONObject obj)
		{
			ListStoreDataPackage rc = new ListStoreDataPackage();
			if (obj.type == JSONObject.Type.OBJECT)
			{
				for (int i = 0; i < obj.list.Count; i++)
				{
					string key = obj.keys[i];
					string value = text(obj.list[i]);
					if (key == "id")
					{
						rc.assignID = value;
					}
					else if (key == "game_id")
					{
						rc.gameID = value;
					}
					else if (key == "course_id")
					{
						rc.courseID = value;
					}
					else if (key == "file_name")
					{
						rc.fileName = value;
					}
					else if (key == "created_at")
					{
						rc.createdDate = value;
					}
					else if (key == "updated_at")
					{
						rc.updatedDate = value;
					}
				}
			}
			return rc;
		}

		public static StoreDatePacketReply parseStoreDataPacketReply(string reply, string status)
		{
			StoreDatePacketReply rc = new StoreDatePacketReply();
			rc.message = string.Empty;

			JSONObject obj = new JSONObject(reply, -2, false, false);
			if (obj.type == JSONObject.Type.OBJECT)
			{
				for (int i = 0; i < obj.list.Count; i++)
				{
					if (obj.keys[i] == "message")
					{
						rc.message = text(obj.list[i]);
					}
				}
			}
			// As with the list reply, success rests on the status alone.
			rc.success = isOK(status);
			return rc;
		}

		public static RetrieveDatePacketReply parseRetrieveDatePacketReply(string reply, string status)
		{
			RetrieveDatePacketReply rc = new RetrieveDatePacketReply();
			rc.message = string.Empty;
			rc.data = string.Empty;
			rc.assignID = string.Empty;

			JSONObject obj = new JSONObject(reply, -2, false, false);
			if (obj.type == JSONObject.Type.OBJECT)
			{
				for (int i = 0; i < obj.list.Count; i++)
				{
					string key = obj.keys[i];
					JSONObject j = obj.list[i];
					if (key == "message")
					{
						rc.message = text(j);
					}
					else if (key == "data")
					{
						// A data value that is not a string comes back as its printed JSON, not as
						// a string value.
						rc.data = text(j);
					}
					else if (key == "assignment_attempt_id")
					{
						rc.assignID = text(j);
					}
				}
			}
			rc.success = isOK(status);
			return rc;
		}
		#endregion

		/// <summary>
		/// A value as text: a string's value, a number as it was written, empty for null.
		/// </summary>
		private static string text(JSONObject j)
		{
			// STRING gives str, with null turned into empty; NULL gives empty; numbers, booleans,
			// objects and arrays give JSONObject.ToString().
			switch (j.type)
			{
				case JSONObject.Type.STRING:
					return j.str ?? string.Empty;
				case JSONObject.Type.NULL:
					return string.Empty;
				default:
					return j.ToString();
			}
		}

		private static bool isOK(string status)
		{
			// An exact, case-sensitive match, so "ok" or "200 OK" count as bad.
			return status == "OK" || status == "200";
		}

		private static bool isSuccess(string message)
		{
			// "Success" and "SUCCESS" match; a message with spaces around the word does not.
			return message != null && message.ToLower() == "success";
		}
	}
}
