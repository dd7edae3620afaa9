/*
 * Shows a named simulation inside a page widget. On start it finds the sim within the unit's
 * module, registers itself with SimManager, resolves the state events and an observed event from
 * paths, and reuses or creates a SimController before embedding the controller's shared view
 * window into its own top window. A firing state event loads that event's state into every sim
 * scene, and the observed event plays all scenes. End optionally hides the scenes, removes the
 * play handler and deregisters the widget, while the layout, text and container members pass
 * through to a LayoutModelBase.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Layouts;
using Castle.Utilities;
using Castle.Serialization;

namespace CyleTia.Widgets
{
	using CyleTia.Sim;
    using System.Xml.Serialization;
	
	[XmlTypeAttribute("CyleTia.Widgets.SimViewWidget")]
	public class SimViewWidget : Widget, TemplatableLayout, CyleTia.Sim.SimView, WidgetWithViews
	{
		#region Variables
        private string _SimName = string.Empty;
        private string _StateName = string.Empty;

		public bool ShowOnStart = true;
		public bool ShowBehindBasePage = true;
        [XmlArrayAttribute("StateNames")]
        [XmlArrayItemAttribute("StateName", typeof(string))]
        public List<string> StateNames = new List<string>();
		[System.ObsoleteAttribute("State is depreciated, use StateNames instead")]
		public CyleTia.Sim.SimState State;
        [XmlArrayAttribute("StateEvents")]
        [XmlArrayItemAttribute("StateEvent", typeof(StateEvent))]
		public List<StateEvent> StateEvents = new List<StateEvent>();
        /// <summary>
        /// Filled in start from StateEvents; the event form of loadState looks up a fired event
        /// here to get its state name.
        /// </summary>
        [XmlIgnoreAttribute]
        public Dictionary<ObservableEventBase, string> StateObservableEvents = new Dictionary<ObservableEventBase, string>();
		public bool HideOnExit;

        /// <summary>
        /// Name of the most recent state passed to loadState(string).
        /// </summary>
        public string LastOpenedState = string.Empty;

		protected UnitModel findPage = null;
		protected cuiWindow findWindow = null;
		
		private string observedEventPath = string.Empty;
		// resolved event that the window listens for
		protected ObservableEventBase observedEvent = null;
		
		[XmlIgnoreAttribute]
		public UnitModel FoundPage { get{return findPage;} }
		[XmlIgnoreAttribute]
		public cuiWindow FoundWindow { get{return findWindow;} }
		[XmlIgnoreAttribute]
		public ObservableEventBase ObservedEvent { get{return observedEvent;} }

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
        
        public string ObservedEventPath 
        {
            get { return observedEventPath; }
            set { observedEventPath = value; }
        }
        
        private CyleTia.Sim.SimController _simController;
        public CyleTia.Sim.SimController simController
        {
            get { return _simController; }
        }

		#endregion

		override public void start()
		{
			base.start();

            // The sim lookup scope defaults to the widget itself when there is no Unit; with a
            // Unit it becomes Unit.Module even when that is null, which is logged.
            object module = this;

            if (Unit != null)
            {
                module = Unit.Module;
                if (Unit.Module == null)
                {
                    Debug.LogError("SimViewWidget.star() - Unit.Module is null");
                }
            }
            else
            {
                Debug.LogError("SimViewWidget.star() - Unit is null");
            }

            // Assigns through the Sim property; the null check below reads the same backing field.
            Sim = CyleTia.Sim.SimManager.getSimByName(SimName, module);

            if (sim != null)
            {
                CyleTia.Sim.SimManager.registerSimWidget(this);

                // Each path is resolved relative to this widget's Unit.
                observedEvent = PathUtility.getEvent(ObservedEventPath, Unit);
                for (int i = 0; i < StateEvents.Count; i ++)
                {
                    Debug.Log(StateEvents[i].ObservedEventPath);
                    ObservableEventBase e = PathUtility.getEvent(StateEvents[i].ObservedEventPath, Unit);
                    // A path that resolves to no event is skipped. For duplicate events, the first
                    // state name wins in the lookup, but the handler is still added again for each entry.
                    if (e == null)
                    {
                        continue;
                    }
                    e.onFire += loadState;
                    if (!StateObservableEvents.ContainsKey(e))
                    {
                        StateObservableEvents.Add(e, StateEvents[i].StateName);
                    }
                }

                if (observedEvent != null)
                {
                    observedEvent.onFire += playAnimation;
                }

                // An existing controller for the same sim is reused with its view, so several
                // widgets can share one sim. A new controller is only made (and loaded) when none
                // exists yet.
                if (CyleTia.Sim.SimController.inst.Exists(controller => controller.CurrentSim == sim))
                {
                    _simController = CyleTia.Sim.SimController.inst.Find(controller => controller.CurrentSim == sim);
                }
                else
                {
                    _simController = new CyleTia.Sim.SimController(sim, cuiWindowManager_Unity.get() as cuiWindowManagerMulti_Unity3DOrtho);
                    _simController.load();
                }
                // open runs whether the controller was just created and loaded or reused.
                _simController.open();

                // The embedded window comes from the static SimController.simView, not from the
                // controller instance chosen above.
                TopWindow.addSubWindow(CyleTia.Sim.SimController.simView.TopWindow);

                if (ShowBehindBasePage)
                {
                    // TopWindows holds only TopWindow, so this moves that one window to index 0
                    // among its parent's sub-windows.
                    for (int i = 0; i < TopWindows.Count; i ++)
                    {
                        TopWindows[i].Parent.insertSubWindowAt(TopWindows[i], 0);
                    }
                }
            }
            else
            {
                Debug.LogError("SimViewWidget cannot find Sim: " + SimName);
            }
		}
		
		/// <summary>
		/// Plays every scene of the sim with an empty name; the event argument is not read.
		/// </summary>
		private void playAnimation(ObservableEventBase e)
		{
			for (int i = 0; i < sim.SimScenes.Count; i ++)
			{
				sim.SimScenes[i].play(string.Empty);
			}
		}
		
        /// <summary>
        /// Every event given this handler in start has a key, because the first state name is
        /// stored for each resolved event.
        /// </summary>
        private void loadState(ObservableEventBase e)
        {
            loadState(StateObservableEvents[e]);
        }

        /// <summary>
        /// LastOpenedState is written inside the loop, so it changes only when the sim has at least
        /// one scene.
        /// </summary>
        public void loadState(string stateName)
        {
            for (int i = 0; i < sim.SimScenes.Count; i++)
            {
                sim.SimScenes[i].Load(stateName);
                LastOpenedState = stateName;
            }
        }

        /// <summary>
        /// Copies the Camera component of the scene's camera object onto cameraWindow; the state
        /// argument is not read.
        /// </summary>
        private void assignCameraGameObject(SimScene sender, SimState state)
        {
            cameraWindow.Camera = sender.CameraGameObject.GetComponent<Camera>();
        }

        /// <summary>
        /// The sim is deregistered on end and the observed event's handler removed, but the state
        /// event handlers added in start stay attached.
        /// </summary>
        override public void end()
		{
			base.end();
			
			if (sim != null)
			{
				// Hiding happens only with HideOnExit; otherwise the scenes keep their visibility
				// after the widget ends.
				if (HideOnExit)
				{
					foreach (SimScene scene in sim.SimScenes)
					{
						scene.Show = false;
					}
				}
				if (observedEvent != null)
				{
					observedEvent.onFire -= playAnimation;
				}
				CyleTia.Sim.SimManager.deregisterSimWidget(this);
			}
		}
		
		[XmlIgnoreAttribute]
		public IList<cuiWindow> TopWindows
		{
			get
			{
				// A new single-item list on each read, so changing it does not alter the widget.
				return new List<cuiWindow>(){ TopWindow };
			}
		}
		
		[XmlIgnoreAttribute]
		public IList<LayoutModel> Views
		{
			get
			{
				List<LayoutModel> v = new List<LayoutModel>();
				v.Add(this);
				return v;
			}
		}
		
		/// <summary>
		/// Backing layout model for the layout and text members below, which forward to it.
		/// </summary>
		private LayoutModelBase layout = new LayoutModelBase();
		[XmlIgnoreAttribute]
		public string DefaultLayout
		{
			get{return defaultLayout;}
			set{defaultLayout = value;}
		}
		[XmlIgnoreAttribute]
		public string DefaultMainText
		{
			get{return defaultMainText;}
			set{defaultMainText = value;}
		}
		[XmlIgnoreAttribute]
		public string DefaultEtcText
		{
			get{return defaultEtcText;}
			set{defaultEtcText = value;}
		}
		/// <summary>
		/// Template and text defaults exposed through the Default properties.
		/// </summary>
		private string defaultLayout = "BookEditor/Resources/Layouts/Widgets/SimViewWidget/SimViewWidgetTemplate.xml";
		private string defaultMainText = "$Project_DefaultPageMainText";
		private string defaultEtcText = "$Project_DefaultPageEtcText";
		[XmlIgnoreAttribute]
		public cuiWindow TopWindow
		{
			get{return layout.TopWindow;}
		}
		[XmlIgnoreAttribute]
		public bool IsLoaded
		{
			get{return layout.IsLoaded;}
		}	
		public string LayoutPath
		{
			get{return layout.LayoutPath;}
			set{layout.LayoutPath = value;}
		}
		public string MainTextPath
		{
			get{return layout.MainTextPath;}
			set{layout.MainTextPath = value;}
		}
		public string EtcTextPath
		{
			get{return layout.EtcTextPath;}
			set{layout.EtcTextPath = value;}
		}
		[XmlIgnoreAttribute]
		public dtSourceManager MainTextManager
		{
			get{return layout.MainTextManager;}
		}
		[XmlIgnoreAttribute]
		public dtSourceManager EtcTextManager
		{
			get{return layout.EtcTextManager;}
		}		
		/// <summary>
		/// Disposes only the layout model.
		/// </summary>
		public override void Dispose()
		{
			layout.Dispose();
		}
		
		public virtual void loadTextSource()
		{
			layout.loadTextSource();
		}
		
		public virtual void unloadTextSource()
		{
			layout.unloadTextSource();
		}
		
		
		protected virtual void loadUI()
		{
		}

		public void destroyTopWindow()
		{
			layout.destroyTopWindow();
		}
		
		public void destroyTopWindows()
		{
			destroyTopWindow();
		}

		private Sim sim;
		public Sim Sim
		{
			get{return sim;}
			set{sim = value;}
		}
				
		private Castle.cuiCameraWindow cameraWindow;

		private iLayoutContainer layoutContainer = null;
		[XmlIgnoreAttribute]
		public iLayoutContainer LayoutContainer
		{
			get{return layoutContainer;}
			set{layoutContainer = value;}
		}
		[XmlIgnoreAttribute]
		public int LayoutContainerXMLParent
		{
			get{return 4;}
		}
		[XmlIgnoreAttribute]
		public Type LayoutContainerType
		{
			get{return typeof(ContainerModel);}
		}

        /// <summary>
        /// One serialized pairing of an event path with the state name to load when that event
        /// fires; start resolves the path against the Unit.
        /// </summary>
        [System.Xml.Serialization.XmlType("CyleTia.Widgets.SimViewWidget.StateEvent")]
        public class StateEvent
        {
            public string ObservedEventPath;
            public string StateName;
            public StateEvent() { }
            public StateEvent(string eventPath, string stateName)
            {
                ObservedEventPath = eventPath;
                StateName = stateName;
            }
        }
	}
}
