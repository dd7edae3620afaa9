/*
 * Records which option the user picks from a radio group. It stores the button's label, with one
 * ion name turned into a token, in the shared text entry Section7.Page5.5.Choice. Showing the page
 * moves the camera and calls ResetGabaScene unless GabaSceneLoaded is already set.
 */
using Castle;
using Castle.Generics;
using UnityEngine;
using System;

public class Section7_Page5_5Model : BytePageModel {
    protected cuiRadioButtonGroup choiceRadioTable;
    public Section7_Page5_5Model()
        : base() {
    }
    protected override void doneLoading() {
        base.doneLoading();

        this.choiceRadioTable = (cuiRadioButtonGroup)this.TopWindow.getWindowByName("ChoiceGroup");
        this.choiceRadioTable.onButtonEvent += this.OnSelection;
    }

    /// <summary>
    /// Each selection overwrites the stored text, so only the latest choice is kept.
    /// </summary>
    protected void OnSelection(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum) {
        (dtManager.getDTManager().getText("Section7.Page5.5.Choice", true)).RawValue = FixMolecules(button.MessageText.RawValue);
        Debug.Log("raw value is now: "+dtManager.getDTManager().getText("Section7.Page5.5.Choice", true).RawValue);
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        base.OnShow(sender, show);
        CameraController.ZoomToPosition(new Vector3(0f, -7f, -7.28f), 30.0f);
        if (!SimulationManager.singleton.GabaSceneLoaded) {
            SimulationManager.singleton.ResetGabaScene();
        }

    }

    /// <summary>
    /// Only the first ion found is replaced, checked in the order Na+, Ca2+, Cl-, but every copy of
    /// that ion is replaced: "Na+ or Cl-" becomes "$Na or Cl-".
    /// </summary>
    private string FixMolecules(string input) {
        string raw = string.Copy(input);
        if (raw.Contains("Na+")) {
            raw = raw.Replace("Na+", "$Na");
        }
        else if (raw.Contains("Ca2+")) {
            raw = raw.Replace("Ca2+", "$Ca");
        }
        else if (raw.Contains("Cl-")) {
            raw = raw.Replace("Cl-", "$Cl");
        }
        return raw;
    }
}
