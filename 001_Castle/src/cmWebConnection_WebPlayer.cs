/*
 * Implements the same connection interface for a Unity web build, using WWW requests run as
 * coroutines on a MonoBehaviour. Login and session requests post to PHP pages under one base URL.
 * AuthenticationDone turns true only when the login coroutine ends, and until then the status
 * reads ATTEMPT_AUTH. The session token and the assignment ID are both stored in
 * SessionLogManager.SessionID. sendURL only queues a request, and Update starts a coroutine for
 * every queued request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;
using Castle;

public class cmWebConnection_WebPlayer : MonoBehaviour, cmWebConnectionInterface {
	/// <summary>
	/// One queued sendURL call: the page, the parameters, and a string copied from the caller's
	/// response variable.
	/// </summary>
	private class SendRequest {
		public string page;
		public string param;
		public string response;
		
		public SendRequest(string page, string param, ref string response) {
			this.page = page;
			this.param = param;
			this.response = response;
		}
	}
	/// <summary>
	/// Uses the GameObject named cmWebConnection_WebPlayer, or withdraws one from cauGameObjectPool
	/// under that name. Each call adds a new component to that object, so repeated calls leave
	/// several components on it.
	/// </summary>
	public static cmWebConnectionInterface makeWebConnection(string url, string applicationID = "none", string database="castle") {
		Debug.Log("cmWebConnection_WebPlayer.constructor");
		GameObject locRef = GameObject.Find("cmWebConnection_WebPlayer");
		if (GameObject.Find("cmWebConnection_WebPlayer")==null) {
			locRef = cauGameObjectPool.Withdraw("cmWebConnection_WebPlayer");
		}
		cmWebConnection_WebPlayer wc = locRef.AddComponent<cmWebConnection_WebPlayer>();
		wc.url = url;
		wc.applicationID = applicationID;
		wc.database = database;
		return wc;
	}
	
	protected string url = null;
	protected string applicationID = null;
	protected string database = null;
	protected string username = null;
	protected string proxyServer = null;
	protected string role = null;
	/// <summary>
	/// The request from the latest login attempt.
	/// </summary>
	protected WWW authenticationWWW = null;
	
	private string authenticationMessage = string.Empty;

	public string ProxyServer {
		get {return proxyServer;}
		set {proxyServer = value;}
	}
	public string Database {
		get { return database; }
	}
	public event AuthenticationDelegate onAuthentication;
	private bool authenticationDone = false;
	public bool AuthenticationDone {
		get { return authenticationDone; }
	}
	public event AssignmentDelegate onAssignmentRequestReply;
	private bool authenticationSuccess = false;
	public bool AuthenticationSuccess {
		// True only after the login coroutine has ended with a reply of 1.
		get { return AuthenticationDone && authenticationSuccess; }
	}
	private cmWebConnectionState authenticationStatus;
	public cmWebConnectionState AuthenticationStatus {
		get {
			if (AuthenticationDone) {
				return authenticationStatus;
			} else {
				return cmWebConnectionState.ATTEMPT_AUTH;
			}
		}
	}
	public string AuthenticationMessage { get { return authenticationMessage; } }
	private bool failedToConnect = false;
	
	public string URLServer {
		get { return url; }
	}
	public string AuthURL {
		get { return url + "/validateLogin.php"; }
	}
	public string AssignmentURL {
		get { return url + "/getSession.php"; }
	}
	public string MetricURL {
		get { return url + "/addMetric.php"; }
	}
	public string ForgotPasswordURL {
		get { return url; }
	}
	public string ApplicationID {
		get { return applicationID; }
		set { applicationID = value; }
	}
	public string AssignmentID {
		get { return SessionToken; }
		set { SessionToken = value; }
	}
	public string SessionToken {
		get { return SessionLogManager.SessionID; }
		set { SessionLogManager.SessionID = value; }
	}
	public string AppVersion {
		// No version, course section or error is kept: these getters return empty strings and the
		// setters ignore their value.
		get { return string.Empty; }
		set {}
	}
	public string CourseSectionID {
		get { return string.Empty; }
		set { }
	}
	public bool FailedToConnect {	get { return failedToConnect; } }
	public string LastError {
		get { return string.Empty; }
	}
	
	/// <summary>
	/// Clears both flags before the coroutine starts, so AuthenticationStatus reads ATTEMPT_AUTH
	/// until the reply arrives.
	/// </summary>
	public void startAuthenication(string username, string password) {
		this.username = username;
		authenticationDone = false;
		authenticationSuccess = false;
		StartCoroutine(authentication(username, password));
	}
	/// <summary>
	/// The reply body must be exactly "1" for a success; anything else is an auth failure.
	/// </summary>
	protected IEnumerator authentication(string username, string password) {
		authenticationWWW = new WWW( url + "/validateLogin.php", cmResearchAPI.getAuthenticationParam(username, password, database));
		yield return authenticationWWW;
		if (authenticationWWW.text == "1") {
			Debug.LogWarning("cmWebConnect.authentication SUCCESS!");
			authenticationSuccess = true;
			authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;
		} else {
			authenticationStatus = cmWebConnectionState.AUTH_FAILED;
			Debug.LogWarning("cmWebConnect.authentication FAILED "+authenticationWWW.text+" ERROR: "+authenticationWWW.error);
		}
		authenticationDone = true;
	}
	
	public void requestAssignmentID() {
		StartCoroutine(sessionID());
	}
	public void assignAssignmentID(string id) {
		SessionLogManager.SessionID = id;
	}
	
	/// <summary>
	/// Posts only after a successful login while failedToConnect is false. Any reply whose size is
	/// not zero becomes the session ID, whatever its content.
	/// </summary>
	protected IEnumerator sessionID() {
		if (authenticationSuccess && !failedToConnect) {
			WWW sessionWww = new WWW(url + "/getSession.php", cmResearchAPI.getSessionParam(applicationID, username, database));
			yield return sessionWww;
			if (sessionWww.size != 0) {
				SessionLogManager.SessionID = sessionWww.text;
				Debug.Log("cmWebConnect.sessionID SUCCESS! " + SessionLogManager.SessionID);
			} else {
				Debug.LogError("cmWebConnect.sessionID FAILED: " + sessionWww.error);
			}
		}
	}
	private Queue<SendRequest> queue = new Queue<SendRequest>();
	
	/// <summary>
	/// Only queues the page and parameters and returns true at once; responseStr and status are
	/// empty on return.
	/// </summary>
	public bool sendURL(string page, string param, out string responseStr, out string status) {
		responseStr = string.Empty;
		status = string.Empty;
		queue.Enqueue(new SendRequest(page, param, ref responseStr));
		return true;
	}
	public int PacketQueueLength {
		get { if (queue != null) { return queue.Count; } else { return 0; } }
	}
	/// <summary>
	/// Drains the whole queue in each frame, starting one send coroutine per request.
	/// </summary>
	public void Update() {
		while (queue.Count > 0) {
			SendRequest sr = queue.Dequeue();
			StartCoroutine(send(sr.page, sr.param, sr.response));
		}
	}
	/// <summary>
	/// Posts the parameter bytes to the base URL plus the page; the reply text is assigned only to
	/// the local parameter.
	/// </summary>
	protected IEnumerator send(string page, string param, string responseStr) {
		WWW www = new WWW(url + page, cmResearchAPI.GetBytes(param));
		yield return www;
		responseStr = www.text;
	}
	public string Role {
		get {return this.role;}
	}
	/// <summary>
	/// Has nothing to close.
	/// </summary>
	public void close() {
	}
}
