/*
 * A pop-up written-response widget that binds a text area and a submit button in its layout to an
 * AssessmentData answer. On start it loads the saved answer from module data resolved through
 * ModuleDataObjectPath. It takes a stored revision when ModuleDataRevisionIndex is in range and
 * the current text otherwise. It then replaces its controller, finds the text area and submit
 * button by path or by fixed window names, hooks their handlers, and applies the lock and
 * submit-visibility settings. Text edits and submit presses copy the text area's value into data
 * and raise OnText or OnSubmit. Generate and CleanGenerate both build the top window from the
 * Style layout file and return empty text lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{
	[System.Xml.Serialization.XmlType("CyleTia.Widgets.WrittenResponseWidget_v2")]
	public class WrittenResponseWidget_v2 :        	
		PopUpWidget_v2,			//animated layouts that can come in the top window, 
		iWrittenResponseWidget,
		GeneratedLayout,
		ISubmitableWidget
	{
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
		private WrittenResponseWidget.Mode _mode;
		public WrittenResponseWidget.Mode mode{
			get{
				return _mode;
			}
			set{
				_mode=value;
			}
		}
		public int NumberAllowableRevisions=1;
		
		[XmlIgnore]
		public new readonly Castle.Generics.ObservableEvent<Widget> Done = new Castle.Generics.ObservableEvent<Widget>();
		[XmlIgnore]
		public Castle.Generics.ObservableEvent<WrittenResponseWidget_v2> OnAnswered = new Castle.Generics.ObservableEvent<WrittenResponseWidget_v2>();
		
		public WrittenResponseWidget_v2(){
		}
		
		///***** WR Parameters
		public Castle.Generics.WindowPath submitButtonPath = new Castle.Generics.WindowPath();
		
		[Castle.Serialization.Attribute("EditorHide")]
		public bool ShowSubmitButton {
			get{
				return showSubmitButton;
			}
			set{
				showSubmitButton = value;
				// Takes effect at once if start has already found the button; before that the
				// value is only stored, and start applies it.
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
		public WrittenResponseModuleData moduleData;
		[XmlIgnore]
		public cuiTextArea textArea{
			get{
				return _textArea;
			}
			set{
				_textArea=value;
			}
		}
		public Castle.Generics.WindowPath textAreaPath = new Castle.Generics.WindowPath();
		public Castle.Generics.WindowPath mobileContextWindowPath = new Castle.Generics.WindowPath();
		public ObjectPath ModuleDataObjectPath = new ObjectPath();
		[Castle.Serialization.Attribute("EditorHide")]
		public int ModuleDataRevisionIndex = -1;
		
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
				// Locking unhooks HandleOnText so edits stop reaching data; unlocking removes
				// before adding so the handler is never attached twice.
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
			base.start ();
			
			moduleData = (ModuleDataObjectPath.resolve(Unit.ObjectPathResolverDel) as WrittenResponseModuleData);
			
			if(moduleData != null){
				// Example: with 3 stored revisions, index 2 loads Revisions[2], while -1 or 3
				// falls back to CurrentText.
				if(ModuleDataRevisionIndex >= 0 && ModuleDataRevisionIndex < moduleData.Revisions.Count){
					data.MetricValue = moduleData.Revisions[ModuleDataRevisionIndex];
				}else{
					data.MetricValue = moduleData.CurrentText;
				}
			}
			
			if(controller != null){
				controller.Dispose();
				controller = null;
			}
			controller = new WrittenResponseController(this);
			
			cuiTextArea localTextArea = null;
			// An empty textAreaPath skips resolution; a failed resolve also falls back to the
			// window named TextField in the top window.
			if(textAreaPath != string.Empty){
				localTextArea = textAreaPath.resolve(Unit.WindowPathResolverDel) as cuiTextArea;
			}
			if(localTextArea == null){
				localTextArea = TopWindow.getWindowByName("TextField") as cuiTextArea;
			}
			
			try{
				// When start runs again and finds the same text area, its text is not reset from
				// data.
				if(textArea != localTextArea){
					
					textArea = localTextArea;
					textArea.onValueChange -= HandleOnText;
					textArea.onValueChange += HandleOnText;
					
					Debug.Log ("textArea.Text.RawValue= data.MetricValue : "+textArea.Text.RawValue+" = "+data.MetricValue);
					textArea.Text.RawValue = data.MetricValue;
				}
			}catch(System.NullReferenceException nre){
				Debug.LogError(Name + " cannot find Textfield: " + textAreaPath + " Try setting textAreaPath\n" + nre.StackTrace.ToString());
			}
			if(textArea != null){
				if( mobileContextWindowPath != null && !string.IsNullOrEmpty(mobileContextWindowPath.str)){
					// This path is resolved from the top window's parent, not through Unit like
					// the other paths.
					textArea.ContextWindow = TopWindow.Parent.getWindowByPath(mobileContextWindowPath);
				}
				if(textArea.ContextWindow == null){
					Debug.LogError(Name + " has no ContextWindow. One will need to be added before releasing on mobile platforms. Try setting mobileContextWindowPath.");
				}
			}
			
			cuiButton localSubmitButton = null;
			if(submitButtonPath != string.Empty){
				localSubmitButton = submitButtonPath.resolve(Unit.WindowPathResolverDel) as cuiButton;
			}
			if(localSubmitButton == null){
				localSubmitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
			}
			
			try{
				// As with the text area, the button is rehooked and shown or hidden only when a
				// different one is found.
				if(submitButton != localSubmitButton){
					
					submitButton = localSubmitButton;
					
					submitButton.onReleaseDelegate-=HandleonReleaseDelegate;
					submitButton.onReleaseDelegate+=HandleonReleaseDelegate;
					submitButton.Show = ShowSubmitButton;
				}
			}catch(System.NullReferenceException nre){
				Debug.LogError(Name + " cannot find SubmitButton: " + submitButtonPath + " Try setting submitButtonPath\n" + nre.StackTrace.ToString());
			}
			
			
			// Runs after both controls are bound, so the lock and visibility settings reach the
			// controls just found.
			applyLockAnswer();
			applyShowSubmit();
		}
		
		public event WrittenResponseWidgetQuestionEvent OnAnswerCheck;
		public event WrittenResponseWidgetEvent OnSubmit;
		public event WrittenResponseWidgetEvent OnText;
		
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
