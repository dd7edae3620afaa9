using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

using Castle;
using Castle.Generics;
using Castle.Utilities;
using CyleTia;

/// <summary>
/// Four radio groups, one per analysis panel; the answers are checked against a text key for each
/// group index.
/// </summary>
public class AnalyzeDataController : PageUIModel {
    cuiWindow submitText;
    cuiButton submit;
    cuiTextArea submitTextArea;
    dtTextInterface choiceDt;
    protected cuiButton checkAnswersButton;
    protected cuiLabel correctLabel;

    List<cuiRadioButton> toxinRadio = new List<cuiRadioButton>();
    protected cuiRadioButtonTable[] radioButtons = new cuiRadioButtonTable[4];

    protected cuiWindow postSynFrequency;
	protected cuiWindow synDopa;
	protected cuiWindow tissueDopa;
	protected cuiWindow tissueTerminals;

    protected string answersDtText;
    private int _correct;
    protected int attempts;
    private bool _locked;

    public delegate void AnalyzeDataController_ButtonEvent(AnalyzeDataController sender);
    public event AnalyzeDataController_ButtonEvent submitButtonEvent;

    protected AnalyzeDataController(string resourcePath) : base(resourcePath) {
        loadUI();
    }

    public AnalyzeDataController() {
    }

    public override void start() {
        loadUI();
    }


    void loadUI() {
        postSynFrequency = TopWindow.getWindowByName("AnalyzeFrequencyPanel");
        synDopa = TopWindow.getWindowByName("AnalyzeSynapsePanel");
        tissueDopa = TopWindow.getWindowByName("AnalyzeDopaminePanel");
        tissueTerminals = TopWindow.getWindowByName("AnalyzeTerminalPanel");

        // The order fixes which answer key each group uses: index i is checked against
        // answersDtText + i.
        radioButtons[0] = (cuiRadioButtonTable)synDopa.getWindowByName("NaRadioButtons");
        radioButtons[1] = (cuiRadioButtonTable)postSynFrequency.getWindowByName("NaRadioButtons");
		radioButtons[2] = (cuiRadioButtonTable)tissueTerminals.getWindowByName("NaRadioButtons");
		radioButtons[3] = (cuiRadioButtonTable)tissueDopa.getWindowByName("NaRadioButtons");

        for (int i = 0; i < radioButtons.Length; i++) {
            radioButtons[i].onButtonEvent += OnClickRadio;
        }
        checkAnswersButton = TopWindow.getWindowByName("CheckAnswersButton") as cuiButton;
        checkAnswersButton.onClickDelegate += CheckAnswersClick;
        correctLabel = TopWindow.getWindowByName("CorrectLabel") as cuiLabel;

    }

    protected virtual void OnClickRadio(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum) {
        bool allSelected = true;
        for (int i = 0; i < radioButtons.Length; i++) {
            Debug.Log(radioButtons[i].CurrentMessage);
            // Check Answers is shown only when no group is left with an empty selection, and
            // hidden again otherwise.
            if (radioButtons[i].CurrentMessage == string.Empty) {
                allSelected = false;
            }
        }

        Debug.Log("allSelected");
		ShowCheckAnswersButton(allSelected);
	}

    protected virtual void ShowCheckAnswersButton(bool show) {
        checkAnswersButton.Show = show;
    }

    protected int correct {
        get { return _correct; }
        set {
            _correct = value;
            if (correctLabel != null) {
                correctLabel.Show = true;
                // For example, "3 out of 4 correct."
                correctLabel.Text.RawValue = correct + " out of " + radioButtons.Length + " correct.";
            }
        }
    }

    protected virtual void CheckAnswersClick(cuiWindow sender) {
        attempts++;
        Debug.Log("Check Answers Button Clicked");
        correct = 0;
        for (int i = 0; i < radioButtons.Length; i++) {
            Debug.Log(radioButtons[i].RadioButtonWindows.IndexOf(radioButtons[i].CurrentSelection).ToString());
            Debug.Log(dtManager.getDTManager().getText(answersDtText + i, true).Value);
            // The answer key holds the selected button's index as a string, such as "2"; IndexOf
            // returns -1 when nothing is selected, which never matches a valid index.
            if (radioButtons[i].RadioButtonWindows.IndexOf(radioButtons[i].CurrentSelection).ToString() == dtManager.getDTManager().getText(answersDtText + i, true).Value) {
                correct++;

                Debug.Log("Correct : " + correct);
            }
        }

        // Only a perfect score counts; a partial score just updates the label and allows another
        // try.
        if (correct == radioButtons.Length) {
            OnAllCorrect();
        }
    }

    protected virtual void OnAllCorrect() {
        checkAnswersButton.Show = false;
        locked = true;
    }

    public string[] RadioButtons {
        get {
            Debug.Log("setRadioButtons");
            string[] retval = new string[radioButtons.Length];
            // Returns an array of nulls when the UI has not been loaded, so that serialization can
            // still run.
            if (radioButtons[0] != null) {
                for (int i = 0; i < radioButtons.Length; i++) {
                    retval[i] = radioButtons[i].CurrentMessage;
                }
            }
            return retval;
        }

        // Restores earlier answers by highlighting the matching button in each group, with
        // value[i] matched against message text.
        set {
            for (int i = 0; i < value.Length; i++) {
                if (radioButtons[i] != null) {
                    for (int b = 0; b < radioButtons[i].RadioButtonWindows.Count; b++) {
                        if (((cuiButton)radioButtons[i].RadioButtonWindows[b]).MessageText.RawValue == value[i]) {
                            ((cuiButton)radioButtons[i].RadioButtonWindows[b]).State = cuiButton.ButtonState.Hover;
                        }
                    }
                }

            }

        }
    }

    public bool  locked {
        get { return _locked; }
        set {
            _locked = value;
            // Locking cannot be undone here, because setting false leaves the groups locked.
            if (_locked) {
                for (int i = 0; i < radioButtons.Length; i++) {
                    if (radioButtons[i] != null) {
                        radioButtons[i].SelectionOption = cuiRadioButtonTable.SelectionOptions.Locked;
                    }
                }
            }
        }
    }

}
