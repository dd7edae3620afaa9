/*
 * Records window-manager input into XML files that UnitTestPlayer can replay. Start creates one
 * timestamped folder per run under the UnitTest folder beside Assets. Record first saves any
 * current recording, then names a new file after the current module and page and starts capturing.
 * End, or the next Record, serializes the stream to its file and drops it. The current module is
 * picked in this order: an open glossary, an open guide, then the case study.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using Castle;
using Castle.Utilities;
using CyleTia;
using CyleTia.Case;
using CyleTia.Guide;
using CyleTia.Sim;

public class UnitTestWriter : MonoBehaviour
{
    public CyviNia app;
    public cuiWindowManagerMulti_Unity3DOrtho WindowManager;
    
    protected iPage page;
    private string TestDirectory = string.Empty;
    protected string SavePath;

    protected SimpleCaseStudyView view;

    protected cuiInputStream InputStream;


    string getFileName()
    {
        // With module "Case" and page "Intro" the name is "Case_Intro". With no page it is the
        // module name, and with no module it is the project's game name.
        if (this.getCurrentModuleModel() != null && this.getCurrentPage() != null)
            return this.getCurrentModuleModel().Name + "_" + this.getCurrentPage().Name;
        else if (this.getCurrentModuleModel() != null)
            return this.getCurrentModuleModel().Name;
        return ProjectController.CurrentProject.sable_game_name;
    }

    string getTimestamp()
    {
        // Dots stand in for colons, keeping the text usable in a folder name. The month
        // abbreviation follows the current culture.
        return DateTime.Now.ToString("yyyy MMM dd H.mm.ss");
    }
    
    void Start()
    {
        // All recordings made during one run go into this folder.
        TestDirectory = Application.dataPath + "/../UnitTest/" + getTimestamp() + "/";
        if (!Directory.Exists(TestDirectory))
        {
            Directory.CreateDirectory(TestDirectory);
        }
        Debug.Log("UnitTestWriter started. " + TestDirectory);
    }

    protected iModuleModel getCurrentModuleModel()
    {
        if (app != null)
        {
            // An open glossary takes precedence over an open guide, and the case study is used
            // whenever it exists.
            if (app.glossary != null && app.glossaryController.isOpen())
                return app.glossary;
            else if (app.guide != null && app.guideController.isOpen)
                return (iModuleModel)app.guide;
            else if (app.casestudy != null)
                return (iModuleModel)app.casestudy;
        }



        return null;
    }

    protected iPage getCurrentPage()
    {
        iPage eventPage = null;

        if (app != null)
        {

            // The glossary is looked up by its last entry's reference ID. If a lookup finds
            // nothing, eventPage stays null and the file name falls back to the module name.
            if (app.glossary != null && app.glossaryController.isOpen())
                app.glossary.tryGetPageByUID(app.glossaryController.LastEntryReferenceID, out eventPage);
            else if (app.guide != null && app.guideController.isOpen)
                app.guide.tryGetPageByUID(app.guide.CurrentPageID, out eventPage);
            else if (app.casestudy != null)
                app.casestudy.tryGetPageByUID(app.casestudy.CurrentPageID, out eventPage);


        }




        return eventPage;
    }

    protected void OnGUI()
    {

        GUILayout.BeginArea(new Rect(0, 50, 50, 400));
        if (GUILayout.Button("Record"))
        {
            // endTest runs first so the previous recording is saved before a new stream replaces
            // it.
            endTest();
            startTest(this.getFileName());
            InputStream.StartRecording();
        }
        if (GUILayout.Button("Pause"))
        {
            // Pause stops capture but keeps the stream. The buttons have no resume: End saves what
            // was captured, while Record saves it and then starts a new file.
            if (InputStream != null)
                InputStream.StopRecording();
        }
        if (GUILayout.Button("End"))
        {
            endTest();
        }
        GUILayout.EndArea();
    }

    public void startTest(string saveName)
    {
        // Recording the same module and page twice in one run gives the same SavePath.
        this.SavePath = TestDirectory + saveName + ".xml";

        this.InputStream = new cuiInputStream(this.WindowManager);
    }

    private void endTest()
    {
        if (this.InputStream != null)
        {
            InputStream.StopRecording();
            // Serialization errors are logged and not rethrown. The stream is discarded either
            // way.
            try
            {
                Debug.Log(string.Format("Serializing InputStream. [{0}] ", this.SavePath));
                Debug.Log(string.Format("Serializing InputStream. [{0}] mouseEvents.Count: ",this.SavePath) + this.InputStream.MouseEventsList.Count);
                Debug.Log("Serializing InputStream. keyEventsList.Count: " + this.InputStream.KeyEventsList.Count);
                
                cauSerializer.serializeToFile<cuiInputStream>(this.InputStream,SavePath,null);
            }
            catch (Exception e)
            {
                Debug.LogError("UnitTestWriter failed to serialize the events to the following path: " + this.SavePath);
                Debug.LogError("error: " + e);
            }
        }
        // Clearing the stream makes a later End do nothing until Record creates a new one.
        this.InputStream = null;
    }

    // Update is called once per frame
    void Update()
    {

    }

}
