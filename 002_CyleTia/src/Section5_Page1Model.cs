/*
 * Marks the page completed when shown and rebuilds a scene in which the ligand channels on
 * membrane 1 pull Ach. The camera zooms to a lower point, the scene is reset, the second vesicle
 * is moved to the membrane and 24 Ach particles are spawned. Pulling is then switched on at six
 * channel positions. Hiding the page only clears highlights.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section5_Page1Model : SimPage {
    public Section5_Page1Model(){

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            // The page completes on first display, with no learner action required.
            if (!Completed) {
                Completed = true;
            }
            CameraController.ZoomToPosition(new Vector3(0, -5, -12), 30);
            SimulationManager.singleton.ResetSTScene();
            SimulationManager.spaceContainer.vesicles[1].MoveToMembrane();
            // Eight Ach particles go to each of three spawn points in region 0, 24 in all.
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[1]);
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[2]);
            // Pulling is enabled after the reset and the spawns, so it applies to the rebuilt
            // scene; hiding the page does not switch it off again.
            EnableLigandChannels(true);
        }
        else {
            HighlightPool.HideAll();
        }
    }
    /// <summary>
    /// Writes enable into the STNaLigandChannel at membrane 1 positions 4, 6, 8, 9, 11 and 13. A
    /// position without that component makes the write throw.
    /// </summary>
    void EnableLigandChannels(bool enable) {
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[4].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().pullLigands = enable;
        SimulationManager.spaceContainer.membranes[1].transportersInPositions[13].GetComponent<STNaLigandChannel>().pullLigands = enable;
    }
}
