/*
 * SimWidget ties a named Sim, looked up through SimManager, to a widget whose layout supplies a
 * camera window, and drives that Sim's scenes from observable events. start resolves the Sim and
 * registers the widget. It hooks the main observed event to play and each StateEvent's event to
 * loading its state, then opens and loads every scene and relays the scenes' animation events
 * through the widget's own events. end hides scenes when HideOnExit is set, unhooks the main
 * event, deregisters and fires Done. Playback calls go to every scene of the Sim, and layout,
 * text-path and text-source members forward to one LayoutModelBase.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using CyleTia.Sim;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using Castle.Layouts;

namespace CyleTia.Widgets
{

/// <summary>
/// The XML type name is fixed here, so serialized data keeps this name whatever namespace or class
/// name the code uses.
/// </summary>
[XmlType("CyleTia.Widgets.SimWidget")]
public class SimWidget : Widget, iSimWidget
    {
	    protected UnitModel findPage;		//the page the widget is found.
	    protected cuiWindow findWindow;
	    protected ObservableEventBase observedEvent;		//the observed event
        /// <summary>
        /// Read only by start, and only as the last fallback when neither StateName nor StateNames
        /// is set; it is serialized under the element name "State".
        /// </summary>
        [XmlElement("State"), Obsolete("State is depreciated, use StateNames instead")]
        public SimState DepricatedState;
	    /// <summary>
	    /// When true, start opens and loads the scenes even if ShowOnStart is false, so they are
	    /// ready but left hidden.
	    /// </summary>
	    public bool preLoad;
	    /// <summary>
	    /// When true, end sets Show to false on every scene of the Sim.
	    /// </summary>
	    public bool HideOnExit;
				
	    /// <summary>
	    /// Exposed read-only through PlayAll, whose setter throws.
	    /// </summary>
	    private bool playAll;
        
        #region SimWidget Variables
        private string _SimName = string.Empty;
        private string _StateName = string.Empty;
        private bool _ShowBehindBasePage = true;
        public bool ShowOnStart = true;

        private CyleTia.Sim.Sim sim;
        private cuiCameraWindow cameraWindow;
        /// <summary>
        /// Used when StateName is empty: the scenes load the whole list, and LastOpenedState
        /// becomes its first entry.
        /// </summary>
        private List<string> _StateNames = new List<string>();
        /// <summary>
        /// Each entry pairs an event path with a state name; start resolves the paths into
        /// StateObservableEvents.
        /// </summary>
        private List<StateEvent> _StateEvents = new List<StateEvent>();

        /// <summary>
        /// Maps each resolved state event to its state name so the private loadState overload can
        /// find which state a fired event asks for.
        /// </summary>
        [XmlIgnore]
        public Dictionary<ObservableEventBase, string> StateObservableEvents = new Dictionary<ObservableEventBase, string>();

        /// <summary>
        /// Hidden from the editor but still serialized. When non-empty, start reloads this state
        /// instead of StateName, and start and loadState(string) both update it, so the widget
        /// reopens in the state it last loaded.
        /// </summary>
        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public string LastOpenedState = string.Empty;
                
        public string SimName
        {
            get { return _SimName; }
            set { _SimName = value; }
        }

        public string StateName
        {
            get { return _StateName; }
            set { _StateName = value; }
        }

        public bool ShowBehindBasePage
        {
            get { return _ShowBehindBasePage; }
            set { _ShowBehindBasePage = value; }
        }

        [XmlArray("StateNames"), XmlArrayItem("StateName")]
        public List<string> StateNames
        {
            get { return _StateNames; }
            set { _StateNames = value; }
        }

        [XmlArray("StateEvents"), XmlArrayItem("StateEvent")]
        public List<StateEvent> StateEvents
        {
            get { return _StateEvents; }
            set { _StateEvents = value; }
        }
        #endregion

        #region ObservedEvent
	    private string observedEventPath = string.Empty;

	    /// <summary>
	    /// Resolved against Unit by start; when that event fires, every scene plays without a state
	    /// change.
	    /// </summary>
	    public string ObservedEventPath
	    {
		    get { return observedEventPath; }
		    set { observedEventPath = value; }
	    }

	    [XmlIgnore]
	    public ObservableEventBase ObservedEvent { get { return observedEvent; } }
        #endregion

        #region Layout
        private string defaultLayout = "BookEditor/Resources/Layouts/Widgets/SimWidget/SimWidgetTemplate.xml";
	    private string defaultMainText = "$Project_DefaultPageMainText";
	    private string defaultEtcText = "$Project_DefaultPageEtcText";

	    /// <summary>
	    /// Backing store for all layout, text-path and text-source members; Dispose disposes it.
	    /// </summary>
	    private LayoutModelBase layout = new LayoutModelBase();

	    [XmlIgnore]
	    public UnitModel FoundPage { get { return findPage; } }

	    [XmlIgnore]
	    public cuiWindow FoundWindow { get { return findWindow; } }

	    [XmlIgnore]
	    public string DefaultLayout { get { return defaultLayout; } set { defaultLayout = value; } }

	    [XmlIgnore]
	    public string DefaultMainText { get { return defaultMainText; } set { defaultMainText = value; } }

	    [XmlIgnore]
	    public string DefaultEtcText { get { return defaultEtcText; } set { defaultEtcText = value; } }

	    /// <summary>
	    /// start expects this to be a cuiCameraWindow and logs an error when it is not.
	    /// </summary>
	    [XmlIgnore]
	    public cuiWindow TopWindow { get { return layout.TopWindow; } }
		
	    [XmlIgnore]
	    public bool IsLoaded { get { return layout.IsLoaded; } }

        [Castle.Serialization.Attribute("EditorHide", "", null)]
	    public string LayoutPath
	    {
		    get { return layout.LayoutPath; }
		    set { layout.LayoutPath = value; }
	    }

	    [Castle.Serialization.Attribute("EditorHide", "", null)]
	    public string MainTextPath
	    {
		    get { return layout.MainTextPath; }
		    set { layout.MainTextPath = value; }
	    }

	    [Castle.Serialization.Attribute("EditorHide", "", null)]
	    public string EtcTextPath
	    {
		    get { return layout.EtcTextPath; }
		    set { layout.EtcTextPath = value; }
	    }

	    [XmlIgnore]
	    public dtSourceManager MainTextManager { get { return layout.MainTextManager; } }

	    [XmlIgnore]
	    public dtSourceManager EtcTextManager { get { return layout.EtcTextManager; } }
        #endregion

        #region AnimationController
        private ObservableEvent _onAnimationLoopDelegate = new ObservableEvent();
        private ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> _OnAnimationStateChange =
            new ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState>();
        private ObservableEvent<AnimationController, string> _onStop = new ObservableEvent<AnimationController, string>();
        private ObservableEvent _OnFinishPlayingAllStates = new ObservableEvent();

        /// <summary>
        /// Returns playOnStart of the first scene that has an AnimationController, or false if none
        /// has one; the setter discards the value. It reads Sim.SimScenes directly, so Sim must
        /// already be set.
        /// </summary>
        [XmlIgnore]
	    public bool AutoPlay
	    {
		    get { for (int i=0; i<Sim.SimScenes.Count; i++) { if (Sim.SimScenes[i].AnimationController != null) { return Sim.SimScenes[i].AnimationController.playOnStart; } } return false; }
		    set { }
	    }
	
	    /// <summary>
	    /// Same lookup as AutoPlay, but returns loopAnimation.
	    /// </summary>
	    [XmlIgnore]
	    public bool Loop
	    {
		    get { for (int i=0; i<Sim.SimScenes.Count; i++) { if (Sim.SimScenes[i].AnimationController != null) { return Sim.SimScenes[i].AnimationController.loopAnimation; } } return false; }
		    set { }
	    }
	
	    [XmlIgnore]
	    public bool PlayAll { get { return playAll; } set { throw new Exception("SimWidget.PlayAll cannot be set."); } }

	    /// <summary>
	    /// Same lookup as AutoPlay; STOPPED when no scene has an AnimationController.
	    /// </summary>
	    [XmlIgnore]
	    public cuiAnimatedTexturedWindow.AnimationState State
	    {
		    get { for (int i=0; i<Sim.SimScenes.Count; i++) { if (Sim.SimScenes[i].AnimationController != null) { return Sim.SimScenes[i].AnimationController.State; } } return cuiAnimatedTexturedWindow.AnimationState.STOPPED; }
		    set { }
	    }
	
	    [XmlIgnore]
	    public ObservableEvent onAnimationLoopDelegate { get { return _onAnimationLoopDelegate; } set { _onAnimationLoopDelegate = value; } }
	    [XmlIgnore]
	    public ObservableEvent<AnimationController, string, cuiAnimatedTexturedWindow.AnimationState> OnAnimationStateChange 
        { 
            get { return _OnAnimationStateChange; }
            set { _OnAnimationStateChange = value; }
        }
        [XmlIgnore]
        public ObservableEvent<AnimationController, string> OnStop { get { return _onStop; } set { _onStop = value; } }

	    [XmlIgnore]
        public ObservableEvent OnFinishPlayingAllStates { get { return _OnFinishPlayingAllStates; } set { _OnFinishPlayingAllStates = value; } }
        #endregion

        #region LayoutContainer
	    private iLayoutContainer layoutContainer;
	
	    [XmlIgnore]
	    public iLayoutContainer LayoutContainer { get { return layoutContainer; } set { layoutContainer = value;  } }
	
	    [XmlIgnore]
	    public int LayoutContainerXMLParent { get { return 4; } }
	
	    [XmlIgnore]
	    public Type LayoutContainerType { get { return typeof(ContainerModel); } }
        #endregion
		
        #region SimWidget Methods

        /// <summary>
        /// The order matters: the Sim must be found before any event, scene or window is wired; if
        /// it is not found, only an error is logged and nothing is hooked.
        /// </summary>
        public override void start()
        {
            base.start();
            // With no Unit, the widget itself is the scope passed to getSimByName; otherwise the
            // Unit's Module is.
            object module = this;
            if(Unit != null)
            {
                module = Unit.Module;
            }
            Sim = SimManager.getSimByName(SimName, module);

            if (Sim != null)
            {
                SimManager.registerSimWidget(this);
                // A missing camera window only logs an error; start carries on, and
                // assignCameraGameObject later writes to this field.
                cameraWindow = TopWindow as cuiCameraWindow;

                if (cameraWindow == null)
                {
                    Debug.LogError("SimWidget could not find CameraWindow in LayoutFile");
                }

                observedEvent = PathUtility.getEvent(ObservedEventPath, Unit);

                #region Initialize State Change Events
                for(int i = 0; i < StateEvents.Count; i++)
                {
                    ObservableEventBase sEvent = PathUtility.getEvent(StateEvents[i].ObservedEventPath, Unit);
                    if (sEvent != null)
                    {
                        // A duplicate event subscribes once and keeps its first state name:
                        // entries ("A", "Open") then ("A", "Closed") leave "A" mapped to "Open".
                        if (!StateObservableEvents.ContainsKey(sEvent))
                        {
                            sEvent.onFire += new SenderDelegate<ObservableEventBase>(loadState);
                            StateObservableEvents.Add(sEvent, StateEvents[i].StateName);
                        }
                    }
                    else
                    {
                        Debug.LogError(string.Format("SimWidget.StateEvent [{0}] could not be resolved", StateEvents[i].ObservedEventPath));
                    }
                }
                #endregion

                #region Initialize main observed event
                if (observedEvent != null)
                {
                    observedEvent.onFire += new SenderDelegate<ObservableEventBase>(playAnimation);
                }
                #endregion

                #region Initialize and load Sim Scenes
                // A state already recorded takes priority over the start-up settings; scenes are
                // shown here even if ShowOnStart is false.
                if (LastOpenedState != string.Empty)
                {
                    foreach (var scene in Sim.SimScenes)
                    {
                        // Removing before adding keeps a repeated start from subscribing twice;
                        // the handler also removes itself after its first call.
                        scene.OnStateLoad -= assignCameraGameObject;
                        scene.OnStateLoad += assignCameraGameObject;

                        scene.OpenSim();

                        // With a list, LastOpenedState picks which of the listed states to load.
                        if(StateNames.Count > 0)
                        {
                            scene.Load(StateNames, LastOpenedState);
                        }
                        else
                        {
                            scene.Load(LastOpenedState);
                        }

                        scene.Show = true;

                    }
                }
                else if (ShowOnStart || preLoad)
                {
                    // Runs only when nothing was opened before and the scenes are either to be
                    // shown or preloaded.
                    foreach (var scene in Sim.SimScenes)
                    {
                        scene.OnStateLoad -= assignCameraGameObject;
                        scene.OnStateLoad += assignCameraGameObject;

                        scene.OpenSim();

                        // Priority is StateName, then StateNames, then DepricatedState. With
                        // StateName empty and StateNames ["Intro", "Run"], the scene loads the
                        // list with no chosen state and LastOpenedState becomes "Intro".
                        if (!string.IsNullOrEmpty(StateName))
                        {
                            scene.Load(StateName);
                            LastOpenedState = StateName;
                        }
                        else if(StateNames.Count > 0)
                        {
                            scene.Load(StateNames, null);
                            LastOpenedState = StateNames[0];
                        }
                        else if(DepricatedState != null)
                        {
                            scene.Load(DepricatedState);
                            Debug.LogWarning("Loading SimScene with a depreciated SimState. ");
                        }
                        else
                        {
                            Debug.LogWarning("No Sim State Name(s) specified for SimScene: " + scene.SceneName);
                        }

                        // With preLoad true and ShowOnStart false, the scene is loaded but stays
                        // hidden.
                        scene.Show = ShowOnStart;

                    }
                }
                #endregion

                #region ShowBehindBasePage
                if (ShowBehindBasePage) // Will move SimWidget's TopWindow behind the 'basePage'
                {
                    // TopWindows is a new one-element list built from TopWindow. A window without
                    // a parent yet waits for OnParentEvent before it is moved.
                    for (int i = 0; i < TopWindows.Count; i++)
                    {
                        if (TopWindows[i].Parent == null)
                        {
                            TopWindows[i].OnParentEvent += delayed_ShowBehindBasePage;
                        }
                        else
                        {
                            delayed_ShowBehindBasePage(TopWindows[i]);
                        }
                    }
                }
                #endregion

                #region SimScene AnimationController
                // Remove-then-add again prevents duplicate relays if start runs more than once on
                // the same Sim.
                for (int i = 0; i < sim.SimScenes.Count; i++)
                {
                    sim.SimScenes[i].onAnimationLoopDelegate.onFire -= broadcast_onAnimationLoopDelegate;
                    sim.SimScenes[i].OnAnimationStateChange -= broadcast_OnAnimationStateChange;
                    sim.SimScenes[i].onFinishPlayingAllStates.onFire -= broadcast_onFinishPlayingAllStates;

                    sim.SimScenes[i].onAnimationLoopDelegate.onFire += broadcast_onAnimationLoopDelegate;
                    sim.SimScenes[i].OnAnimationStateChange += broadcast_OnAnimationStateChange;
                    sim.SimScenes[i].onFinishPlayingAllStates.onFire += broadcast_onFinishPlayingAllStates;
                }
                #endregion

            }
            else
            {
                Debug.LogError("SimWidget cannot find Sim: " + SimName);
            }

        }

        /// <summary>
        /// Called either directly or from OnParentEvent. Once a parent exists, it unsubscribes
        /// itself and moves the window to index 0 among its parent's sub-windows.
        /// </summary>
        void delayed_ShowBehindBasePage(cuiWindow sender = null)
        {
            if(sender.Parent != null)
            {
                sender.OnParentEvent -= delayed_ShowBehindBasePage;
                // Insert SimWidget at index 0 (behind Page and BasePage)
                sender.Parent.insertSubWindowAt(sender, 0);
            }
        }

        /// <summary>
        /// An empty state name makes play skip loading and just play every scene.
        /// </summary>
        void playAnimation(ObservableEventBase e)
        {
            play(string.Empty);
        }

        /// <summary>
        /// Only events that start placed in StateObservableEvents are subscribed to this handler,
        /// so the lookup finds the state name.
        /// </summary>
        private void loadState(ObservableEventBase e)
        {
            loadState(StateObservableEvents[e]);
        }

        /// <summary>
        /// Loads the state into every scene, records it as LastOpenedState, and shows any hidden
        /// scene, so a state event also reveals a widget that started hidden.
        /// </summary>
        public void loadState(string stateName)
        {
            for (int i = 0; i < Sim.SimScenes.Count; i++)
            {
                Sim.SimScenes[i].Load(stateName);
                LastOpenedState = stateName;

                if (!Sim.SimScenes[i].Show)
                {
                    Sim.SimScenes[i].Show = true;
                }

            }
        }

        /// <summary>
        /// Gives the camera window the Camera on the scene's camera GameObject when a state first
        /// loads, then unsubscribes so later loads leave the camera alone.
        /// </summary>
        void assignCameraGameObject(SimScene sender, SimState state)
        {
            Debug.Log("<color=purple>assignCameraGameObject</color>");

            cameraWindow.Camera = sender.CameraGameObject.GetComponent<Camera>();

            sender.OnStateLoad -= assignCameraGameObject;
        }

        /// <summary>
        /// Does nothing beyond base.end when no Sim was found; Done is fired only after a Sim was
        /// resolved.
        /// </summary>
        public override void end()
        {
            base.end();

            if (Sim != null)
            {
                if (HideOnExit)
                {
                    foreach (SimScene simScene in Sim.SimScenes)
                    {
                        simScene.Show = false;
                    }
                }

                if (observedEvent != null)
                {
                    // Removing a new delegate built from the same target and method removes the
                    // subscription made in start, because delegate equality compares target and
                    // method.
                    observedEvent.onFire -= new SenderDelegate<ObservableEventBase>(playAnimation);
                }

                SimManager.deregisterSimWidget(this);
                Done.fire(this);
            }

        }

        #region ISimWidget
        /// <summary>
        /// A new list is built on each access, holding only TopWindow, so changes to it have no
        /// effect on the widget.
        /// </summary>
        [XmlIgnore]
        public IList<cuiWindow> TopWindows { get { return new List<cuiWindow>() { TopWindow }; } }

        /// <summary>
        /// The widget is its own single view.
        /// </summary>
        [XmlIgnore]
        public IList<LayoutModel> Views { get { List<LayoutModel> _views = new List<LayoutModel>() { this }; return _views; } }

        public void destroyTopWindow()
        {
            layout.destroyTopWindow();
        }

        /// <summary>
        /// With a single top window, the plural form destroys just that one.
        /// </summary>
        public void destroyTopWindows()
        {
            destroyTopWindow();
        }

        public virtual void loadTextSource()
        {
            layout.loadTextSource();
        }

        public virtual void unloadTextSource()
        {
            layout.unloadTextSource();
        }

        #endregion

        /// <summary>
        /// Empty virtual hook for subclasses.
        /// </summary>
        protected virtual void loadUI()
        {
        }

        public override void Dispose()
        {
            layout.Dispose();
        }

        /// <summary>
        /// Relays a scene's finish event through the widget's own event, dropping which scene sent
        /// it.
        /// </summary>
        void broadcast_onFinishPlayingAllStates(ObservableEventBase e)
        {
            _OnFinishPlayingAllStates.fire();
        }

        /// <summary>
        /// Relays a scene's loop event, dropping which scene sent it.
        /// </summary>
        void broadcast_onAnimationLoopDelegate(ObservableEventBase e)
        {
            _onAnimationLoopDelegate.fire();
        }

        /// <summary>
        /// Re-fires with this widget as sender in place of the scene's controller; a STOPPED state
        /// also fires OnStop with the same animation name.
        /// </summary>
        void broadcast_OnAnimationStateChange(AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
        {
            _OnAnimationStateChange.fire(this, animationName, state);

            if (state == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
            {
                _onStop.fire(this, animationName);
            }
        }

#region IAnimationController
        /// <summary>
        /// Reports the first scene only; it returns 0 when there is no Sim or no scenes.
        /// </summary>
        public float Progress
        {
            get
            {
                if(Sim != null && Sim.SimScenes != null && Sim.SimScenes.Count > 0)
                {
                    return Sim.SimScenes[0].Progress;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// A non-empty name loads that state first, which also shows hidden scenes; then every
        /// scene plays its current state.
        /// </summary>
        public void play(string simStateName)
        {
            Debug.LogWarning("SimWidget.play: " + simStateName);
            if (simStateName != string.Empty)
            {
                loadState(simStateName);
            }

            for (int i = 0; i < Sim.SimScenes.Count; i++)
            {
                Sim.SimScenes[i].play(string.Empty);
            }
        }

        /// <summary>
        /// The animation argument is ignored; every scene is paused.
        /// </summary>
        public void pause(string animation)
        {
            for (int i = 0; i < Sim.SimScenes.Count; i++)
            {
                Sim.SimScenes[i].pause(string.Empty);
            }
        }

        /// <summary>
        /// The animation argument is ignored; every scene is stopped.
        /// </summary>
        public void stop(string animation)
        {
            Debug.LogWarning("SimWidget.stop");
            for (int i = 0; i < Sim.SimScenes.Count; i++)
            {
                Sim.SimScenes[i].stop(string.Empty);
            }
        }

        /// <summary>
        /// Each scene is stopped and then played again before the next scene is handled.
        /// </summary>
        public void reset()
        {
            for (int i = 0; i < Sim.SimScenes.Count; i++)
            {
                Sim.SimScenes[i].stop(string.Empty);
                Sim.SimScenes[i].play(string.Empty);
            }
        }
#endregion

/// <summary>
/// Serialized through the StateEvents list; XmlSerializer needs the parameterless constructor.
/// </summary>
public class StateEvent
{
    public string ObservedEventPath;
    public string StateName;

public StateEvent() {}
public StateEvent(string eventPath, string stateName)
{
    ObservedEventPath = eventPath;
    StateName = stateName;
}

}
#endregion

	    /// <summary>
	    /// Set by start from SimManager; most playback members read it without a null check, so
	    /// they need start to have found a Sim.
	    /// </summary>
	    [XmlIgnore]
        public CyleTia.Sim.Sim Sim
        {
            get { return sim; }
            set { sim = value; }
        }



}
}
