/*
 * Lets a single guide page be viewed in a scene. Start sizes the viewport, makes a SimpleGuideView
 * the top window and deserializes the project's guide module. After a frame countdown, Update
 * calls openPage once to show page Page of section Section and start its block conditions. The
 * OnGUI buttons save the guide to Temp/guide.xml and reload it from there into the view.
 */
using UnityEngine;
using System.Collections.Generic;
using CyleTia.Guide;
using CyleTia.Case;
using Castle;

public class GuidePageTester : MonoBehaviour {

    SimpleGuideView guideView;
    Guide guide;

    public int Section;
    public int Page;
    public cuiWindowManager_Unity mgr;
    /// <summary>
    /// Countdown run by Update: openPage fires when it reaches 0, on the 16th frame, and it stops
    /// at -2.
    /// </summary>
    int counter = 15;

	// Use this for initialization
	void Start () {
        // The viewport is 36 pixels shorter than the screen and starts at y = 18. For a 1920x1080
        // screen, the region is 1920x1044 and its center is (960, 522).
        mgr.Viewport.Resolution = new Castle.Units.Vector2i(Screen.width, Screen.height);
        mgr.Viewport.ScreenSize = new Castle.Units.Vector2i(Screen.width, Screen.height - 36);
        mgr.Viewport.ViewportRegion = new Castle.Units.Regioni(0, 18, Screen.width, Screen.height - 36);
        mgr.Viewport.CastleSpaceCenter = new Castle.Units.Vector2i((int)(mgr.Viewport.ViewportRegion.Size.x * 0.5f), (int)(mgr.Viewport.ViewportRegion.Size.y * 0.5f));
        guideView = new SimpleGuideView(SimpleGuideView.SupportedAspectRatio.Native);

        mgr.setTopWindow(guideView.TopWindow);


        // If there are several guide modules, the last one wins; guide is null when the model is
        // not a Guide.
        foreach (CyleTia.Module module in CyleTia.ProjectController.CurrentProject.Module)
        {
            if (module.Type == CyleTia.Module.ModuleType.GuideModule)
            {
                guide = module.deserializeModel(Castle.Utilities.cauSerializer.DeserializeMode.FromResources) as Guide;
                if (guide == null)
                    Debug.Log("no guide found!");
            }
        }
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(200, 0, 100, 25), "Save Guide"))
        {
            SerializeGuide();
            Debug.Log("Save GuideTemp");
        }
        else if (GUI.Button(new Rect(300, 0, 100, 25), "Load Guide"))
        {
            Debug.Log("Load Guide Temp");
            // The view drops its guide and page before the old guide is disposed.
            guideView.CurrentPage = null;
            guideView.CurrentGuide = null;

            guide.Dispose();
            guide = null;
            string saveDataPath = Castle.Utilities.UnityPaths.Join(Application.dataPath, "..", "Temp");
            guide = Castle.Utilities.cauSerializer.deserializeFromFile<Guide>(saveDataPath + "/guide.xml");
            // A guide read from file has init run before it is shown.
            guide.init();

            openPage();
        }
    }

    void Update()
    {
        // Traced from 15: values 15 to 1 only count down, 0 opens the page and drops the counter
        // to -1, -1 drops it to -2, and after that no branch runs.
        if (counter == 10)
        {
            counter--;
        }
        else if (counter == 0)
        {
            openPage();
            counter--;
        }
        else if (counter >= -1)
        {
            counter--;
        }
    }

    void openPage()
    {
        guideView.CurrentGuide = guide;
        // Out-of-range indices show no page, but the view still gets the guide.
        if (guide != null && guide.Sections.Count > Section)
            if (guide.Sections[Section].Pages.Count > Page)
            {
                guideView.CurrentPage = guide.Sections[Section].Pages[Page];
                if (!guideView.CurrentPage.isCompleted)
                {
                    // Block conditions start only for a page that is not yet completed, each one
                    // given the shown page.
                    for (int i = 0; i < guideView.CurrentPage.Block.Count; ++i)
                    {
                        guideView.CurrentPage.Block[i].start(guideView.CurrentPage);
                    }
                }
            }
    }

    void SerializeGuide()
    {
        string saveDataPath = Castle.Utilities.UnityPaths.Join(Application.dataPath, "..", "Temp");
        // Saving happens only if the Temp folder next to the project's data folder already exists.
        if (System.IO.Directory.Exists(saveDataPath))
        {
            // The same file is written once for each guide module found, always from the guide
            // field.
            foreach (CyleTia.Module module in CyleTia.ProjectController.CurrentProject.Module)
            {
                if (module.Type == CyleTia.Module.ModuleType.GuideModule)
                {
                    List<System.Type> extraSerializeTypes = new List<System.Type>();
                    extraSerializeTypes.Add(typeof(Case));
                    Castle.Utilities.cauSerializer.serializeToFile(guide, saveDataPath + "/guide.xml");
                }
            }
        }
        else
        {
            UnityEngine.Debug.LogError("Cannot serialize Case. Directory doesn't exist. Ignore if you are in editor and didn't enter a username.");
        }
    }
}
