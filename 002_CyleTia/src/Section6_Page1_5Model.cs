/*
 * Records the learner's choice from a radio button group by copying the chosen button's text into
 * the shared text entry Section6.Page1.5.Choice. Showing the page reuses the loaded scene when
 * there is one and zooms to a fixed point.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page1_5Model : BytePageModel
{

    protected cuiRadioButtonGroup choiceRadioTable;

    public Section6_Page1_5Model() { }

    protected override void doneLoading()
    {
        base.doneLoading();
        choiceRadioTable = TopWindow.getWindowByName("ChoiceGroup") as cuiRadioButtonGroup;
        // Removing the handler before adding it keeps one subscription even if doneLoading runs
        // more than once.
        choiceRadioTable.onButtonEvent -= OnSelection;
        choiceRadioTable.onButtonEvent += OnSelection;
    }

    protected override void OnShow(cuiWindow sender, bool show)
    {
        if (show)
        {
            if (!SimulationManager.singleton.STSceneLoaded)
            {
                SimulationManager.singleton.ResetSTScene();
            }
            CameraController.ZoomToPosition(new Vector3(4.57f, -3.36f, -4.27f), 30);
        }
    }

    protected void OnSelection(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
    {
        // Each selection overwrites RawValue, so only the latest choice is kept.
        dtManager.getDTManager().getText("Section6.Page1.5.Choice", true).RawValue = button.MessageText.RawValue;
    }
}
