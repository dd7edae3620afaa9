/*
 * Holds the values a menu bar displays (user name, case role, application name and version, save
 * status, status description, audio settings) and raises one event per value when its setter
 * receives a different value. Each event passes only the menu bar itself, so a listener rereads
 * whichever properties it needs. Assigning a value equal to the current one raises nothing, and
 * hasTOC and hasSaveStatusButt are plain fields with no events, so they must be set before a
 * controller reads them.
 */
using UnityEngine;
using Castle;
using CyleTia.Configuration;

namespace CyleTia.MenuBar
{
    public class MenuBar : iNamedObject
    {
        //Is there a Table of Contents for this Case?
        public bool hasTOC = false;
        //Is there a Save Button for status saving and syncing?
        public bool hasSaveStatusButt = false;

        //The Name of this Menu Bar
        private string name = string.Empty;
        /// <summary>
        /// Backs iNamedObject; unlike the other properties, a new name raises no event.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        //What was the last status displayed to the Thread
        private Status _Status = new Status();
        /// <summary>
        /// Starts empty, so the first non-empty role raises onCaseRoleChange; assigning the same
        /// text again does not.
        /// </summary>
        private string _CaseRole = string.Empty;
        public string CaseRole
        {
            get { return _CaseRole; }
            set
            {
                // String != compares contents, so only a change of text reaches listeners.
                if (_CaseRole != value)
                {
                    _CaseRole = value;
                    if (onCaseRoleChange != null)
                        onCaseRoleChange(this);
                }
            }
        }
        private string _Username = string.Empty;
        public string Username {
            get { return _Username; }
            set
            {
                if (_Username != value)
                {
                    _Username = value;
                    if (onUsernameChange != null)
                        onUsernameChange(this);
                }
            }
        }
        private string _ApplicationName = string.Empty;
        public string ApplicationName {
            get { return _ApplicationName; }
            set
            {
                if (_ApplicationName != value)
                {
                    _ApplicationName = value;
                    if (onApplicationNameChange != null)
                        onApplicationNameChange(this);
                }
            }
        }

        private string _ApplicationVersion = string.Empty;
        public string ApplicationVersion {
            get { return _ApplicationVersion; }
            set
            {
                if (_ApplicationVersion != value)
                {
                    _ApplicationVersion = value;
                    if (onApplicationVersionChange != null)
                        onApplicationVersionChange(this);
                }
            }
        }

        #region Events
        /// <summary>
        /// All seven events use this one signature and carry no old or new value; listeners read
        /// the current property from sender.
        /// </summary>
        public delegate void MenuBarDelegate(MenuBar sender);
        public event MenuBarDelegate onUsernameChange;
        public event MenuBarDelegate onApplicationNameChange;
        public event MenuBarDelegate onApplicationVersionChange;
        public event MenuBarDelegate onCaseRoleChange;
        public event MenuBarDelegate onStatusChange;
        public event MenuBarDelegate onStatus_DescriptionChange;
        public event MenuBarDelegate onAudioConfigChange;
        #endregion

        /// <summary>
        /// Starts at the default Status value from new Status(); onStatusChange fires only when a
        /// different value is assigned.
        /// </summary>
        public Status Status
        {
            get { return _Status; }
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    if (onStatusChange != null)
                        onStatusChange(this);
                }
            }
        }

        AudioConfiguration _AudioConfig = new AudioConfiguration();
        public AudioConfiguration AudioConfig
        {
            get { return _AudioConfig; }
            set
            {
                // Only assigning a different AudioConfiguration goes through here; changing
                // MusicVolume or SFXVolume on the current object bypasses this setter, so
                // onAudioConfigChange is not raised.
                if (value != _AudioConfig)
                {
                    _AudioConfig = value;
                    if (onAudioConfigChange != null)
                        onAudioConfigChange(this);
                }
            }
        }

        private string _Status_Description = string.Empty;
        public string Status_Description
        {
            get { return _Status_Description; }
            set
            {
                // An empty description is a valid value; the controller treats empty as having no
                // description to show.
                if (_Status_Description != value)
                {
                    _Status_Description = value;
                    if (onStatus_DescriptionChange != null)
                        onStatus_DescriptionChange(this);
                }
            }
        }
    }
}
