/*
 * Sends JSON bodies by HTTP POST and hands each result back to Unity's main thread. Packets given
 * to sendPacket wait in a thread-safe queue, and a background thread started by the constructor
 * drains that queue one packet at a time; sendPacketNow instead sends on the caller's thread. Both
 * paths go through trySend, which calls sendURL, fills in the packet's reply fields and status,
 * and schedules the packet's reply event for the window manager's next update. One cookie
 * container, created on the first send, is shared by every request this instance makes, so cookies
 * set by one reply go out with later requests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using UnityEngine;

namespace Castle
{
    public class cmHTTPPostJSONRequest_ThreadSafe : cmHTTPRequest
    {
        protected Thread thread;
        private string ProxyServer;
        private CookieContainer cookieJar;
        private cmPacketQueue_ThreadSafe queue = new cmPacketQueue_ThreadSafe();
        /// <summary>
        /// How long the worker sleeps when the queue is empty. A packet queued just after a check
        /// can wait up to this long, about 3 s with the default of 3000.
        /// </summary>
        private int sleepTimeMS = 3000;

        public cmHTTPPostJSONRequest_ThreadSafe(int sleepTimeMS = 3000, string proxyServer = "")
        {
            this.sleepTimeMS = sleepTimeMS;
            thread = new Thread(loop);
            thread.Name = "cmHTTPPostJSONRequest_ThreadSafe";
            thread.Start(null);
            ProxyServer = proxyServer;
            // ServicePointManager is process-wide, so this certificate check applies to every
            // HttpWebRequest in the application, not only to this instance.
            ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;

        }

        public int PacketQueueLength {
            // Counts only packets that are still waiting. The packet the worker is sending has
            // already been dequeued, so it is not included.
            get {
                if (queue != null)
                {
                    return queue.Count;
                }
                return 0;
            }
        }

        public void sendPacket(cmPacket packet)
        {
            queue.enqueue(packet);
        }

        /// <summary>
        /// Sends synchronously on the calling thread and skips ahead of any queued packets. The
        /// call blocks until the response is read or fails, but the reply event still runs later on
        /// the main thread.
        /// </summary>
        public void sendPacketNow(ref cmPacket packet)
        {
            trySend(ref packet);
        }

        private void loop(System.Object param)
        {
            // While the queue has entries, packets go out back to back with no pause. The sleep
            // happens only once the queue is empty.
            while(true) { 
                if (queue.Count != 0)
                {
                    cmPacket packet = queue.dequeue();
                    trySend(ref packet);
                }
                else
                {
                    Thread.Sleep(sleepTimeMS);
                }
            }
        }

        private void trySend(ref cmPacket packet)
        {
            string responseStr = string.Empty;
            string status = string.Empty;
            // sendURL sets statusCode only after a response arrives, so it stays empty on every
            // failure. Each catch block overwrites status and responseStr.
            string statusCode = string.Empty;
            try
            {
                packet.Status = cmPacket.STATUS.SENDING;
                sendURL(packet.getCompleteURL(), packet.SendMessage, out responseStr, out status, out statusCode);
                packet.Status = cmPacket.STATUS.SUCCESS ;
            }
            catch (WebException e)
            {
                Debug.LogError(" cmHTTPPostJSONRequest_ThreadSafe WebException [" + e + "]  status: " + status + " e.status: " + e.Status + " \nResponse: " + responseStr);
                packet.Status = cmPacket.STATUS.FAILED;
                packet.ReplyException = e;
                // For an HTTP error reply such as 404 or 500, GetResponse throws with e.Status
                // ProtocolError, so ReplyStatus becomes "ProtocolError". Connection and
                // name-resolution failures give other WebExceptionStatus names.
                status = e.Status.ToString();
                responseStr = "failed";
            }
            catch (ProtocolViolationException e)
            {
                Debug.LogError( this.GetType().ToString()+"cmHTTPPostJSONRequest_ThreadSafe ProtocolViolationException [" + e + "] \n " + e.Message + "\nProxy:" + ProxyServer);
                packet.Status = cmPacket.STATUS.FAILED;
                packet.ReplyException = e;
                status = "failed";
                responseStr = "failed";
            }
            catch (Exception e)
            {
                Debug.LogError( this.GetType().ToString()+"  [" + e + "] \n " + e.Message + "\nProxy:" + ProxyServer);
                packet.Status = cmPacket.STATUS.FAILED;
                packet.ReplyException = e;
                status = "failed";
                responseStr = "failed";
            }
            packet.ReplyMessage = responseStr;
            packet.ReplyStatus = status;
            packet.ReplyStatusCode = statusCode;

            // The reply callback is handed to the window manager's update event, so it runs on
            // Unity's main thread and not on the worker thread. An error's response is closed
            // after the callback, which may read its body.
            cmPacket replied = packet;
            // The lambda works on the local copy because a ref parameter cannot be captured by a
            // lambda.
            cuiWindowManager_Unity.get().OnUpdateOnce += () => {
                replied.sendOnReplyEvent();
                WebException we = replied.ReplyException as WebException;
                if (we != null && we.Response != null) we.Response.Close();
            };
        }

        public void sendURL(string url, string param, out string responseStr, out string status, out string statusCode)
        {
        
            // Created on the first send and reused afterwards, so cookies persist across requests.
            if (cookieJar == null)
            {
                cookieJar = new CookieContainer();
            }
            responseStr = string.Empty;
            status = "Error";

            // https://docs.microsoft.com/en-us/dotnet/framework/network-programming/how-to-send-data-using-the-webrequest-class
            HttpWebRequest request = null;
            request = (HttpWebRequest)WebRequest.Create(url);

            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = cookieJar;
            
            request.Method = "POST";
            // voidTestProxy returns null only when the default proxy is not a WebProxy and no
            // proxy server is configured. In that case the ?? keeps the request's original proxy.
            request.Proxy = voidTestProxy(request.Proxy as WebProxy) ?? request.Proxy;
            // ContentLength must be the UTF-8 byte count, not the string length: "é" is one
            // character but two bytes.
            byte[] byteArray = GetBytes(param);

            // Set the ContentType property of the WebRequest.
            request.ContentType = "application/json";
            request.Accept = "application/json";
            // Set the ContentLength property of the WebRequest.
            request.ContentLength = byteArray.Length;

            // Get the request stream.
            Stream dataStream = request.GetRequestStream();

            // Write the data to the request stream.
            dataStream.Write(byteArray, 0, byteArray.Length);

            // Close the Stream object.
            dataStream.Close();

            // Get the response.
            WebResponse response = null;
            
            // HttpWebRequest throws a WebException for non-success status codes, and trySend
            // catches it. The error response travels on the exception and is closed in the
            // main-thread callback.
            response = request.GetResponse();

            status = ((HttpWebResponse)response).StatusDescription;

            HttpStatusCode statusCodeCode = ((HttpWebResponse)response).StatusCode;
            // Enum ToString gives the member name, so a 200 reply yields "OK" here. status, by
            // contrast, holds the server's reason phrase.
            statusCode = statusCodeCode.ToString();
            // Get the stream containing content returned by the server.
            Stream stream = response.GetResponseStream();

            // Open the stream using a StreamReader for easy access.
            StreamReader reader = new StreamReader(stream);

            // Read the content.
            responseStr = reader.ReadToEnd();

            // Cleanup the streams and the response.
            reader.Close();
            stream.Close();
            response.Close();

           
        }

        private System.Net.WebProxy voidTestProxy(WebProxy defaultProxy)
        {
            System.Net.WebProxy wb = defaultProxy;
            // An empty string and "none" both keep the default proxy. Any other value is used as
            // the proxy address, with bypassOnLocal false so local addresses also go through it.
            if (ProxyServer != string.Empty && ProxyServer != "none")
            {
                wb = new WebProxy(ProxyServer, false);
                wb.UseDefaultCredentials = false;
                wb.Credentials = CredentialCache.DefaultCredentials;
            }
            return wb;
        }
        protected static byte[] GetBytes(string str)
        {

            System.Text.Encoding encoding = System.Text.Encoding.UTF8;
            Byte[] bytes = encoding.GetBytes(str);
            return bytes;
        }

        public static bool AcceptAllCertifications(object sender, X509Certificate certification,
                                        X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // Accepts the server certificate only when validation found no policy errors. A name
            // mismatch or an untrusted chain makes the request fail with a WebException.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        public void close()
        {
            // Stops the worker thread, so packets still in the queue are not sent.
            thread.Abort();
        }
    }
}
