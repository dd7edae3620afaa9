/*
 * Defines the base widget model and an abstract container of widgets, both serializable to XML. A
 * new Widget takes its runtime type name as Name and a fresh GUID as UID. Its start method marks
 * it started, and subclasses build on the virtual hooks. The container keeps its widgets in a
 * public list and can filter them by exact type. On end it detaches the top windows of widgets
 * with views from their parents and then ends each widget in list order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using Castle;

namespace CyleTia{
	[System.Xml.Serialization.XmlType("CyleTia.Widget")]	
	public class Widget :
		IWidget,				//the base class for widgets, gives certain necessary models
		Castle.Serialization.iSerializable,	//widget can be serialized
		iContainedObject,		//widget model can belong to a container
		PathUtilityFindable		//allows UID and name to be reference in an ObjectPath or IObjectPath 
		{
		
		public Widget(){
			name = GetType().Name;
			// Every construction gets a new GUID, so two widgets built the same way still have
			// different UIDs unless UID is set afterwards.
			generateGUID();
		}
		
		public virtual void Dispose() {
		}
		
		protected string uid = string.Empty;
		[XmlAttribute]
		public virtual string UID{
			get{return uid;}
			set{uid=value;}	
		}
		protected string name = string.Empty;
		[XmlAttribute]
		public virtual string Name{
			get{return name;}
			set{name=value;}	
		}
		public virtual void generateGUID(){
			UID = System.Guid.NewGuid().ToString();
		}
		
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<Widget> Done = new Castle.Generics.ObservableEvent<Widget>();

		private bool isStarted;
		protected bool IsStarted{
			get{return isStarted;}
		}
		public virtual void doneLoading(){
		}
		public virtual void start(){
			isStarted = true;
		}
		
		public virtual void end(){
		}
		/// <summary>
		/// Looks the event up through PathUtility relative to this widget's Unit.
		/// </summary>
		public Castle.Generics.ObservableEventBase ObservableEventPathResolverDel(string path){
			return PathUtility.getEvent(path, Unit);
		}
		
		private UnitModel unit;
		[XmlIgnore]
		public virtual UnitModel Unit{
			get{
				return unit;
			}
			set{
				unit = value;
			}
		}
		
		private iContainer container;
		[XmlIgnore]
		public iContainer Container{
			get{
				return container;
			}
			set{
				container = value;
			}
		}
		[XmlIgnore]
		public System.Type ContainerType{ 
			get { return typeof (UnitModel); }
		}
		[XmlIgnore]
		public int ContainerXMLParent{
			get { return 2; }
		}			
	}
	public abstract class WidgetContainerBase : iWidgetContainer, Castle.Serialization.iSerializable {
		//collection of widgets, gives utility methods for  
		[XmlArray("Widgets")]
		[XmlArrayItem("Widget",typeof(Widget))]
		public List<Widget> widgets = new List<Widget>();
		[System.Xml.Serialization.XmlIgnore]
		public IList<Widget> iwidgets{ get{ return widgets; } }
		[System.Xml.Serialization.XmlIgnore]
		public List<Widget> Widgets{ get{ return widgets; } set{ widgets = value; } }
		
		private List<Widget> tempWidgets;	
		public List<T> GetAllWidgetsOfType <T>() where T: Widget
		{
			// Matches the exact type only, so subclasses of T are left out; tempWidgets is
			// overwritten on every call.
			tempWidgets = widgets.FindAll(delegate(Widget w){return w.GetType () == typeof(T);});
			List<T> widgetList = new List<T> ();
			for (int i=0; i<tempWidgets.Count; i++){
				widgetList.Add ((T)tempWidgets[i]);
			}
			return widgetList;
		}
		
		public abstract void start(cuiWindow parent);
		public virtual void end(){
			for(int i=0;i<Widgets.Count;i++){
				if(widgets[i] is WidgetWithViews){
					// A widget's top windows lose their parent before that widget's own end runs.
					foreach(cuiWindow tw in ((WidgetWithViews)widgets[i]).TopWindows){
						tw.Parent = null;
					}
				}
				widgets[i].end();
			}			
		}
	}
}
