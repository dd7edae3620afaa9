namespace Castle
{
	/// <summary>
	/// Where a web connection's sign-in stands. NOT_AUTH is the state before any attempt.
	/// </summary>
	public enum cmWebConnectionState
	{
		NOT_AUTH,
		ATTEMPT_AUTH,
		AUTH_SUCCESS,
		AUTH_FAILED,
		AUTH_ERROR,
		CANNOT_FIND_SERVER,
		NO_LICENSE
	}

	/// <summary>
	/// Raised when a sign-in attempt ends, with the state it ended in.
	/// </summary>
	public delegate void AuthenticationDelegate(cmWebConnectionInterface sender, cmWebConnectionState state);

	/// <summary>
	/// Raised when an assignment-id request is answered; assignmentID is the connection's id after
	/// the reply.
	/// </summary>
	public delegate void AssignmentDelegate(cmWebConnectionInterface sender, bool success, string assignmentID);

	/// <summary>
	/// Raised with a packet that a connection has sent or queued.
	/// </summary>
	public delegate void PacketEvent(cmWebConnectionInterface sender, cmPacket packet);
}
