using System;
using System.Collections;
using System.Collections.Generic;
using Castle;
using Castle.Generics;
using Castle.Units;
using Castle.Utilities;
using CyleTia.Guide;
using CyleTia.References;
using CyleTia.Widgets;
using UnityEngine;

namespace CyleTia.Case
{
	public class CaseStudyController:ModuleController
	{
		/// <summary>
		/// Scheme for URLs relative to the case. ResolveCaseURL reads what follows it as "next",
		/// "prev"/"previous", a page UID or a reference ID, all case-insensitive.
		/// </summary>
		public const string CaseURL_Prefix = "case://";
		public delegate void CaseStudyControllerEvent (CaseStudyController sender);
		/// <summary>
		/// Registry of live controllers. The constructor adds each instance and Dispose removes it.
		/// </summary>
		public static List<CaseStudyController> inst = new List<CaseStudyController>();
		
		/// <summary>
		/// Set by the ReadOnlyProgressBarMessage handler. While it is empty, clicks on the
		/// read-only progress bar show no popup.
		/// </summary>
		private string WarningMessage = string.Empty;
		
		private GuideController guideController;
		private GlossaryController glossaryController;
		
		private iCase CurrentCase;
		private bool loaded;
		private bool _isOpen;
		private CaseStudyView caseview;
		
		private cuiWindow popupAlertWindow;
        private cuiButton dismissButton;

        /// <summary>
        /// Size the alert layout has when load reads it. Used as the popup size when a message
        /// gives none.
        /// </summary>
        private Vector2f popupAlertWindowSize;

        /// <summary>
        /// Created anew in each openPopupAlert call. It stays null until the first popup, which is
        /// why the dismiss paths check it.
        /// </summary>
        private ExpandWindowAnimator animator;
		
		private PopUpWidget_v2 popup_SyncTutorial;
		
		public CaseStudyController(iCase _case, cuiWindowManagerMulti_Unity3DOrtho mgr)
		:base(mgr)
		{
			CurrentCase = _case;

            // A Case_v3 hands its pages over through its RegisterPage event. For any other
            // non-null case, every page in iPagesAll is registered right here.
            if (_case as Case_v3 != null)
            {
                (_case as Case_v3).RegisterPage += RegisterPage;
            }
            else if (CurrentCase != null)
            {
                IList<iPage> pages = new List<iPage>();
                pages = CurrentCase.iPagesAll;
                for (int p = 0; p < pages.Count; p++)
                {
                    RegisterPage(pages[p]);
                }
            }
			inst.Add(this);
			
			// The sync tutorial popup hides when either of its two observed button events fires
			// (OR). It fires only once, 0.2 s after the event.
			popup_SyncTutorial = new PopUpWidget_v2();
			popup_SyncTutorial.LayoutPath = "BookEditor_SharedAssets/Resources/StandardLayouts/Popup_SyncTutorial.xml";
			popup_SyncTutorial.HideConditions.EventPaths.Add(new ObservableEventPathObject());
			popup_SyncTutorial.HideConditions.EventPaths.Add(new ObservableEventPathObject());
			popup_SyncTutorial.HideConditions.EventPaths[0].ObservedEventPath = "window://Popup_SyncTutorial.cuiWindow:ContentGroup:Dismiss.cuiButton#event://onReleaseDelegate";
			popup_SyncTutorial.HideConditions.EventPaths[1].ObservedEventPath = "window://..:..:..:SimpleMenuBar:TopBar:StatusButton#event://onReleaseDelegate";
			popup_SyncTutorial.HideConditions.fireOnlyOnce = true;
			popup_SyncTutorial.HideConditions.FireDelay_Sec = 0.2f;
			popup_SyncTutorial.HideConditions.Operator = ConditionalEvent.ConditionalOperator.OR;
		}
		
		/// <summary>
		/// Routes a page's block messages, progress-bar visibility changes and serialization
		/// requests into this controller.
		/// </summary>
		void RegisterPage(iPage page)
		{
			page.BlockCondition_ShowNext += page_blockCondition;
			page.OnShowInProgressBarChange += page_ShowInProgressBar;
			page.OnRequestSerialize += page_OnRequestSerialize;
		}
		
		/// <summary>
		/// Creates the view and wires its buttons to the request handlers. DestroyPageWindowOnEnd
		/// is false, so page windows are kept when the view moves to another page.
		/// </summary>
		public override void load ()
		{
			loaded = true;
		    Debug.Log("Loaded: " + CurrentCase);
			caseview = new SimpleCaseStudyView();
			caseview.CurrentCase = CurrentCase;
			caseview.onGuideClick += requestGuide;
			caseview.onGlossaryClick += requestGlossary;
			caseview.onReadOnlyProgressBarClick += warnUser_ReadOnlyProgressBar;
			caseview.onPageChangeClick += requestChangePage;
			caseview.DestroyPageWindowOnEnd = false;
			mgr.getTopWindow().insertSubWindowAt(caseview.TopWindow, 0);
			
			// Static events are subscribed here and unsubscribed in Dispose.
			cuiTextControl.onAllAnchorPick += listenForAnchor;
			cuiButton.onButtonAction += listenForMessage;
			SimClickable.OnSimActionEvent += listenForMessage;

			// for displaying the pop-up message warnings that pop up when a progress bar button is clicked.
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor_SharedAssets/Resources/StandardLayouts/PopupAlert.xml");            
			popupAlertWindow = reader.getTopWindow();
		    // The alert layout may lack the dismiss button, so it is only wired when found.
		    dismissButton = popupAlertWindow.getWindowByName("Dismiss.cuiButton") as cuiButton;
            if (dismissButton != null)
                dismissButton.OnReleaseDelegate += popupAlert_Dismiss;
            caseview.TopWindow.addSubWindow(popupAlertWindow);
            popupAlertWindowSize = popupAlertWindow.ScreenRelativeSize_Height;
			// The alert stays hidden until openPopupAlert shows and anchors it.
			popupAlertWindow.Show = false;

			
			send_OnLoad();
		}
		
		/// <summary>
		/// Builds a status line. For example, track "A" and page "Intro" give "Track: A Page:
		/// Intro". It returns an empty string when neither is available.
		/// </summary>
		public string OnGUI()
		{
			string msg = string.Empty;
							
			if (caseview != null && caseview.CurrentPage != null)
				msg = "Page: " + caseview.CurrentPage.Name;
			
			if (CurrentCase is TrackedModuleModel)
			{
				msg = "Track: " + ((TrackedModuleModel)CurrentCase).CurrentTrackName + " " + msg;
			}

			return msg;
		}
		
		#region IDelete Members
		/// <summary>
		/// Detaches the view window from its parent before disposing it and removes the static
		/// handlers added in load. It also disposes the case, so the case cannot be used after this
		/// controller is disposed.
		/// </summary>
		public override void Dispose ()
		{
			if (caseview != null)
			{
                if (caseview.TopWindow != null)
                    caseview.TopWindow.Parent = null;
			    caseview.Dispose();
				caseview = null;
			}
			cuiTextControl.onAllAnchorPick -= listenForAnchor;
			cuiButton.onButtonAction -= listenForMessage;
			SimClickable.OnSimActionEvent -= listenForMessage;
			if (CurrentCase != null)
			{
                CurrentCase.Dispose();
				CurrentCase = null;
			}

			inst.Remove(this);
			
			send_OnDispose();
			
		}
		
		/// <summary>
		/// Opens normally, then may point the user at the last unlocked page. The guide condition
		/// reduces to "not (GuideOpen and GuideLockOpen)", so the hint is skipped only while a
		/// locked guide is open. If the popup is already showing, the button is highlighted but the
		/// popup is not replaced.
		/// </summary>
		public void open(bool showLastUnlockedPageHighlight)
		{
			open();

			Debug.Log("CurrentCase.LastUnlockedPageID != CurrentCase.CurrentPageID && CurrentCase.LastUnlockedPageID != nullstr && !CurrentCase.GuideLockOpen \n" + CurrentCase.LastUnlockedPageID + "   " + CurrentCase.CurrentPageID + "   " + CurrentCase.LastUnlockedPageID + "   " + CurrentCase.GuideLockOpen);
			
			if( (showLastUnlockedPageHighlight) &&
			    (CurrentCase.LastUnlockedPageID != CurrentCase.CurrentPageID) && 
			    (CurrentCase.LastUnlockedPageID != string.Empty) )
			{
				if( (CurrentCase.GuideOpen && !CurrentCase.GuideLockOpen) || (!CurrentCase.GuideOpen) )
				{
					caseview.HighlightButton(CurrentCase.LastUnlockedPageID,true);
					if (!popupAlertWindow.Show)
						openPopupAlert("Click here to continue.", CurrentCase.LastUnlockedPageID, new Vector2f(0.3f, 0.1f));
				}
			}
		}
		#endregion
		
		#region ModuleController Members
		/// <summary>
		/// Picks the page named by CurrentPageID and falls back to the first page if the UID is
		/// unknown. It unlocks that page and its section, and starts navigation only when the view
		/// shows a different page. If the case says its guide is open, the guide takes over, which
		/// needs guideController to be assigned.
		/// </summary>
		public override void open ()
		{
			_isOpen = true;
			
			caseview.TopWindow.Show = true;
			caseview.ContentArea.Show = true;

            if (CurrentCase.iPages.Count > 0)
			{				
				UnityEngine.Debug.LogError("Open: Case - " + CurrentCase.CurrentPageID);

                iPage pageToOpen;
				if (!CurrentCase.tryGetPageByUID(CurrentCase.CurrentPageID, out pageToOpen))
					pageToOpen = CurrentCase.iPages[0];
				
				pageToOpen.Section.locked = false;
				pageToOpen.locked = false;
				
				if (caseview.CurrentPage != pageToOpen)
				{
					CoroutineManager.get().startCoroutine(_gotoPage,pageToOpen);
				}
			}
			if (CurrentCase.GuideOpen)
			{
				// GuideOpen is set again after close, since the _gotoPage(null) run that close
				// starts can clear it.
				close();
				guideController.open();
				CurrentCase.GuideOpen = true;
			}
            
			// In builds the guide button follows the case's own setting. Otherwise it is always
			// enabled.
			if (CyviNia.RunAsBuild)
				caseview.GuideButtonEnabled = CurrentCase.GuideButtonEnabled;
			else
				caseview.GuideButtonEnabled = true;

			send_OnOpen();
		}

		/// <summary>
		/// A page asked to be saved; the request is passed on to the module's serialization
		/// handler.
		/// </summary>
		void page_OnRequestSerialize ()
		{
			UnityEngine.Debug.LogError("CaseStudyController.page_OnRequestSerialize ");
			send_Handle_RequestSerialization();
		}
		
		/// <summary>
		/// Hides the view and navigates to null. This clears the view's page and, through
		/// _gotoPage, closes an open guide.
		/// </summary>
		public override void close ()
		{
			_isOpen = false;
			caseview.TopWindow.Show = false;
			gotoPage(null);
			send_OnClose();
		}
		#endregion
		
		#region event handlers
		/// <summary>
		/// The sender's toggle state decides the direction. Opening hides the case, and a
		/// full-screen guide also hides the content area and progress bar. Closing is refused while
		/// the case locks the guide open and the guide is not completed.
		/// </summary>
		private void requestGuide (CaseStudyView sender)
		{
			if (guideController == null)
				return;
			

			if (sender.ToggleGuideButton)
			{
				close();
				guideController.open();
				CurrentCase.GuideOpen = true;
				caseview.ToggleGuideButton = true;
				if (guideController.currentGuide.PreferredAspectRatio == SimpleGuideView.SupportedAspectRatio.FullScreen)
				{
					caseview.ContentArea.Show = false;
					caseview.ShowProgressBar = false;
				}
			}
			else
			{
				if (CurrentCase.GuideLockOpen && CurrentCase.GuideOpen && !guideController.currentGuide.Completed)
				{
					Debug.LogWarning("Cannot close guide. Case set to lockGuideOpen and guide isn't completed.");
					return;
				}
				
				guideController.close();
				CurrentCase.GuideOpen = false;
				caseview.ToggleGuideButton = false;
				open();
			}
		}
		
		/// <summary>
		/// The first time the glossary opens (no last entry yet), it shows the first entry. An
		/// empty glossary throws there, and the empty catch ignores it. The case and any guide are
		/// told about every open and close.
		/// </summary>
		private void requestGlossary(CaseStudyView sender)
		{
			if (glossaryController == null)
				return;
			
			if (sender.ToggleGlossaryButton)
			{
				glossaryController.open();
				caseview.ToggleGlossaryButton = true;
				if (glossaryController.LastEntryReferenceID == string.Empty)
				{
					try
					{
						glossaryController.RequestEntry(glossaryController.glossary.iEntries[0].ReferenceID);
					}
					catch{}
				}
				else
					glossaryController.RequestEntry(glossaryController.LastEntryReferenceID);
					
				CurrentCase.distribute_onGlossaryOpen();
				if (guideController != null)
					guideController.currentGuide.distribute_onGlossaryOpen();
			}
			else
			{
				glossaryController.close();
				CurrentCase.distribute_onGlossaryClose();
				if (guideController != null)
					guideController.currentGuide.distribute_onGlossaryClose();
				caseview.ToggleGlossaryButton = false;
			}
		}

		/// <summary>
		/// The alert is anchored to the current page's progress-bar entry.
		/// </summary>
		private void warnUser_ReadOnlyProgressBar(CaseStudyView sender)
		{
			if (WarningMessage != string.Empty)
			{
                openPopupAlert(WarningMessage, caseview.CurrentPage.UID, popupAlertWindowSize);
			}
		}

		public void SetGlossaryButtonToggle(bool val)
		{
			caseview.ToggleGlossaryButton = val;
		}
		
		public void SetPeriodicTableButtonToggle(bool val)
		{
			caseview.TogglePeriodicTableButton = val;
		}
        /// <summary>
        /// Hiding is animated, so it only happens while the popup shows and an animator exists.
        /// </summary>
        private void popupAlert_Dismiss(cuiButton sender)
        {
            // only call if popup is showing 
            if (popupAlertWindow.WindowShow && animator != null)
            {
				animator.AnimateHide();
            }
        }
        
		/// <summary>
		/// An unknown UID is ignored, and the popup stays as it is.
		/// </summary>
		private void requestChangePage(CaseStudyView sender, string pageUID)
		{
			iPage page;
            if (CurrentCase.tryGetPageByUID(pageUID, out page))
            {
                gotoPage(page);
                // dismiss popup if it is showing when going to page
                if (popupAlertWindow.WindowShow && animator != null)
                {
					animator.AnimateHide();
                }
			}
		}

		/// <summary>
		/// Navigating to a real page is refused while a locked guide is open and unfinished. Null
		/// is always allowed, which close relies on. The glossary is closed first so the new page
		/// is not hidden behind it.
		/// </summary>
		private void gotoPage(iPage page)
		{
			if(page != null && CurrentCase != null && CurrentCase.GuideLockOpen && CurrentCase.GuideOpen && !guideController.currentGuide.Completed)
			{
				Debug.LogWarning("Cannot open case page. Case set to lockGuideOpen and guide isn't completed.");
				return;
			}
			caseview.ToggleGlossaryButton = false;
			if (glossaryController != null && glossaryController.isOpen())
			{
				glossaryController.close();
				CurrentCase.distribute_onGlossaryClose();
			}

			CoroutineManager.get().startCoroutine(_gotoPage, page);
		}
		
		/// <summary>
		/// The view switches at once, but CurrentPageID is only updated after the page reports
		/// IsLoaded, polling once per frame. An open, visible guide is then closed. The page-change
		/// event fires for null too.
		/// </summary>
		private IEnumerator _gotoPage(CoroutineAgentInterface sender, System.Object param = null)
		{
			iPage page = (iPage)param;
			caseview.CurrentPage = page;
			if (page != null)
			{
				UnityEngine.Debug.Log("start gotoPage - " + page.UID);
			    while(!page.IsLoaded)
			    {
			        yield return null;
			    }
				Debug.LogWarning("CAseController.gotoPage: " + page.Name);
				CurrentCase.CurrentPageID = page.UID;
				Debug.Log ("CurrentPageID: " + CurrentCase.CurrentPageID + " name: " + page.Name);
			}
			else
            {
			    Debug.Log("page is null");
			}
		    if(CurrentCase.GuideOpen && CyleTia.Guide.GuideController.guideView.TopWindow.Show)
			{
				guideController.close();
				CurrentCase.GuideOpen = false;
				caseview.ToggleGuideButton = false;
			}
			send_OnPageChange(page);
		}
		
		/// <summary>
		/// Messages are matched by type in this order, and only the first match is handled.
		/// Serialization is requested after every message, including unrecognised types.
		/// </summary>
		public void page_blockCondition(BlockCondition b, BlockConditionMessage m)
		{
            if (m is CasePageCompletedMessage)
            { handleBlockMessage_CasePageCompletedMessage(b, (CasePageCompletedMessage)m); }

            else if (m is GuideStartMessage)
            {
                caseview.HighlightGuideButton();
                CurrentCase.GuideButtonEnabled = caseview.GuideButtonEnabled = true;
            }
			else if (m is GuideEndMessage)
			{
                handleBlockMessage_GuideEndMessage(b, (GuideEndMessage)m);
			}
			else if (m is ProgressBarMessage)
			{
                handleBlockMessage_ProgressBarMessage(b, (ProgressBarMessage)m);
			}
            else if (m is PageOrderMessage)
            {
                handleBlockMessage_PageOrderMessage(b, (PageOrderMessage)m);
            } 
            else if (m is ReadOnlyProgressBarMessage)
            {
                handleBlockMessage_ReadOnlyProgressBarMessage(b, (ReadOnlyProgressBarMessage)m);
            }
                        
			send_Handle_RequestSerialization();
		}

        private void handleBlockMessage_CasePageCompletedMessage(BlockCondition b, CasePageCompletedMessage m)
        {
            CasePageCompletedMessage msg = m as CasePageCompletedMessage;
            string moveToPageURL = msg.NextPageID;

            // Normalize moveToPageURL: prefix with scheme (transform into a URL) if none supplied
            if ((!moveToPageURL.StartsWith("page://")) &&
                (!moveToPageURL.StartsWith(CaseURL_Prefix)))
                moveToPageURL = CaseURL_Prefix + moveToPageURL;

            iPage currentPage = null;
   		    if (CurrentCase == null) return;
            if (b == null) return;

            // Maps the block's page to the case's own entry, so "next" and "prev" are taken from
            // that entry. If no entry is found, currentPage stays null and ResolveCaseURL falls
            // back to the view's current page.
            CurrentCase.tryGetPageRefByPageValue(b.Page, out currentPage);
            iPage nextPage = ResolveCaseURL(moveToPageURL, currentPage);

            b.Page.isCompleted = true;

            if (nextPage != null)
            {
                if (msg.Unlock)
                {              
                    CurrentCase.LastUnlockedPageID = nextPage.UID;
                    nextPage.locked = false;
                    if (msg.Highlight)
                    {
                        caseview.HighlightAndUnlockPage(nextPage.UID);
                    }
                    else
                    {
                        caseview.UnlockPage(nextPage.UID);
                    }

                }
                else
                {
                    nextPage.locked = true;
                    caseview.LockPage(nextPage.UID);
                }
            }
            else
            {
                Debug.Log("CaseStudyController.page_blockCondition: page is null");
            }
                

            // launch popup alert if specified to in message
            if (msg.ShowPopupAlert && nextPage != null)
            {
                openPopupAlert(msg.PopupAlertMessage, nextPage.UID, msg.PopupAlert_ScreenRelativeSize_Height);
            }

            // Shown at most once per case. The concrete page is unwrapped: a Page is used
            // directly, a PageRef yields its Page in a Case_v2, and its PageFileInfo's Page in a
            // Case_v3.
            if (CurrentCase.ShowSyncTutorial && !CurrentCase.HasShownSyncTutorial)
            {
                if (b.Page is CyleTia.Page)
                {
                    popup_SyncTutorial.Unit = (CyleTia.Page)b.Page;
                }
                else if (b.Page is PageRef)
                {
                    if (CurrentCase is Case_v2)
                        popup_SyncTutorial.Unit = (CyleTia.Page)((PageRef)b.Page).Page;
                    else if (CurrentCase is Case_v3)
                        popup_SyncTutorial.Unit = (CyleTia.Page)((PageFileInfo)((PageRef)b.Page).Page).Page;
                }
                popup_SyncTutorial.TopWindow.Parent = b.Page.TopWindow.Parent;
                popup_SyncTutorial.start();
                popup_SyncTutorial.Show();
                CurrentCase.HasShownSyncTutorial = true;
            }
        }

        /// <summary>
        /// Acts only when the message asks to complete a case page. The complete and unlock UIDs
        /// are looked up separately, so either may be missing without affecting the other. The
        /// popup needs the unlock page, since it is anchored to it.
        /// </summary>
        private void handleBlockMessage_GuideEndMessage(BlockCondition b, GuideEndMessage endMessage)
        {
            if (endMessage.SetCasePageComplete)
            {
                // handle CompletedPageID
                iPage cpage;
                if (CurrentCase.tryGetPageByUID(endMessage.CompleteCasePageUID, out cpage))
                {
                    cpage.isCompleted = true;
                }
                // handle UnlockPageID
                iPage upage;
                if (CurrentCase.tryGetPageByUID(endMessage.UnlockCasePageUID, out upage))
                {
                    upage.locked = false;
                    caseview.HighlightAndUnlockPage(upage.UID);
                    CurrentCase.LastUnlockedPageID = upage.UID;

                    // launch popup alert if specified to in message
                    if (endMessage.ShowPopupAlert)
                    {
                        openPopupAlert(endMessage.PopupAlertMessage, upage.UID, popupAlertWindowSize);
                    }
                }
            }
        }
        
        /// <summary>
        /// The page path is resolved with ResolveCaseURL as its resolver. The popup is anchored to
        /// the target's entry if that page is locked, and to the view's SimEndPage entry otherwise.
        /// </summary>
        private void handleBlockMessage_ProgressBarMessage(BlockCondition b, ProgressBarMessage m)
        {
            iPage msgPage = m.PagePath.resolve(ResolveCaseURL) as iPage;
			
            if (msgPage != null)
            {
                UnityEngine.Debug.Log(m.Name);
                msgPage.ShowInProgressBar = m.ShowInProgressBar;
                caseview.HighlightButton(msgPage.UID, m.Highlight);
                if (m.ShowPopupAlert)
                    openPopupAlert(m.PopupAlertMessage, msgPage.locked ? msgPage.UID : caseview.SimEndPage.UID, popupAlertWindowSize);
            }
            else
            {
                Debug.LogError("handleBlockMessage_ProgressBarMessage failed to find pagePath=" + m.PagePath.str);
            }
        }

        /// <summary>
        /// Only a slide-in progress bar supports read-only mode. The warning is reset first, so a
        /// message without a warning turns the popup off.
        /// </summary>
        private void handleBlockMessage_ReadOnlyProgressBarMessage(BlockCondition b, ReadOnlyProgressBarMessage m)
        {
			if (caseview.ProgressBar is ProgressBar.SlideInProgressBarController)
			{
				caseview.ReadOnlyProgressBar = m.UserInput_ReadOnly;
				
				WarningMessage = string.Empty;

				if (m.WarningMessage != null)
				{
					WarningMessage = m.WarningMessage;
				}
			}
        }

        /// <summary>
        /// Reorders the page in its section, both in the model and in the view's progress bar, by
        /// MoveToIndex.
        /// </summary>
        private void handleBlockMessage_PageOrderMessage(BlockCondition b, PageOrderMessage m)
        {
            iPage movePage = m.PagePath.resolve(ResolveCaseURL) as iPage;

            if (movePage != null)
            {
                CurrentCase.tryReorderPageInSection(movePage.UID, m.MoveToIndex);
                caseview.ChangePageOrder(movePage.UID, m.MoveToIndex);
                if (m.ShowPopupAlert)
                    openPopupAlert(m.PopupAlertMessage, caseview.SimEndPage.UID, popupAlertWindowSize);
            }
            else
            {
                Debug.LogError("handleBlockMessage_PageOrderMessage failed to find pagePath=" + m.PagePath.str);
            }
        }
		
		/// <summary>
		/// On tracked cases a plain Page is mapped to its PageRef in the current track, and that
		/// ref's UID and flag update the button. Otherwise the page's own values are used.
		/// </summary>
		protected void page_ShowInProgressBar(iPage p, bool showInProgressBar)
		{
			PageRef r;
			if (p is CyleTia.Page && CurrentCase is TrackedModuleModel && ((TrackedModuleModel)CurrentCase).CurrentTrack.tryGetPageRefByPageValue(p, out r))
			{
				caseview.ShowButton(r.UID, r.ShowInProgressBar);
				return;
			}
			caseview.ShowButton(p.UID, p.ShowInProgressBar);
		}
		
        /// <summary>
        /// Fills the label, anchors the popup to the progress-bar entry for the given UID and sizes
        /// it. The previous animator is then disposed and replaced by a new expand animator. Any
        /// failure, such as a UID with no entry, is logged and not thrown.
        /// </summary>
        private void openPopupAlert(string PopupAlertMessage, string pageToUnlockUID, Vector2f PopupAlert_ScreenRelativeSize_Height)
        {
            try
            {   
				cuiLabel l = popupAlertWindow.getWindowByType<cuiLabel>();
                l.Text.RawValue = PopupAlertMessage;
                l.Show = true;
                popupAlertWindow.getStylerByType<cuiStylerAnchorTo>().Source = caseview.ProgressBar.getEntry(pageToUnlockUID);
                popupAlertWindow.Show = true;
                dismissButton.Show = true;
				popupAlertWindow.ScreenRelativeSize_Height = PopupAlert_ScreenRelativeSize_Height;

				if (animator != null)
				{
					animator.Dispose();
					animator = null;
				}
				if (animator == null)
				{
					animator = new ExpandRight_LeftWindowAnimator();
					animator.Speed = 1f;
					animator.Target = popupAlertWindow;
				}
				animator.AnimateShow();
            }
            catch (Exception e)
            {
				Debug.LogException(e);
            }
        }
		#endregion

		/// <summary>
		/// The anchor phrase is treated as a page URL.
		/// </summary>
		private void listenForAnchor (Castle.cuiTextControl sender, int index, String phrase)
		{
			handleMessage(phrase);
		}
		
		private void listenForMessage (cuiButton sender, string message)
		{
			handleMessage(message);
		}
		
		private void listenForMessage(string message)
		{
			handleMessage(message);
		}
        /// <summary>
        /// Returns a resolver with currentPage fixed, so a relative "next" or "prev" in a path is
        /// taken from that page.
        /// </summary>
        protected ObjectPathResolverDel ResolveCaseURL_FromPage(iPage currentPage)
        {
            return url => ResolveCaseURL(url, currentPage);
        }

        public iPage ResolveCaseURL(string url)
        {
			return ResolveCaseURL(url, null);
		}
        
        public iPage ResolveCaseURL(string url, iPage currentPage)
        {
            if (currentPage == null && caseview != null)
            {
                currentPage = caseview.CurrentPage;
            }

            iPage target = null;
            if (url.StartsWith(CaseURL_Prefix, StringComparison.OrdinalIgnoreCase))
            {
                string endUrl = url.Substring(CaseURL_Prefix.Length);
                if (endUrl.Equals("next", StringComparison.OrdinalIgnoreCase))
                {
                    CurrentCase.tryGetNextPage(currentPage, out target);
                }
                else if (endUrl.Equals("prev", StringComparison.OrdinalIgnoreCase)||endUrl.Equals("previous", StringComparison.OrdinalIgnoreCase))
                {
                    CurrentCase.tryGetPrevPage(currentPage, out target);
                }
                else if (CurrentCase.tryGetPageByUID(endUrl, out target))
                {
                    UnityEngine.Debug.Log("CaseStudyController.handleMessage  by UID" + endUrl);
                }
                else if (CurrentCase.tryGetPageByReferenceID(endUrl, out target))
                {
                    UnityEngine.Debug.Log("CaseStudyController.handleMessage  by ReferenceID" + endUrl);
                }
            }
            else if (url.StartsWith("page://", StringComparison.OrdinalIgnoreCase))
            {
                string endUrl = url.Substring("page://".Length);
                if (CurrentCase.tryGetPageByUID(endUrl, out target))
                {
                    // taken care of, time to exit
                }
                else if (CurrentCase.tryGetPageByReferenceID(endUrl, out target))
                {
                    UnityEngine.Debug.Log("CaseStudyController.handleMessage by ReferenceID" + endUrl);
                }
            }
            return target;
        }

		/// <summary>
		/// Text that is not a resolvable page URL is ignored. Otherwise the case is opened, then
		/// navigation goes to the target.
		/// </summary>
		private void handleMessage(String message)
		{
			iPage target = null;
			target = ResolveCaseURL(message);
			
			// in all cases, if a message was intended, this should change. if not, target will be 
			// set to null.
			if (target != null)
			{
				this.open();
				if (target != null)
				{
					this.gotoPage(target);
				}
			}
		}

        public void LockPage(string uid)
        {
            caseview.LockPage(uid);
        }
	
	    /// <summary>
	    /// Moves the three subscriptions from the old controller to the new one. The value must not
	    /// be null, and load must have run, since caseview is used. In builds, returning to the
	    /// case is disabled until the current guide is completed.
	    /// </summary>
	    public GuideController GuideController
		{
			get { return guideController; }
			set
			{
				if (guideController != null)
				{
					guideController.OnGuideBlockMessage -= page_blockCondition;
					guideController.HandleRequestClose -= onGuideRequestClose;
					guideController.HandleRequestGlossary -= onGuideRequestGlossary;
                }
				guideController = value;
				guideController.OnGuideBlockMessage += page_blockCondition;
                guideController.HandleRequestClose += onGuideRequestClose;
                guideController.HandleRequestGlossary += onGuideRequestGlossary;
				caseview.ShowGuideButton = (guideController != null);
				
				if (CyviNia.RunAsBuild)
					GuideController.guideView.DisableReturnToCaseButton = (!guideController.currentGuide.Completed);
				else
					GuideController.guideView.DisableReturnToCaseButton = false;

			}
		}
		
		/// <summary>
		/// Toggles the glossary from inside the guide and tells only the guide about it.
		/// </summary>
		private void onGuideRequestGlossary(GuideController sender)
		{
			if (glossaryController == null)
				return;
			
			if (glossaryController.isOpen())
			{
				glossaryController.close();
				guideController.currentGuide.distribute_onGlossaryClose();
			}
			else
			{
				glossaryController.open();
				guideController.currentGuide.distribute_onGlossaryOpen();
			}
		}
		
		/// <summary>
		/// Unlike requestGuide, the lock is only enforced in builds. The case is reopened with the
		/// last-unlocked-page hint and its progress bar is shown again.
		/// </summary>
		private void onGuideRequestClose(GuideController sender)
		{			
			if (CurrentCase.GuideLockOpen && !guideController.currentGuide.Completed && CyviNia.RunAsBuild)
			{
				Debug.LogWarning("Cannot close guide. Case is set to GuideLockOpen and the guide isn't completed");
				return;
			}
			
			CurrentCase.GuideOpen = false;
			open(true);
			caseview.ShowProgressBar = true;
			caseview.ToggleGuideButton = false;

			if (guideController.isOpen)
				guideController.close();
		}
		
		/// <summary>
		/// Sets the controller and shows the glossary button only when one is given. Needs load to
		/// have run.
		/// </summary>
		public GlossaryController GlossaryController
		{
			get { return glossaryController; }
			set
			{
				glossaryController = value;
				caseview.ShowGlossaryButton = (glossaryController != null);
				
			}
		}

        public CaseStudyView CaseView
		{
			get { return caseview; }
		}
		
		public bool isOpen()
		{
			return _isOpen;
		}
		
		/// <summary>
		/// The new case reaches the view only after load; before that, load picks it up.
		/// </summary>
		public iCase CaseStudy
		{
			get { return CurrentCase; }			
			set
			{
				CurrentCase = value;
				if (loaded)
					caseview.CurrentCase = CurrentCase;
			}
		}
    }
}
