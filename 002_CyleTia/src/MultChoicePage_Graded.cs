/*
 * Adds grading to the multiple-choice page. Selecting an option shows the check button and hides
 * the response. Checking hides the button, shows a correct or incorrect label on the chosen
 * option, and shows response text for that option. Each option's labels are child windows found by
 * name inside its radio button, and the response text comes from dtManager via
 * responseDtUIDs[selection]. Grading compares selection with correctChoice.
 */
using UnityEngine;

using Castle;
using Castle.Generics;

public class MultChoicePage_Graded : IG_MultChoicePage
{
	private cuiButton checkAnswersButton;
	/// <summary>
	/// Resized in LoadUI to match the number of buttons in the table.
	/// </summary>
	private cuiWindow[] redWindows = new cuiWindow[3];
	private cuiWindow[] greenWindows = new cuiWindow[3];
	private cuiLabel responseLabel;

	public MultChoicePage_Graded () : base()
	{

	}
	public MultChoicePage_Graded (string layoutPath) : base(layoutPath)
	{

	}

	public override void start ()
	{
		base.start ();
		// The base start has already run its own LoadUI, so choiceRadioTable is set when this
		// runs.
		LoadUI ();
	}

	private void LoadUI ()
	{
		checkAnswersButton = TopWindow.getWindowByName ("CheckAnswers") as cuiButton;
		checkAnswersButton.onClickDelegate += OnCheckAnswers;

		// Replaces the 3-slot defaults; for example, four buttons give four red and four green
		// entries.
		redWindows = new cuiWindow[choiceRadioTable.RadioButtonWindows.Count];
		greenWindows = new cuiWindow[choiceRadioTable.RadioButtonWindows.Count];

		for (int i=0; i<choiceRadioTable.RadioButtonWindows.Count; i++) {
			redWindows[i] = choiceRadioTable.RadioButtonWindows[i].getWindowByName("IncorrectLabel");
			greenWindows[i] = choiceRadioTable.RadioButtonWindows[i].getWindowByName("CorrectLabel");

		}

		responseLabel = TopWindow.getWindowByName ("ResponseLabel") as cuiLabel;
	}


	protected override void OnSelection (cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
	{
		base.OnSelection (sender, button, buttonNum);
		showCheckAnswersButton = true;
		showResponse = false;
	}

	/// <summary>
	/// Defaults to 0, the first option, unless something assigns it.
	/// </summary>
	protected int correctChoice;
	/// <summary>
	/// Indexed by selection, so it needs one entry per option.
	/// </summary>
	protected string[] responseDtUIDs = new string[3];

	private bool _showCheckAnswersButton;
	public bool showCheckAnswersButton
	{
		get
		{
			return _showCheckAnswersButton;
		}
		set
		{
			_showCheckAnswersButton = value;
			if (checkAnswersButton != null)
			{
				checkAnswersButton.Show = value;
			}
		}
	}

	protected virtual void OnCheckAnswers (cuiButton sender)
	{
		showCheckAnswersButton = false;
		// The grade is shown before the response text is loaded for the same selection.
		showGrade = true;
		showResponse = true;
	}

	private bool _showGrade;
	public bool showGrade
	{
		get
		{
			return _showGrade;
		}
		set
		{
			_showGrade = value;
			// Assigning false changes no labels. Options other than the selected one have both
			// labels hidden, but the selected option only has one label switched on.
			if (_showGrade && choiceRadioTable != null)
			{
				for (int i=0; i<choiceRadioTable.RadioButtonWindows.Count; i++) {
					if (i == selection) {
						if (selection == correctChoice)
							greenWindows [i].Show = true;
						else
							redWindows [i].Show = true;
					} else {
						greenWindows [i].Show = false;
						redWindows [i].Show = false;
					}
				}
			}
		}
	}

	private bool _showResponse;
	public bool showResponse
	{
		get
		{
			return _showResponse;
		}
		set
		{
			_showResponse = value;
			if (responseLabel != null)
			{
				responseLabel.Show = _showResponse;
				if (_showResponse)
					responseLabel.Text = dtManager.getDTManager().getText(responseDtUIDs[selection]);
			}
		}
	}
}
