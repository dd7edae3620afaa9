/*
 * Presents a case study: a layout with a content pane, a slide-in progress bar built from the
 * case's sections and pages, and guide, glossary and periodic table tabs. Setting CurrentCase
 * rebuilds the bar, and handlePageChange then keeps the bar's pressed button and unfolded menu on
 * the current page. User input is not acted on here but forwarded as events: tab clicks as
 * onGuideClick or onGlossaryClick, entry clicks as onPageChangeClick with the page UID, and clicks
 * on a read-only bar as onReadOnlyProgressBarClick. The bar's layout values come from the
 * project's CaseViewConfiguration for the running platform.
 */
using System;
using ProgressBar;
using Castle;
using CyleTia.Configuration;
using CyleTia.Book;
using UnityEngine;
using Castle.Units;
using System.Linq;

namespace CyleTia.Case {
    /// <summary>
    /// Case Study View Delegates
    /// </summary>
    public delegate void CaseStudyViewEvent(CaseStudyView sender);
    /// <summary>
    /// entryUID is the UID of the clicked progress bar entry, and only a UID that names a page of
    /// the current case is passed.
    /// </summary>
    public delegate void CaseStudyProgressEvent(CaseStudyView sender, string entryUID);

    public class SimpleCaseStudyView : PageView_Base, CaseStudyView, IDisposable {

        /// <summary>
        /// Chosen once in the constructor and read each time a progress bar is built.
        /// </summary>
        private CaseViewConfiguration viewConfig;

        private cuiWindow topWindow;
        private cuiWindow contentArea;
        private cuiWindow progressBarArea;
        private cuiWindow glossaryManualGroup;
        private cuiRadioButton guideButton;
        private cuiRadioButton glossaryButton;
        private cuiRadioButton periodicTableButton;
        private cuiColorWindow background;
        private cuiWindow glossaryGuideHighlightWindow;

        private iCase currentCase;

        public event CaseStudyViewEvent onGuideClick;
        public event CaseStudyViewEvent onGlossaryClick;
        public event CaseStudyViewEvent onReadOnlyProgressBarClick;
        public event CaseStudyProgressEvent onPageChangeClick;

        /// <summary>
        /// Null until CurrentCase is set to a case. The lock, highlight, show, order and read-only
        /// members call into it without a check, so a case must be set first.
        /// </summary>
        private ProgressBarController progressBar = null;

        public SimpleCaseStudyView() {
            dtManager.loadSourceFromResource("BookEditor_SharedAssets/Resources/Configuration/SharedAssets_PrefabPaths.xml");
           

            cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
            layoutReader.loadFromResource(layoutPath);
            topWindow = layoutReader.getTopWindow();

            contentArea = topWindow.getWindowByName("ContentPane");

            progressBarArea = topWindow.getWindowByName("ProgressBarArea");

            background = topWindow.getWindowByName("PageBackgroundWindow") as cuiColorWindow;

            glossaryManualGroup = topWindow.getWindowByName("GlossaryManualRadioGroup");
            glossaryButton = glossaryManualGroup.getWindowByName("GlossaryTab") as cuiRadioButton;
            guideButton = glossaryManualGroup.getWindowByName("ManualTab") as cuiRadioButton;
            periodicTableButton = topWindow.getWindowByName("PeriodicTableTab") as cuiRadioButton;
            // make them be deselectable
            guideButton.ActivationStyle = cuiMouseEvent.MouseState.DOWN;
            glossaryButton.ActivationStyle = cuiMouseEvent.MouseState.DOWN;
            // Both setters call updateProgressBarHeight, which returns at once here because no bar
            // exists yet. The buttons must already be fetched by this point.
            ShowGlossaryButton = false;
            ShowGuideButton = false;
            glossaryGuideHighlightWindow = glossaryManualGroup.getWindowByName("GlossaryManualHighlight");

            guideButton.onClickDelegate += clickToggleManualGlossary;
            guideButton.onReleaseDelegate += clickToggleManualGlossary;
            glossaryButton.onClickDelegate += clickToggleManualGlossary;
            glossaryButton.onReleaseDelegate += clickToggleManualGlossary;

            Debug.LogError(string.Format("<color=red>ProjectConfigurationCount: {0}</color>", ProjectController.CurrentProject.Configs.Length));
            // Takes the first configuration that lists the running platform, then the first one
            // with an empty platform list as a default, and last a new CaseViewConfiguration. As a
            // result, viewConfig is never null after the constructor.
            var x = ProjectController.CurrentProject.getConfigs<CaseViewConfiguration>();
            var y = Application.platform;
            viewConfig = x.Find(cvc => cvc.Platforms.Contains(y));

            if (viewConfig == null) {
                Debug.LogError(string.Format("<color=red>Searching for Default CaseViewConfiguration</color>"));
                viewConfig = x.Find(z => z.Platforms.Length == 0);
            }

            if (viewConfig == null) {
                Debug.LogError(string.Format("<color=red>No CaseViewConfiguration FOUND</color>"));
                viewConfig = new CaseViewConfiguration();
            }
        }

        // == ICaseStudyView =================================================
        public string layoutPath {
            get {
                return "BookEditor_SharedAssets/Resources/StandardLayouts/SimpleCaseStudyView.xml";
            }
        }

        public virtual void Dispose() {
			TopWindow.destroy();
			if (progressBar != null) {
				progressBar.Dispose();
			}
		}

        // == IPageView ========================================================

        public override cuiWindow TopWindow { get { return topWindow; } }
        public override cuiWindow ContentArea { get { return contentArea; } }
        protected override cuiColorWindow BackgroundColor { get { return background; } }

        public iCase CurrentCase {
            get { 
                return currentCase;
            }
            set {
                // Setting null keeps the existing bar, because setupProgressBar ignores a null
                // case.
                currentCase = value;
                setupProgressBar(currentCase);
            }
        }

        //=====================================================================
        string handlePageChange_prevPageID = string.Empty;
        /// <summary>
        /// Presses the new page's button, shows or hides it by ShowInProgressBar in build mode,
        /// unfolds its menu, then releases the previous page's button. Moving from A to B presses B
        /// and releases A; re-entering B releases nothing, and so does the first page while the
        /// stored UID is still empty. A null page or a missing bar leaves the stored UID unchanged.
        /// </summary>
        protected override void handlePageChange(iPage currentPage) {
            if(currentPage != null && progressBar != null) {
                progressBar.DepressButton(currentPage.UID);
                if (CyviNia.RunAsBuild) {
                    progressBar.ShowButton(currentPage.UID, currentPage.ShowInProgressBar);
                }
                progressBar.UnfoldMenu(currentPage.UID);
                if(currentPage.UID != handlePageChange_prevPageID && handlePageChange_prevPageID != string.Empty) {
                    progressBar.ReleaseButton(handlePageChange_prevPageID);
                }
                handlePageChange_prevPageID = currentPage.UID;
            }
        }
        protected void setupProgressBar(iCase _case) {
            if (_case != null) {
                if (progressBar != null) {
                    // The glossary group was placed in the old bar's section area during the last
                    // setup. Detaching it first keeps it out of the bar being disposed.
                    this.glossaryManualGroup.Parent = null;
                    progressBar.Dispose();
                }
                this.progressBar = null;

                var _sectionList = generateSectionList(_case);
                 progressBar = new SlideInProgressBarController(_sectionList.Sections);
                progressBar.SectionArea.Parent = this.progressBarArea;

                progressBar.RelativeWidth = viewConfig.ProgressBarView.RelativeWidth;
                progressBar.SideAlignment = ProgressBarController.SIDE_ALIGNMENT.RIGHT;
                progressBar.VerticalRelativePosition = viewConfig.ProgressBarView.VerticalRelativePosition;
                progressBar.PreventSectionDeselect = true;
                // The entry group gets the height the section buttons leave over: with a button
                // height of 0.05 and 4 sections, it is 1 − 0.2 = 0.8.
                progressBar.SectionButtonHeight = viewConfig.ProgressBarView.SectionButtonHeight;
                ((SlideInProgressBarController)progressBar).DefaultEntryRelativeHeight = viewConfig.ProgressBarView.DefaultEntryRelativeHeight;
                ((SlideInProgressBarController)progressBar).EntryGroupRelativeSize = new Vector2f(1, 1 - progressBar.SectionButtonHeight * _sectionList.Sections.Count);
                ((SlideInProgressBarController)progressBar).OnRelease_WhileReadOnly += progressBar_OnRelease_WhileReadOnly;
                // Entry clicks go through openEntry, which checks the UID against the case before
                // raising onPageChangeClick.
                progressBar.toggleButtonEvent += openEntry;

                // Pages flagged not to show in the bar are hidden only in build mode; otherwise
                // every page keeps its button.
                if (CyviNia.RunAsBuild) {

                    for (int x = 0; x < _case.iPages.Count; x++) {
                        if (!_case.iPages[x].ShowInProgressBar) {
                            Debug.Log(string.Format("<color=orange>progressBar.ShowButton(_case.iPages[x].UID, false) {0}</color>", _case.iPages[x].UID));
                            progressBar.ShowButton(_case.iPages[x].UID, false);
                        }
                    }

                }

                // Gives the new bar the height that matches the visible tabs, then moves the
                // glossary group into the bar's section area.
                updateProgressBarHeight();
                this.glossaryManualGroup.Parent = this.progressBar.SectionArea;
                this.glossaryManualGroup.Show = false;
                this.glossaryManualGroup.Show = true;
                Debug.Log("glossaryManualGroup.Show");
            }
        }

        //=====================================================================
        public bool ShowGlossaryButton {
            // The getters report false for buttons not yet fetched. The setters assume the buttons
            // exist and resize the bar to leave room for them.
            get { if (this.glossaryButton == null) { return false; }; return this.glossaryButton.Show; }
            set { this.glossaryButton.Show = value; this.updateProgressBarHeight(); }
        }
        public bool ShowGuideButton {
            get { if (this.guideButton == null) { return false; } return this.guideButton.Show; }
            set { this.guideButton.Show = value; this.updateProgressBarHeight(); }
        }

        public bool ToggleGlossaryButton {
            // The toggle properties map Depressed to true and Normal to false. Setting false
            // writes Normal, even on a disabled button.
            get { return glossaryButton.State == cuiButton.ButtonState.Depressed; }
            set { glossaryButton.State = (value) ? cuiButton.ButtonState.Depressed : cuiButton.ButtonState.Normal; }
        }
        public bool TogglePeriodicTableButton {
            get { return periodicTableButton.State == cuiButton.ButtonState.Depressed; }
            set { periodicTableButton.State = (value) ? cuiButton.ButtonState.Depressed : cuiButton.ButtonState.Normal; }
        }
        public bool ToggleGuideButton {
            get { return guideButton.State == cuiButton.ButtonState.Depressed; }
            set { guideButton.State = (value) ? cuiButton.ButtonState.Depressed : cuiButton.ButtonState.Normal; }
        }
        public bool GuideButtonEnabled {
            // Any state except Disabled counts as enabled. Setting true writes Normal, so it also
            // releases a pressed guide tab.
            get { return guideButton.State != cuiButton.ButtonState.Disabled; }
            set { guideButton.State = (value) ? cuiButton.ButtonState.Normal : cuiButton.ButtonState.Disabled; }
        }

        public void HighlightAndUnlockPage(string pageUID) {
            Debug.Log("HighlightAndUnlockPage: " + pageUID);
            progressBar.UnlockButton(pageUID);
            progressBar.HighlightButton(pageUID, true);
            progressBar.UnfoldMenu(pageUID);
        }
        public void UnlockPage(string pageUID) {
            Debug.Log("UnlockPage: " + pageUID);
            progressBar.UnlockButton(pageUID);
            progressBar.UnfoldMenu(pageUID);
        }
        /// <summary>
        /// Moves the shared highlight window onto the guide tab. clickToggleManualGlossary hides it
        /// again on the next press or release of the tab that holds it.
        /// </summary>
        public void HighlightGuideButton() {
            // Add to button to self highlight and place in visible postion
            glossaryGuideHighlightWindow.Parent = guideButton;
            glossaryGuideHighlightWindow.RelativePos = new Castle.Units.Vector2f(0, 1);

            glossaryGuideHighlightWindow.RelativePos = new Castle.Units.Vector2f(0, 0);
            glossaryGuideHighlightWindow.Show = true;
        }


        public void HighlightButton(string uid, bool highlightOn) {
            Debug.Log("HighlightButton: " + uid + " highlightOn:" + highlightOn);
            progressBar.HighlightButton(uid, highlightOn);
            progressBar.UnfoldMenu(uid);

        }
        public void ShowButton(string uid, bool showButton) {
            progressBar.ShowButton(uid, showButton);

        }
        public void LockPage(string pageUID) {
            progressBar.LockButton(pageUID);
        }
        // == === ==============================================================

        private void updateProgressBarHeight() {
            // Without a bar, the height is applied later by setupProgressBar. The glossary tab
            // takes precedence: with both tabs shown the height is 0.856, with only the guide tab
            // 0.926, and with neither the full 1.
            if (progressBar == null) { return; }

            if (this.ShowGlossaryButton) {
                this.progressBar.RelativeHeight = .856f;
            } else if (this.ShowGuideButton) {
                this.progressBar.RelativeHeight = .926f;
            } else {
                this.progressBar.RelativeHeight = 1f;
            }
        }

        /// <summary>
        /// The controller name is dropped; listeners receive only this view.
        /// </summary>
        private void progressBar_OnRelease_WhileReadOnly(string controllerName) {
            if (onReadOnlyProgressBarClick != null) {
                onReadOnlyProgressBarClick.Invoke(this);
            }
        }

        /// <summary>
        /// Forwards only when a listener exists and the UID names a page of the current case.
        /// currentCase is set whenever a bar exists to raise this.
        /// </summary>
        private void openEntry(string entryUID) {
            if (onPageChangeClick != null) {
                iPage findPage = null;
                if (this.currentCase.tryGetPageByUID(entryUID, out findPage)) {
                    onPageChangeClick(this,entryUID);
                }

                return;
            }
        }

        /// <summary>
        /// Raises the event for whichever tab was pressed; any other button raises none. In every
        /// case, a highlight window sitting on the pressed button is hidden.
        /// </summary>
        private void clickToggleManualGlossary(cuiButton button) {
            if (button == guideButton) {
                if (onGuideClick != null) {
                    onGuideClick(this);
                }
            } else if (button == glossaryButton) {
                if (onGlossaryClick != null) {
                    onGlossaryClick(this);
                }
            }
            // Check if highlight window exists on button... and hide it
            if (button.SubWindows.Contains(glossaryGuideHighlightWindow)) {
                glossaryGuideHighlightWindow.Show = false;
            }
        }

        /// <summary>
        /// Scans from the end for the last page shown in the bar; for pages shown, shown, hidden,
        /// it returns the second one. Returns null with no case, no page list, or no shown page.
        /// </summary>
        public iPage SimEndPage {
            get {
                if (currentCase == null || currentCase.iPages == null) { return null; }
                for (int i = currentCase.iPages.Count - 1; i >= 0; i--) {
                    if (currentCase.iPages[i].ShowInProgressBar) { return currentCase.iPages[i]; }
                }
                return null;
            }
        }

        public ProgressBarController ProgressBar {
            get { return this.progressBar; }
        }

        public bool ShowProgressBar {
            get { return progressBarArea.Show; }
            set { progressBarArea.Show = value; }
        }

        public bool ReadOnlyProgressBar {
            // Casts to SlideInProgressBarController, the only bar type setupProgressBar creates,
            // so a case must be set first.
            get { return ((SlideInProgressBarController)this.ProgressBar).UserInput_ReadOnly; }
            set { ((SlideInProgressBarController)this.ProgressBar).UserInput_ReadOnly = value; }
        }


        //=====================================================================
        public static SectionList generateSectionList(iCase _case) {
            SectionList sectionList = new SectionList();
            foreach (var _section in _case.iSections) {
                if (_section.AccessLevel != AccessLevelRight.HIDDEN) {
                    // The bar's sections start folded; a case section is neither completed,
                    // hidden nor locked in the bar.
                    global::ProgressBar.Section newSection = new global::ProgressBar.Section(_section.UID, _section.TOC_Color, _section.Title, false, false, false);
                    foreach (var _page in _section.iPages) {
                        // Entries carry the page's locked flag only in build mode; otherwise every
                        // entry is passed unlocked.
                        if (CyviNia.RunAsBuild) {
                            newSection.Entries.Add(new global::ProgressBar.Entry(_page.UID, _page.GetType().ToString(), _page.Name, _page.isCompleted, false, _page.locked, _section.Entry_Color, string.Empty));
                        } else {
                            newSection.Entries.Add(new global::ProgressBar.Entry(_page.UID, _page.GetType().ToString(), _page.Name, _page.isCompleted, false, false, _section.Entry_Color, string.Empty));
                        }
                    }
                    sectionList.Sections.Add(newSection);
                }
            }
            return sectionList;
        }

        /// <summary>
        /// Forwards to the bar, which must already exist.
        /// </summary>
        public void ChangePageOrder(string pageUID, int newIndex) {
            progressBar.ChangePageOrder(pageUID, newIndex);
        }
    }
}
