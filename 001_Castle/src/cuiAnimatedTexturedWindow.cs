/*
 * Provides an abstract window that shows a texture with a play, pause and stop state machine, and
 * leaves the actual frame work to subclasses through the apply hooks. play, pause and stop each
 * check the current state and set the state field first. They then call the matching hook and
 * notify OnAnimationStateChange listeners, passing ResourcePath. Showing or hiding the window, and
 * loading a new texture, pause the animation or start it when AutoPlay is set. Loop, AutoPlay,
 * Playspeed and the state are written to the window's attribute list, and reading them back
 * replays them through the same setters and transitions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Castle {
    public abstract class cuiAnimatedTexturedWindow : cuiTexturedWindow, AnimationController {
        /// <summary>
        /// The shared state enum, also used by cuiAnimatedTexturedWindow_v2. The allowed
        /// transitions are STOPPED or PAUSED to PLAYING, PLAYING to PAUSED, and PLAYING or PAUSED
        /// to STOPPED; any other request is ignored and fires no event.
        /// </summary>
        public enum AnimationState{ PLAYING, PAUSED, STOPPED };

        protected cuiAnimatedTexturedWindow(cuiWindow parent, string name) : base(parent, name, "") { }

                
        /// <summary>
        /// Listeners receive the controller, its ResourcePath and the new state. The public setter
        /// can replace the event object, which is why each fire below sits behind a null check.
        /// </summary>
        private Castle.Generics.ObservableEvent<AnimationController, string, AnimationState> _onAnimationStateChange = new Castle.Generics.ObservableEvent<AnimationController, string, AnimationState>();
        public Castle.Generics.ObservableEvent<AnimationController, string, AnimationState> OnAnimationStateChange {
            get {
                return _onAnimationStateChange;
            }
            set {
                _onAnimationStateChange = value;
            }
        }

        private Castle.Generics.ObservableEvent<AnimationController, string> _onStop = new Castle.Generics.ObservableEvent<AnimationController, string>();
        public Castle.Generics.ObservableEvent<AnimationController, string> OnStop {
            get {
                return _onStop;
            }
            set {
                _onStop = value;
            }
        }

        private Castle.Generics.ObservableEvent _onAnimationLoopDelegate = new Castle.Generics.ObservableEvent();
        public Castle.Generics.ObservableEvent onAnimationLoopDelegate{ get { return _onAnimationLoopDelegate; } set { _onAnimationLoopDelegate = value; } }
        public event Defines.OnLoopStateChangeDelegate OnLoopStateChange;
                
        /// <summary>
        /// Hiding pauses a playing animation. Showing restarts only when AutoPlay is set, so a
        /// window that was paused before it was hidden stays paused unless AutoPlay is on.
        /// </summary>
        protected override void handle_SelfOnWindowShow(bool selfWindowShow) {
            if (!selfWindowShow) {
                pause();
            } if (selfWindowShow && AutoPlay) {
                play();
            }
        }

        public override void setTexturePath(string path) {
            base.setTexturePath(path);
            // Re-applies the current visibility after the texture changes, so a visible AutoPlay
            // window starts on the new texture and a hidden one is paused.
            handle_SelfOnWindowShow(WindowShow);
        }

        /// <summary>
        /// Subclasses override this; the base reports 0.
        /// </summary>
        public virtual float Progress { get { return 0f; } }

        private float playspeed = 1f;

        protected AnimationState state = AnimationState.STOPPED;

        /// <summary>
        /// The animation argument is not read. Calling play while already PLAYING changes nothing
        /// and fires no event. The state is set before applyPlay, so the hook already sees PLAYING.
        /// </summary>
        public void play(string animation = "") {
            if (State == AnimationState.STOPPED || State == AnimationState.PAUSED) {
                state = AnimationState.PLAYING;
                applyPlay();
                if (OnAnimationStateChange != null) {
                    OnAnimationStateChange.fire(this, ResourcePath, state);
                }
            }
            
        }

        public void pause(string animation = "") {
            if (State == AnimationState.PLAYING) {
                state = AnimationState.PAUSED;
                applyPause();
                if (OnAnimationStateChange != null) {
                    OnAnimationStateChange.fire(this, ResourcePath, state);
                }
            }
            
        }
        /// <summary>
        /// OnStop fires only inside the OnAnimationStateChange null check, right after the state
        /// event.
        /// </summary>
        public void stop(string animation = "") {
            if (State == AnimationState.PLAYING || State == AnimationState.PAUSED) {
                state = AnimationState.STOPPED;
                applyStop();
                if (OnAnimationStateChange != null) {
                    OnAnimationStateChange.fire(this, ResourcePath, state);
                    OnStop.fire(this, ResourcePath);
                }
            }
        }

        /// <summary>
        /// Fires both events with whatever state is current, without checking it, so OnStop
        /// listeners hear from this even while the state is PLAYING or PAUSED.
        /// </summary>
        protected void send_OnAnimationStateChange() {
            if (OnAnimationStateChange != null) {
                OnAnimationStateChange.fire(this, ResourcePath, state);
            }
            if (OnStop != null) {
                OnStop.fire(this, ResourcePath);
            }
        }
        /// <summary>
        /// Only the subclass hook runs; the state and the events are untouched.
        /// </summary>
        public void reset() {
            applyReset();
        }

        public virtual float Playspeed {
            get {
                return playspeed;
            }
            set {
                // Zero, negative and unchanged values are ignored. Setting 0 leaves 1f in place
                // and skips applyPlaySpeed; setting 2 from 1 stores 2 and calls it.
                if (this.playspeed != value && value > 0) {
                    playspeed = value;
                    applyPlaySpeed();
                }
            }
        }

        public virtual AnimationState State {
            get {
                return state;
            }
        }
        protected bool loop = false;
        public virtual bool Loop {
            get {
                return loop;
            }
            set {
                // Listeners and applyLoop run on every assignment, even when the value is
                // unchanged, and listeners are told before the subclass applies it.
                loop = value;
                if(OnLoopStateChange != null) {
                    OnLoopStateChange(this, loop);
                }
                applyLoop(loop);
            }
        }

        protected bool autoPlay = false;
        public virtual bool AutoPlay {
            get {
                return autoPlay;
            }
            set {
               autoPlay = value;
               // Turning AutoPlay on starts a stopped or paused animation at once; turning it off
               // does not stop anything.
               if (autoPlay && State != AnimationState.PLAYING) {
                   play();
               }
            }
        }

        private bool playAll = false;
        public bool PlayAll {
            get {
                return playAll;
            }
            set {
                // Only a warning is logged for true. playAll is never assigned, so PlayAll always
                // reads false.
                if (value) {
                    Debug.LogWarning(GetType().ToString()+" does not support PlayAll==True"); 
                }
            }

        }

        public override List<cuiAttributePair> getWindowDataAttributes() {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();
            attributes.Add(cuiFactory.makeLoopAttr(Loop));
            // State is written as the enum name, for example PLAYING, which the case-insensitive
            // compare in setWindowDataAttributes reads back as a play call.
            attributes.Add(cuiFactory.makeAnimationStateAttr(State.ToString()));
            attributes.Add(cuiFactory.makeAttr("Playspeed", Playspeed.ToString()));
            attributes.Add(cuiFactory.makeAttr("AutoPlay", AutoPlay.ToString()));
            return attributes;
        }

        /// <summary>
        /// Attributes are applied in list order, and each setter acts immediately, so AutoPlay=True
        /// calls play before a later AnimationState entry can stop it again. Any AnimationState
        /// text other than Playing or Paused, such as STOPPED, means stop. bool.Parse and
        /// float.Parse throw on text they cannot read, which ends the loop. Unknown keys fall
        /// through the switch and are skipped.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes) {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair pair = null;
            for (int t = 0; t < attributes.Count; t++) {
                pair = attributes[t];
                switch (pair.Key) {
                    case "Loop":
                        this.Loop = cuiFactory.parseBool(pair.Value);
                        continue;
                    case "AutoPlay":
                        this.AutoPlay = bool.Parse(pair.Value);
                        continue;
                    case "PlayAll":
                        this.PlayAll = bool.Parse(pair.Value);
                        continue;
                    case "AnimationState":
                        if (pair.Value.Equals("Playing", StringComparison.InvariantCultureIgnoreCase)) {
                            this.play();
                        } else if (pair.Value.Equals("Paused", StringComparison.InvariantCultureIgnoreCase)) {
                            this.pause();
                        } else {
                            this.stop();
                        }
                        continue;
                    case "Playspeed":
                        this.Playspeed = float.Parse(pair.value);
                        continue;
                }
            }
        }



        /// <summary>
        /// Subclass hooks. applyPlay, applyPause and applyStop run only on an allowed transition,
        /// after the state field has changed. applyPlaySpeed runs only when the speed changes, and
        /// applyLoop runs on every Loop assignment.
        /// </summary>
        protected abstract void applyPlay();
        protected abstract void applyPause();
        protected abstract void applyStop();
        protected abstract void applyReset();
        protected abstract void applyPlaySpeed();
        protected abstract void applyLoop(bool loop);
    }
}
