/*
 * A multiple-choice question widget that can build its own window layout from a style sheet. Once
 * started, it also wires itself to the radio buttons of whatever layout is loaded. Layout paths,
 * text sources and the top window are all held by a LayoutModelBase, and the LayoutModel members
 * simply forward to it. start() recreates the controller, subscribes to radio-button groups or
 * tables, and rebuilds the answer button list from data.answerMetricValues. It then restores
 * chosen answers, hooks the submit button and reapplies locking and explanation visibility. Button
 * presses become OnAnswered and OnAnswerCheck calls carrying a per-answer selection list, and
 * releasing the submit button raises OnSubmit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Castle;
using CyleTia;
using Castle.Serialization;
using Castle.Generics;
using Castle.Layouts;
using Castle.Units;

namespace CyleTia
{
    [XmlTypeAttribute("CyleTia.QuestionAnswerWidget")]
    public class QuestionAnswerWidget : Widget, LayoutModel, GeneratedLayout, TemplatableLayout, WidgetWithViews
    {
        /// <summary>
        /// Answer entries, the chosen and correct answers and the question rubric id come from
        /// here. Chosen and correct answers are stored as answer indexes in string form, so they
        /// are matched with Contains(i.ToString()).
        /// </summary>
        public QuestionAnswerData data = new QuestionAnswerData();

        /// <summary>
        /// style sheet
        /// </summary>
        public string StyleSheet = "BookEditor/Resources/Layouts/Widgets/MultipleChoice/ListStyle_Blue.xml";

        public bool mutuallyExclusiveAnswers;

        /// <summary>
        /// this mode dictates the behavior once the user submits his/her answer.
        /// </summary>
        public Mode mode;
        [System.Xml.Serialization.XmlType("CyleTia.QuestionAnswerWidget.Mode")]
        public enum Mode
        {
            RetryUntilCorrect,      // in this mode, the quesiton will reset itself if the user answers incorrectly so that the user can try again.
            SingleAttempt           // once a user answers in this mode, the widget goes into read-only mode.
        }

        /// <summary>
        /// Only AnswerRows is handled by Generate and CleanGenerate; any other style makes them
        /// return false with wdt null and empty text lists.
        /// </summary>
        public Style style;
        [System.Xml.Serialization.XmlType("CyleTia.QuestionAnswerWidget.Style")]
        public enum Style
        {
            AnswerRows, AnswerColumns
        }

        /// <summary>
        /// Copied onto every radio-button group in start. For tables it is converted by member
        /// name, so each value needs a same-named member in cuiRadioButtonTable.SelectionOptions or
        /// Enum.Parse throws.
        /// </summary>
        public cuiRadioButtonGroup.SelectionOptions SelectionOption;

        /// <summary>
        /// Recreated on every start; it receives the OnAnswered delegate field by reference.
        /// </summary>
        QuestionAnswerController controller;

        [XmlIgnoreAttribute]
        public List<cuiRadioButton> buttons = new List<cuiRadioButton>();

        /// <summary>
        /// Kept separately so a value set before start, while submitButton is still null, is
        /// applied once start finds the button.
        /// </summary>
        bool showSubmitButton;
        cuiButton submitButton;

        bool lockAnswers;

        bool showExplanations;

        /// <summary>
        /// Backing model for TopWindow, IsLoaded, the path properties, text managers and disposal.
        /// </summary>
        LayoutModelBase layout = new LayoutModelBase();

        string defaultLayout = "BookEditor/Resources/Layouts/Widgets/LayoutWidget/LayoutWidget.xml";

        string defaultMainText = "$Project_DefaultPageMainText";
        string defaultEtcText = "$Project_DefaultPageEtcText";

        [XmlIgnoreAttribute]
        public cuiWindow TopWindow
        {
            get
            {
                return layout.TopWindow;
            }
        }

        [XmlIgnoreAttribute]
        public bool IsLoaded
        {
            get { return layout.IsLoaded; }
        }

        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public string LayoutPath
        {
            get { return layout.LayoutPath; }
            set { layout.LayoutPath = value; }
        }

        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public string MainTextPath
        {
            get { return layout.MainTextPath; }
            set { layout.MainTextPath = value; }
        }

        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public string EtcTextPath
        {
            get { return layout.EtcTextPath; }
            set { layout.EtcTextPath = value; }
        }

        [XmlIgnoreAttribute]
        public dtSourceManager MainTextManager
        { get { return layout.MainTextManager; } }

        [XmlIgnoreAttribute]
        public dtSourceManager EtcTextManager
        { get { return layout.EtcTextManager; } }

        public virtual void Dispose()
        {
            layout.Dispose();
        }

        public virtual void loadTextSource()
        {
            layout.loadTextSource();
        }

        public virtual void unloadTextSource()
        {
            layout.unloadTextSource();
        }

        public void destroyTopWindow()
        {
            layout.destroyTopWindow();
        }

        /// <summary>
        /// Forwards to the same single-window call as destroyTopWindow, since this widget has only
        /// one top window.
        /// </summary>
        public void destroyTopWindows()
        {
            layout.destroyTopWindow();
        }

        [XmlIgnoreAttribute]
        public IList<cuiWindow> TopWindows
        {
            // Builds a new one-element list on each call; callers get no live view of the layout.
            get { return new List<cuiWindow> { TopWindow }; }
        }

        [XmlIgnoreAttribute]
        public IList<LayoutModel> Views
        {
            // The widget is its own and only view.
            get { List<LayoutModel> lst = new List<LayoutModel> { this }; return lst; }
        }

        [XmlIgnoreAttribute]
        public string DefaultLayout
        {
            get { return defaultLayout; }
            set { defaultLayout = value; }
        }

        [XmlIgnoreAttribute]
        public string DefaultMainText
        {
            get { return defaultMainText; }
            set { defaultMainText = value; }
        }

        [XmlIgnoreAttribute]
        public string DefaultEtcText
        {
            get { return defaultEtcText; }
            set { defaultEtcText = value; }
        }

        public override void start()
        {
            base.start();

            // The old controller is disposed before a new one is made, so repeated starts do not
            // leave a previous controller alive.
            if (controller != null)
            {
                controller.Dispose();
                controller = null;
            }
            controller = new QuestionAnswerController(this, ref OnAnswered);

            // Radio-button groups take precedence; tables are searched only when the layout has no
            // group at all.
            List<cuiRadioButtonGroup> xxx = TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>();
            if (xxx.Count > 0)
            {
                for (int i = 0; i < xxx.Count; i++)
                {
                    var group = xxx[i];
                    group.findRadioButtonWindows();
                    // Removing before adding keeps exactly one subscription even when start runs
                    // more than once.
                    group.onButtonEvent -= HandleonButtonEvent;
                    group.onButtonEvent += HandleonButtonEvent;

                    group.SelectionOption = SelectionOption;
                }
            }
            else
            {
                List<cuiRadioButtonTable> table = TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>();
                foreach(cuiRadioButtonTable etable in table)
                {
                    etable.onButtonEvent -= HandleonButtonEvent;
                    etable.onButtonEvent += HandleonButtonEvent;
                    // Both enums are matched by name, e.g. a value named Single becomes
                    // cuiRadioButtonTable.SelectionOptions.Single.
                    etable.SelectionOption = (cuiRadioButtonTable.SelectionOptions)Enum.Parse(typeof(cuiRadioButtonTable.SelectionOptions), SelectionOption.ToString());
                }
            }

            List<cuiButton> all_buttons = TopWindow.getAllSubWindowsByType<cuiButton>();

            List<cuiButton> found = new List<cuiButton>();

            buttons.Clear();

            for (int i = 0; i < data.answerMetricValues.Count; i++)
            {
                // Each entry has the form "path#n". The slash-separated path is turned into colon
                // form to compare with getPathToParent, and n picks among the buttons sharing that
                // path. For example, "Question0/Answers#2" takes the third button whose path is
                // "Question0:Answers". An entry needs the '#', at least n+1 matches and a radio
                // button at that position, or this line or the next throws.
                string[] split = data.answerMetricValues[i].Split('#');
                found = all_buttons.FindAll(candidate => candidate.getPathToParent(TopWindow) == split[0].Replace('/', ':'));
                cuiRadioButton button = (cuiRadioButton)found[Convert.ToInt32(split[1])];

                buttons.Add(button);

                // Restores a saved selection without user input, and also sets the group's current
                // selection so the group agrees with the pressed button.
                if (button != null && data.chosenAnswers.Contains(i.ToString()))
                {
                    button.click(false);

                    if (button.RadioButtonGroup != null)
                    {
                        button.RadioButtonGroup.CurrentSelection = button;
                    }
                }
            }
            // Uses the same "path#n" format as answer entries, but the index is read only when at
            // least one button matches, so an unmatched path leaves submitButton unset.
            string[] submitButtonSplit = submitButtonPath.Split('#');
            found = all_buttons.FindAll(button => button.getPathToParent(TopWindow) == submitButtonSplit[0].Replace('/', ':'));
            if (found.Count > 0)
            {
                submitButton = found[Convert.ToInt32(submitButtonSplit[1])];
                submitButton.onReleaseDelegate -= HandleonReleaseDelegate;
                submitButton.onReleaseDelegate += HandleonReleaseDelegate;
                submitButton.Show = ShowSubmitButton;
            }

            // Run after all buttons are wired so lock state and explanation visibility reflect the
            // restored selections.
            apply_LockAnswers();

            apply_ShowExplanations();
        }

        public void HandleonReleaseDelegate(cuiButton sender)
        {
            if (OnSubmit != null)
            {
                OnSubmit(this);
            }
        }

        /// <summary>
        /// Builds a selection list parallel to buttons, e.g. three answers with the second pressed
        /// gives [false, true, false]. OnAnswered receives the pressed button's index in buttons,
        /// or -1 if it is not listed, while OnAnswerCheck receives the group's own button number.
        /// </summary>
        void HandleonButtonEvent(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
        {
            List<bool> isSelected = new List<bool>();

            for (int i = 0; i < buttons.Count; i++)
            {
                isSelected.Add(buttons[i].isDown());               
            }

            if (OnAnswered != null)
            {
                OnAnswered(this, buttons.IndexOf(button), isSelected);
            }

            if (OnAnswerCheck !=null)
            {
                OnAnswerCheck(this, buttonNum, isSelected);
            }
        }

        public delegate void QuestionAnswerWidgetEvent(QuestionAnswerWidget sender);

        public delegate void QuestionAnswerWidgetQuestionEvent(QuestionAnswerWidget sender, int answer, List<bool> selected);

        [XmlIgnoreAttribute]
        public ObservableEvent<Widget> Retry_IncorrectAttempt = new ObservableEvent<Widget>();

        /// <summary>
        /// Protected so that outside code subscribes through OnAnswerCheck; the controller gets
        /// this field by reference in start.
        /// </summary>
        protected event QuestionAnswerWidgetQuestionEvent OnAnswered;

        /// <summary>
        /// Serialized with the widget; start resolves it the same way as answer entries.
        /// </summary>
        public string submitButtonPath = string.Empty;

        public event QuestionAnswerWidgetQuestionEvent OnAnswerCheck;

        public event QuestionAnswerWidgetEvent OnSubmit;

        #region Generate

        /// <summary>
        /// Currently performs exactly the same generation as Generate.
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

        /// <summary>
        /// Builds the window tree for one question from the style sheet and returns its serialized
        /// window data. Every created text goes into etcText, so mainText is always returned empty.
        /// </summary>
        public bool Generate_AnswerRows(
            out cuiWindowDataType wdt,
            out List<dtTextInterface> mainText,
            out List<dtTextInterface> etcText
            )
        {
            mainText = new List<dtTextInterface>();
            etcText = new List<dtTextInterface>();

            // load the style sheet.
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromPath(StyleSheet, null);

            cuiWindowDataType answerBlockData = null;
            cuiWindowDataType incorrectExplanationData = null;
            cuiWindowDataType correctExplanationData = null;
            cuiWindowDataType questionBlockData = null;

            // attempt to grab each type of window data that we'll be using.
            foreach (cuiWindowDataType type in reader.getWindowsDataType())
            {
                if (type.Name == "AnswerBlock")
                {
                    answerBlockData = type;
                }
                else if (type.Name == "IncorrectExplanation")
                {
                    incorrectExplanationData = type;
                }
                else if (type.Name == "CorrectExplanation")
                {
                    correctExplanationData = type;
                }
                else if (type.Name == "QuestionBlock")
                {
                    questionBlockData = type;
                }
            }

            // this is our top window for this generated layout.
            cuiWindow top = cuiWindow.makeWindow(null, "Multichoice.TopWindow");
            // The generated top window fills its parent; child sizes below are fractions of it.
            top.RelativeSize = new Vector2f(1, 1);

            // now we're going to loop through the answers that the xml has given us.
            float size = 1;

            // for now, we only have supprt for 1 question per widget.
            for (int i = 0; i < 1; i++)
            {
                // generate the question block
                cuiWindow question = cuiFactory.make(questionBlockData, top);

                question.Name = "Question" + i.ToString();
                question.RelativePos = new Vector2f(
                    question.RelativePos.x,
                    i * size);

                question.RelativeSize = new Vector2f(
                    question.RelativeSize.x,
                    size);

                cuiLabel line1 = (question.getWindowByName("line1.cuiLabel") as cuiLabel);

                // Text ids are keyed by the rubric id, e.g. rubric "Q1" gives "Q1.QuestionText".
                line1.Text = dtText.makeText(data.questionRubricID + ".QuestionText", "Question Text Here", false);
                etcText.Add(line1.Text);

                // generate the section where questions are answered
                cuiRadioButtonGroup answerCollection = cuiRadioButtonGroup.makeRadioButtonGroup(
                    question,
                    data.questionRubricID,
                    data.questionRubricID);

                // The answer area starts below line1 and takes the remaining height, computed as 1
                // minus line1's bottom edge.
                answerCollection.RelativePos = new Vector2f(0, line1.RelativeSize.y);
                answerCollection.RelativeSize = new Vector2f(1, 1 - (line1.RelativePos.y + line1.RelativeSize.y));
                answerCollection.SelectionOption = SelectionOption;

                for (int ii = 0; ii < data.answerMetricValues.Count; ii++)
                {
                    string answerValue = data.answerMetricValues[ii];

                    // now add the answer
                    cuiWindow answer = cuiFactory.make(answerBlockData, answerCollection);
                    // The answer value names the answer window and is also used as its button's
                    // message text and as the prefix of its text ids.
                    answer.Name = answerValue;

                    cuiRadioButton answerButton = (answer.getWindowByName("Answer") as cuiRadioButton);
                    answerButton.MessageText.RawValue = answerValue;

                    cuiLabel answerText = (answerButton.getWindowByName("Toggle.cuiLabel") as cuiLabel);
                    answerText.Text = dtText.makeText(answer.Name + ".AnswerText", answerValue + " text here", false); 

                    etcText.Add(answerText.Text);

                    // Each answer gets exactly one child named "Explanation", correct or incorrect
                    // by index. apply_ShowExplanations later finds it by that name.
                    if (data.correctAnswers.Contains(ii.ToString()))
                    {
                        // add correct explanation
                        cuiWindow explanation = cuiFactory.make(correctExplanationData, answerButton);
                        explanation.Name = "Explanation";

                        cuiLabel explanationText = explanation.getWindowByType<cuiLabel>();
                        explanationText.Text = dtText.makeText(answer.Name + ".CorrectExplanation", answerValue + " correct explanation", false);

                        etcText.Add(explanationText.Text);
                    }
                    else
                    {
                        // add incorrect explanation
                        cuiWindow explanation = cuiFactory.make(incorrectExplanationData, answerButton);
                        explanation.Name = "Explanation";

                        cuiLabel explanationText = explanation.getWindowByType<cuiLabel>();
                        explanationText.Text = dtText.makeText(answer.Name + ".IncorrectExplanation", answerValue + " incorrect explanation", false);

                        etcText.Add(explanationText.Text);
                    }

                    // Answers split the area evenly: with four answers each is 0.25 high, at y 0,
                    // 0.25, 0.5 and 0.75. With no answers this loop does not run, so there is no
                    // division by zero.
                    answer.RelativeSize = new Vector2f(
                        answer.RelativeSize.x,
                        1.0f / data.answerMetricValues.Count);

                    answer.RelativePos = new Vector2f(
                        0,
                        ii * 1.0f / data.answerMetricValues.Count);
                }
            }

            // The window data is taken from the finished tree, so all sizes and names set above
            // are included.
            wdt = top.getWindowData();

            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Applies immediately when the submit button is already found; otherwise start applies the
        /// stored value.
        /// </summary>
        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public bool ShowSubmitButton
        {
            get { return showSubmitButton; }
            set
            {
                showSubmitButton = value;
                if (submitButton != null)
                {
                    submitButton.Show = value;
                }
            }
        }

        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public bool LockAnswers
        {
            get { return lockAnswers; }
            set
            {
                lockAnswers = value;
                
                apply_LockAnswers();
            }
        }

        /// <summary>
        /// Collects groups and tables through their shared interface, then sets ReadOnly on each
        /// and re-subscribes the button handler without duplicating it. Does nothing before the
        /// widget is started.
        /// </summary>
        void apply_LockAnswers()
        {
            if (!IsStarted)
            {
                return;
            }

            List<cuiRadioButtonGroupInterface> radioButtonCollection_toLock = new List<cuiRadioButtonGroupInterface>();

            radioButtonCollection_toLock.AddRange(TopWindow.getAllSubWindowsByType<cuiRadioButtonGroup>().Cast<cuiRadioButtonGroupInterface>());

            radioButtonCollection_toLock.AddRange(TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>().Cast<cuiRadioButtonGroupInterface>());

            if (radioButtonCollection_toLock.Count > 0)
            {
                foreach (cuiRadioButtonGroupInterface group in radioButtonCollection_toLock)
                {
                    if (group is cuiRadioButtonGroup)
                    {
                        ((cuiRadioButtonGroup)group).findRadioButtonWindows();
                    }

                    group.ReadOnly = LockAnswers;
                    group.onButtonEvent -= HandleonButtonEvent;
                    group.onButtonEvent += HandleonButtonEvent;
                }
            }

            List<cuiRadioButtonTable> tables = TopWindow.getAllSubWindowsByType<cuiRadioButtonTable>();

            foreach (cuiRadioButtonTable table in tables)
            {
                table.ReadOnly = LockAnswers;
            }
        }

        [Castle.Serialization.Attribute("EditorHide", "", null)]
        public bool ShowExplanations
        {
            get { return showExplanations; }
            set
            {
                showExplanations = value;

                apply_ShowExplanations();
            }
        }

        /// <summary>
        /// An explanation is shown only when explanations are enabled and its button is depressed,
        /// so unselected answers never show theirs. Buttons without an "Explanation" child are left
        /// alone.
        /// </summary>
        public void apply_ShowExplanations()
        {
            if (!IsStarted)
            {
                return;
            }

            List<cuiRadioButton> allButtons = TopWindow.getAllSubWindowsByType<cuiRadioButton>();

            foreach (cuiRadioButton button in allButtons)
            {
                cuiWindow explanation = button.getWindowByName("Explanation");

                if (explanation != null)
                {
                    explanation.Show = showExplanations && button.State == cuiButton.ButtonState.Depressed;
                }
            }

        }

        /// <summary>
        /// Set from outside and only stored and returned here.
        /// </summary>
        iLayoutContainer layoutContainer;
        [XmlIgnoreAttribute]
        public iLayoutContainer LayoutContainer
        {
            get
            {
                return layoutContainer;
            }
            set
            {
                layoutContainer = value;
            }
        }

        [XmlIgnoreAttribute]
        public int LayoutContainerXMLParent
        {
            get
            {
                return 4;
            }
        }

        [XmlIgnoreAttribute]
        public Type LayoutContainerType
        {
            get
            {
                return typeof(ContainerModel);
            }
        }

        #endregion
    }
}
