namespace Castle
{
	/// <summary>
	/// A connection to a sign-in and metrics server, as cmFactory.make returns it.
	/// </summary>
	public interface cmWebConnectionInterface
	{
		event AuthenticationDelegate onAuthentication;
		event AssignmentDelegate onAssignmentRequestReply;

		bool AuthenticationDone { get; }
		bool AuthenticationSuccess { get; }
		cmWebConnectionState AuthenticationStatus { get; }
		string AuthenticationMessage { get; }
		bool FailedToConnect { get; }

		string URLServer { get; }
		string AuthURL { get; }
		string AssignmentURL { get; }
		string MetricURL { get; }
		string ForgotPasswordURL { get; }

		string ApplicationID { get; set; }
		string AssignmentID { get; set; }
		string SessionToken { get; set; }
		string AppVersion { get; set; }
		string CourseSectionID { get; set; }
		string ProxyServer { get; set; }
		string Role { get; }
		string Database { get; }
		string LastError { get; }
		int PacketQueueLength { get; }

		void startAuthenication(string username, string password);
		void requestAssignmentID();
		void assignAssignmentID(string id);
		/// <summary>
		/// Posts param to page and waits for the reply; false when no reply was had.
		/// </summary>
		bool sendURL(string page, string param, out string responseStr, out string status);
		void close();
	}
}
