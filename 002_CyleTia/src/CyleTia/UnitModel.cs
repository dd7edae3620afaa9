/*
 * Base for a unit such as a page, owning widgets, conditional effects and block conditions and
 * wrapping a LayoutModelBase that holds its window and text sources. Construction assigns a short
 * UID and hooks the layout's UI-load event, which runs loadUI and re-arms the done-loading flag.
 * start parents the top window and widget windows under the given window, resolves path members,
 * and starts widgets and effects. When the flag is set, start then calls doneLoading on each
 * widget and then on the unit. end detaches the same windows, and the three resolver methods look
 * paths up relative to this unit.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Serialization;
using Castle.Generics;
using Castle.Layouts;
using CyleTia.Widgets;

namespace CyleTia
{
	public abstract class UnitModel : WidgetContainerBase, iUnitModel, LayoutModel
	{
		[XmlIgnore]
		public bool isInitialized {get; private set;}
		
		[XmlIgnore]
		public abstract Type ContainerType{get;}
		[XmlIgnore]
		public abstract int ContainerXMLParent {get;}
		
		protected string uid = string.Empty;
		[XmlAttribute]
		public string UID
		{
			get
			{
				return uid;
			}
			set
			{
				uid = value;
			}
		}

		private string name = string.Empty;
		[XmlAttribute]
		public string Name
		{
			get{return name;}
			set{name = value;}
		}

		/// <summary>
		/// Marks the unit initialized and points every widget's Container and Unit back at this
		/// unit.
		/// </summary>
		public virtual void init()
		{
			isInitialized = true;
	
			for(int i = 0; i < widgets.Count; i++)
			{	
				widgets[i].Container = this;
				widgets[i].Unit = this;
			}
		}
		
		/// <summary>
		/// Keeps the first 8 characters of a new GUID, its first group of hex digits, so uniqueness
		/// holds by chance only.
		/// </summary>
		public void generateGUID()
		{
			UID = System.Guid.NewGuid().ToString().Substring(0,  8);
		}

		/// <summary>
		/// Every construction gets a fresh UID; a UID read from XML through the UID setter replaces
		/// it afterwards.
		/// </summary>
		public UnitModel()
		{
			isInitialized = false;
			
			generateGUID();
			
			layout.OnLoadUI += onLayoutModelLoadUI;
		}

		public UnitModel(string name)
		{
			isInitialized = false;
			
			generateGUID();

			Name = name;
			
			layout.OnLoadUI += onLayoutModelLoadUI;
		}

		~UnitModel()
		{
			Dispose();
		}

		private iContainer container;
		[XmlIgnore()]
		public virtual iContainer Container
		{ 
			get{return container;}
			// LayoutContainer follows Container only when the new value implements
			// iLayoutContainer. Otherwise, including null, the previous LayoutContainer is left
			// unchanged.
			set
			{
				container = value;
				
				if(container is iLayoutContainer)
					LayoutContainer = (iLayoutContainer)value;
			}
		}

		private ModuleModel module;
		[XmlIgnore()]
		public ModuleModel Module
		{
			get{return module;}
			set{module = value;}
		}

		private iLayoutContainer layoutContainer;
		[XmlIgnore()]
		public iLayoutContainer LayoutContainer
		{
			get{return layoutContainer;}
			set{layoutContainer = value;}
		}

		[XmlIgnore()]
		public int LayoutContainerXMLParent
		{
			get{return 2;}
		}
		[XmlIgnore()]
		public Type LayoutContainerType
		{
			get{return typeof(ContainerModel);}
		}
		
		/// <summary>
		/// All window, text-path and loaded-state members delegate to this one layout object,
		/// created with the unit.
		/// </summary>
		private LayoutModelBase layout = new LayoutModelBase();

		[XmlIgnore()]
		public cuiWindow TopWindow
		{
			get{return layout.TopWindow;}
		}
		[XmlIgnore()]
		public bool IsLoaded
		{
			get{return layout.IsLoaded;}
		}
		
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string LayoutPath
		{
			get{return layout.LayoutPath;}
			set{layout.LayoutPath = value;}
		}
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string MainTextPath
		{
			get{return layout.MainTextPath;}
			set{layout.MainTextPath = value;}
		}
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string EtcTextPath
		{
			get{return layout.EtcTextPath;}
			set{layout.EtcTextPath = value;}
		}
		[XmlIgnore()]
		public dtSourceManager MainTextManager
		{
			get{return layout.MainTextManager;}
		}
		[XmlIgnore()]
		public dtSourceManager EtcTextManager
		{
			get{return layout.EtcTextManager;}
		}

		/// <summary>
		/// Set initially and by each UI load; start clears it after sending doneLoading, so those
		/// calls happen once per load.
		/// </summary>
		protected bool sendDoneLoading = true;

		public void loadTopWindow()
		{
			layout.loadTopWindow();
		}

		public virtual void Dispose()
		{
			layout.Dispose();

			for(int i = 0; i < Widgets.Count; i++)
			{
				Widgets[i].Dispose();
			}
		}

		public virtual void loadTextSource()
		{
			layout.loadTextSource();
		}
		
		protected void onLayoutModelLoadUI(Castle.Layouts.LayoutModel lm)
		{
			loadUI();
			
			sendDoneLoading = true;
		}

		protected virtual void loadUI()
		{

		}

		protected void resolvePaths(object obj)
		{
			// Finds members of each path type on obj by reflection and resolves them against this
			// unit. ConditionalEvent entries reuse the observable-event resolver.
			List<ObjectPath> objObjectPaths = SerializationInfo.reflectAllMembers_Info<ObjectPath>(obj, 1, true).Keys.ToList();
			for(int i = 0; i < objObjectPaths.Count; i++)
			{
				objObjectPaths[i].resolve(ObjectPathResolverDel);
			}
			
			List<WindowPath> sWindowPaths = SerializationInfo.reflectAllMembers_Info<WindowPath>(obj, 1, true).Keys.ToList();
			for(int i = 0; i < sWindowPaths.Count; i++)
			{
				sWindowPaths[i].resolve(WindowPathResolverDel);
			}
			
			List<ObservableEventPathObject> sOEPs = SerializationInfo.reflectAllMembers_Info<ObservableEventPathObject>(obj, 1, true).Keys.ToList();
			for(int i = 0; i < sOEPs.Count; i++)
			{
				sOEPs[i].resolve(ObservableEventPathResolverDel);
			}
			
			List<ConditionalEvent> sConEvents = SerializationInfo.reflectAllMembers_Info<ConditionalEvent>(obj, 1, true).Keys.ToList();
			for(int i = 0; i < sConEvents.Count; i++)
			{
				sConEvents[i].resolve(ObservableEventPathResolverDel);
			}
		}


		protected virtual void doneLoading()
		{
		
		}

		public void destroyTopWindow()
		{
			if(layout != null)
			{
				layout.destroyTopWindow();
			}

			for(int i = 0; i < Widgets.Count; i++)
			{
				if(Widgets[i] is WidgetWithViews)
				{
					((WidgetWithViews)Widgets[i]).destroyTopWindows();
				}
			}
		}

		public void unloadTextSource()
		{
			layout.unloadTextSource();
		}
		[XmlIgnore()]
		public List<Widget> Widgets
		{
			// Each read re-points every widget's Container and Unit at this unit before returning
			// the live list, so loops that read Widgets on every iteration repeat this work.
			get
			{
				for(int i=0; i < widgets.Count; i++)
				{
					Widget w = widgets[i];
					w.Container = this;
					w.Unit = this;
				}
				
				return widgets;
			}
			set
			{
				widgets = value;
				for(int i=0; i < widgets.Count; i++)
				{
					Widget w = widgets[i];
					w.Container = this;
					w.Unit = this;
				}
			}
		}
		
		public Widget getWidgetByUID(string uid)
		{
			for(int i = 0; i < widgets.Count; i++)
			{
				Widget w = widgets[i];
				if(w.UID == uid)
					return w;
			}
			
			return null;
		}
		

		public Widget getWidgetByName(string name)
		{
			for(int i = 0; i < widgets.Count; i++)
			{
				Widget w = widgets[i];
				if(w.Name == name)
					return w;
			}
			
			return null;
		}
		
		/// <summary>
		/// Returns null both when no widget has the name and when the first widget with that name
		/// is not a T. Later widgets with the same name are not checked.
		/// </summary>
		public T getWidgetByName<T>(string name) where T : Widget
		{
			Widget w = getWidgetByName(name);
			if(w != null && typeof(T).IsAssignableFrom(w.GetType()))
				return (T) w;
			return null;
		}
		
		public override void start(cuiWindow parent)
		{
			// Windows are parented before any path resolves, because WindowPathResolverDel
			// searches from TopWindow.Parent.
			TopWindow.Parent = parent;

			for(int i = 0; i < Widgets.Count; i++)
			{
				if(Widgets[i] is WidgetWithViews)
				{
					for(int j = 0; j < ((WidgetWithViews)Widgets[i]).TopWindows.Count; j++)
					{
						((WidgetWithViews)Widgets[i]).TopWindows[j].Parent = parent;
					}
				}
			}
		
			// Utility widgets have their path members resolved before any widget starts.
			for(int i = 0; i < Widgets.Count; i++)
			{
				if(typeof(UtilityWidget).IsAssignableFrom(Widgets[i].GetType()))
				{
					resolvePaths((UtilityWidget)Widgets[i]);
				}
			}
			
			for(int i = 0; i < Widgets.Count; i++)
			{
				widgets[i].start();
			}
			
			for(int i = 0; i < Effects.Count; i++)
			{
				Effects[i].start(ObservableEventPathResolverDel, ObjectPathResolverDel);
			}
			
			// The unit's own paths are resolved only after widgets and effects have started.
			resolvePaths(this);
			
			if(sendDoneLoading)
			{
				sendDoneLoading = false;
								
				for(int i = 0; i < Widgets.Count; i++)
				{
					widgets[i].doneLoading();
				}
				
				doneLoading();
			}
		}
				
		/// <summary>
		/// Detaches widget windows and ends each widget before detaching the unit's top window.
		/// </summary>
		public override void end()
		{
			for(int i = 0; i < Widgets.Count; i++)
			{
				if(Widgets[i] is WidgetWithViews)
				{
					foreach(cuiWindow window in ((WidgetWithViews)Widgets[i]).TopWindows)
					{
						window.Parent = null;
					}
				}
				widgets[i].end();
			}
			
			TopWindow.Parent = null;
		}
			
		[XmlArray("Effects")]
		[XmlArrayItem("ConditionalEffect")]
		public List<ConditionalEffect> Effects = new List<ConditionalEffect>();
		/// <summary>
		/// Name and UID lookups for effects and blocks return the first match, or null.
		/// </summary>
		public ConditionalEffect getEffect(string name)
		{
			for(int i = 0; i < Effects.Count; i++)
			{
				if(Effects[i].Name == name)
					return Effects[i];
			}
			
			return null;
		}
		
		public ConditionalEffect getEffectByUID(string uid)
		{
			for(int i = 0; i < Effects.Count; i++)
			{
				if(Effects[i].UID == uid)
					return Effects[i];
			}
			
			return null;
		}
		
		private List<BlockCondition> _Block = new List<BlockCondition>();
		[XmlElement("Block")]
		public List<BlockCondition> Block
		{
			get { return _Block; }
			set { _Block = value; }
		}
		
		public BlockCondition getBlock(string name)
		{
			for(int i = 0; i < Block.Count; i++)
			{
				if(Block[i].Name == name)
					return Block[i];
			}
			
			return null;
		}
		
		public BlockCondition getBlockByUID(string uid)
		{
			for(int i = 0; i < Block.Count; i++)
			{
				if(Block[i].UID == uid)
					return Block[i];
			}
			
			return null;
		}

		/// <summary>
		/// These resolvers are handed to effects and used by resolvePaths. Event and object paths
		/// resolve relative to this unit.
		/// </summary>
		public ObservableEventBase ObservableEventPathResolverDel(string path)
		{
			return PathUtility.getEvent(path, this);
		}
		
		public cuiWindow WindowPathResolverDel(WindowPath path)
		{
			// Depends on start having set TopWindow.Parent; after end that parent is null.
			return TopWindow.Parent.getWindowByPath(path, false, true);
		}
		
		public object ObjectPathResolverDel(string path)
		{
			return PathUtility.getObject(path, this);
		}
	}
}
