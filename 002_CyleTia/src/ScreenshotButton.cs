/*
 * Saves a screenshot through an on-screen button that is always shown or toggled with F6. The
 * capture runs as a frame countdown. At 10 the listed behaviours that are enabled are turned off,
 * at 5 a coroutine captures the screen at the end of the frame, and when the count reaches 0 those
 * behaviours are turned back on. The file name is built from the open glossary, guide or
 * case-study page and a timestamp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenshotButton : MonoBehaviour {

    public CyleTia.CyviNia app;
    public MonoBehaviour[] DisableBeforeScreenShot;
    /// <summary>
    /// Holds only the behaviours this class disabled, so ones that were already off stay off.
    /// </summary>
    private Queue<MonoBehaviour> ReenableAfterScreenShot = new Queue<MonoBehaviour>();
    public bool AlwaysShowButton = true;
    public int ScaleFactor = 2;
    bool showButton;
    /// <summary>
    /// Frames left in the countdown; 0 means idle.
    /// </summary>
    int takeScreenshot = 0;
	
    public void OnGUI()
    {
        if (AlwaysShowButton || showButton)
        {
            // The button is hidden while a countdown runs, so a second request cannot restart it.
            if (takeScreenshot == 0 &&
                GUI.Button(new Rect((int)(Screen.width * .7), 0, (int)(Screen.width * .2), (int)(Screen.height * .05)), "Screenshot"))
            {
                takeScreenshot = 10;
            }
        }
    }



    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.F6))
        {
            showButton = !showButton;
        }
        if (takeScreenshot == 10)
        {
            foreach (MonoBehaviour mb in DisableBeforeScreenShot)
            {
                if (mb.enabled)
                {
                    ReenableAfterScreenShot.Enqueue(mb);
                    mb.enabled = false;

                }
            }
        }
        else if (takeScreenshot == 5)
        {
            StartCoroutine(captureScreenshot());
        }

        // Trace: the click sets 10, and this Update disables behaviours and drops the count to 9.
        // The frame at 5 starts the capture and drops it to 4. The frame at 1 drops it to 0 and
        // re-enables everything.
        if (takeScreenshot > 0)
        {
            takeScreenshot--;
            if (takeScreenshot == 0)
            {
                while (ReenableAfterScreenShot.Count > 0)
                {
                    ReenableAfterScreenShot.Dequeue().enabled = true;
                }
            }
        }
        else if (takeScreenshot < 0)
        {
            takeScreenshot = 0;
        }
    }


    IEnumerator captureScreenshot()
    {
        // Waiting for the end of the frame lets the capture happen after rendering.
        yield return new WaitForEndOfFrame();
        try
        {
            string filePath = Application.dataPath + "/../Screenshots/" + getFileName() + ".png";
            if (!System.IO.Directory.Exists(Application.dataPath + "/../Screenshots/"))
            {
                System.IO.Directory.CreateDirectory(Application.dataPath + "/../Screenshots/");
            }
            // ScaleFactor multiplies the output resolution. For example, 2 gives a file twice the
            // screen's width and height.
            Application.CaptureScreenshot(filePath, ScaleFactor);
            
        }
        catch (System.Exception e)
        {

            Debug.LogException(e);
        }
     
    }

    string getFileName()
    {
        if (app != null)
        {
            CyleTia.iPage pg;
            // The glossary is checked first, then the guide, then the case study. If the glossary
            // is open but its page is not found, none of the other branches run and only the
            // timestamp is used.
            if (app.glossary != null && app.glossaryController.isOpen())
            {


                if (app.glossary.tryGetPageByUID(app.glossaryController.LastEntryReferenceID, out pg))
                {
                    return CyleTia.EditorProjectController.CurrentProject.sable_game_name + "_Guide_" + getPageName(pg) + "_" + getTimestamp() ;
                }
            }
            else if (app.guide != null && app.guideController.isOpen)
            {


                if (app.guide.tryGetPageByUID(app.guide.CurrentPageID, out pg))
                {
                    return CyleTia.EditorProjectController.CurrentProject.sable_game_name + "_Guide_" + getPageName(pg) + "_" + getTimestamp() ;
                }
            }
            else if (app.casestudy != null && app.casestudy.tryGetPageByUID(app.casestudy.CurrentPageID, out pg))
            {
                return CyleTia.EditorProjectController.CurrentProject.sable_game_name + "_Case_" + getPageName(pg) + "_" + getTimestamp();
            }
        }
        return getTimestamp();
    }

    string getTimestamp()
    {
        // Dots separate the time parts, so no colons appear in the file name.
        return System.DateTime.Now.ToString("yyyy MMM dd H.mm.ss");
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
}
