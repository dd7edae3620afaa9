/*
 * Connects a client to a web service by sending JSON POST packets. It authenticates a user,
 * requests an assignment ID, sends metric events and offers experimental data-store calls. Each
 * request builds a cmPacket with a target URL taken from the configuration and a message built by
 * cmSableAPI_v1. It attaches reply handlers and queues the packet on the one shared connection.
 * Authentication must succeed first: it stores the session token and the client/server time offset
 * that later packets carry, and metric sends are skipped until then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Castle{
/// <summary>
/// Implements cmWriter and adds itself to cmManager's writers in the constructor, so events can
/// arrive through onNewEvent and onNewEventList.
/// </summary>
public class cmWebConnection_SableAPI_v1 : cmWebConnectionInterface, cmWriter
{
	public delegate void ReplyDataStoreListDelegate(cmPacket sender, cmSableAPI_v1.ListStoreDataPacketReply reply);
	public delegate void ReplyDataStoreDelegate(cmPacket sender, cmSableAPI_v1.StoreDatePacketReply reply);
	public delegate void ReplyDataRetrieveDelegate(cmPacket sender, cmSableAPI_v1.RetrieveDatePacketReply reply);
	/// <summary>
	/// Receives the original event list, the reply packet and the parsed reply, so a caller can
	/// tell which events a reply belongs to.
	/// </summary>
	public delegate void SendMetricDelegate(List<cmEvent> evs, cmPacket p, cmSableAPI_v1.MetricPacketReply reply);
	
	private bool authenticationSuccess = false;
	private string authenticationMessage = string.Empty;
	/// <summary>
	/// Starts at NOT_AUTH and becomes ATTEMPT_AUTH while a login is in flight. handleAuthentication
	/// then moves it to AUTH_SUCCESS, AUTH_FAILED, CANNOT_FIND_SERVER or AUTH_ERROR.
	/// </summary>
	private cmWebConnectionState authenticationStatus = cmWebConnectionState.NOT_AUTH; 
	protected cmHTTPPostJSONRequest_ThreadSafe connection;
	
	private bool failedToConnect = false;

	/// <summary>
	/// Backing delegates for the onAuthentication and onAssignmentRequestReply events.
	/// </summary>
	private AuthenticationDelegate dx;
	private AssignmentDelegate dy;
	
	private cmConfiguration config = new cmConfiguration();
	private const int MetricSendAttempts = 3;
	
	/// <summary>
	/// When set, this is called for every metric packet sent by onNewEventList, in addition to any
	/// per-call delegate.
	/// </summary>
	public cmWebConnection_SableAPI_v1.SendMetricDelegate replyDel;
	
	public cmWebConnection_SableAPI_v1(cmConfiguration config, string applicationID)
	{
		this.applicationID = applicationID;
		this.config = config;
		connection = new cmHTTPPostJSONRequest_ThreadSafe(3000, config.ProxyURL); // 3000 is timeout time
		cmManager.get().addWriter(this);
		SessionLogManager.get(); // init
	}

	public event AuthenticationDelegate onAuthentication{
		add{
			dx += value;
		}
		remove{
			dx -= value;
		}
	}

	public event AssignmentDelegate onAssignmentRequestReply{
		add{
			dy += value;
		}
		remove{
			dy -= value;
		}
	}

	/// <summary>
	/// Checks only for ATTEMPT_AUTH, so it is also true before any login has been started
	/// (NOT_AUTH).
	/// </summary>
	public bool AuthenticationDone{ get{ return AuthenticationStatus != cmWebConnectionState.ATTEMPT_AUTH;}}
	public bool AuthenticationSuccess{get{return authenticationSuccess;}}
	public cmWebConnectionState AuthenticationStatus{get{return authenticationStatus;}}
	public string AuthenticationMessage{get{return authenticationMessage;}}

	public bool FailedToConnect{get{return failedToConnect;}}

	public string URLServer{get{return config.AuthenticationURL;}}
	
	/// <summary>
	/// Reports 0 when there is no connection instead of throwing.
	/// </summary>
	public int PacketQueueLength{ get{ 
			if( connection != null)
				return connection.PacketQueueLength;
			else
				return 0;
		} 
	}

	
	protected string database;
	public string Database{get{return database;}}
	
	/// <summary>
	/// Clears the success flag and sets ATTEMPT_AUTH before sending, so AuthenticationDone stays
	/// false until handleAuthentication runs.
	/// </summary>
	public void startAuthenication(string username, string password){
		authenticationSuccess = false;		
		userName = username;
		authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;
		cmPacket p = new cmPacket();
		p.TargetAddress = config.AuthenticationURL;
		
		p.SendMessage = cmSableAPI_v1.createAuthPacket(username, password, applicationID);
		
		p.OnReply += handleAuthentication;
		connection.sendPacket(p);
	}
	
	protected void handleAuthentication(cmPacket sender){
		cmSableAPI_v1.AuthPacketReply a = cmSableAPI_v1.parseAuthPacketReply(sender.ReplyMessage, sender.ReplyStatus);
		// Success needs both a successful transport status and a reply message equal to "success",
		// ignoring case.
		if(sender.Status == cmPacket.STATUS.SUCCESS && a.message.ToLower() == "success"){
			authenticationSuccess = true;
			authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;
			sessionToken = a.token;
			// The offset is server time minus local time: a server time of 12:00:05 against a
			// local 12:00:00 gives +5 s. Metric packets are stamped with this offset.
			clientTimeSeparation = a.serverTime - DateTime.Now;
			
		}else{
			authenticationSuccess = false;
			
			// Checks run in order: a "failed" message wins over a ProtocolError status. Then a
			// WebException maps to CANNOT_FIND_SERVER, and anything else maps to AUTH_ERROR.
			if(a.message.ToLower() == "failed"){
				Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason, bad user/pw");
				authenticationStatus = cmWebConnectionState.AUTH_FAILED;
			}else if( sender.ReplyStatus == "ProtocolError"){
				authenticationStatus = cmWebConnectionState.AUTH_FAILED;
				Debug.Log("ProtocolError " + config.AuthenticationURL);
			}
			else if(sender.ReplyException is System.Net.WebException){
				authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
				authenticationMessage = "Cannot find Server ["+config.AuthenticationURL+"]";
				Debug.Log("Cannot find Server " + config.AuthenticationURL);
				
			}else{
				Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason.");
				authenticationStatus = cmWebConnectionState.AUTH_ERROR;
			}

			if(sender.ReplyException != null){
				lastError = "" + sender.ReplyException;
			}
		}
		
		authenticationMessage = a.message;
		
		// Listeners receive the final status. With no listeners the result is only logged.
		if(dx != null){
			dx(this, authenticationStatus);
		}else{
			Debug.LogWarning("webconnection auth no listeners");
		}
	}
	
	/// <summary>
	/// Sends only when authentication succeeded. In any other state it returns without sending, and
	/// no listener is called.
	/// </summary>
	public void requestAssignmentID(){
		Debug.Log("cmWebConnection_SableAPI.getAssignmentID start");
		Debug.Log("cmWebConnection_SableAPI AuthenticationStatus= " + AuthenticationStatus);
		
		if(AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS){ // not authenticating at this time
			cmPacket p = new cmPacket();
			p.TargetAddress = config.AssignmentURL;

			Debug.Log("cmWebConnection_SableAPI.getAssignmentID targetAddress= " + p.TargetAddress);
			
			p.SendMessage = cmSableAPI_v1.createAssignmentRequestPacket(SessionToken, ApplicationID);
			p.OnReply += handleRequestAssignmentID;
			connection.sendPacket(p);
		}
	}
	
	protected void handleRequestAssignmentID(cmPacket sender){
		
		cmSableAPI_v1.AssignmentPacketReply a = cmSableAPI_v1.parseAssignmentRequestPacket(sender.ReplyMessage, sender.ReplyStatus);
		
		Debug.Log("cmWebConnection_SableAPI.getAssignmentID reply= " + sender.ReplyStatus);
		
		if(sender.Status == cmPacket.STATUS.SUCCESS && a.message.ToLower() == "success"){
			assignmentID = a.assignment_id;
			
			// State changes and the listener call are deferred to the window manager's next update
			// through OnUpdateOnce instead of running inside the reply callback.
			cuiWindowManager_Unity.get().OnUpdateOnce += ()=>{
				SessionLogManager.SessionID = assignmentID;
				// Once this flag is set, AssignmentID returns the server's ID instead of
				// SessionLogManager.SessionID.
				requestedAssignmentID = true;
				if(dy != null)
					dy(this, true, AssignmentID);
			};
			
		}else{
			if(sender.ReplyException != null){
				lastError = ""+sender.ReplyException;
				
			}			
			// Listeners are told about a failure on the next update. AssignmentID still returns
			// whatever value it held before.
			cuiWindowManager_Unity.get().OnUpdateOnce += ()=>{
				if(dy != null)
					dy(this, false, AssignmentID);
			};
		}
	}
	
	/// <summary>
	/// Sets the ID locally without a server request and without notifying listeners.
	/// </summary>
	public void assignAssignmentID(string id){
		requestedAssignmentID = true;
		assignmentID = id;
	}
	
	/// <summary>
	/// Wraps the single event in a one-item list, so both paths share the same packet building.
	/// </summary>
	public void onNewEvent(cmEvent ev)
	{
		List<cmEvent> l = new List<cmEvent>();
		l.Add(ev);
		onNewEventList(l);
	}
	
	public void onNewEvent(cmEvent ev, cmWebConnection_SableAPI_v1.SendMetricDelegate del)
	{
		List<cmEvent> l = new List<cmEvent>();
		l.Add(ev);
		onNewEventList(l, del);
	}
	
	public void onNewEventList(List<cmEvent> ev){
		onNewEventList(ev, null);
	}
	
	/// <summary>
	/// Until authentication succeeds, events are dropped and neither replyDel nor del is called.
	/// </summary>
	public void onNewEventList(List<cmEvent> ev, cmWebConnection_SableAPI_v1.SendMetricDelegate del = null){
		// event list is kind of an obsolete concept
		
		if(!authenticationSuccess)		// not authenticated yet
			return;
		
		cmPacket p = new cmPacket();
		p.SendMessage = cmSableAPI_v1.createMetricPacket(sessionToken, AssignmentID, ev, clientTimeSeparation);
		p.TargetAddress = MetricURL;
		// Starts the retry chain at attempt 1 through the default parameter.
		p.OnReply += (cmPacket replyPacket) => handleNewEventReply(replyPacket);
		// The replyDel field and the passed del are attached here; each receives the original
		// event list together with the parsed reply.
		if(replyDel != null)
			p.OnReply += (cmPacket replyPacket) => {
				replyDel(ev, replyPacket, cmSableAPI_v1.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
			};
		if(del != null)
			p.OnReply += (cmPacket replyPacket) => {
				del(ev, replyPacket, cmSableAPI_v1.parseMetricPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
			};
		
		connection.sendPacket(p);
	}
	
	/// <summary>
	/// Tracing a run: attempt 1 fails and resends with attempt 2; attempt 2 fails and resends with
	/// attempt 3; attempt 3 fails, 3 &lt; 3 is false, and the message is dropped. That makes three
	/// sends in total. Resent packets carry only this handler, so replyDel and del see just the
	/// first reply.
	/// </summary>
	public void handleNewEventReply(cmPacket packet, int attempt = 1)
	{
		cmSableAPI_v1.MetricPacketReply reply = cmSableAPI_v1.parseMetricPacketReply(packet.ReplyMessage, packet.ReplyStatus);
		
		// A transport failure or a reply whose success flag is false both count as failures.
		if(packet.Status == cmPacket.STATUS.FAILED || !reply.success)
		{
			if(packet.ReplyException != null){
				lastError = "" + packet.ReplyException;
			}
			
			// The same message is resent to the same address with this handler attached again,
			// until it has been sent MetricSendAttempts times; then it is dropped.
			if(attempt < MetricSendAttempts)
			{
				cmPacket p = new cmPacket(packet.TargetAddress, null, packet.SendMessage);
				p.OnReply += (cmPacket replyPacket) => handleNewEventReply(replyPacket, attempt + 1);
				connection.sendPacket(p);
			}
			// Logged on every failed attempt, including those that are retried.
			Debug.Log("WebConnection: Failed to Send Event: " + packet.TargetAddress);
		}
	}
	
	public void onShutdown()
	{
	}
	
	/*
		experimental data store functions
		
	*/
	public void requestDataStoreList(ReplyDataStoreListDelegate del){
		// The data-store calls check no authentication state and simply use the current
		// SessionToken. del is called unconditionally, so it must not be null.
		cmPacket p = new cmPacket();
		p.TargetAddress = config.DataSaveURL;
		
		p.SendMessage = cmSableAPI_v1.createDataStoreListPacket(SessionToken);
		p.OnReply += (cmPacket replyPacket) => {
			del(replyPacket, cmSableAPI_v1.parseListStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
		};
		connection.sendPacket(p);
	}
	/// <summary>
	/// Stores data under the given attempt ID. del receives the parsed store reply.
	/// </summary>
	public void saveToDataStore(string assignment_attempt_id, string data, ReplyDataStoreDelegate del){
		cmPacket p = new cmPacket();
		p.TargetAddress = config.DataSaveURL;
		Debug.Log(p.TargetAddress);
		
		p.SendMessage = cmSableAPI_v1.createDataStoreStorePacket(SessionToken, assignment_attempt_id, data);
		
		p.OnReply += (cmPacket replyPacket) => {
			del(replyPacket, cmSableAPI_v1.parseStoreDataPacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
		};
		connection.sendPacket(p);	
	}
	/// <summary>
	/// Retrieves data stored under the given attempt ID. del receives the parsed retrieve reply.
	/// </summary>
	public void loadFromDataStore(string assignment_attempt_id, ReplyDataRetrieveDelegate del){
		cmPacket p = new cmPacket();
		p.TargetAddress = config.DataSaveURL;
		Debug.Log(p.TargetAddress);
		
		p.SendMessage = cmSableAPI_v1.createDataStoreRetrievePacket(SessionToken, assignment_attempt_id);
		
		p.OnReply += (cmPacket replyPacket) => {
			del(replyPacket, cmSableAPI_v1.parseRetrieveDatePacketReply(replyPacket.ReplyMessage, replyPacket.ReplyStatus));
		};
		connection.sendPacket(p);
	}
	/* end data store */
	
	public bool sendURL(string page, string param, out string responseStr, out string status) {
		// Uses sendPacketNow instead of the queue and reads the reply fields right after it
		// returns. Returns true only for SUCCESS status.
		cmPacket p = new cmPacket(page, null, param);
		connection.sendPacketNow(ref p);
		responseStr = p.ReplyMessage;
		status = p.ReplyStatus;
		return p.Status == cmPacket.STATUS.SUCCESS;
	}
	
	public string AuthURL{
		get{
			return config.AuthenticationURL;
		}
	}
	
	public string AssignmentURL{
		get{
			return config.AssignmentURL;
		}
	}
	public string MetricURL{
		get{
			return config.MetricURL;
		}
	}
	public string ForgotPasswordURL{
		get{
			return config.ForgotPasswordURL;
		}
	}
	
	protected string applicationID;
	public string ApplicationID{get{ return applicationID; } set { applicationID = value; }}
	
	/// <summary>
	/// Always empty. The setters discard the value they are given.
	/// </summary>
	public string AppVersion{get{ return string.Empty; } set { ; }}
	public string CourseSectionID{get{ return string.Empty; } set { ; }}
	
	protected string role;
	public string Role{get{return role;}}
	
	private bool requestedAssignmentID = false;
	protected string assignmentID;
	/// <summary>
	/// Before an ID has been requested or assigned, this falls back to SessionLogManager.SessionID.
	/// The setter writes the field but does not set the flag.
	/// </summary>
	public string AssignmentID{get{ return requestedAssignmentID ? assignmentID : SessionLogManager.SessionID; } set {assignmentID = value;}}
	
	
	protected string sessionToken;
	public string SessionToken{get{return sessionToken;} set {sessionToken = value;}}

	protected string lastError;
	protected string userName;
	
	/// <summary>
	/// Stays zero until authentication succeeds.
	/// </summary>
	TimeSpan clientTimeSeparation;
		
	public string ProxyServer{get{ return config.ProxyURL; } set { config.ProxyURL = value; }}
	public string LastError{get{ return lastError; }}

	public cmConfiguration Configuration {get{ return config; } }
	
	/// <summary>
	/// Closes the one connection that every request in this class uses.
	/// </summary>
	public void close(){
		connection.close();
	}
	
}
}
