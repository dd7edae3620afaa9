/*
 * Drives the legacy Unity Animation component on a window's GameObject and reports playback
 * through several event channels. When a GameObject is set, its animation states and their names
 * are collected into two parallel lists, and each added name gets its own stop, play and pause
 * event at the same index. play sets up a state and subscribes playAnim to the window manager's
 * per-frame update. playAnim detects the end of a clip and then advances, loops or stops, firing
 * state-change events through send_OnAnimationStateChange. On the next frame after construction
 * the current state is sampled at its start time, and auto-play runs if the window is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Castle.Generics;

namespace Castle
{
    public class cuiAnimatedGameObjectWindow : cuiGameObjectWindow, AnimationController_v2, AnimationController
    {
        /// <summary>
        /// Cached from the GameObject in getAllAnimations; play(string) does nothing while it is
        /// null, and play(AnimationState) and stop act through it.
        /// </summary>
        private Animation AnimationComponent;
        /// <summary>
        /// Names of the collected states, kept index-aligned with AnimationStates; each Added name
        /// appends one entry to each of the stop, play and pause event lists.
        /// </summary>
        private Castle.Generics.ObservedList<string> animations = new Castle.Generics.ObservedList<string>();
        /// <summary>
        /// Filled in the same order as Animations, so an index into one names the matching entry of
        /// the other; playAnim relies on this when it steps to the next state.
        /// </summary>
        protected List<AnimationState> AnimationStates = new List<AnimationState>();

        /// <summary>
        /// Index used by PlayOnAwake, by play with an empty name and by waitFrameBeforeDisable; it
        /// is never bounds-checked, so a value past the list end throws where it is read.
        /// </summary>
        private int currentAnimation = 0;
        private bool autoPlay = false;
        /// <summary>
        /// When true, playAnim moves on to the next entry of AnimationStates after each clip ends
        /// instead of stopping.
        /// </summary>
        private bool _playAll = false;
        private bool loop = false;
        /// <summary>
        /// Assigned as the state's start time on each play and subtracted from both time and length
        /// in Progress.
        /// </summary>
        private float playDelayMS = 0;

        /// <summary>
        /// Indexed by the played state's position when state changes are sent; an index past the
        /// list end throws.
        /// </summary>
        private List<ObservableEvent<AnimationController_v2>> _onStop_v2 = new List<ObservableEvent<AnimationController_v2>>();
        /// <summary>
        /// Fired by send_OnAnimationStateChange at the same index when the state becomes PLAYING;
        /// the pause list below works the same way for PAUSED.
        /// </summary>
        private List<ObservableEvent<AnimationController_v2>> _onPlay_v2 = new List<ObservableEvent<AnimationController_v2>>();
        private List<ObservableEvent<AnimationController_v2>> _onPause_v2 = new List<ObservableEvent<AnimationController_v2>>();

        /// <summary>
        /// Plain C# events fired with a null argument: onPlay from play, onPause from pause, and
        /// onStop from send_OnAnimationStateChange.
        /// </summary>
        public event Defines.BasicWindowDelegate onPlay;
        public event Defines.BasicWindowDelegate onPause;
        public event Defines.BasicWindowDelegate onStop;
        
        /// <summary>
        /// Copied to the state's speed on every play, so a change applies from the next play
        /// onward; a value of zero or below makes Progress count from the end.
        /// </summary>
        private float speedMagnitude = 1f;
        /// <summary>
        /// World position and rotation captured when a GameObject is set; resetPose restores them.
        /// </summary>
        protected cuiAnimatedGameObjectWindow.Pose startPose;

        /// <summary>
        /// Last non-null object passed to setGameObject, used to sample the pose in
        /// waitFrameBeforeDisable.
        /// </summary>
        private GameObject gObject;

        /// <summary>
        /// State last handed to play(AnimationState); playAnim polls it and Progress measures it.
        /// </summary>
        private AnimationState currentAnimationState;

        /// <summary>
        /// Starts as STOPPED and is changed by play, pause, stop and playAnim before they call
        /// send_OnAnimationStateChange.
        /// </summary>
        protected cuiAnimatedTexturedWindow.AnimationState state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

        private ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>    _onAnimationStateChange         = new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        private ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> _onAnimationStateChange_v2      = new ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState>();
        private ObservableEvent<AnimationController, string>                                              _onStop                         = new ObservableEvent<AnimationController, string>();
        private ObservableEvent                                                                           _onAnimationLoopDelegate        = new ObservableEvent();

        /// <summary>
        /// Showing the window reaches PlayOnAwake through HandleOnWindowShowEvent; without a window
        /// manager the next-frame sampling hook is not registered.
        /// </summary>
        protected cuiAnimatedGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "") : base(parent, gameObject, name)
        {
            this.onWindowShowEvent.onFire += HandleOnWindowShowEvent;

            //animations list hook
            animations.Added += AddedAnimation;

            if (cuiWindowManager_Unity.get() != null)
                cuiWindowManager_Unity.get().OnNextFrameUpdate += waitFrameBeforeDisable;
        }

        /// <summary>
        /// Replacing the list rebuilds the stop, play and pause events and moves the Added hook
        /// to the new list.
        /// </summary>
        public Castle.Generics.ObservedList<string> Animations
        {
            get
            {
                return animations;
            }
            set
            {
                // Unhooking first keeps later additions to the replaced list from growing the
                // event lists.
                animations.Added -= AddedAnimation;
                animations = value;
                animations.Added += AddedAnimation;

                // Rebuilt from scratch so the result has exactly one event per name: a list of
                // three names yields three stop, three play and three pause events.
                _onStop_v2.Clear();
                _onPlay_v2.Clear();
                _onPause_v2.Clear();
                for (int i = 0; i < animations.Count; i++)
                {
                    AddedAnimation(animations[i]);
                }
            }
        }

        public int CurrentAnimation
        {
            get
            {
                return currentAnimation;
            }
            set
            {
                currentAnimation = value;
            }
        }
        
        /// <summary>
        /// Assigning any of these lists bypasses AddedAnimation, so the new list must hold an entry
        /// for every position send_OnAnimationStateChange will index.
        /// </summary>
        public List<ObservableEvent<AnimationController_v2>> OnStop_v2
        {
            get
            {
                return _onStop_v2;
            }
            set
            {
                _onStop_v2 = value;
            }
        }

        /// <summary>
        /// Exposes the play event list under the name OnPlay, with the same indexing as OnStop_v2.
        /// </summary>
        public List<ObservableEvent<AnimationController_v2>> OnPlay
        {
            get
            {
                return _onPlay_v2;
            }
            set
            {
                _onPlay_v2 = value;
            }
        }

        public List<ObservableEvent<AnimationController_v2>> OnPause
        {
            get
            {
                return _onPause_v2;
            }
            set
            {
                _onPause_v2 = value;
            }
        }

        /// <summary>
        /// Read by PlayOnAwake: when true, showing the window plays Animations[CurrentAnimation].
        /// </summary>
        public bool AutoPlay
        {
            get
            {
                return autoPlay;
            }
            set
            {
                autoPlay = value;
            }
        }

        public bool PlayAll
        {
            get
            {
                return _playAll;
            }
            set
            {
                _playAll = value;
            }
        }

        public bool Loop
        {
            get
            {
                return loop;
            }
            set
            {
                loop = value;
            }
        }

        public float SpeedMagnitude
        {
            get
            {
                return speedMagnitude;
            }
            set
            {
                speedMagnitude = value;
            }
        }

        public float PlayDelayMS
        {
            get
            {
                return playDelayMS;
            }
            set
            {
                playDelayMS = value;
            }
        }
        

        /// <summary>
        /// send_OnAnimationStateChange reads this property rather than the field, so an override
        /// changes which per-animation event fires.
        /// </summary>
        public virtual cuiAnimatedTexturedWindow.AnimationState State
        {
            get
            {
                return state;
            }
        }

        /// <summary>
        /// Fires the generic events first, then the per-animation event for the current state,
        /// picked by the state being played (currentAnimation when that state is not listed).
        /// </summary>
        protected void send_OnAnimationStateChange()
        {
            // Example: playing the third collected state gives index 2; a state that is not in the
            // list falls back to currentAnimation.
            int index = AnimationStates.IndexOf(currentAnimationState);
            if (index < 0)
                index = this.currentAnimation;
            // Generic listeners are notified before the per-animation ones, and both receive the
            // same ResourcePath and State.
            OnAnimationStateChange.fire(this, ResourcePath, State);
            OnAnimationStateChange_v2.fire(this, ResourcePath, State);

            if (State == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
            {
                // onStop fires only here, on the STOPPED branch, before OnStop and the
                // per-animation stop event.
                if (this.onStop != null)
                    this.onStop(null);
                OnStop.fire(this, ResourcePath);
                                
                OnStop_v2[index].fire(this);
            }
            else if (State == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
            {
                OnPlay[index].fire(this);
            }
            else if (State == cuiAnimatedTexturedWindow.AnimationState.PAUSED)
            {
                OnPause[index].fire(this);
            }
        }

        /// <summary>
        /// Both factories delegate to the Unity3D subclass, so the returned object is a
        /// cuiAnimatedGameObjectWindow_Unity3D.
        /// </summary>
        public static cuiAnimatedGameObjectWindow makeAnimatedGameObjectWindow(cuiWindow parent, string prefabResource, string name = "")
        {
            cuiAnimatedGameObjectWindow returnValue = null;
            returnValue = cuiAnimatedGameObjectWindow_Unity3D.makeAnimatedGameObjectWindow_Unity3D(parent, prefabResource, name);

            return returnValue;
        }

        public static cuiAnimatedGameObjectWindow makeAnimatedGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "")
        {
            cuiAnimatedGameObjectWindow returnValue = null;
            returnValue = cuiAnimatedGameObjectWindow_Unity3D.makeAnimatedGameObjectWindow_Unity3D(parent, gameObject, name);

            return returnValue;
        }

        /// <summary>
        /// Runs on the manager's next-frame update. The state is enabled at time PlayDelayMS,
        /// Sample applies that frame's pose, and disabling it again leaves the object posed but not
        /// playing. Auto-play is then tried.
        /// </summary>
        void waitFrameBeforeDisable()
        {
            try
            {
                // An out-of-range CurrentAnimation throws here, is logged by the catch, and skips
                // the auto-play call below.
                if (AnimationStates.Count > 0 && AnimationStates[CurrentAnimation] != null)
                {
                    AnimationStates[CurrentAnimation].time = playDelayMS;
                    AnimationStates[CurrentAnimation].enabled = true;
                    gObject.GetComponent<Animation>().Sample();
                    AnimationStates[CurrentAnimation].enabled = false;
                }

                // A null sender is enough because the handler only reads WindowShow.
                HandleOnWindowShowEvent(null);
            }
            catch (Exception E)
            {
                Debug.LogError(E.Message + ": " + E.StackTrace);
            }
        }

        /// <summary>
        /// The name is unused; only the number of added names matters, keeping the three event
        /// lists the same length as Animations.
        /// </summary>
        void AddedAnimation(string name)
        {
            _onStop_v2.Add(new ObservableEvent<AnimationController_v2>());
            _onPlay_v2.Add(new ObservableEvent<AnimationController_v2>());
            _onPause_v2.Add(new ObservableEvent<AnimationController_v2>());
        }

        void HandleOnWindowShowEvent(ObservableEventBase sender)
        {
            if (this.WindowShow)
            {
                this.PlayOnAwake();
            }
        }

        protected override void setGameObject(GameObject newGameObject)
        {
            // Setting the same object again is a no-op, so the pose and animation lists are not
            // collected again.
            if (this.unityGameObject != newGameObject)
            {
                base.setGameObject(newGameObject);
                if (newGameObject != null)
                {
                    // A null object goes only to the base, leaving startPose, the animation lists
                    // and gObject as they were.
                    startPose = new Pose(newGameObject.transform);
                    getAllAnimations(newGameObject);
                    gObject = newGameObject;
                }
            }
        }

        void PlayOnAwake()
        {
            // An empty Animations list skips playback; currentAnimation is used without a range
            // check.
            if (this.AutoPlay && Animations.Count > 0)
                this.play(Animations[currentAnimation]);
        }

        public void Play(int anim = 0)
        {
            // Only the upper bound is checked; a negative index throws from the list indexer.
            if (anim < Animations.Count)
                this.play(Animations[anim]);
        }

        private void getAllAnimations(GameObject go)
        {
            // With no Animation component nothing is collected, and the existing lists and
            // AnimationComponent stay null or unchanged.
            AnimationComponent = go.GetComponent<Animation>();

            if (AnimationComponent != null)
            {
                // Stopping and turning off playAutomatically leaves playback to play and the
                // window's own update hook.
                AnimationComponent.Stop();
                AnimationComponent.playAutomatically = false;

                Animations.Clear();
                this.AnimationStates.Clear();

                // Enumerating the component yields its states, and each is added to both lists in
                // the same step so the indices line up; each name addition also appends the three
                // per-animation events.
                foreach (AnimationState state in go.GetComponent<Animation>())
                {
                    Animations.Add(state.name);
                    this.AnimationStates.Add(state);
                }

                AnimationComponent.Sample(); // fix bug
            }
        }

        /// <summary>
        /// Instantiates a copy of the pooled prefab with its renderers switched off and makes it
        /// this window's object; an empty ResourcePath detaches the object instead.
        /// </summary>
        protected override void applyResourcePath(string path)
        {
            if (ResourcePath != string.Empty)
            {
                try
                {
                    var tmp = caResourcePool.withdraw<GameObject>(path, true, true);
                    if (tmp != null)
                    {
                        var go = GameObject.Instantiate(tmp);
                        renderers = go.GetComponentsInChildren<Renderer>();
                        for (int i=0; i<renderers.Length; i++)
                            renderers[i].enabled = false;

                        // fix VI prefab system bug
                        if (this.prefabScale == Vector3.zero)
                        {
                            // A zero prefabScale is treated as no transform recorded yet, so
                            // position, rotation and scale are copied from the new instance; later
                            // loads keep the first values.
                            this.prefabPos = go.transform.localPosition;
                            this.prefabRotation = go.transform.eulerAngles;
                            this.prefabScale = go.transform.localScale;
                        }

                        // setGameObject records the pose and collects animations from the new
                        // instance; selfInstantiatedObject marks the object as created by this
                        // window.
                        this.setGameObject(go);
                        selfInstantiatedObject = true;
                    }
                    else
                    {
                        // A missing prefab is only logged, and the previous object stays in place.
                        Debug.LogError("cuiGameObjectWindow could not instantiate prefab at path: " + path);
                    }
                }
                catch (Exception E)
                {
                    Debug.LogError("Exception - cuiGameObjectWindow.applyResourcePath - cuiGameObjectWindow could not instantiate prefab at path: " + path + "\n\n message: " + E.Message);
                }
            }
            else
            {
                setGameObject(null);
                selfInstantiatedObject = false;
            }
        }
        
        //Returns the progression of the "PlayAll" animations, if it's false it calculates the current animation progress
        public float Progress {
            // Example without PlayAll: length 2, PlayDelayMS 0.5 and time 0.8 give (0.8 - 0.5) /
            // 1.5 = 0.2 at positive speed, and (1.5 - 0.3) / 1.5 = 0.8 at speed zero or below.
            // With no current state the result is 0.
            get {
                if (PlayAll == false) {
                    if (currentAnimationState != null) {
                        float tmpLenght = currentAnimationState.length - PlayDelayMS;
                        if (currentAnimationState.speed > 0) {
                            return (currentAnimationState.time - PlayDelayMS) / tmpLenght;
                        } else {
                            return (tmpLenght - (currentAnimationState.time - PlayDelayMS)) / tmpLenght;
                        }
                    }
                } else if (currentAnimationState != null) {
                     float duration = 0;
                    float tmpTime = 0;
                    // isSwitched decides whether the other states add their full length: forward
                    // play counts the states before the current one, reverse play counts the
                    // states after it.
                    bool isSwitched = currentAnimationState.speed > 0;
                    // Example with lengths 1, 2 and 3 and the second state at time 0.5: forward
                    // gives (1 + 0.5) / 6 = 0.25, and reverse gives (1.5 + 3) / 6 = 0.75.
                    // PlayDelayMS is not applied in this branch.
                    for (int i = 0; i < AnimationStates.Count; i ++)
                    {
                        duration += AnimationStates[i].length;

                        if (currentAnimationState == AnimationStates[i])
                        {
                            if (currentAnimationState.speed > 0 ) {
                                isSwitched = false;
                                tmpTime += currentAnimationState.time;
                            } else {
                                isSwitched = true;
                                tmpTime += (currentAnimationState.length - currentAnimationState.time);
                            }
                        }
                        else if (isSwitched)
                            tmpTime += AnimationStates[i].length;
                    }
                    
                    return tmpTime / duration;
                }
                return 0;
            }   
        }

        public void play(string animation = "")
        {
            // Does nothing without a GameObject and a collected Animation component.
            if (unityGameObject != null && AnimationComponent != null)
            {
                // An empty or null name falls back to the state at CurrentAnimation; with no
                // animations it logs and returns.
                if(animation == string.Empty || animation == null){
                    if (Animations.Count > 0 )
                        currentAnimationState = AnimationComponent[Animations[CurrentAnimation]];
                    else
                    {
                        Debug.LogError(Name + ".play(string animation) error. No animation defined" );
                        return;
                    }
                }
                else
                {
                    // A given name is looked up on the component directly, and the result is
                    // passed on as is; play(AnimationState) skips setup when it is null.
                    currentAnimationState = unityGameObject.GetComponent<Animation>() [animation];
                }

                play(currentAnimationState);
            }
        }

        /// <summary>
        /// Every play restarts from PlayDelayMS with the current SpeedMagnitude and Loop setting,
        /// so calling it after pause starts the clip over rather than resuming it.
        /// </summary>
        protected void play(AnimationState animState)
        {
            if (unityGameObject != null)
            {
                currentAnimationState = animState;

                try
                {
                    if (currentAnimationState != null)
                    {
                        currentAnimationState.speed = speedMagnitude;

                        if (Loop)
                            currentAnimationState.wrapMode = WrapMode.Loop;
                        else
                            currentAnimationState.wrapMode = WrapMode.Once;

                        currentAnimationState.time = this.PlayDelayMS;

                        // The component is toggled off and on, then every state is stopped before
                        // the named one plays, so only this state runs.
                        AnimationComponent.enabled = false;
                        AnimationComponent.enabled = true;

                        AnimationComponent.Stop(); //stop all other anims
                        AnimationComponent.Play(currentAnimationState.name);

                        if (cuiWindowManager_Unity.get() != null)
                        {
                            // Removing before adding keeps playAnim subscribed once, even when
                            // play runs repeatedly as in playAll.
                            cuiWindowManager_Unity.get().OnUpdate -= playAnim;
                            cuiWindowManager_Unity.get().OnUpdate += playAnim;
                        }
                        else
                        {
                            Debug.LogWarning("Warning: Cannot Play Animation. No WindowManagerDefined");
                        }

                        // PLAYING is set before the events fire, so listeners that read State see
                        // it.
                        state = cuiAnimatedTexturedWindow.AnimationState.PLAYING; 
                        if (onPlay != null)
                            onPlay(null);
                        send_OnAnimationStateChange();
                    }
                }
                catch (Exception E)
                {
                    Debug.LogError(string.Format(Name + ".play({0}) error. ", animState.name));
                    Debug.LogException(E);
                }
            }
        }

        public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange
        {
            get
            {
                return _onAnimationStateChange;
            }
            set
            {
                _onAnimationStateChange = value;
            }
        }

        public ObservableEvent<AnimationController_v2, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange_v2
        {
            get
            {
                return _onAnimationStateChange_v2;
            }
            set
            {
                _onAnimationStateChange_v2 = value;
            }
        }

        public ObservableEvent<AnimationController, string> OnStop
        {
            get
            {
                return _onStop;
            }
            set
            {
                _onStop = value;
            }
        }

        public ObservableEvent onAnimationLoopDelegate
        {
            get
            {
                return _onAnimationLoopDelegate;
            }
            set
            {
                _onAnimationLoopDelegate = value;
            }
        }



        /// <summary>
        /// Polled each update while subscribed. It does nothing while the state's time is below its
        /// length and the component reports playing, and acts only once the clip has ended or the
        /// component has stopped.
        /// </summary>
        private void playAnim()
        {
            if (show && currentAnimationState != null && this.UnityGameObject != null)
            {
                if (currentAnimationState.time < currentAnimationState.length && UnityGameObject.GetComponent<Animation>().isPlaying)
                {
                } else if (this._playAll)
                {
                    var cIndex = AnimationStates.IndexOf(currentAnimationState); 
                    // With Loop the index wraps: for three animations, cIndex 2 plays index (2 +
                    // 1) % 3 = 0 and fires the loop event. Without Loop the last clip ends the
                    // sequence as STOPPED.
                    if (this.Loop) 
                    {
                        play(AnimationStates[(cIndex + 1) % Animations.Count]);
                        onAnimationLoopDelegate.fire();
                    }
                    else if (cIndex < Animations.Count - 1) 
                    {
                        play(AnimationStates[cIndex + 1]);
                    }
                    else {
                        // The STOPPED check keeps the stop events from firing twice if the hook
                        // runs again before it is removed.
                        if (State != cuiAnimatedTexturedWindow.AnimationState.STOPPED) {
                            cuiWindowManager_Unity.get().OnUpdate -= playAnim;
                            state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
                            send_OnAnimationStateChange();
                        }
                        cuiWindowManager_Unity.get().OnUpdate -= playAnim;
                    }
                }
                else
                {
                    // The loop event fires each time a single clip reaches its end, whether or not
                    // Loop is set.
                    this.onAnimationLoopDelegate.fire();
                    if (!this.Loop ) 
                    {

                        if (State != cuiAnimatedTexturedWindow.AnimationState.STOPPED) {
                            cuiWindowManager_Unity.get().OnUpdate -= playAnim;
                            state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
                            send_OnAnimationStateChange();
                        }
                        cuiWindowManager_Unity.get().OnUpdate -= playAnim;
                    }else {
                        // Keeps time within one clip length: a length of 2 and a time of 2.3 give
                        // 0.3.
                        currentAnimationState.time =  currentAnimationState.time % currentAnimationState.length;
                    }
                }
            }
            else
            {
                // A hidden window, or a missing state or object, only unsubscribes, without
                // changing state or firing events.
                cuiWindowManager_Unity.get().OnUpdate -= playAnim;
            }
        }


        /// <summary>
        /// Acts only when the named clip exists and the component is playing. A speed of 0 freezes
        /// the state without stopping it, and playAnim stays subscribed.
        /// </summary>
        public void pause(string animation)
        {
            if (unityGameObject != null && unityGameObject.GetComponent<Animation>().GetClip(animation) != null)
            {
                if (unityGameObject.GetComponent<Animation>().isPlaying)
                {
                    unityGameObject.GetComponent<Animation>()[animation].speed = 0;
                    state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;

                    if (onPause != null)
                        onPause(null);
                    send_OnAnimationStateChange();
                }
            }
        }

        /// <summary>
        /// Stops only the named clip, and only while the component is playing; it unsubscribes
        /// playAnim, reports STOPPED and logs any exception.
        /// </summary>
        public void stop(string animation)
        {
            try
            {
                if (unityGameObject != null && AnimationComponent != null
                    && AnimationComponent.GetClip(animation) != null)
                {
                    if (AnimationComponent.isPlaying)
                    {
                        AnimationComponent.Stop(animation);
                        if (cuiWindowManager_Unity.get() != null)
                            cuiWindowManager_Unity.get().OnUpdate -= playAnim;
                        state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;

                        send_OnAnimationStateChange();
                    }
                }
            }
            catch (Exception E)
            {
                Debug.LogError(E.Message + "/n" + E.StackTrace);
            }
        }

        /// <summary>
        /// Resetting means stopping every named clip; the pose is not restored.
        /// </summary>
        public void reset()
        {
            this.stopAll();
        }

		/// <summary>
		/// Each play call stops the others first, so after the loop only the last name is playing;
		/// sequential playback comes from PlayAll together with playAnim.
		/// </summary>
		public void playAll()
		{
			for (int i=0; i<Animations.Count; i++)
			{
				play(Animations[i]);
			}
		}

		public void pauseAll()
		{
			for (int i=0; i<Animations.Count; i++)
			{
				pause(Animations[i]);
			}
		}

		/// <summary>
		/// stop acts only while the component is playing, so what each call does depends on what
		/// earlier calls stopped.
		/// </summary>
		public void stopAll()
		{
            for (int i = 0; i < Animations.Count; ++i) 
			{
                stop (Animations [i]);
			}
		}

        /// <summary>
        /// Restores the world position and rotation captured in startPose; scale is not part of
        /// Pose.
        /// </summary>
        private void resetPose()
        {
            if (UnityGameObject != null)
            {
                UnityGameObject.transform.position = startPose.position;
                UnityGameObject.transform.rotation = startPose.rotation;
            }
        }

        /// <summary>
        /// Appends this window's settings to the base attributes; ToString writes the booleans as
        /// True or False.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> returnValue = base.getWindowDataAttributes();

            returnValue.Add(cuiFactory.makeAttr("AutoPlay", AutoPlay.ToString()));
            returnValue.Add(cuiFactory.makeAttr("PlayAll", PlayAll.ToString()));
			returnValue.Add(cuiFactory.makeAttr("Loop", Loop.ToString()));
            returnValue.Add(cuiFactory.makeSpeedMagnitudeAttr(SpeedMagnitude));
            returnValue.Add(cuiFactory.makePlayDelayMSAttr(PlayDelayMS));

            return returnValue;
        }

        /// <summary>
        /// Base attributes are applied first; unknown keys are ignored, and a repeated key
        /// overwrites the earlier value.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);

            cuiAttributePair A = null;
            for (int i = 0; i < attributes.Count; i++)
            {
                A = attributes[i];
                switch (A.Key)
                {
                    // AutoPlay and PlayAll fall back to the older stored format, like Loop.
                    case "AutoPlay": try { AutoPlay = Boolean.Parse(A.Value); } catch (Exception) { AutoPlay = cuiFactory.parseBool(A.Value); } break;
                    case "PlayAll": try { PlayAll = Boolean.Parse(A.Value); } catch (Exception) { PlayAll = cuiFactory.parseBool(A.Value); } break;
					case "Loop": 
                    	try
                    	{
                    		Loop = Boolean.Parse(A.Value);
                    	}
                    	catch (Exception) // in older patches all booleans are stored with words, but C# likes #s
                    	{
                    		Loop = cuiFactory.parseBool(A.Value);
                    	}
                    break;
                    // Speed and delay take effect on the next play.
                    case "SpeedMagnitude": SpeedMagnitude = cuiFactory.parseFloat(A.Value); break;
                    case "PlayDelayMS": PlayDelayMS = cuiFactory.parseFloat(A.Value); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Snapshot of a transform's world position and rotation, copied by value at construction.
        /// </summary>
        public struct Pose
        {
            public Vector3 position;
            public Quaternion rotation;

            public Pose (Transform t)
            {
                position = t.position;
                rotation = t.rotation;
            }
        }
    }
}
