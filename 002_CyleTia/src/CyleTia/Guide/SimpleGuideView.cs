/*
 * Builds a guide page view from an XML layout picked by platform and aspect ratio, finds its named
 * windows, and turns button clicks, left/right key releases and progress-bar clicks into events
 * for a controller to handle. Setting CurrentGuide rebuilds the progress bar from the guide's
 * sections through generateSectionList. After that, handlePageChange keeps the bar's open section
 * and pressed button in step with the shown page. Members that touch progressBar, such as
 * OpenProgressBar and UnlockButtonByID, need a non-null guide set first. Dispose unsubscribes from
 * the window manager's key events and destroys the top window and any progress bar.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle;
using static Castle.Defines;
using Castle.Units;
using CyleTia.Configuration;
using System.Linq;

namespace CyleTia.Guide
{
	public class SimpleGuideView : PageView_Base, GuideView, System.IDisposable
	{
		/// <summary>
		/// Each value selects one layout string from the GuideViewConfiguration in layoutPath.
		/// </summary>
		public enum SupportedAspectRatio {
			Native,
			LayoutCreator_11x10,
			AspectRatio16x9,
			FullScreen
		}

		private SupportedAspectRatio ratio;

		public SimpleGuideView (SupportedAspectRatio ratio = SupportedAspectRatio.Native)
		{
			// Must be assigned before the reader loads, because the layoutPath getter read on the
			// next lines branches on it.
			this.ratio = ratio;

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource(layoutPath);
			
			topWindow = reader.getTopWindow();
			// Windows are found by name, and the as casts give null when a window has another
			// type; only the two paging buttons are null-checked below.
			pageBackgroundWindow = topWindow.getWindowByName("PageBackgroundWindow") as cuiColorWindow;
			contentArea = topWindow.getWindowByName("ContentPane");
			guideArea = topWindow.getWindowByName("ManualContentParent");
			nextButton = topWindow.getWindowByName("NextPage.cuiButton") as cuiButton;
			prevButton = topWindow.getWindowByName("PreviousPage.cuiButton") as cuiButton;
			
			// Trigger keys are handled on the top window so paging works without pointer focus on
			// the buttons.
			// Key strokes come from the window manager, which sees them all; the handler checks
			// that the view is shown.
			cuiWindowManager_Unity.get().OnKeyEvent += onKeyStroke;
			
			if (nextButton != null) {
				nextButton.onClickDelegate += nextButton_OnRelease;
				
			} else {
				Debug.LogWarning("Warning: SimpleGuideView could not find NextButton in supplied layout. Expect Button name 'NextButton'");
				
			}
			
			if (prevButton != null) {
				prevButton.onClickDelegate += prevButton_OnRelease;
				
			} else {
				Debug.LogWarning("Warning: SimpleGuideView could not find PrevButton in supplied layout. Expect Button name 'PrevButton'");
				
			}
            this.DestroyPageWindowOnEnd = true;
		}

		/// <summary>
		/// Takes the first project configuration whose Platforms contains the running platform,
		/// else the first with an empty Platforms array, so a platform without its own entry uses
		/// the platform-neutral one. Configurations that are not GuideViewConfiguration come back
		/// null from the as cast. An enum value outside the four handled cases yields string.Empty.
		/// </summary>
		public string layoutPath {
			get {
				var configs =  ProjectController.CurrentProject.getConfigs<ProjectConfiguration>();
				var platform = Application.platform; 
				GuideViewConfiguration config = configs.Find(x => x.Platforms.Contains(platform)) as GuideViewConfiguration;
				if(config == null)
				{
					Debug.Log(Application.platform + "<- config is null");
					config = configs.Find(x => x.Platforms.Length == 0) as GuideViewConfiguration;
				}

				if (ratio == SupportedAspectRatio.Native) {
					return config.NativeLayout;
				} else if (ratio == SupportedAspectRatio.AspectRatio16x9) {
					return config.Aspect16x9Layout;
				} else if (ratio == SupportedAspectRatio.LayoutCreator_11x10) {
					Debug.Log("GuideView load: config.LayoutCreator_11x10Layout: " + config.LayoutCreator_11x10Layout);
					return config.LayoutCreator_11x10Layout;
				} else if(ratio == SupportedAspectRatio.FullScreen){
					Debug.Log("GuideView load: config.FullScreenLayout: " + config.FullScreenLayout);
					return config.FullScreenLayout;
				}
                return string.Empty;
			}
		}

		/// <summary>
		/// The progress bar is only created once a guide is set, so before that there is none to
		/// dispose.
		/// </summary>
		public virtual void Dispose() {
			if (cuiWindowManager_Unity.get() != null) cuiWindowManager_Unity.get().OnKeyEvent -= onKeyStroke;
			this.TopWindow.destroy();
			if (progressBar != null) progressBar.Dispose();
		}

		private Dictionary<iPage, cuiWindow> pageWindowCache = new Dictionary<iPage, cuiWindow>();
		
		public override cuiWindow TopWindow {
			get { return topWindow; }
		}
		
		public override cuiWindow ContentArea {
			get { return guideArea; }
		}
		
		protected override cuiColorWindow BackgroundColor {
			get { return pageBackgroundWindow; }
		}
		
		/// <summary>
		/// Every assignment rebuilds the progress bar; assigning null leaves the existing bar in
		/// place, since setupProgressBar ignores a null guide.
		/// </summary>
		public iGuide CurrentGuide {
			get { return currentGuide; }
			set { 
				currentGuide = value; 
				setupProgressBar(currentGuide);
			}
		}
		
		/// <summary>
		/// Does nothing until a guide has created the progress bar. For a subsection page the
		/// parent section is opened, after its entries are released; otherwise the page's own
		/// section is opened. In both cases the page's own section button is unlocked and pressed.
		/// </summary>
		protected override void handlePageChange(iPage currentPage) {
			if (progressBar != null) {
				if (currentPage != null) {
					iSection currentSection = currentPage.Section;

					//Open SubSection EntryList
					if(currentSection.Subsection) {
						iSection newSection;
						
						// If no super section is found, nothing is opened, but the unlock and
						// depress below still run.
						if (currentGuide.tryGetSuperSection(currentSection, out newSection)) {
							progressBar.ReleaseAllSectionEntries(newSection.UID);
							progressBar.openSection(newSection.UID);
						}
					}
					else {
						progressBar.openSection(currentPage.Section.UID);
					}

					// unlock section button
					progressBar.UnlockButton(currentPage.Section.UID);

					progressBar.DepressButton(currentPage.Section.UID);
				}
			}
		}
		
		///
		/// Handle Key presses to change pages early
		/// 
		protected void onKeyStroke(cuiKeyEvent ev) {
			// Only key releases count, and only while the view is shown and the event is unused.
			// Because each branch also checks the button's Show, DisableNextButton and
			// DisablePrevButton block the arrow keys as well.
			if (TopWindow.Show && !ev.Used) {
				if (ev.isKey(Keycode.RIGHT, cuiKeyEvent.KeyState.RELEASE)) {
					
					if (nextButton.Show) {
						
						send_RequestNext();
					}
				}
				else if (ev.isKey(Keycode.LEFT, cuiKeyEvent.KeyState.RELEASE)) {
					
					if (prevButton.Show) {
						
						send_RequestPrev();
					}
				}
			}
		}
		
		/// <summary>
		/// Ignores a null guide. Before the old bar is disposed, the glossary group is detached
		/// from it, because the group sits under the bar's SectionArea; SetUpGlossaryCaseWindow
		/// reattaches it to the new bar.
		/// </summary>
		protected virtual void setupProgressBar(iGuide _guide) {
			if (_guide != null) {
				if (progressBar != null) {
					if (glossaryCaseGroup != null) {
						glossaryCaseGroup.Parent = null;
					}
					progressBar.Dispose();
				}

				progressBar = null;

				var sectionList = generateSectionList(_guide);

				progressBar = new ProgressBar.SlideInProgressBarController(sectionList.Sections);
                ((ProgressBar.SlideInProgressBarController)progressBar).setAutoScrollSize(true, false);
                ((ProgressBar.SlideInProgressBarController)progressBar).expandSectionOnClick(true);
				progressBar.SectionArea.Parent = topWindow.getWindowByName("ProgressBarParent");
				// The bar takes the width the content area leaves, e.g. a content width of 0.75
				// gives 0.25.
				progressBar.RelativeWidth = 1f - contentArea.RelativeSize.x;
				progressBar.SideAlignment = ProgressBar.ProgressBarController.SIDE_ALIGNMENT.RIGHT;
				progressBar.VerticalRelativePosition = 0f;
				progressBar.PreventSectionDeselect = true;
				progressBar.SectionButtonHeight = 0.08f;
                ((ProgressBar.SlideInProgressBarController)progressBar).DefaultEntryRelativeHeight = 0.16f;
                ((ProgressBar.SlideInProgressBarController)progressBar).EntryGroupRelativeSize = new Vector2f(1, 1f - (progressBar.SectionButtonHeight * sectionList.Sections.Count));

                progressBar.DisableScrolling = true;

				progressBar.ProgressBarSectionOpenByUID += request_openSectionID;
				progressBar.toggleButtonEvent += openEntry;

				// In full screen the glossary group's height is also subtracted, e.g. 1 − 0.1 −
				// 0.4 = 0.5. If the layout lacks the group, the access throws and the catch keeps
				// the size set above.
				if (_guide.PreferredAspectRatio == SupportedAspectRatio.FullScreen) {

					SetUpGlossaryCaseWindow();
					try {
						((ProgressBar.SlideInProgressBarController)progressBar).EntryGroupRelativeSize = new Vector2f(1, 1f - glossaryCaseGroup.RelativeSize.y - (progressBar.SectionButtonHeight * sectionList.Sections.Count));
					}
					catch (System.Exception) {
					}
				}
			}
		}

		/// <summary>
		/// The first successful call finds the group, wires its two tab buttons and places it.
		/// Later calls only reparent it to the current bar and restyle it, so the click handlers
		/// are never attached twice.
		/// </summary>
		private void SetUpGlossaryCaseWindow() {

			if (glossaryCaseGroup == null) {
				glossaryCaseGroup = topWindow.getWindowByName("GlossaryManualGroup");
				if (glossaryCaseGroup != null) {
					glossaryCaseGroup.Parent = progressBar.SectionArea;
					glossaryButton = glossaryCaseGroup.getWindowByName("GlossaryTab") as cuiButton;
					returnToCaseButton = glossaryCaseGroup.getWindowByName("ManualTab") as cuiButton;

					glossaryButton.onReleaseDelegate += onGlossaryButtonClick;
					returnToCaseButton.onReleaseDelegate += onReturnToCaseButtonClick;
					
					// Places the group flush with the far x and y edges of its parent, e.g. size
					// (0.3, 0.1) gives position (0.7, 0.9).
					glossaryCaseGroup.RelativePos = new Vector2f(1f - glossaryCaseGroup.RelativeSize.x, 1f - glossaryCaseGroup.RelativeSize.y);

					Debug.Log("glossaryCaseGroup.RelativePos: " + glossaryCaseGroup.RelativePos.ToString());

					foreach (cuiStyler styler in glossaryCaseGroup.getStylersByType<cuiStyler>())
					{
						styler.apply();
					}

					glossaryGuideHighlightWindow = glossaryCaseGroup.getWindowByName("GlossaryManualHighlight");
				} else {
					Debug.Log("GlossaryManualGroup not found");
				}
			} else {
				glossaryCaseGroup.Parent = progressBar.SectionArea;

				foreach (cuiStyler styler in glossaryCaseGroup.getStylersByType<cuiStyler>())
				{
					styler.apply();
				}
			}
		}

		protected cuiWindow glossaryCaseGroup;
		protected cuiButton glossaryButton;
		protected cuiButton returnToCaseButton;
		
		private void onGlossaryButtonClick(cuiButton sender) {
			this.onGlossaryClick(this);
		}
		
		private void onReturnToCaseButtonClick(cuiButton sender) {
			// The highlight is hidden only if HighlightGuideButton has moved it under this button.
			if (sender.SubWindows.Contains(glossaryGuideHighlightWindow)) {
				glossaryGuideHighlightWindow.Show = false;
			}
			
			if (onGuideClick != null) {
				onGuideClick(this);
			}
		}

		/// <summary>
		/// Needs a guide to be set first, because progressBar is created by the CurrentGuide
		/// setter.
		/// </summary>
		public void UnlockButtonByID(string UID) {
			progressBar.UnlockButton(UID);
		}

		/// <summary>
		/// Handles a section opened from the progress bar. It walks forward from the requested
		/// section to the first one that has pages, then asks the controller to open that section's
		/// first page. It throws when no onPageChangeClick handler is attached.
		/// </summary>
		void request_openSectionID(ProgressBar.ProgressBarController sender, string sectionID) {
			UnityEngine.Debug.LogError("request_openSectionID " + sectionID);
			if (onPageChangeClick != null) {
				
				iSection section = null;
				
				if (!currentGuide.tryGetSectionByUID(sectionID, out section)) {
					UnityEngine.Debug.LogError("Cannot request_openSectionID. sectionID canot be found " + sectionID);
					return;
				}
				
				// Find first section with pages
				while (section != null && section.iPages.Count == 0) {
					
					currentGuide.tryGetNextSection(section, out section);
				}
				
				if (section != null && section.iPages.Count > 0) {
					
					// Locks are enforced only when CyviNia.RunAsBuild is set; otherwise locked
					// pages open as well.
					if (!section.iPages[0].locked || !CyviNia.RunAsBuild) {
						
						onPageChangeClick(this, section.iPages[0].UID);
					}
					else {
						UnityEngine.Debug.Log(section.iPages[0].UID + " is not unlocked");
					}
				}
				else {
					
					UnityEngine.Debug.LogError("failed to find a first page in section: " + sectionID);
				}
				
			}
			else {
				
				throw new System.Exception("SimpleGuideView.onPageChangeClick is undefined. Warning: Cannot delegate ProgressBar OpenSection request to controller");
			}
		}
		
		/// <summary>
		/// Unlike request_openSectionID, this neither skips empty sections nor checks locks; an
		/// entry whose section has no pages opens nothing.
		/// </summary>
		void openEntry(string entryUID) {
			if (onPageChangeClick != null) {
				
				iSection section = null;
				
				// The short-circuit means section.iPages is read only after a successful lookup.
				if (!currentGuide.tryGetSectionByUID(entryUID, out section) || section.iPages.Count == 0) {
					return;
				}
				
				onPageChangeClick(this, section.iPages[0].UID);
			}
		}

		bool openProgressBar = false;

		/// <summary>
		/// Opens the section with UID "guide" when true, and passes string.Empty when false; needs
		/// progressBar to exist.
		/// </summary>
		public bool OpenProgressBar { 
			get {
				return openProgressBar;	
			} 
			set {
				openProgressBar = value;
				
				if (openProgressBar) {
					progressBar.openSection("guide");
				} else {
					progressBar.openSection(string.Empty);
				}
			}
		}
		
		bool disableNextButton = false;
		
		/// <summary>
		/// Disabling both disables and hides the button; the hidden state also stops the
		/// right-arrow key in onKeyStroke.
		/// </summary>
		public bool DisableNextButton { 
			get { return disableNextButton; } 
			set { 
				disableNextButton = value;
				
				if (disableNextButton) {
					
					nextButton.State = cuiButton.ButtonState.Disabled;
					nextButton.Show = false;
				}
				else {
					
					nextButton.State = cuiButton.ButtonState.Normal;
					nextButton.Show = true;
				}
			} 
		}
		
		bool disablePrevButton = false;
		
		public bool DisablePrevButton { 
			get { return disablePrevButton; } 
			set { 
				disablePrevButton = value;
				
				if (disablePrevButton) {
					
					prevButton.State = cuiButton.ButtonState.Disabled;
					prevButton.Show = false;
				}
				else {
					
					prevButton.State = cuiButton.ButtonState.Normal;
					prevButton.Show = true;
				}
			} 
		}

		bool disableReturnToCase;

		/// <summary>
		/// Applies only once the glossary group has supplied returnToCaseButton; before that, only
		/// the flag is stored. Re-enabling happens only when the button is currently Disabled, and
		/// each change swaps the label between two named fonts.
		/// </summary>
		public bool DisableReturnToCaseButton {
			get { return disableReturnToCase; }
			set { 
				disableReturnToCase = value;

				if (returnToCaseButton != null) {
					if (disableReturnToCase == true) {
						returnToCaseButton.State = cuiButton.ButtonState.Disabled;
						var label = returnToCaseButton.getWindowByType<cuiLabel>();
						if (label != null) {
							label.Font = dtManager.getDTManager().getFont("ProgressBar.SectionTitle.Disabled");
						}
					} else if (returnToCaseButton.State == cuiButton.ButtonState.Disabled) {
						returnToCaseButton.State = cuiButton.ButtonState.Normal;
						var label = returnToCaseButton.getWindowByType<cuiLabel>();
						if (label != null) {
							label.Font = dtManager.getDTManager().getFont("ProgressBar.SectionTitle");
						}
					}
				}
			}

		}
		
		/// <summary>
		/// Highlight the glossary button to return to manual case
		/// </summary>
		public void HighlightGuideButton() {
			// Moves the highlight under the return-to-case button, ending at position (0, 0), and
			// shows it.
			if (glossaryGuideHighlightWindow != null) {
				glossaryGuideHighlightWindow.Parent = returnToCaseButton;
				glossaryGuideHighlightWindow.RelativePos = new Vector2f(0f, 1f);
				glossaryGuideHighlightWindow.RelativePos = new Vector2f(0f, 0f);
				glossaryGuideHighlightWindow.Show = true;
			}
		}
		
		private cuiWindow glossaryGuideHighlightWindow;
		private cuiWindow topWindow;
		protected cuiColorWindow pageBackgroundWindow;
		protected cuiWindow contentArea;
		protected cuiWindow guideArea;
		private cuiButton nextButton;
		private cuiButton prevButton;
		private iGuide currentGuide;
		protected Page currentPage;
		protected ProgressBar.ProgressBarController progressBar;

		private void nextButton_OnRelease(cuiButton sender) {
			
			// Clicks and arrow keys share send_RequestNext and send_RequestPrev, so both raise the
			// same event; with no subscriber nothing happens.
			send_RequestNext();
		}
		
		private void prevButton_OnRelease(cuiButton sender) {
			
			send_RequestPrev();
		}
		
		private void send_RequestNext() {
			
			if (onNextButtonClick != null) {
				
				onNextButtonClick(this);
			}
		}
		
		private void send_RequestPrev() {
			
			if (onPrevButtonClick != null) {
				
				onPrevButtonClick(this);
			}
		}
		
		public event GuideViewEvent onGuideClick;
		public event GuideViewEvent onGlossaryClick;
		public event GuideViewEvent onNextButtonClick;
		public event GuideViewEvent onPrevButtonClick;
		public event GuideProgressEvent onPageChangeClick;
		
		/// <summary>
		/// Hidden sections are skipped. A subsection becomes an entry under the most recent visible
		/// top-level section, or becomes a section itself if none came before it. Uncoloured
		/// sections alternate between two grey style names, e.g. three in a row get MediumGrey,
		/// LightGrey, MediumGrey. Lock flags are copied only when RunAsBuild is set; otherwise
		/// every section and entry is unlocked.
		/// </summary>
		public static ProgressBar.SectionList generateSectionList(iGuide _guide) {
			ProgressBar.SectionList result = new ProgressBar.SectionList();
			
			bool oddColor = false;
			
			ProgressBar.Section currentSection = null;

            foreach (iSection section in _guide.iSections) {

                if(section.AccessLevel == AccessLevelRight.HIDDEN) {
                    continue;
                }

                string color = section.TOC_Color;

                if (color == string.Empty) {
                    oddColor = !oddColor;
                    color = "NewProgressBar.ProgressBarSection.LightGrey";

                    if (oddColor)
                        color = "NewProgressBar.ProgressBarSection.MediumGrey";
                }

                if(CyviNia.RunAsBuild)
                {
                    if(!section.Subsection || currentSection == null) {
                        currentSection = new ProgressBar.Section(section.UID, color, section.Name, true, false, section.locked);
                        
                        result.Sections.Add(currentSection);
                    } else
                    {
                        currentSection.Entries.Add(new ProgressBar.Entry(section.UID, section.GetType().ToString(), section.Name, true, false, section.locked, section.Entry_Color));
                    }
                }
                else
                {
                    if(!section.Subsection || currentSection == null) {
                        currentSection = new ProgressBar.Section(section.UID, color, section.Name, true, false, false);
                        result.Sections.Add(currentSection);
                    } else {
                        currentSection.Entries.Add(new ProgressBar.Entry(section.UID, section.GetType().ToString(), section.Name, true, false, false, section.Entry_Color));
                    }
                }
            }

			return result;
		}
	}

}
