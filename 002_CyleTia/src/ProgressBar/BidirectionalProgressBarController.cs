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
