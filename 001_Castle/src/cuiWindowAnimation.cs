/*
 * Animates a cuiWindow's position, size and visibility between timed keyframes. Keys are kept
 * sorted by timePoint in seq, and generateSplines turns each pair of neighbouring keys into a
 * SplineSet of four one-dimensional curves. Those curves are rebuilt by play when the list is
 * empty, or at once when a key is added while playing. Control comes from the target window's
 * OnUpdateEvent, which the Target setter hooks to update. update advances currentTime by elapsed
 * time times speed, applies the segment covering that time, then loops or stops at the end. play,
 * pause and stop change state and fire events only when the state actually changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Units;

namespace Castle
{
    //Note: PlayAll does not work with this animation type.
    public class cuiWindowAnimation : AnimationController
    {
        /// <summary>
        /// A keyframe giving the window's visibility, position and size at timePoint; mode decides
        /// whether the neighbouring segments are eased or linear.
        /// </summary>
        public class AnimationKey
        {
            /// <summary>
            /// EASE_OUT eases the segment after this key, EASE_IN the segment before it and
            /// EASE_INOUT both; NONE leaves them linear unless the other key of the segment asks
            /// for easing.
            /// </summary>
            public enum MODE
            {
                NONE,
                EASE_IN,
                EASE_OUT,
                EASE_INOUT,
            }
            public bool show;
            public Vector2i pos;
            public Vector2i size;
            public readonly MODE mode;
            /// <summary>
            /// seq is ordered by this value only when addKey inserts the key; changing it
            /// afterwards does not re-sort the list.
            /// </summary>
            public float timePoint;

            public AnimationKey(float timePoint, bool show, Vector2i pos, Vector2i size, MODE mode = MODE.NONE)
            {
                this.show = show;
                this.pos = pos;
                this.size = size;
                this.timePoint = timePoint;
                this.mode = mode;
            }

            /// <summary>
            /// Snaps the window straight to this key's state; used at the ends of a non-looping run
            /// and when only one key exists.
            /// </summary>
            public void applyThisKey(cuiWindow target)
            {
                target.Show = show;
                target.setPosSize(pos, size);
            }

            /**
             * Returns this key in string format: timePoint;show;pos;size;mode
             */

            public string getKeyAttr()
            {
                // Always writes all five fields, so parseKeyAttr reads the result back through its
                // five-part branch; float.ToString and float.Parse both use the current culture.
                string val = timePoint.ToString() + ";" + show.ToString() + ";" + cuiFactory.makeVector2i(pos) + ";" + cuiFactory.makeVector2i(size) + ";" + mode.ToString();
                return val;
            }

            //Return a generated key based on the given string.
            //Expected format: timePoint;show;pos;size[;mode]
            //Returns null if format is incorrect.

            public static AnimationKey parseKeyAttr(string keyAttr)
            {
                // Four parts is the form without a mode and yields MODE.NONE, while five parts
                // parses the mode by enum name; any other count, or any part that fails to parse,
                // falls through to null.
                string[] parts = keyAttr.Split(new char[] { ';' });
                try
                {
                    //This is using an older format:
                    if (parts.Length == 4)
                    {
                        return new AnimationKey(float.Parse(parts[0]), bool.Parse(parts[1]), cuiFactory.parseVector2i(parts[2]), cuiFactory.parseVector2i(parts[3]), MODE.NONE);
                    }
                    else if (parts.Length == 5)
                    {
                        return new AnimationKey(float.Parse(parts[0]), bool.Parse(parts[1]), cuiFactory.parseVector2i(parts[2]), cuiFactory.parseVector2i(parts[3]), (MODE)Enum.Parse(typeof(MODE), parts[4]));
                    }
                }
                catch (Exception)
                {
                    //Format error, return null.
                }
                return null;
            }
        }

        /// <summary>
        /// Interpolates one scalar (an x or y of position or size) across the time range t0..t1
        /// using a Unity AnimationCurve.
        /// </summary>
        public class SplineSegment
        {
            private AnimationCurve curve;

            //The time range this spline corresponds to.
            private float t0, t1;
            /// <summary>
            /// Values of the scalar at t0 and t1, which are also the curve's end values.
            /// </summary>
            public float p0, p1;
            public float m0, m1;

            public SplineSegment(float startTime, float endTime, float startPoint, float endPoint, float startTangent, float endTangent, bool ease = false)
            {
                t0 = startTime; t1 = endTime;
                p0 = startPoint; p1 = endPoint;
                m0 = startTangent; m1 = endTangent;

                // EaseInOut gives zero slope at both ends, so the value starts and stops gently;
                // Linear moves at the constant rate (p1 - p0) / (t1 - t0).
                if (ease)
                    curve = AnimationCurve.EaseInOut(t0, p0, t1, p1);
                else
                    curve = AnimationCurve.Linear(t0, p0, t1, p1);
            }

            public bool validTime(float t)
            {
                // Both ends are inclusive, so a time on a shared boundary matches the earlier
                // segment first in update's search.
                return t0 <= t && t <= t1;
            }

            public float normalizeTime(float time)
            {
                // Maps t0..t1 onto 0..1; for example, t0 = 1, t1 = 3 and time 2 give 0.5, and t0
                // equal to t1 makes the float division give infinity or NaN.
                return (time - t0) / (t1 - t0);
            }

            /// <summary>
            /// Return the point in the segment at the given time 't'.
            /// \Returns -1 if the time is not within the segment's range.
            /// </summary>
            public float getPoint(float time)
            {
                if (validTime(time))
                {
                    return curve.Evaluate(time);
                }
                return -1;
            }

            /// <summary>
            /// Calculate tanget slope for time T0
            /// </summary>
            /// <param name="prevP">P0</param>
            /// <param name="nextP">P1</param>
            /// <param name="prevT">Previous time</param>
            /// <param name="nextT">Next time</param>
            /// <returns>Tangent Slope at T0</returns>
            public static float calcM_Ease(float prevP, float nextP, float prevT, float nextT)
            {
                // Slope of the straight line between the two points; for example, 0 at time 0 and
                // 10 at time 2 gives 5.
                return (nextP - prevP) / (nextT - prevT);
            }

            /// <summary>
            /// Calculate tanget slope for time T0
            /// </summary>
            /// <param name="curP">P0</param>
            /// <param name="nextP">P1</param>
            /// <param name="curT">Current time</param>
            /// <param name="nextT">Next time</param>
            /// <returns>Tangent Slope at T0</returns>
            public static float calcM_Lerp(float curP, float nextP, float curT, float nextT)
            {
                // Same chord formula as calcM_Ease, but it takes the current point instead of the
                // previous one.
                return (nextP - curP) / (nextT - curT);
            }
        }

        /// <summary>
        /// The four curves for one key pair, plus the visibility held for that whole segment;
        /// update tests only splinePX's time range because all four share it.
        /// </summary>
        protected struct SplineSet
        {
            public SplineSegment splinePX, splinePY;
            public SplineSegment splineSX, splineSY;
            public bool show;
        }


        /// <summary>
        /// Attaching the window through the Target setter subscribes update to its OnUpdateEvent,
        /// which is what drives the animation.
        /// </summary>
        public cuiWindowAnimation(cuiWindow window)
        {
            Target = window;
        }

        /// <summary>
        /// Clearing Target first detaches update from the window's update event, and only then are
        /// the keys dropped.
        /// </summary>
        ~cuiWindowAnimation()
        {
            Target = null;
            clear();
        }

        /// <summary>
        /// Inserts before the first key with a later timePoint, so keys with equal times keep
        /// insertion order: keys at 0, 1 and 2 plus a new key at 1 give 0, 1, new, 2. While
        /// playing, the splines are rebuilt at once because update reads them every tick; otherwise
        /// they are cleared so that play rebuilds them.
        /// </summary>
        public void addKey(AnimationKey newKey)
        {
            int i = 0;
            foreach (AnimationKey key in seq)
            {
                if (key.timePoint > newKey.timePoint) 
                {
                    seq.Insert(i, newKey);
                    if (state == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
                        generateSplines();
                    else
                        splines.Clear();
                    return;
                }
                i++;
            }
            // Reached when no existing key is later than the new one: an empty list takes it at
            // index 0, and otherwise it is appended as the last key.
            if (seq.Count == 0 || seq[0].timePoint > newKey.timePoint)
            {
                seq.Insert(0, newKey);
            }
            else
            {
                seq.Add(newKey);
            }
            if (state == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
            {
                generateSplines();
            }
            else
            {
                splines.Clear();
            }
        }

        /// <summary>
        /// Always reads false and ignores any value written.
        /// </summary>
        public bool AutoPlay
        {
            get { return false; }
            set { }
        } //Playall not supported

        private Castle.Generics.ObservableEvent _onAnimationLoopDelegate = new Castle.Generics.ObservableEvent();
        /// <summary>
        /// Invoked while Loop is on and the animation has reach to the end and is being restarted.
        /// </summary>
        public Castle.Generics.ObservableEvent onAnimationLoopDelegate { get { return _onAnimationLoopDelegate; } set { _onAnimationLoopDelegate = value; } }


        ///
        /// Events
        ///
        private Castle.Generics.ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _OnAnimationStateChange = new Castle.Generics.ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        /// <summary>
        /// Invoked every time the animation changes state (Play, Pause, Stop).
        /// </summary>
        public Castle.Generics.ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange { get { return _OnAnimationStateChange; } set { _OnAnimationStateChange = value; } }
        
        private Castle.Generics.ObservableEvent<AnimationController, string> _OnStop = new Castle.Generics.ObservableEvent<AnimationController, string>();
        /// <summary>
        /// Invoked when animation.stop() is called.
        /// </summary>
        public Castle.Generics.ObservableEvent<AnimationController, string> OnStop { get { return _OnStop; } set { _OnStop = value; } }

        /// <summary>
        /// Fraction of the run completed, measured against the last key's time. With the last key
        /// at 2 and currentTime 0.5, a forward speed gives 0.25 and a reverse speed gives 0.75. A
        /// speed of zero uses the reverse formula.
        /// </summary>
        public float Progress
        {
            get 
            { 
                if (seq.Count > 0) {
                    if (speed > 0)
                        return currentTime / seq[seq.Count - 1].timePoint;
                    else
                        return (seq[seq.Count-1].timePoint - currentTime) / seq[seq.Count - 1].timePoint;
                }
                return 0;
            }
        }

        ///
        /// Methods
        /// 
        public void play(string animation = "")
        {
            // Captured before the state changes, so the event fires only on a real change into
            // PLAYING; currentTime is not touched, so play continues after a pause and starts from
            // stop's rewind point after a stop.
            bool sendEvent = state != cuiAnimatedTexturedWindow.AnimationState.PLAYING;
            state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
            currentDate = DateTime.Now;
            // Splines are empty before the first play and after addKey runs while not playing, so
            // they are built here on demand.
            if (splines.Count == 0) {
                generateSplines();
            }
            if (sendEvent) OnAnimationStateChange.fire(this, string.Empty, state);
        }

        public void pause(string animation = "")
        {
            // Keeps currentTime, so a later play continues from the same point; update does
            // nothing while PAUSED.
            bool sendEvent = state != cuiAnimatedTexturedWindow.AnimationState.PAUSED;
            state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
            if (sendEvent) OnAnimationStateChange.fire(this, string.Empty, state);
        }

        public void stop(string animation = "")
        {
            bool sendEvent = state != cuiAnimatedTexturedWindow.AnimationState.STOPPED;
            state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
            // Rewinds to the start for the current direction: 0 going forward, or the last key's
            // time going backward. A speed of zero, or reverse with no keys, leaves currentTime
            // where it is, and the rewind happens even when already stopped.
            if (speed > 0)
            {
                currentTime = 0;
            }
            else if (speed<0 && seq.Count > 0)
            {
                currentTime = seq[seq.Count-1].timePoint;
            }
            // OnStop fires before the general state-change event, and neither fires if the
            // animation was already stopped.
            if (sendEvent) {
                OnStop.fire(this, string.Empty);
                OnAnimationStateChange.fire(this, string.Empty, state);
            }
        }

        public void reset()
        {
            // Rewinds to the start for the current direction and plays from there.
            stop();
            play();
        }

        public void clear()
        {
            // Stops and rewinds before removing every key, so update then returns at once on the
            // empty list.
            stop();
            seq.Clear();
        }

        /// <summary>
        /// Raised with the target window after a non-looping run passes its end and stops, or after
        /// a lone key has been applied.
        /// </summary>
        public event Defines.BasicWindowDelegate OnAnimationEnd;

        public cuiAnimatedTexturedWindow.AnimationState State { get { return state; } }

        /// <summary>
        /// Moves the update subscription from the old window to the new one; setting null leaves
        /// the animation with nothing driving it.
        /// </summary>
        public cuiWindow Target {
            get { return target; }
            set {
                if (target != null)
                {
                    target.OnUpdateEvent -= update;
                }
                target = value;
                if (target != null)
                {
                    target.OnUpdateEvent += update;
                }
            }
        }

        public bool Loop { 
            get { return loop; }
            set { loop = value; }
        }

        public float CurrentTime
        {
            get { return currentTime; }
        }

        public float Speed
        {
            get { return speed; }
            // While stopped, calling stop again rewinds currentTime for the new direction; for
            // example, switching to a negative speed moves it to the last key's time.
            set {
                speed = value;
                if (State == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
                    stop();
            }
        }

        public bool PlayAll
        {
            get { return playAll; }
            // The setter never stores the value, so PlayAll stays false; asking for true only logs
            // a warning.
            set { if (value) { Debug.LogWarning(GetType().ToString() + " does not support PlayAll==True"); } }
        }

        public List<AnimationKey> getKeys()
        {
            // Returns the internal list itself, so edits made through it skip the sorting and
            // spline refresh that addKey does.
            return seq;
        }

        /// <summary>
        /// Runs on each update of the target window. It advances currentTime by the window
        /// manager's elapsed time scaled by speed, so a speed of 2 moves twice as fast and a
        /// negative speed runs backwards.
        /// </summary>
        protected void update()
        {
            if (seq.Count == 0)
                return;
            if (state == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
            {
                currentTime += (float)target.WindowManager.getElapsedTime() * speed;
                if (seq.Count > 1)
                {
                    int index = 0;
                    // Applies the first segment whose time range contains currentTime; when the
                    // time lies outside every range, for example just past the end, nothing is
                    // applied on this tick and the end check below takes over.
                    for (int i = 0; i < splines.Count; i++)
                    {
                        SplineSet splineset = splines[i];
                        if (splineset.splinePX.validTime(currentTime))
                        {
                            target.Pos = new Vector2i(splineset.splinePX.getPoint(currentTime), splineset.splinePY.getPoint(currentTime));
                            target.Size = new Vector2i(splineset.splineSX.getPoint(currentTime), splineset.splineSY.getPoint(currentTime));
                            target.Show = splineset.show;
                            break;
                        }
                        index++;
                    }
                    // if the animation has reached the end.
                    if ((speed > 0 && currentTime > seq[seq.Count - 1].timePoint) || (speed < 0 && currentTime < seq[0].timePoint))
                    {
                        // Looping wraps time back into range. Forward with the last key at 2,
                        // currentTime 2.3 becomes 0.3; backward with the first key at 0, -0.2
                        // becomes 1.8. The wrapped time is applied on the next tick.
                        if (loop)
                        {
                            //Restart animation.
                            if (speed < 0)
                                currentTime += seq[seq.Count - 1].timePoint;
                            else
                                currentTime %= seq[seq.Count - 1].timePoint;
                            onAnimationLoopDelegate.fire();
                        }
                        else
                        {
                            // Without looping, the overshooting time matched no segment, so the
                            // key at the far end for the current direction is applied exactly;
                            // then the animation stops, which also rewinds it.
                            if (speed > 0)
                            {
                                seq[seq.Count - 1].applyThisKey(target);
                            }
                            else if (speed<0) {
                                seq[0].applyThisKey(target);
                            }
                            stop();
                            if (OnAnimationEnd != null)
                                OnAnimationEnd(target);
                        }
                    }
                }
                else
                {
                    //Only 1st key, just apply it and stop.
                    seq[0].applyThisKey(target);
                    stop();
                    if (OnAnimationEnd != null)
                        OnAnimationEnd(target);
                }
            }
        }

        /// <summary>
        /// Builds one SplineSet for each pair of neighbouring keys, so n keys give n - 1 sets and a
        /// single key gives none; update handles the one-key case itself.
        /// </summary>
        protected void generateSplines()
        {
            splines.Clear();
            for (int i= 1; i < seq.Count; i++)
            {
                AnimationKey prevKey = seq[i - 1];
                AnimationKey nextKey = seq[i];

                float m0Y, m0Height, m0X, m0Width;
                float m1Y, m1Height, m1X, m1Width;
                m0Y = m0Height = m0X = m0Width = 0;
                m1Y = m1Height = m1X = m1Width = 0;
                //Tangent slopes are set to 0.

                SplineSet set;
                // Easing is all-or-nothing for a segment: if either key asks for it, all four
                // curves use EaseInOut.
                bool ease = prevKey.mode == AnimationKey.MODE.EASE_OUT || prevKey.mode == AnimationKey.MODE.EASE_INOUT || nextKey.mode == AnimationKey.MODE.EASE_INOUT || nextKey.mode == AnimationKey.MODE.EASE_IN;

                set.splinePX = new SplineSegment(prevKey.timePoint, nextKey.timePoint, prevKey.pos.x, nextKey.pos.x, m0X, m1X,ease);
                set.splinePY = new SplineSegment(prevKey.timePoint, nextKey.timePoint, prevKey.pos.y, nextKey.pos.y, m0Y, m1Y, ease);
                set.splineSX = new SplineSegment(prevKey.timePoint, nextKey.timePoint, prevKey.size.x, nextKey.size.x, m0Width, m1Width, ease);
                set.splineSY = new SplineSegment(prevKey.timePoint, nextKey.timePoint, prevKey.size.y, nextKey.size.y, m0Height, m1Height, ease);
                // Visibility is not interpolated; the window keeps the earlier key's show flag
                // until the next segment or an end key is applied.
                set.show = prevKey.show;


                splines.Add(set);

            }
        }

        protected DateTime currentDate;
        /// <summary>
        /// Playback position in the same units as the keys' timePoint values; going forward it runs
        /// from 0 up to the last key's time.
        /// </summary>
        protected float currentTime;

        protected cuiWindow target;
        protected cuiAnimatedTexturedWindow.AnimationState state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

        protected bool loop;
        /// <summary>
        /// Multiplier on elapsed time; it defaults to 1, and negative values play backwards.
        /// </summary>
        protected float speed = 1;
        private bool playAll;

        /// <summary>
        /// Kept sorted by timePoint through addKey.
        /// </summary>
        protected List<AnimationKey> seq = new List<AnimationKey>();
        /// <summary>
        /// One entry per adjacent key pair, in the same order as seq.
        /// </summary>
        protected List<SplineSet> splines = new List<SplineSet>();
    }
}
