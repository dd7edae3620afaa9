/*
 * Runs a guide's page navigation: the constructor hooks each page's block-condition and serialize
 * events, or waits for them to be registered on a Guide_v3, and load builds a view, wires its
 * buttons and the static link-click events, then closes it so it starts hidden. Every page move,
 * whether from buttons, links, open or close, goes through the gotoPage coroutine, which waits for
 * the page to load, records CurrentPageID and sets the prev/next buttons. When a page's block
 * condition fires, the page is marked complete, the next page and its section chain are unlocked,
 * and guide completion is reported for the two end messages. The view is held in a static field,
 * so every instance shares it and the last one loaded owns it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Castle;
using Castle.Utilities;

namespace CyleTia.Guide
{
    public class GuideController : ModuleController
    {
        /// <summary>
        /// Link prefix checked by listenForAnchor; the text after it is either a command (next,
        /// prev, previous, close) or a page UID or reference ID.
        /// </summary>
        public const string PageURL_Prefix = "guide://";

        /// <summary>
        /// Live controllers: the constructor adds each instance and Dispose removes it.
        /// </summary>
        public static List<GuideController> inst = new List<GuideController>();

        /// <summary>
        /// Static and shared by every instance: each load replaces it and Dispose sets it back to
        /// null.
        /// </summary>
        public static GuideView guideView = null;

        public delegate void GuideControllerEvent(GuideController sender);
        public delegate void GuideComplete(BlockCondition block, BlockConditionMessage message);
        /// <summary>
        /// Raised only from page_blockCondition, for a CasePageCompletedMessage or GuideEndMessage.
        /// </summary>
        public event GuideComplete OnGuideBlockMessage;

        public int StartPage;

        /// <summary>
        /// Raised by requestClose, which is reached from the view's guide button or a "close" link.
        /// </summary>
        public event GuideControllerEvent HandleRequestClose;
        public event GuideControllerEvent HandleRequestGlossary;

        private iGuide CurrentGuide;
        /// <summary>
        /// A Guide_v3 hands its pages over later through RegisterPage, so handlers are attached as
        /// pages arrive; any other guide has its pages hooked here. If iPages is null or empty, the
        /// guide must implement iModuleModelWithPages, or the cast throws.
        /// </summary>
        public GuideController(iGuide guide,
                               cuiWindowManagerMulti_Unity3DOrtho mgr)
            : base(mgr)
        {
            CurrentGuide = guide;

            if (guide is Guide_v3)
            {
                (guide as Guide_v3).RegisterPage += RegisterPage;

            }
            else
            {
                IList<iPage> pages;
                if (guide.iPages != null && guide.iPages.Count > 0)
                {
                    pages = guide.iPages;
                }
                else
                {
                    pages = ((iModuleModelWithPages)guide).iPagesAll;
                }
                for (int i = 0; i < pages.Count; ++i)
                {
                    pages[i].BlockCondition_ShowNext += page_blockCondition;
                    pages[i].OnRequestSerialize += page_OnRequestSerialize;
                    
                }
            }
            inst.Add(this);

        }

        /// <summary>
        /// Attaches the same two page handlers the constructor loop attaches to a guide that is not
        /// a Guide_v3.
        /// </summary>
        void RegisterPage(iPage page)
        {
            UnityEngine.Debug.Log("GuideController.RegisterPage");

            page.BlockCondition_ShowNext += page_blockCondition;
            page.OnRequestSerialize += page_OnRequestSerialize;
        }
        public iGuide currentGuide
        {
            get
            {
                return CurrentGuide;
            }
        }
        /// <summary>
        /// Must run before open, close or any navigation, because they all use guideView. The view
        /// is inserted at index 0 of the manager's top window.
        /// </summary>
        public override void load()
        {
            UnityEngine.Debug.Log("Loaded: " + this.CurrentGuide);

            if (this.CurrentGuide.legend != null)
            {
                // The legend view is chosen only when the guide has a legend, and it gets that
                // legend straight away.
                guideView = new GuideWithLegendView(this.CurrentGuide.PreferredAspectRatio);
                (guideView as GuideWithLegendView).legend = this.CurrentGuide.legend;
            }
            else
            {
                guideView = new SimpleGuideView(this.CurrentGuide.PreferredAspectRatio);
            }

            ((cuiWindowManager_Unity)this.mgr).getTopWindow().insertSubWindowAt(guideView.TopWindow, 0);
            guideView.CurrentGuide = this.CurrentGuide;

            guideView.onPageChangeClick += requestChangePage;

            guideView.onNextButtonClick += requestNextPage;
            guideView.onPrevButtonClick += requestPrevPage;
            guideView.onGlossaryClick += requestGlossary;
            guideView.onGuideClick += requestClose;

            // These events are static, so the handlers stay attached across instances until
            // Dispose removes them.
            cuiTextControl.onAllAnchorPick += listenForAnchor_TextControl;
            cuiButton.onButtonAction += listenForAnchor_Button;
            SimClickable.OnSimActionEvent += listenForAnchor;

            send_OnLoad();
            // Closing right after loading leaves the guide hidden with no page, fires its OnClose
            // and sends the close notification.
            this.close();
        }

        /// <summary>
        /// Builds a debug label of the current page. For example, section "Intro" with page "P1"
        /// gives "Intro:P1", and a PageRef pointing to "Target" gives "Ref: Intro:P1 Page: Target".
        /// For a TrackedModuleModel, " Track: name" and a tab come first. Returns an empty string
        /// when there is no view or page.
        /// </summary>
        public string OnGUI()
        {
            string rtn = string.Empty;

            if (guideView != null && guideView.CurrentPage != null)
            {
                if (guideView.CurrentPage is PageRef)
                    rtn = "Ref: " + guideView.CurrentPage.Section.Name + ":" + guideView.CurrentPage.Name + " Page: " + ((PageRef)guideView.CurrentPage).Page.Name;
                else
                    rtn = guideView.CurrentPage.Section.Name + ":" + guideView.CurrentPage.Name;

                if (this.currentGuide is TrackedModuleModel)
                    rtn = " Track: " + ((TrackedModuleModel)this.currentGuide).CurrentTrackName + " \t" + rtn;

            }

            return rtn;
        }
        /// <summary>
        /// The controller owns the guide and disposes it too. The view is detached from its parent
        /// window before it is disposed.
        /// </summary>
        public override void Dispose()
        {
            if (guideView != null)
            {
                if (guideView.TopWindow != null)
                    guideView.TopWindow.Parent = null;

                guideView.Dispose();
                guideView = null;
            }

            if (this.CurrentGuide != null)
            {
                this.CurrentGuide.Dispose();
                this.CurrentGuide = null;
            }

            // Removing the static handlers keeps these events from still calling into this
            // controller, and from keeping it alive, after disposal.
            cuiTextControl.onAllAnchorPick -= listenForAnchor_TextControl;
            cuiButton.onButtonAction -= listenForAnchor_Button;
            SimClickable.OnSimActionEvent -= listenForAnchor;

            inst.Remove(this);

            send_OnDispose();
        }

        /// <summary>
        /// Shows the view and opens the page stored in CurrentPageID, or the first page if that UID
        /// is not found. The page and its section are unlocked, and so is the parent section for a
        /// subsection. The page change itself happens in a coroutine, so send_OnOpen fires before
        /// the page is shown.
        /// </summary>
        public override void open()
        {
            guideView.TopWindow.Show = true;
            guideView.OpenProgressBar = true;
            this.currentGuide.OnOpen.fire(this.currentGuide);

            // A guide with no pages is only shown; no page is loaded.
            if (CurrentGuide.iPages.Count > 0)
            {
                iPage page;
                if (!this.CurrentGuide.tryGetPageByUID(CurrentGuide.CurrentPageID, out page))
                {
                    UnityEngine.Debug.Log("Coudn't find Guide.Page UID (" + CurrentGuide.CurrentPageID + ") to load on start. Loading first page.");
                    page = CurrentGuide.iPages[0];
                }

                page.Section.locked = false;
                page.locked = false;
                CurrentGuide.LastUnlockedPageID = page.UID;

                guideView.UnlockButtonByID(page.Section.UID);

                if (page.Section.Subsection)
                {
                    iSection super = null;
                    if (this.CurrentGuide.tryGetSuperSection(page.Section, out super))
                    {
                        super.locked = false;
                        guideView.UnlockButtonByID(super.UID);
                        // The progress bar opened above is closed again only when the page sits in
                        // a subsection whose parent section was found.
                        guideView.OpenProgressBar = false;
                    }
                }

                CoroutineManager.get().startCoroutine(gotoPage, page);
            }
            send_OnOpen();
        }

        public override void close()
        {
            guideView.TopWindow.Show = false;
            guideView.OpenProgressBar = false;
            UnityEngine.Debug.Log("Close Guide");
            // gotoPage with null clears the view's current page without waiting for a load or
            // changing any buttons.
            CoroutineManager.get().startCoroutine(gotoPage, null);

            this.currentGuide.OnClose.fire(this.currentGuide);

            send_OnClose();
        }

        /// <summary>
        /// Reads the static view, so it reflects whichever controller loaded last.
        /// </summary>
        public bool isOpen
        {
            get
            {
                if (guideView != null)
                {
                    return guideView.TopWindow.Show;
                }
                return false;
            }
        }

        /// <summary>
        /// An unknown UID is logged and causes no navigation.
        /// </summary>
        void requestChangePage(GuideView sender, string pageUID)
        {
            iPage page;
            if (CurrentGuide.tryGetPageByUID(pageUID, out page))
            {
                CoroutineManager.get().startCoroutine(gotoPage, page);
            }
            else
            {
                UnityEngine.Debug.LogError("requestChangePage: failed to find" + pageUID);
            }
        }

        /// <summary>
        /// Clears locked on every page and every section, and re-enables next, prev and
        /// return-to-case. Only sections get their view buttons unlocked here; UnlockSection also
        /// climbs to each parent section.
        /// </summary>
        public void unlockAll()
        {
            for (int i = 0; i < currentGuide.iPages.Count; ++i)
            {
                iPage page = currentGuide.iPages[i];
                page.locked = false;

                guideView.DisableNextButton = false;
                guideView.DisablePrevButton = false;
                guideView.DisableReturnToCaseButton = false;
            }

            for (int i = 0; i < currentGuide.iSections.Count; ++i)
            {
                UnlockSection(currentGuide.iSections[i]);
            }
        }

        public void requestPage(iPage page)
        {
            CoroutineManager.get().startCoroutine(gotoPage, page);
        }

        /// <summary>
        /// Moves back one page within the section. From the first page, it walks back through
        /// sections, skipping hidden and empty ones, and lands on the last page of the first usable
        /// one. For example, from index 0 of section C, with B hidden and A holding 3 pages, it
        /// opens A's page at index 2.
        /// </summary>
        public void requestPrevPage(GuideView sender)
        {
            iSection section = guideView.CurrentPage.Section;
            int curPageIndex = section.iPages.IndexOf(guideView.CurrentPage);
            if (curPageIndex > 0)
            {
                CoroutineManager.get().startCoroutine(gotoPage, section.iPages[curPageIndex - 1]);
            }
            else
            {

                iSection prevSection;
                // If no earlier section exists, the loop ends and nothing changes.
                while (this.CurrentGuide.tryGetPrevSection(section, out prevSection))
                {
                    if (prevSection.AccessLevel == AccessLevelRight.HIDDEN)
                    {//HACK: no pages are allowed in a hidden section, so keep looking.
                        section = prevSection;
                        continue;
                    }
                    else if (prevSection.iPages.Count == 0)
                    {
                        section = prevSection;
                        continue;
                    }
                    else
                    {
                        CoroutineManager.get().startCoroutine(gotoPage, prevSection.iPages[prevSection.iPages.Count - 1]);
                        break;
                    }
                }
            }
        }

        void requestClose(GuideView sender)
        {
            if (HandleRequestClose != null)
            {
                HandleRequestClose(this);
            }
        }

        void requestGlossary(GuideView sender)
        {
            if (HandleRequestGlossary != null)
            {
                HandleRequestGlossary(this);
            }
        }

        /// <summary>
        /// Moves forward one page within the section, otherwise to the first page of the next
        /// section that is neither hidden nor empty. For example, in a 4-page section, index 3
        /// fails 3 &lt; 3, so the section walk runs. If the current page is not in the list,
        /// IndexOf gives -1, which passes the check in any non-empty section and opens index 0.
        /// </summary>
        public void requestNextPage(GuideView sender)
        {
            iSection section = guideView.CurrentPage.Section;
            int curPageIndex = section.iPages.IndexOf(guideView.CurrentPage);
            if (curPageIndex < section.iPages.Count - 1)
            {
                CoroutineManager.get().startCoroutine(gotoPage, section.iPages[curPageIndex + 1]);
            }
            else
            {
                iSection nextSection;
                // If no later section exists, the loop ends without navigating.
                while (this.CurrentGuide.tryGetNextSection(section, out nextSection))
                {
                    if (nextSection.AccessLevel == AccessLevelRight.HIDDEN)
                    {//HACK: no pages are allowed in a hidden section, so keep looking.
                        section = nextSection;
                        continue;
                    }
                    else if (nextSection.iPages.Count == 0)
                    {
                        section = nextSection;
                        continue;
                    }
                    else
                    {
                        CoroutineManager.get().startCoroutine(gotoPage, nextSection.iPages[0]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The next page comes from the guide's tryGetNextPage, so it may be in another section. In
        /// that case its section and that section's parents are unlocked too.
        /// </summary>
        protected void UnlockNextPage(string currentUID)
        {
            iPage page;
            currentGuide.tryGetPageByUID(currentUID, out page);
            iSection section = page.Section;

            UnityEngine.Debug.Log("UnlockNextPage, unlocking page after" + page.Name + " " + page.UID);

            int curPageIndex = section.iPages.IndexOf(page);
            iPage nextPage = null;

            if (this.CurrentGuide.tryGetNextPage(currentUID, out nextPage))
            {
                nextPage.locked = false;
                guideView.UnlockButtonByID(nextPage.UID);

                iSection nextSection = nextPage.Section;
                UnlockSection(nextSection);
            }
        }

        /// <summary>
        /// Recurses up through parent sections until it reaches one that is not a subsection or has
        /// no parent found.
        /// </summary>
        protected void UnlockSection(iSection section)
        {
            section.locked = false;
            guideView.UnlockButtonByID(section.UID);

            if (section.Subsection)
            {
                iSection super = null;
                if (this.CurrentGuide.tryGetSuperSection(section, out super))
                {
                    UnlockSection(super);
                }
            }
        }

        /// <summary>
        /// Coroutine started through CoroutineManager, with param either an iPage or null. Asking
        /// for the page already shown only hides the legend. Otherwise the view switches first,
        /// then waits frame by frame until the page is loaded. Only after that are CurrentPageID,
        /// the page-change notification and the button states updated.
        /// </summary>
        IEnumerator gotoPage(CoroutineAgentInterface sender, object param = null)
        {
            iPage page = (iPage)param;
            if (page != null)
                UnityEngine.Debug.Log("<color=purple>GuideController.gotoPage " + page.UID + "  " + page.Name + "</color>");
            if (guideView.CurrentPage != page)
            {

                guideView.CurrentPage = page;

                if (page != null)
                {
                    while (guideView.CurrentPage != null && !guideView.CurrentPage.IsLoaded)
                        yield return null;
                    // If the view's page was cleared while waiting, for example by close, the
                    // coroutine stops without recording the page or hiding the legend.
                    if (guideView.CurrentPage == null)
                        yield break;
                    CurrentGuide.CurrentPageID = page.UID;
                    send_OnPageChange(page);

                    //go back disabled if 1st page
                    guideView.DisablePrevButton = CurrentGuide.iPages[0].PageValue == page.PageValue;

                    // The last page always gets next disabled, found by comparing PageValue with
                    // the guide's final page.
                    bool disableNextButton = CurrentGuide.iPages[CurrentGuide.iPages.Count - 1].PageValue == page.PageValue;

                    //disable guide button if blocked
                    if (!guideView.CurrentPage.isCompleted)
                    {
                        // The loop only runs when page.Block exists.
                        for (int i = 0; page.Block != null && i < page.Block.Count; ++i)
                        {
                            //blockConditions might not exist if page has just been created
                            if (page.Block != null && page.Block[i] != null)
                            {
                                // A blocked condition disables next only when RunAsBuild is true;
                                // otherwise next stays enabled.
                                if (page.Block[i].isBlocked && CyviNia.RunAsBuild == true)
                                {
                                    disableNextButton = true;
                                }
                            }
                            else
                            {
                                UnityEngine.Debug.LogError(page.Name + " does not have a block condition. Please add one.");
                            }
                        }
                    }


                    guideView.DisableNextButton = disableNextButton;
                }

            }

            if(guideView != null && guideView is GuideWithLegendView)
                (guideView as GuideWithLegendView).ShowLegend = false;
        }

        /// <summary>
        /// Does nothing; page serialize requests get no action from this controller.
        /// </summary>
        void page_OnRequestSerialize() { }

        /// <summary>
        /// Runs when a page's block condition is met. Next is re-enabled only if the block's page
        /// is the current page and not the guide's last page. Whatever the message, the page is
        /// then marked complete, the following page is unlocked and serialization is requested.
        /// </summary>
        void page_blockCondition(BlockCondition block, BlockConditionMessage message)
        {

            if (block.Page.isSamePage(guideView.CurrentPage) &&
                !block.Page.isSamePage(guideView.CurrentGuide.iPages[guideView.CurrentGuide.iPages.Count - 1]))
            {
                if (!CyviNia.RunAsBuild)
                    UnityEngine.Debug.Log("<color=purple>BlockCondition fired by " + block.Page.Name + "</color>");

                guideView.DisableNextButton = false;
            }

            //This kicks off the complete notification for the whole guide
            if (message.GetType() == typeof(CasePageCompletedMessage))
            {
                // Reached only when the message's runtime type is exactly
                // CasePageCompletedMessage, because a subclass does not match the GetType
                // comparison.
                UnityEngine.Debug.Log("Guide completed");
                CurrentGuide.Completed = true;
                // Completed was just set to true, so this always enables the return-to-case
                // button.
                guideView.DisableReturnToCaseButton = !CurrentGuide.Completed;

                guideView.HighlightGuideButton();

                if (OnGuideBlockMessage != null)
                    OnGuideBlockMessage.Invoke(block, message);
            }

            //This kicks off the complete notifaction for the whole guide
            if (message.GetType() == typeof(GuideEndMessage))
            {
                // Same completion steps as above, for a GuideEndMessage that matches by exact
                // type.
                UnityEngine.Debug.Log("Guide completed");
                CurrentGuide.Completed = true;
                guideView.DisableReturnToCaseButton = !CurrentGuide.Completed;

                guideView.HighlightGuideButton();
                if (OnGuideBlockMessage != null)
                    OnGuideBlockMessage.Invoke(block, message);
            }
            if (!block.Page.isCompleted)
            {
                block.Page.isCompleted = true;
            }

            // Unlocking happens for every message type, not only the completion ones.
            UnlockNextPage(block.Page.UID);

            send_Handle_RequestSerialization();
        }

        void listenForAnchor_Button(cuiButton sender, string phrase)
        {
            listenForAnchor(phrase);
        }

        void listenForAnchor_TextControl(cuiTextControl sender, int index, string phrase)
        {
            listenForAnchor(phrase);
        }

        void listenForAnchor(string phrase)
        {
            if (phrase.Contains(PageURL_Prefix))
            {
                string anchorText = phrase.Substring(PageURL_Prefix.Length);
                UnityEngine.Debug.Log("listenForAnchor page:" + anchorText);
                if (anchorText.Equals("next", StringComparison.OrdinalIgnoreCase))
                {
                    UnityEngine.Debug.Log("listenForAnchor request next page");
                    requestNextPage(guideView);
                }
                else if (anchorText.Equals("prev", StringComparison.OrdinalIgnoreCase) ||
                    anchorText.Equals("previous", StringComparison.OrdinalIgnoreCase))
                {
                    UnityEngine.Debug.Log("GuideController.listenForAnchor prev page");
                    requestPrevPage(guideView);
                }
                else if (anchorText.Equals("close", StringComparison.OrdinalIgnoreCase))
                {
                    UnityEngine.Debug.Log("GuideController.listenForAnchor close");
                    requestClose(guideView);
                }
                else
                {
                    iPage page;
                    if (this.CurrentGuide.tryGetPageByUID(anchorText, out page))
                    {
                        UnityEngine.Debug.Log("GuideController.listenForAnchor gotoPage by UID" + anchorText);
                        // open starts its own gotoPage for the stored page, and the coroutine
                        // below then targets the linked page.
                        this.open();
                        CoroutineManager.get().startCoroutine(gotoPage, page);
                    }
                    else if (CurrentGuide.tryGetPageByReferenceID(anchorText, out page))
                    {
                        UnityEngine.Debug.Log("GuideController.listenForAnchor gotoPage by ReferenceID" + anchorText);
                        this.open();
                        CoroutineManager.get().startCoroutine(gotoPage, page);
                    }
                    else
                    { 
                        UnityEngine.Debug.Log("GuideController.listenForAnchor no page found for: " + anchorText);
                    }
                }
            }
        }
    }
}
