/*
 * Builds and runs a single multiple-choice question. At edit time Generate_AnswerRows reads a
 * style sheet of named window templates and assembles a question label, a radio-button group and
 * one answer row per answer metric, collecting every created text into etcText. At run time start
 * resolves the stored module data and the answer button paths, restores earlier choices, hooks the
 * submit button and locks or unlocks the groups. Each selection change becomes a per-button bool
 * list, fired through OnAnswered and OnAnswerCheck, and OnSubmit fires when the submit button is
 * released. Lock and explanation states are kept in fields and only pushed to windows once the
 * widget has started.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;

namespace CyleTia.Widgets
{
    using System.Xml.Serialization;
	
    [XmlTypeAttribute("CyleTia.Widgets.QuestionAnswerWidget_v2")]
    public class QuestionAnswerWidget_v2 : PopUpWidget_v2, GeneratedLayout, ISubmitableWidget
	{
		/// <summary>
		/// Holds the rubric ID, answer metric paths, correct answer indices and chosen answers that
		/// generation and ApplyData read.
		/// </summary>
		public QuestionAnswerData_v2 data = new QuestionAnswerData_v2();
        public dtTextAlias ResponseAlias = new dtTextAlias();
        public dtTextAlias CorrectTally = new dtTextAlias();
        public dtTextAlias IncorrectTally = new dtTextAlias();

        [Castle.Serialization.Attribute("EditorHide","",null)]
        public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/MultipleChoice/ListStyle_Blue.xml";

		// differentiated attempt modes
		[System.Xml.Serialization.XmlType("CyleTia.QuestionAnswerWidget_v2.Mode")]
		public enum Mode
		{
			RetryUntilCorrect = 0,
			SingleAttempt = 1,
			Locked = 2		      // answers are locked
		}
		/// <summary>
		/// Only Locked is acted on in this class: start turns it into LockAnswers = true.
		/// </summary>
		public Mode mode = 0;

		[System.Xml.Serialization.XmlType("CyleTia.QuestionAnswerWidget_v2.Style")]
		public enum Style
		{
			AnswerRows = 0,
			AnswerColumns = 1
		}

        /// <summary>
        /// Filled by ApplyData in the same order as data.answerMetricValues; an entry is null when
        /// its path does not resolve, and the loops here check for that.
        /// </summary>
        [XmlIgnoreAttribute]
        public List<cuiRadioButton> buttons = new List<cuiRadioButton>();
        /// <summary>
        /// Distinct groups owning the buttons above; resetButtons clears the selection of each one.
        /// </summary>
        [XmlIgnoreAttribute]
        public List<cuiRadioButtonGroupInterface> buttonGroups = new List<cuiRadioButtonGroupInterface>();

        [Castle.Serialization.Attribute("EditorHide","",null)]
        public Style style = 0;
		public cuiRadioButtonGroup.SelectionOptions SelectionOption;

		public ObjectPath ModuleDataObjectPath = new ObjectPath();
        [XmlIgnoreAttribute]
		public QuestionAnswerModuleData moduleData;

        /// <summary>
        /// Picks which stored revision ApplyModuleData reads; -1 or any index outside Revisions
        /// falls back to CurrentText.
        /// </summary>
        [Castle.Serialization.Attribute("EditorHide","",null)]
        public int ModuleDataRevisionIndex = -1;
		
		private QuestionAnswerController_v2 controller;
		[XmlIgnoreAttribute]
		public QuestionAnswerController_v2 Controller { get{return controller;} }
		
		/// <summary>
		/// Fired with the widget, the number of the button that changed (-1 after resetButtons) and
		/// one bool per entry in buttons telling whether it is down.
		/// </summary>
		[XmlIgnoreAttribute]
		public Castle.Generics.ObservableEvent<QuestionAnswerWidget_v2,int,List<bool>> OnAnswered = new Castle.Generics.ObservableEvent<QuestionAnswerWidget_v2, int, List<bool>>();
		[XmlIgnoreAttribute]
		public Castle.Generics.ObservableEvent<QuestionAnswerWidget_v2> OnSubmit = new Castle.Generics.ObservableEvent<QuestionAnswerWidget_v2>();
		[XmlIgnoreAttribute]
		public Castle.Generics.ObservableEvent<Widget> Retry_IncorrectAttempt = new Castle.Generics.ObservableEvent<Widget>();
		[XmlIgnoreAttribute]
		public Castle.Generics.ObservableEvent<Widget> OnIncorrect = new Castle.Generics.ObservableEvent<Widget>();
		[XmlIgnoreAttribute]
		public Castle.Generics.ObservableEvent<Widget> OnCorrect = new Castle.Generics.ObservableEvent<Widget>();
		
		public delegate void QuestionAnswerWidgetEvent(QuestionAnswerWidget_v2 sender);
		public delegate void QuestionAnswerWidgetQuestionEvent(QuestionAnswerWidget_v2 sender, int answer, List<bool> selected);
		
		public event QuestionAnswerWidgetQuestionEvent OnAnswerCheck;
		
		public WindowPath submitButtonPath = new WindowPath();

        private bool showSubmitButton;
        private cuiButton submitButton;
        private bool lockAnswers;

        [Castle.Serialization.Attribute("EditorHelpText","Delay showing the explanations for X seconds after the submit button is fired", null)]
        public float Delay_ShowExplanations_Sec = 0;
        /// <summary>
        /// Pending delayed call to apply_ShowExplanations; Animate_ShowExplanations stops any
        /// earlier one before starting a new one.
        /// </summary>
        protected Castle.Utilities.SimpleMainThreadTimer Delay_ShowExplanations_Timer;

        private bool showExplanations;

        #region Constructor
        public QuestionAnswerWidget_v2()
        {

        }
        #endregion

        #region Methods
		/// <summary>
		/// Only Style.AnswerRows yields a layout; any other style returns false with wdt null and
		/// both text lists empty.
		/// </summary>
		public bool CleanGenerate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
            wdt = null;
			switch (style)
			{
				case Style.AnswerRows:
					return Generate_AnswerRows(out wdt, out mainText, out etcText);	
			}
			return false;
		}
		
		/// <summary>
		/// Dispatches on style to the matching generator; Style.AnswerColumns has no branch and
		/// falls through to return false.
		/// </summary>
		public bool Generate(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();
            wdt = null;
			switch (style)
			{
				case Style.AnswerRows:
					return Generate_AnswerRows(out wdt, out mainText, out etcText);	
			}
			return false;
		}
		
		public bool Generate_AnswerRows(out cuiWindowDataType wdt, out List<dtTextInterface> mainText, out List<dtTextInterface> etcText)
		{
			mainText = new List<dtTextInterface>();
			etcText = new List<dtTextInterface>();

            // Templates are looked up by window name in the style sheet; a name missing from the
            // file leaves its variable null.
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(StyleSheet);
			
			cuiWindowDataType AnswerBlock = null;
			cuiWindowDataType IncorrectExplanation = null;
			cuiWindowDataType CorrectExplanation = null;
			cuiWindowDataType QuestionBlock = null;
			
			foreach (cuiWindowDataType type in reader.getWindowsDataType())
			{
				if (type.Name == "AnswerBlock")
					AnswerBlock = type;
				if (type.Name == "IncorrectExplanation")
					IncorrectExplanation = type;
				if (type.Name == "CorrectExplanation")
					CorrectExplanation = type;
				if (type.Name == "QuestionBlock")
					QuestionBlock = type;				
			}
			
			// Root window filling its parent (relative size 1,1); its window data is what the
			// method hands back in wdt.
			cuiWindow TopWindow = cuiWindow.makeWindow(null,"Multichoice.TopWindow");
			TopWindow.RelativeSize = new Vector2f(1f,1f);
			float block_height = 1f;
			
			// Runs once, so one question block fills the full height (block_height 1) at position
			// 0.
			for (int i = 0; i < 1; i ++)
			{			
				cuiWindow Question = cuiFactory.make(QuestionBlock,TopWindow);
				Question.Name = "Question" + i.ToString();
				Question.RelativePos = new Vector2f(Question.RelativePos.x,i * block_height);
				Question.RelativeSize = new Vector2f(Question.RelativeSize.x,block_height);
				
				cuiLabel QuestionLabel = Question.getWindowByName("line1.cuiLabel") as cuiLabel;
				// Text IDs are built from the rubric ID, so rubric Q7 gives Q7.QuestionText with
				// placeholder text; the text goes into etcText, not mainText.
				QuestionLabel.Text = dtText.makeText(data.questionRubricID + ".QuestionText", "Question Text Here", false);
				etcText.Add(QuestionLabel.Text);
				
				cuiRadioButtonGroup MultipleChoice = cuiRadioButtonGroup.makeRadioButtonGroup(Question,data.questionRubricID,data.questionRubricID);
				// The group sits directly under the label and takes the rest of the height: a
				// label at y 0 with height 0.2 gives the group y 0.2 and height 0.8.
				MultipleChoice.RelativePos = new Vector2f(0f,QuestionLabel.RelativeSize.y);
				MultipleChoice.RelativeSize = new Vector2f(1f,1f - (QuestionLabel.RelativePos.y + QuestionLabel.RelativeSize.y));
				MultipleChoice.SelectionOption = SelectionOption;
				
				for (int j = 0; j < data.answerMetricValues.Count; j ++)
				{
					// Each answer metric names its answer window and seeds its text IDs, so metric
					// M gives M.AnswerText and either M.CorrectExplanation or
					// M.IncorrectExplanation.
					string metric = data.answerMetricValues[j];
					
					cuiWindow AnswerWindow = cuiFactory.make(AnswerBlock,MultipleChoice);
					AnswerWindow.Name = metric;
					
					cuiRadioButton AnswerButton = AnswerWindow.getWindowByName("Answer") as cuiRadioButton;
					AnswerButton.MessageText.RawValue = metric;
					
					cuiLabel ButtonLabel = AnswerButton.getWindowByName("Toggle.cuiLabel") as cuiLabel;					
					ButtonLabel.Text = dtText.makeText(AnswerWindow.Name + ".AnswerText", metric + " text here", false);
					etcText.Add(ButtonLabel.Text);
					
					// Correct answers are stored as index strings, so the third answer is correct
					// when correctAnswers contains "2"; it then gets the CorrectExplanation
					// template, otherwise IncorrectExplanation, and both are named Explanation so
					// apply_ShowExplanations can find them.
					if (data.correctAnswers.Contains(j.ToString()))
					{
						cuiWindow Explanation = cuiFactory.make(CorrectExplanation,AnswerButton);
						Explanation.Name = "Explanation";
						cuiLabel FeedBack = Explanation.getWindowByType<cuiLabel>();
						FeedBack.Text = dtText.makeText(AnswerWindow.Name + ".CorrectExplanation", metric + " correct explanation", false);
						etcText.Add(FeedBack.Text);
					}
					else
					{
						cuiWindow Explanation = cuiFactory.make(IncorrectExplanation,AnswerButton);
						Explanation.Name = "Explanation";
						cuiLabel FeedBack = Explanation.getWindowByType<cuiLabel>();
						FeedBack.Text = dtText.makeText(AnswerWindow.Name + ".IncorrectExplanation", metric + " incorrect explanation", false);
						etcText.Add(FeedBack.Text);
					}
					
					// Rows share the group's height evenly: with 4 answers each row is 0.25 high,
					// at y 0, 0.25, 0.5 and 0.75.
					AnswerWindow.RelativeSize = new Vector2f(AnswerWindow.RelativeSize.x, 1f / data.answerMetricValues.Count);
					AnswerWindow.RelativePos = new Vector2f(0, j * (1f / data.answerMetricValues.Count));
				}
				
				
			}
			wdt = TopWindow.getWindowData();
			return true;
		}

		/// <summary>
		/// Copies the chosen revision into data.chosenAnswer as a comma-joined string, so ["0","2"]
		/// becomes "0,2" and an empty revision gives an empty string; does nothing when no module
		/// data was resolved.
		/// </summary>
		public void ApplyModuleData()
		{
			if (moduleData != null)
			{
				List<string> revision = null;

				if (ModuleDataRevisionIndex >= 0 && ModuleDataRevisionIndex < moduleData.Revisions.Count)
				{
					revision = moduleData.Revisions[ModuleDataRevisionIndex];
				}
				else
				{
					revision = moduleData.CurrentText;
				}

				string chosenAnswer = string.Empty;

				if (revision.Count > 0)
				{
					for (int i = 0; i < revision.Count - 1; i ++)
					{
						chosenAnswer += revision[i] + ",";
					}
					chosenAnswer += revision[revision.Count - 1];
				}

				data.chosenAnswer = chosenAnswer;
			}
		}

		public void ApplyData()
		{
			// Each radio group first rescans its button windows so the buttons resolved below
			// belong to an up-to-date group.
			List<cuiRadioButtonGroup> RadioButtonGroups = TopWindow.Parent.getAllSubWindowsByType<cuiRadioButtonGroup>();
			for (int i = 0; i < RadioButtonGroups.Count; i ++)
			{
				RadioButtonGroups[i].findRadioButtonWindows();
			}
			
			buttons.Clear();
			for (int i = 0; i < data.answerMetricValues.Count; i ++)
			{
				// Resolves each answer path to its radio button, keeping the index so buttons[i]
				// lines up with answer i.
				data.answerMetricValues[i].resolve(Unit.WindowPathResolverDel);
				cuiRadioButton b = data.answerMetricValues[i].getWindow<cuiRadioButton>();
				buttons.Add(b);
			}
			
			buttonGroups.Clear();
			IList<string> answers = data.chosenAnswers;
			for (int i = 0; i < buttons.Count; i ++)
			{
				if (buttons[i] != null)
				{
					// Removing before adding keeps exactly one subscription when ApplyData runs
					// again on a later start.
					buttons[i].RadioButtonGroup.onButtonEvent -= HandleonButtonEvent;
					buttons[i].RadioButtonGroup.onButtonEvent += HandleonButtonEvent;
					
					// Pushes SelectionOption to the group; table groups use their own enum, so the
					// value is converted by member name.
					if (buttons[i].RadioButtonGroup is cuiRadioButtonGroup)
					{
						(buttons[i].RadioButtonGroup as cuiRadioButtonGroup).SelectionOption = SelectionOption;
					}
					else if (buttons[i].RadioButtonGroup is cuiRadioButtonTable)
					{
						(buttons[i].RadioButtonGroup as cuiRadioButtonTable).SelectionOption = (cuiRadioButtonTable.SelectionOptions)Enum.Parse(typeof(cuiRadioButtonTable.SelectionOptions), SelectionOption.ToString());
					}
					
					if ( ! buttonGroups.Contains(buttons[i].RadioButtonGroup))
					{
						buttonGroups.Add(buttons[i].RadioButtonGroup);
					}
				}
				else
				{
					Debug.LogError("QuestionAnswerWidget [" + name + "] Error. Path to Button[" + i + "] is invalid. Path [" + (string)data.answerMetricValues[i] + "]");
				}
				
				// Restores prior answers: a button whose index string is in data.chosenAnswers is
				// clicked and made its group's current selection.
				if (buttons[i] != null && answers.Contains(i.ToString()))
				{
					buttons[i].click(true);
					
					if (buttons[i].RadioButtonGroup != null)
					{
						buttons[i].RadioButtonGroup.CurrentSelection = buttons[i];
					}
				}
			}
		}
		
		/// <summary>
		/// Order matters: the controller is rebuilt, and module data is resolved and written into
		/// data.chosenAnswer before ApplyData builds buttons and selects answers; lock and
		/// explanation states are applied last, once the widget counts as started.
		/// </summary>
		public override void start()
		{
			base.start ();
			
			if (controller != null)
			{
				// A controller from an earlier start is disposed so only one stays bound to this
				// widget.
				controller.Dispose();
				controller = null;
			}
			
			controller = new QuestionAnswerController_v2(this);
			
			moduleData = ModuleDataObjectPath.resolve(Unit.ObjectPathResolverDel) as QuestionAnswerModuleData;

			ApplyModuleData();
			ApplyData();
			
			submitButton = submitButtonPath.resolve(Unit.WindowPathResolverDel) as cuiButton;
			if (submitButton != null)
			{	
				submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
				submitButton.onReleaseDelegate += HandleonReleaseDelegate;
				// The submit button's visibility follows ShowSubmitButton, and OnShow re-applies
				// it each time the button is shown.
				submitButton.Show = ShowSubmitButton;
				
				// reset your button's ShowSubmitButton on each unhide the question widget
				submitButton.onWindowShowTrue += OnShow;
			}
			
			if (mode == Mode.Locked)
			{
				LockAnswers = true;
			}
			
			apply_LockAnswers();
			apply_ShowExplanations();
		}
		
		/// <summary>
		/// Resets all choice buttons to unselected
		/// </summary>
		public void resetButtons()
		{
			for (int i = 0; i < buttonGroups.Count; i ++)
			{
				buttonGroups[i].CurrentSelection = null;
			}
			
			// Built after the selections are cleared, so it reports the state right after the
			// reset; the -1 marks that no single button triggered it.
			List<bool> selected = new List<bool>();
			for (int j = 0; j < buttons.Count; j ++)
			{
				selected.Add(buttons[j] != null && buttons[j].isDown());
			}
			
			if (OnAnswered != null)
			{
				OnAnswered.fire(this, -1, selected);
			}
		}
		
		
		/// <summary>
		/// Replaces whatever visibility the show request set with the ShowSubmitButton value.
		/// </summary>
		private void OnShow(cuiWindow sender)
		{
			sender.Show = ShowSubmitButton;
		}
		
		private void testClick(cuiButton sender)
		{
			Debug.Log(sender.Name + " : " + sender.State);
		}
		
		private void testRelease(cuiButton sender)
		{
			Debug.Log(sender.Name + " : " + sender.State);
		}
			
		/// <summary>
		/// A release of the resolved submit button fires OnSubmit; what submitting does is left to
		/// its subscribers.
		/// </summary>
		public void HandleonReleaseDelegate(cuiButton sender)
		{
			if (OnSubmit != null)
			{
				OnSubmit.fire(this);
			}
		}
		
		/// <summary>
		/// Builds a snapshot parallel to buttons (null buttons count as not down), then notifies
		/// both the observable OnAnswered and the plain OnAnswerCheck event with the group's button
		/// number.
		/// </summary>
		void HandleonButtonEvent (cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
		{
			List<bool> selected = new List<bool>();
			for (int j = 0; j < buttons.Count; j ++)
			{
				selected.Add(buttons[j] != null && buttons[j].isDown());
			}
			
			if (OnAnswered != null)
			{
				OnAnswered.fire(this, buttonNum, selected);
			}
			
			if (OnAnswerCheck != null)
			{
				OnAnswerCheck(this, buttonNum, selected);
			}
		}
        #endregion

        #region Properties
        [Castle.Serialization.Attribute("EditorHide","",null)]
        public bool ShowSubmitButton
		{
			get{return showSubmitButton;}
			set
			{
				// The value is stored even before the button is resolved; start pushes it to the
				// button once it is found.
				showSubmitButton = value;
				
				if (submitButton != null)
				{
					submitButton.Show = value;
				}
			}
		}
		/// <summary>
		/// Setting before start only stores the value; apply_LockAnswers returns early until
		/// IsStarted, and start calls it again.
		/// </summary>
		[Castle.Serialization.Attribute("EditorHide","",null)]
		public bool LockAnswers
		{
			get{return lockAnswers;}
			set{lockAnswers = value; apply_LockAnswers();}
		}
		
		private void apply_LockAnswers()
		{
			if (! IsStarted)
				return;
			
			// Gathers every radio group and table under the top window plus the groups of all
			// resolved answer buttons, so groups outside the top window are locked too.
			List<cuiRadioButtonGroupInterface> current = new List<cuiRadioButtonGroupInterface>();
			current.AddRange(TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>().Cast<cuiRadioButtonGroupInterface>());
			current.AddRange(TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>().Cast<cuiRadioButtonGroupInterface>());
			for (int j = 0; j < data.answerMetricValues.Count; j ++)
			{
				cuiRadioButton answerButton = data.answerMetricValues[j].getWindow<cuiRadioButton>();
				if (answerButton != null && ! current.Contains(answerButton.RadioButtonGroup))
				{
					current.Add(answerButton.RadioButtonGroup);
				}
			}
			if (current.Count > 0)
			{				
				for (int i = 0; i < current.Count; i ++)
				{
					cuiRadioButtonGroupInterface c = current[i];
					
					if (c is cuiRadioButtonGroup)
					{
						(c as cuiRadioButtonGroup).findRadioButtonWindows();
					}
					
					// Read-only groups lose the answer handler, so locked answers fire no
					// OnAnswered; editable groups get it back, removed first so it is never
					// doubled.
					c.ReadOnly = LockAnswers;
					
					if (c.ReadOnly)
					{
						c.onButtonEvent -= HandleonButtonEvent;
					}
					else
					{
						c.onButtonEvent -= HandleonButtonEvent;
						c.onButtonEvent += HandleonButtonEvent;
					}
				}
			}
			
			foreach (cuiRadioButtonTable c in TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>())
			{
				c.ReadOnly = LockAnswers;
			}
		}

        /// <summary>
		/// Indicates whether the explanations of the answers (radiobuttons) should be shown.
		/// They will be shown regardless of whether correct or not so ensure that 
		/// the question - quiz no longer needs to be open before applying this.
		/// </summary>
        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public bool ShowExplanations
        {
            get { return showExplanations; }
            set { showExplanations = value; apply_ShowExplanations(); }
        }

        public void Animate_ShowExplanations()
        {
            // The flag is set at once, but windows change only when the timer calls
            // apply_ShowExplanations after Delay_ShowExplanations_Sec seconds.
            showExplanations = true;

            if (Delay_ShowExplanations_Timer != null)
            {
                Delay_ShowExplanations_Timer.stop();
                Delay_ShowExplanations_Timer = null;
            }

            Delay_ShowExplanations_Timer = new SimpleMainThreadTimer(Delay_ShowExplanations_Sec, apply_ShowExplanations);
            Delay_ShowExplanations_Timer.start();
        }

		
        /// <summary>
        /// Shows an answer's Explanation window only while explanations are on and that button is
        /// depressed; every other explanation is hidden. Does nothing before start.
        /// </summary>
        public void apply_ShowExplanations()
        {
            if (!IsStarted)
                return;

            for (int i = 0; i < buttons.Count; i++)
            {
                cuiWindow explanationWindow = buttons[i] != null ? buttons[i].getWindowByName("Explanation") : null;
                if (explanationWindow != null)
                {
                    explanationWindow.Show = (showExplanations && (buttons[i].State == cuiButton.ButtonState.Depressed));
                }
            }
        }
        #endregion
    }		
}
