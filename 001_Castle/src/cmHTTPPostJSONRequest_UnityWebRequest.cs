/*
 * Sends packets as JSON POST requests through UnityWebRequest inside coroutines and writes the
 * outcome back onto each packet. A loop coroutine started in the constructor takes queued packets
 * one at a time, checking the queue every sleepTimeMS milliseconds, while sendPacketNow starts a
 * separate send at once, outside the queue. Each send marks the packet SENDING, then sets SUCCESS
 * or FAILED along with the reply body and status code. It then defers the packet's reply event and
 * the request's disposal to the window manager's next once-per-update event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;
using Castle.Utilities;

namespace Castle
{
    public class cmHTTPPostJSONRequest_UnityWebRequest : cmHTTPRequest
    {
        private WaitForSeconds waitForSeconds;
        private Queue<cmPacket> queue = new Queue<cmPacket>();
        private cmPacket DequeuedPacket = null;

        private int sleepTimeMS = 3000;

        private string ProxyServer = "";

        public cmHTTPPostJSONRequest_UnityWebRequest(int sleepTimeMS = 3000, string proxyServer = "")
        {
            this.sleepTimeMS = sleepTimeMS;
            // Built once and reused on every loop pass; the default 3000 ms becomes a three-second
            // wait.
            waitForSeconds = new WaitForSeconds((float)sleepTimeMS / 1000f);
            CoroutineManager.get().startCoroutine(this.loop);
            ProxyServer = proxyServer;
            // This callback is process-wide, so it applies to every ServicePointManager-based
            // connection in the app, not only this instance.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;
        }

        public int PacketQueueLength
        {
            get { if (queue != null) { return queue.Count;} return 0; }
        }

        /// <summary>
        /// Only enqueues; the loop picks the packet up on a later pass, up to one wait interval
        /// later.
        /// </summary>
        public void sendPacket(cmPacket packet)
        {
            queue.Enqueue(packet);
        }

        public void sendPacketNow(ref cmPacket packet)
        {
            if (Debug.isDebugBuild) { Debug.Log("sendPacketNow"); }
            // Bypasses the queue, so this send can run alongside a queued one.
            CoroutineManager.get().startCoroutine(this.SendPacketNowCoroutine, packet);
        }

        private IEnumerator loop(CoroutineAgentInterface sender, object param = null)
        {
            while(true)
            {
                if (queue.Count > 0) {
                    // A new packet is taken only if the last dequeued one is no longer SENDING, so
                    // at most one queued packet is in flight; packets from sendPacketNow are not
                    // tracked here.
                    if(DequeuedPacket == null || DequeuedPacket.Status != cmPacket.STATUS.SENDING)
                    {
                        DequeuedPacket = (cmPacket)queue.Dequeue();
                        yield return SendPacketNowCoroutine(sender, DequeuedPacket);
                    }
                }
                // Each pass takes at most one packet and then waits, so with 3000 ms a queue of
                // three packets needs at least three waits, about nine seconds, to drain.
                yield return waitForSeconds;
            }
        }

        private IEnumerator SendPacketNowCoroutine(CoroutineAgentInterface sender, object param)
        {
            if (Debug.isDebugBuild) { Debug.Log("SendPacketNowCoroutine started"); }
        
            cmPacket packet = (cmPacket)param;
            UnityWebRequest webRequest = CreateUnityWebRequest(packet.getCompleteURL(), packet.SendMessage);
            if (Debug.isDebugBuild) { Debug.Log("url: " + webRequest.url); }

            // Set before the request starts, so the loop's status check sees the packet as in
            // flight.
            packet.Status = cmPacket.STATUS.SENDING;
            
            yield return webRequest.Send();

            if (Debug.isDebugBuild) { Debug.Log("SendPacketNowCoroutine yield finished"); }
            ParseUnityWebResponse(webRequest, packet);

            if (Debug.isDebugBuild) { Debug.Log("SendPacketNowCoroutine finished"); }
        }

        private UnityWebRequest CreateUnityWebRequest(string url, string param)
        {
            var request = new UnityWebRequest(url, "POST");
            byte[] bodyRaw = GetBytes(param);
            UploadHandlerRaw _uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.uploadHandler = _uploadHandler;
            request.SetRequestHeader("Content-Type", "application/json");

            DownloadHandlerBuffer _downloadHandler = new DownloadHandlerBuffer();
            request.downloadHandler = _downloadHandler;
            if (Debug.isDebugBuild) { Debug.Log(request.GetRequestHeader("Content-Type")); }
            return request;
        }

        private void ParseUnityWebResponse(UnityWebRequest www, cmPacket packet)
        {
            if (Debug.isDebugBuild) { Debug.Log("ParseUnityWebResponse start"); }

            string responseStr = "failed";
            // The request could not be completed because of a client-side error or a system error, 
            // such as if the browser could not resolve the host of a given domain 
            // or a system error caused an unsuccessful data read.
            if (www.isError) {
                Debug.Log("serious error");
                packet.Status = cmPacket.STATUS.FAILED;
                Debug.LogError(www.error);
            }
            // The HTTP server has returned a response code which indicates a problem with the request. 
            // Most servers return an HTML page containing an explanation of the error when this happens.
            else if (www.responseCode >= 400 && www.responseCode < 500) {
                packet.Status = cmPacket.STATUS.FAILED;
            }
            else if (www.responseCode >= 500 && www.responseCode < 600) {
                packet.Status = cmPacket.STATUS.FAILED;
            }
            else {
                packet.Status = cmPacket.STATUS.SUCCESS;
            }

            // The body is read on every outcome, so failed packets also carry whatever text came
            // back.
            responseStr = www.downloadHandler.text;
            packet.ReplyMessage = responseStr;
            if (Debug.isDebugBuild) { Debug.Log("webRequest.responseStr: " + packet.ReplyMessage); }

            packet.ReplyStatusCode = www.responseCode.ToString();
            packet.ReplyStatus = packet.ReplyStatusCode;
            if (Debug.isDebugBuild) { Debug.Log("webRequest.Code: " + packet.ReplyStatusCode); }

            // Both handlers run on the next OnUpdateOnce in the order they were added, so the
            // reply event fires before the request is disposed.
            cuiWindowManager_Unity.get().OnUpdateOnce += packet.sendOnReplyEvent;
            cuiWindowManager_Unity.get().OnUpdateOnce += www.Dispose;
        }

        protected static byte[] GetBytes(string str)
        {
            // The JSON body is sent as UTF-8 bytes.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);  
            return bytes;
        }

        public static bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Despite the name, a certificate passes only when .NET reports no SSL policy errors;
            // returning false for any error fails the connection.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public void close()
        {
            
        }
        
    }
}
