using UnityEngine;

namespace Castle
{
    /// <summary>
    /// cmThreadedWebWriter hides the underlying cmThreadedWebWriter_Standalone and
    /// cmThreadedWebWriter_WebPlayer which both use different mechanisms (look at them individually) 
    /// to write data to the Castle servers
    /// 
    /// You should make NEW cmThreadedWebWriter instances for EACH new user that logs in
    /// but should share the same instance between server writers that have the same authenication
    /// information.
    /// </summary>
    public class cmThreadedWebWriter : cmThreadedWebWriterInterface
    {
        protected cmThreadedWebWriterInterface inst;

        protected cmThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams)
        {
#if (UNITY_WEBPLAYER || UNITY_WII)
            inst = cmThreadedWebWriter_WebPlayer.makeThreadedWebWriter(connect, url, urlParams);
#else
            inst = cmThreadedWebWriter_Standalone.makeThreadedWebWriter(connect, url, urlParams);
#endif
        }

        public static cmThreadedWebWriter makeThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams = "")
        {
            return new cmThreadedWebWriter(connect, url, urlParams);
        }

        #region cmThreadedWebWriterInterface Function Wrappers
        public void startThread()
        {
            inst.startThread();
        }

        // MUST be called upon destruction of your game
        // As there still exists a backgroud thread listening for events
        // that will complain that the WebWriter is dead if you
        // Add an event to this thread after the app quits (or this object
        // gets idly garbage collected)
        //
        // Rely on the C# garbage collect / destructor not unity's because
        // unity kills the object then calls gameObject Destroy, instead of calling
        // OnDestroy first.  Ugh.
        public void stopThread()
        {
            inst.stopThread();
        }

        public bool isAlive()
        {
            return inst.isAlive();
        }

        public void addEvent(string ev)
        {
            inst.addEvent(ev);
        }

        #endregion
    }
}
