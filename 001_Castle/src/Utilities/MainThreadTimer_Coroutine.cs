using System;
using System.Collections;
using System.Timers;
using UnityEngine;

namespace Castle.Utilities
{
    /// <summary>
    /// Timer that calls the onFire delegates from the regular thread through Coroutines
    /// </summary>
    public class MainThreadTimer_Coroutine : MainThreadTimer
    {
        private bool _isRunning;
        private int _runId;
        private float intervalSec;

        private Castle.Generics.ObservableEvent _onFire = new Castle.Generics.ObservableEvent();

        /// <summary>
        /// A timer instance to execute functions or delegates on the main thread after a given amount of time.
        /// </summary>
        /// <param name="intervalMilliSec">time before firing in milli seconds</param>
        /// <param name="del">The function you want to run</param>
        public MainThreadTimer_Coroutine(int intervalMilliSec = 0, Castle.Generics.Delegate del = null)
        {
            // Milliseconds become seconds, e.g. 1500 gives 1.5.
            intervalSec = intervalMilliSec / 1000.0f;
            if (del != null)
                onFire += del;
        }

        /// <summary>
        /// A timer instance to execute functions or delegates on the main thread after a given amount of time.
        /// </summary>
        /// <param name="intervalSec">time in seconds before firing</param>
        /// <param name="del">The function you want to run</param>
        public MainThreadTimer_Coroutine(float intervalSec = 0.0f, Castle.Generics.Delegate del = null)
        {
            this.intervalSec = intervalSec;
            if (del != null)
                onFire += del;
        }

        /// <summary>
        /// Sets the interval and starts the timer
        /// </summary>
        /// <param name="intervalMilliSec">Amount of time to wait.</param>
        public void start(float intervalMilliSec)
        {
            // Takes milliseconds like the threaded timer, e.g. 250 gives 0.25 seconds.
            intervalSec = intervalMilliSec / 1000.0f;
            start();
        }

        /// <summary>
        /// Start the timer
        /// </summary>
        public void start()
        {
            // A zero interval fires on the next frame when the window manager exists; otherwise a
            // coroutine waits. On this path _isRunning is never set true, so stop has no effect.
            if (intervalSec==0.0f && cuiWindowManager_Unity.get()!=null)
                cuiWindowManager_Unity.get().OnNextFrameUpdate += this.distribute;
            else
                CoroutineManager.get().startCoroutine(runTimer, null);
        }

        /// <summary>
        /// Stop the timer from firing.
        /// </summary>
        public void stop()
        {
            // Stopping only clears the flag; a waiting coroutine keeps running but skips the fire.
            _isRunning = false;
        }

        /// <summary>
        /// Returns if the timer is running(has not fired yet)
        /// </summary>
        public bool isRunning()
        {
            return _isRunning;
        }

        private IEnumerator runTimer(CoroutineAgentInterface sender, object param = null)
        {
            int runId = ++_runId;
            _isRunning = true;

            yield return new WaitForSeconds(intervalSec);
            // Checked after the wait so a stop during the wait cancels the fire.
            if (_isRunning && runId == _runId)
                cuiWindowManager_Unity.get().OnNextFrameUpdate += this.distribute;
        }

        protected void distribute()
        {
            // Cleared before the callbacks run, so a callback may start the timer again.
            _isRunning = false;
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
