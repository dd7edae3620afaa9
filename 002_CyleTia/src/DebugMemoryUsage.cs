/*
 * Runs a debug pass that, after a track is picked, visits each part of the app one action per
 * frame and logs managed memory along the way. step drives a state machine in Update: it
 * deserializes modules, initializes and opens the controllers, moves through every case page,
 * requests each guide page, shows the three legend views, and visits every glossary entry. OnGUI
 * draws the memory figure, shows the track buttons while step is 0, and lists the log. PickTrack
 * moves step from 0 to 1. After step 8, step becomes 9, which no case handles, so Update idles.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle.Layouts;
using Castle.Generics;
using CyleTia;
using CyleTia.Actions;
using CyleTia.Case;
using CyleTia.Guide;
using CyleTia.References;
using CyleTia.Sim;
using System.Linq;

public class DebugMemoryUsage : MonoBehaviour {

    /// <summary>
    /// Used from step 1 onward to deserialize and open modules.
    /// </summary>
    public CyviNia cyviNia;
    
    private Vector2 scrollPos = new Vector2();
    
    private List<string> logItems = new List<string>();
    private int pageIndex = 0;
    private int manualPageIndex = 0;
    private int glossaryPageIndex = 0;
    private int legendPageIndex = 0;
    /// <summary>
    /// The case page currently open. It starts as the first case page and is replaced in step 4.
    /// </summary>
    private iPage page = null;

    private TrackGroup pickedTrack = null;
    private List<TrackGroup> trackGroups;
    private List<Sim> sims;
    private List<Module> modules;
    private Case_v2 theCase;
    private Guide_v2 theGuide;
    private Glossary theGlossary;

    private int step = 0;

	// Use this for initialization
	void Start () {
        // Read once. OnGUI builds one button per track from it while step is 0.
        trackGroups = ProjectController.ResourceProject.TrackGroups;   
	}
	
	// Update is called once per frame
	void Update () {
        
        switch (step)
        {
            case 0:
                break;
            case 1:
                AddToLog("CyviNia.DeserializeFreshModules.Start");
                cyviNia.DeserializeFreshModules();
                AddToLog("CyviNia.DeserializeFreshModules.End");
                step = 2;
                sims = SimManager.Sims;
                modules = cyviNia.project.Module;
                // Looks up the case, guide and glossary models by module type. Each later step
                // walks one of them.
                theCase = (modules.Find(x => (x.Type == Module.ModuleType.CaseModule_v2)).ModuleModel as Case_v2);
                theGuide = (modules.Find(x => (x.Type == Module.ModuleType.GuideModule_v2)).ModuleModel as Guide_v2);
                theGlossary = (modules.Find(x => (x.Type == Module.ModuleType.GlossaryModule)).ModuleModel as Glossary);

                cyviNia.LoginController.close();
                page = theCase.iPages[0];
                break;
            case 2:
                AddToLog("CyviNia.InitalizeModuleControllers.Start");
                cyviNia.InitalizeModuleControllers();
                AddToLog("CyviNia.InitalizeModuleControllers.End");
                step = 3;
                break;
            case 3:
                AddToLog("CyviNia.OpenModuleControllers.Start");
                cyviNia.OpenModuleControllers(false);
                AddToLog("CyviNia.OpenModuleControllers.End");
                step = 4;
                break;
            case 4:
                // Handles one case page per frame. The page at pageIndex-1 is hidden only when
                // pageIndex is 2 or more.
                if (pageIndex < theCase.iPages.Count)
                {
                    if (pageIndex - 1 > 0)
                    {
                        theCase.iPages[pageIndex-1].TopWindow.Show = false;
                    }
                    
                    // For an unloaded page, the current page is set never to be destroyed and is
                    // ended. The next page then comes from the case and is started in the case
                    // view's content area. The log names the page being left, and pageIndex
                    // advances whether or not a switch happened.
                    if (!theCase.iPages[pageIndex].IsLoaded)
                    {
                        AddToLog("Opening Case Page: " + page.Name + ", UID=" + page.UID);
                        page.DestroyPreference = CyleTia.Page.PageLayoutDestroy.Never_Destroy;
                        page.end();
                        theCase.tryGetNextPage(page, out page);
                        page.start(cyviNia.casestudyController.CaseView.ContentArea);
                    }
                    ++pageIndex;
                }
                else
                {
                    step = 5;
                    cyviNia.casestudyController.close();
                    
                }
              break;
            case 5:
            // guide
            if (!cyviNia.guideController.isOpen)
                cyviNia.guideController.open();
            // Makes one requestNextPage call per frame, as many times as the guide has pages. The
            // log takes the name by index, which need not be the page actually shown.
            if (manualPageIndex < theGuide.iPages.Count)
                {
                AddToLog("Opening Guide Page: " + theGuide.iPages[manualPageIndex].Name);
                cyviNia.guideController.requestNextPage(null);
                ++manualPageIndex;
                }
                else
                {
                    step = 6;
                    cyviNia.guideController.close();
                }
                break;
            case 6:
                // legend
                if (theGuide.legend != null)
                {
                    // Shows the mini, full and pull-out legends on three consecutive frames, and
                    // moves to step 7 on the fourth.
                    switch(legendPageIndex)
                    {
                        case 0:
                            AddToLog("Opening miniLegend");
                            theGuide.legend.miniLegend.TopWindow.Show = true;
                            ++legendPageIndex;
                            break;
                        case 1:
                            AddToLog("Opening fullLegend");
                            theGuide.legend.fullLegend.TopWindow.Show = true;
                            ++legendPageIndex;
                            break;
                        case 2:
                            AddToLog("Opening pullOutLegend");
                            theGuide.legend.pullOutLegend.TopWindow.Show = true;
                            ++legendPageIndex;
                            break;
                        case 3:
                            step = 7;
                            break;
                    }
                }
                else
                {
                    AddToLog("NO LEGEND");
                    step = 7;
                }
                break;
            case 7:
                // glossary
                if (!cyviNia.glossaryController.isOpen())
                    cyviNia.glossaryController.open();
                // Visits one glossary entry per frame by ReferenceID. The glossary controller is
                // left open afterwards.
                if (glossaryPageIndex < theGlossary.iPages.Count)
                {
                    AddToLog("Opening Glossary Entry: " + theGlossary.iPages[glossaryPageIndex].ReferenceID);
                    cyviNia.glossaryController.GoToEntry(theGlossary.iPages[glossaryPageIndex].ReferenceID);
                    ++glossaryPageIndex;
                }
                else
                {
                    step = 8;
                }
                break;
            case 8:
                // Logs the finish once. Step 9 matches no case, so Update does nothing from then
                // on.
                AddToLog("Track: " + pickedTrack.Name + " FINISHED.");
                ++step;
                // finish
                break;
        }
	}

    void OnGUI()
    {
        // Redrawn on every GUI event, with the current memory figure as the full-screen box label.
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), GetMemoryUsage());

        switch (step)
        {
            case 0:
                GUILayout.Label("To Begin, select a track.");
                for (int i = 0; i < trackGroups.Count; ++i)
                {
                    if (GUILayout.Button(trackGroups[i].Name))
                    {
                        PickTrack(trackGroups[i]);
                    }
                }
                break;
        }

        scrollPos = GUILayout.BeginScrollView(scrollPos, GUILayout.ExpandHeight(true), GUILayout.ExpandWidth(true));
        for (int i = 0; i < logItems.Count; ++i)
        {
            GUILayout.Label(logItems[i]);
        }
        GUILayout.EndScrollView();
    }

    private void PickTrack(TrackGroup tG)
    {
        pickedTrack = tG;
        logItems.Add("Picked Track: " + tG.Name);
        step = 1;
    }

    private string GetMemoryUsage()
    {
        // Bytes are divided by 1,000,000 and truncated, so 12,345,678 bytes shows as 12 MB.
        // Collection is not forced, so the figure includes garbage not yet collected.
        int iMB = (int)(GC.GetTotalMemory(false) / 1000000);
        return string.Format("{0} MB", iMB);
    }

    private void AddToLog(string s)
    {
        logItems.Add(s + " [Memory: " + GetMemoryUsage() + "]");
        // An infinite y offset scrolls the log view to its bottom on the next layout.
        scrollPos = new Vector2(0, float.PositiveInfinity);
    }
}
