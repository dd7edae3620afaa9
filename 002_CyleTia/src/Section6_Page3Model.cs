/*
 * On show, zooms the camera, resets the scene only if it is not already loaded, and hooks offset
 * to the window manager's update; while the page is active, each update lowers membrane 0's charge
 * by 100.
 */
using UnityEngine;
using Castle;
using Castle.Units;
using Castle.Generics;

public class Section6_Page3Model : BytePageModel {

        public Section6_Page3Model() { }
    
    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            CameraController.ZoomToPosition(new Vector3(2.65f, -4.41f, -5.07f), 30f);
            if(!SimulationManager.singleton.STSceneLoaded) {
                SimulationManager.singleton.ResetSTScene();
            }
            // Removing before adding keeps a single subscription across repeated shows.
            TopWindow.WindowManager.OnUpdate -= offset;
            TopWindow.WindowManager.OnUpdate += offset;
        } else {
            HighlightPool.HideAll();
        }
    }

    private void offset() {
        if(active) {
            SimulationManager.spaceContainer.membranes[0].charge = SimulationManager.spaceContainer.membranes[0].charge - 100;
        }
    }
}
