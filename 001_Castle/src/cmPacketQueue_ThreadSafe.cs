using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// First-in first-out queue of packets that any thread may use.
	/// </summary>
	public class cmPacketQueue_ThreadSafe
	{
		private readonly Queue<cmPacket> queue = new Queue<cmPacket>();
		private readonly object padlock = new object();

		public int Count
		{
			get
			{
				lock (padlock)
				{
					return queue.Count;
				}
			}
		}

		public void enqueue(cmPacket packet)
		{
			lock (padlock)
			{
				queue.Enqueue(packet);
			}
		}

		/// <summary>
		/// The oldest packet, or null when the queue is empty.
		/// </summary>
		public cmPacket dequeue()
		{
			lock (padlock)
			{
				if (queue.Count == 0)
				{
					return null;
				}
				return queue.Dequeue();
			}
		}
	}
}
