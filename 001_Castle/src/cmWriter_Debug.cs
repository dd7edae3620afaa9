using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// A writer that prints every event it is given to the log, prefixed with its name.
	/// </summary>
	public class cmWriter_Debug : cmWriter
	{
		protected string name;

		public cmWriter_Debug(string name)
		{
			this.name = name;
		}

		public void onNewEvent(cmEvent ev)
		{
			Debug.Log("[" + name + "] " + ev.ToString());
		}

		public void onNewEventList(List<cmEvent> ev)
		{
			for (int i = 0; i < ev.Count; i++)
			{
				onNewEvent(ev[i]);
			}
		}

		public void onShutdown()
		{
			Debug.Log("[" + name + "] shutdown");
		}
	}
}
