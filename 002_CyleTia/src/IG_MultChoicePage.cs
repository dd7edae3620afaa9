/*
 * Provides a multiple-choice page built on a radio button table named "ChoiceGroup", which is
 * looked up once start has been called. A click stores the button index as selection. Setting
 * selection or locked also updates the table when it exists, so the serialize properties can
 * restore values before the UI is loaded. A stored lock is re-applied by LoadUI, but a stored
 * selection is not. Subclasses call OnComplete to mark the page done.
 */
using UnityEngine;

using Castle;
using Castle.Generics;

public class IG_MultChoicePage : BytePageModel
{
    protected cuiRadioButtonTable choiceRadioTable;

    public IG_MultChoicePage()
        : base()
    {

    }
    public IG_MultChoicePage(string layoutPath)
        : base(layoutPath)
    {

    }
    public override void start()
    {
        base.start();
        // Runs right after base.start returns, which may be before the deferred OnShow.
        LoadUI();
    }

    #region UI
    private void LoadUI()
    {
        // If the window is missing or not a radio table, the cast gives null, and the next line
        // throws.
        choiceRadioTable = TopWindow.getWindowByName("ChoiceGroup") as cuiRadioButtonTable;
        choiceRadioTable.onButtonEvent += OnSelection;
        // A lock restored before the table existed is applied now.
        locked = _locked;
    }

    protected virtual void OnSelection(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
    {
        selection = buttonNum;

    }
    private int _selection = 0;
    protected int selection
    {
        get
        {
            return _selection;
        }
        set
        {
            _selection = value;
            if (choiceRadioTable != null)
            {
                // The stored index must be within RadioButtonWindows, or the indexer fails.
                choiceRadioTable.RadioButtonWindows[_selection].State = cuiButton.ButtonState.Depressed;
            }
        }
    }
    public int selectionSerialize { get { return selection; } set { selection = value; } }


    /// <summary>
    /// Setting Completed fires onComplete in the base class.
    /// </summary>
    protected virtual void OnComplete()
    {
        Completed = true;
    }

    protected void SubmitMetricsToSable()
    {

    }

    /// <summary>
    /// Subclasses fill these: the attempts variant stores its check count, and the prediction
    /// variant stores the chosen text.
    /// </summary>
    protected string SABLE_METRIC_UID;
    protected string SABLE_METRIC;

    bool _locked;
    protected bool locked
    {
        get
        {
            return _locked;
        }
        set
        {
            _locked = value;
            // Locking only switches the table to immutable; setting false leaves the option
            // unchanged. Before LoadUI there is no table yet, and LoadUI applies the lock.
            if (_locked && choiceRadioTable != null)
            {
                choiceRadioTable.SelectionOption = cuiRadioButtonTable.SelectionOptions.Locked;
            }
        }
    }
    public bool lockedSerialize { get { return locked; } set { locked = value; } }

    #endregion //UI
}
