/*
 * Marks the page completed as soon as it is shown, then resets the scene and moves every vesicle
 * to the membrane under a fixed view; hiding only clears highlights.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section2_Page1Model:SimPage {
    public Section2_Page1Model()
        : base() {

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        
        if(show) {
            CameraController.ZoomToPosition(new Vector3(0.0f, 4.55007f, -18.0f), 30f);
            if(!Completed) {
                Completed = true;
            }
            // The reset runs on every show, so returning to the page always starts the scene over.
            SimulationManager.singleton.ResetSTScene();
            for(int i = 0; i < SimulationManager.spaceContainer.vesicles.Count; i++) {
                SimulationManager.spaceContainer.vesicles[i].MoveToMembrane();
            }
        } else {
            HighlightPool.HideAll();
        }
    }
}
