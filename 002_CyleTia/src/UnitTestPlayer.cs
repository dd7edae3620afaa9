/*
 * Replays recorded input files by giving the window manager a stream-driven input collector in
 * place of its own. Start lists the recordings, keeps the manager's original collector and creates
 * the stream collector. Picking a file in the Run list deserializes it into the collector,
 * installs that collector and plays it. When playback stops, OnStop puts the original collector
 * back. While the collector is STOPPED, a cursor image is drawn at the last mouse event's
 * position.
 */
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using CyleTia;
using System.Collections.Generic;
using System.IO;
using System.Linq;


public class UnitTestPlayer : MonoBehaviour
{
    public Texture2D mouseIcon;
    public Texture2D mouseIcon_down;

    public CyviNia app;
    public cuiWindowManagerMulti_Unity3DOrtho mgr;


    protected cuiInputCollector orig_collector;
    protected cuiInputCollector_InputStream collector;

    protected PageView_Base view;

    private string[] fileList;
    private cuiMouseEvent curMouse;

    private bool showSectionPageList = false;

    Vector2 scrollPosition = Vector2.zero;

    private string BaseDir;


    public void loadTest( string filePath)
    {
        // Stops any running replay before its stream is replaced.
        collector.stop();

        cuiInputStream stream = cauSerializer.deserializeFromFile<cuiInputStream>(filePath);

        collector.stream = stream;
        // A new subscription is added on every load, so OnStop can run several times per stop.
        // Each run only reassigns the original collector.
        collector.OnStop += new SenderDelegateResult<AnimationController,string>(OnStop);
    }


    // Use this for initialization
    public void Start()
    {

        // The UnitTest folder sits beside the Assets folder, the same one the writer records into.
        BaseDir = Application.dataPath + "/../UnitTest/";

        fileList = getFileList();

        orig_collector = mgr.InputCollector;
        collector = new cuiInputCollector_InputStream();

        mgr.OnMouseEvent += Mgr_OnMouseEvent;
    }

    private void Mgr_OnMouseEvent(cuiMouseEvent ev)
    {
        curMouse = ev;
    }


    // Update is called once per frame
    void Update()
    {

    }

    protected void OnGUI()
    {
        // Centres the 750-pixel list. On a 1920-wide screen, x = 960 - 375 = 585.
        int x = Screen.width / 2 - 375;

        GUILayout.BeginArea(new Rect(0, 50, 50, 400));
        if (GUILayout.Button("Run:"))
        {
            showSectionPageList = !showSectionPageList;
        }
        if (GUILayout.Button("Pause"))
        {
            collector.pause();
        }
        if (GUILayout.Button("Stop"))
        {
            stopPlaying();
        }
        GUILayout.EndArea();

        if (showSectionPageList)
        {
            // List height is the screen height minus 375, but at least 375. A 1080-pixel screen
            // gives 705, and a 600-pixel screen gives 225, which is raised to 375.
            int wHeight = Screen.height - 300 - 75;

            if (wHeight < 375)
                wHeight = 375;

            GUI.Box(new Rect(x, 50, 750, wHeight), string.Empty);

            // 25 pixels of content per file, so the scroll area covers every button.
            scrollPosition = GUI.BeginScrollView(new Rect(x, 50, 750, wHeight), scrollPosition, new Rect(0, 0, 750, fileList.Length * 25));

            for (int cSec = 0; cSec < fileList.Length; cSec++)
            {
                // Removing the BaseDir prefix leaves a "subfolder/file" label.
                if (GUI.Button(new Rect(0, 25 * cSec, 750, 25), fileList[cSec].Remove(0, BaseDir.Length)))
                {
                    showSectionPageList = false;
                    loadTest(fileList[cSec]);
                    startPlaying();
                }
            }
            GUI.EndScrollView();
        }

        //is it grabbing or not?
        if (collector.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
        {
            GUI.DrawTexture(new Rect(curMouse.Pos.x, curMouse.Pos.y, 50, 50),
                (curMouse.buttonDown(0) ? mouseIcon_down : mouseIcon));
        }
        
    }

    private void startPlaying()
    {
        this.mgr.InputCollector = collector;
        collector.play();
    }

    private void stopPlaying()
    {
        collector.stop();
    }

    private void OnStop(AnimationController sender, string anim)
    {
        this.mgr.InputCollector = orig_collector;
    }



    public string[] getFileList()
    {
        string[] protList = null;
        // Only files exactly one folder below BaseDir are listed. Directory.GetDirectories throws
        // if BaseDir does not exist.
        protList = Directory.GetDirectories(BaseDir);
        List<string> testFiles = new List<string>();
        for (int i = 0; i < protList.Length; i++)
        {
            testFiles.AddRange(Directory.GetFiles(protList[i]) );
        }
        return testFiles.ToArray();
    }



}
