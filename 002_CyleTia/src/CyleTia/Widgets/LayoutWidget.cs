/*
 * A Widget whose layout state lives in a LayoutModelBase: TopWindow, IsLoaded, the layout and text
 * paths and the text managers all forward to that model. The model's OnLoadUI event calls the
 * virtual loadUI hook, so subclasses build their UI after each load. For code that handles
 * templatable layouts, the widget presents itself as one view with one top window. Dispose
 * releases the model.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using Castle.Layouts;


///A LayoutWidget is a widget which manages a layout.
namespace CyleTia.Widgets
{
	[XmlType("CyleTia.Widgets.LayoutWidget")]
	public class LayoutWidget : Widget, TemplatableLayout, WidgetWithViews
	{		
		private iLayoutContainer layoutContainer;
		
		[XmlIgnore]
		public IList<cuiWindow> TopWindows{ get{ return new List<cuiWindow>{TopWindow};}}
		
		[XmlIgnore]
		public IList<LayoutModel> Views{ get{ var models = new List<LayoutModel>{this}; return models;}}
		
		/// <summary>
		/// Defaults are not serialized; they are fixed here or set by code.
		/// </summary>
		string defaultLayout = "BookEditor/Resources/Layouts/Widgets/LayoutWidget/LayoutWidget.xml";
		[XmlIgnore]
		public string DefaultLayout{ get{ return defaultLayout; } set{ defaultLayout = value; } }
		
		string defaultMainText = "$Project_DefaultPageMainText";
		[XmlIgnore]
		public string DefaultMainText{ get{ return defaultMainText; } set{ defaultMainText = value; } } 
		
		string defaultEtcText = "$Project_DefaultPageEtcText";
		[XmlIgnore]
		public string DefaultEtcText{ get{ return defaultEtcText; } set{ defaultEtcText = value; } }
		
		
		/// <summary>
		/// Owned by the widget; LayoutPath, MainTextPath and EtcTextPath are serialized through it,
		/// while the other forwarded members are XmlIgnore.
		/// </summary>
		LayoutModelBase layout = new LayoutModelBase();
		[XmlIgnore]
		public cuiWindow TopWindow { get { return layout.TopWindow; } }
		[XmlIgnore]
		public bool IsLoaded { get { return layout.IsLoaded; } }
		[Castle.Serialization.Attribute("EditorHide", "")]
		public string LayoutPath { get { return layout.LayoutPath; } set { layout.LayoutPath = value; } }
		[Castle.Serialization.Attribute("EditorHide", "")]
		public string MainTextPath { get { return layout.MainTextPath; } set { layout.MainTextPath = value; } }
		[Castle.Serialization.Attribute("EditorHide", "")]
		public string EtcTextPath { get { return layout.EtcTextPath; } set { layout.EtcTextPath = value; } }
		[XmlIgnore]
		public Castle.dtSourceManager MainTextManager { get { return layout.MainTextManager; } }
		[XmlIgnore]
		public Castle.dtSourceManager EtcTextManager { get { return layout.EtcTextManager; } }
		
		
		public LayoutWidget() {
			// Subscribed once in the constructor, so loadUI runs on every load of the model.
			layout.OnLoadUI += _loadUI;
		}
		public override void Dispose()
		{
			layout.Dispose();
		}
		public void destroyTopWindow() { layout.destroyTopWindow(); }
		public void destroyTopWindows() { layout.destroyTopWindow(); }
		public virtual void loadTextSource() { layout.loadTextSource(); }
		public virtual void unloadTextSource() { layout.unloadTextSource(); }

		/// <summary>
		/// Empty by default; a subclass overrides it to add UI after the layout loads.
		/// </summary>
		protected virtual void loadUI() { }
		private void _loadUI(Castle.Layouts.LayoutModel sender) { loadUI(); }
		
		[XmlIgnore]
		public iLayoutContainer LayoutContainer { get { return layoutContainer; } set { layoutContainer = value; } }
		[XmlIgnore]
		public int LayoutContainerXMLParent { get { return 4; } }
		[XmlIgnore]
		public System.Type LayoutContainerType { get { return typeof(ContainerModel); } }
		
		public override void start ()
		{
			base.start();
		}
	}
}
