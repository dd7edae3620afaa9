/*
 * Shrinks a membrane camera window to its centre, then hands the view to a pull-back camera
 * animation. OnShow moves the camera, snaps the animator to the end of the
 * inhibitory-to-excitatory animation, reloads the GABA scene if needed and starts the zoom. When
 * the zoom ends, the page completes, its two arrows appear and the simulation scene is destroyed.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;

public class Section7_Page7Model : SimPage {
	
	public WindowPath MembraneWindowPath = new WindowPath();
	
	cuiCameraWindow cam2;
	cuiStylerAnimation zoomIn;
	
	cuiWindow arrowInt;
	cuiWindow arrowCellBody;
	
	int i;

	public override void start () {
		loadUI();
		base.start();
	}
	
	void loadUI () {
		cam2 = MembraneWindowPath.getWindow<cuiCameraWindow>();
		zoomIn = new cuiStylerAnimation();
		zoomIn.Target = cam2;
		zoomIn.addRelativeKey(0, true, cam2.RelativePos, cam2.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
		// Key 1 ends at the window centre (0.5, 0.5) with zero size, so the view shrinks to a
		// point from whatever position and size key 0 captured.
		zoomIn.addRelativeKey(1, true, new Vector2f(0.5, 0.5), new Vector2f(0, 0), cuiWindowAnimation.AnimationKey.MODE.NONE);
		zoomIn.OnAnimationEnd += afterZoomAnimation;

		arrowInt = TopWindow.getWindowByName("NeuronArrow");
		arrowCellBody = TopWindow.getWindowByName("CellBodyArrow");
	}
	
	protected override void OnPause (cuiButton sender) {
		base.OnPause (sender);
	}
	
	protected override void OnUIReset (cuiButton sender) {
		base.OnUIReset (sender);		

	}
	
	protected override void OnTest (cuiButton sender) {
		base.OnTest (sender);
		i++;
	}
	
	protected override void OnShow (cuiWindow sender, bool show) {

		if (show) {
			CameraController.ZoomToPosition(new Vector3(4.8f, -2.97f, -7.72f));


			zoomIn.apply();
			
			arrowInt.Show = false;
			arrowCellBody.Show = false;

			if (!SimulationManager.singleton.GabaSceneLoaded) {
				SimulationManager.singleton.ResetGabaScene();
			}

			if (!CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName ("InhibatoryToExciatory_Animation")) {
				// Normalized time 1f starts the animation at its end, so the camera lands in the
				// final pose without replaying the animation.
				CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.InhibatoryToExciatory_Animation", 0, 1f);
			}

		} else {
			HighlightPool.HideAll();
		}
	}
	
	private void afterZoomAnimation (cuiWindow sender) {
		CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.InhibitPullBack");
		if (!Completed) {
			Completed = true;
		}

		arrowInt.Show = true;
		arrowCellBody.Show = true;

		SimulationManager.singleton.DestroyScene();
	}
}
