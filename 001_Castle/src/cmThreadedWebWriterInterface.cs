namespace Castle
{
	/// <summary>
	/// Sends event strings to the server in the background.
	/// </summary>
	public interface cmThreadedWebWriterInterface
	{
		void startThread();
		void stopThread();
		bool isAlive();
		void addEvent(string ev);
	}
}
