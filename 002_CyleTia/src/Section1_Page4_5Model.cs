/*
 * Stores the learner's answer: a radio selection copies the chosen button's message text into the
 * "Section1.Page4.5.Choice" entry, which Section1_Page5Model later reads. Showing the page zooms
 * to a fixed view and loads the simulation scene when it isn't loaded.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Utilities;

using Castle;
public class Section1_Page4_5Model:BytePageModel {
    
    private cuiRadioButtonGroup choiceRadioTable;

    public Section1_Page4_5Model() {

    }

    protected override void doneLoading() {
        base.doneLoading();
        choiceRadioTable = TopWindow.getWindowByName("ChoiceGroup") as cuiRadioButtonGroup;
        choiceRadioTable.onButtonEvent += new SenderDelegateResultResult<cuiRadioButtonGroupInterface, cuiRadioButton, int>(OnSelection);

    }

    /// <summary>
    /// Only the button's displayed text is saved, not buttonNum, so readers of the entry get the
    /// wording.
    /// </summary>
    protected void OnSelection(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum){
        
        dtManager.getDTManager().getText("Section1.Page4.5.Choice", true).RawValue = button.MessageText.RawValue;

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        CameraController.ZoomToPosition(new Vector3(8.14f, -3.05f, -6.4f), 30f);
        if(!SimulationManager.singleton.STSceneLoaded) {
            SimulationManager.singleton.LoadSTScene();
        }
    }

}
