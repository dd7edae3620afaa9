/*
 * On show, enables the camera animator and starts SynapticCleftToSynapse from the beginning unless
 * layer 0 is already in that state. It then moves the environment to the synapse and marks the
 * page complete at once.
 */
using UnityEngine;

using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section1_Page1_6Model : TextPage
{
   

    private void loadUI()
    {

    }

    protected override void OnPause(cuiButton sender)
    {
        base.OnPause(sender);
        CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = false;
    }

    protected override void OnShow(cuiWindow sender, bool show)
    {
        if (show)
        {
            CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = true;
			// The state check stops a repeated show from restarting an animation that is already
			// playing.
			if (!CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo (0).IsName ("SynapticCleftToSynapse"))
				CaseEnvironmentController.otherSingleton.cameraAnimator.Play ("SynapticCleftToSynapse", 0, 0f);
			CaseEnvironmentController.otherSingleton.GoToSynapse();
			Completed = true;
        }
        else
        {

        }
    }


}
