using UnityEngine;
using System;
using System.Timers;
using Castle.Generics;

namespace Castle.Utilities
{
    /// <summary>
    /// Wraps a threaded or coroutine timer, chosen once by Configuration.EnableThreads, so callers
    /// use one type either way.
    /// </summary>
    public class SimpleMainThreadTimer : MainThreadTimer
    {
        /// <summary>
        /// The instance when using threads
        /// </summary>
        private MainThreadTimer inst;
        
        /// <summary>
        /// Fired passes this wrapper, not the inner timer, to its listeners.
        /// </summary>
        public ObservableEvent<MainThreadTimer> Fired = new ObservableEvent<MainThreadTimer>();

        /// <summary>
        /// A multi-purpose timer instance for running functions for the main thread either on a threadding timer or coroutine method.
        /// </summary>
        /// <param name="intervalMilliSec">Interval milli sec.</param>
        /// <param name="del">Del.</param>
        public SimpleMainThreadTimer(int intervalMilliSec = 0, Castle.Generics.Delegate del = null)
        {
            if (Configuration.EnableThreads)
            {
                inst = new MainThreadTimer_Threaded(intervalMilliSec, del);
            }
            else
            {
                inst = new MainThreadTimer_Coroutine(intervalMilliSec, del);
            }
            // The wrapper's Fired hangs on the inner onFire event. Replacing onFire through the
            // setter drops this link, so Fired stops.
            inst.onFire += distribute_Fired;
        }
        /// <summary>
        /// A multi-purpose timer instance for running functions for the main thread either on a threadding timer or coroutine method.
        /// </summary>
        /// <param name="intervalSec">Interval in seconds</param>
        /// <param name="del">Del.</param>
        public SimpleMainThreadTimer(float intervalSec = 0.0f, Castle.Generics.Delegate del = null)
        {
            if (Configuration.EnableThreads)
            {
                inst = new MainThreadTimer_Threaded(intervalSec, del);
            }
            else
            {
                inst = new MainThreadTimer_Coroutine(intervalSec, del);
            }
            inst.onFire += distribute_Fired;
        }

        /// <summary>
        /// The value is taken as milliseconds by both inner timers.
        /// </summary>
        public void start(float intervalMilliSec)
        {
            inst.start(intervalMilliSec);
        }

        public void start()
        {
            inst.start();
        }

        public void stop()
        {
            inst.stop();
        }

        public bool isRunning()
        {
            return inst.isRunning();
        }

        public ObservableEvent onFire
        {
            get { return inst.onFire; }
            set { inst.onFire = value; }
        }

        void distribute_Fired()
        {
            Fired.fire(this);
        }
    }
}
