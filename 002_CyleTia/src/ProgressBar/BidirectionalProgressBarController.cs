using System.Collections.Generic;

using Castle;
using Castle.Units;

namespace ProgressBar
{
	/// <summary>
	/// A progress bar that can be driven from both ends: the learner opens sections and entries
	/// on the bar, and the program can focus an entry (opening its section) from outside.
	/// EntryArea is a window beside the section area, of the bar's size, that holds the marker
	/// over the focused entry.
	/// </summary>
	public class BidirectionalProgressBarController : ProgressBarController
	{
		private cuiWindow entryArea;
		private string focusedEntryUID = string.Empty;
		private List<cuiRadioButtonGroup> entryGroups = new List<cuiRadioButtonGroup>();

		public BidirectionalProgressBarController(List<Section> sections) : base(sections)
		{
			entryArea = cuiWindow.makeWindow(null, "EntryArea");
			entryArea.RelativePos = new Vector2f(0, 0);
			entryArea.RelativeSize = new Vector2f(1, 1);
		}

		public cuiWindow EntryArea
		{
			get { return entryArea; }
		}

		/// <summary>The UID of the entry last focused, or empty.</summary>
		public string FocusedEntry
		{
			get { return focusedEntryUID; }
		}

		/// <summary>
		/// Opens the section holding the entry and shows the entry pressed; an unknown UID changes
		/// nothing.
		/// </summary>
		public void focusEntry(string uid)
		{
			for (int i = 0; i < sections.Count; i++)
			{
				for (int j = 0; j < sections[i].Entries.Count; j++)
				{
					if (sections[i].Entries[j].UID == uid)
					{
						openSection(sections[i].UID);
						cuiRadioButton button = getEntry(uid) as cuiRadioButton;
						if (button != null)
						{
							button.State = cuiButton.ButtonState.Depressed;
						}
						focusedEntryUID = uid;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Each section's entries are radio buttons in a group under its section button, shown
		/// while that section is open; a pressed entry raises toggleButtonEvent with its UID.
		/// </summary>
		protected override void createSectionEntries(Section section, cuiWindow groupParent, float sectionY)
		{
			cuiRadioButtonGroup group = cuiRadioButtonGroup.makeRadioButtonGroup(groupParent, string.Empty, section.Name + "Entries");
			group.RelativeSize = new Vector2f(1, EntryRelativeHeight * section.Entries.Count);
			group.Show = false;
			group.onButtonEvent += onPageClick;
			group.SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive_PreventRelease;
			for (int i = 0; i < section.Entries.Count; i++)
			{
				layoutReader.loadFromResource(source.getTextValue(section.Entries[i].ButtonRef), null);
				cuiRadioButton button = layoutReader.getTopWindow() as cuiRadioButton;
				button.Name = section.Entries[i].Name + "EntryButton";
				button.RelativeSize = new Vector2f(1, 1f / section.Entries.Count);
				button.RelativePos = new Vector2f(0, button.RelativeSize.y * i);
				button.MessageText.RawValue = section.Entries[i].UID;
				(button.getSubWindowByName("PageTitle") as cuiLabel).Text.RawValue = section.Entries[i].Name;
				group.addSubWindow(button);
			}
			entryGroups.Add(group);
		}

		/// <summary>Height of one entry button, relative to the bar.</summary>
		public float EntryRelativeHeight = 0.06f;

		/// <summary>
		/// The open section's entries show under its button and push the later sections down.
		/// </summary>
		protected override void UnfoldMenu(int senderIndex, cuiRadioButton sender, int startKey = 0)
		{
			base.UnfoldMenu(senderIndex, sender, startKey);
			float y = sectionButtonList[0].RelativePos.y;
			for (int i = 0; i < sectionButtonList.Count; i++)
			{
				sectionButtonList[i].RelativePos = new Vector2f(0, y);
				y += sectionButtonList[i].RelativeSize.y;
				entryGroups[i].Show = (i == senderIndex);
				if (i == senderIndex)
				{
					entryGroups[i].RelativePos = new Vector2f(0, y);
					y += entryGroups[i].RelativeSize.y;
				}
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (entryArea != null)
			{
				entryArea.destroy();
				entryArea = null;
			}
		}
	}
}
