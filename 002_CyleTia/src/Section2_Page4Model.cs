/*
 * On show, resets the scene and moves vesicles only when it isn't loaded, zooms to a fixed view,
 * marks the page completed and attaches OnAP. OnAP adds 100 to membrane 0's charge on each window
 * update while active. Hiding clears highlights and detaches OnAP.
 */
using UnityEngine;
using static Castle.Defines;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section2_Page4Model:SimPage {
    public Section2_Page4Model()
        : base() {

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if(show) {

            if(!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.ResetSTScene();
                for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
                    SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
                }


            }
            CameraController.ZoomToPosition(new Vector3(5.28f, 8.24f, -3.32f), 30f); 
            if(!Completed) {
                Completed = true;
            }
            TopWindow.WindowManager.OnUpdate += new OnWindowUpdate(OnAP);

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
