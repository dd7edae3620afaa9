/*
 * Models a stage whose sub-windows stay hidden until they are revealed at once, after a delay,
 * after observable events, or after a click on a "more" button. init must run first: it loads the
 * text source, finds the button among the top window's sub-windows and hides everything.
 * start(ClickMoreWidget) then records the parent widget, starts the child widgets with that
 * widget's Unit, shows the top window and picks a reveal path. Every path ends in showContent,
 * which shows the content windows and fires DoneEvent. Windows, layout and text sources live in
 * one LayoutModelBase that the stage's forwarding members share.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

using Castle;
using Castle.Utilities;
using Castle.Layouts;
using Castle.Generics;

using CyleTia;

namespace CyleTia
{
	[XmlType("CyleTia.ClickMoreStage")]
	public class ClickMoreStage : WidgetContainerBase, TemplatableLayout, iLayoutContainedObject
	{
		/// <summary>
		/// Raised by showContent after contentShowing has become true, so handlers already see the
		/// stage as showing; each call of showContent raises it again.
		/// </summary>
		public delegate void DoneDelegate(ClickMoreStage stage);
		public event DoneDelegate DoneEvent;
		
		protected string name = string.Empty;
		[XmlAttribute]
		public string Name
		{
			get{ return name; }
			set{ name = value; }
		}
		protected string uid = string.Empty;
		[XmlAttribute]
		public string UID
		{
			get{ return uid; }
			set{ uid = value; }
		}
		public void generateGUID(){
			UID = System.Guid.NewGuid().ToString();
		}
		
		/// <summary>
		/// Holds the window tree and both text managers; TopWindow, IsLoaded, the path properties
		/// and Dispose all forward to it.
		/// </summary>
		LayoutModelBase layout = new LayoutModelBase();
		/// <summary>
		/// Unhooks the click handler before releasing the layout, because ShowMoreButton may have
		/// left it attached to moreButton.
		/// </summary>
		public virtual void Dispose(){
			if( moreButton != null ){
				((cuiButton)moreButton).onReleaseDelegate -= HandleMoreButtonClickDelegate;
			}
			layout.Dispose();
		}
		public void destroyTopWindow(){ layout.destroyTopWindow(); }
		public void loadTextSource(){ layout.loadTextSource(); }
		public void unloadTextSource(){ layout.unloadTextSource(); }
		
		[XmlIgnore] 
		public cuiWindow TopWindow{ get{ return layout.TopWindow; } }
		[XmlIgnore] 
		public bool IsLoaded{ get{ return layout.IsLoaded; } }
		
		[Castle.Serialization.Attribute("EditorHide")]
		public string LayoutPath{ get{ return layout.LayoutPath; } set{ layout.LayoutPath = value; } }
		[Castle.Serialization.Attribute("EditorHide")]
		public string MainTextPath{ get{ return layout.MainTextPath; } set{ layout.MainTextPath = value; } }
		[Castle.Serialization.Attribute("EditorHide")]
		public string EtcTextPath{ get{ return layout.EtcTextPath; } set{ layout.EtcTextPath = value; } }
		[XmlIgnore] 
		public dtSourceManager MainTextManager{ get{ return layout.MainTextManager; } }
		[XmlIgnore] 
		public dtSourceManager EtcTextManager{ get{ return layout.EtcTextManager; } }
		
		[XmlIgnore] 
		public string DefaultLayout{ get{ return Path.Combine(Application.dataPath, "BookEditor/Resources/Layouts/ClickMoreStageLayout.xml"); } } 
		[XmlIgnore]	
		public string DefaultMainText{ get{ return "$Project_DefaultPageMainText"; } } 
		[XmlIgnore]	
		public string DefaultEtcText{ get{ return "$Project_DefaultPageEtcText"; } } 
		
		private iContainer container; 
		private iLayoutContainer layoutContainer; 
		
		private cuiWindow moreButton;
		
		public bool HideButtonAfterClick = true;
		
		public float timer_WaitToShowMore;
		
		/// <summary>
		/// Must run before start, which reads moreButton. If several sub-windows have names
		/// containing "MoreButton", the last one in SubWindows wins. If none match, moreButton
		/// stays null and start takes the no-button branches. Every sub-window, the button
		/// included, starts hidden.
		/// </summary>
		public virtual void init(UnitModel unit){
			loadTextSource();
			TopWindow.Show = false;
			moreButton = null;
			foreach( cuiWindow window in TopWindow.SubWindows){
				if( window.Name.Contains("MoreButton") ){
					moreButton = window;
				}
			}
			foreach( cuiWindow window in TopWindow.SubWindows){
				window.Show = false;
			}
		}
		void debugMoreButtonShowEvent(cuiWindow sender, bool show){
			Debug.Log("stageName: "+Name+" buttonShow "+show);
		}
		
		/// <summary>
		/// Only changes visibility and the contentShowing flag; any timer or event hooks set up by
		/// start are not touched.
		/// </summary>
		public void close() {
			
			for( int i = 0; i < TopWindow.SubWindows.Count; i++ )
			{
				TopWindow.SubWindows[i].Show = false;
			}
			TopWindow.Show = false;
			
			_contentShowing = false;
		}
		
		protected List<ObservableEventPathObject> showButtonEventPaths = new List<ObservableEventPathObject>();
		
		[XmlArrayItem("ObservableEventPathObject")]
		public List<ObservableEventPathObject> ShowButtonEventPaths{
			get{ return showButtonEventPaths; }
			set{ showButtonEventPaths = value; }
		}
		
		
		protected bool _contentShowing = false;
		[XmlIgnore] 
		public bool contentShowing{ get{ return _contentShowing; } }
		
		/// <summary>
		/// With HideButtonAfterClick true (the default), the button is hidden once content appears;
		/// otherwise it stays visible. Windows are filtered by the same "MoreButton" name test as
		/// init, so no matching window is treated as content.
		/// </summary>
		public void showContent(){
			if( moreButton != null ){
				if( !HideButtonAfterClick ){
					moreButton.Show = true;
				}else{
					moreButton.Show = false;
				}
			}
			if( TopWindow != null ){
				TopWindow.Show = true;
			}
			foreach( cuiWindow window in TopWindow.SubWindows){
				if( !window.Name.Contains("MoreButton") )
				{
					window.Show = true;
				}
			}
			
			_contentShowing = true;
			if( DoneEvent != null ){ DoneEvent.Invoke(this); }
		}
		
		Castle.Utilities.SimpleMainThreadTimer timer = null;
		
		
		/// <summary>
		/// Reads parentWidget, which start(ClickMoreWidget) sets before calling this overload; each
		/// child widget takes the parent's Unit before its own start runs.
		/// </summary>
		public override void start(cuiWindow parent){
			for( int i = 0; i < widgets.Count; i++ )
			{
				widgets[i].Unit = parentWidget.Unit;
				widgets[i].start();
			}
		}
		ClickMoreWidget parentWidget;
		/// <summary>
		/// With a button: a positive timer and no event paths shows the button after the delay;
		/// event paths wait for an event, which then applies the delay; otherwise the button shows
		/// at once. Without a button, the same choices reveal the content directly. Example:
		/// timer_WaitToShowMore = 2, one path and a button; the event fires, 2 s later the button
		/// appears, and a click shows the content.
		/// </summary>
		public virtual void start(ClickMoreWidget widget){
			parentWidget = widget;
			start(parentWidget.Unit.TopWindow.Parent);
			TopWindow.Show = true;
			if( moreButton != null ){
				if( timer_WaitToShowMore > 0 && ShowButtonEventPaths.Count == 0 )
				{
					// Stops a timer left from an earlier start, so only one countdown can call
					// back.
					if( timer != null ){
						timer.stop();
					}
					timer = new Castle.Utilities.SimpleMainThreadTimer(timer_WaitToShowMore, ShowMoreButton);
					timer.start();
				}
				else if( ShowButtonEventPaths.Count > 0 )
				{
					for( int i = 0; i < ShowButtonEventPaths.Count; i++ )
					{
						// Paths that resolve to null are skipped and can never reveal the button.
						ObservableEventBase evt = ShowButtonEventPaths[i].resolve(new ObservableEventPathResolverDel(widget.Unit.ObservableEventPathResolverDel));
						if( evt != null ){
							evt.onFire += ShowMoreButtonFromEvent;
						}
					}
				}else{
					ShowMoreButton();
				}
			}
			else
			{
				if( ShowButtonEventPaths.Count > 0 )
				{
					for( int i = 0; i < ShowButtonEventPaths.Count; i++ )
					{
						ObservableEventBase evt = ShowButtonEventPaths[i].resolve(new ObservableEventPathResolverDel(widget.Unit.ObservableEventPathResolverDel));
						if( evt != null ){
							// Each resolved event reveals the content once; the handler unhooks
							// itself from every path.
							evt.onFire -= ShowContentFromEvent;
							evt.onFire += ShowContentFromEvent;
						}
					}
				}
				else if( timer_WaitToShowMore > 0 )
				{
					if( timer != null ){
						timer.stop();
					}
					timer = new Castle.Utilities.SimpleMainThreadTimer(timer_WaitToShowMore, showContent);
					timer.start();
				}
				else
				{
					showContent();
				}
			}
		}
		
		private void ShowContentFromEvent(ObservableEventBase e){
			for( int i = 0; i < ShowButtonEventPaths.Count; i++ )
			{
				ObservableEventBase evt = ShowButtonEventPaths[i].resolve(new ObservableEventPathResolverDel(parentWidget.Unit.ObservableEventPathResolverDel));
				if( evt != null ){
					evt.onFire -= ShowContentFromEvent;
				}
			}
			showContent();
		}
		
		/// <summary>
		/// Runs on the first event from any path. Unhooking every path keeps later events from
		/// restarting the delay or hooking the click handler a second time.
		/// </summary>
		protected void ShowMoreButtonFromEvent(ObservableEventBase e){
			for( int i = 0; i < ShowButtonEventPaths.Count; i++ )
			{
				ObservableEventBase evt = ShowButtonEventPaths[i].resolve(new ObservableEventPathResolverDel(parentWidget.Unit.ObservableEventPathResolverDel));
				if( evt != null ){
					evt.onFire -= ShowMoreButtonFromEvent;
				}
			}
			if( timer_WaitToShowMore > 0 ){
				if( timer != null ){
					timer.stop();
				}
				timer = new Castle.Utilities.SimpleMainThreadTimer(timer_WaitToShowMore, ShowMoreButton);
				timer.start();
			}else{
				ShowMoreButton();
			}
		}
		
		#region iContainer implementation
		[XmlIgnore]
		public IList<Widget> Widgets{
			// Sets Container on each read, so widgets put straight into the list still point back
			// to this stage.
			get{ 
				foreach(Widget w in widgets){
					w.Container = this; 
				}
				return widgets; 
			}
			set{ 
				// Replaces the contents rather than the list reference, adopting each given widget
				// in order.
				widgets.Clear();
				foreach(Widget w in value){ 
					widgets.Add(w);
					w.Container = this; 
				} 
			}
		}
		
		#endregion
		
		#region iContainerChild
		[XmlIgnore]
		public iContainer Container{ get{ return container; } set{ container = value; } }
		[XmlIgnore]
		public Type ContainerType{ get{return typeof(ClickMoreWidget);} }
		[XmlIgnore]
		public int ContainerXMLParent{ get{return 2;} }//points toward widget xml block
		#endregion
		
		#region iLayoutContainedObject implementation
		[XmlIgnore]
		public iLayoutContainer LayoutContainer{ get{ return layoutContainer; } set{ layoutContainer = value; } }
		[XmlIgnore]
		public int LayoutContainerXMLParent{ get{return 6;} } //points toward layout block
		[XmlIgnore]
		public Type LayoutContainerType{ get{return typeof(ContainerModel);} }
		#endregion
		/// <summary>
		/// moreButton must be a cuiButton, or the cast throws InvalidCastException. OnStageMoreShow
		/// fires only after the click handler is attached.
		/// </summary>
		public void ShowMoreButton(){
			if( moreButton != null ){
				moreButton.Show = true;
				moreButton.update();
				((cuiButton)moreButton).onReleaseDelegate += HandleMoreButtonClickDelegate;
				OnStageMoreShow.fire(this);
			}
		}
		/// <summary>
		/// Detaches itself before revealing, so one click reveals once; a later ShowMoreButton
		/// attaches it again.
		/// </summary>
		private void HandleMoreButtonClickDelegate(cuiButton sender){
			((cuiButton)moreButton).onReleaseDelegate -= HandleMoreButtonClickDelegate;
			showContent();
		}
		[XmlIgnore]
		public ObservableEvent<ClickMoreStage> OnStageMoreShow = new ObservableEvent<ClickMoreStage>();
	}
}
