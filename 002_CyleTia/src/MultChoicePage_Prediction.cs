/*
 * Provides an ungraded prediction page. Any selection shows a test label and writes the button's
 * raw text into the dt text chosen through choiceDtUID. It then copies that text's value into the
 * metric and completes the page at once.
 */
using UnityEngine;

using Castle;
using Castle.Generics;

public class MultChoicePage_Prediction : IG_MultChoicePage
{
	private cuiWindow testLabel;
	private dtTextInterface choiceDtText;

	public MultChoicePage_Prediction () : base()
	{

	}
	public MultChoicePage_Prediction (string layoutPath) : base(layoutPath)
	{

	}

	protected string choiceDtUID
	{
		set {
			// Until this is assigned, choiceDtText is null, and choiceString reads as empty and
			// ignores writes.
			choiceDtText = dtManager.getDTManager().getText(value);
		}
	}

	public override void start ()
	{
		base.start ();
		LoadUI ();
	}

	private void LoadUI ()
	{
        testLabel = TopWindow.getWindowByName("TestLabel");
    }

	protected override void OnSelection (cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
	{
		base.OnSelection (sender, button, buttonNum);
		showTestLabel = true;
		choiceString = button.MessageText.RawValue;

		// Dereferenced without a check, so choiceDtUID must be assigned before any selection.
		SABLE_METRIC = choiceDtText.Value;
		OnComplete ();
    }

    public string choiceString
    {
        get
        {
            if (choiceDtText != null) {
                return choiceDtText.RawValue;
            } else {
                return string.Empty;
            }
        }
        set
        {
            if (choiceDtText != null)
            {
                choiceDtText.RawValue = value;
            }
        }
    }

    /// <summary>
    /// Locks and submits only while the page's top window is shown.
    /// </summary>
    private void OnNextPage(cuiButton sender)
    {
        if (TopWindow.Show)
        {
            UnityEngine.Debug.Log("Prediction page is now locked: " + TopWindow.Name);
            locked = true;
            SubmitMetricsToSable();
        }
    }

    bool _showTestLabel = false;
	public bool showTestLabel
	{
		get
		{
			return _showTestLabel;
		}
		set
		{
			_showTestLabel = value;
			if (testLabel != null)
			{
				testLabel.Show = value;
			}
		}
	}
}
