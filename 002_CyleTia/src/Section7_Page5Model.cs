/*
 * Shrinks and regrows a camera window over the simulation, then lets the user zoom it in to mark
 * the page complete. Showing the page places the 3D camera, calls ResetGabaScene and runs zoomOut.
 * When zoomOut ends, the zoom button appears and a camera animation starts. Pressing the button
 * runs zoomIn, and its end completes the page and shows the text tray. While the page is active, a
 * per-update handler lowers membrane 0's charge by 100.
 */
using Castle;
using Castle.Generics;
using Castle.Units;
using UnityEngine;

public class Section7_Page5Model : TextPage {
    private Camera SimulationCamera;
    public WindowPath MembraneCameraPath = new WindowPath();
    private cuiCameraWindow cam2;
    private cuiStylerAnimation zoomOut;
    private cuiStylerAnimation zoomIn;
    private cuiButton zoomButton;
    private cuiButton ExciteButton;
    private cuiWindow ExciteArrow;
    private bool camAnimStarted = false;
    private bool zoomedOut = false;

    public Section7_Page5Model()
        : base() {
    }
    /// <summary>
    /// OnShow applies zoomIn and zoomOut without null checks, so loadUI builds them before
    /// base.start runs.
    /// </summary>
    public override void start() {
        this.loadUI();
        base.start();
    }
    private int i = 0;
    void loadUI() {
        TopWindow.Name = ToString();


        this.zoomButton = (cuiButton)this.TopWindow.getWindowByName("ZoomButton");
        this.zoomButton.onClickDelegate += this.OnZoom;

        this.cam2 = this.MembraneCameraPath.getWindow<cuiCameraWindow>();

        this.zoomOut = new cuiStylerAnimation();
        this.zoomOut.Target = this.cam2;
        // zoomOut keys: at 0 the window's current position and size, at 1 shrunk to size 0.01 at
        // the centre (0.5, 0.5), and at 2 back to the starting values, so the window collapses and
        // regrows over two time units.
        this.zoomOut.addRelativeKey(0f, true, this.cam2.RelativePos, this.cam2.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
        this.zoomOut.addRelativeKey(1.0f, false, new Vector2f(.5, .5), new Vector2f(0.01, 0.01) , cuiWindowAnimation.AnimationKey.MODE.NONE);
        this.zoomOut.addRelativeKey(2.0f, false, this.cam2.RelativePos, this.cam2.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
        this.zoomOut.OnAnimationEnd += this.afterZoomOutAnimation;

        this.zoomIn = new cuiStylerAnimation();
        this.zoomIn.Target = this.cam2;
        // zoomIn grows from zero size at the centre to the position and size that cam2 had when
        // loadUI ran, by time 1.
        this.zoomIn.addRelativeKey(0f, true, new Vector2f(0.5, 0.5), new Vector2f(0,0), cuiWindowAnimation.AnimationKey.MODE.NONE);
        this.zoomIn.addRelativeKey(1f, true, this.cam2.RelativePos, this.cam2.RelativeSize, cuiWindowAnimation.AnimationKey.MODE.NONE);
        this.zoomIn.OnAnimationEnd += this.afterZoomAnimation;
    }
    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
        CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = false;
    }
    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);

    }
    protected override void OnTest(cuiButton sender) {
        base.OnTest(sender);
        ++i;
    }
    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            zoomIn.Speed = 1;
            zoomOut.Speed = 1;
            CameraController.ZoomToPosition(new Vector3(0f, 0.8f, -18f), 30.0f);
            // Play at normalized time 1.0 jumps to the end of the state, so the camera lands in
            // the final pose instead of replaying the move. This happens only when that state is
            // not already current.
            if (!CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("SynapticCleftToExciatory_P3")) {
                CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.SynapticCleftToExciatory_P3", 0, 1.0f);
            }
            this.zoomOut.apply();
            SimulationManager.singleton.ResetGabaScene();
            for (int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
                SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
            }
            SimulationManager.spaceContainer.EnableAllSnares();
            // The -= before += keeps offset subscribed once across repeated shows, which keeps the
            // change at 100 per update.
            TopWindow.WindowManager.OnUpdate -= offset;
            TopWindow.WindowManager.OnUpdate += offset;
        }
        else {
            HighlightPool.HideAll();
            // Speed 0 halts both animations while the page is hidden. The null checks cover a hide
            // before loadUI has built them.
            if (zoomIn != null) {
                zoomIn.Speed = 0;
            }
            if (zoomOut != null) {
                zoomOut.Speed = 0;
            }
        }
    }
    void OnZoom(cuiButton sender) {
        // zoomIn's end handler, afterZoomAnimation, shows the tray again once the growth finishes.
        this.zoomIn.apply();
        this.zoomButton.Show = false;
        this.ShowTextTray(false);
        SetTrayText("Section7.Page5.Line1");
    }
    void afterZoomOutAnimation(cuiWindow sender) {
        // Runs after zoomOut's last key. The zoom button appears only now, so zoomIn cannot start
        // while the window is still shrinking.
        this.zoomButton.Show = true;
        this.AnimateCam();
        this.camAnimStarted = true;
        this.zoomedOut = true;
        this.ShowTextTray(true);
    }
    void AnimateCam() {
        CaseEnvironmentController.otherSingleton.cameraAnimator.enabled = true;
        CaseEnvironmentController.otherSingleton.cameraAnimator.Play("Base Layer.InhibatoryToExciatory_Animation");
    }
    /// <summary>
    /// Completed is set only on the first finished zoom-in, and later zooms just show the tray.
    /// </summary>
    void afterZoomAnimation(cuiWindow sender) {
        if (!Completed) {
            Completed = true;
        }
        this.ShowTextTray(true);
    }

    /// <summary>
    /// Lowers membrane 0's charge by 100 on each update while the page is active.
    /// </summary>
    void offset() {
        if (active) {
            SimulationManager.spaceContainer.membranes[0].charge-=100;
        }
    }
}
