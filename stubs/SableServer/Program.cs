// Stand-in for the learning program's sign-in/metrics/save server, written from the client's calls
// (cmWebConnection_SableAPI_v2 / cmSableAPI_v2, cmWebConnection_SableAPI_v1, cmWebConnection_SableAPI,
// cmWebConnection_ResearchAPI / cmWebConnection_DotNet). It listens on 127.0.0.1 only and answers in
// the reply shapes those classes parse. Paths: see README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SableServer
{
	/// <summary>
	/// Runs a single-threaded HTTP loop. Main reads --port, --data and --users pairs and builds the
	/// Store, using users.txt beside the program when the data folder has none. It then takes one
	/// request at a time, reads its body as UTF-8 and passes it to handle. handle routes by the
	/// first path segment and the action after it to a handler that reads JSON or form fields and
	/// returns a Reply; most handlers first look up the sign-in token through the Store.
	/// Reply.Result is only the console log text, and any exception while handling becomes a 400
	/// "Bad request".
	/// </summary>
	public class Reply
	{
		public int Code = 200;
		public string Body = string.Empty;
		public string ContentType = "application/json";
		public string Result = string.Empty;

		public static Reply Json(int code, JObject body, string result)
		{
			return new Reply { Code = code, Body = body.ToString(Formatting.None), Result = result };
		}

		public static Reply Text(string body, string result)
		{
			return new Reply { Body = body, ContentType = "text/plain", Result = result };
		}

		public static Reply Message(int code, string message, string result)
		{
			return Json(code, new JObject { ["message"] = message }, result);
		}
	}

	public static class Program
	{
		private static Store store;

		public static int Main(string[] args)
		{
			int port = 8123;
			string dir = "SableData";
			string usersFile = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				switch (args[i])
				{
					case "--port": port = int.Parse(args[++i]); break;
					case "--data": dir = args[++i]; break;
					case "--users": usersFile = args[++i]; break;
				}
			}
			Directory.CreateDirectory(dir);
			if (usersFile == null)
			{
				usersFile = Path.Combine(dir, "users.txt");
				if (!File.Exists(usersFile))
				{
					usersFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt");
				}
			}
			store = new Store(dir, usersFile);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			Console.WriteLine("SableServer on http://127.0.0.1:" + port + "/ data " + Path.GetFullPath(dir) + ", " + store.UserCount + " users from " + usersFile);
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				string path = ctx.Request.Url.AbsolutePath;
				string action = "?";
				Reply reply;
				try
				{
					string body;
					using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
					{
						body = r.ReadToEnd();
					}
					reply = handle(ctx.Request.HttpMethod, path, body, out action);
				}
				catch (Exception e)
				{
					reply = Reply.Message(400, "Bad request", "error " + e.GetType().Name + ": " + e.Message);
				}
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
					ctx.Response.StatusCode = reply.Code;
					ctx.Response.ContentType = reply.ContentType + "; charset=utf-8";
					ctx.Response.ContentLength64 = bytes.Length;
					// Mono's HttpListener shuts a kept-alive connection after 15 s idle, even as the client's next
					// request arrives on it: "Connection: close" makes the client open a new one for each request.
					ctx.Response.KeepAlive = false;
					ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
					ctx.Response.OutputStream.Close();
				}
				catch (Exception e)
				{
					reply.Result += " (reply not sent: " + e.Message + ")";
				}
				Console.WriteLine(DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " " + ctx.Request.HttpMethod + " " + path + " " + action + " " + reply.Code + " " + reply.Result);
			}
		}

		/// <summary>
		/// The first path segment names the server kind (v2, v1, sable, research), the rest the call.
		/// </summary>
		private static Reply handle(string method, string path, string body, out string action)
		{
			string[] seg = path.Trim('/').Split(new[] { '/' }, 2);
			string kind = seg[0].ToLowerInvariant();
			action = seg.Length > 1 ? seg[1].TrimEnd('/') : string.Empty;
			if (action == "forgot")
			{
				return Reply.Text("Password reset is not offered by this stand-in server. Ask whoever runs it for the users file.", "forgot-password page");
			}
			if (kind == "research")
			{
				return research(action, parseForm(body));
			}
			if (kind != "v2" && kind != "v1" && kind != "sable")
			{
				return Reply.Message(404, "Not found", "unknown path");
			}
			JObject f = parseFields(body);
			if (action == "data")
			{
				// SABLEv1 posts every data-store call to the bare DataSaveURL: tell them apart by the body.
				action = f["data"] != null ? "data/save_progress" : f["assignment_attempt_id"] != null ? "data/get_progress" : "data/get_saved_attempts";
			}
			switch (action)
			{
				case "auth": return auth(f);
				case "assignment": return assignment(f);
				case "metrics": return metrics(kind, f);
				case "data/get_saved_attempts": return savedAttempts(f);
				case "data/save_progress": return saveProgress(f);
				case "data/get_progress": return getProgress(f);
			}
			return Reply.Message(404, "Not found", "unknown action");
		}

		#region fields
		/// <summary>
		/// A JSON object, or form fields (key=value&amp;...) when the body is not JSON. Dates stay text.
		/// </summary>
		private static JObject parseFields(string body)
		{
			string t = body.Trim();
			if (t.StartsWith("{"))
			{
				using (JsonTextReader r = new JsonTextReader(new StringReader(t)) { DateParseHandling = DateParseHandling.None })
				{
					return JObject.Load(r);
				}
			}
			JObject o = new JObject();
			foreach (KeyValuePair<string, string> kv in parseForm(body))
			{
				o[kv.Key] = kv.Value;
			}
			return o;
		}

		/// <summary>
		/// Form fields split on '&amp;' and the first '='; %XX escapes are undone, the client's own
		/// %amp% and %quot% placeholders are kept as sent.
		/// </summary>
		private static List<KeyValuePair<string, string>> parseForm(string body)
		{
			List<KeyValuePair<string, string>> rc = new List<KeyValuePair<string, string>>();
			foreach (string part in body.Trim().Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = part.IndexOf('=');
				string key = eq < 0 ? part : part.Substring(0, eq);
				string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
				rc.Add(new KeyValuePair<string, string>(unescapeUrl(key), unescapeUrl(value)));
			}
			return rc;
		}

		private static string unescapeUrl(string s)
		{
			try
			{
				return Uri.UnescapeDataString(s);
			}
			catch (Exception)
			{
				return s;
			}
		}

		/// <summary>
		/// The first field named like one of names (case ignored), as text; numbers give their digits.
		/// </summary>
		private static string str(JObject o, params string[] names)
		{
			foreach (JProperty p in o.Properties())
			{
				if (names.Any(n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase)) && p.Value.Type != JTokenType.Null)
				{
					return p.Value.Type == JTokenType.String ? (string)p.Value : p.Value.ToString(Formatting.None);
				}
			}
			return null;
		}

		/// <summary>
		/// cmSableAPI_v2.Escape turns &amp; &lt; &gt; " ' into XML entities in JSONObject-built bodies.
		/// </summary>
		private static string unxml(string s)
		{
			if (s == null)
			{
				return null;
			}
			return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
		}

		private static User tokenUser(JObject f)
		{
			return store.UserOfToken(unxml(str(f, "authentication_token", "token")));
		}

		private static Reply badToken()
		{
			return Reply.Message(401, "Invalid authentication token", "no such token");
		}

		private static int number(string s)
		{
			int n;
			return int.TryParse((s ?? string.Empty).Trim(), out n) ? n : 0;
		}
		#endregion

		#region JSON kinds (SABLEv2, SABLEv1, SABLE)
		/// <summary>
		/// A wrong user or password gets HTTP 401 with the message text the v2 client lists; the
		/// client's transport turns any 401 into ReplyStatus "ProtocolError", which it maps to AUTH_FAILED.
		/// </summary>
		private static Reply auth(JObject f)
		{
			string email = str(f, "username", "email", "user", "login");
			User u = store.FindUser(email);
			if (u == null)
			{
				return Reply.Message(401, "User not found", "AUTH_FAILED unknown user " + email);
			}
			if (str(f, "password", "pass", "pw") != u.Password)
			{
				return Reply.Message(401, "Username and password combo not found", "AUTH_FAILED wrong password for " + u.Email);
			}
			JArray sections = new JArray();
			foreach (KeyValuePair<int, string> s in u.Sections)
			{
				sections.Add(new JObject { ["id"] = s.Key, ["name"] = s.Value });
			}
			string token = store.NewToken(u);
			JObject rc = new JObject
			{
				["message"] = "success",
				["authentication_token"] = token,
				["user_first_name"] = u.FirstName,
				["user_last_name"] = u.LastName,
				["role"] = u.Role,
				// RFC 1123 ("r"): DateTime.Parse reads it, and JSON readers leave it as text.
				["server_time"] = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture),
				["available_course_sections"] = sections
			};
			return Reply.Json(200, rc, "success " + u.Email + " token " + token);
		}

		private static Reply assignment(JObject f)
		{
			User u = tokenUser(f);
			if (u == null)
			{
				return badToken();
			}
			Attempt a = store.NewAttempt(u.Email, unxml(str(f, "app_key", "app", "application")), unxml(str(f, "course_section_id")), unxml(str(f, "rubric_version_id")));
			JObject rc = new JObject
			{
				["message"] = "success",
				["assignment_attempt_id"] = a.Id,
				["version_status"] = "current",
				["update_url"] = string.Empty
			};
			return Reply.Json(200, rc, "success attempt " + a.Id + " for " + u.Email);
		}

		private static Reply metrics(string kind, JObject f)
		{
			User u = tokenUser(f);
			if (u == null)
			{
				return badToken();
			}
			string attemptId = str(f, "assignment_attempt_id", "assignment_id") ?? string.Empty;
			JArray tuples = f["tuples"] as JArray ?? new JArray();
			string received = DateTime.UtcNow.ToString("o");
			store.AddMetricLines(tuples.Select(t => new JObject
			{
				["received"] = received,
				["kind"] = kind,
				["user"] = u.Email,
				["assignment_attempt_id"] = attemptId,
				["tuple"] = t
			}.ToString(Formatting.None)));
			JObject rc = new JObject { ["message"] = "success", ["count"] = tuples.Count, ["messages"] = new JArray() };
			return Reply.Json(200, rc, "success " + tuples.Count + " tuples, attempt '" + attemptId + "'");
		}

		private static Reply savedAttempts(JObject f)
		{
			User u = tokenUser(f);
			if (u == null)
			{
				return badToken();
			}
			JArray list = new JArray();
			foreach (Attempt a in store.SavedAttempts(u.Email, unxml(str(f, "app_key", "app", "application"))))
			{
				list.Add(new JObject
				{
					["id"] = a.Id,
					["game_id"] = gameId(a.AppKey),
					["course_id"] = number(a.CourseSection),
					["file_name"] = "attempt_" + a.Id + ".cecf",
					["created_at"] = a.Created.ToString("r", CultureInfo.InvariantCulture),
					["updated_at"] = store.SavedAt(a).ToString("r", CultureInfo.InvariantCulture)
				});
			}
			string message = list.Count > 0 ? "Saved attempts found" : "No saved attempts found";
			return Reply.Json(200, new JObject { ["message"] = message, ["assignment_attempts"] = list }, message.ToLowerInvariant() + " (" + list.Count + ")");
		}

		private static int gameId(string appKey)
		{
			int h = 0;
			foreach (char c in appKey ?? string.Empty)
			{
				h = (h * 31 + c) % 9973;
			}
			return h + 1;
		}

		private static Reply saveProgress(JObject f)
		{
			User u = tokenUser(f);
			if (u == null)
			{
				return badToken();
			}
			Attempt a = store.GetAttempt(unxml(str(f, "assignment_attempt_id")));
			if (a == null || !string.Equals(a.Email, u.Email, StringComparison.OrdinalIgnoreCase))
			{
				return Reply.Message(404, "Assignment attempt not found", "no attempt '" + str(f, "assignment_attempt_id") + "' of " + u.Email);
			}
			// Kept exactly as sent (the client XML-escapes it; its base64 text has nothing to escape).
			string data = str(f, "data") ?? string.Empty;
			store.Save(a, data);
			return Reply.Message(200, "Progress saved", "saved " + data.Length + " chars to attempt " + a.Id);
		}

		private static Reply getProgress(JObject f)
		{
			User u = tokenUser(f);
			if (u == null)
			{
				return badToken();
			}
			Attempt a = store.GetAttempt(unxml(str(f, "assignment_attempt_id")));
			if (a == null || !string.Equals(a.Email, u.Email, StringComparison.OrdinalIgnoreCase))
			{
				return Reply.Message(404, "Assignment attempt not found", "no attempt '" + str(f, "assignment_attempt_id") + "' of " + u.Email);
			}
			string data = store.Load(a) ?? string.Empty;
			JObject rc = new JObject
			{
				["message"] = data.Length > 0 ? "Progress found" : "No progress found",
				["data"] = data,
				["assignment_attempt_id"] = a.Id
			};
			return Reply.Json(200, rc, "attempt " + a.Id + ", " + data.Length + " chars");
		}
		#endregion

		#region RESEARCH (form posts to ServerURL + /validateLogin.php, /getSession.php, /addMetric.php)
		private static string formValue(List<KeyValuePair<string, string>> form, params string[] parts)
		{
			foreach (KeyValuePair<string, string> kv in form)
			{
				string key = kv.Key.ToLowerInvariant();
				if (parts.Any(p => key.Contains(p)))
				{
					return kv.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// The research client's form fields are read loosely: the user is any field whose name holds
		/// "user", "email" or "login", the password one holding "pass" or "pw".
		/// </summary>
		private static Reply research(string action, List<KeyValuePair<string, string>> form)
		{
			string email = formValue(form, "user", "email", "login");
			switch (action)
			{
				case "validateLogin.php":
				{
					User u = store.FindUser(email);
					bool ok = u != null && formValue(form, "pass", "pw") == u.Password;
					return Reply.Text(ok ? "1" : "0", ok ? "success " + u.Email : "AUTH_FAILED " + email);
				}
				case "getSession.php":
				{
					Attempt a = store.NewAttempt(email, formValue(form, "app", "game"), string.Empty, string.Empty);
					return Reply.Text(a.Id.ToString(CultureInfo.InvariantCulture), "session " + a.Id + " for " + email);
				}
				case "addMetric.php":
				{
					JObject fields = new JObject();
					foreach (KeyValuePair<string, string> kv in form)
					{
						fields[kv.Key] = kv.Value;
					}
					JObject line = new JObject { ["received"] = DateTime.UtcNow.ToString("o"), ["kind"] = "research", ["fields"] = fields };
					store.AddMetricLines(new[] { line.ToString(Formatting.None) });
					return Reply.Text("1", "stored metric, session " + formValue(form, "sessionid"));
				}
			}
			return Reply.Text("0", "unknown research page");
		}
		#endregion
	}
}
