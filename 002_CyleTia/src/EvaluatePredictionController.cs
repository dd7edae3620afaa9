/*
 * Grades four earlier predictions. loadUI reads the first CurrentText entry of each ChoiceData
 * path, maps "0", "1" and "2" to Low, Normal and High, and writes the result into each group's
 * PredictionLabel. Each group's Grade button compares its prediction with correctAnswers, writes
 * Correct or Incorrect into EvaluatePrediction.Grade.i, shows the matching window and hides
 * itself. When no Grade button is left visible, the page completes toward CaseSummary.Page1. The
 * show-flag setters reapply window visibility, and loadUI calls them once at its end.
 */
using UnityEngine;
using Castle;
using Castle.Generics;

public class EvaluatePredictionController : PageUIModel
{
	public delegate void EvaluatePredictionController_ButtonEvent( EvaluatePredictionController sender );

    /// <summary>
    /// Parallel arrays indexed 0 to 3 in the order Dopamine, Potentials, Terminals, TissueDopamine,
    /// matching the data paths and correctAnswers.
    /// </summary>
    private dtTextInterface[] grades = new dtTextInterface[4];
    private cuiButton[] checkButtons = new cuiButton[4];
    private cuiWindow[] correctWindows = new cuiWindow[4];
    private cuiWindow[] incorrectWindows = new cuiWindow[4];

    private string[] correctAnswers = new string[] { "High", "High", "Low", "Normal" };

    public ObjectPath DopaminePredictionDataPath = new ObjectPath();
    public ObjectPath PotentialsPredictionDataPath = new ObjectPath();
    public ObjectPath TerminalsPredictionDataPath = new ObjectPath();
    public ObjectPath TissueDopaminePredictionDataPath = new ObjectPath();
    
    /// <summary>
    /// An entry stays "n/a" when its path has no usable text, and "n/a" never equals a correct
    /// answer.
    /// </summary>
    private string[] predictions = new string[] { "n/a", "n/a", "n/a", "n/a" };

    public dtTextAlias Dopamine_Grade = new dtTextAlias();
    public dtTextAlias Potentials_Grade = new dtTextAlias();
    public dtTextAlias Terminals_Grade = new dtTextAlias();
    public dtTextAlias TissueDopamine_Grade = new dtTextAlias();

	public event EvaluatePredictionController_ButtonEvent submitButtonEvent;

    private bool[] _correctGradeShow = new bool[] { false, false, false, false };
    private bool[] _incorrectGradeShow = new bool[] { false, false, false, false };

    //------------------------------------------------------------------------
    
	public override void start() {

        loadUI();
        
    }

    void loadUI()
    {
        // Guard so a repeated start does not look up widgets or subscribe OnCheck again.
        if (grades[0] == null)
        {
            // Indexes 2 and 3 are both looked up in TissueGroup; their widgets are told apart by
            // the index suffix in each child name.
            cuiWindow[] groups = new cuiWindow[4];

            groups[0] = TopWindow.getWindowByName("SynapseGroup");
            groups[1] = TopWindow.getWindowByName("PostSynapticGroup");
            groups[2] = TopWindow.getWindowByName("TissueGroup");
            groups[3] = TopWindow.getWindowByName("TissueGroup");

            // Only the first CurrentText entry counts; an empty list or a null or empty string
            // leaves "n/a".
            if (DopaminePredictionDataPath.get<ChoiceData>().CurrentText.Count > 0 && !string.IsNullOrEmpty(DopaminePredictionDataPath.get<ChoiceData>().CurrentText[0]))
            {
                predictions[0] = GetChoice(DopaminePredictionDataPath.get<ChoiceData>().CurrentText[0]);
            }
            if (PotentialsPredictionDataPath.get<ChoiceData>().CurrentText.Count > 0 && !string.IsNullOrEmpty(PotentialsPredictionDataPath.get<ChoiceData>().CurrentText[0]))
            {
                predictions[1] = GetChoice(PotentialsPredictionDataPath.get<ChoiceData>().CurrentText[0]);
            }
            if (TerminalsPredictionDataPath.get<ChoiceData>().CurrentText.Count > 0 && !string.IsNullOrEmpty(TerminalsPredictionDataPath.get<ChoiceData>().CurrentText[0]))
            {
                predictions[2] = GetChoice(TerminalsPredictionDataPath.get<ChoiceData>().CurrentText[0]);
            }
            if (TissueDopaminePredictionDataPath.get<ChoiceData>().CurrentText.Count > 0 && !string.IsNullOrEmpty(TissueDopaminePredictionDataPath.get<ChoiceData>().CurrentText[0]))
            {
                predictions[3] = GetChoice(TissueDopaminePredictionDataPath.get<ChoiceData>().CurrentText[0]);
            }

            Debug.Log("prediction test: " + predictions[0]);

            for (int i = 0; i < groups.Length; i++)
            {
                // Names are built from the index; for i = 1 they are EvaluatePrediction.Grade.1,
                // Grade1, Correct1, Incorrect1 and PredictionLabel1.
                grades[i] = dtManager.getDTManager().getText("EvaluatePrediction.Grade." + i);
                checkButtons[i] = groups[i].getWindowByName("Grade" + i) as cuiButton;
                checkButtons[i].onClickDelegate += OnCheck;

                correctWindows[i] = groups[i].getWindowByName("Correct" + i);
                incorrectWindows[i] = groups[i].getWindowByName("Incorrect" + i);

                ((groups[i].getWindowByName("PredictionLabel" + i) as cuiLabel).Text).RawValue = predictions[i];
            }

            // Reapplies saved flags, which shows graded windows and hides their Grade buttons.
            correctGradeShow = _correctGradeShow;
            incorrectGradeShow = _incorrectGradeShow;
        }
    }

    /// <summary>
    /// Any string other than "0", "1" or "2" maps to Low, the same as "0".
    /// </summary>
    string GetChoice(string num)
    {
        switch (num)
        {
            case "0":
                return "Low";
            case "1":
                return "Normal";
            case "2":
                return "High";
            default:
                return "Low";
        }
    }

    /// <summary>
    /// Hides the pressed button first so Submit sees it as done. For example, Terminals (index 2)
    /// predicted High against Low is graded Incorrect.
    /// </summary>
    void OnCheck(cuiButton sender)
    {
        sender.Show = false;
        int i = GetIndex(sender);

        if (predictions[i] == correctAnswers[i])
        {
            grades[i].RawValue = "Correct";
            correctWindows[i].Show = true;
            // Writes into the backing array through the getter, without re-running the setter.
            correctGradeShow[i] = true;
        }
        else
        {
            grades[i].RawValue = "Incorrect";
            incorrectWindows[i].Show = true;
            incorrectGradeShow[i] = true;
        }

        Submit();
    }

    public bool[] correctGradeShow
    {
        get { return _correctGradeShow; }
        set
        {
            _correctGradeShow = value;
            for (int i = 0; i < _correctGradeShow.Length; i++)
            {
                if (correctWindows[i] != null) correctWindows[i].Show = _correctGradeShow[i];
                if (checkButtons[i] != null && _correctGradeShow[i]) checkButtons[i].Show = false;
            }
        }
    }

    public bool[] incorrectGradeShow
    {
        get { return _incorrectGradeShow; }
        set
        {
            _incorrectGradeShow = value;
            for (int i = 0; i < _incorrectGradeShow.Length; i++)
            {
                if (incorrectWindows[i] != null) incorrectWindows[i].Show = _incorrectGradeShow[i];
                if (checkButtons[i] != null && _incorrectGradeShow[i]) checkButtons[i].Show = false;
            }
        }
    }

    /// <summary>
    /// An unknown button falls back to index 0.
    /// </summary>
    int GetIndex(cuiButton button)
    {

        for (int i = 0; i < 4; i++)
        {
            if (checkButtons[i] == button) return i;
        }

        return 0;
    }

    /// <summary>
    /// Returns at the first visible Grade button, so completion happens only after all four are
    /// checked.
    /// </summary>
    void Submit()
    {
        for (int i = 0; i < checkButtons.Length; i++)
        {
            if (checkButtons[i].Show) return;
        }
        
        Debug.Log("Submit!");
        Completed(this, "CaseSummary.Page1");
    }
}
