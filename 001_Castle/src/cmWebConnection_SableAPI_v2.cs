/*
 * Talks to a web service through JSON POST requests: it logs a user in, gets an assignment ID,
 * sends metric events, and saves or loads progress data. Each request is built as a cmPacket. The
 * packet's target comes from the cmConfiguration and its body from cmSableAPI_v2. One
 * cmHTTPPostJSONRequest_ThreadSafe sends every packet, and each packet's OnReply handler receives
 * the reply. Login must succeed first: handleAuthentication stores the token, role, clock offset
 * and default course section that later requests read, and requestAssignmentID sends nothing
 * unless the status is AUTH_SUCCESS. Each send also raises onSendPacket when it has listeners.
 */
using UnityEngine;
using System;
using System.Net;
using Castle.Utilities;
using Castle.Utilities.Device;

namespace Castle {
	public class cmWebConnection_SableAPI_v2 : cmWebConnectionInterface_v2, cmWebConnectionInterface {

		/// <summary>
		/// The single HTTP sender every request goes through; both constructors build it with 3000
		/// and the configured proxy URL.
		/// </summary>
		protected cmHTTPRequest connection;
		
		// internal data
		private cmSableAPI_v2.AuthPacketReply authenticationReply;
		private bool authenticationSuccess = false;
		private cmWebConnectionState authenticationStatus;
		private string authenticationMessage = string.Empty;
		private bool failedToConnect = false;
		private cmConfiguration config = new cmConfiguration();
		/// <summary>
		/// Set once an assignment ID comes from the server or from assignAssignmentID; until then
		/// the AssignmentID getter returns SessionLogManager.SessionID instead of assignmentID.
		/// </summary>
		private bool requestedAssignmentID = false;
		
		protected string applicationID = null;
		protected string assignmentID = null;
		protected string database = null;
		protected string sessionToken;
		protected string applicationKey = string.Empty;
		protected string lastError = null;
		protected string role = null;
		protected string appVersion = "1.0";
		
		protected string courseSectionID = string.Empty;
		protected string rubricVersionID = string.Empty;
		protected string userName;

		/// <summary>
		/// Server time minus local time, taken at a successful login and passed into every metric
		/// packet; it stays zero until a login succeeds.
		/// </summary>
		private TimeSpan clientTimeSeparation;

		/// <summary>
		/// Replaces the default configuration created by the field initializer with the given one
		/// before the HTTP sender is built from its proxy URL.
		/// </summary>
		public cmWebConnection_SableAPI_v2(cmConfiguration config, string applicationName, string applicationKey, string applicationVersion) {
			this.applicationID = applicationName;
			this.applicationKey = applicationKey;
			this.appVersion = applicationVersion;
			this.config = config;
			connection = new cmHTTPPostJSONRequest_ThreadSafe (3000, config.ProxyURL);
			SessionLogManager.get();
		}
		/// <summary>
		/// Copies identity, configuration, token, auth status and course section, but builds its
		/// own HTTP sender. Success flag, role, assignment ID and clock offset are not copied, so
		/// AuthenticationSuccess reads false even when the copied status is AUTH_SUCCESS.
		/// </summary>
		public cmWebConnection_SableAPI_v2(cmWebConnection_SableAPI_v2 copy) {
			this.applicationID = copy.ApplicationID;
			this.applicationKey = copy.ApplicationKey;
			this.appVersion = copy.AppVersion;
			this.config = copy.Configuration;
			connection = new cmHTTPPostJSONRequest_ThreadSafe (3000, config.ProxyURL);
			SessionLogManager.get();
			SessionToken = copy.SessionToken;
			authenticationStatus = copy.AuthenticationStatus;
			CourseSectionID = copy.CourseSectionID;
		}

		#region attribute accessors
		public cmSableAPI_v2.AuthPacketReply AuthenticationReply {
			get { return authenticationReply; }
		}
		public bool AuthenticationDone {
			// False only while the status is ATTEMPT_AUTH, which startAuthenication sets and
			// handleAuthentication replaces.
			get { return (AuthenticationStatus != cmWebConnectionState.ATTEMPT_AUTH); }
		}
		public bool AuthenticationSuccess {
			get { return authenticationSuccess; }
		}
		public cmWebConnectionState AuthenticationStatus {
			get { return authenticationStatus; }
		}
		public string AuthenticationMessage {
			get { return authenticationMessage; }
		}
		public bool FailedToConnect {
			get { return failedToConnect; }
		}
		/// <summary>
		/// Returns the authentication URL, the same value as AuthURL.
		/// </summary>
		public string URLServer {
			get { return config.AuthenticationURL; }
		}
		public string AuthURL {
			get { return config.AuthenticationURL; }
		}
		public string AssignmentURL {
			get { return config.AssignmentURL; }
		}
		public string MetricURL {
			get { return config.MetricURL; }
		}
		public string ForgotPasswordURL {
			get { return config.ForgotPasswordURL; }
		}
		public string ApplicationID {
			get { return applicationID; }
			set { applicationID = value; }
		}
		public string ApplicationKey {
			get { return applicationKey; }
			set { applicationKey = value; }
		}
		public string AppVersion {
			get { return appVersion; }
			set { appVersion = value; }
		}		
		public string CourseSectionID {
			get { return courseSectionID; }
			set { courseSectionID = value; }
		}
		public string RubricVersionID {
			get { return rubricVersionID; }
			set { rubricVersionID = value; }
		}
		public string Database {
			get { return database; }
		}
		public int PacketQueueLength {
			// Number of packets still waiting in the HTTP sender, or 0 if there is no sender.
			get { if (connection != null) { return connection.PacketQueueLength; } else { return 0; } }
		}
		public string AssignmentID {
			get { if (requestedAssignmentID) { return assignmentID; } else { return SessionLogManager.SessionID; } }
			// Setting the value does not set requestedAssignmentID, so the getter keeps returning
			// the session ID until assignAssignmentID or a successful request sets the flag.
			set { assignmentID = value; Debug.Log("Setting AssignID to: "+value); }
		}
		public string Role {
			get { return role; }
		}
		public string SessionToken {
			get { return sessionToken; }
			set { sessionToken = value; }
		}
		public TimeSpan ClientTimeSeparation {
			get { return clientTimeSeparation; }
		}
		public string ProxyServer {
			get { return config.ProxyURL; }
			// Writes through to the configuration; the HTTP sender was given the proxy URL only
			// when it was built.
			set { config.ProxyURL = value; }
		}
		public string LastError {
			get { return lastError; }
		}
		public cmConfiguration Configuration {
			get { return config;}
		}
		#endregion
		#region event handles and registration
		/// <summary>
		/// Callback for a metric send: it gets this connection, the events that were sent, the
		/// reply packet and the parsed reply.
		/// </summary>
		public delegate void SendMetricDelegate(cmWebConnection_SableAPI_v2 connection, System.Collections.Generic.List<cmEvent> evs, cmPacket p, cmSableAPI_v2.MetricPacketReply reply);
		public delegate void ReplyDataStoreListDelegate(cmPacket sender, cmSableAPI_v2.ListStoreDataPacketReply reply);
		public delegate void ReplyDataStoreDelegate(cmPacket sender, cmSableAPI_v2.StoreDatePacketReply reply);
		public delegate void ReplyDataRetrieveDelegate(cmPacket sender, cmSableAPI_v2.RetrieveDatePacketReply reply);
		public event AuthenticationDelegate onAuthentication;
		public event AssignmentDelegate onAssignmentRequestReply;
		public event PacketEvent onSendPacket;
		public event PacketEvent onSendMetricPacket;
		public event PacketEvent onSendSaveToDataStorePacket;
		#endregion
		#region webconnection interface
		/// <summary>
		/// Sends the login at once through sendPacketNow instead of queuing it, and resets the
		/// success flag first. The reply handler is attached before sending because sendPacketNow
		/// can finish the exchange before it returns, as sendURL relies on.
		/// </summary>
		public void startAuthenication(string username, string password) {
			authenticationSuccess = false;
			this.userName = username;
			
			authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;
			cmPacket packet = new cmPacket();
			packet.TargetAddress = config.AuthenticationURL;
			packet.SendMessage = cmSableAPI_v2.createAuthPacket(username, password, ApplicationKey);
			
			packet.OnReply += handleAuthentication;
			connection.sendPacketNow(ref packet);
			if (onSendPacket != null)
				onSendPacket(this, packet);
		}
		/// <summary>
		/// Parses the reply even on failure, so AuthenticationReply holds the last attempt either
		/// way. Success needs a SUCCESS transport status and a reply message equal to success in
		/// any letter case. On failure the cause is mapped to a state, and onAuthentication is then
		/// raised with the final status.
		/// </summary>
		protected void handleAuthentication(cmPacket sender) {
			Debug.Log(" handleAuthentication:" + sender.Status.ToString() + " " + sender.ReplyStatus + " " + sender.ReplyMessage);
			authenticationReply = cmSableAPI_v2.parseAuthPacketReply(sender.ReplyMessage, sender.ReplyStatus);
			if (sender.Status == cmPacket.STATUS.SUCCESS && authenticationReply.message.ToLower() == "success") {
				Debug.Log(" successful login! "+authenticationReply.ToString());
				authenticationSuccess = true;
				authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;
				sessionToken = authenticationReply.token;
				role = authenticationReply.role;
				// Example: a server time of 12:00:05 against a local time of 12:00:00 gives a
				// separation of +5 seconds.
				clientTimeSeparation = authenticationReply.serverTime - DateTime.Now;

				// Only the first section is used, even when several exist. With none,
				// CourseSectionID keeps its previous value.
				if (authenticationReply.available_course_sections.Count > 0) {
					Debug.Log("MULTIPLE COURSE SECTIONS AVAILABLE. DEFAULT FIRST IN LIST.");
					CourseSectionID = ""+authenticationReply.available_course_sections[0].id;
				} else {
					Debug.LogError("No course sections. The user is a "+authenticationReply.role);
				}
			} else {
				authenticationSuccess = false;
				if (sender.ReplyException != null) {
					Debug.Log("failed auth: reply message: " + authenticationReply.message.ToLower() + ", exception type: " + sender.ReplyException.GetType().Name);
				} else {
					Debug.Log("failed auth: reply message: " + authenticationReply.message.ToLower());
				}
				// Checked in order: an explicit "failed" message, then transport failures, whose
				// error body (an HTTP protocol error's) names the reason.
				if (authenticationReply.message.ToLower() == "failed") {
					Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason, bad user/pw");
					authenticationStatus = cmWebConnectionState.AUTH_FAILED;
				} else if (sender.ReplyException != null && sender.ReplyException is System.Net.WebException) {
					System.Net.WebException exception = (System.Net.WebException)sender.ReplyException;
					// Connect and name-resolution failures both mean the server was never reached,
					// and they map to CANNOT_FIND_SERVER with a message the user can read.
					if (exception.Status == System.Net.WebExceptionStatus.ConnectFailure || exception.Status == System.Net.WebExceptionStatus.NameResolutionFailure) {
						authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
						authenticationMessage = "Cannot find Server. Please check your internet connection.";
						Debug.Log("Cannot find Server " + config.AuthenticationURL);
					} else if (exception.Response != null) {
						Debug.LogError(exception.Status.ToString());
						WebResponse response = exception.Response;
						System.IO.Stream stream = response.GetResponseStream();
						System.IO.StreamReader reader = new System.IO.StreamReader(stream);
						// The error body is parsed as JSON, and its message text picks the state;
						// an unknown message is an auth failure.
						cmSableAPI_v2.ExceptionPacketReply message = cmSableAPI_v2.parseExceptionReply(reader.ReadToEnd());
						switch (message.message) {
							case "User not found":
								authenticationStatus = cmWebConnectionState.AUTH_FAILED;
								break;
							case "Username and password combo not found":
								authenticationStatus = cmWebConnectionState.AUTH_FAILED;
								break;
							case "You do not have access to this resource. Please contact your teacher or Account Manager.":
								authenticationStatus = cmWebConnectionState.NO_LICENSE;
								break;
							default:
								authenticationStatus = cmWebConnectionState.AUTH_FAILED;//this might not be an auth failure. We may have sent a .cs credential and the backend only accepts .haw
								Debug.LogError(message.message);
								break;
						}
						// Kept in every case, so AuthenticationMessage shows the server's own
						// wording, whatever state was chosen.
						authenticationMessage = message.message;
					} else {
						// A WebException with no response, and with neither a connect nor a name
						// failure, is also reported as CANNOT_FIND_SERVER.
						authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
						authenticationMessage = "Cannot find Server. Please check your internet connection.";
						Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason.");
					}
				} else {
					// Reached when there is no WebException, for example a successful transport
					// whose message is neither success nor failed; this gives AUTH_ERROR.
					Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason.");
					authenticationStatus = cmWebConnectionState.AUTH_ERROR;
				}
				
				// Full exception text is kept only when an exception exists; otherwise lastError
				// keeps its earlier value.
				if (sender.ReplyException != null) {
					lastError = sender.ReplyException.ToString();
				}
			}
			// Raised for success and failure alike, after all state above is set.
			if (onAuthentication != null) {
				onAuthentication(this, authenticationStatus);
			} else {
				Debug.LogWarning("webconnection auth no listeners");
			}
		}
		/// <summary>
		/// Resends with the stored course section and rubric version.
		/// </summary>
		public void requestAssignmentID() {
			requestAssignmentID(CourseSectionID, RubricVersionID);
		}
		/// <summary>
		/// Empty arguments keep the stored values, so a caller can change just one of them; a null
		/// argument is not empty and replaces the stored value. If the status is not AUTH_SUCCESS,
		/// nothing is sent and no reply event follows.
		/// </summary>
		public void requestAssignmentID(string _courseSectionID, string _rubricVersionID) {
			if(_courseSectionID != string.Empty){
				courseSectionID = _courseSectionID;
			}
			if(_rubricVersionID != string.Empty){
				rubricVersionID = _rubricVersionID;
			}
			Debug.Log ("cmWebConnection_SableAPI.getAssignmentID start  - courseSectionID:" + courseSectionID + " rubric_verison: [" + rubricVersionID + "]");
			Debug.Log ("cmWebConnection_SableAPI AuthenticationStatus= " + AuthenticationStatus);
			if (AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS) {

				cmPacket packet = new cmPacket ();
				packet.TargetAddress = config.AssignmentURL;
				Debug.Log ("cmWebConnection_SableAPI.getAssignmentID targetAddress= " + packet.TargetAddress);
				packet.SendMessage = cmSableAPI_v2.createAssignmentRequestPacket (SessionToken, applicationKey, DeviceInfo.Platform, DeviceInfo.HardwareDescription, appVersion, CourseSectionID, rubricVersionID);
				packet.OnReply += handleRequestAssignmentID;
				// Queued through sendPacket, unlike the login, which goes through sendPacketNow.
				connection.sendPacket (packet);
				if (onSendPacket != null)
					onSendPacket (this, packet);
			}
		}
		/// <summary>
		/// On success the listener gets true and the new ID. On failure it gets false and whatever
		/// AssignmentID returns at that moment, which is SessionLogManager.SessionID if no ID was
		/// ever requested or assigned.
		/// </summary>
		protected void handleRequestAssignmentID(cmPacket sender) {
			cmSableAPI_v2.AssignmentPacketReply reply = cmSableAPI_v2.parseAssignmentRequestPacket(sender.ReplyMessage, sender.ReplyStatus);
			Debug.Log("cmWebConnection_SableAPI.getAssignmentID reply= " + sender.ReplyStatus);

			if (sender.Status == cmPacket.STATUS.SUCCESS && reply.message.ToLower() == "success") {
				AssignmentID = reply.assignment_id;
				Debug.Log ("OnUpdateOnce handleRequestAssignmentID " + sender.Status);
				requestedAssignmentID = true;
				// Keeps the session log under the same ID that the AssignmentID getter now
				// returns.
				SessionLogManager.SessionID = AssignmentID;
				if (onAssignmentRequestReply != null) {
					onAssignmentRequestReply(this, true, AssignmentID);
				}
			} else {
				if (sender.ReplyException != null) {
					lastError = sender.ReplyException.ToString();
				}
				Debug.LogError("OnUpdateOnce handleRequestAssignmentID " + sender.Status+" \n"+sender.ReplyMessage);
				if (onAssignmentRequestReply != null) {
					onAssignmentRequestReply(this, false, AssignmentID);
				}
			}
			Debug.Log ("handleRequestAssignmentID finished");
		}
		/// <summary>
		/// Sets the flag so the getter returns this ID; unlike a server reply, it does not change
		/// SessionLogManager.SessionID or raise onAssignmentRequestReply.
		/// </summary>
		public void assignAssignmentID(string id) {
			requestedAssignmentID = true;
			AssignmentID = id;
		}
		/// <summary>
		/// Sets the token without a login. authenticationStatus is untouched, so
		/// requestAssignmentID still sends nothing unless a login succeeded.
		/// </summary>
		public void assignToken(string token) {
			sessionToken = token;
		}
		/// <summary>
		/// Wraps one event in a new list and hands it to the list overload.
		/// </summary>
		public void sendMetric(cmEvent ev, SendMetricDelegate d = null) {
			System.Collections.Generic.List<cmEvent> evs = new System.Collections.Generic.List<cmEvent>();
			evs.Add(ev);
			sendMetric(evs, d); 
		}
		/// <summary>
		/// The packet uses the current AssignmentID and the clock offset from login. The optional
		/// callback d gets the sent events and the parsed metric reply. onSendPacket is raised
		/// before onSendMetricPacket.
		/// </summary>
		public void sendMetric(System.Collections.Generic.List<cmEvent> evs, SendMetricDelegate d = null) {
			cmPacket p = new cmPacket();
			p.SendMessage = cmSableAPI_v2.createMetricPacketV2(SessionToken, AssignmentID, evs, clientTimeSeparation);
			Debug.Log("Send Metric: "+p.SendMessage);
			p.TargetAddress = MetricURL;
			p.OnReply += delegate(cmPacket replyPacket) {
				if (d != null) {
					d(this, evs, replyPacket,cmSableAPI_v2.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
				}
			};
			connection.sendPacket(p);
			if (onSendPacket != null)
				onSendPacket(this, p);
			if (onSendMetricPacket != null)
				onSendMetricPacket(this, p);
		}
		/// <summary>
		/// Same as the overload above, but the assignment ID is passed in instead of read from
		/// AssignmentID.
		/// </summary>
		public void sendMetric(string assignID, System.Collections.Generic.List<cmEvent> evs, SendMetricDelegate d = null) {
			cmPacket p = new cmPacket();
			p.SendMessage = cmSableAPI_v2.createMetricPacketV2(SessionToken, assignID, evs, clientTimeSeparation);
			Debug.Log("Send Metic: "+p.SendMessage);
			p.TargetAddress = MetricURL;
			p.OnReply += delegate(cmPacket replyPacket) {
				if (d != null) {
					d(this, evs, replyPacket,cmSableAPI_v2.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
				}
			};
			connection.sendPacket(p);
			if (onSendPacket != null)
				onSendPacket(this, p);
			if (onSendMetricPacket != null)
				onSendMetricPacket(this, p);
		}
		#region datastore
		/// <summary>
		/// Lists saved attempts at DataSaveURL plus /get_saved_attempts. del is called on every
		/// reply without a check, so it must not be null.
		/// </summary>
		public void requestDataStoreList(ReplyDataStoreListDelegate del) {
			cmPacket packet = new cmPacket();
			packet.TargetAddress = config.DataSaveURL+"/get_saved_attempts";
			packet.SendMessage = cmSableAPI_v2.createDataStoreListPacket(SessionToken, string.Empty, ApplicationKey);
			packet.OnReply += delegate (cmPacket replyPacket) {
				del(replyPacket, cmSableAPI_v2.parseListStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
			};
			connection.sendPacket(packet);
			if (onSendPacket != null)
				onSendPacket(this, packet);
		}
		/// <summary>
		/// Stores data for the attempt through /save_progress and also raises
		/// onSendSaveToDataStorePacket; del must not be null.
		/// </summary>
		public void saveToDataStore(string assignment_attempt_id, string data, ReplyDataStoreDelegate del) {
			cmPacket packet = new cmPacket();
			packet.TargetAddress = config.DataSaveURL+"/save_progress";
			packet.SendMessage = cmSableAPI_v2.createDataStoreStorePacket(SessionToken, assignment_attempt_id, data);
			packet.OnReply += delegate (cmPacket replyPacket) {
				del(replyPacket, cmSableAPI_v2.parseStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
			};
			connection.sendPacket(packet);
			if (onSendPacket != null)
				onSendPacket(this, packet);
			if (onSendSaveToDataStorePacket != null)
				onSendSaveToDataStorePacket(this, packet);
		}
		/// <summary>
		/// Fetches the stored data for the attempt through /get_progress; del must not be null.
		/// </summary>
		public void loadFromDataStore(string assignment_attempt_id, ReplyDataRetrieveDelegate del) {
			cmPacket packet = new cmPacket();
			packet.TargetAddress = config.DataSaveURL+"/get_progress";
			packet.SendMessage = cmSableAPI_v2.createDataStoreRetrievePacket(SessionToken, assignment_attempt_id);
			packet.OnReply += delegate (cmPacket replyPacket) {
				del(replyPacket, cmSableAPI_v2.parseRetrieveDatePacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
			};
			connection.sendPacket(packet);
			if (onSendPacket != null)
				onSendPacket(this, packet);
		}
		#endregion
		#region old interface support
		/// <summary>
		/// Sends the page at once and reads the reply body and status right after sendPacketNow
		/// returns, so it depends on that call finishing the exchange. Returns true only for a
		/// SUCCESS status.
		/// </summary>
		public bool sendURL(string page, string param, out string responseStr, out string status) {
			cmPacket p = new cmPacket(page, null, param);
			connection.sendPacketNow(ref p);
			if (onSendPacket != null)
				onSendPacket(this, p);
			responseStr = p.ReplyMessage;
			status = p.ReplyStatus;
			return (p.Status == cmPacket.STATUS.SUCCESS);
		}
		#endregion		
		#endregion
		/// <summary>
		/// Closes the HTTP sender that every request of this connection uses.
		/// </summary>
		public void close() {
			connection.close();
		}
		
	}
}
