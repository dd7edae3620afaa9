/*
 * Records the reader's radio-button choice into a shared text entry and, when shown, points the
 * camera at the synapse, loads the simulation scene if needed and drains membrane charge every
 * update.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using WindowManager = Castle.cuiWindowManager;

public class Section1_Page3_5Model : BytePageModel {
	private cuiRadioButtonGroup choiceRadioTable;

	protected override void doneLoading()
	{
		base.doneLoading ();
		choiceRadioTable = TopWindow.getWindowByName ("ChoiceGroup") as cuiRadioButtonGroup;
		choiceRadioTable.onButtonEvent += OnSelection;
	}

	/// <summary>
	/// Copies the chosen button's text into the dtManager entry keyed "Section1.Page3_5.Choice".
	/// </summary>
	protected void OnSelection(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
	{
		dtManager.getDTManager ().getText("Section1.Page3_5.Choice",true).RawValue = button.MessageText.RawValue;
	}

    protected override void OnShow(cuiWindow sender, bool show)
    {
        CameraController.ZoomToPosition(new UnityEngine.Vector3(0.09f, 2.61f, -5.78f));
        if (!SimulationManager.singleton.STSceneLoaded)
        {
            SimulationManager.singleton.LoadSTScene();
        }
        // Removing first keeps a single subscription across repeated shows.
        TopWindow.WindowManager.OnUpdate -= offset;
        TopWindow.WindowManager.OnUpdate += offset;
    }
    /// <summary>
    /// While active, subtracts 100 from membrane 0's charge each update.
    /// </summary>
    private void offset()
    {
        if (active)
        {
            SimulationManager.spaceContainer.membranes[0].charge -= 100;
        }
    }
}
