/*
 * Marks the page completed on first show and rebuilds a scene with 24 Ach particles and all
 * ligands enabled on membrane 1. While the page is active, 100 is added to membrane 1 charge on
 * every update. Hiding the page clears highlights and unhooks the charge handler.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section6_Page1Model : SimPage {
    int i;
    public Section6_Page1Model(){

    }
    protected override void OnPause(cuiButton sender)
    {
        base.OnPause(sender);
    }

    protected override void OnUIReset(cuiButton sender)
    {
        base.OnUIReset(sender);
    }
    protected override void OnTest(cuiButton sender)
    {
        base.OnTest(sender);
        i++;
    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            if (!Completed)
                Completed = true;
            CameraController.ZoomToPosition(new Vector3(4.57f, -3.36f, -4.27f), 30);
            // The scene is reset on every show, with no STSceneLoaded check, and is followed by
            // the same 24-particle spawn.
            SimulationManager.singleton.ResetSTScene();
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[1]);
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[2]);

            // Each show adds one subscription and each hide removes one, keeping a single
            // subscription while the page is shown.
            TopWindow.OnUpdateEvent += OnActivateVG;
            SimulationManager.spaceContainer.EnableAllLigandsOnMembrane(SimulationManager.spaceContainer.membranes[1]);
        }
        else {
            HighlightPool.HideAll();
            TopWindow.OnUpdateEvent -= OnActivateVG;
        }
    }
    void OnActivateVG() {
        // Charge rises by 100 per active update with no cap here, so it grows for as long as the
        // page stays shown.
        if (active)
            SimulationManager.spaceContainer.membranes[1].charge += 100;
    }
}
