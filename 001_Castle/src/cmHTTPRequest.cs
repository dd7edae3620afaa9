namespace Castle
{
	/// <summary>
	/// A transport for cmPackets: sendPacket queues a packet, sendPacketNow sends it at once.
	/// </summary>
	public interface cmHTTPRequest
	{
		int PacketQueueLength { get; }
		void sendPacket(cmPacket packet);
		void sendPacketNow(ref cmPacket packet);
		void close();
	}
}
