/*
 * Releases both vesicles on the post-fusion scene a while after the camera settles. Showing the
 * page makes the Ca ATPase at membrane 0 position 9 pull, sets starting positions for vesicles 0
 * and 1, hooks a -70 per-update charge on membrane 0 and waits for the zoom. When the zoom ends on
 * an unfinished page, vesReleaseTimer starts, and its callback decouples any vesicle present and
 * completes the page. Reset disables all snares and starts the timer at once, while hiding stops
 * the timer, unhooks the handlers, turns pulling off and re-enables all snares.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page0_3Model : SimPage {
    SimpleMainThreadTimer vesReleaseTimer;

    public Section6_Page0_3Model(){

    }

    public override void start() {
        loadUI();
        base.start();
    }

    void loadUI() {
        // Created once in start with 4000 as its duration and VesRelease as its callback.
        vesReleaseTimer = new SimpleMainThreadTimer(4000, VesRelease);
    }

    protected override void OnPause(cuiButton sender) {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        SimulationManager.singleton.ResetSTScene_PostFusion();
        // The camera is placed at the point that Section6_Page0_2 zooms to, and the zoom below
        // starts from there.
        CameraController.singleton.transform.position = new Vector3(2.25f, 4.8f, -8f);
        CameraController.ZoomToPosition(new Vector3(3.285461f, 6.433195f, -8), 30);
        // The snares stay disabled until the page hides, where EnableAllSnares restores them;
        // OnShow itself never disables them.
        SimulationManager.spaceContainer.DisableAllSnares ();
        vesReleaseTimer.start();
        // These are the same starting positions that OnShow sets.
        SimulationManager.spaceContainer.vesicles[0].StartingPos = new Vector3(-6, 13);
        SimulationManager.spaceContainer.vesicles[1].StartingPos = new Vector3(1, 14);
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            if (!SimulationManager.singleton.STSceneLoaded_PostFusion) {
                SimulationManager.singleton.ResetSTScene_PostFusion();
            }
            CameraController.ZoomToPosition(new Vector3(3.285461f, 6.433195f, -8), 30);
            SimulationManager.spaceContainer.membranes[0].transportersInPositions[9].GetComponent<STCaATPase>().PullParticles = true;
            CameraController.singleton.OnFinishZoom += OnCamFinishMove;
            TopWindow.OnUpdateEvent += OnAP;
            SimulationManager.spaceContainer.vesicles[0].StartingPos = new Vector3(-6, 13);
            SimulationManager.spaceContainer.vesicles[1].StartingPos = new Vector3(1, 14);
        }
        else {
            HighlightPool.HideAll();
            SimulationManager.spaceContainer.membranes[0].transportersInPositions[9].GetComponent<STCaATPase>().PullParticles = false;
            TopWindow.OnUpdateEvent -= OnAP;
            vesReleaseTimer.stop();
            CameraController.singleton.OnFinishZoom -= OnCamFinishMove;

            SimulationManager.spaceContainer.EnableAllSnares();
        }
    }

    void OnCamFinishMove() {
        // An already completed page does not release the vesicles again on later shows.
        if (!Completed)
            vesReleaseTimer.start();
        CameraController.singleton.OnFinishZoom -= OnCamFinishMove;
    }

    void OnAP() {
        if (active)
            SimulationManager.spaceContainer.membranes[0].charge += -70;
        
    }

    void VesRelease() {
        // Each vesicle is checked for null on its own, so a missing vesicle does not stop the
        // other from being released.
        if (SimulationManager.spaceContainer.vesicles[0] != null)
            SimulationManager.spaceContainer.vesicles[0].Decouple();

        if (SimulationManager.spaceContainer.vesicles[1] != null)
            SimulationManager.spaceContainer.vesicles[1].Decouple();

        if (!Completed)
            Completed = true;
    }

}
