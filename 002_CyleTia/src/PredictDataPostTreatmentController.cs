/*
 * Collects four post-treatment predictions from radio tables in four analysis panels and writes
 * each pick's message text into PredictPostTreatment.0 to .3. The CheckAnswers button is shown
 * only once none of those texts equals string.Empty. Clicking it hides the button, locks the page
 * and completes toward Treatment.Page4.
 */
using UnityEngine;
using Castle;
using Castle.Generics;

public class PredictDataPostTreatmentController : PageUIModel
{

    protected cuiWindow postSynFrequency, synDopa, tissueDopa, tissueTerminals;

    /// <summary>
    /// Indexed like radioButtons: 0 AnalyzeSynapsePanel, 1 AnalyzeFrequencyPanel, 2
    /// AnalyzeTerminalPanel, 3 AnalyzeDopaminePanel.
    /// </summary>
    private dtTextInterface[] predictions = new dtTextInterface[4];

    protected cuiRadioButtonTable[] radioButtons = new cuiRadioButtonTable[4];
    cuiButton checkAnswersButton;

    public dtTextAlias PredictDopamineText = new dtTextAlias();
    public dtTextAlias PredictPotentialsText = new dtTextAlias();
    public dtTextAlias PredictTerminalsText = new dtTextAlias();
    public dtTextAlias PredictTissueDopamineText = new dtTextAlias();

	public override void start() {

        loadUI();

    }

    private void loadUI()
    {
        postSynFrequency = TopWindow.getWindowByName("AnalyzeFrequencyPanel");
        synDopa = TopWindow.getWindowByName("AnalyzeSynapsePanel");
        tissueDopa = TopWindow.getWindowByName("AnalyzeDopaminePanel");
        tissueTerminals = TopWindow.getWindowByName("AnalyzeTerminalPanel");

        // Every panel has a child with the same name, so each lookup is made inside its own panel;
        // a direct cast throws if the child is another window type.
        radioButtons[0] = (cuiRadioButtonTable)synDopa.getWindowByName("NaRadioButtons");
        radioButtons[1] = (cuiRadioButtonTable)postSynFrequency.getWindowByName("NaRadioButtons");
        radioButtons[2] = (cuiRadioButtonTable)tissueTerminals.getWindowByName("NaRadioButtons");
        radioButtons[3] = (cuiRadioButtonTable)tissueDopa.getWindowByName("NaRadioButtons");

        for (int i = 0; i < radioButtons.Length; i++)
        {
            radioButtons[i].onButtonEvent += OnClickRadio;
        }

        //Get text for graded choices
        for (int i = 0; i < radioButtons.Length; i++)
        {
            predictions[i] = dtManager.getDTManager().getText("PredictPostTreatment." + i);
        }
        checkAnswersButton = TopWindow.getWindowByName("CheckAnswersButton") as cuiButton;
        checkAnswersButton.onClickDelegate += CheckAnswersClick;
    }

    /// <summary>
    /// Finds the table holding the clicked button and writes to that index; a button found in no
    /// table writes to index 0.
    /// </summary>
    protected void OnClickRadio(cuiRadioButtonGroupInterface sender,
		cuiRadioButton button, int buttonNum )
    {
        int x = 0;
        for (int i = 0; i < radioButtons.Length; i++)
        {
            if (radioButtons[i].RadioButtonWindows.Contains(button))
            {
                x = i;
                break;
            }
        }

        predictions[x].RawValue = button.MessageText.RawValue;
        Debug.Log("I'm predicting: " + predictions[x].RawValue + ", button message Text: " + button.MessageText.RawValue);
        ShowSubmit();
    }

    void ShowSubmit()
    {
        bool submit = true;
        for (int i = 0; i < predictions.Length; i++)
        {
            // Any still-empty text keeps the button hidden; for example, three picks made with one
            // empty leaves it hidden.
            if (predictions[i].RawValue == string.Empty)
            {
                submit = false;
                break;
            }
        }
        checkAnswersButton.Show = submit;
    }

    /// <summary>
    /// Hides the button and locks the page before completing, so the answers cannot be checked
    /// twice.
    /// </summary>
    protected void CheckAnswersClick(cuiWindow sender)
    {
        sender.Show = false;
        locked = true;
        Debug.Log("Submit!");
        Completed(this, "Treatment.Page4");
    }
}
