/*
 * Connects a MenuBar model to a menu bar view: model change events are copied into view
 * properties, and view requests for exit, save and volume become controller events or model
 * changes. The constructor subscribes to the model, then load builds the view and pushes the
 * current values, and only then is the view's top window handed to the window manager, so
 * menubarView must exist by that point. Outside code handles saving through OnRequestSave, volume
 * through OnVolumeChange, and supplies the last save time through RequestLastSaveTime.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;

using Castle;
using CyleTia.Configuration;

namespace CyleTia.MenuBar
{
    public class MenuBarController
    {
        MenuBar CurrentMenuBar;
        public MenuBarView menubarView;

        public delegate void MenuBarController_RequestSave(MenuBarController c, Status s);
        public event MenuBarController_RequestSave OnRequestSave;

        public delegate void MenuBarController_RequestVolumeChange(MenuBarController c, AudioConfiguration audioConfig);
        public event MenuBarController_RequestVolumeChange OnVolumeChange;
        /// <summary>
        /// Returns true and sets date when a save time is known; a false return or
        /// default(DateTime) leaves the exit window without a save time.
        /// </summary>
        public delegate bool LastSaveTimeDelegate(out DateTime date);
        public LastSaveTimeDelegate RequestLastSaveTime;

        public MenuBarController(MenuBar menuBar, Castle.cuiWindowManagerMulti_Unity3DOrtho mgr)
        {            
            // A null menu bar is replaced by a default one without a table of contents, so there
            // is always a model to subscribe to.
            if (menuBar == null)
            {
                menuBar =  new MenuBar();
                menuBar.hasTOC = false;
                menuBar.Name = "Default MenuBar";
            }

            this.CurrentMenuBar = menuBar;
            CurrentMenuBar.onApplicationVersionChange += new MenuBar.MenuBarDelegate(updateVersion);
            CurrentMenuBar.onStatusChange += new MenuBar.MenuBarDelegate(updateStatus);
            CurrentMenuBar.onStatus_DescriptionChange += new MenuBar.MenuBarDelegate(updateStatus_Description);
            // Role, application name and user name changes all go to updateDetails, which rewrites
            // both the role and the user name on the view.
            CurrentMenuBar.onCaseRoleChange += new MenuBar.MenuBarDelegate(updateDetails);
            CurrentMenuBar.onApplicationNameChange += new MenuBar.MenuBarDelegate(updateDetails);
            CurrentMenuBar.onUsernameChange += new MenuBar.MenuBarDelegate(updateDetails);
            CurrentMenuBar.onAudioConfigChange += new MenuBar.MenuBarDelegate(updateAudioConfig);

            // Must run before addTopWindow, because load is what creates menubarView.
            load();

            mgr.addTopWindow(menubarView.TopWindow);
        }

        public void load()
        {
            // When hasTOC is false a SimpleMenuBarView is created; each call to load builds a new
            // view and hooks that view's events.
            if (CurrentMenuBar.hasTOC)
            {

            }
            else //otherwise use a SimpleMenuBarView
            {
                menubarView = new SimpleMenuBarView();
            }

            // Copies every current model value into the new view except the status description,
            // which reaches the view only through onStatus_DescriptionChange.
            menubarView.caseRole = CurrentMenuBar.CaseRole;
            updateDetails( CurrentMenuBar);
            updateStatus(CurrentMenuBar);
            updateVersion(CurrentMenuBar);
            updateAudioConfig(CurrentMenuBar);

            //Hook up the Menu Bar's events
            menubarView.RequestExitMenu += View_OnRequestExit;
            menubarView.RequestSave += View_OnRequestSave;
            menubarView.RequestVolumeChangeEvent += View_RequestVolumeChangeEvent;
        }

        public void OpenExitWindow()
        {
            menubarView.gotoExitWindow();

            DateTime lastSaveTime;
            // Short-circuits: the delegate is called only if assigned, and the date is used only
            // when the call returns true and the date is set; otherwise the label text is cleared,
            // which hides it in SimpleMenuBarView.
            if (RequestLastSaveTime != null && RequestLastSaveTime(out lastSaveTime) && lastSaveTime != default(DateTime))
            {
                menubarView.lastSaveTime = string.Format("Last saved at {0}", lastSaveTime.ToString("MMMM dd, yyyy hh:mtt"));
            }
            else
            {
                menubarView.lastSaveTime = string.Empty;
            }
        }

        void View_OnRequestExit(MenuBarView sender)
        {
            OpenExitWindow();
        }
        /// <summary>
        /// Forwards the save request with the current status, then toggles the description popup if
        /// the model has a description: opens it when hidden, hides it when showing. With an empty
        /// description the popup is left as it is.
        /// </summary>
        void View_OnRequestSave(MenuBarView sender)
        {
            if (OnRequestSave != null)
            {
                OnRequestSave(this, CurrentMenuBar.Status);
            }

            //Open Status Description if it exists
            if (CurrentMenuBar.Status_Description != string.Empty)
            {
                if (menubarView.StatusDescription_isShowing == false)
                {
                    sender.openStatusDescription();
                }
                else
                {
                    sender.hideStatusDescription();
                }
            }
        }

        void View_RequestVolumeChangeEvent(OptionSetting whichVolume, float newLVL)
        {
            // Writes into the existing AudioConfig object, so onAudioConfigChange is not raised
            // and the view is not pushed again. Example: SFXVOLUME with 0.5 sets SFXVolume to 0.5,
            // keeps MusicVolume, then sends the whole config through OnVolumeChange.
            if (whichVolume == OptionSetting.MUSICVOLUME)
                CurrentMenuBar.AudioConfig.MusicVolume = newLVL;
            if (whichVolume == OptionSetting.SFXVOLUME)
                CurrentMenuBar.AudioConfig.SFXVolume = newLVL;

            if (OnVolumeChange != null)
            {
                OnVolumeChange(this, CurrentMenuBar.AudioConfig);
            }
        }

        void updateVersion(MenuBar bar)
        {
            menubarView.applicationVersion = bar.ApplicationVersion;
        }
        void updateStatus(MenuBar bar)
        {
            // Maps each status to a short label text; a value with no case leaves the label text
            // unchanged.
            switch (bar.Status)
            {
                case Status.NONE:
                    menubarView.statusMessage = "...";
                    break;
                case Status.LOADING:
                    menubarView.statusMessage = "Loading";
                    break;
                case Status.REQUEST_SAVE:
                    menubarView.statusMessage = "Save";
                    break;
                case Status.SAVED:
                    menubarView.statusMessage = "Saved.";
                    break;
                case Status.SAVING:
                    menubarView.statusMessage = "Saving...";
                    break;
				case Status.REQUEST_SYNC:
	                    menubarView.statusMessage = "Sync";
	                    break;
	                case Status.SYNCED:
	                    menubarView.statusMessage = "Synced.";
	                    break;
	                case Status.CLOUD_SYNCING:
	                    menubarView.statusMessage = "Syncing...";
	                    break;
	                case Status.ERROR:
	                    menubarView.statusMessage = "Alert";
	                    break;
            }
        }
        void updateStatus_Description(MenuBar bar)
        {
            menubarView.setStatusDescription(bar.Status_Description);
        }
        void updateDetails(MenuBar menuBar)
        {
            menubarView.caseRole = menuBar.CaseRole;
            menubarView.userName = menuBar.Username;
        }
        /// <summary>
        /// Setting the view volumes clicks radio buttons, which can raise the view's volume event
        /// and so come back into View_RequestVolumeChangeEvent with the rounded level.
        /// </summary>
        void updateAudioConfig(MenuBar sender)
        {
            menubarView.MusicVolume = sender.AudioConfig.MusicVolume;
            menubarView.SFXVolume = sender.AudioConfig.SFXVolume;
        }
    }
}
