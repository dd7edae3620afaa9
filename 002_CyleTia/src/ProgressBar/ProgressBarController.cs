/*
 * Builds a column of section buttons from a list of Section records and keeps the buttons in step
 * with the book's page state. CreateLayout makes two containers, a scrolling window and a plain
 * window, and puts one radio button group (ht) into whichever one DisableScrolling selects. The
 * DisableScrolling setter later moves the contents between the two containers. Each button stores
 * its section UID in its message text, and most lookups match on that text: open, toggle, lock,
 * depress, show. Clicks go through onSectionClick and then UnfoldMenu or ResetSectionPositions,
 * which share the expanded and currentSelection flags. After that the controller raises the open
 * events and plays sounds that were registered in the constructor.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

using System.Xml.Serialization;

using Castle;
using Castle.Units;
using Castle.Generics;
using static Castle.Defines;
using Castle.Utilities;

using System.Linq;

namespace ProgressBar {
    /// <summary>
    /// Owns both container windows and destroys them in Dispose. Creating a controller builds the
    /// whole layout immediately, so the prefab and sound sources must be resolvable when the
    /// constructor runs.
    /// </summary>
    public class ProgressBarController : IDisposable {

        public enum SIDE_ALIGNMENT { LEFT, RIGHT };
        /// <summary>
        /// Raised from onPageClick with the clicked button's message text, which is the page UID,
        /// and only when that button ends up depressed.
        /// </summary>
        public event ProgressBarController_ButtonEvent toggleButtonEvent;
        /// <summary>
        /// Raised from onSectionClick with the button number reported by the radio group, whenever
        /// a section button ends up depressed.
        /// </summary>
        public event ProgressBarButtonEvent            ProgressBarSectionOpen;
        /// <summary>
        /// Raised right after ProgressBarSectionOpen for the same click, carrying the section UID
        /// taken from the button's message text instead of its index.
        /// </summary>
        public event ProgressBarButtonEventID          ProgressBarSectionOpenByUID;
        public delegate void ProgressBarController_ButtonEvent(string controllerName);
        public delegate void ProgressBarButtonEvent(ProgressBarController sender, int buttonNum);
        public delegate void ProgressBarButtonEventID(ProgressBarController sender, string sectionID);

        // dtSourceManager to get prefabs and default sounds from
        protected dtSourceManager source;
        protected dtSourceManager musicSource;

        // Sound manager for progress bar
        casSoundManager soundManager;
        /// <summary>
        /// Set only by its initializer, so it is still false whenever the constructor checks it.
        /// </summary>
        bool            soundsPopulated = false;

        ////// UI Layout //////
        protected cuiWindow          highlightWindow;

        // Scrolling UI elements 
        protected  cuiScrollingWindow progressBar;
        // Non scrolling UI elements
        cuiWindow nonScrollingProgressBar;

        
        // Window that currently holds the sections
        public cuiWindow SectionArea
        {
            get
            {
                // The DisableScrolling flag alone decides which container is returned. Callers
                // therefore always get the window that currently holds the radio group after a
                // move.
                return DisableScrolling ? nonScrollingProgressBar : progressBar as cuiWindow;
            }
        }

        /// <summary>
        /// With the RIGHT default, the constructor's call to updateSideAlignment places the bar
        /// against the right edge, using its 0.090 width.
        /// </summary>
        protected SIDE_ALIGNMENT sideAlignment = SIDE_ALIGNMENT.RIGHT;


        // Change side of progress bar 
        public SIDE_ALIGNMENT SideAlignment
        {
            get
            {
                return sideAlignment;
            }
            set
            {
                sideAlignment = value;
                // Setting this repositions both containers at once. It also resets their vertical
                // position to 0, which discards any earlier VerticalRelativePosition.
                updateSideAlignment();
            }
        }


        // Set and get the relative position of the Progress bar
        public float VerticalRelativePosition
        {
            get
            {
                return progressBar.RelativePos.y;
            }
            set
            {
                progressBar.RelativePos = new Vector2f(progressBar.RelativePos.x, value);
                // The non-scrolling container copies the scrolling bar's x, so the two windows
                // stay aligned whichever one is visible.
                nonScrollingProgressBar.RelativePos = new Vector2f(progressBar.RelativePos.x, value);
            }
        }

        // Select session (don't allow deselect)
        public bool PreventSectionDeselect
        {
            get
            {
                // True only for the PreventRelease option. Any other selection option reads as
                // false, even if it was never set through this property.
                return ht.SelectionOption == cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive_PreventRelease;
            }
            set
            {
                if (value)
                {
                    ht.SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive_PreventRelease;
                }
                else
                {
                    ht.SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive;
                }
            }
        }

        // Height of progress bar
        public virtual float RelativeHeight
        {
            get
            {
                return progressBar.RelativeSize.y;
            }
            set
            {
                progressBar.RelativeSize = new Vector2f(progressBar.RelativeSize.x, value);
                // The non-scrolling window copies the scrolling bar's width, so setting the height
                // never changes the width of either container.
                nonScrollingProgressBar.RelativeSize = new Vector2f(progressBar.RelativeSize.x, value);

            }
        }

        // Width of progress bar
        public virtual float RelativeWidth
        {
            get
            {
                return progressBar.RelativeSize.x;
            }
            set
            {
                progressBar.RelativeSize = new Vector2f(value, progressBar.RelativeSize.y);
                nonScrollingProgressBar.RelativeSize = new Vector2f(value, progressBar.RelativeSize.y);
                // Right alignment puts x at 1 minus the width, so a width change has to move the
                // bar. For example, a width of 0.09 puts x at 0.91, and a width of 0.12 puts it at
                // 0.88.
                updateSideAlignment();
            }
        }



        // Update progress bar location to be on the left, or right of the screen
        protected virtual void updateSideAlignment()
        {
            // Both branches set y to 0, so calling this after VerticalRelativePosition undoes that
            // position.
            if (sideAlignment == SIDE_ALIGNMENT.LEFT)
            {
                progressBar.RelativePos = new Vector2f(-0.001273885f, 0);
                nonScrollingProgressBar.RelativePos = new Vector2f(-0.001273885f, 0);
            }
            else if (sideAlignment == SIDE_ALIGNMENT.RIGHT)
            {
                // The non-scrolling window also uses the scrolling bar's width here, which is
                // valid because both width setters keep the two widths equal.
                progressBar.RelativePos = new Vector2f(1 - progressBar.RelativeSize.x, 0);
                nonScrollingProgressBar.RelativePos = new Vector2f(1 - progressBar.RelativeSize.x, 0);
            }
        }


        // Access to buttons created by the progress bar 
        public virtual cuiWindow getEntry(string uid)
        {
            // Only the container that SectionArea currently returns is searched. It holds every
            // section button because the DisableScrolling setter moves all children across.
            List<cuiRadioButton> entryList = SectionArea.getAllSubWindowsByType<cuiRadioButton>();

            // Matches on the raw message text, which CreateLayout sets to the section UID.
            // List.Find returns null when no button carries that UID.
            return entryList.Find(win => win.MessageText.RawValue == uid);
        }

        

        // Height of each button 
        protected float sectionButtonHeight = 0.115f;

        // Get & set button height 
        public virtual float SectionButtonHeight
        {
            get
            {
                return sectionButtonHeight;
            }
            set
            {
                sectionButtonHeight = value;
                // The buttons are re-stacked from the top, because changing the height makes every
                // stored position stale.
                float relativeY = 0;

                // Only direct children of the group are handled. Hidden windows keep their
                // position and take up no space, so the visible buttons close ranks over them.
                foreach (cuiWindow win in ht.SubWindows)
                {
                    // Resize window 
                    if (win is cuiRadioButton)
                    {
                        // Only radio buttons are resized. Other child windows keep their own
                        // height, but they are still stacked if they are shown.
                        win.RelativeSize = new Vector2f(1, sectionButtonHeight);
                    }

                    // Update relative position
                    if (win.Show)
                    { 
                        // Each shown window moves down by 99% of its own height, so neighbours
                        // overlap slightly. At height 0.115 the second window starts at 0.11385
                        // and the third at 0.2277.
                        win.RelativePos = new Vector2f(0, relativeY);

                        // Increment relative Y 
                        relativeY += win.RelativeSize.y * 0.99f;
                    }
                }

                // Update scrolling size 
                progressBar.calculateScrollSize();
            }
        }


        // Get & set bool for using scrolling or non-scrolling 
        bool disableScrolling = true;
        public bool DisableScrolling
        {
            get
            {
                return disableScrolling;
            }
            set
            {
                // Acts only when the flag actually changes. Setting the current value again moves
                // nothing and only rewrites the flag.
                if (value && !disableScrolling)
                {
                    // Move everything to non scrolling UI
                    nonScrollingProgressBar.Show = true;
                    // Always takes index 0, so the loop ends only once each reparented child has
                    // left the scrolling window's list.
                    while (progressBar.SubWindows.Count != 0)
                    {
                        progressBar.SubWindows[0].Parent = nonScrollingProgressBar;
                    }
                    // The target container is attached under the same parent as the one being
                    // emptied before that one is hidden.
                    nonScrollingProgressBar.Parent = progressBar.Parent;

                    progressBar.Show = false;
                }
                else if (!value && disableScrolling)
                {
                    // Move everything back to scrolling UI
                    progressBar.Show = true;
                    // Mirrors the move above, in the other direction, with the same reliance on
                    // reparenting emptying the source list.
                    while (nonScrollingProgressBar.SubWindows.Count != 0)
                    {
                        nonScrollingProgressBar.SubWindows[0].Parent = progressBar;
                    }
                    nonScrollingProgressBar.Show = false;
                    // Here the hide happens before the reparent, which is the reverse of the order
                    // used in the other branch.
                    progressBar.Parent = nonScrollingProgressBar.Parent;
                }

                // The flag is written last, so SectionArea reports the old container until the
                // move is complete.
                disableScrolling = value;
            }
        }

        // list of current radio buttons created
        protected List<cuiRadioButton> sectionButtonList = new List<cuiRadioButton>();

        // The two different progress bars and group that is used
        protected cuiRadioButtonGroup ht;
        // layout for creating page buttons
        protected cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();


        // Variables used for progress bar tweening
        protected List<Section> sections = new List<Section>();
        /// <summary>
        /// -1 means no section has been unfolded yet. UnfoldMenu sets it to the index it receives.
        /// </summary>
        protected int currentSelection = -1;
        /// <summary>
        /// True after UnfoldMenu and false after ResetSectionPositions. Click handling reads it to
        /// decide whether to collapse before unfolding again.
        /// </summary>
        protected bool expanded = false;


        // Sounds 
        // Construct sounds from file
        protected void populateSounds()
        {
            // Get all sounds from txt file
            List<dtTextInterface> sounds = musicSource.getTexts();

            // Add all found sound files to cas sound manager
            foreach (dtTextInterface snd in sounds)
            {
                // Sounds already registered under the same UID are skipped, so building several
                // controllers does not register duplicates.
                if (soundManager.getSound(snd.getUID()) == null)
                {
                    // The text entry's UID becomes the sound name and its value is passed as the
                    // source. Lookups such as "ProgressBar.Sound.Section.Open" depend on those
                    // UIDs.
                    casSound.makeSound(soundManager, snd.getUID(), snd.Value, "SFX");
                }

            }
        }
        
        // Constructor(s)
        public ProgressBarController(List<Section> sections)
        {
            // The prefab source must be linked before CreateLayout, which reads section layouts,
            // the fallback button and the highlight prefab from it.
            source = new dtSourceManager("BookEditor_SharedAssets/Resources/Configuration/SharedAssets_PrefabPaths.xml");
            source.linkManager(dtManager.getDTManager());

            // XML sound file
            musicSource = new dtSourceManager("BookEditor_SharedAssets/Resources/Configuration/SharedAssets_Sound.xml");
            musicSource.linkManager(dtManager.getDTManager());
            // The shared sound manager is fetched before populateSounds, which registers into it.
            soundManager = casSoundManager_Unity.getSoundManager();


            // Populate sounds map
            if (!soundsPopulated)
            {
                // Because soundsPopulated is still false, this runs for every new controller. The
                // skip-by-UID check in populateSounds keeps repeated registration harmless.
                populateSounds(); 
            }

            // Create progress bar layout
            CreateLayout(sections);
            // Has to follow CreateLayout, because it positions the containers that CreateLayout
            // creates.
            updateSideAlignment();
        }





        /// <summary>
        /// Only the two containers are destroyed explicitly. Event subscribers and the sections
        /// list are left as they are.
        /// </summary>
        public virtual void Dispose()
        {
            Debug.Log("~ProgressBarController");
            // Both containers are destroyed, whichever one is active now.
            if (progressBar != null) {
                progressBar.destroy();
            }
            if (nonScrollingProgressBar != null) {
                nonScrollingProgressBar.destroy();
            }
        }
        
        // Create progress bar layout
        protected virtual void CreateLayout(List<Section> sections)
        {
            // The caller's list is kept by reference. The lock, hide, show and complete methods
            // later change its entries in place.
            this.sections = sections;

            // Create progress bar 
            progressBar = cuiScrollingWindow.makeScrollingWindow(null, "ProceduralProgressBar");
            // The scrolling bar is built even when scrolling starts out disabled, so the
            // DisableScrolling setter always has a target to move contents into.
            progressBar.RelativeSize = new Vector2f(0.090, 1);
            progressBar.Show = true;

            // Scroll size is recalculated automatically, including from nested windows. Explicit
            // calculateScrollSize calls are still made after layout changes.
            progressBar.AutoScrollSize = true;
            progressBar.AutoScrollSizeRecursive = true;

            // Anchors the container to the right, vertically centred, with a small offset. The
            // same settings are applied to the non-scrolling container below.
            cuiStylerAnchor stylerAnchor = new cuiStylerAnchor();
            stylerAnchor.Target = progressBar.Parent;
            stylerAnchor.Horizontal = AlignmentHorizontal.RIGHT;
            stylerAnchor.Vertical = AlignmentVertical.MIDDLE;
            stylerAnchor.RelativeOffset = new Vector2f(0.05, 0.05);
            progressBar.addStyler(stylerAnchor);


            // Create non scrolling progress bar
            nonScrollingProgressBar = cuiWindow.makeWindow(null, "NonScrollingProceduralProgressBar");
            // Same width and height as the scrolling bar. That equality is what lets the size and
            // position setters copy values between the two.
            nonScrollingProgressBar.RelativeSize = new Vector2f(0.090, 1);
            nonScrollingProgressBar.Show = true;

            // Create layout of progress bar
            cuiColorWindow background = cuiColorWindow.makeColorWindow(nonScrollingProgressBar, "0x050505", "ProgressBar.Background");
            // The colour backdrop always goes into the non-scrolling container, whatever
            // DisableScrolling is at creation.
            background.RelativePos = new Vector2f(0, -0.01f);
            background.RelativeSize = new Vector2f(1.010f, 1.02f);

            cuiStylerAnchor stylerAnchor_ = new cuiStylerAnchor();
            stylerAnchor_.Target = nonScrollingProgressBar.Parent;
            stylerAnchor_.Horizontal = AlignmentHorizontal.RIGHT;
            stylerAnchor_.Vertical = AlignmentVertical.MIDDLE;
            stylerAnchor_.RelativeOffset = new Vector2f(0.05, 0.05);
            nonScrollingProgressBar.addStyler(stylerAnchor_);


            // Add styling to progress bar
            cuiGameObjectWindow progressBarBackground;
            // The prefab background goes into whichever container is active. With the default flag
            // value of true, that is the non-scrolling one.
            if (DisableScrolling)
            {
                progressBarBackground = cuiGameObjectWindow.makeGameObjectWindow(nonScrollingProgressBar, "$NewBar.Background", "Background.cuiWindow");
            }
            else
            {
                progressBarBackground = cuiGameObjectWindow.makeGameObjectWindow(progressBar, "$NewBar.Background", "Background.cuiWindow");
            }
            progressBarBackground.RelativeSize = new Vector2f(1.1, 1.20000004768372f);
            progressBarBackground.RelativePos = new Vector2f(0.0f, 0.0f);
            progressBarBackground.Show = true;

            // The radio group is created inside the active container. Every later lookup through
            // ht or SectionArea depends on this placement.
            if (DisableScrolling)
            {
                ht = cuiRadioButtonGroup.makeRadioButtonGroup(nonScrollingProgressBar, String.Empty, "SectionRadioGroup");
            }
            else
            {
                ht = cuiRadioButtonGroup.makeRadioButtonGroup(progressBar, String.Empty, "SectionRadioGroup");
            }
            ht.RelativeSize = new Vector2f(1, 1);
            ht.RelativePos = new Vector2f(0, 0);
            ht.Show = true;
            // Every button event from the group goes to onSectionClick, which filters out anything
            // that is not a direct section button.
            ht.onButtonEvent += onSectionClick;


            // Create sections 
            float relativeY = 0;
            // One radio button is built per section, in list order. That keeps sectionButtonList
            // and the group's buttons in the same order as sections.
            for (int i = 0; i < sections.Count; ++i)
            {
                // Runs before the section's button is made and gets the same Y offset. In this
                // class it adds nothing.
                createSectionEntries(sections[i], ht, relativeY);

                // Load layout from XML
                layoutReader.loadFromResource(source.getTextValue(sections[i].Resource));

                // If the section's resource does not yield a radio button at the top, the fixed
                // fallback layout is loaded. Every section therefore gets a button of the same
                // type.
                cuiRadioButton rb = layoutReader.getTopWindow() as cuiRadioButton;
                if (rb == null)
                {
                    layoutReader.loadFromResource(source.getTextValue("NewProgressBar.ProgressBarManual.EmbeddedDark"));
                    rb = layoutReader.getTopWindow() as cuiRadioButton;
                }
                // The name gets the suffix "Section". The UID in the message text, not the name,
                // is what the lookups compare.
                rb.Name = sections[i].Name + "Section";
                rb.Parent = ht;
                // This UID is the key used by getEntry, openSection, togglePage and the lock and
                // unlock lookups in sectionButtonList.
                rb.MessageText.RawValue = sections[i].UID;
                rb.RelativeSize = new Vector2f(1, SectionButtonHeight);
                // Buttons stack with a 1% overlap. With the default height of 0.115, three
                // sections sit at 0, 0.11385 and 0.2277.
                rb.RelativePos = new Vector2f(0, relativeY);
                rb.Show = true;

                // A locked section starts disabled and read-only, with the disabled title font.
                SetButtonDisabled(rb, sections[i].Locked);

                // Set text of button
                cuiLabel label = rb.getSubWindowByName("SectionTitle.cuiLabel") as cuiLabel;
                if (label != null)
                {
                    label.Text.RawValue = sections[i].Name;
                }
                // The button is recorded in sectionButtonList as well. LockButton and UnlockButton
                // search that list rather than the group.
                ht.addSubWindow(rb);
                sectionButtonList.Add(rb);


                // Calculate next section offset 
                relativeY += rb.RelativeSize.y * 0.99f;

                // Attach delegate for colour change
                rb.onReleaseDelegate += onSectionRelease;
            }


            // Create highlight window
            if (DisableScrolling)
            {
                // One highlight window is shared by the whole bar. AttachHighlight later moves it
                // under another window, and onPageClick hides it.
                highlightWindow = cuiGameObjectWindow.makeGameObjectWindow(nonScrollingProgressBar, source.getTextValue("NewBar.Highlight"), "highlightWindow");
            }
            else
            {
                highlightWindow = cuiGameObjectWindow.makeGameObjectWindow(progressBar, source.getTextValue("NewBar.Highlight"), "highlightWindow");
            }

            highlightWindow.RelativeSize = new Vector2f(1.0f, 1.0f);
            highlightWindow.RelativePos = new Vector2f(0f, 0f);
            // Starts hidden and appears only once AttachHighlight reparents it.
            highlightWindow.Show = false;

            // Always recalculated on the scrolling bar, even when the non-scrolling container is
            // the one in use.
            progressBar.calculateScrollSize();
        }


        /// <summary>
        /// Hook called once per section before its button is built, with the group and that
        /// section's Y offset. It is empty in this class.
        /// </summary>
        protected virtual void createSectionEntries(Section section, cuiWindow groupParent, float sectionY)
        {
        }

        


        // Public functions for updating progress bar from book
        public virtual void ChangePageOrder(string pageUID, int newIndex)
        {
            // Searches one level below each child of the group for a button whose message text
            // equals the page UID. The first match ends the search.
            cuiWindow entry = null;

            for (int i = 0; i < ht.SubWindows.Count; ++i)
            {
                // Only direct children of each group child are checked. A page button nested
                // deeper is reported as not found.
                entry = ht.SubWindows[i].SubWindows.Find(b => b is cuiButton && (b as cuiButton).MessageText.RawValue == pageUID);

                if (entry != null)
                {
                    break;
                }
            }

            if (entry != null)
            {
                // The page button is reordered within its own parent's child list, not within the
                // group.
                List<cuiWindow> list = entry.Parent.SubWindows;
                list.Remove(entry);
                // newIndex applies after the removal, so it is the final position. List.Insert
                // throws when newIndex is greater than the remaining count.
                list.Insert(newIndex, entry);

                float offset = 0;

                // Every sibling is re-stacked at its full height, without the 0.99 overlap that
                // section buttons use. For example, heights of 0.1 and 0.2 give offsets of 0 and
                // 0.1.
                for(int i = 0; i < list.Count; ++i)
                {
                    list[i].RelativePos = new Vector2f(list[i].RelativePos.x, offset);
                    offset += list[i].RelativeSize.y;
                }
            }
            else
            {
                // A missing UID only logs an error, and no order changes.
                Debug.LogError("Could not find matching page button in progress bar with UID: " + pageUID);
            }
        }

        public void openSection(string uid)
        {
            // Every section button is released first, so only the matching one ends up selected.
            foreach(cuiWindow win in ht.SubWindows)
            {
                if (win is cuiRadioButton)
                {
                    (win as cuiRadioButton).release();
                }
            }
            // Counts only the radio buttons among the group's children, so the index skips any
            // other windows under the group.
            int sectionIndex = 0;
            foreach (cuiWindow win in ht.SubWindows)
            {
                if (win is cuiRadioButton)
                {
                    // Compares the resolved Value, whereas most other lookups here compare
                    // RawValue.
                    if ((win as cuiRadioButton).MessageText.Value == uid)
                    {
                        ht.CurrentSelection = (win as cuiRadioButton);

                        // An open section is collapsed first and then unfolded with start key 2. A
                        // closed bar unfolds with key 0. No open events are raised on this path.
                        if (expanded)
                        {
                            ResetSectionPositions(sectionIndex);
                            UnfoldMenu(sectionIndex, win as cuiRadioButton, 2);
                        }
                        else
                        {
                            UnfoldMenu(sectionIndex, win as cuiRadioButton, 0);
                        }
                        return;
                    }
                    sectionIndex++;
                }
            }
        }


        // Handle input events for sections and pages 
        protected virtual void onSectionClick(cuiRadioButtonGroupInterface sender, cuiRadioButton button, int buttonNum)
        {
            // Ignores buttons that are not direct children of the group, such as radio buttons
            // nested in section entries.
            if (!ht.SubWindows.Contains(button))
            {
                return;
            }

            // Only a press that leaves the button depressed opens a section. A release does
            // nothing here.
            if (button.State == cuiButton.ButtonState.Depressed)
            {
                if (expanded)
                {
                    ResetSectionPositions(buttonNum);
                    UnfoldMenu(buttonNum, button, 2);
                }
                else
                {
                    UnfoldMenu(buttonNum, button);
                }

                // The index event fires before the UID event, and each fires only when it has
                // subscribers.
                if (ProgressBarSectionOpen != null)
                {
                    ProgressBarSectionOpen.Invoke(this, buttonNum);
                }

                if (ProgressBarSectionOpenByUID != null)
                {
                    ProgressBarSectionOpenByUID.Invoke(this, button.MessageText.RawValue.ToString());
                }

                // The depressed state is set again after the handlers have run, so the button
                // stays depressed even if they changed its state.
                button.State = cuiButton.ButtonState.Depressed;
            }
        }

        protected virtual void onSectionRelease(cuiButton sender)
        {           
            // Uses the released button's index under the group, halved with integer division:
            // index 4 or 5 gives 2. A button not found gives -1, which halves to 0.
            ResetSectionPositions(SectionArea.getWindowByName("SectionRadioGroup").SubWindows.IndexOf(sender) / 2);
            // The section sound plays only if the constructor registered it. A missing sound is
            // skipped.
            casSound sound = soundManager.getSound("ProgressBar.Sound.Section.Open");
            if (sound != null)
            {
                {
                    sound.play();
                }
            }
        }

        public virtual void togglePage(string sectionID, string pageID, bool toggleOn, bool sendEvent = true)
        {
            // Releases all section buttons before selecting. Even an unknown sectionID leaves
            // every section released.
            ReleaseAll();
            foreach (cuiWindow win in ht.SubWindows)
            {
                if (win is cuiRadioButton && (win as cuiRadioButton).MessageText.Value == sectionID)
                {
                    ht.CurrentSelection = (win as cuiRadioButton);
                    if (sendEvent)
                    {
                        // With sendEvent set, this runs the full click path: unfolding and the
                        // open events.
                        onSectionClick(ht, win as cuiRadioButton, ht.getButtonNumber(win as cuiRadioButton));
                    }
                    // An empty pageID selects the section only and changes no page buttons.
                    if (pageID != String.Empty)
                    {
                        List<cuiButton> toggleables = ht.getAllSubWindowsByType<cuiButton>();
                        foreach(cuiButton toggleable in toggleables)
                        {
                            // Every button under the group with this page UID is set, not only the
                            // first one found.
                            if(toggleable.MessageText.RawValue == pageID)
                            {
                                if(toggleOn)
                                {
                                    toggleable.State = cuiButton.ButtonState.Depressed;
                                }else
                                {
                                    toggleable.State = cuiButton.ButtonState.Normal;
                                }
                                
                            }
                            
                        }
                    }
                    // Stops at the first section with a matching UID.
                    break;
                }
            }
        }
        protected virtual void onPageClick(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonNum)
        {
            // Reacts only when the page button ends up depressed. Releasing a page button plays
            // nothing and raises nothing.
            if (button.State == cuiButton.ButtonState.Depressed)
            {
                casSound sound = soundManager.getSound("ProgressBar.Sound.Page.Open");
                if (sound != null)
                {
                    {
                        sound.play();
                    }
                }

                // Passes the page button's message text to subscribers as the controller name
                // argument.
                if (toggleButtonEvent != null)
                {
                    toggleButtonEvent(button.MessageText.RawValue.ToString());
                }

                // The shared highlight is hidden only if it currently sits directly under the
                // clicked button.
                if (button.SubWindows.Contains(highlightWindow))
                {
                    highlightWindow.Show = false;
                }
            }
        }

        private void HidePage(string UID)
        {
            // Only the first section containing the page UID is changed. An unknown UID changes
            // nothing.
            for(int i = 0; i < sections.Count; ++i)
            {
                if(sections[i].Entries.Exists(page => page.UID == UID))
                {
                    // Changes the Section data only. No button's visibility is touched here.
                    sections[i].Entries.Find(page => page.UID == UID).Hidden = true;
                    break;
                }
            }
        }

        private void ShowPage(string UID)
        {
            for (int i = 0; i < sections.Count; ++i)
            {
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    sections[i].Entries.Find(page => page.UID == UID).Hidden = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Sets the Completed flag on the first matching page entry and changes no UI.
        /// </summary>
        private void MarkComplete(string UID)
        {
            for (int i = 0; i < sections.Count; ++i)
            {
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    sections[i].Entries.Find(page => page.UID == UID).Completed = true;
                    break;
                }
            }
        }

        /// <summary>
        /// The section search only breaks on a match. The sound depends solely on highlightOn,
        /// whether or not the UID is found.
        /// </summary>
        public virtual void HighlightButton(string UID, bool highlightOn = true)
        {
            Debug.Log("Highlight string called");
            for(int i = 0; i < sections.Count; ++i)
            {
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                   
                    break;
                }
            }

            //Play a sound
            if (highlightOn)
            {
                casSound sound = soundManager.getSound("ProgressBar.Sound.Page.Highlight");
                if (sound != null)
                {
                    sound.play();
                }
            }
        }

        /// <summary>
        /// Unlocks the page entry in the data and re-enables the button of the section that
        /// contains it.
        /// </summary>
        public virtual void UnlockButton(string UID)
        {
            Debug.Log("progressBar.UnlockButton");
            
            // Unlock Section
            for (int i = 0; i < sections.Count; ++i)
            {
                Debug.Log("section UID " + sections[i].UID);
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    Debug.Log("UnlockButton, found section");
                    // Should lock or unlock page variables
                    
                    sections[i].Entries.Find(page => page.UID == UID).Locked = false;
                    // The section's button is found in sectionButtonList by the section's UID,
                    // which CreateLayout stored in its message text.
                    SetButtonDisabled(sectionButtonList.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == sections[i].UID), false);
                    break;
                }
                Debug.Log("UnlockButton, UID not found: " + UID);
            }
            
            //Play a sound
            casSound sound = soundManager.getSound("ProgressBar.Sound.Page.Unlock");
            // The unlock sound plays whether or not the UID was found.
            if (sound != null)
            {
                sound.play();
            }
        }

        /// <summary>
        /// The same search as UnlockButton, but it disables the whole section button and plays no
        /// sound.
        /// </summary>
        public virtual void LockButton(string UID)
        {
            Debug.Log("progressBar.LockButton");
            
            // Lock Section
            for (int i = 0; i < sections.Count; ++i)
            {
                Debug.Log("section UID " + sections[i].UID);
                if (sections[i].Entries.Exists(page => page.UID == UID))
                {
                    Debug.Log("LockButton, found section");
                    // Should lock or unlock page variables
                    
                    sections[i].Entries.Find(page => page.UID == UID).Locked = true;
                    // Disabling the button also makes it read-only and switches its title to the
                    // disabled font.
                    SetButtonDisabled(sectionButtonList.Find(cuiRadioButton => cuiRadioButton.MessageText.RawValue == sections[i].UID), true);
                    break;
                }
                Debug.Log("LockButton, UID not found: " + UID);
            }
        }
        
        public virtual void DepressButton(string UID)
        {
            // Only direct children of the group are searched, so this works on section buttons,
            // and the first match wins.
            cuiWindow button = ht.SubWindows.Find(sectionButton => sectionButton is cuiButton && (sectionButton as cuiButton).MessageText.RawValue == UID);
            if (button != null)
            {
                (button as cuiButton).State = cuiButton.ButtonState.Depressed;
            }
        }
        public virtual void ReleaseButton(string UID)
        {
            cuiWindow button = ht.SubWindows.Find(sectionButton => sectionButton is cuiButton && (sectionButton as cuiButton).MessageText.RawValue == UID);
            if(button != null)
            {
                (button as cuiButton).State = cuiButton.ButtonState.Normal;
            }
        }
        public virtual void ShowButton(string UID, bool show)
        {
            cuiWindow button = ht.SubWindows.Find(sectionButton => sectionButton is cuiButton && (sectionButton as cuiButton).MessageText.RawValue == UID);
            if (button != null)
            {
                button.Show = show;
            }
        }
        /// <summary>
        /// Releases every section radio button directly under the group. Nested groups are not
        /// affected.
        /// </summary>
        public virtual void ReleaseAll()
        {
            foreach(cuiWindow win in ht.SubWindows)
            {
                if(win is cuiRadioButton)
                {
                    (win as cuiRadioButton).release();
                }
            }
        }

        /// <summary>
        /// Releases radio button groups that are direct children of the main group. Section buttons
        /// themselves keep their state.
        /// </summary>
        public virtual void ReleaseAllSectionEntries(string UID)
        {
            foreach(cuiWindow win in ht.SubWindows)
            {
                // The UID argument is not used in the search. Every nested group found is
                // released.
                if(win is cuiRadioButtonGroup)
                {
                    (win as cuiRadioButtonGroup).release();
                }
            }
        }

        protected void calculateScrollSize()
        {
            // Always targets the scrolling bar, even while the non-scrolling container is in use.
            progressBar.calculateScrollSize();
        }




        public virtual void UnfoldMenu(string UID)
        {

        }
        /// <summary>
        /// In this class it only records the selection and the expanded state. The startKey value
        /// is not read here.
        /// </summary>
        protected virtual void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0)
        {
            // Stores the index that the caller counted. Callers that count different child sets
            // put different meanings into it.
            currentSelection = senderIndex;

            expanded = true;

            // Scrolling might get thrown off... temporary solution. 
            if (!DisableScrolling)
            {
                progressBar.calculateScrollSize();
            }
        }



        /// <summary>
        /// In this class it only clears the expanded flag. The index is not used here.
        /// </summary>
        protected virtual void ResetSectionPositions(int senderIndex)
        {

            expanded = false;
        }




        // Called by external objects to flag new section as unlocked



        public void UnlockButton(cuiRadioButton toUnlock)
        {
            // Re-enables the given button without touching any Section data or playing a sound.
            SetButtonDisabled(toUnlock, false);
        }


        /// <summary>
        /// Sets both the state and the read-only flag, and swaps the first label's font between the
        /// normal and disabled title styles.
        /// </summary>
        protected virtual void SetButtonDisabled(cuiRadioButton toDisable, bool disable)
        {

            if (disable)
            {
                toDisable.State = cuiButton.ButtonState.Disabled;
                // Read-only is set together with the disabled state, and it is cleared before the
                // state returns to Normal in the other branch.
                toDisable.ReadOnly = true;

                
                cuiLabel title = toDisable.getWindowByType<cuiLabel>();

                if (title != null)
                {
                    title.Font = source.getFont("ProgressBar.SectionTitle.Disabled");
                }
            }
            else
            {
                // Clearing read-only first means the Normal state is applied to a button that is
                // already writable.
                toDisable.ReadOnly = false;
                toDisable.State = cuiButton.ButtonState.Normal;

                cuiLabel title = toDisable.getWindowByType<cuiLabel>();

                if (title != null)
                {
                    title.Font = source.getFont("ProgressBar.SectionTitle");
                }
            }
        }





        
        


        /// <summary>
        /// Moves the single shared highlight window under the given parent and shows it at that
        /// parent's origin.
        /// </summary>
        protected void AttachHighlight(cuiWindow parent)
        {
            // Reparenting takes the highlight away from its previous parent, so at most one window
            // shows it at a time.
            highlightWindow.Parent = parent;
            highlightWindow.Show = true;
            highlightWindow.RelativePos = new Vector2f(0, 1);

            highlightWindow.RelativePos = new Vector2f(0, 0);
        }
    }
}
