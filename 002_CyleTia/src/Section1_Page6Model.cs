/*
 * Zooms to a fixed view and loads the simulation scene if it isn't loaded; OnShow ignores the show
 * flag, so this happens on hide as well as show.
 */
using UnityEngine;
using Castle.Generics;
using Castle.Utilities;
using Castle;
public class Section1_Page6Model:BytePageModel {
    
    public Section1_Page6Model() {

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        CameraController.ZoomToPosition(new Vector3(4.57f, -6.9f, -14.38f));
        if(!SimulationManager.singleton.STSceneLoaded) {
            SimulationManager.singleton.LoadSTScene();
        }
    }
}
