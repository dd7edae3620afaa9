/*
 * Shows the post-fusion state. On every show, VGCa hooks a per-update handler that adds 100 to
 * membrane 1 charge and marks the page completed. If the post-fusion scene is not loaded, the page
 * builds it with Ca ATPase pulling off on membrane 0 and ten Ca particles. Hiding the page unhooks
 * the handler.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page0Model : SimPage {
    public Section6_Page0Model(){

    }

    protected override void OnUIReset(cuiButton sender) {
        base.OnUIReset(sender);
        SetTrayText("Section6.Page0.Line1");
        CameraController.ZoomToPosition(new Vector3(-8.7f, -12.92f, -5.57f));
        // Reset loads the regular scene, not the post-fusion scene that OnShow checks for.
        SimulationManager.singleton.ResetSTScene();
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        base.OnShow(sender, show);
        if (show) {
            // VGCa subscribes OnActivateVG on each show and hiding removes it, so only one
            // subscription is live at a time.
            VGCa();
            if (!SimulationManager.singleton.STSceneLoaded_PostFusion) {
                SimulationManager.singleton.ResetSTScene_PostFusion();

                // Pulling on membrane 0's Ca ATPases is turned off only when the scene is rebuilt
                // here, not when it was already loaded.
                SimulationManager.spaceContainer.DisablePullOnAllCaATPaseOnMembrane(SimulationManager.spaceContainer.membranes[0]);
                SimulationManager.singleton.Spawn(10, ParticleFactory.ParticleEnum.Ca, SimulationManager.spaceContainer.regions[0], new Vector3(-12.8f, -9.5f, 0f));
                ik.Show = false;
            }
            
            
        }
        else {
            HighlightPool.HideAll();
            TopWindow.OnUpdateEvent -= OnActivateVG;
        }
    }

    void VGCa() {
        CameraController.ZoomToPosition(new Vector3(-8.7f, -12.92f, -5.57f));
        TopWindow.OnUpdateEvent += OnActivateVG;
        Completed = true;
    }

    void OnActivateVG() {
        if (active) {
            SimulationManager.spaceContainer.membranes[1].charge += 100;
        }
    }
}
