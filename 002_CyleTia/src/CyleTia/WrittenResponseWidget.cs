/*
 * A written-response widget that owns its layout through a LayoutModelBase and forwards layout
 * paths, text sources and the top window to it. It binds a text area and a submit button inside
 * that top window to an AssessmentData answer. start replaces the controller, rebinds the
 * TextField window and loads data.MetricValue into it. It then finds the submit button either by
 * name or by a path with an optional index, and applies the lock and submit-visibility settings
 * before base.start marks the widget started. Edits and submit presses copy the text into data and
 * raise OnText or OnSubmit. Generate and CleanGenerate build the top window from the Style file
 * and return empty text lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Layouts;

namespace CyleTia {
	[System.Xml.Serialization.XmlType("CyleTia.WrittenResponseWidget")]
	public class WrittenResponseWidget :
		Widget,
		GeneratedLayout,
		iAdditiveLayout,		//animated layouts that can come in the top window, 
		iLayoutContainedObject,	//layouts that can belong to a container (need XMLParent and XMLType)
		WidgetWithViews,
		iWrittenResponseWidget 
	{
		[System.Xml.Serialization.XmlType("CyleTia.WrittenResponseWidget.Mode")]
		public enum Mode{
			NoSubmit,
			SingleSubmit,
			SubmitAndRevise
		}
		private AssessmentData _data = new AssessmentData();
		public AssessmentData data
		{
			get{
				return _data;
			}
			set{
				_data=value;
			}
		}
		public string Style="BookEditor/Resources/Layouts/Widgets/WrittenResponse/CaseStyle.xml";
		private Mode _mode;
		public Mode mode{
			get{
				return _mode;
			}
			set{
				_mode=value;
			}
		}
		public int NumberAllowableRevisions=1;
		
		public WrittenResponseWidget(){
		}
		protected event WrittenResponseWidgetQuestionEvent OnAnswered;
		public event WrittenResponseWidgetQuestionEvent OnAnswerCheck;
		public event WrittenResponseWidgetEvent OnSubmit;
		public event WrittenResponseWidgetEvent OnText;
		private LayoutModelBase layout = new LayoutModelBase();
		/// <summary>
		/// The owned layout's finalizer does nothing, so Dispose must be called to tear the layout
		/// down.
		/// </summary>
		public virtual void Dispose(){
			layout.Dispose();
		}
		
		/// <summary>
		/// Hides Widget.Done, so listeners on this field fire only when accessed through this type;
		/// setDone fires both this one and the base one.
		/// </summary>
		[XmlIgnore]
		public new readonly Castle.Generics.ObservableEvent<Widget> Done = new Castle.Generics.ObservableEvent<Widget>();
		
		[XmlIgnore]
		public cuiWindow TopWindow{
			get{
				return layout.TopWindow;
			}
		}
		[XmlIgnore]
		public System.Collections.Generic.IList<cuiWindow> TopWindows{
			get{
				// Builds a new one-item list on every call, so changes to the list don't reach the
				// widget.
				return new System.Collections.Generic.List<cuiWindow>(){TopWindow};
			}
		}
		[XmlIgnore]
		public System.Collections.Generic.IList<LayoutModel> Views{
			get{
				// The widget lists itself as its only view.
				System.Collections.Generic.List<LayoutModel> views = new System.Collections.Generic.List<LayoutModel>(){this};
				return views;
			}
		}
		[XmlIgnore]
		public bool IsLoaded{
			get{return layout.IsLoaded;}
		}
		
		[Castle.Serialization.Attribute("EditorHide")]
		public string LayoutPath{
			get{return layout.LayoutPath;}
			// Writes straight through to the owned layout; the widget keeps no copy.
			set{layout.LayoutPath=value;}
		}
		[Castle.Serialization.Attribute("EditorHide")]
		public string MainTextPath{
			get{return layout.MainTextPath;}
			set{layout.MainTextPath=value;}
		}
		[Castle.Serialization.Attribute("EditorHide")]
		public string EtcTextPath{
			get{return layout.EtcTextPath;}
			set{layout.EtcTextPath=value;}
		}
		[XmlIgnore]
		public dtSourceManager MainTextManager{
			get{return layout.MainTextManager;}
		}
		[XmlIgnore]
		public dtSourceManager EtcTextManager{
			get{return layout.EtcTextManager;}
		}
		public virtual void loadTextSource(){layout.loadTextSource();}
		/// <summary>
		/// These pass straight to the layout, which holds the text sources and their managers.
		/// </summary>
		public virtual void unloadTextSource(){layout.unloadTextSource();}
		
		public void destroyTopWindow(){
			layout.destroyTopWindow();
		}
		public void destroyTopWindows(){
			destroyTopWindow();
		}
		
		private iLayoutContainer layoutContainer;
		[System.Xml.Serialization.XmlIgnore]
		public iLayoutContainer LayoutContainer{
			get{
				return layoutContainer;
			}
			set{
				layoutContainer = value;
			}
		}
		
		[XmlIgnore]
		public int LayoutContainerXMLParent{
			get { return 4; }
		}
		[XmlIgnore]
		public System.Type LayoutContainerType{ 
			get { return typeof (ContainerModel); }
		}
		
		///***** WR Parameters
		public string submitButtonPath = string.Empty;
		
		[Castle.Serialization.Attribute("EditorHide")]
		public bool ShowSubmitButton {
			get{
				return showSubmitButton;
			}
			set{
				showSubmitButton = value;
				applyShowSubmit();
			}
		}
		private void applyShowSubmit(){
			if(submitButton != null){
				submitButton.Show = showSubmitButton;
			}
		}
		///***** WR Parameters
		private bool showSubmitButton;
		private cuiButton submitButton;
		[XmlIgnore]
		public cuiTextArea textArea{
			get{
				return _textArea;
			}
			set{
				_textArea=value;
			}
		}
		[Castle.Serialization.Attribute("EditorHide")]
		public bool LockAnswer {
			get{
				return lockAnswer;
			}
			set{
				lockAnswer = value;
				applyLockAnswer();
			}
		}
		private void applyLockAnswer(){
			if(textArea == null){return;}
			
			if(lockAnswer){
				textArea.onValueChange -= HandleOnText;
			}else{
				textArea.onValueChange -= HandleOnText;
				textArea.onValueChange += HandleOnText;
			}
			textArea.ReadOnly = lockAnswer;
		}
		
		private bool lockAnswer;
		cuiTextArea _textArea;
		private bool _isDone;
		[Castle.Serialization.Attribute("EditorHide")]
		public bool isDone {
			get{
				return _isDone;
			}
			set{
				_isDone=value;
			}
		}
		public void setDone(){
			isDone = true;
			Done.fire(this);
			base.Done.fire(this);
		}
		
		private WrittenResponseController controller;
		
		public override void start(){
			if(controller != null){
				controller.Dispose();
				controller = null;
			}
			controller = new WrittenResponseController(this);

			//deregister textfield control, if one is registered
			if(textArea != null){
				// Unhooking first means a previous text area stops updating data once start picks
				// the current window.
				textArea.onValueChange -= HandleOnText;
			}
			// The top window must contain a cuiTextArea named TextField; the lines below use it
			// directly.
			textArea = TopWindow.getWindowByName("TextField") as cuiTextArea;
			
			textArea.onValueChange -= HandleOnText;
			textArea.onValueChange += HandleOnText;
			
			// Every start overwrites the shown text with the stored answer.
			textArea.Text.RawValue = data.MetricValue;
			if(submitButtonPath == string.Empty){
				submitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
			}else{
				System.Collections.Generic.List<cuiButton> buttons = TopWindow.Parent.getAllSubWindowsByType<cuiButton>();
				System.Collections.Generic.List<cuiButton> foundButtons = new System.Collections.Generic.List<cuiButton>();
				
				// submitButtonPath has the form path#index, with slashes for the colons
				// getPathToParent returns. For example, "Panel/Submit#1" matches buttons at
				// "Panel:Submit" under the top window's parent and takes the second match. Without
				// a "#" part, the first match is used.
				string [] splitPath = submitButtonPath.Split('#');
				
				foundButtons = buttons.FindAll(delegate(cuiButton button) {
					return (string)button.getPathToParent(TopWindow.Parent) == splitPath[0].Replace('/',':');
				});
				if(foundButtons.Count > 0){
					submitButton=foundButtons[splitPath.Length>1?Convert.ToInt32(splitPath[1]):0];
				}
			}
			Debug.Log(submitButton);
			// If no button matched, the submit hookup and visibility are skipped.
			if(submitButton != null){
				Debug.Log("Found SubmitButton show: " +ShowSubmitButton);
				submitButton.onReleaseDelegate-=HandleonReleaseDelegate;
				submitButton.onReleaseDelegate+=HandleonReleaseDelegate;
				submitButton.Show = ShowSubmitButton;
			}
			applyLockAnswer();
			applyShowSubmit();
			// Runs last, so IsStarted turns true only after the controls are bound.
			base.start();
		}
		public void HandleonReleaseDelegate (cuiButton sender)
		{
			// Relies on start having bound textArea before the button is pressed.
			data.MetricValue = textArea.Value;
			if (OnSubmit != null)
				OnSubmit (this);
		}
		
		public void HandleOnText (string str)
		{
			data.MetricValue = textArea.Value;
			if (OnText != null)
				OnText (this);
		}
		
		/// <summary>
		/// Same as Generate: the layout comes only from Style and both text lists start empty.
		/// </summary>
		public bool CleanGenerate(out cuiWindowDataType wdt, out System.Collections.Generic.List<dtTextInterface> mainText, out System.Collections.Generic.List<dtTextInterface> etcText){
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(Style);
				wdt = reader.getTopWindowDataType();
				
				mainText = new System.Collections.Generic.List<dtTextInterface>();
				etcText = new System.Collections.Generic.List<dtTextInterface>();
				return true;
		}
		public bool Generate(out cuiWindowDataType wdt,out System.Collections.Generic.List<dtTextInterface> mainText,out System.Collections.Generic.List<dtTextInterface> etcText){
				cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
				reader.loadFromPath(Style);
				wdt = reader.getTopWindowDataType();
				
				mainText = new System.Collections.Generic.List<dtTextInterface>();
				etcText = new System.Collections.Generic.List<dtTextInterface>();
				return true;
		}
	}
}
