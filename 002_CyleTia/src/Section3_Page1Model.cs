/*
 * A shown page is marked completed at once, zoomed to a fixed view and loaded if needed. OnAP is
 * attached to raise membrane 0's charge by 100 per update while active, vesicle 1 alone goes to
 * the membrane, and Ca-ATPase pulling is disabled on membrane 1. Hiding clears highlights and
 * detaches OnAP.
 */
using UnityEngine;
using static Castle.Defines;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section3_Page1Model:SimPage {
    public Section3_Page1Model()
        : base() {

    }


    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {
            if(!Completed) {
                Completed = true;
            }
            CameraController.ZoomToPosition(new Vector3(4.053728f, 7.744116f, -8.18026f), 30f);

            if(!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.LoadSTScene();
            }
            TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);
            SimulationManager.spaceContainer.vesicles[1].MoveToMembrane();
            SimulationManager.spaceContainer.DisablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[1]);
        } else {
            HighlightPool.HideAll();
            TopWindow.WindowManager.OnUpdate -= new OnWindowUpdate(OnAP);

        }

    }

    private void OnAP() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge += 100;
        }
    }
}
