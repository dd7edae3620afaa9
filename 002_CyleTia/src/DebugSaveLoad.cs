/*
 * Debug overlay that saves the running project into named folders, loads one back, sends one to a
 * cloud save, or deletes them all. Start picks the folder that holds the saves from
 * DirectoryOption, creates it if needed and lists its subfolders; each subfolder is one save.
 * OnGUI keeps one menu open at a time and refreshes that list whenever a menu opens. The menus
 * call save, load or send with the chosen folder name. New saves get a suggested name built from
 * the page currently shown in the glossary, guide or case study.
 */
using UnityEngine;
using CyleTia;
using Castle;
using System.IO;
using System;

public class DebugSaveLoad : MonoBehaviour
{
    public enum DIRECTORY_OPTION
    {
        Custom = 0,
        PersistentDataPath = 1,
        StreamingDataPath = 2
    }
    public CyviNia app;
    public DIRECTORY_OPTION DirectoryOption = DIRECTORY_OPTION.PersistentDataPath;
    public string CustomSearchDirectoryPath = string.Empty;
    private bool showSaveMenu;
    private bool showSendMenu;
    private bool showLoadMenu;
    private bool getNewSaveName;
    private string newSaveName = string.Empty;
    private string searchDirectory = string.Empty;
    private string[] directories;
    private Vector2 scrollPosition = new Vector2(0, 0);
    private void Start()
    {
        if (DirectoryOption == DIRECTORY_OPTION.PersistentDataPath)
        {
            // The persistent option nests saves in a DebugGameSaves folder under the current
            // project's game name.
            searchDirectory = Application.persistentDataPath + "/" + ProjectController.CurrentProject.sable_game_name + "/DebugGameSaves/";
        }
        else if (DirectoryOption == DIRECTORY_OPTION.StreamingDataPath)
        {
            searchDirectory = Application.streamingAssetsPath;
        }
        else if (DirectoryOption == DIRECTORY_OPTION.Custom)
        {
            searchDirectory = CustomSearchDirectoryPath;
        }
        // A failure to create the folder is swallowed, and the listing that follows still runs on
        // the same path.
        try
        {
            if (!System.IO.Directory.Exists(searchDirectory))
            {
                System.IO.Directory.CreateDirectory(searchDirectory);
            }
        }
        catch (System.Exception)
        {

        }


        refreshDirectory();
    }

    private void OnGUI()
    {
        // The toggles sit at 5% of the screen height. Opening a menu closes the others and
        // re-reads the folder list, so it reflects saves made or deleted since the last refresh.
        if (GUI.Button(new Rect(0, Screen.height * 0.05f, 100, 25), "Save Case"))
        {
            showSaveMenu = !showSaveMenu;
            if (showSaveMenu)
            {
                showSendMenu = false;
                showLoadMenu = false;
                refreshDirectory();
            }
        }
        if (GUI.Button(new Rect(200, Screen.height * 0.05f, 100, 25), "Send"))
        {
            showSendMenu = !showSendMenu;
            if (showSendMenu)
            {
                showSendMenu = true;
                showSaveMenu = false;
                getNewSaveName = false;
                showLoadMenu = false;
                refreshDirectory();
            }
        }
        else if (GUI.Button(new Rect(100, Screen.height * 0.05f, 100, 25), "Load Case"))
        {
            showLoadMenu = !showLoadMenu;
            if (showLoadMenu)
            {
                showSendMenu = false;
                showSaveMenu = false;
                getNewSaveName = false;
                refreshDirectory();
            }
        }

        if (showLoadMenu)
            drawLoadMenu();
        if (showSaveMenu)
            drawSaveMenu();
        if (showSendMenu)
            drawSendMenu();
        if (getNewSaveName)
            drawGetSaveName();
    }

    private void refreshDirectory()
    {
        Debug.Log("refreshDirectory: " + searchDirectory);
        // Each subfolder of searchDirectory is one save, and every menu draws from this array
        // until the next refresh.
        directories = System.IO.Directory.GetDirectories(searchDirectory);
        if (directories != null)
        {
            Debug.Log("refreshDirectory: " + directories.Length);
        }
    }

    private void drawSaveMenu()
    {
        int guiHor = 0;
        int height = Screen.height - 300 - 75;
        if (height < 375)
            height = 375;
        GUI.Box(new Rect(guiHor, 50, 400, height), string.Empty);
        // The content has one 25-pixel row per save plus the NewSave row at the top, so 4 saves
        // give 125 pixels. scrollPosition is shared by all three menus.
        scrollPosition = GUI.BeginScrollView(new Rect(guiHor, 50, 400, height), scrollPosition, new Rect(0, 0, 400, (directories.Length + 1) * 25));
        if (GUI.Button(new Rect(0, 0, 400, 25), "NewSave"))
        {
            // Opens the name prompt, pre-filled with a name built from the current page and the
            // time.
            getNewSaveName = true;
            showSaveMenu = false;
            newSaveName = getFileName();
        }
        for (int i = 0; i < directories.Length; i++)
        {
            if (GUI.Button(new Rect(0, (25 * (i + 1)), 400, 25), Path.GetFileName(directories[i])))
            {
                // Picking an existing save overwrites it, because save deletes that folder and
                // writes it again.
                save(Path.GetFileName(directories[i]));
                showSaveMenu = false;
            }
        }
        GUI.EndScrollView();
    }

    private void drawSendMenu()
    {
        int guiHor = 100;
        int height = Screen.height - 300 - 75;
        if (height < 375)
            height = 375;
        GUI.Box(new Rect(guiHor, 50, 400, height), string.Empty);
        scrollPosition = GUI.BeginScrollView(new Rect(guiHor, 50, 400, height), scrollPosition, new Rect(0, 0, 400, (directories.Length + 1) * 25));
        for (int i = 0; i < directories.Length; i++)
        {
            if (GUI.Button(new Rect(0, (25 * (i + 1)), 400, 25), Path.GetFileName(directories[i])))
            {
                showSendMenu = false;
                send(Path.GetFileName(directories[i]));
            }
        }
        GUI.EndScrollView();
    }

    private void drawLoadMenu()
    {
        int guiHor = 100;
        int height = Screen.height - 300 - 75;
        if (height < 375)
            height = 375;
        GUI.Box(new Rect(guiHor, 50, 400, height), string.Empty);
        scrollPosition = GUI.BeginScrollView(new Rect(guiHor, 50, 400, height), scrollPosition, new Rect(0, 0, 400, (directories.Length + 1) * 25));
        if (GUI.Button(new Rect(0, 0, 400, 25), "Delete All"))
        {
            // Deletes every listed folder recursively. The array keeps the deleted names until a
            // menu is opened again and the list is refreshed.
            for (int i = 0; i < directories.Length; i++)
            {
                System.IO.Directory.Delete(directories[i], true);
            }
            showLoadMenu = false;
        }
        for (int i = 0; i < directories.Length; i++)
        {
            if (GUI.Button(new Rect(0, (25 * (i + 1)), 400, 25), Path.GetFileName(directories[i])))
            {
                showLoadMenu = false;
                load(Path.GetFileName(directories[i]));
            }
        }
        GUI.EndScrollView();
    }

    private void drawGetSaveName()
    {
        int guiHor = Screen.width / 2 - 200;
        int height = Screen.height - 300 - 75;
        if (height < 375)
            height = 375;
        GUI.Box(new Rect(guiHor, 50, 400, height), string.Empty);
        newSaveName = GUI.TextField(new Rect(guiHor, 50, 400, 50), newSaveName);
        if (GUI.Button(new Rect(guiHor, 100, 400, 50), "Save"))
        {
            save(newSaveName);
            getNewSaveName = false;
            showSaveMenu = false;
        }
        if (GUI.Button(new Rect(guiHor, 150, 400, 50), "Cancel"))
        {
            getNewSaveName = false;
            showSaveMenu = false;
        }
    }

    private void send(string directory)
    {
        if (System.IO.Directory.Exists(searchDirectory + "/" + directory))
        {
            Debug.Log(searchDirectory + "/" + directory);
            string d = searchDirectory + "/" + directory;
            // The path is built with '/' and then converted to the platform separator before it is
            // passed to the cloud save.
            d = d.Replace('/', Path.DirectorySeparatorChar);
            SaveRequestManager_Threaded sr = new SaveRequestManager_Threaded((cmWebConnection_SableAPI_v2)app.sable.castleConnection, d);
            sr.InitiateCloudSave();
        }
    }

    private void load(string directory)
    {
        if (System.IO.Directory.Exists(searchDirectory + "/" + directory))
        {

            // Closes track selection, tears down the running controllers and reloads scenes before
            // deserializing the saved modules from the folder. It then initializes and opens
            // controllers for the loaded data.
            if (app.trackSelectionController != null)
            {
                app.trackSelectionController.close();
            }
            app.DestroyControllers();
            app.loadScenes();
            app.DeserializeModules(searchDirectory + "/" + directory);
            app.InitalizeModuleControllers();
            app.OpenModuleControllers(false);
        }
    }

    private void save(string directoryName)
    {
        // Null, empty or whitespace-only names are ignored.
        if (directoryName == null || directoryName.Trim().Length == 0)
        {
            return;
        }
        // Any existing folder of that name is removed with its contents first, so files from an
        // older save cannot remain beside the new one.
        if (System.IO.Directory.Exists(searchDirectory + "/" + directoryName))
        {
            System.IO.Directory.Delete(searchDirectory + "/" + directoryName, true);
        }
        System.IO.Directory.CreateDirectory(searchDirectory + "/" + directoryName);
        ProjectController.saveProject(app.project, searchDirectory + "/" + directoryName);
    }

    private string getFileName()
    {
        if (app != null)
        {
            iPage page = null;
            // Only the first branch whose condition holds is tried, checked in the order glossary,
            // guide, case study. A glossary or guide page gives "<game>_Guide_<page>_<time>" and a
            // case page gives "<game>_Case_<page>_<time>". If that branch finds no page, the name
            // is just the timestamp.
            if (app.glossary != null && app.glossaryController.isOpen())
            {
                if (app.glossary.tryGetPageByUID(app.glossaryController.LastEntryReferenceID, out page))
                {
                    return ProjectController.CurrentProject.sable_game_name + "_Guide_" + getPageName(page) + "_" + getTimestamp();
                }
            }
            else if (app.guide != null && app.guideController.isOpen)
            {
                if (app.guide.tryGetPageByUID(app.guide.CurrentPageID, out page))
                {
                    return ProjectController.CurrentProject.sable_game_name + "_Guide_" + getPageName(page) + "_" + getTimestamp();
                }
            }
            else if (app.casestudy != null)
            {
                if (app.casestudy.tryGetPageByUID(app.casestudy.CurrentPageID, out page))
                {
                    return ProjectController.CurrentProject.sable_game_name + "_Case_" + getPageName(page) + "_" + getTimestamp();
                }
            }
        }

        return getTimestamp();
    }

    private string getPageName(iPage p)
    {
        if (p != null)
        {
            // A PageRef is named after the page it refers to.
            if (p is PageRef)
                return ((PageRef)p).Page.Name;
            return p.Name;
        }
        return string.Empty;
    }

    private string getTimestamp()
    {
        // The time uses dots instead of colons, which Windows folder names do not allow; the month
        // abbreviation follows the current culture.
        return DateTime.Now.ToString("yyyy MMM dd H.mm.ss");
    }
}
