using System;

namespace Castle
{
	/// <summary>
	/// One request to the server and, once it is answered, its reply. A transport (cmHTTPRequest)
	/// sends it, fills the Reply* members and Status, and then calls sendOnReplyEvent (on the main
	/// thread), which raises OnReply.
	/// </summary>
	public class cmPacket
	{
		public enum STATUS
		{
			NOT_SENT,
			SENDING,
			SUCCESS,
			FAILED
		}

		public delegate void ReplyDelegate(cmPacket sender);

		/// <summary>
		/// Raised once a reply (or a failure) has been recorded on the packet.
		/// </summary>
		public event ReplyDelegate OnReply;

		private string targetAddress = string.Empty;
		private string urlParameters = string.Empty;
		private string sendMessage = string.Empty;
		private volatile STATUS status = STATUS.NOT_SENT;

		public cmPacket()
		{
		}

		/// <summary>
		/// urlParameters, when not empty, is added to the address as a query ("?a=1&amp;b=2").
		/// </summary>
		public cmPacket(string targetAddress, string urlParameters, string sendMessage)
		{
			TargetAddress = targetAddress;
			this.urlParameters = urlParameters ?? string.Empty;
			SendMessage = sendMessage;
		}

		public string TargetAddress
		{
			get { return targetAddress; }
			set { targetAddress = value ?? string.Empty; }
		}

		/// <summary>
		/// The body that is posted.
		/// </summary>
		public string SendMessage
		{
			get { return sendMessage; }
			set { sendMessage = value ?? string.Empty; }
		}

		public STATUS Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>
		/// The reply body ("failed" when the transport failed).
		/// </summary>
		public string ReplyMessage { get; set; }

		/// <summary>
		/// The HTTP reason phrase ("OK") or, on failure, the name of what went wrong.
		/// </summary>
		public string ReplyStatus { get; set; }

		public string ReplyStatusCode { get; set; }

		public Exception ReplyException { get; set; }

		/// <summary>
		/// The address the packet goes to: TargetAddress, with the URL parameters as a query.
		/// </summary>
		public string getCompleteURL()
		{
			if (urlParameters == string.Empty)
			{
				return targetAddress;
			}
			string separator = targetAddress.Contains("?") ? "&" : "?";
			return targetAddress + separator + urlParameters.TrimStart('?', '&');
		}

		public void sendOnReplyEvent()
		{
			ReplyDelegate handlers = OnReply;
			if (handlers != null)
			{
				handlers(this);
			}
		}
	}
}
