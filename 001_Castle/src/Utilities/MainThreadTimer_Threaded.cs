using System;
using System.Timers;
using UnityEngine;

namespace Castle.Utilities
{
    /// <summary>
    /// Threaded timer that calls the onFire delegates from the regular thread on the next frame update
    /// </summary>
    public class MainThreadTimer_Threaded : MainThreadTimer
    {
        private float interval;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a pool thread, not Unity's main thread.
        /// </summary>
        private Timer timer = new Timer();

        private Castle.Generics.ObservableEvent _onFire = new Castle.Generics.ObservableEvent();
        
        /// <summary>
        /// A timer instance to execute functions or delegates on the main thread after a given amount of time.
        /// </summary>
        /// <param name="intervalMilliSec">time before firing in milli seconds</param>
        /// <param name="del">The function you want to run</param>
        public MainThreadTimer_Threaded(int intervalMilliSec = 0, Castle.Generics.Delegate del = null)
        {
            // AutoReset off makes it fire once per start.
            this.timer.AutoReset = false;
            this.timer.Elapsed += new ElapsedEventHandler(fire);
            interval = intervalMilliSec;
            if (del != null)
                onFire += del;
        }

        /// <summary>
        /// A timer instance to execute functions or delegates on the main thread after a given amount of time.
        /// </summary>
        /// <param name="intervalSec">time in seconds before firing</param>
        /// <param name="del">The function you want to run</param>
        public MainThreadTimer_Threaded(float intervalSec = 0.0f, Castle.Generics.Delegate del = null)
        {
            this.timer.AutoReset = false;
            this.timer.Elapsed += new ElapsedEventHandler(fire);
            // Seconds become milliseconds, e.g. 0.5 gives 500.
            interval = intervalSec * 1000.0f;
            if (del != null)
                onFire += del;
        }

        /// <summary>
        /// Sets the interval and starts the timer
        /// </summary>
        /// <param name="intervalMilliSec">Amount of time to wait.</param>
        public void start(float intervalMilliSec)
        {
            interval = intervalMilliSec;
            start();
        }

        /// <summary>
        /// Start the timer
        /// </summary>
        public void start()
        {
            // A zero interval skips the timer, which does not accept 0, and schedules the fire at
            // once.
            if (interval == 0.0f)
                fire(null,null);
            else
            {
                timer.Interval = interval;
                // Enabled is set only when off, and Interval is assigned first. On a running
                // timer, a new Interval restarts the count.
                if (!timer.Enabled)
                    timer.Enabled = true;
            }
        }

        /// <summary>
        /// Stop the timer from firing.
        /// </summary>
        public void stop()
        {
            this.timer.Enabled = false;
        }

        /// <summary>
        /// Returns if the timer is running(has not fired yet)
        /// </summary>
        public bool isRunning()
        {
            // False after one firing, since AutoReset is off, or after stop. A fire already queued
            // for the next frame still runs after stop.
            return timer.Enabled;
        }

        /// <summary>
        /// Fire when the event threading.Timer Elapsed Event is triggered
        /// </summary>
        protected void fire(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            // Runs on a pool thread, so the callbacks are only queued here and run on the main
            // thread at the next frame update.
            cuiWindowManager_Unity.get().OnNextFrameUpdate += this.distribute;
        }
        
        protected void distribute()
        {
            onFire.fire();
        }

        public Castle.Generics.ObservableEvent onFire
        {
            get {
                    return _onFire;
                }
            set {
                    _onFire = value;
                }
        }
    }
}
