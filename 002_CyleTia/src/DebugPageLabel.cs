/*
 * Draws a debug overlay with IMGUI for stepping through and unlocking guide pages in the running
 * app. While the guide controller is open, a bar of buttons near the top centre moves to the
 * previous, next or last page, unlocks every section and page, or toggles a scrollable list of all
 * pages to jump to. Otherwise a single button unlocks the next page. Along the bottom it shows
 * status text from the controllers for the current run type, and a thin strip at the bottom edge
 * toggles the whole overlay.
 */
using UnityEngine;
using static CyleTia.Module;
using Castle;
using CyleTia.Guide;
using CyleTia;

public class DebugPageLabel : MonoBehaviour
{
    /// <summary>
    /// A static copy of _GodMode that Update refreshes every frame, so a value written directly to
    /// it lasts at most one frame.
    /// </summary>
    public static bool GodMode = false;
    public bool _GodMode = false;
    public CyviNia app;
    private Vector2 scrollPosition = new Vector2();
    public bool Hide = false;
    public bool showPageNames = true;
    private bool showSectionPageList = false;

    private void Start()
    {

    }

    private void Update()
    {
        GodMode = _GodMode;
    }

    private void OnGUI()
    {
        // Centres the 400-pixel-wide button area; for example, a 1920-pixel-wide screen gives 760.
        int guiHor = (Screen.width / 2) - 200;
        int guiVer = (Screen.height);

        if (!Hide)
        {
            if (app != null)
            {
                if (app.guideController != null && app.guideController.isOpen)
                {
                    // The buttons form one if/else chain, so at most one of these actions runs per
                    // GUI event.
                    if (GUI.Button(new Rect(guiHor, 0, 100, 25), "Prev"))
                    {
                        app.guideController.requestPrevPage(null);
                    }
                    else if (GUI.Button(new Rect(guiHor + 100, 0, 100, 25), "Next"))
                    {
                        iPage p;
                        if (app.guideController.currentGuide.tryGetNextPage(app.guideController.currentGuide.CurrentPageID, out p))
                        {
                            // Clears the lock on the next page before requesting it. When
                            // tryGetNextPage finds no next page, nothing is requested.
                            p.locked = false;
                            app.guideController.requestNextPage(null);
                        }
                    }
                    else if (GUI.Button(new Rect(guiHor + 200, 0, 100, 25), "Go to End"))
                    {
                        // Closes the guide, points CurrentPageID at the UID of the last page in
                        // iPages, then opens the guide again.
                        app.guideController.close();
                        app.guideController.currentGuide.CurrentPageID = app.guideController.currentGuide.iPages[app.guideController.currentGuide.iPages.Count - 1].UID;
                        app.guideController.open();
                    }
                    else if (GUI.Button(new Rect(guiHor + 200, 25, 100, 25), "Unlock All"))
                    {
                        foreach (iSection s in app.guide.iSections)
                        {
                            s.locked = false;
                            foreach (iPage p in s.iPages)
                            {
                                p.locked = false;
                            }
                        }
                        // Setting the view's guide to null and back assigns it afresh after the
                        // lock flags have changed.
                        GuideController.guideView.CurrentGuide = null;
                        GuideController.guideView.CurrentGuide = app.guide;

                        if (app.casestudyController != null && app.casestudyController.CaseStudy != null)
                        {
                            app.casestudyController.CaseStudy.GuideLockOpen = false;
                        }

                        GuideController.guideView.DisableReturnToCaseButton = false;
                    }
                    else if (GUI.Button(new Rect(guiHor, 25, 100, 25), "Goto"))
                    {
                        showSectionPageList = !showSectionPageList;
                    }
                    if (showSectionPageList)
                    {
                        // The list height is the screen height minus 375, with a minimum of 375: a
                        // height of 1080 gives 705, and 600 gives 375.
                        int height = Screen.height - 300 - 75;
                        if (height < 375)
                            height = 375;
                        GUI.Box(new Rect(guiHor, 50, 400, height), string.Empty);
                        scrollPosition = GUI.BeginScrollView(new Rect(guiHor, 50, 400, height), scrollPosition, new Rect(0, 0, 400, app.guide.iPages.Count * 25));
                        for (int i = 0; i < app.guide.iPages.Count; i++)
                        {
                            // Each label is the section's index in iSections, the section name and
                            // the page name. A PageRef shows its referenced page's name when it
                            // has one.
                            int index = app.guide.iSections.IndexOf(app.guide.iPages[i].Section);
                            string name = index + " " + app.guide.iPages[i].Section.Name + ":" + app.guide.iPages[i].Name;
                            if (app.guide.iPages[i] is PageRef)
                            {
                                if (((PageRef)app.guide.iPages[i]).Page != null)
                                {
                                    name = index + " " + app.guide.iPages[i].Section.Name + ":" + ((PageRef)app.guide.iPages[i]).Page.Name;
                                }
                            }
                            if (GUI.Button(new Rect(0, i * 25, 400, 25), name))
                            {
                                showSectionPageList = false;
                                app.guideController.requestPage(app.guide.iPages[i]);
                            }
                        }
                        GUI.EndScrollView();
                    }
                }
                else
                {
                    if (GUI.Button(new Rect(guiHor + 200, 0, 100, 25), "Unlock Next"))
                    {
                        app.unlockNextPage();
                    }
                }
                if (app.RunType == PlayerType.GuideModule)
                {
                    if (app.guideController != null)
                    {
                        // guiVer starts at the screen height and is moved up to make room for the
                        // status box.
                        guiVer -= 25;
                        GUI.Box(new Rect(0, guiVer, Screen.width, 25), "Guide: " + app.guideController.OnGUI());
                    }
                }
                if (app.RunType == PlayerType.CaseModule)
                {
                    if (showPageNames)
                    {
                        if (app.casestudyController != null && app.guideController != null)
                        {
                            guiVer -= 50;
                            GUI.Box(new Rect(0, guiVer, Screen.width, 100), "Case:" + app.casestudyController.OnGUI() + "\nGuide: " + app.guideController.OnGUI());
                        }
                        else if (app.casestudyController != null)
                        {
                            guiVer -= 50;
                            GUI.Box(new Rect(0, guiVer, Screen.width, 50), "Case:" + app.casestudyController.OnGUI());
                        }
                    }
                }
            }
        }
        // This strip is drawn even when Hide is set, so the overlay can always be brought back.
        if (GUI.Button(new Rect(0, Screen.height - 10, Screen.width, 10), string.Empty))
        {
            Hide = !Hide;
        }
    }
}
