/*
 * Builds a fixed scene for a page that marks itself completed as soon as it is shown. The camera
 * zooms to a set point, the scene is reset, the second vesicle is moved to the membrane and 24 Ach
 * particles are spawned in region 0. Pulling is then switched off at six channel positions on
 * membrane 1. Hiding the page only clears highlights.
 */
using UnityEngine;
using System.Xml.Serialization;
using Castle;
using Castle.Generics;
using Castle.Utilities;

public class Section4_Page1Model : SimPage {

    public Section4_Page1Model(){

    }

    protected override void OnShow(cuiWindow sender, bool show) {
        if (show) {
            // Showing the page is enough to complete it; no interaction is needed.
            if (!Completed) {
                Completed = true;
            }
            CameraController.ZoomToPosition(new Vector3(0, 0, -12), 30);
            // The reset runs first, so the vesicle move and spawns below are applied to a freshly
            // reset scene.
            SimulationManager.singleton.ResetSTScene();
            SimulationManager.spaceContainer.vesicles[1].MoveToMembrane();
            // Eight Ach particles go to each of the first three spawn points of region 0, 24 in
            // all, so regions[0] needs at least three spawn points.
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[1]);
            SimulationManager.singleton.Spawn(8, ParticleFactory.ParticleEnum.Ach, SimulationManager.spaceContainer.regions[0], SimulationManager.spaceContainer.regions[0].spawnPoints[2]);

            // Positions 4, 6, 8, 9, 11 and 13 must each carry an STNaLigandChannel, because
            // GetComponent returns null for a missing component and the field write would then
            // throw.
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[4].GetComponent<STNaLigandChannel>().pullLigands = false;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[6].GetComponent<STNaLigandChannel>().pullLigands = false;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[8].GetComponent<STNaLigandChannel>().pullLigands = false;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[9].GetComponent<STNaLigandChannel>().pullLigands = false;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().pullLigands = false;
            SimulationManager.spaceContainer.membranes[1].transportersInPositions[13].GetComponent<STNaLigandChannel>().pullLigands = false;
        }
        else {
            // Leaving the page does not restore the pull flags set above, so they stay off for
            // whatever page comes next.
            HighlightPool.HideAll();
        }
    }
}
