// Stands in for the Unity engine: log output goes to standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// isDebugBuild is always false here, whereas Unity returns true in the editor and in
		/// development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		static void Write(string prefix, object message)
		{
			// Unity's log never throws: at exit (finalizers after Environment.Exit) standard output may be closed.
			try
			{
				Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
			}
			catch (Exception)
			{
			}
		}

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Error: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("Error: ", exception); }

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Write("Error: ", "Assertion failed");
			}
		}

		public static void Assert(bool condition, object message)
		{
			if (!condition)
			{
				Write("Error: ", "Assertion failed: " + message);
			}
		}

		/// <summary>
		/// DrawLine does nothing here; Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
	}
}
