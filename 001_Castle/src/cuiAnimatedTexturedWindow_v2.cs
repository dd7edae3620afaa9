/*
 * Provides a second abstract animated texture window that implements both AnimationController_v2
 * and AnimationController, and keeps a list of named animations next to a single play, pause and
 * stop state machine. play, pause and stop follow the same transition rules as
 * cuiAnimatedTexturedWindow. Each sets the state field, calls the subclass apply hook and notifies
 * OnAnimationStateChange with ResourcePath. Assigning Animations rebuilds OnStop_v2 so it holds
 * one stop event per animation name. Visibility changes, texture changes and attribute restores
 * drive the same transitions, and the state can also be set directly through State.
 */
using Castle.Generics;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Castle {
    public abstract class cuiAnimatedTexturedWindow_v2 : cuiTexturedWindow, AnimationController_v2, AnimationController {

        protected cuiAnimatedTexturedWindow_v2(cuiWindow parent, string name) : base(parent, name, "") { }

        /// <summary>
        /// Animation names. XmlArray and XmlArrayItem make XmlSerializer write them as an
        /// Animations element with one Animation child per name.
        /// </summary>
        private ObservedList<string> animations = new ObservedList<string>();
        [XmlArray("Animations"), XmlArrayItem("Animation")]
        public ObservedList<string> Animations {
            get { return animations; }
            set {
                animations = value;
                // OnStop_v2 is rebuilt to match the new list by index: three names give three
                // fresh events, and every earlier subscriber is dropped. Adding names to the list
                // later does not add events.
                OnStop_v2.Clear();
                for (int g=0;g<animations.Count;g++) {
                    OnStop_v2.Add(new ObservableEvent<AnimationController_v2>());
                }
            }
        }

        /// <summary>
        /// Per-animation states, kept apart from the single state field that play, pause and stop
        /// use.
        /// </summary>
        protected List<cuiAnimatedTexturedWindow.AnimationState> AnimationStates = new List<cuiAnimatedTexturedWindow.AnimationState>();

        private int currentAnimation = 0;
        /// <summary>
        /// There is no check against Animations.Count; any int is stored as given.
        /// </summary>
        public int CurrentAnimation {
            get { return currentAnimation; }
            set { currentAnimation = value; }
        }
        
        /// <summary>
        /// Not virtual, unlike in cuiAnimatedTexturedWindow; it always reports 0.
        /// </summary>
        public float Progress {
            get {
                return 0f;
            }
        }

        /// <summary>
        /// Indexed like Animations; see the Animations setter.
        /// </summary>
        private List<ObservableEvent<AnimationController_v2>> onStop_v2 = new List<ObservableEvent<AnimationController_v2>>();
        public List<ObservableEvent<AnimationController_v2>> OnStop_v2 {
            get {
                return onStop_v2;
            }
            set {
                onStop_v2 = value;
            }
        }

        private List<ObservableEvent<AnimationController_v2>> onPlay_v2 = new List<ObservableEvent<AnimationController_v2>>();
        public List<ObservableEvent<AnimationController_v2>> OnPlay {
            get {
                return onPlay_v2;
            }
            set {
                onPlay_v2 = value;
            }

        }

        private List<ObservableEvent<AnimationController_v2>> onPause_v2 = new List<ObservableEvent<AnimationController_v2>>();
        public List<ObservableEvent<AnimationController_v2>> OnPause {
            get {
                return onPause_v2;
            }
            set {
                onPause_v2 = value;
            }

        }
        
        /// <summary>
        /// Event for AnimationController listeners, fired by play, pause, stop and
        /// send_OnAnimationStateChange. OnAnimationStateChange_v2 below is a separate event that
        /// none of those methods fire.
        /// </summary>
        private ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange {
            get {
                return _onAnimationStateChange;
            }
            set {
                _onAnimationStateChange = value;
            }
        }
        private ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange_v2 = new ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState>();
        public ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange_v2 {
            get {
                return _onAnimationStateChange_v2;
            }
            set {
                _onAnimationStateChange_v2 = value;
            }
        }

        private ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();
        public ObservableEvent<AnimationController, string> OnStop {
            get {
                return _onStop;
            }
            set {
                _onStop = value;
            }
        }

        private ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
        public ObservableEvent onAnimationLoopDelegate { get { return _onAnimationLoopDelegate; } set { _onAnimationLoopDelegate = value; } }
        public event Defines.OnLoopStateChangeDelegate OnLoopStateChange;

        /// <summary>
        /// Hiding pauses a playing animation. Whether play runs depends on the show field together
        /// with AutoPlay, not on the argument.
        /// </summary>
        protected override void handle_SelfOnWindowShow(bool selfWindowShow) {
            if (!selfWindowShow) {
                pause();
            }
            if (show && AutoPlay) {
                play();
            }
        }

        public override void setTexturePath(string path) {
            // Logs every texture change with the window name, then runs the visibility handler
            // again with WindowShow so the new texture is paused or started to match.
            Debug.Log(Name + " cuiAnimatedTexturedWindow_v2.setTexturePath: " + path);
            base.setTexturePath(path);
            handle_SelfOnWindowShow(WindowShow);
        }

        private float playspeed = 1f;

        protected cuiAnimatedTexturedWindow.AnimationState state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

        /// <summary>
        /// Logs the state before and after the change, and a second play while PLAYING only logs
        /// and fires nothing. The animation argument is not read, so this plays the window as a
        /// whole rather than a chosen entry in Animations.
        /// </summary>
        public void play(string animation = "") {
            Debug.Log("Play! "+State.ToString());
            if (State == cuiAnimatedTexturedWindow.AnimationState.STOPPED || State == cuiAnimatedTexturedWindow.AnimationState.PAUSED) {
                state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
                Debug.Log("State = " + State.ToString());
                applyPlay();

                if (OnAnimationStateChange != null) {
                    OnAnimationStateChange.fire(this, ResourcePath, state);
                }
            }

        }

        public void pause(string animation = "") {
            if (State == cuiAnimatedTexturedWindow.AnimationState.PLAYING) {
                state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
                applyPause();

                if (OnAnimationStateChange != null) {
                    OnAnimationStateChange.fire(this, ResourcePath, state);
                }
            }
        }
        /// <summary>
        /// OnStop fires only inside the OnAnimationStateChange null check. The per-animation
        /// OnStop_v2 events are not fired here.
        /// </summary>
        public void stop(string animation = "") {
            if (State == cuiAnimatedTexturedWindow.AnimationState.PLAYING || State == cuiAnimatedTexturedWindow.AnimationState.PAUSED) {
                state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
                applyStop();

                if (OnAnimationStateChange != null) {
                    OnAnimationStateChange.fire(this, ResourcePath, state);
                    OnStop.fire(this, ResourcePath);
                }
            }
        }

        /// <summary>
        /// Fires both events with the current state without checking it, so OnStop listeners hear
        /// from this in any state.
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
                // Ignores zero, negative and unchanged values. Starting from 1, setting -1 keeps 1
                // and skips applyPlaySpeed.
                if (this.playspeed != value && value > 0) {
                    playspeed = value;
                    applyPlaySpeed();
                }
            }
        }

        public virtual cuiAnimatedTexturedWindow.AnimationState State {
            get {
                return state;
            }
            // Writes the field directly, with no transition check, no apply hook and no event.
            // After State is set to PLAYING, a later play() does nothing because the state already
            // reads PLAYING.
            set {
                state = value;
            }
        }
        protected bool loop = false;
        public virtual bool Loop {
            get {
                return loop;
            }
            set {
                // Listeners and applyLoop run on every assignment, even when the value is
                // unchanged.
                loop = value;
                if (OnLoopStateChange != null) {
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
                // Turning AutoPlay on starts a stopped or paused animation at once; turning it off
                // leaves playback as it is.
                autoPlay = value;
                if (autoPlay && State != cuiAnimatedTexturedWindow.AnimationState.PLAYING) {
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
                    Debug.LogWarning(GetType().ToString() + " does not support PlayAll==True");
                }
            }

        }

        public override List<cuiAttributePair> getWindowDataAttributes() {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();
            attributes.Add(cuiFactory.makeLoopAttr(Loop));
            // Writes the enum name, such as PAUSED, which setWindowDataAttributes matches
            // case-insensitively. The Animations list is not among these attributes.
            attributes.Add(cuiFactory.makeAnimationStateAttr(State.ToString()));
            attributes.Add(cuiFactory.makeAttr("Playspeed", Playspeed.ToString()));
            attributes.Add(cuiFactory.makeAttr("AutoPlay", AutoPlay.ToString()));
            return attributes;
        }

        /// <summary>
        /// Attributes are applied in list order with immediate side effects, so AutoPlay=True may
        /// start playback before AnimationState is read. Any AnimationState other than Playing or
        /// Paused means stop. Parse failures throw and end the loop, and unknown keys are skipped.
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
        /// after the state field changes. applyLoop runs on every Loop assignment and applyReset on
        /// every reset call.
        /// </summary>
        protected abstract void applyPlay();
        protected abstract void applyPause();
        protected abstract void applyStop();
        protected abstract void applyReset();
        protected abstract void applyPlaySpeed();
        protected abstract void applyLoop(bool loop);
    }
}
