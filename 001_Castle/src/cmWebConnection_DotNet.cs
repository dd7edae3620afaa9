/*
 * Talks to a web server through HttpWebRequest POST calls. startAuthenication sends the user name
 * and password on a background thread and records the outcome in fields. AuthenticationDone,
 * AuthenticationSuccess and AuthenticationStatus trust those fields only once that thread has
 * finished. requestAssignmentID then fetches a session ID on a second thread and stores it in the
 * static SessionLogManager.SessionID that the writers check. Both threads use sendURL, which posts
 * form data to the base URL plus a page path and returns the body and status text. The callbacks
 * fire on those worker threads, not on Unity's main thread.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Castle
{
    public class cmWebConnection_DotNet : cmWebConnectionInterface
    {
        protected string url;
        protected string applicationID;
        protected string database;
        protected string userName;
        protected string proxyServer;
        protected string assignmentID;

        #region Construction
        public cmWebConnection_DotNet(string url, string applicationID = "none", string database = "castle")
        {

            Debug.LogWarning("cmWebConnection_DotNet init");

            this.url = url;
            this.applicationID = applicationID;
            this.database = database;
            // ServicePointManager.ServerCertificateValidationCallback is process-wide, so creating
            // any instance sets the certificate check for every HTTPS request in the process.
            ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
        }

        public static cmWebConnectionInterface makeWebConnection(string url, string applicationID = "none", string database = "castle")
        {
            return new cmWebConnection_DotNet(url, applicationID, database);
        }

        #endregion


        #region Properties

        public string Database
        {
            get {
                return database;
            }
        }
        #endregion

        #region Authenication System

        public event AuthenticationDelegate onAuthentication;

        /// <summary>
        /// Written by the authentication thread and read from other threads; the properties below
        /// rely on them only after that thread has ended.
        /// </summary>
        private bool authenticationSuccess;
        private string authenticationMessage = string.Empty;
        private cmWebConnectionState authenticationStatus;
        protected Thread authenticationThread;
		protected Thread sessionThread;

        protected string role;

        private bool failedToConnect;

		/// <summary>
		/// Reads false until startAuthenication has created a thread and while that thread runs. A
		/// new sign-in replaces the thread, so this turns false again until the new thread ends.
		/// </summary>
		public bool AuthenticationDone
		{
            get {
                return (authenticationThread != null) && !authenticationThread.IsAlive;
            }
		}

		public bool AuthenticationSuccess
		{
            get {
                return (this.AuthenticationDone && authenticationSuccess );
            }
        }

        /// <summary>
        /// Reports ATTEMPT_AUTH both before any sign-in and while one is running, so a caller can
        /// poll it until it changes.
        /// </summary>
        public cmWebConnectionState AuthenticationStatus
        {
            get
            {
                if (this.AuthenticationDone)
                {
                    return authenticationStatus;
                }
                else
                {
                    return cmWebConnectionState.ATTEMPT_AUTH;
                }
            }
        }

        public string URLServer
        {
            get {
                return (url);
            }
        }

        /// <summary>
        /// These page URLs are built from the base URL for callers. authenticate and
        /// threadGetSessionID pass the same page paths to sendURL directly and do not read these
        /// properties.
        /// </summary>
        public string AuthURL
        {
            get {
                return (url+"/validateLogin.php");
            }
        }

        public string AssignmentURL
        {
            get {
                return (url+"/getSession.php");
            }
        }

        public string MetricURL
        {
            get {
                return (url+"/addMetric.php");
            }
        }

        public string ForgotPasswordURL
        {
            get {
                return (url);
            }
        }
        
        public string ApplicationID
        {
            get {
                return applicationID;
            }
            set {
                applicationID = value;
            }
        }
        
        public string AssignmentID
        {
            get {
                return( assignmentID );
            }
            set {
                assignmentID = value;
            }
        }
        
        /// <summary>
        /// SessionToken, AppVersion and CourseSectionID always read as empty and ignore assigned
        /// values.
        /// </summary>
        public string SessionToken
        {
            get {
                return string.Empty; 
            }
            set {
                
            }
        }
        
        public string AppVersion
        {
            get {
                return string.Empty;
            }
            set {
                
            }
        }
        
        public string CourseSectionID
        {
            get {
                return string.Empty;
            }
            set {
                
            }
        }

        public string Role
        {
            get {
                return role;
            }
        }

        public string AuthenticationMessage
        {
            get {
                return authenticationMessage;
            }
        }

        public bool FailedToConnect
        {
            get {
                return failedToConnect;
            }
            
        }

        public string LastError
        {
            get {
                return string.Empty;
            }
        }

        /// <summary>
        /// Each call creates a new thread and replaces authenticationThread, so the Authentication
        /// properties follow only the latest attempt. The credentials reach the thread as a
        /// two-item list with the user name first.
        /// </summary>
        public void startAuthenication(string username, string password)
        {
            // Cleared before the new thread starts so a stale success or connection failure from an
            // earlier sign-in does not show through.
            authenticationSuccess = false;
            failedToConnect = false;
            userName = username;

            authenticationThread = new Thread(authenticate);
            List<string> vals = new List<string>();
            vals.Add(username);
            vals.Add(password);

            Debug.LogWarning("cmWebConnect.startAuthenication");
            authenticationThread.Start( vals );
        }

        protected void authenticate(object param)
        {
            Debug.LogWarning("cmWebConnect.authenticate");

            string returnStr, status;
            List<string> vals = (List<string>)param;
            bool sent = sendURL("/validateLogin.php", cmResearchAPI.getAuthenticationParamStr(vals[0], vals[1], database), out returnStr, out status); 

            // Success requires the body to be exactly 1. A request that was sent but got any other
            // reply, such as 0 or 1 with a trailing newline, ends as AUTH_FAILED. Only an unsent
            // request counts as CANNOT_FIND_SERVER.
            if (returnStr == "1")
            {
                Debug.LogWarning("cmWebConnect.authenticate SUCESS!");
                authenticationSuccess = true;
                authenticationStatus = cmWebConnectionState.AUTH_SUCCESS;
            }
            else if (!sent)
            {
                Debug.LogWarning("cmWebConnect.authenticate Error: failed to reach auth website");
                failedToConnect = true;
                authenticationStatus = cmWebConnectionState.CANNOT_FIND_SERVER;
            }
            else
            {
                Debug.LogWarning("cmWebConnect.authenticate failed for unknown reason");
                authenticationStatus = cmWebConnectionState.AUTH_FAILED;
            }

            Debug.LogWarning("cmWebConnect.authenticate DONE");
            // The handler runs on the authentication thread before it ends, so AuthenticationDone
            // still reads false inside the handler.
            if (onAuthentication != null)
                onAuthentication(this, authenticationStatus);

        }
        #endregion

        #region Session ID system

        public event AssignmentDelegate onAssignmentRequestReply;

        public void requestAssignmentID()
        {
            Debug.Log("cmWebConnection.getAssignmentID");
            sessionThread = new Thread(threadGetSessionID);
            sessionThread.Start();
        }

        /// <summary>
        /// Writes the static SessionLogManager.SessionID that the writers check before sending.
        /// </summary>
        public void assignAssignmentID(string id)
        {
            SessionLogManager.SessionID = id;
        }

        public int PacketQueueLength
        {
            get {
                return 0;
            }
        }
        protected void threadGetSessionID(object param)
        {
            string returnStr = null, status;

            // Short-circuits: without a successful sign-in, or after a connection failure, no
            // request is sent and success is false. The reply body becomes the session ID as it
            // is. The callback receives the current shared ID, which stays unchanged when the
            // request fails.
            bool success = this.authenticationSuccess && !failedToConnect && sendURL("/getSession.php", cmResearchAPI.getSessionParamStr(applicationID, this.userName, this.database), out returnStr, out status);
            if (success)
            {
                SessionLogManager.SessionID = returnStr;
            }
            if (onAssignmentRequestReply != null)
                onAssignmentRequestReply(this, success, SessionLogManager.SessionID);
        }
        #endregion

        #region Web Connection Code
        /// <summary>
        /// Created on the first sendURL and then reused, so cookies set by one reply go out with
        /// later requests on this connection.
        /// </summary>
        private CookieContainer cookieJar; //If we need cookies... rare for now

        public string ProxyServer
        {
            get
            {
                return proxyServer;
            }
            set
            {
                proxyServer = value;
            }
        }

        /// <summary>
        /// Sends pages to the server, it guarantees the POST calls are correct
        /// </summary>
        /// <returns>
        /// Returns false if failed, otherwise true with the response in responseStr.
        /// </returns>
        /// <param name='page'>
        /// Page.
        /// </param>
        /// <param name='param'>
        /// Param.
        /// </param>
        public bool sendURL(string page, string param, out string responseStr, out string status)
        {
            if(cookieJar== null)
            {
                cookieJar = new CookieContainer();
            }
            responseStr = string.Empty;
            // These are the values callers receive when a step fails before a response arrives.
            status = "Error";
			
            HttpWebRequest request = null;
            try {
                // page is appended as it is, so it must begin with a slash; a base of host/api
                // with page /addMetric.php gives host/api/addMetric.php.
                request = (HttpWebRequest)WebRequest.Create( url + page );
                request.Credentials = CredentialCache.DefaultCredentials;
                request.CookieContainer = cookieJar;
                request.Method = "POST";
                // The as cast yields null when the default proxy is not a WebProxy. voidTestProxy
                // returns a new WebProxy whenever ProxyServer is not the empty string, and
                // otherwise returns that cast value; ?? keeps the original proxy when the result
                // is null.
                request.Proxy = voidTestProxy(request.Proxy as WebProxy) ?? request.Proxy;
            } catch (Exception e) {
                Debug.LogError("cmWebConnection - Caught exception to create HTTPWebRequest. [" + e.ToString() + "] \n " + e.Message);
                return (false);
            }
            // ASCII encoding gives one byte per character and turns each non-ASCII character into
            // a question mark, so ContentLength matches the text length. param must already be
            // form-encoded.
            byte[] paramBytes = GetBytes(param);
            
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = paramBytes.Length;
            try {
                
                Stream stream = request.GetRequestStream();
                stream.Write(paramBytes, 0, paramBytes.Length);
                stream.Close();
                
            } catch (System.Net.WebException e) {
                // A failed write is only logged; execution still continues to GetResponse, and a
                // failure there returns false.
                Debug.LogError("cmWebConnection - Caught exception to get RequestStream. [" + e.ToString() + "]");
            }
            
            try {
                WebResponse response = request.GetResponse();
                
                // The HTTP reason phrase, for example OK, rather than the numeric status code.
                status = ((HttpWebResponse)response).StatusDescription;
                
                Stream dataStream = response.GetResponseStream();
                
                StreamReader sr = new StreamReader(dataStream);
                responseStr = sr.ReadToEnd();
                
                
                sr.Close();
                dataStream.Close();
                response.Close();
                
                return (true);
            } catch (Exception e) {
                Debug.LogError("cmWebConnection - Caught exception when on sendURL. [" + e.ToString() + "]");
                // A WebException may carry an error response; closing it releases the underlying
                // connection.
                if (e is WebException && ((WebException)e).Response != null) ((WebException)e).Response.Close();
                return (false);
            }
        }

        private WebProxy voidTestProxy(WebProxy defaultProxy)
        {
            WebProxy result = defaultProxy;
            if(this.ProxyServer != string.Empty)
            {
                
                // The false argument means local addresses are not bypassed, so they also go
                // through the proxy, and no default credentials are sent.
                result = new WebProxy(this.ProxyServer, false);
                result.UseDefaultCredentials = false;
            }
            return (result);
        }




        protected static byte[] GetBytes(string str)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] bytes = encoding.GetBytes(str);

            return bytes;
        }


        /// <summary>
        /// Returns true only when there are no SSL policy errors, so a certificate with a name
        /// mismatch, a chain problem or no certificate is rejected.
        /// </summary>
        public static bool AcceptAllCertifications(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Does nothing; it does not stop a running authentication or session thread.
        /// </summary>
        public void close() {
        }
        #endregion
    }
}
