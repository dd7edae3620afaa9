/*
 * Adapts a connection made by cmWebConnection_DotNet to the connection interface and to the
 * event-writer role. Nearly every property, method and event is passed on to the wrapped instance
 * in inst, which does the authentication and request work. The constructor registers the object
 * with cmManager as a writer, so events reach onNewEvent. Once authentication has succeeded, each
 * event is turned into a form-style string and handed to a lazily created threaded writer posting
 * to /addMetric.php. onShutdown and close stop that writer's thread if one was started.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Castle;

namespace Castle
{
    public class cmWebConnection_ResearchAPI : cmWebConnectionInterface, cmWriter
{
    /// <summary>
    /// inst is built first because every forwarding member reads it. Registering with cmManager is
    /// what makes events start arriving at onNewEvent.
    /// </summary>
    public cmWebConnection_ResearchAPI(string url, string applicationID = "none", string database = "castle")
    {
        inst = cmWebConnection_DotNet.makeWebConnection(url, applicationID, database);
        this.url = url;
        cmManager.get().addWriter(this);
    }
    
    public static cmWebConnectionInterface makeWebConnection(string url, string applicationID = "none", string database = "castle")
    {
        return new cmWebConnection_ResearchAPI(url, applicationID, database);
    }

    // Wrapper to handle default dot net methods
    public string Database
    {
        get
        {
            return inst.Database;
        }
    }
    public string URL
    {
        get
        {
            return this.url;
        }
    }
    public bool AuthenticationDone
    {
      get    {
        return inst.AuthenticationDone; 
      }
    }
    public bool AuthenticationSuccess
    {
      get{
        return inst.AuthenticationSuccess; 
      }
    }

    cmWebConnectionState authenticationStatus;
    /// <summary>
    /// Reports ATTEMPT_AUTH until the wrapped connection says authentication is done, then passes
    /// through its status.
    /// </summary>
    public cmWebConnectionState AuthenticationStatus
    {
      get { 
        if (AuthenticationDone)
            return inst.AuthenticationStatus;
        return cmWebConnectionState.ATTEMPT_AUTH;
      }
    }
    
    AuthenticationDelegate dr;

    public event AuthenticationDelegate onAuthentication
    {
      // Each handler is combined into dr with a compare-exchange loop that retries whenever
      // another thread changed dr in between. The handler is also subscribed on the wrapped
      // connection's own event.
      add { 
      	AuthenticationDelegate previousHandler;
        do {
          previousHandler = dr;
        }
        while (System.Threading.Interlocked.CompareExchange(ref dr, (AuthenticationDelegate)System.Delegate.Combine(previousHandler, value), previousHandler) != previousHandler);
        inst.onAuthentication += value;

	  }
      // Mirrors add: removes the handler from dr with the same retry loop and unsubscribes it from
      // the wrapped connection.
      remove {
      	AuthenticationDelegate previousHandler;
        do {
          previousHandler = dr;
        }
        while (System.Threading.Interlocked.CompareExchange(ref dr, (AuthenticationDelegate)System.Delegate.Remove(previousHandler, value), previousHandler) != previousHandler);
        inst.onAuthentication -= value;
	  }
    }    

    string authenticationMessage = String.Empty;
    public string AuthenticationMessage 
    { 
      get { return authenticationMessage; } 
    }
    
    AssignmentDelegate ds;
    
    public event AssignmentDelegate onAssignmentRequestReply
    {
      // Same lock-free pattern as onAuthentication, applied to ds and the wrapped connection's
      // assignment event.
      add { 
      	AssignmentDelegate previousHandler;
        do {
          previousHandler = ds;
        }
        while (System.Threading.Interlocked.CompareExchange(ref ds, (AssignmentDelegate)System.Delegate.Combine(previousHandler, value), previousHandler) != previousHandler);
        inst.onAssignmentRequestReply += value;
	  }
      remove {
      	AssignmentDelegate previousHandler;
        do {
          previousHandler = ds;
        }
        while (System.Threading.Interlocked.CompareExchange(ref ds, (AssignmentDelegate)System.Delegate.Remove(previousHandler, value), previousHandler) != previousHandler);
        inst.onAssignmentRequestReply -= value;
	  }
    }
    
    public bool FailedToConnect
    {
      get { return inst.FailedToConnect; }
    }

    public string URLServer
    {
      get { return inst.URLServer; }
    }
    public string AuthURL
    {
      get { return inst.AuthURL; }
    }
    public string AssignmentURL
    {
      get { return inst.AssignmentURL; }
    }
    public string MetricURL
    {
      get { return inst.MetricURL; }
    }
    public string ForgotPasswordURL
    {
      get { return inst.ForgotPasswordURL; }
    }
    public string ApplicationID
    {
      get {	return inst.ApplicationID; }
	  set { inst.ApplicationID = value; }
    }
    public string AssignmentID // Given our new perspective, assignmentID is actually sessionToken now... this could be confusing
    {
      get { return inst.SessionToken; }
      set {inst.SessionToken = value; }
    }
    public string SessionToken
    {
      get { return inst.SessionToken; }
      set {inst.SessionToken = value; }
    }
    public string AppVersion {
	  get { return inst.AppVersion; }
      set { inst.AppVersion = value; }
    }
    public string CourseSectionID {
	  get { return inst.CourseSectionID; }
      set { inst.CourseSectionID = value; }
    }
    protected string role;

    public string Role
    {
      get { return role; }
    }

    public void startAuthenication(string username, string password)
    {
      inst.startAuthenication(username, password);
    }
    public string ProxyServer {
        get{
            return inst.ProxyServer; 
        }
        set{
            inst.ProxyServer = value; 
        }
    }
    
 
    public void requestAssignmentID()
    {
        inst.requestAssignmentID();
    }
    public void assignAssignmentID(string id)
    {
      inst.assignAssignmentID(id);
    }

    public int PacketQueueLength
    {
      get { return inst.PacketQueueLength; }
    }

    /// <summary>
    /// Both outputs are set empty first; the wrapped connection's sendURL then assigns them and
    /// supplies the result.
    /// </summary>
    public bool sendURL(string page, string param, out string responseStr, out string status)
    {
      responseStr = string.Empty;
      status      = string.Empty;
      return inst.sendURL(page, param, out responseStr, out status);
    }

    /// <summary>
    /// Always an empty string; the wrapped connection's errors are not read here.
    /// </summary>
    public string LastError {
	  get { return String.Empty; }
    }
    
    cmWebConnectionInterface inst;
    cmThreadedWebWriter write;
    string url = string.Empty;
    
    /// <summary>
    /// Events are passed on only while AuthenticationSuccess is true, and ones arriving earlier are
    /// not kept by this method. The first accepted event creates the writer and starts its thread
    /// before adding its message, so later events go straight to addEvent.
    /// </summary>
    public void onNewEvent(cmEvent ev)
    {  
      if (AuthenticationSuccess)
      {
        if (write == null)
        {
        write = cmThreadedWebWriter.makeThreadedWebWriter(this,"/addMetric.php", String.Empty);
        write.startThread();
        write.addEvent(cmWebConnection_ResearchAPI.composeMessage(ev, SessionLogManager.SessionID));
        }
        else write.addEvent(cmWebConnection_ResearchAPI.composeMessage(ev, SessionLogManager.SessionID));
      }
    }
    
    /// <summary>
    /// Each event goes through onNewEvent, so the authentication check applies to every item in the
    /// list.
    /// </summary>
    public void onNewEventList(List<cmEvent> ev)
    {
      foreach(cmEvent e in ev)
        onNewEvent(e);
    }
    
    /// <summary>
    /// write stays null until an event is accepted, so the check keeps shutdown working when
    /// nothing was ever sent.
    /// </summary>
    public void onShutdown()
    {
      if (write != null)
        write.stopThread();

    }


    /// <summary>
    /// Joins sessionID, time, priority, id, type, description, value and class as key=value pairs
    /// separated by &amp;. Only spaces are escaped: a description of "level one" becomes
    /// description=level%20one, and other characters stay as the Safe getters return them.
    /// </summary>
    static string composeMessage(cmEvent ev, string sessionID)
    {
      string ret = "sessionID=" + sessionID + String.Empty;
      ret += "&time=" + ev.SafeTime + String.Empty;
      ret += "&priority=" + ev.SafePriority + String.Empty;
      ret += "&id=" + ev.SafeID + String.Empty;
      ret += "&type=" + ev.SafeType + String.Empty;
      ret += "&description=" + ev.SafeDescription + String.Empty;
      ret += "&value=" + ev.SafeValue + String.Empty;
      ret += "&class=" + ev.SafeClass + String.Empty;
      ret = ret.Replace(" ", "%20");
      return ret;
    }

    public void close()
    {
      onShutdown();
    }  
  }
}
