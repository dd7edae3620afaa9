namespace Castle
{
	/// <summary>
	/// The log of the running session. It holds the session id that metrics are filed under:
	/// "None" until a connection is given one (an assignment attempt id or a research session id).
	/// </summary>
	public class SessionLogManager
	{
		/// <summary>
		/// The session id before any is set.
		/// </summary>
		public const string NoSession = "None";

		private static SessionLogManager inst;
		private static readonly object padlock = new object();
		private static volatile string sessionID = NoSession;

		protected SessionLogManager()
		{
		}

		/// <summary>
		/// The single session log, made on first use.
		/// </summary>
		public static SessionLogManager get()
		{
			lock (padlock)
			{
				if (inst == null)
				{
					inst = new SessionLogManager();
				}
				return inst;
			}
		}

		/// <summary>
		/// The current session id; setting null gives "None" back.
		/// </summary>
		public static string SessionID
		{
			get { return sessionID; }
			set { sessionID = value ?? NoSession; }
		}
	}
}
