using Castle;
using Castle.Generics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Widgets
{
	/// <summary>
	/// MultiSubmitableWidget, takes a list of SubmitableWidgetPaths which should resolve to
	/// Submitable Widgets. It waits for all widgets that it controls to to be correct, 
	/// at which point it fires the event OnAllCorrect
	/// </summary>
	[XmlType("CyleTia.Widgets.MultiSubmitableWidget")]
	public class MultiSubmitableWidget : Widget
	{
		/// <summary>
		/// Mode that the widget is in
		/// </summary>
		[System.Xml.Serialization.XmlType("CyleTia.MultiSubmitableWidget_v1.Mode")]
		public enum Mode
		{
			/// <summary>
			/// 
			/// This mode contains an object which aggregates on each of its widgets.
			/// 
			/// </summary>
			AggregateAnswers,
			/// <summary>
			/// 
			/// This mode sends a list of answer objects. 
			/// 
			/// </summary>
			SendAnswers_As_List,

			/// <summary>
			/// This mode sends all of its own datem as well as
			/// the data objects the widgets. If all the widgets are of the type
			/// iQuestionAnswerWidget and iWrittenResponseWidget, it will ask them for their rubric data objects
			/// and submit the aggregate to calling iServer.RespondToProxy_AssetData.
			/// 
			/// The widget must be a widget that sends an aggregate rubric data
			/// (and be the only rubric data sender 
			/// </summary>
			SendIndividualAnswers,

			Number_Attempts_UntilAllCorrect,

			Number_Correct
		}

		[XmlIgnore]
		public Castle.Generics.ObservableEvent<MultiSubmitableWidget> OnAllCorrect = new ObservableEvent<MultiSubmitableWidget>();

		public Mode mode;

		/// <summary>
		/// Just holds paths to the submitable widgets
		/// </summary>
		[XmlArray("widgetPaths")]
		[XmlArrayItem("Path")]
		public List<ObjectPath> widgetPaths = new List<ObjectPath>();

		/// <summary>
		/// All widgets start as false. When an OnCorrect event is fired on a widget,
		/// it sets it correct value to true
		/// </summary>
		protected Dictionary<Widget, bool> CorrectList = new Dictionary<Widget, bool>();


		[XmlIgnore]
		public List<ISubmitableWidget> widgets = new List<ISubmitableWidget>();

		/// <summary>
		/// The path to the submit button
		/// </summary>
		public WindowPath SubmitButtonPath = new WindowPath();

		public ConditionalEvent ShowSubmitEvent = new ConditionalEvent(false);

		public dtTextAlias CorrectTally = new dtTextAlias();

		public dtTextAlias IncorrectTally = new dtTextAlias();

		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public ObservableEvent OnSubmit = new ObservableEvent();

		/// <summary>
		/// The assessment data used for this multisubmitable widget
		/// </summary>
		public AssessmentData RubricData = new AssessmentData();

		/// <summary>
		///  Controller for the multisubmitable widget
		/// </summary>
		private MultiSubmitableController controller;



		public MultiSubmitableWidget() { }

		public override void start()
		{
			base.start();

			List<ObservableEventPathObject> observablesEvents =
				new List<ObservableEventPathObject>();


			// Loop through each of the widget paths, resolve them to widgets,
			// and create entries in the dectionary of the widgets
			for (int i = 0; i < this.widgetPaths.Count; i++)
			{

				// A path that fails to resolve or a mode conflict is logged and skipped, so one
				// bad entry never stops the remaining paths from being processed.
				try
				{
					// Try resolving the path into a widget
					var res = widgetPaths[i].resolve(Unit.ObjectPathResolverDel);
					var submitableWidget = res as ISubmitableWidget;

					if (submitableWidget != null)
					{
						//if widget no already in list, add the widget
						if (!widgets.Contains(submitableWidget))
						{
							// The widget is added before the mode check, so a DragNDrop or
							// WrittenResponse widget stays in the list even when AggregateAnswers
							// makes this throw.
							widgets.Add(submitableWidget);
							//throw execption because the widget support is only in one aggregate mode right now
							if(widgets.Exists( w =>  w.GetType() == typeof(iDragNDropWidget) || w.GetType() == typeof(iWrittenResponseWidget)))
							{
								if (mode == Mode.AggregateAnswers)  throw new ModeException();
							}
							
							// Only QuestionAnswerWidget_v2 entries join CorrectList; other
							// submitable widgets are held in the list but never count towards
							// OnAllCorrect.
							if (submitableWidget is QuestionAnswerWidget_v2)
							{
								QuestionAnswerWidget_v2 qaw = (QuestionAnswerWidget_v2)submitableWidget;
								this.CorrectList[qaw] = false;
								// Subscribed once per distinct widget, because the Contains check
								// above skips duplicate paths; two paths to the same widget still
								// give one entry.
								qaw.OnCorrect += new Castle.Generics.SenderDelegate<Widget>(test_allCorrectEvents);
							}
						}
					}

				}
				catch (Exception e)
				{
					//if a widget not of a known type is trying to be owned,
					//it outputs an message saying to reassign it values.
					if(e.GetType() == typeof(ModeException))
					{
						Debug.LogError("DragNDropWidgets and WrittenResponseWidgets are presently only capable of sending its own data. Change your mode to SendIndividualAnswers"); 

					}
					else
						Debug.LogError(
						"Whao haus! MultiSubmitableWidget only works with QuestionAnswerWidget_v2s, WrittenResponseWidget_v2s, and DragNDropWidgets_v2. Reassign yer widget.");
				}




			}

			// start can run more than once; the old controller is disposed first so two
			// controllers never act on this widget at the same time.
			if (controller != null)
			{
				controller.Dispose();
				controller = null;
			}

			controller = new MultiSubmitableController(this);
			// Runs after the paths are resolved so a ShowSubmitButton value set earlier reaches
			// the button window once it exists.
			applyShowSubmitButton();
		}

		/// <summary>
		/// Marks the sender correct and fires OnAllCorrect whenever every tracked widget is true.
		/// With three tracked widgets, it fires only on the third distinct OnCorrect, and again on
		/// any later OnCorrect.
		/// </summary>
		private void test_allCorrectEvents(Widget sender)
		{
			this.CorrectList[sender] = true;

			bool result = true;


			// An empty CorrectList leaves result true, but this handler only runs from a tracked
			// widget's OnCorrect, so that case never fires.
			foreach (var val in this.CorrectList.Values)
			{
				result &= val;

			}

			if (result)
			{
				this.fire_AllCorrectConditionalEvent();
			}

		}

		private void fire_AllCorrectConditionalEvent()
		{
			Debug.Log("AllCorrectConditionalEventFire() " + this.OnAllCorrect);
			if (this.OnAllCorrect != null)
				this.OnAllCorrect.fire(this);
		}

		public override void Dispose()
		{
			base.Dispose();

			if (controller != null)
			{
				controller.Dispose();
				controller = null;
			}


		}





		ObjectPathResolverDel del;
		bool _ShowSubmitButton;
		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public bool ShowSubmitButton
		{
			get {
				return _ShowSubmitButton;
			}
			set {
				_ShowSubmitButton = value;
				applyShowSubmitButton();
			}
		}


		void applyShowSubmitButton ()
		{
			// Setting ShowSubmitButton before the path is resolved only stores the value; it is
			// applied on the next call here.
			if (SubmitButtonPath != null && SubmitButtonPath.IsResolved && SubmitButtonPath.Window != null) {
				SubmitButtonPath.Window.Show = _ShowSubmitButton;
			}
		}

	}


	/// <summary>
	/// Thrown inside start only to pick the mode-specific error message in its catch block.
	/// </summary>
	class ModeException : Exception
	{
		public ModeException() { }
	}
}
