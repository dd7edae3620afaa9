/*
 * Builds and runs a multiple-choice quiz panel. Generate_AnswerRows reads window templates from an
 * XML style sheet and builds one block per question: a radio button group with one row per answer
 * and an explanation label under each answer. Layout state such as paths, top window and text
 * managers is held by a LayoutModelBase. Once the layout is loaded, start wires every radio group
 * and the submit button to handlers, restores saved selections, and applies the lock, explanation
 * and submit-button flags. Selections go through HandleonButtonEvent into MultipleChoiceData and
 * out through OnAnswered, and the submit button raises OnSubmit.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace CyleTia
{
	using System;
	using Castle;
	using Castle.Layouts;
	using Castle.Units;

	#region Class Header
	/// <summary>
	/// Multiple choice widgets use radio button groups to allow the selection of one answer per question
	/// </summary>

	[XmlType("CyleTia.MultipleChoiceWidget")]
	public class MultipleChoiceWidget :
	Widget,
	GeneratedLayout,
	iLayoutContainedObject,
	WidgetWithViews
	{
		#endregion


		public enum Mode
		{
			SingleAttempt
		}

		/// <summary>
		/// The question IDs here double as radio group names and text key prefixes, and the answer
		/// values double as answer window names and button message text.
		/// </summary>
		public MultipleChoiceData data = new MultipleChoiceData();
		public MultipleChoiceWidget.Mode mode;
		public MultipleChoiceWidget.Style style;
		/// <summary>
		/// Loaded by Generate_AnswerRows, which looks for windows named QuestionBlock, AnswerBlock,
		/// CorrectExplanation and IncorrectExplanation in it.
		/// </summary>
		public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/MultipleChoice/ListStyle_Blue.xml";

		public bool mutuallyExclusiveAnswers;



		/// <summary>
		/// Every layout member below forwards to this object, so its TopWindow is the tree that
		/// start and the apply_ methods walk.
		/// </summary>
		private LayoutModelBase layout = new LayoutModelBase();

		private MultipleChoiceController controller;


		#region construct

		public MultipleChoiceWidget() { }

		#endregion



		#region LayoutModel

		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string LayoutPath
		{
			get { return this.layout.LayoutPath; }
			set { this.layout.LayoutPath = value; }
		}


		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string MainTextPath
		{
			get { return this.layout.MainTextPath; }
			set { this.layout.MainTextPath = value; }
		}

		[Castle.Serialization.Attribute("EditorHide", "", null)]
		public string EtcTextPath
		{
			get { return this.layout.EtcTextPath; }
			set { this.layout.EtcTextPath = value; }
		}

		[XmlIgnore]
		public cuiWindow TopWindow
		{
			get
			{
				return this.layout.TopWindow;
			}
		}

		[XmlIgnore]
		public dtSourceManager MainTextManager
		{
			get
			{
				return this.layout.MainTextManager;
			}
		}

		[XmlIgnore]
		public dtSourceManager EtcTextManager
		{
			get
			{
				return this.layout.EtcTextManager;
			}
		}

		[XmlIgnore]
		public bool IsLoaded
		{
			get
			{
				return this.layout.IsLoaded;
			}
		}

		public override void Dispose()
		{
			this.layout.Dispose();
		}

		public virtual void loadTextSource()
		{
			this.layout.loadTextSource();
		}

		public virtual void unloadTextSource()
		{
			this.layout.unloadTextSource();
		}

		public void destroyTopWindow()
		{
			this.layout.destroyTopWindow();
		}

		#endregion


		#region WidgetWithViews
		/// <summary>
		/// This method is used to give this widget the ability to override the LayoutModel's
		/// default simple method of removing TopWindows
		/// 
		/// This method is used by Widget Containers that can hold more than one of this type
		/// of widget. These containers can effectively dispose of and recreate widgets
		/// after an edit to them.
		/// </summary>
		public void destroyTopWindows()
		{
			// There is a single view, so this uses the same single-window teardown as
			// destroyTopWindow.
			this.layout.destroyTopWindow();
		}


		/// <summary>
		/// Builds a fresh one-item list on each read, so changing the returned list does not change
		/// the widget.
		/// </summary>
		[XmlIgnore]
		public IList<cuiWindow> TopWindows { get { return new List<cuiWindow> { TopWindow }; } }

		[XmlIgnore]
		public IList<LayoutModel> Views
		{
			get
			{
				// The widget itself is its only view.
				var l = new List<LayoutModel>() { this };
				return l;
			}
		}
		#endregion


		/// <summary>
		/// Needs a loaded layout: TopWindow must exist and hold a cuiButton named SubmitButton,
		/// otherwise the cast gives null and setting Show on it throws.
		/// </summary>
		public override void start()
		{
			base.start();

			// start can run more than once, so the previous controller is disposed before a new
			// one is bound to this widget.
			if (this.controller != null)
			{
				this.controller.Dispose();
				this.controller = null;
			}

			this.controller = new MultipleChoiceController(this);

			List<cuiRadioButtonGroup> rbgs = TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>();
			foreach (cuiRadioButtonGroup rbg in rbgs)
			{
				Debug.Log("subscribe to : " + rbg.Name);
				// Each group rescans its buttons first. Removing the handler before adding it
				// keeps a repeated start from subscribing it twice.
				rbg.findRadioButtonWindows();
				rbg.release();
				rbg.onButtonEvent -= HandleonButtonEvent;
				rbg.onButtonEvent += HandleonButtonEvent;
			}

			this.submitButton = TopWindow.getWindowByName("SubmitButton") as cuiButton;
			// Hidden first; apply_ShowSubmitButton below then restores the visibility stored in
			// ShowSubmitButton.
			this.submitButton.Show = false;
			this.submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
			this.submitButton.onReleaseDelegate += HandleonReleaseDelegate;

			// The flags may have been set before the layout loaded, when the apply_ methods had
			// nothing to act on, so they are applied again here. Button states go first so that
			// the explanation pass sees the restored depressed buttons.
			this.apply_ButtonStates();
			this.apply_LockAnswers();
			this.apply_ShowExplanations();
			this.apply_ShowSubmitButton();
		}

		private void HandleonReleaseDelegate(cuiButton sender)
		{
			// Every release raises OnSubmit; nothing here checks whether all questions are
			// answered.
			if (OnSubmit != null)
				OnSubmit(this);

		}

		#region OnAnswered

		/// <summary>
		/// answer is an index into answerMetricValues, or -1 when the question's button was
		/// released.
		/// </summary>
		public delegate void MultipleChoiceWidgetQuestionEvent(
			MultipleChoiceWidget sender, int question, int answer);
		public event MultipleChoiceWidgetQuestionEvent OnAnswered;

		#endregion

		#region OnSubmit


		public delegate void MultipleChoiceWidgetEvent(
			MultipleChoiceWidget sender);
		public event MultipleChoiceWidgetEvent OnSubmit;

		private void HandleonButtonEvent(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
		{
			// The group's Name is the question's rubric ID, so its position in questionRubricIDs
			// is the question index. The button's message text is the answer value, which maps
			// back to its index. Example: with IDs [q1,q2] and values [A,B,C], pressing C in group
			// q2 stores chosenAnswers[1] = 2.
			var questionIndex = data.questionRubricIDs.IndexOf(sender.Name);
			if (button.State == cuiButton.ButtonState.Depressed)
			{
				data.setChosenAnswer(questionIndex, data.answerMetricValues.IndexOf(button.MessageText.Value));
			}
			else
			{
				// Any state other than depressed clears the answer to -1.
				data.removeChosenAnswer(questionIndex);
			}

			// Raised both on selection and on clearing. The data is updated first, so handlers
			// read the new value.
			if (OnAnswered != null)
				OnAnswered(this, data.questionRubricIDs.IndexOf(sender.Name), data.chosenAnswers[questionIndex]);

		}
		#endregion

		/// <summary>
		/// Resets the outputs, then dispatches on style. Only AnswerRows has a generator, so
		/// AnswerColumns returns false with wdt null and empty text lists.
		/// </summary>
		public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			wdt = null;

			switch (this.style)
			{
				case Style.AnswerRows:
					return Generate_AnswerRows(out wdt, out mainText, out etcText);


				default:
					return false;
			}
		}

		/// <summary>
		/// Generates window and text objects
		/// </summary>
		/// <param name="wdt">The window (and its children) structure to load</param>
		/// <param name="mainText">References to all the "main" text objects, which will be given the require formatting (FormatedString)</param>
		/// <param name="etcText">References to all the "etc" text objects, which will be given the require formatting (FormattedString)</param>
		/// <returns>true if the style could be generated</returns>
		public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
			wdt = null;

			// Same dispatch as CleanGenerate: false for any style without a generator.
			switch (this.style)
			{
				case Style.AnswerRows:
					return Generate_AnswerRows(out wdt, out mainText, out etcText);


				default:
					return false;
			}
		}

		/// <summary>
		/// The different layout styles
		/// </summary>
		public enum Style
		{
			AnswerRows,
			AnswerColumns,
		}

		/// <summary>
		/// Copied onto each question's radio group during generation.
		/// </summary>
		public cuiRadioButtonGroup.SelectionOptions SelectionOption;


		public bool Generate_AnswerRows(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();

			cuiLayoutReader_XML lr = new cuiLayoutReader_XML();
			lr.loadFromPath(StyleSheet);


			cuiWindowDataType wdt_AnswerBlock = null;
			cuiWindowDataType wdt_IncorrectText = null;
			cuiWindowDataType wdt_CorrectText = null;
			cuiWindowDataType wdt_QuestionBlock = null;

			// Templates are matched by name. A repeated name keeps the last match, and a name that
			// is not found leaves its template null.
			List<cuiWindowDataType> wdts = lr.getWindowsDataType();
			foreach (cuiWindowDataType cwdt in wdts)
			{
				if (cwdt.Name == "AnswerBlock")
				{
					wdt_AnswerBlock = cwdt;
				}
				if (cwdt.Name == "IncorrectExplanation")
				{
					wdt_IncorrectText = cwdt;
				}
				if (cwdt.Name == "CorrectExplanation")
				{
					wdt_CorrectText = cwdt;
				}
				if (cwdt.Name == "QuestionBlock")
				{
					wdt_QuestionBlock = cwdt;

				}
			}

			cuiWindow tw = cuiWindow.makeWindow(null, "Multichoice.TopWindow");
			tw.RelativeSize = new Vector2f(1.0f, 1.0f);

			// Question blocks split the top window's height evenly. Example: 4 questions give 0.25
			// each, so question 2 sits at y 0.5. With no questions the loop never runs.
			float questionHeight = 1.0f / data.questionRubricIDs.Count;



			for (int q = 0; q < data.questionRubricIDs.Count; q++)
			{

				cuiWindow questionWindow = cuiFactory.make(wdt_QuestionBlock, tw);
				questionWindow.Name = "Question" + q;
				questionWindow.RelativePos = new Vector2f(questionWindow.RelativePos.x, q * questionHeight);
				questionWindow.RelativeSize = new Vector2f(questionWindow.RelativeSize.x, questionHeight);

				cuiLabel questionText = (questionWindow.getWindowByName("line1.cuiLabel") as cuiLabel);
				// The text key is the rubric ID plus .QuestionText, with placeholder content.
				// Every generated text goes into etcText, and mainText stays empty.
				questionText.Text = dtText.makeText(data.questionRubricIDs[q] + ".QuestionText",
					"Question Text Here", false);

				etcText.Add(questionText.Text);

				// Naming the group with the rubric ID is what lets HandleonButtonEvent and
				// apply_ButtonStates find the question again.
				cuiRadioButtonGroup rbg = cuiRadioButtonGroup.makeRadioButtonGroup(questionWindow, data.questionRubricIDs[q], data.questionRubricIDs[q]);

				// Sits right below the label and fills the rest of the block: a label at y 0 with
				// height 0.2 gives a group at y 0.2 with height 0.8.
				rbg.RelativePos = new Vector2f(0.0f,
					questionText.RelativeSize.y);

				rbg.RelativeSize = new Vector2f(1.0f, 1.0f - (questionText.RelativePos.y + questionText.RelativeSize.y));

				rbg.SelectionOption = this.SelectionOption;

				for (int a = 0; a < data.answerMetricValues.Count; a++)
				{

					String answerValue = data.answerMetricValues[a];

					cuiWindow answerWindow = cuiFactory.make(wdt_AnswerBlock, rbg);
					// The window name and the button message text both hold the answer value. The
					// answer text key is built from that value alone, so the same value gives the
					// same key in every question.
					answerWindow.Name = answerValue;

					cuiRadioButton ansButton = (answerWindow.getWindowByName("Answer") as cuiRadioButton);
					ansButton.MessageText.RawValue = answerValue;


					cuiLabel answerText = (ansButton.getWindowByName("Toggle.cuiLabel") as cuiLabel);
					answerText.Text = dtText.makeText(answerWindow.Name + ".AnswerText", answerValue + " text here", false);
					etcText.Add(answerText.Text);



					// Only the answer whose index equals correctAnswers[q] gets the
					// correct-explanation template; every other answer gets the incorrect one.
					// Both are named Explanation so that apply_ShowExplanations can find them
					// under the button.
					if (a == data.correctAnswers[q])
					{
						cuiWindow explanationCorrect = cuiFactory.make(wdt_CorrectText, ansButton);
						explanationCorrect.Name = "Explanation";
						cuiLabel explanation = explanationCorrect.getWindowByType<cuiLabel>();

						explanation.Text = dtText.makeText(answerWindow.Name + ".CorrectExplanation", answerValue + " correct explanation", false);
						etcText.Add(explanation.Text);
					}
					else
					{
						cuiWindow explanationIncorrect = cuiFactory.make(wdt_IncorrectText, ansButton);
						explanationIncorrect.Name = "Explanation";
						cuiLabel explanation = explanationIncorrect.getWindowByType<cuiLabel>();

						explanation.Text = dtText.makeText(answerWindow.Name + ".IncorrectExplanation", answerValue + " incorrect explanation", false);
						etcText.Add(explanation.Text);
					}

					// Answers split the group height evenly: with 3 answers each row is 1/3 high,
					// and answer 1 starts near y 0.333. Multiplying a by 1.0f makes the division
					// floating point.
					answerWindow.RelativeSize = new Vector2f(answerWindow.RelativeSize.x, 1.0f / data.answerMetricValues.Count);
					answerWindow.RelativePos = new Vector2f(0.0f, a * 1.0f / data.answerMetricValues.Count);

				}




			}

			// The live window tree is turned into window data for the caller to load.
			wdt = tw.getWindowData();

			return true;
		}

		bool showSubmitButton;
		cuiButton submitButton;
		public bool ShowSubmitButton
		{
			get
			{
				return showSubmitButton;
			}
			set
			{
				showSubmitButton = value;
				apply_ShowSubmitButton();
			}
		}
		/// <summary>
		/// submitButton is only assigned in start, so before then the setter just stores the flag.
		/// </summary>
		void apply_ShowSubmitButton()
		{
			if (submitButton != null)
			{
				submitButton.Show = showSubmitButton;
			}
		}

		bool lockAnswers;
		public bool LockAnswers
		{
			get
			{
				return lockAnswers;
			}
			set
			{
				lockAnswers = value;
				apply_LockAnswers();
			}
		}

		void apply_LockAnswers()
		{
			// Before loading, only the flag is kept; start applies it again.
			if (!IsLoaded)
				return;

			List<cuiRadioButtonGroup> rbgs = TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>();
			foreach (cuiRadioButtonGroup rbg in rbgs)
				rbg.ReadOnly = LockAnswers;

		}

		bool showExplanations;
		public bool ShowExplanations
		{
			get
			{
				return showExplanations;
			}
			set
			{
				showExplanations = value;
				apply_ShowExplanations();
			}
		}

		void apply_ShowExplanations()
		{
			if (!IsLoaded)
				return;


			// Only depressed buttons are changed; explanations of unselected answers keep whatever
			// visibility they already had.
			List<cuiRadioButton> buttons = TopWindow.getAllSubWindowsByType<cuiRadioButton>();
			foreach (cuiRadioButton anyButton in buttons)
			{
				if (anyButton.State == cuiButton.ButtonState.Depressed)
				{
					cuiWindow w = anyButton.getWindowByName("Explanation");
					if (w != null)
						w.Show = showExplanations;
				}
			}


		}

		void apply_ButtonStates()
		{
			// Each rubric ID must name a radio group in TopWindow. For each question, this clicks
			// the button whose answer value maps to the stored index.
			for (int a = 0; a < data.questionRubricIDs.Count; a++)
			{
				cuiRadioButtonGroup rbgQ = TopWindow.getWindowByName(data.questionRubricIDs[a]) as cuiRadioButtonGroup;
				List<cuiRadioButton> rbgAs = rbgQ.RadioButtonWindows;
				foreach (cuiRadioButton rbgA in rbgAs)
				{
					if (data.answerMetricValues.IndexOf(rbgA.MessageText.Value) == data.chosenAnswers[a])
					{
						rbgA.click(false);
					}
				}


			}
		}


		iLayoutContainer layoutContainer;

		/// <summary>
		/// Parent layout container
		/// </summary>
		[XmlIgnore]
		public iLayoutContainer LayoutContainer { get { return layoutContainer; } set { layoutContainer = value; } }

		/// <summary>
		/// Specifies the index of the parent into an xml layout file
		/// dictionary
		/// </summary>
		[XmlIgnore]
		public int LayoutContainerXMLParent
		{
			get
			{
				return 4;
			}
		}

		[XmlIgnore]
		public Type LayoutContainerType
		{
			get {
				return typeof(ContainerModel);
			}
		}


	}
}
