/*
 * Draws a debug IMGUI overlay. While no space container is loaded, its buttons load one of the
 * simulation scenes. Once one is loaded, a single button spawns one calcium particle at the first
 * spawn point of the first region.
 */
using UnityEngine;

public class MembraneSim_DebugOveray : MonoBehaviour
{
    void OnGUI()
    {
        // OnGUI runs on every GUI event, and GUILayout.Button returns true only on the event where
        // it was clicked.
        if (SimulationManager.spaceContainer == null)
        {
            if (GUILayout.Button("Load Empty Membranes"))
                SimulationManager.singleton.LoadTester();
            if (GUILayout.Button("Load ST Scene"))
                SimulationManager.singleton.LoadSTScene();
			if (GUILayout.Button("Load NeuronStim"))
				SimulationManager.singleton.LoadSTScene_NeuronStim();
            if (GUILayout.Button("Load PostFusion"))
                SimulationManager.singleton.LoadSTScene_PostFusion();
			if (GUILayout.Button("Load GabaScene"))
				SimulationManager.singleton.LoadGabaScene();
        }
        else
        {
            // Requires the loaded container to have at least one region with at least one spawn
            // point.
            if (GUILayout.Button("Add 1 Calcium"))
                SimulationManager.singleton.Spawn(1,
                    ParticleFactory.ParticleEnum.Ca,
                    SimulationManager.spaceContainer.regions[0],
                    SimulationManager.spaceContainer.regions[0].spawnPoints[0]);
        }
    }
}
