/*
 * Debug overlay that lists every Sim known to SimManager and opens or closes each one's first
 * scene. It also has buttons that force a garbage collection or unload unused assets, and a box
 * showing the total allocated memory.
 */
using UnityEngine;
using CyleTia;
using System.Collections.Generic;
using CyleTia.Sim;

public class DebugSimManager : MonoBehaviour
{
    private bool openManageSim = false;
    private List<Sim> sims;
    private Vector2 scrollPosition = new Vector2(0, 0);
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnGUI()
    {
        if (GUI.Button(new Rect(0, Screen.height * 0.05f + 25 + 25, 100, 25), "Manage Sim"))
        {
            openManageSim = !openManageSim;
            if (openManageSim)
            {
                // Takes the list when the panel opens; it is whatever list object SimManager.Sims
                // returns at that moment.
                sims = SimManager.Sims;
            }
        }

        drawManageSim();

        if (GUI.Button(new Rect(0, Screen.height * 0.05f + 75, 100, 25), "GC.Collect"))
        {
            System.GC.Collect();
        }
        if (GUI.Button(new Rect(0, Screen.height * 0.05f + 100, 100, 25), "Resource.Unload"))
        {
            Resources.UnloadUnusedAssets();
        }

        // Integer division by 1,000,000 shows whole megabytes; for example, 254,300,000 bytes
        // shows as 254.
        GUI.Box(new Rect(0, Screen.height * 0.05f + 125, 100, 25), string.Format("TotalAlloc: {0} ", UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory() / 1000000));
    }

    private void drawManageSim()
    {
        if (openManageSim)
        {
            int guiHor = 100;
            int height = Screen.height - 300 - 75;
            if (height < 375)
                height = 375;
            GUI.Box(new Rect(guiHor, 50, 400, height), string.Empty);
            scrollPosition = GUI.BeginScrollView(new Rect(guiHor, 50, 400, height), scrollPosition, new Rect(0, 0, 400, (sims.Count + 1) * 25));

            Sim sim = null;
            for (int i = 0; i < sims.Count; i++)
            {
                sim = sims[i];
                GUI.Label(new Rect(guiHor, (25 * (i + 1)), 100, 25), sim.Name);
                // Only the first scene of each sim is checked, opened and closed, so every sim
                // needs at least one scene.
                if (sim.SimScenes[0].IsLoaded)
                {
                    if (GUI.Button(new Rect(guiHor + 100, (25 * (i + 1)), 100, 25), "Close Sim"))
                    {
                        closeSim(sim);
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(guiHor + 100, (25 * (i + 1)), 100, 25), "Open Sim"))
                    {
                        openSim(sim);
                    }
                }
            }

            GUI.EndScrollView();
        }
    }

    private void closeSim(Sim sim)
    {
        sim.SimScenes[0].CloseSim();
    }

    private void openSim(Sim sim)
    {
        sim.SimScenes[0].OpenSim();
    }
}
