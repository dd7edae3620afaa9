using System;
using System.Text;

namespace Castle
{
	/// <summary>
	/// Builds the form-encoded bodies (application/x-www-form-urlencoded) posted to the research
	/// server's PHP pages: validateLogin.php and getSession.php. Every value is URL-escaped.
	/// The *Str methods give the body as text, the others as bytes (UTF-8; after escaping the text
	/// is plain ASCII).
	/// </summary>
	public static class cmResearchAPI
	{
		/// <summary>
		/// "username=…&amp;password=…&amp;db=…" for validateLogin.php, which answers "1" on success.
		/// </summary>
		public static string getAuthenticationParamStr(string username, string password, string database)
		{
			return "username=" + encode(username) + "&password=" + encode(password) + "&db=" + encode(database);
		}

		public static byte[] getAuthenticationParam(string username, string password, string database)
		{
			return GetBytes(getAuthenticationParamStr(username, password, database));
		}

		/// <summary>
		/// "applicationID=…&amp;username=…&amp;db=…" for getSession.php, which answers with the
		/// session id.
		/// </summary>
		public static string getSessionParamStr(string applicationID, string username, string database)
		{
			return "applicationID=" + encode(applicationID) + "&username=" + encode(username) + "&db=" + encode(database);
		}

		public static byte[] getSessionParam(string applicationID, string username, string database)
		{
			return GetBytes(getSessionParamStr(applicationID, username, database));
		}

		public static byte[] GetBytes(string str)
		{
			return Encoding.UTF8.GetBytes(str ?? string.Empty);
		}

		private static string encode(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return string.Empty;
			}
			return Uri.EscapeDataString(value);
		}
	}
}
