/*
 * Lays out a progress bar where each section button unfolds a radio button group of its entries.
 * createSectionEntries builds one hidden group per section and appends it to entryGroups, and the
 * lookups pair entryGroups[i] with sections[i]. Unfolding a section hides every group, moves the
 * section buttons below the chosen one down by its group height, and shows that group right under
 * its button. Entry buttons store their entry UID in MessageText.RawValue, which is how lock,
 * highlight, depress and release calls find them. In read-only mode a blocker button covering the
 * section area takes the clicks and reports them through OnRelease_WhileReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle;
using Castle.Generics;
using Castle.Units;

namespace ProgressBar
{
	public class SlideInProgressBarController : ProgressBarController
	{
		List<cuiRadioButtonGroup> entryGroups = new List<cuiRadioButtonGroup>();
	    /// <summary>
	    /// Created in CreateLayout; UserInput_ReadOnly must not be set before then, because
	    /// applyUserInput_ReadOnly uses this button.
	    /// </summary>
	    cuiButton userInputBlockerButton;

	    bool userInput_ReadOnly = false;

		bool _expandSectionOnClick = true;

		Castle.Units.Vector2f entryGroupSize = new Castle.Units.Vector2f(1f, 0.34f);
		float defaultEntryRelativeHeight = 0.142f;

		public SlideInProgressBarController(List<Section> sections) : base(sections)
		{
		}

	    public bool UserInput_ReadOnly
	    {
	        get { return userInput_ReadOnly; }
	        set 
			{ 
				userInput_ReadOnly = value; 
				applyUserInput_ReadOnly(); 
			}
	    }

	    public event ProgressBarController_ButtonEvent OnRelease_WhileReadOnly;

	    /// <summary>
	    /// Reports the blocker's message text when it has one, otherwise its name.
	    /// </summary>
	    protected void trigger_userInputBlockerButton(cuiButton sender)
	    {
			string message = sender.Name;

			if (sender.MessageText != null)
				message = sender.MessageText.Value;

			if (OnRelease_WhileReadOnly != null)
				OnRelease_WhileReadOnly(message);
	    }

	    protected virtual void applyUserInput_ReadOnly()
	    {
	        userInputBlockerButton.Show = userInput_ReadOnly;
	    }

	    /// <summary>
	    /// The group's own PreventRelease option keeps one selection inside a group; releasing the
	    /// other groups keeps at most one entry selected across all sections.
	    /// </summary>
	    protected override void onPageClick(cuiRadioButtonGroupInterface group, cuiRadioButton button, int buttonNum)
		{
			// Unselect other entries before selecting new one.
			for (var i = 0; i < entryGroups.Count; i++)
			{
				if (entryGroups[i] != group)
					entryGroups[i].release();
			}

			base.onPageClick(group, button, buttonNum);
		}

		/// <summary>
		/// Auto scroll sizing is turned off and the scroll size is set to how far the last section
		/// button reaches past the bar's own size.
		/// </summary>
		protected override void CreateLayout(List<Section> sections)
		{
			base.CreateLayout(sections);

			progressBar.AutoScrollSize = false;
			progressBar.AutoScrollSizeRecursive = false;
			if (sectionButtonList.Count > 0)
			{
				var lastSection = sectionButtonList[sectionButtonList.Count - 1];
				progressBar.ScrollSize = lastSection.Pos + lastSection.Size - progressBar.Size;
			}

            // make sure we have a user input blocker
            userInputBlockerButton = cuiButton.makeButton(SectionArea, string.Empty, "UserInputBlocker.Button");
            // The blocker gets a shade image and a relative size of 1 by 1, so it covers the whole
            // section area while shown.
            userInputBlockerButton.setGraphic(cuiButton.ButtonState.Normal, cuiGraphicControl.makeGraphicControl(null, "BookEditor_SharedAssets/Resources/Images/ProgressBar/progressbar_shadeBackground_IMAGE.png", string.Empty));
            userInputBlockerButton.getGraphic(cuiButton.ButtonState.Normal).sizeRelativeToParent(1, 1);
            userInputBlockerButton.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
            userInputBlockerButton.OnReleaseDelegate += trigger_userInputBlockerButton;
		    userInputBlockerButton.MessageText = dtText.makeText(string.Empty, "UserInputBlocker.Button", false);
		    // Applies the current flag so the blocker starts visible or hidden to match it.
		    applyUserInput_ReadOnly();
		}

		public void setAutoScrollSize(bool set, bool recursive)
		{
			return;
		}

		public void expandSectionOnClick(bool set)
		{
			_expandSectionOnClick = set;
		}

	    public override float SectionButtonHeight
	    {
	        get
	        {
	            return base.SectionButtonHeight;
	        }
	        set
	        {
	            base.SectionButtonHeight = value;
				// Entry groups get whatever height the section buttons leave. With a height of 0.1
				// and four sections the group height is 0.6, which makes EntryRelativeHeight 0.142
				// times 0.34 / 0.6, about 0.08.
				EntryGroupRelativeSize = new Castle.Units.Vector2f(1f, 1f - SectionButtonHeight * sections.Count);
	        }
	    }

		public Castle.Units.Vector2f EntryGroupRelativeSize
		{
			get { return entryGroupSize; }
			set
			{
				entryGroupSize = value;
				// Restacks every subwindow from the top, hidden ones included, using the entry
				// height for the new group size.
				for (int i = 0; i < entryGroups.Count; i++)
				{
					entryGroups[i].RelativeSize = entryGroupSize;
					float height = 0f;
					for (int j = 0; j < entryGroups[i].SubWindows.Count; j++)
					{
						entryGroups[i].SubWindows[j].RelativeSize = new Vector2f(1f, this.EntryRelativeHeight);
						entryGroups[i].SubWindows[j].RelativePos = new Vector2f(0f, height);
						height += this.EntryRelativeHeight;
					}
				}
			}
		}
		
		public float DefaultEntryRelativeHeight
		{
			get { return defaultEntryRelativeHeight; }
			set 
			{
				// Reassigning EntryGroupRelativeSize to itself runs its setter, which resizes all
				// entries.
				defaultEntryRelativeHeight = value;
				// force re-calculation
				EntryGroupRelativeSize = EntryGroupRelativeSize;
			}
		}

		/// <summary>
		/// A group height of zero would make this float division give infinity.
		/// </summary>
		public float EntryRelativeHeight
		{
			// Entry height scales inversely with the group height around 0.34, so that entries keep
			// one height on screen: at 0.34 the result is the default height.
			get { return DefaultEntryRelativeHeight * (0.34f / EntryGroupRelativeSize.y); }
		}

		/// <summary>
		/// Returns null when no radio button under the section area carries the UID.
		/// </summary>
		public override cuiWindow getEntry(string uid)
		{
			var radioButtons = SectionArea.getAllSubWindowsByType<cuiRadioButton>();
			return radioButtons.Find((win) => { return win.MessageText.RawValue == uid; });
		}

		protected override void createSectionEntries(Section section, cuiWindow groupParent, float sectionY)
		{
			var group = cuiRadioButtonGroup.makeRadioButtonGroup(groupParent, string.Empty, section.Name + "Entries");
			group.RelativeSize = EntryGroupRelativeSize;
			// The group starts directly under the section button; UnfoldMenu moves it later.
			group.RelativePos = new Vector2f(0, sectionY + SectionButtonHeight);
			group.Show = false;
			group.onButtonEvent += onPageClick;
			group.SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive_PreventRelease;

			float currentPosition = 0;
			foreach (var entry in section.Entries)
			{
				cuiRadioButton button = null;
				// The layout from ButtonRef is used only if its top window is a radio button;
				// otherwise, or when ButtonRef is empty, the default grey layout is loaded.
				if (entry.ButtonRef != string.Empty)
				{
					layoutReader.loadFromResource(source.getTextValue(entry.ButtonRef), null);
					button = layoutReader.getTopWindow() as cuiRadioButton;
				}
				if (button == null)
				{
					layoutReader.loadFromResource(source.getTextValue("NewProgressBar.ProgressBarPage.MediumGrey"), null);
					button = layoutReader.getTopWindow() as cuiRadioButton;
				}

				button.Name = entry.Name + "EntryButton"; // Needs to be unique.
				button.Parent = group;
				button.RelativeSize = new Vector2f(1, this.EntryRelativeHeight);
				button.RelativePos = new Vector2f(0, currentPosition);
				currentPosition += button.RelativeSize.y;
				button.Show = true;

				// The UID stored here is what getEntry and the lock, highlight and release lookups
				// match against.
				button.MessageText.RawValue = entry.UID;
				SetButtonDisabled(button, entry.Locked);

				// Every button layout must contain a label named PageTitle.
				cuiLabel label = button.getSubWindowByName("PageTitle") as cuiLabel;
				label.Text.RawValue = entry.Name;

				group.addSubWindow(button);
			}

			entryGroups.Add(group);
		}

		/// <summary>
		/// Only visible radio buttons are stacked, so hidden entries leave no gap.
		/// </summary>
		protected void redistributeButton()
		{
			foreach (var group in entryGroups)
			{
				float pos = 0;
				foreach (var button in group.SubWindows)
					if (button is cuiRadioButton && button.Show)
					{
						button.RelativePos = new Vector2f(0, pos);
						pos += button.RelativeSize.y;
					}
			}
		}
		
		/// <summary>
		/// Clicks the section button of the first section that holds the entry; if none holds it
		/// the loop ends with i equal to the count and an error is logged.
		/// </summary>
		public override void UnfoldMenu(string UID)
		{
			int i;
			for (i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists((page) => { return page.UID == UID; }))
				{
					ht.RadioButtonWindows[i].click(true);
					break;
				}
			}
			if (i == sections.Count)
				UnityEngine.Debug.LogError("Couldn't expand Menu. UID: " + UID + " not found.");
		}

		/// <summary>
		/// When _expandSectionOnClick is false every group stays hidden after the base unfold.
		/// </summary>
		protected override void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0)
		{
			base.UnfoldMenu(senderIndex, sender, startKey);

			for (int i = 0; i < entryGroups.Count; i++)
				entryGroups[i].Show = false;

			if (_expandSectionOnClick)
			{
				// Section buttons are restacked from the first one's position. With height 0.1
				// from 0, sender index 1 and a 0.6 group, they land at 0, 0.1, 0.8 and 0.9.
				float curSpace = sectionButtonList[0].RelativePos.y;
				for (int i = 0; i < sectionButtonList.Count; i++)
				{
					cuiRadioButton button = sectionButtonList[i];
					button.RelativePos = new Vector2f(button.RelativePos.x, curSpace);
					curSpace += button.RelativeSize.y;

					if (i == senderIndex && sections[senderIndex].Entries.Count > 0)
						curSpace += entryGroups[senderIndex].RelativeSize.y;
				}

				if (senderIndex >= 0 && senderIndex < entryGroups.Count)
				{
					entryGroups[senderIndex].Show = true;
					entryGroups[senderIndex].RelativePos = sender.RelativePos + new Vector2f(0f, sender.RelativeSize.y);
				}
			}
		}
		
		/// <summary>
		/// Searches all buttons under ht, then restacks the entries so the change closes or opens a
		/// gap.
		/// </summary>
		public override void ShowButton(string UID, bool show)
		{
			cuiWindow button = ht.getAllSubWindowsByType<cuiButton>().Find((sectionButton) => 
				{ return sectionButton != null && sectionButton.MessageText.RawValue == UID; });

			if (button != null)
			{
				button.Show = show;
				redistributeButton();
			}
			else
				UnityEngine.Debug.Log("Failed to find Button: " + UID);
		}

		/// <summary>
		/// An entry UID clears Locked in the data, enables its button and stops; a section UID
		/// enables the section button and the loop goes on.
		/// </summary>
		public override void UnlockButton(string UID)
		{
			for (int i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists((page) => { return page.UID == UID; }))
				{
					sections[i].Entries.Find((page) => { return page.UID == UID; }).Locked = false;
					cuiRadioButton button = entryGroups[i].RadioButtonWindows.Find((cuiRadioButton) => { return cuiRadioButton.MessageText.RawValue == UID; });
					SetButtonDisabled(button, false);
					break;
				}
				else if (sections[i].UID == UID)
				{
					cuiRadioButton button = sectionButtonList.Find((cuiRadioButton) => { return cuiRadioButton.MessageText.RawValue == UID; });
					SetButtonDisabled(button, false);
				}
			}
		}

		/// <summary>
		/// Only entries are looked up here, so a section UID changes nothing.
		/// </summary>
		public override void LockButton(string UID)
		{
			for (int i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists((page) => { return page.UID == UID; }))
				{
					sections[i].Entries.Find((page) => { return page.UID == UID; }).Locked = true;
					cuiRadioButton button = entryGroups[i].RadioButtonWindows.Find((cuiRadioButton) => { return cuiRadioButton.MessageText.RawValue == UID; });
					UnityEngine.Debug.Log(button.Name);
					SetButtonDisabled(button, true);
					break;
				}
			}
		}

		public override void HighlightButton(string UID, bool highlightOn = true)
		{
			for (int i = 0; i < sections.Count; i++)
			{
				if (sections[i].Entries.Exists((page) => { return page.UID == UID; }))
				{
					cuiRadioButton button = entryGroups[i].RadioButtonWindows.Find((cuiRadioButton) => { return cuiRadioButton.MessageText.RawValue == UID; });

					// Turning the highlight off detaches it only if it sits on this button,
					// leaving a highlight on another button alone.
					if (highlightOn)
					{
						button.Show = true;
						AttachHighlight(button);
					}
					else if (highlightWindow.Parent == button)
					{
						highlightWindow.Show = false;
						highlightWindow.Parent = null;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Opens the section whose entry button holds the highlight window as a direct child, and
		/// only while that highlight is visible.
		/// </summary>
		public void OpenToHighlight()
		{
			for (int i = 0; i < sections.Count; i++)
			{
				if (entryGroups[i].RadioButtonWindows.Exists((rb) => { return rb.SubWindows.Exists((c) => { return c == highlightWindow; }); }))
				{
					if (highlightWindow.Show)
					{
						openSection(sections[i].UID);
						break;
					}
				}
			}
		}

		/// <summary>
		/// After the base call, only the first entry button found with the UID is set to Depressed.
		/// </summary>
		public override void DepressButton(string UID)
		{
			base.DepressButton(UID);
			for (int i = 0; i < sections.Count; i++)
			{
				cuiRadioButton button = entryGroups[i].RadioButtonWindows.Find((cuiRadioButton) => { return cuiRadioButton.MessageText.RawValue == UID; });
				if (button != null)
				{
					button.State = cuiButton.ButtonState.Depressed;
					break;
				}
			}
		}

		/// <summary>
		/// Unlike DepressButton, this does not call the base method.
		/// </summary>
		public override void ReleaseButton(string UID)
		{
			for (int i = 0; i < sections.Count; i++)
			{
				cuiRadioButton button = entryGroups[i].RadioButtonWindows.Find((cuiRadioButton) => { return cuiRadioButton.MessageText.RawValue == UID; });
				if (button != null)
				{
					button.State = cuiButton.ButtonState.Normal;
					break;
				}
			}
		}

		public override void ReleaseAllSectionEntries(string UID)
		{
			// UID must name an existing section: FindIndex gives -1 otherwise, and indexing
			// entryGroups with it throws.
			int sectionButtonIndex = sections.FindIndex((section) => section.UID == UID);
			foreach (cuiRadioButton sectionEntry in entryGroups[sectionButtonIndex].RadioButtonWindows)
			{
				sectionEntry.State = cuiButton.ButtonState.Normal;
			}
		}
	}
}
