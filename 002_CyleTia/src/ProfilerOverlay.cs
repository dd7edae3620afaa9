/*
 * A MonoBehaviour that draws a bar along the bottom of the screen. It keeps a smoothed frame time
 * and writes samples to a CSV file. Each sample is labelled with the current guide or case-study
 * page, and can carry a popup choice or a custom label when the Sample button is pressed. A sample
 * is also recorded automatically every SampleSecs seconds. Every sample appends a row to an
 * in-memory list and then rewrites the whole file under persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class ProfilerOverlay : MonoBehaviour
{


    public CyleTia.CyviNia app;


	
	/// <summary>
	/// Smoothed frame time in seconds, updated in Update.
	/// </summary>
	float deltaTime = 0.0f;
	float loop = 0.0f;
    bool showList = false;
    int listEntry = 0;
    /// <summary>
    /// Indexed by SampleOptions.Option. Start fills all three slots.
    /// </summary>
    GUIContent[] popupcontent = new GUIContent[3];
    GUIStyle listStyle = new GUIStyle();
    bool picked = false;
    string customLabel = string.Empty;
    public int SampleSecs = 5;
    string pageName = "Case.Start";

    List<MeshData> meshFrameData = new List<MeshData>();
   
    void Start()
    {
        this.popupcontent[(int)SampleOptions.Option.Start] = new GUIContent("Start");
        this.popupcontent[(int)SampleOptions.Option.End] = new GUIContent("End");
        this.popupcontent[(int)SampleOptions.Option.Other] = new GUIContent("Other");
        listStyle.normal.textColor = Color.white;
        // A 2x2 white texture used as the hover background of the popup list entries.
        Texture2D backgroundTexture = new Texture2D(2, 2);

        Color[] pixels = new Color[4];
        for (var i = 0; i < pixels.Length; ++i)
        {
            pixels[i] = Color.white;
        }
        backgroundTexture.SetPixels(pixels);
        backgroundTexture.Apply();
        listStyle.hover.background = backgroundTexture;
        listStyle.onHover.background = backgroundTexture;
        listStyle.padding.left = listStyle.padding.right = listStyle.padding.top = listStyle.padding.bottom = 4;
    }

    void Update()
    {
		// Exponential moving average with weight 0.1. For example, an average of 0.016 s and a
		// frame of 0.026 s give 0.016 + 0.010*0.1 = 0.017 s.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    
        loop += Time.deltaTime;
        if (loop > SampleSecs)
        {
            // The timer is reset to zero instead of having SampleSecs subtracted, so overshoot
            // past the interval is dropped.
            loop = 0;
            RecordSample();
        }
	}

    /// <summary>
    /// An open guide wins and gives "Section:Page". Otherwise the case study's current page name is
    /// used if it is found. If neither applies, the last name is kept.
    /// </summary>
    void UpdatePageName()
    {
            if (app.guideController != null && app.guideController.isOpen)
            {

                CyleTia.iPage pg;
                app.guide.tryGetPageByUID(app.guide.CurrentPageID, out pg);
                pageName = pg.Section.Name + ":" + pg.Name;
               

                
            }
            else
            {
                CyleTia.iPage pg;
                if (app.casestudy != null && app.casestudy.tryGetPageByUID(app.casestudy.CurrentPageID, out pg))
                {
                    pageName = pg.Name;

                }
            }

    }


	void OnGUI()
	{
        // A 30-pixel-high strip across the bottom of the screen.
        GUILayout.BeginArea(new Rect(0, Screen.height - 30, Screen.width, 30));


        GUI.color = Color.blue;
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Sample"))
        {
            string sampleLabel;
            if (listEntry == (int)SampleOptions.Option.Other)
            {
                // For example, page "Case.Start" with Other and custom text "x" gives
                // "Case.Start.x".
                sampleLabel = pageName +"."+customLabel;
            }
            else
            {
                sampleLabel = pageName + "." + popupcontent[listEntry].text;
            }
            RecordSample(sampleLabel);
        }
        GUILayout.Label(pageName);

        Rect r = GUILayoutUtility.GetLastRect();

        // The popup sits just to the right of the page label, and the Space below reserves its
        // width in the layout.
        Rect popupPosition = new Rect(r.x + r.width, 0, 75, r.height);

 
        bool wasClicked = GUILayoutPopup.List(popupPosition, ref showList, ref listEntry, new GUIContent(popupcontent[listEntry].text), popupcontent, listStyle, ListCallBack);
        if (wasClicked)
        {
            picked = true;
        }


        GUILayout.Space(popupPosition.width);
        if (listEntry == (int)SampleOptions.Option.Other)
            customLabel = GUILayout.TextField(customLabel, 50, GUILayout.MinWidth(20));

       
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;

        GUILayout.EndHorizontal();
        GUILayout.EndArea();
	}

    void ListCallBack()
    {
        UnityEngine.Debug.Log("callback");
    }

    /// <summary>
    /// A PageRef is resolved to the name of the page it points to, and a null page gives an empty
    /// string.
    /// </summary>
    string getPageName(CyleTia.iPage p)
    {
        if (p != null)
        {
            if (p is CyleTia.PageRef)
            {
                return ((CyleTia.PageRef)(p)).Page.Name;
            }
            else
                return p.Name;
        }
        return string.Empty;

    }

   
    void RecordSample()
    {
        RecordSample(pageName);
       
    }

    /// <summary>
    /// The note was built from the earlier pageName, so the refresh done here shows up in the next
    /// sample's label. Memory comes from the profiler's total allocated bytes and CPU from the
    /// smoothed frame time in ms with one decimal.
    /// </summary>
    void RecordSample(string note)
    {
        UpdatePageName();
        meshFrameData.Add(new MeshData(note, UnityEngine.Profiling.Profiler.GetTotalAllocatedMemoryLong().ToString(), (deltaTime * 1000.0f).ToString("F1")));
        writeData();
       
    }


    string writeFilePath
    {
        get { return Application.persistentDataPath + Path.DirectorySeparatorChar + "ProfileOutput" + Path.DirectorySeparatorChar + "Profile.csv"; }
    }

    /// <summary>
    /// StreamWriter with only a path overwrites the file, so each call writes the header followed
    /// by every sample recorded so far.
    /// </summary>
    void writeData()
    {
        MeshData newheaders = new MeshData("Page", "Memory Usage", "CPU Time");

        if (!Directory.Exists(Path.GetDirectoryName(writeFilePath)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(writeFilePath));
        }


        using (StreamWriter outfile = new StreamWriter(writeFilePath))
        {

            outfile.WriteLine(newheaders.ToString());
            for (int i = 0; i < meshFrameData.Count; i++)
            {
                outfile.WriteLine(meshFrameData[i].ToString());
            }
        }
        UnityEngine.Debug.Log(writeFilePath);
    }



    #region ServerMethods
    void SendData(string toSend)
    {
    }
    #endregion

    /// <summary>
    /// One CSV row: label, memory and frame time, stored as strings.
    /// </summary>
    public struct MeshData
    {
        public string testNum;
        public string mem;
        public string cpu;
        public MeshData(string test, string mem, string cpu)
        {
            testNum = test;
            this.mem = mem;
            this.cpu = cpu;
        }

        public string ToString()
        {
            MeshData d = this;
            // The fields are joined with commas and nothing is quoted.
            return string.Format("{0},{1},{2}", d.testNum, d.mem, d.cpu);
        }
    }
}
