/*
 * Adds a per-update charge to membrane 0 that starts at +100 and switches to -70 once the camera
 * zoom finishes; at that point the VGCa arrow appears and the page completes. Each show resets the
 * value to 100 and hooks both handlers, and hiding the page unhooks them.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page0_1Model : SimPage {
    cuiWindow arrow;
    /// <summary>
    /// Amount added to membrane 0 charge on each active update: 100 while zooming and -70 after
    /// OnCamZoomFin.
    /// </summary>
    int charge = 100;

    public Section6_Page0_1Model(){

    }

    public override void start() {
        loadUI();
        base.start();
    }

    void loadUI() {
        arrow = TopWindow.getWindowByName("VGCaArrow");
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            CameraController.ZoomToPosition(new Vector3(1.74f, 5.6f, -7.38f), 30);
            TopWindow.OnUpdateEvent += OnActivateVG;
            CameraController.singleton.OnFinishZoom += OnCamZoomFin;
            charge = 100;
            if (!SimulationManager.singleton.STSceneLoaded_PostFusion) {
                SimulationManager.singleton.ResetSTScene_PostFusion();
            }
            ik.Show = false;
        }
        else {
            HighlightPool.HideAll();
            TopWindow.OnUpdateEvent -= OnActivateVG;
            CameraController.singleton.OnFinishZoom -= OnCamZoomFin;
        }
    }

    void OnCamZoomFin() {
        // The handler unhooks itself first, so the arrow, completion and value change happen once
        // per show.
        CameraController.singleton.OnFinishZoom -= OnCamZoomFin;
        arrow.Show = true;
        Completed = true;
        charge = -70;
    }
    void OnActivateVG() {
        if (active) {
            SimulationManager.spaceContainer.membranes[0].charge += charge;
        }
    }
}
