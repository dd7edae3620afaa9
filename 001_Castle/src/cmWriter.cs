using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// Receives the events cmManager accepts (register with cmManager.AddWriter).
	/// </summary>
	public interface cmWriter
	{
		void onNewEvent(cmEvent ev);
		void onNewEventList(List<cmEvent> ev);
		void onShutdown();
	}
}
