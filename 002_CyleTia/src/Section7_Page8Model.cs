/*
 * While shown, keeps the camera in the final pose of the inhibit pull-back animation, jumping
 * there only if the animator is in another state; FinishManual marks the page complete.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;

public class Section7_Page8Model : SimPage {
	
	public Section7_Page8Model () {}
	
	protected override void OnShow (cuiWindow sender, bool show) {
		if (show) {
			if (!CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName ("InhibitPullBack")) {
				CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.InhibitPullBack", 0, 1f);
			}
		} else {
			
		}
	}
	
	private void FinishManual () {
		if (!Completed) {
			Completed = true;
		}
	}
}
