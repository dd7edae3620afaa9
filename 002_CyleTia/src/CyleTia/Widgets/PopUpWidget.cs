/*
 * Runs a popup window whose visibility is animated and whose layout behaviour is handed to an
 * embedded LayoutModelBase. start creates the animator once, sets the top window straight from
 * isShowing, and replaces the PopUpController with a fresh one bound to this widget. Show and Hide
 * drive the animator and keep the isShowing and shown flags, which isDone combines to report a
 * one-shot popup that has been shown and then closed. When an animation ends with the window
 * visible, its scrolling subwindows are resized. The layout members pass through to the embedded
 * model, whose UI-load event is routed to loadUI.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Layouts;
using System.Xml.Serialization;

namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.PopUpWidget")]
	public class PopUpWidget : Widget, iPopupWidget, LayoutModel, WidgetWithViews
	{
		[XmlIgnore]
		public PopUpController Controller;
		private bool first = true;
		public bool showOnce = true;

		public bool shown;

		public bool DismissOnlyIfVisible;

		public bool isShowing;

		private ExpandWindowAnimator animator;
		public EventFireType ShowEventFireType;
		public EventFireType HideEventFireType;

		public float Timer_BlockForSec;
		public float Hide_BlockForSec;

		[System.Xml.Serialization.XmlType("CyleTia.PopUpWidget.EventFireType")]
		public enum EventFireType
		{
			AND,
			OR
		};

		[XmlIgnore]
		public bool isDone
		{
			// True only for a one-shot popup that was shown and then hidden: showOnce true, shown
			// true and isShowing false gives true, while any popup still showing gives false.
			get { return !isShowing && showOnce && shown; }
		}

		protected virtual void loadUI(Castle.Layouts.LayoutModel sender)
		{}
		
		public override void start()
		{
			base.start();
			// Restores visibility from the saved isShowing flag without animating.
			TopWindow.Show = isShowing;

			// The animator and its OnStop subscription are created only on the first start, so
			// repeated starts don't add handlers twice; Show and Hide need start to have run,
			// since animator is null until then.
			if(first)
			{
				first = false;
				animator = new ExpandTopLeft_BottomRightWindowAnimator();
				animator.Target = TopWindow;
				animator.OnStop += OnAnimationEnd;
			}
			// Each start disposes any earlier controller before binding a new one to this widget,
			// so only one is live at a time.
			if(Controller!=null)
			{
				Controller.Dispose();
				Controller = null;
			}
			Controller = new PopUpController(this);
		}
		private void OnTopWindowShow(cuiWindow sender, bool show)
		{
			if(show)
			Show();
			else
			Hide();
		}

		public void Show()
		{
			// A one-shot popup that has already been hidden after showing is never shown again.
			if(showOnce && shown)
			{
				return;
			}
			isShowing = true;
			// Animates only when the window is not already visible; otherwise only the flag
			// changes.
			if(!TopWindow.Show)
				AnimateShow();
		}
		public void Hide()
		{
			// AnimateHide must run before isShowing is cleared, because it reads isShowing to
			// decide whether to mark the popup as shown.
			AnimateHide();
			isShowing = false;
		}

		protected List<ObservableEventPathObject> showEventPaths = new List<ObservableEventPathObject>();
		[XmlArray ("ShowEventPaths")]
		[XmlArrayItem ("ObservableEventPathObject")]
		public List<ObservableEventPathObject> ShowEventPaths { get { return showEventPaths;} set { showEventPaths = value;}}
		
		protected List<ObservableEventPathObject> hideEventPaths = new List<ObservableEventPathObject>();
		[XmlArray ("HideEventPaths")]
		[XmlArrayItem ("ObservableEventPathObject")]
		public List<ObservableEventPathObject> HideEventPaths { get { return hideEventPaths;} set { hideEventPaths = value;}}
		
		protected string observedEventPath = string.Empty;
		public string ObservedEventPath { get { return observedEventPath; } set { observedEventPath = value; } }
		
		protected ObservableEventPathObject dismissEventPath = new ObservableEventPathObject();
		public ObservableEventPathObject DismissEventPath { get { return dismissEventPath; } set{ dismissEventPath = value;} }
		
		private void AnimateShow()
		{
			animator.AnimateShow();
		}
		private void AnimateHide()
		{
			// Hiding a popup that was not showing leaves shown false, so showOnce will not block
			// it later; the hide animation runs either way.
			if(isShowing)
			{
				shown = true;
			}
				animator.AnimateHide ();
		}

		protected void OnAnimationEnd(AnimationController sender, string animation)
		{
			// Runs only when the window ends up visible: each scrolling subwindow recomputes its
			// scroll size, then has its scroll position reassigned with y moved by one.
			if(TopWindow.Show)
			{
				List<cuiScrollingWindow> scrolls = TopWindow.getAllSubWindowsByType<cuiScrollingWindow>();
				for(int i=0; i<scrolls.Count; i++)
				{
					scrolls[i].calculateScrollSize();
					scrolls[i].ScrollPos = new Castle.Units.Vector2i(scrolls[i].ScrollPos.x, scrolls[i].ScrollPos.y+1);
				}
			}
		}

		[XmlIgnore]
		public IList<cuiWindow> TopWindows
		{
			get
			{
				// Builds a new one-item list on every read.
				return new List<cuiWindow>() {TopWindow};
			}
		}

		[XmlIgnore]
		public IList<LayoutModel> Views
		{
			get
			{
				List<LayoutModel> views = new List<LayoutModel>() {this};
				return views;
			}
		}

		private string defaultLayout = "BookEditor/Resources/Layouts/Widgets/PopupWidget/PopupWidget.xml";
		[XmlIgnore]
		public string DefaultLayout {get {return defaultLayout;} set {defaultLayout = value;}}
		private string defaultMainText = "$Project_DefaultPageMainText";
		[XmlIgnore]
		public string DefaultMainText {get {return defaultMainText;} set {defaultMainText = value;}}
		private string defaultEtcText = "$Project_DefaultPageEtcText";
		[XmlIgnore]
		public string DefaultEtcText {get {return defaultEtcText;} set {defaultEtcText = value;}}

		private LayoutModelBase layout = new LayoutModelBase();
		[XmlIgnore]
		public cuiWindow TopWindow {get { return layout.TopWindow; }}
		
		[XmlIgnore]
		public bool IsLoaded {get { return layout.IsLoaded; }}
		public string LayoutPath {get { return layout.LayoutPath; } set { layout.LayoutPath = value; }}
		public string MainTextPath {get { return layout.MainTextPath;} set{ layout.MainTextPath = value;}}
		public string EtcTextPath {get { return layout.EtcTextPath;} set{ layout.EtcTextPath = value;}}
		[XmlIgnore]
		public dtSourceManager MainTextManager {get { return layout.MainTextManager; }}
		[XmlIgnore]
		public dtSourceManager EtcTextManager {get { return layout.EtcTextManager; }}
		
		/// <summary>
		/// Routes the layout model's UI-load event to the overridable loadUI.
		/// </summary>
		public PopUpWidget()
		{
			layout.OnLoadUI += loadUI;
		}

		public override void Dispose()
		{
			layout.Dispose ();
		}
		public void destroyTopWindow ()
		{
			layout.destroyTopWindow ();
		}
		public void destroyTopWindows ()
		{
			layout.destroyTopWindow ();
		}
		public virtual void loadTextSource ()
		{
			layout.loadTextSource ();
		}
		public virtual void unloadTextSource ()
		{
			layout.unloadTextSource ();
		}

		private iLayoutContainer layoutContainer;
		[XmlIgnore]
		public iLayoutContainer LayoutContainer {get { return layoutContainer; } set { layoutContainer = value; }}
		[XmlIgnore]
		public int LayoutContainerXMLParent { get { return 4; } }

		[XmlIgnore]
		public System.Type LayoutContainerType { get { return typeof(ContainerModel); } }

	}
}
