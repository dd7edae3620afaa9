/*
 * Sets up a page where the zoom button grows the membrane camera window from its centre and marks
 * the page complete when that animation ends. On show, it loads the neuron-stimulation scene if
 * needed, plays the camera animation, and zooms the camera.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;
using Castle.Utilities;

public class Section7_Page3Model : SimPage {
    cuiCameraWindow cam2;
    cuiStylerAnimation zoomIn;
    cuiButton zoomButton;

    public WindowPath MembraneCameraWindowPath = new WindowPath();
    public Section7_Page3Model() { }
    /// <summary>
    /// loadUI runs before base.start, so the windows and the animation exist before the base start
    /// logic runs.
    /// </summary>
    public override void start() {
        loadUI();
        base.start();
    }

    private void loadUI() {
        cam2 = MembraneCameraWindowPath.getWindow<cuiCameraWindow>();
        zoomIn = new cuiStylerAnimation();
        zoomIn.Target = cam2;
        // The first key places the window at its centre with zero size, and the last key returns
        // it to its own position and size, so the camera view grows outward.
        zoomIn.addRelativeKey(0f, true, new Vector2f(.5, .5), new Vector2f(0, 0), cuiWindowAnimation.AnimationKey.MODE.NONE);
        zoomIn.addRelativeKey(1f, true, cam2.RelativePos, cam2.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
        zoomIn.OnAnimationEnd += afterZoomAnimation;
        zoomButton = TopWindow.getWindowByName("ZoomButton") as cuiButton;
        zoomButton.onClickDelegate += OnZoom;
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
    }

    protected override void OnShow(cuiWindow sender, bool show) {

        if(show) {
            if(!SimulationManager.singleton.STSceneLoaded_StimNeuron) {
                SimulationManager.singleton.ResetSTScene_NeuronStim();
            }
            CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.SynapticCleftToExciatory_P2");
            CameraController.ZoomToPosition(new Vector3(0f, 0f, -15.0f));
        } else {
            HighlightPool.HideAll();
        }
    }

    /// <summary>
    /// Hides the button and labels at once; completion waits for afterZoomAnimation.
    /// </summary>
    void OnZoom(cuiButton sender) {
        zoomIn.apply();
        zoomButton.Show = false;
        TopWindow.getWindowByName("TextTray").Show = false;
        TopWindow.getWindowByName("ExploreTitle.cuiWindow").Show = false;
    }

    void afterZoomAnimation(cuiWindow sender) {
        if (!Completed) {
            Completed = true;
        }
    }
}
