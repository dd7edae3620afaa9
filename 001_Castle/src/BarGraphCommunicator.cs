namespace Castle
{
	/// <summary>
	/// Told by a BarGraph when its bars have reached the sizes it was asked for.
	/// </summary>
	public interface BarGraphCommunicator
	{
		void EndBarGraph();
	}
}
