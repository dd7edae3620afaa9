/*
 * Sends JSON bodies by HTTP POST for login, assignment lookup and metric upload, and also acts as
 * an event writer that batches events for upload. startAuthenication runs authenticate on its own
 * thread, which stores the session token and a server-minus-client clock offset. The assignment
 * request and the event upload each run on a thread kept in requestThread, and an upload starts
 * only while that slot is empty. Events wait in bufferQueue until a SimpleMainThreadTimer calls
 * sendEvents, which keeps restarting the timer until authentication has succeeded. All requests go
 * through sendURL, which shares one cookie container.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;

namespace Castle
{
  public class cmWebConnection_SableAPI : cmWebConnectionInterface, cmWriter
  {
    bool authenticationSuccess;
    cmWebConnectionState authenticationStatus;
    /// <summary>
    /// Created on the first event. It is restarted whenever a send cannot start yet or an upload
    /// fails.
    /// </summary>
    protected SimpleMainThreadTimer evTimer;
    /// <summary>
    /// Set only by a successful assignment reply; until then AssignmentID returns
    /// SessionLogManager.SessionID.
    /// </summary>
    bool requestedAssignmentID;

    protected string authURL;
    protected string assignmentURL;
    protected string metricURL;
    protected string forgotPasswordURL;
    protected string applicationID;
    protected string assignmentID;
    protected string database;
    protected string sessionToken;
    bool failedToConnect;
    bool lockEventBacklog;
    protected string userName;

    string authenticationMessage = String.Empty;
    public string AuthenticationMessage 
    { 
      get { return authenticationMessage; } 
    }
    
    /// <summary>
    /// True only once an authentication thread exists and has finished, so it is false before
    /// startAuthenication and while the login request runs.
    /// </summary>
    public bool AuthenticationDone
    {
      get { return authenticationThread != null && authenticationThread.IsAlive == false; }
    }
    public bool AuthenticationSuccess
    {
      get { return AuthenticationDone && authenticationSuccess; }
    }
    public cmWebConnectionState AuthenticationStatus
    {
      get { 
        if (AuthenticationDone)
          return authenticationStatus;
        return cmWebConnectionState.ATTEMPT_AUTH;
      }
    }
    public bool FailedToConnect {get {return failedToConnect;} }

    public string URLServer {get {return authURL;} }
    public string Database {get {return database;} }
    AuthenticationDelegate dt;

    public event AuthenticationDelegate onAuthentication
    {
      // Combines the handler into dt with a compare-exchange loop. If another thread replaced dt
      // after it was read, the returned value differs from prv, and the loop retries with that
      // newer value.
      add { 
        AuthenticationDelegate tmp = dt;
        AuthenticationDelegate prv;
        do {
          prv = tmp;
          tmp = System.Threading.Interlocked.CompareExchange(ref dt, (AuthenticationDelegate)System.Delegate.Combine(prv, value), prv); 
        }
        while (tmp != prv);
      }
      remove { 
        AuthenticationDelegate tmp = dt;
        AuthenticationDelegate prv;
        do {
          prv = tmp;
          tmp = System.Threading.Interlocked.CompareExchange(ref dt, (AuthenticationDelegate)System.Delegate.Remove(prv, value), prv); 
        }
        while (tmp != prv);
      }
    }
    AssignmentDelegate du;

    public event AssignmentDelegate onAssignmentRequestReply
    {
      // Same lock-free pattern for du, which sendRequestAssignmentID raises.
      add { 
        AssignmentDelegate tmp = du;
        AssignmentDelegate prv;
        do {
          prv = tmp;
          tmp = System.Threading.Interlocked.CompareExchange(ref du, (AssignmentDelegate)System.Delegate.Combine(prv, value), prv); 
        }
        while (tmp != prv);
      }
      remove { 
        AssignmentDelegate tmp = du;
        AssignmentDelegate prv;
        do {
          prv = tmp;
          tmp = System.Threading.Interlocked.CompareExchange(ref du, (AssignmentDelegate)System.Delegate.Remove(prv, value), prv); 
        }
        while (tmp != prv);
      }
    }

    /// <summary>
    /// Shared by the assignment request and the metric upload; each worker sets it back to null
    /// when it ends.
    /// </summary>
    protected System.Threading.Thread requestThread;
    protected System.Threading.Thread authenticationThread;
    /// <summary>
    /// Server time minus local time, measured at login and sent with every metric packet.
    /// </summary>
    TimeSpan clientTimeSeparation;

    /// <summary>
    /// The certificate callback is set on ServicePointManager, so it applies to every later
    /// HttpWebRequest in the process, not only to this connection's.
    /// </summary>
    public cmWebConnection_SableAPI(string authURL, string assignmentURL, string metricURL, string forgotPasswordURL, string applicationID)
    {
      Debug.LogWarning("cmWebConnection_SableAPI init");
      this.authURL = authURL;
      this.assignmentURL = assignmentURL;
      this.metricURL = metricURL;
      this.forgotPasswordURL = forgotPasswordURL;
      this.applicationID = applicationID;
      
      ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(cmWebConnection_SableAPI.AcceptAllCertifications);
      
      cmManager.get().addWriter(this);
      SessionLogManager.get(); // Note: You're actually instantiating the Session log from here. Shouldn't have to do that, it should be created on cmWriter create
    }
    
    public static cmWebConnectionInterface makeWebConnection(string authURL, string assignmentURL, string metricURL, string forgotPasswordURL, string applicationID)
    {  
        return new cmWebConnection_SableAPI(authURL, assignmentURL, metricURL, forgotPasswordURL, applicationID);
    }

    /// <summary>
    /// The list order username, password, applicationID matches how authenticate reads o[0], o[1],
    /// o[2]. authenticationSuccess is cleared first so the earlier result is not reported for the
    /// new attempt.
    /// </summary>
    public void startAuthenication(string username, string password)
    {
      authenticationSuccess = false;
      userName = username;
      authenticationThread = new System.Threading.Thread(authenticate);
      List<string> o = new List<string>();
      o.Add(username);
      o.Add(password);
      o.Add(applicationID);
      
      authenticationStatus = cmWebConnectionState.ATTEMPT_AUTH;

      authenticationThread.Start(o);
    }
    
    /// <summary>
    /// Does nothing unless login has succeeded. The token and application id are passed in the
    /// order sendRequestAssignmentID reads them.
    /// </summary>
    public void requestAssignmentID()
    {
      Debug.Log("cmWebConnection_SableAPI.getAssignmentID start");
      if (AuthenticationStatus != cmWebConnectionState.AUTH_SUCCESS)
        return;
      requestThread = new System.Threading.Thread(sendRequestAssignmentID);
      List<string> o = new List<string>();
      o.Add(SessionToken);
      o.Add(ApplicationID);
      requestThread.Start(o);
    }
    /// <summary>
    /// Only stores the id; the AssignmentID getter keeps returning SessionLogManager.SessionID
    /// until requestedAssignmentID is set.
    /// </summary>
    public void assignAssignmentID(string id)
    {
      
      assignmentID = id;
    }
    
    protected cmEventQueueBuffer bufferQueue = new cmEventQueueBuffer(); 
    protected string proxyServer = string.Empty;
    protected List<cmEvent> eventBacklog = new List<cmEvent>();

    public string ProxyServer
    {
      get { return proxyServer; }
      set
      {
        proxyServer = value;
        Debug.Log("cmWebConnnection_SableAPI - ProxyServer.Set= " + proxyServer);
      }
    }
    
    public void onNewEvent(cmEvent ev)
    {
      List<cmEvent> c = new List<cmEvent>();
      c.Add(ev);
      onNewEventList(c);
    }
    
    /// <summary>
    /// The timer is built on first use with 3000 and sendEvents. It is started only when not
    /// already running, so a burst of events shares one pending send.
    /// </summary>
    public void onNewEventList(List<cmEvent> ev)
    {
      bufferQueue.addToQueue(ev);
      if (evTimer == null)
        evTimer = new SimpleMainThreadTimer(3000,sendEvents);
      if (!evTimer.isRunning())
      {
        Debug.Log("cmWebConnection_SableAPI.onNewEventList start send timer");
        evTimer.start();
      }
    }
      
    /// <summary>
    /// Before login succeeds, it only restarts the timer and leaves events queued. addToBuffer runs
    /// before the upload thread starts because sendEventPacket sends getBuffer(). A busy
    /// requestThread also just restarts the timer.
    /// </summary>
    protected void sendEvents()
    {
      Debug.Log("cmWebConnection_SableAPI.sendEvents");
      if (!AuthenticationSuccess)
      {
        evTimer.start();
        return;
      }
    
      if (requestThread == null)
      {    
        Debug.Log("cmWebConnection_SableAPI.sendEvents ready to swap evList");       
        bufferQueue.addToBuffer();
        Debug.Log("cmWebConnection_SableAPI.sendEvents done swap evList");
        requestThread = new System.Threading.Thread(sendEventPacket);
        requestThread.Start();
      }
      else
      {

        Debug.Log("cmWebConnection_SableAPI.sendEvents thread not done. restart send timer");
        evTimer.start();
      }
    }
    
    public int PacketQueueLength
    {
      get {
        if (bufferQueue != null)
          return bufferQueue.Count;
        return 0;
      }
    }
    

    /// <summary>
    /// Runs on authenticationThread. The reply is parsed even when the request failed, and
    /// authenticationMessage is set from it afterwards, replacing the "Cannot find Server" text. A
    /// server clock 5 seconds ahead gives an offset of +5 seconds. dt is raised on this worker
    /// thread.
    /// </summary>
    protected void authenticate(object param)
    {
      String responseStr;
      String status;
      List<String> o = param as List<String>;
      bool response = sendURL(authURL, cmSableAPI_v1.createAuthPacket(o[0], o[1], o[2]), out responseStr, out status);
      cmSableAPI_v1.AuthPacketReply reply = cmSableAPI_v1.parseAuthPacketReply(responseStr, status);
        
      authenticationSuccess = false;
      if (!response)
      {
        authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
        authenticationMessage = "Cannot find Server [" + authURL + "]";
        Debug.Log("Cannot find Server "+authURL);

      }
      else if (reply.message.ToLower() == "success")
      {
        authenticationSuccess = true;
        authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;
        sessionToken = reply.token;
        clientTimeSeparation = reply.serverTime - DateTime.Now;
      }
      else 
      {
        Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason");
        authenticationStatus = cmWebConnectionState.AUTH_FAILED;
      }
      authenticationMessage = reply.message;
      if (dt != null)
        dt(this,authenticationStatus);
    }
    
    /// <summary>
    /// Reply handling is added to cuiWindowManager_Unity's OnUpdateOnce rather than run on this
    /// thread, so SessionID, requestedAssignmentID and du are touched from there. A network failure
    /// only logs and raises no du. Clearing requestThread at the end lets uploads start again.
    /// </summary>
    protected void sendRequestAssignmentID(object param)
    {
      string responseStr;
      string status;
      List<String> o = param as List<String>;
      String packet = cmSableAPI_v1.createAssignmentRequestPacket(o[0],o[1]);
      bool response = sendURL(assignmentURL, packet, out responseStr, out status);
      if (!response)
      {
        Debug.Log("requestAssignmentID() - Cannot find Server " + assignmentURL);
      }
      else 
      {
        cmSableAPI_v1.AssignmentPacketReply reply = cmSableAPI_v1.parseAssignmentRequestPacket(responseStr, status);
        if (reply.message.ToLower() == "success")
        {
          assignmentID = reply.assignment_id;
          cuiWindowManager_Unity.get().OnUpdateOnce += () => {
            SessionLogManager.SessionID = assignmentID;
            requestedAssignmentID = true;
            if (du != null)
              du(this,true, AssignmentID);
          };
        }
        else
        {
          // requestedAssignmentID is not changed, so du gets whatever AssignmentID returns at that
          // point.
          cuiWindowManager_Unity.get().OnUpdateOnce += () => {
            if (du != null)
              du(this,false, AssignmentID);
          };
        }
      }
      requestThread = null;   
    }
    
    /// <summary>
    /// On a transport failure, or a reply whose success is false, the buffer goes back to the queue
    /// and the timer is restarted, so those events are retried. Only a successful reply clears the
    /// buffer.
    /// </summary>
    protected void sendEventPacket(object param)
    {
      string responseStr;
      string status;
      
      String packet = cmSableAPI_v1.createMetricPacket(sessionToken, AssignmentID, bufferQueue.getBuffer(), clientTimeSeparation);
      bool response = sendURL(MetricURL, packet, out responseStr, out status);
      lastResponse = responseStr;
      if (!response)
      {
        bufferQueue.returnBufferToQueue();
        if (evTimer.isRunning() == false)
          evTimer.start();
      }
      else if (cmSableAPI_v1.parseMetricPacketReply(responseStr, status).success == false)
      {
        bufferQueue.returnBufferToQueue();
        if (evTimer.isRunning() == false)
          evTimer.start();
      }
      else
        bufferQueue.clearBuffer();
      requestThread = null;
    }
    
    public void onShutdown()
    {
    }

    public string AuthURL
    {
      get { return authURL; }
    }
    public string AssignmentURL
    {
      get { return assignmentURL; }
    }
    public string MetricURL
    {
      get { return metricURL; }
    }
    public string ForgotPasswordURL
    {
      get { return forgotPasswordURL; }
    }
    public string ApplicationID
    {
      get { return applicationID; }
      set {applicationID = value; }
    }
    public string AssignmentID
    {
      get { return requestedAssignmentID == true ? assignmentID : SessionLogManager.SessionID; }
      set {assignmentID = value; }
    }
    public string SessionToken
    {
      get { return sessionToken; }
      set {sessionToken = value; }
    }
    
    /// <summary>
    /// AppVersion and CourseSectionID are not kept: reads give an empty string and writes are
    /// ignored.
    /// </summary>
    public string AppVersion {
    get { return String.Empty; }
      set { /*NoOp*/ }
    }
    
    public string CourseSectionID {
    get { return String.Empty; }
      set { /*NoOp*/ } 
    }
    public string LastError {
      get { return lastError; }
    }
    
    protected string role;

    public string Role
    {
      get { return role; }
    }
    /// <summary>
    /// sendURL appends to this on each failure and never clears it.
    /// </summary>
    public string lastError;
    public string lastResponse;

    /// <summary>
    /// Returns false only when the request cannot be created, the body cannot be written, or no
    /// response is obtained at all. status starts as "Error". The reused cookieJar carries cookies
    /// from the login over to later calls.
    /// </summary>
    public bool sendURL(string url, string param, out string responseStr, out string status)
    {
      if (cookieJar == null)
        cookieJar = new CookieContainer();
      responseStr = string.Empty;
      status = "Error";
      HttpWebRequest webreq = null;
      try
      { 
        webreq = (HttpWebRequest)WebRequest.Create(url);
	      webreq.Credentials = CredentialCache.DefaultCredentials;
	      webreq.CookieContainer = cookieJar;
        webreq.Method = "POST";
        // The default proxy cast to WebProxy is null when it is of another type; ?? then keeps the
        // original proxy.
        webreq.Proxy = voidTestProxy(webreq.Proxy as WebProxy) ?? webreq.Proxy;
      }
      catch (Exception ex)
      {
        lastError += "\nexception on CREATE HTTPWebRequest. ["+ ex.ToString()+"] \n " +ex.Message;
        Debug.LogError("cmWebConnection - Caught exception to create HTTPWebRequest. [" + ex.ToString()+"] \n " + ex.Message + "\nProxy:" + ProxyServer);
        return false;
      }
      
      Byte[] postBytes = cmWebConnection_SableAPI.GetBytes(param);            
      
      webreq.ContentType= "application/json";
      webreq.Accept="application/json";
      // The encoded byte count can exceed the string length when the JSON holds non-ASCII
      // characters.
      webreq.ContentLength = postBytes.Length;
      
      Stream os = null;
      try
      {
        os = webreq.GetRequestStream();
        os.Write(postBytes, 0, postBytes.Length);
      }
      catch (Exception ex)
      { 
        lastError +="\nException on RequestStream. ["+ ex.Message + "]";
        Debug.LogError("cmWebConnection - Caught exception to get RequestStream. [" + ex.ToString() + "] on User "+userName);
        return false;
      }
      finally
      {
        if (os != null)
          os.Close();
      }
      
      try
      {
        WebResponse webresp = null;
        webresp = webreq.GetResponse();
        status = ((HttpWebResponse)webresp).StatusDescription;
        Stream rs = webresp.GetResponseStream();
        StreamReader sr = new StreamReader(rs);
        responseStr = sr.ReadToEnd();
        sr.Close();
        rs.Close();
        webresp.Close();
      }
      catch (WebException ex)
      {
        // An HTTP error status still carries a response. Its body is read, status becomes the
        // WebExceptionStatus name such as ProtocolError, and true is returned, so the reply
        // parsers judge it.
        WebExceptionStatus wes = ex.Status;
        status = wes.ToString();
        if (ex.Response == null)
        {
          lastError +="\nException on WebResponse. ["+ ex.Message+"]";
          return false;
        }
        Stream rs = ex.Response.GetResponseStream();
        StreamReader sr = new StreamReader(rs);
        responseStr = sr.ReadToEnd();
        sr.Close();
        rs.Close();
      }
      catch (Exception ex)
      {
        lastError +="\nException on WebResponse. ["+ ex.Message+"] Response: "+responseStr;
      
        Debug.LogError("cmWebConnection - Caught exception when getting WebResponse. [" + ex.ToString() +"] Response: "+responseStr );
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Builds a proxy from ProxyServer unless it is empty or "none". BypassOnLocal is false, so
    /// local addresses also go through it. Otherwise the given proxy is returned unchanged.
    /// </summary>
    WebProxy voidTestProxy(WebProxy defaultProxy)
    {
         WebProxy webproxy = defaultProxy;
         if (ProxyServer != string.Empty && ProxyServer!= "none")
         {
           Debug.Log("voidTestProxy setup proxy: ["+ProxyServer+"]");
           webproxy = new WebProxy(ProxyServer,false);
           webproxy.UseDefaultCredentials = false;
           webproxy.Credentials = CredentialCache.DefaultCredentials;
         }else
          Debug.Log("voidTestProxy NO PROXY");  
         return webproxy;
    }
    CookieContainer cookieJar;
    protected static Byte[] GetBytes(string str) {
      // UTF-8 encoding keeps any non-ASCII character in the JSON intact.
      UTF8Encoding encoding = new UTF8Encoding(false);
      Byte[] bytes = encoding.GetBytes(str);
      return bytes;
    }
    
    

    /// <summary>
    /// Accepts a server certificate only when there are no SslPolicyErrors. A name mismatch, a
    /// chain error or a missing certificate makes the request fail.
    /// </summary>
    public static bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    { 
      return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; 
    }
      
    public void close()
    {
      
    }

  }

}
