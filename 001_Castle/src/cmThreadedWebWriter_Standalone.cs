using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace Castle
{
    /// <summary>
    /// Desktop writer: one background thread sends queued event strings to the server in the order
    /// received.
    /// </summary>
    public class cmThreadedWebWriter_Standalone : cmThreadedWebWriterInterface
    {
        private Mutex writeMutex = new Mutex(false);
        private Mutex aliveMutex = new Mutex(false);

        protected Thread writeThread;
        protected bool alive;

        protected string url = string.Empty;
        protected string urlParams = string.Empty;
        protected cmWebConnectionInterface connect;

        protected Queue<string> evQueue = new Queue<string>();

        protected cmThreadedWebWriter_Standalone(cmWebConnectionInterface connect, string url, string urlParams = "")
        {
            this.url = url;
            this.urlParams = urlParams;
            this.connect = connect;
        }

        public static cmThreadedWebWriter_Standalone makeThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams = "")
        {
            return new cmThreadedWebWriter_Standalone(connect, url, urlParams);
        }

        public void startThread()
        {
            // The thread object is created only once; a second call to Start on the same thread
            // throws, so a stopped writer cannot be restarted.
            if (writeThread == null)
            {
                writeThread = new Thread(fullWrite);
            }
            alive = true;
            writeThread.Start();
        }

        /// <summary>
        /// Stops the thread.
        /// MUST be called upon destruction of your game
        /// As there still exists a backgroud thread listening for events
        /// that will complain that the WebWriter is dead if you
        /// Add an event to this thread after the app quits (or this object
        /// gets idly garbage collected)
        ///
        /// Rely on the C# garbage collect / destructor not unity's because
        /// unity kills the object then calls gameObject Destroy, instead of calling
        /// OnDestroy first.  Ugh.
        /// </summary>
        public void stopThread()
        {
            aliveMutex.WaitOne();
            alive = false;
            aliveMutex.ReleaseMutex();
        }

        public bool isAlive()
        {
            aliveMutex.WaitOne();
            bool temp = alive;
            aliveMutex.ReleaseMutex();

            return temp;
        }

        /// <summary>
        /// Can be called from any thread.
        /// </summary>
        public void addEvent(string ev)
        {
            if (isAlive())
            {
                writeMutex.WaitOne();
                evQueue.Enqueue(ev);

                // If the writer thread is suspended, enqueuing an event is also what wakes it.
                if (writeThread.ThreadState == ThreadState.Suspended)
                {
                    writeThread.Resume();
                }
                writeMutex.ReleaseMutex();
            }
            else
            {
                Debug.LogWarning("\tcmWriter_WebDb web write event - THREAD DEAD!");
            }
		}
        
        /// <summary>
        /// Final step.
        /// Dequeues messages from the threadedQueue and sends it out.
        /// </summary>
        protected void fullWrite()
        {
            // Waits here until authentication completes, yielding between checks.
            while (!connect.AuthenticationDone)
            {
                Thread.Sleep(0); //Yield!
            }
            
            aliveMutex.WaitOne();
            bool localAlive = alive;
            aliveMutex.ReleaseMutex();
            
            // Busy loop: with an empty queue it only yields and rechecks, so it keeps a core busy
            // until stopped.
            while (localAlive)
            {
                string current = string.Empty;
                writeMutex.WaitOne();
                if (evQueue.Count > 0)
                {
                    current = evQueue.Dequeue();
                }
                writeMutex.ReleaseMutex();
                
                if (current != null && current != string.Empty)
                {
                    string response;
                    string status;
                    
                    // WRITE to the server here!
                    if (SessionLogManager.SessionID != "None")
                    {
                        connect.sendURL(url, urlParams + "&" + current, out response, out status);
                    }
                    else
                    {
                        Debug.LogWarning("cmWriter_WebDb cannot write because SessionID is not set");
                    }
                }
                
                Thread.Sleep(0); //Yield!
                
                aliveMutex.WaitOne();
                localAlive = alive;
                aliveMutex.ReleaseMutex();
            }
            
            // After stopThread the rest of the queue is sent under the lock, so addEvent callers
            // block until it is empty.
            writeMutex.WaitOne();
            while (evQueue.Count > 0)
            {
                string current = evQueue.Dequeue();
                if (SessionLogManager.SessionID != "None")
                {
                    string debug, status;
                    connect.sendURL(url, urlParams + "&" + current, out debug, out status);
                }
            }

            writeMutex.ReleaseMutex();
            Debug.LogError( "cmWriter_WebDb fullWrite DONE!" );
        }

    }
}
