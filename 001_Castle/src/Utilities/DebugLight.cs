/*
 * Keeps static batch text and a count; print resets both when the count is positive, while log and
 * timerPrint do nothing.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace Castle.Utilities
{
	public class DebugLight
	{
		static SimpleMainThreadTimer timer;
		static string batch;
		static int count;

		public DebugLight()
		{
		}
		
		public static void log ( string s )
		{
		}
		
		
		protected static void timerPrint()
		{
		}
		
		// Clears out the accumulated log string.
		public static void print ()
		{
			if (count > 0) {
				count = 0;
				batch = string.Empty;
			}
		}
	}
}
