/*
 * Builds the simple menu bar from an XML layout and exposes its labels, volume tables, exit panel,
 * options panel and status description popup as properties and events. The constructor looks up
 * each named window once and wires button callbacks; later property setters write straight into
 * those windows. Button handlers either toggle local panels, keeping exit and options from showing
 * together, or raise RequestExitMenu, RequestSave, RequestQuit and RequestVolumeChangeEvent for a
 * controller to act on. Volume is shown as radio buttons at levels 0 to 6, mapped to 0..1 by
 * dividing by 6.
 */
using Castle;
using System;
using CyleTia;
using CyleTia.Widgets;
using CyleTia.Configuration;
using UnityEngine;

namespace CyleTia.MenuBar
{
    /// <summary>
    /// This MenuBarView includes:
    /// -Username
    /// -CaseRole
    /// -Save Options
    /// -Exit Button
    /// </summary>
    public class SimpleMenuBarView : MenuBarView, IDisposable
    {
        /// <summary>
        /// These fields are filled once by the constructor from windows found by name; the as casts
        /// leave a field null if the layout has no window of that name and type, and later calls
        /// that use it would then throw.
        /// </summary>
        protected cuiWindow topWindow = null;
        private cuiLabel userNameLabel = null;
        private cuiLabel roleLabel = null;

        private cuiRadioButton exitButton = null;
        public cuiWindow exitLabel = null;
        public cuiWindow exitLabel_Depressed = null;
        public cuiWindow exitTopWindow = null;
        public cuiLabel lastSaveLabel = null;

        private cuiButton yes = null;
        private cuiButton no = null;

        public cuiRadioButton optionsButton = null;
        public cuiWindow optionsLabel = null;
        public cuiWindow optionsLabel_Depressed = null;
        public cuiWindow optionsTopWindow = null;
        private cuiRadioButtonTable musicVolumeRBT = null;
        private cuiRadioButtonTable sfxVolumeRBT = null;

        private cuiButton statusButton;
        private cuiGraphWindow statusButtonIcon;
        private cuiLabel statusLabel = null;

        private cuiLabel applicationVersionLabel = null;

        private cuiRadioButtonTable OptionTabs;

        private PopUpWidget_v2 statusDescription;
        private cuiLabel statusDescriptionLabel;

        /// <summary>
        /// Read from the version label's initial layout text and used as the format string, with
        /// the version as its single argument.
        /// </summary>
        string applicationVersionFormat = string.Empty;


        public SimpleMenuBarView()
        {
            // The font source is loaded before the layout is read.
            Castle.dtManager.loadSourceFromResource("Fonts/SharedAssets_Fonts.xml");

            cuiLayoutReader_XML layoutLoader = new cuiLayoutReader_XML();

            //Create Layout
            layoutLoader.loadFromResource(layoutPath);
            topWindow = layoutLoader.getTopWindow();
            
            //Load the unique Labels
            userNameLabel = topWindow.getWindowByName("UserName") as cuiLabel;
            roleLabel = topWindow.getWindowByName("CaseRole") as cuiLabel;



            //Load the parts that users can interact with LIKE THEY'RE * buttons *

            //Exit Button
            exitButton = topWindow.getWindowByName("QuitButton") as cuiRadioButton;
            // Pressing the exit button only raises RequestExitMenu; the panel is shown when the
            // controller calls back into gotoExitWindow.
            exitButton.onClickDelegate += OnExitButtonDown;
            exitButton.onReleaseDelegate += OnExitButtonRelease;
            
            exitLabel = exitButton.getWindowByName("ExitLabel");
            exitLabel_Depressed = exitButton.getWindowByName("ExitLabel.Down");

            exitTopWindow = topWindow.getWindowByName("ExitBG");
            yes = exitTopWindow.getWindowByName("YesButton") as cuiButton;
            yes.onClickDelegate += OnYesExit;
            no = exitTopWindow.getWindowByName("NoButton") as cuiButton;
            // No shares the exit button's release handler; because its sender is not exitButton,
            // that handler also releases the exit radio button.
            no.onClickDelegate += OnExitButtonRelease;
            

            //Save Button
            statusButton = topWindow.getWindowByName("StatusButton") as cuiButton;
            statusButton.onReleaseDelegate += OnSaveButton;
            statusButtonIcon = topWindow.getWindowByName("StatusIcon") as cuiGraphWindow;
            statusLabel = topWindow.getWindowByName("StatusLabel") as cuiLabel;

            //Version Info
            applicationVersionLabel = topWindow.getWindowByName("VersionLabel") as cuiLabel;
            // Captured before any version is set, because applicationVersion overwrites this
            // label's text.
            applicationVersionFormat = applicationVersionLabel.Text.RawValue;

            //Save Time Label
            lastSaveLabel = exitTopWindow.getWindowByName("SaveTime") as cuiLabel;


            //Option Button
            optionsButton = topWindow.getWindowByName("OptionsButton") as cuiRadioButton;
            optionsButton.onClickDelegate += OnOptionsButtonDown;
            optionsButton.onReleaseDelegate += OnOptionsButtonUp;

            optionsLabel = topWindow.getWindowByName("OptionsLabel");
            optionsLabel_Depressed = topWindow.getWindowByName("OptionsLabel.Down");

            optionsTopWindow = topWindow.getWindowByName("OptionsBG");

            //Volume Bars
            musicVolumeRBT = topWindow.getWindowByName("musicVolumeLevelRadioTable") as cuiRadioButtonTable;
            musicVolumeRBT.onButtonEvent += OnVolumeChange;
            sfxVolumeRBT = topWindow.getWindowByName("sfxVolumeLevelRadioTable") as cuiRadioButtonTable;
            sfxVolumeRBT.onButtonEvent += OnVolumeChange;

            OptionTabs = topWindow.getWindowByName("OptionsTabs") as cuiRadioButtonTable;
            // Only one options tab can be selected at a time.
            OptionTabs.SelectionOption = cuiRadioButtonTable.SelectionOptions.MutuallyExclusive;

            // Both panels start hidden; going through the properties also sets the plain and
            // pressed labels to match.
            optionsTopWindow_Show = false;
            exitTopWindow_Show = false;

            //Status Description
            statusDescription = new PopUpWidget_v2();
            // The layout path is set before TopWindow is read below.
            statusDescription.LayoutPath = "Libraries/MenuBar/MenuBar/Resources/Layouts/Popup_MenuBar_StatusDescription.xml";
            if (statusDescription.TopWindow != null)
            {
                statusDescription.TopWindow.getWindowByType<cuiButton>().OnReleaseDelegate += new Castle.Generics.SenderDelegate<cuiButton>(statusDescription_Button_OnRelease);
                statusDescriptionLabel = (statusDescription.TopWindow.getWindowByName("[Required]Comment") as cuiLabel);
            }
            statusDescription.WindowShowAnimationControllerType = "Castle.ExpandTop_DownWindowAnimator";
            // Parents the popup to this view's top window so it sits in the menu bar's window
            // tree; start is called after setup is complete.
            statusDescription.TopWindow.Parent = TopWindow;

            statusDescription.start();
        }

        public string layoutPath
        {
            get {
                // Read on every access rather than cached, so it follows the current project's
                // configuration.
                MenuBarViewConfiguration config = ProjectController.CurrentProject.getConfig<MenuBarViewConfiguration>(Application.platform);
                return config.LayoutPath; 
            }
        }


        public void gotoOptionsWindow()
        {
            
        }

        public void gotoExitWindow()
        {
            // Showing the exit panel through the property also hides the options panel.
            exitTopWindow_Show = true;
        }

        public void openStatusDescription()
        {
            statusDescription.Show();
		}

        /// <summary>
        /// Lets the controller decide whether a save press opens or hides the popup.
        /// </summary>
        public bool StatusDescription_isShowing
        {
            get { return statusDescription.isShowing; }
        }
		
		/// <summary>
		/// Only sets the text; showing the popup is left to openStatusDescription.
		/// </summary>
		public void setStatusDescription(string description)
        {
            statusDescriptionLabel.Text.RawValue = description;
        }

        public void hideStatusDescription()
        {
            statusDescription.Hide();
        }

        void statusDescription_Button_OnRelease(cuiButton sender)
        {
            hideStatusDescription();
        }

        /// <summary>
        /// Showing the exit panel swaps the exit label for its pressed version, hides the options
        /// panel and releases the options button with release(false); hiding only swaps the labels
        /// back.
        /// </summary>
        protected bool exitTopWindow_Show
        {
            get { return exitTopWindow.Show; }
            set
            {
                exitTopWindow.Show = value;
                if (exitLabel != null)
                    exitLabel.Show = (exitTopWindow.Show == false);
                if (exitLabel_Depressed != null)
                    exitLabel_Depressed.Show = (exitTopWindow.Show == true);

                if (exitTopWindow.Show == true)
                {
                    optionsTopWindow_Show = false;
                    optionsButton.release(false);
                }
            }
        }

        /// <summary>
        /// Swaps only the options labels; it does not touch the exit panel, so callers keep the two
        /// apart.
        /// </summary>
        protected bool optionsTopWindow_Show
        {
            get { return optionsTopWindow.Show; }
            set
            {
                optionsTopWindow.Show = value;
                if (optionsLabel_Depressed != null)
                    optionsLabel_Depressed.Show = (optionsTopWindow.Show == true);
                if (optionsLabel != null)
                    optionsLabel.Show = (optionsTopWindow.Show == false);
            }
        }

        #region overrides

        public event MenuBarViewEvent RequestQuit;
        public event MenuBarViewEvent RequestExitMenu;
        public event MenuBarViewEvent RequestSave;
        public event RequestVolumeChange RequestVolumeChangeEvent;

        public float MusicVolume
        {
            get
            {
                // Scans from the highest button down to index 1 and returns the first pressed one.
                // Example: button 3 pressed gives 3/6 = 0.5; if only button 0 is pressed, or none,
                // the result is 0.
                for (int i = musicVolumeRBT.RadioButtonWindows.Count - 1; i > 0; i--)
                {
                    if (musicVolumeRBT.RadioButtonWindows[i].State == cuiButton.ButtonState.Depressed)
                    {
                        return i/6f;
                    }
                }
                return 0f;
            }
            set
            {
                // Rounds to a level and clamps it to 0..6. Example: 0.5 gives 3, 0.9 gives 5.4
                // rounded to 5, and 1.5 gives 9 clamped to 6.
                int volLVL = Mathf.RoundToInt(value * 6);
                if (volLVL > 6)
                    volLVL = 6;
                if (volLVL < 0)
                    volLVL = 0;

                cuiRadioButton radioButtonToChange = musicVolumeRBT.getButton(volLVL);
                // click(true) selects the button, which may raise onButtonEvent and so send a
                // volume request back out.
                radioButtonToChange.click(true);
            }
        }
        public float SFXVolume
        {
            get
            {
                for (int i = sfxVolumeRBT.RadioButtonWindows.Count - 1; i > 0; i--)
                {
                    if (sfxVolumeRBT.RadioButtonWindows[i].State == cuiButton.ButtonState.Depressed)
                    {
                        return i/6f;
                    }
                }
                return 0f;
            }
            set
            {
                // Same rounding and clamping as MusicVolume, applied to the SFX table.
                int volLVL = Mathf.RoundToInt(value * 6);
                if (volLVL > 6)
                    volLVL = 6;
                if (volLVL < 0)
                    volLVL = 0;

                cuiRadioButton radioButtonToChange = sfxVolumeRBT.getButton(volLVL);
                radioButtonToChange.click(true);
            }
        }

        void OnYesExit(cuiButton sender)
        {
            if (RequestQuit != null)
                RequestQuit(this);
        }

        void OnVolumeChange(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
        {
            // Button 0 stays 0; any other button maps to buttonNum/6. Example: button 4 gives
            // about 0.667.
            float convertVolumeNum = 0f;
            if (buttonNum > 0)
            {
                convertVolumeNum = ((float)buttonNum / 6f);
            }

            OptionSetting whichSetting = OptionSetting.MUSICVOLUME;
            // Any table other than sfxVolumeRBT is reported as music volume.
            if (sender == sfxVolumeRBT)
                whichSetting = OptionSetting.SFXVOLUME;

            if (RequestVolumeChangeEvent != null)
            {
                RequestVolumeChangeEvent(whichSetting, convertVolumeNum);
            }

        }

        /// <summary>
        /// Opening options hides the exit panel and releases the exit radio button so only one
        /// shows as pressed.
        /// </summary>
        void OnOptionsButtonDown(cuiButton sender)
        {
            optionsTopWindow_Show = true;
            exitTopWindow_Show = false;
            exitButton.release(false);
        }

        void OnOptionsButtonUp(cuiButton sender)
        {
            // Releasing the options button hides its panel.
            optionsTopWindow_Show = false;
        }
        void OnExitButtonDown(cuiButton sender)
        {
            if (RequestExitMenu != null)
            {
                RequestExitMenu(this);
            }
        }

        /// <summary>
        /// Hides the exit panel; the exit button is released here only when the call came from No,
        /// since a release of the exit button itself already leaves it released.
        /// </summary>
        void OnExitButtonRelease(cuiButton sender)
        {
            exitTopWindow_Show = false;
            if (sender != exitButton)
            {
                exitButton.release(false);
            }
        }

        /// <summary>
        /// Save is raised on button release, not press.
        /// </summary>
        void OnSaveButton(cuiButton sender)
        {
            if (RequestSave != null)
            {
                RequestSave(this);
            }
        }

        public string userName
        {
            get { return userNameLabel.Text.Value; }
            set
            {
                // Names over 25 characters keep their first 23 and get an ellipsis. Example: a
                // 30-character name becomes 23 characters plus "..." (26); if the 23rd character
                // is already '.', only ".." is added. A 25-character name is kept whole, and value
                // must not be null.
                if (value.Length > 25)
                {
                    userNameLabel.Text.RawValue = value.Substring(0, 23);
                    if (userNameLabel.Text.RawValue[22] == '.')
                        userNameLabel.Text.RawValue += "..";
                    else
                        userNameLabel.Text.RawValue += "...";
                }
                else
                {
                    userNameLabel.Text.RawValue = value;
                }

                // All stylers on the label are re-applied so they match the new text.
                foreach (cuiStyler styler in userNameLabel.getStylersByType<cuiStyler>())
                {
                    styler.apply();
                }
            }
        }            
        public string caseRole {
            get { return roleLabel.Text.Value; }
            set {
                roleLabel.Text.RawValue = value;
                // Only the text width styler is re-applied after the role text changes.
                roleLabel.getStylerByType<cuiStylerTextWidthSize>().apply();
            }
        }            
        public string statusMessage
        {
            get { return statusLabel.Text.Value; }
            set { statusLabel.Text.RawValue = value;}
        }

        string _applicationVersion = string.Empty;
        public string applicationVersion {
            get { return _applicationVersion; }
            set {
                _applicationVersion = value;
                // The getter returns the field just set, so an empty version clears the label
                // instead of formatting it.
                if (applicationVersion != string.Empty)
                    applicationVersionLabel.Text.RawValue = string.Format(applicationVersionFormat, _applicationVersion);
                else
                    applicationVersionLabel.Text.RawValue = string.Empty;
            }
        }        
        public string lastSaveTime
        {
            get { return lastSaveLabel.Text.RawValue; }
            set
            {
                // The label is hidden when the text is empty, which is how OpenExitWindow removes
                // the save time.
                lastSaveLabel.Show = value != string.Empty;
                lastSaveLabel.Text.RawValue = value;
            }
        }

        #endregion overrides

        public cuiWindow TopWindow
        {
            get { return topWindow; }
        }

        public void Dispose()
        {
            
        }
    }
}
