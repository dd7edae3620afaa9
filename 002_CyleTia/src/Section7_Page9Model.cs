/*
 * When shown, jumps the camera animator to the last frame of the inhibit pull-back animation
 * unless the animator is already in that state.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;

public class Section7_Page9Model : BytePageModel {
	
	public Section7_Page9Model () {}

	protected override void OnShow (cuiWindow sender, bool show) {
		if (show) {
			if (!CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName ("InhibitPullBack")) {
				CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.InhibitPullBack", 0, 1f);
			}
		}


	}

}
