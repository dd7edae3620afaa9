/*
 * Runs a three-choice diagnosis page. Picking a radio button opens a written-hypothesis field
 * bound to the next DifferentialDiagnosis.HypothesisN text, and Submit appears once that text is
 * longer than five characters. On submit, the choice is matched against the texts of
 * DifferentialDiagnosis.Choices.3, .2 and .1. Choices.3 is graded Correct, locks the page and
 * completes toward Treatment.Page1. The other two are graded Incorrect, hide that choice and call
 * RequestSerialize. Public properties keep state in backing fields and push it to widgets once
 * they exist, so loadUI replays every field after the widget lookup.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Serialization;
using System.Collections.Generic;

public class DifferentialDiagnosisController : PageUIModel
{
	public delegate void DifferentialDiagnosisController_ButtonEvent( DifferentialDiagnosisController sender );

    private cuiWindow hypothesisTextField;
    private cuiButton submitHypothesis;
    private cuiButton checkAnswers;
    private cuiTextArea submitTextArea;

    /// <summary>
    /// Response panels; ShowResponse makes one visible and hides the other through correctShow and
    /// incorrectShow.
    /// </summary>
    private cuiWindow correctAnswer, incorrectAnswer;
    
    /// <summary>
    /// Texts mirrored by the choiceString and gradeString setters; they stay null until loadUI, so
    /// earlier sets only update the backing fields.
    /// </summary>
    private dtTextInterface myCurrentChoice;
    private dtTextInterface myGrade;

    public event DifferentialDiagnosisController_ButtonEvent submitButtonEvent;

    protected cuiRadioButtonTable radioButtons;
    protected cuiWindow outsideRadioTable;

    public dtTextAlias currentChoice = new dtTextAlias();
    public dtTextAlias grade = new dtTextAlias();
    public dtTextAlias hypothesis1 = new dtTextAlias();
    public dtTextAlias hypothesis2 = new dtTextAlias();
    public dtTextAlias hypothesis3 = new dtTextAlias();

    private string _choiceString;
    private string _gradeString;
    /// <summary>
    /// Visibility of each choice, indexed like RadioButtonWindows (0 to 2); it is created all-true
    /// by loadUI or the radioShows getter when null.
    /// </summary>
    private bool[] _radioShow;

    private bool _lockChoices = false;
    private bool _correctShow;
    private bool _incorrectShow;
    private string _responseUID;


    /// <summary>
    /// Submitted choices in order, with a repeat of the last entry not added again; its Count picks
    /// the next hypothesis slot and pairs entries with prefixes.
    /// </summary>
    [Attribute("EditorHide")]
    public List<string> orderOfChoices = new List<string>();
    /// <summary>
    /// Labels for the first three entries of orderOfChoices; SendHypothesisToSable writes no text
    /// once there are more than three choices.
    /// </summary>
    private string[] prefixes = new string[] { "First", "Second", "Third" };


    private string _currentHypothesis;

    private bool _showWrittenAnswerField;
    private bool _showSubmit;
    private bool _lockSubmitArea;

    /// <summary>
    /// Event id passed to cmManager.addEvent with each submitted summary.
    /// </summary>
    public string RubricID = "ICST.Hypothesis";

    //------------------------------------------------------------------------

	public override void start() {
		
        loadUI();
        
    }

    /// <summary>
    /// Finds widgets by name under TopWindow; each "as" cast leaves a field null if the window is
    /// not of that type, and the following member access then throws.
    /// </summary>
    void loadUI() {

        hypothesisTextField = TopWindow.getWindowByName("ExplainTextField");

        submitTextArea = hypothesisTextField.getWindowByName("TextField") as cuiTextArea;
        submitHypothesis = hypothesisTextField.getWindowByName("Button") as cuiButton;
        submitHypothesis.onClickDelegate += OnSubmit;

        radioButtons = TopWindow.getWindowByName("RadioGroup") as cuiRadioButtonTable;
        
        radioButtons.onButtonEvent += OnDiagnosisChoice;

        correctAnswer = TopWindow.getWindowByName("CorrectAnswer");
        incorrectAnswer = TopWindow.getWindowByName("IncorrectAnswer");

        myGrade = dtManager.getDTManager().getText("DifferentialDiagnosis.Choices.Grade");
        myCurrentChoice = dtManager.getDTManager().getText("DifferentialDiagnosis.Diagnosis");

        submitTextArea.ContextWindow = TopWindow.getWindowByName("MobileContextWindow");

        // Defaults all three choices to shown before the replay below, which ends by assigning
        // radioShows.
        if (_radioShow == null) _radioShow = new bool[] { true, true, true };
        // Each assignment re-runs its property setter so saved backing values reach the widgets
        // looked up above.
        choiceString = _choiceString;
        gradeString = gradeString;
        lockChoices = _lockChoices;
        correctShow = _correctShow;
        incorrectShow = _incorrectShow;
        responseUID = _responseUID;
        currentHypothesis = _currentHypothesis;
        ShowWrittenAnswerField = _showWrittenAnswerField;
        ShowSubmit = _showSubmit;
        LockSubmitArea = _lockSubmitArea;
        radioShows = _radioShow;
    }

	/// <summary>
	/// On a pick, opens the hypothesis field, records the choice, hides any earlier grade response
	/// and binds the next hypothesis slot through StoreHypothesis.
	/// </summary>
	void OnDiagnosisChoice(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum) {
	    Debug.Log(button.State);
        ShowWrittenAnswerField = true;
        choiceString = button.MessageText.RawValue;
        Debug.Log(choiceString);
        HideResponse();
        StoreHypothesis();
    }

    public string choiceString
    {
        get { return _choiceString; }
        // Mirrors the choice into myCurrentChoice and sets the radio button whose message text
        // equals it to Hover; the loop bound comes from _radioShow's length, which is three.
        set {
            _choiceString = value;

            if ( myCurrentChoice != null ) myCurrentChoice.RawValue = _choiceString;

            if (radioButtons == null) return;
            for (int i = 0; i < _radioShow.Length; i++)
            {
                if (((cuiButton)radioButtons.RadioButtonWindows[i]).MessageText.RawValue == _choiceString)
                    ((cuiButton)radioButtons.RadioButtonWindows[i]).State = cuiButton.ButtonState.Hover;
            }
        }
    }

    /// <summary>
    /// Hides Submit first; CheckSubmit shows it again once the next bound hypothesis text changes.
    /// With submits A then A, orderOfChoices is [A]; with A then B, it is [A, B].
    /// </summary>
    void OnSubmit(cuiButton sender)
    {
        Debug.Log("Submit!");
            ShowSubmit = false;

            if (orderOfChoices.Count == 0 || orderOfChoices[orderOfChoices.Count - 1] != choiceString)
            {
                orderOfChoices.Add(choiceString);
            }

            //correct
            if (choiceString == dtManager.getDTManager().getText("DifferentialDiagnosis.Choices.3").RawValue)
            {
                // A correct answer makes the radio table and text area read-only, sends the
                // summary and completes the page.
                gradeString = "Correct";
                ShowResponse(correctAnswer, "DifferentialDiagnosis.ParkinsonsReason");
                lockChoices = true;
                LockSubmitArea = true;
                SendHypothesisToSable();
                Completed(this, "Treatment.Page1");
            }
            //incorrect - schitz
            else if (choiceString == dtManager.getDTManager().getText("DifferentialDiagnosis.Choices.2").RawValue)
            {
                // The second radio button (index 1) belongs to Choices.2 and is hidden;
                // RequestSerialize is called here instead of Completed.
                gradeString = "Incorrect";
                ShowResponse(incorrectAnswer, "DifferentialDiagnosis.SchitzoReason");
                LockDownChoice(1);
                SendHypothesisToSable();
                RequestSerialize();
            }
            //incorrect - wilson
            else if (choiceString == dtManager.getDTManager().getText("DifferentialDiagnosis.Choices.1").RawValue)
            {
                // A choice that matches none of the three texts gets no grade, response or event
                // beyond the steps above.
                gradeString = "Incorrect";
                ShowResponse(incorrectAnswer, "DifferentialDiagnosis.WilsonReason");
                // Index 0 is the first radio button, the one for Choices.1.
                LockDownChoice(0);
                SendHypothesisToSable();
                RequestSerialize();
            }
    }

    public string gradeString
    {
        get { return _gradeString; }
        set {
            _gradeString = value;
            if ( myGrade != null ) myGrade.RawValue = value;
        }
    }

    /// <summary>
    /// Hides the wrong choice and records it, then locks the text area until the next pick, where
    /// StoreHypothesis unlocks it.
    /// </summary>
    void LockDownChoice(int choice)
    {
        radioButtons.RadioButtonWindows[choice].Show = false;
        radioShows[choice] = false;
        LockSubmitArea = true;
    }

    public bool[] radioShows
    {
        // When the table exists, live Show values are copied back into the array, so saved state
        // includes choices hidden by LockDownChoice.
        get {
            if (_radioShow == null)
                _radioShow = new bool[] { true, true, true };

            for (int i = 0; i < _radioShow.Length; i++)
            {
                if (radioButtons != null)
                    _radioShow[i] = radioButtons.RadioButtonWindows[i].Show;
            }

            return _radioShow;
        }
        set
        {
            // Pushes each flag to the matching radio window; the array must have no more entries
            // than RadioButtonWindows.
            _radioShow = value;
            if (radioButtons == null) return;
            for (int i = 0; i < _radioShow.Length; i++)
            {
                radioButtons.RadioButtonWindows[i].Show = _radioShow[i];
            }
        }
    }


    public bool lockChoices
    {
        get { return _lockChoices; }
        // Only true makes the table read-only; setting false stores the flag without clearing
        // ReadOnly.
        set
        {
            _lockChoices = value;
            if ( _lockChoices && radioButtons != null ) radioButtons.ReadOnly = true;
        }
    }


    void HideResponse()
    {
        correctShow = false;
        incorrectShow = false;
    }


    public bool correctShow
    {
        get { return _correctShow; }
        set
        {
            _correctShow = value;
            if (correctAnswer == null) return;
            correctAnswer.Show = value;
        }
    }

    public bool incorrectShow
    {
        get { return _incorrectShow; }
        set
        {
            _incorrectShow = value;
            if (incorrectAnswer == null) return;
            incorrectAnswer.Show = value;
        }
    }

    /// <summary>
    /// Sets toShow visible directly and then through the show properties, so the backing flags
    /// match; the reason key goes to responseUID.
    /// </summary>
    void ShowResponse(cuiWindow toShow, string toText)
    {
        toShow.Show = true;
        responseUID = toText;

        if (correctAnswer != toShow)
        {
            correctShow = false;
        }
        else
        {
            correctShow = true;
        }
        if (incorrectAnswer != toShow)
        {
            incorrectShow = false;
        }
        else
        {
            incorrectShow = true;
        }
    }

    public string responseUID
    {
        get { return _responseUID; }
        set
        {
            _responseUID = value;
            if (!string.IsNullOrEmpty(responseUID))
            {
                dtManager.getDTManager().getText("DifferentialDiagnosis.GradeResponse").RawValue = dtManager.getDTManager().getText(_responseUID).RawValue;
            }
        }

    }

    /// <summary>
    /// Picks the Hypothesis1..3 slot that follows the submitted choices as the slot to write in; if
    /// all three are used, the current slot stays as it was. Detaching CheckSubmit from every
    /// slot checked so far prevents duplicate subscriptions.
    /// </summary>
    void StoreHypothesis()
    {
        for (int i = 1; i < 4; i++)
        {
            dtTextInterface currentHypothesis = dtManager.getDTManager().getText("DifferentialDiagnosis.Hypothesis" + i);
            currentHypothesis.OnValueChange -= CheckSubmit;
            // With one choice recorded, Hypothesis1 and Hypothesis2 are detached and the loop
            // stops at i = 2, binding Hypothesis2; with three, no slot is picked.
            if (i > orderOfChoices.Count)
            {
                this.currentHypothesis = "DifferentialDiagnosis.Hypothesis" + i;
                break;
            }
        }

        // Unlocks the text area after a LockDownChoice from an earlier incorrect submit.
        LockSubmitArea = false;
    }

    /// <summary>
    /// Builds one block per recorded choice, e.g. "First choice: X\nHypothesis: ...\n\n". With more
    /// than three choices the text stays empty, and the event is still added.
    /// </summary>
    void SendHypothesisToSable()
    {
        string sendText = string.Empty;

        if (prefixes.Length >= orderOfChoices.Count)
        {
            for (int i = 0; i < orderOfChoices.Count; i++)
            {
                sendText += prefixes[i] + " choice: " + orderOfChoices[i] + "\nHypothesis: " + dtManager.getDTManager().getText("DifferentialDiagnosis.Hypothesis" + (i + 1)).RawValue + "\n\n";
            }
        }
        Debug.Log(sendText);

        cmManager.get().addEvent(RubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.MID, cmEvent.EventInstance.END, Name, sendText);
    }

    public string currentHypothesis
    {
        get { return _currentHypothesis; }
        // Subscribes CheckSubmit to the chosen hypothesis text and binds the text area to it, so
        // typing into the area drives Submit visibility.
        set
        {
            Debug.Log("Current hypothesis set to: " + value);
            _currentHypothesis = value;
            if (!string.IsNullOrEmpty(_currentHypothesis))
            {
                dtTextInterface newHypothesis = dtManager.getDTManager().getText(_currentHypothesis);
                if (newHypothesis != null)
                {
                    newHypothesis.OnValueChange += CheckSubmit;
                    Debug.Log("SANITY: " +  newHypothesis.getUID() + "'s rawvalue is " + newHypothesis.RawValue);
                }
                else
                {
                    Debug.Log("hypothesis dtTextInterface is null");
                }

                if (submitTextArea != null)
                {
                    submitTextArea.Text = newHypothesis;
                }
                else
                {
                    Debug.Log("submitTextArea is null");
                }
            }
        }
    }

    /// <summary>
    /// Subscribed to the current hypothesis text's OnValueChange. For example, "abcde" (5
    /// characters) hides Submit and "abcdef" (6) shows it.
    /// </summary>
    void CheckSubmit(string hyp)
    {
        // Submit appears only for more than 5 characters.
        if (hyp.Length > 5)
        {
            ShowSubmit = true;
        }
        else
        {
            ShowSubmit = false;
        }
    }

    public bool ShowWrittenAnswerField
    {
        // Stores the flag and shows or hides the hypothesis field when it has been found.
        get { return _showWrittenAnswerField; }
        set
        {
            _showWrittenAnswerField = value;
            if (hypothesisTextField != null) hypothesisTextField.Show = value;
        }
    }

    public bool ShowSubmit
    {
        get { return _showSubmit; }
        // Stores the flag and shows or hides the Submit button when it has been found.
        set
        {
            _showSubmit = value;
            if ( submitHypothesis != null ) submitHypothesis.Show = value;
        }
    }

    public bool LockSubmitArea
    {
        // Stores the flag and sets the text area's ReadOnly when it has been found.
        get { return _lockSubmitArea; }
        set
        {
            _lockSubmitArea = value;
            if ( submitTextArea != null ) submitTextArea.ReadOnly = value;
        }
    }

}
