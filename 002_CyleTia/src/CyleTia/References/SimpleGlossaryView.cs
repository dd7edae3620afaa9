/*
 * Builds a glossary screen from an XML layout, with a searchable, alphabetically sorted list of
 * term buttons and a pane that shows the selected entry's page. The constructor loads fonts and
 * the layout, caches the named sub-windows, and wires the search box, the clear button and both
 * close buttons to handlers. LoadEntryButtons must run before any search or DisplayEntry call,
 * because it creates the entryButtons and entryDictionary collections that both of them read.
 * DisplayEntry selects the matching button, sets CurrentPage and records the ID. Closing only
 * raises requestClose, so the owner has to act on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle;
using Castle.Units;
using UnityEngine;

namespace CyleTia.References
{
	public class SimpleGlossaryView : PageView_Base, IReferenceView ,IDisposable
	{
		private cuiLabel headerText;
		private cuiScrollingWindow entriesList;
		private cuiScrollingWindow entryContainer;
		private cuiTextControlDynamic searchBox;
		private cuiButton clearSearchButton;
		private cuiButton closeGlossaryButton;
		private cuiButton closeGlossaryOutsideButton;
		private List<cuiButton> entryButtons;
		private cuiRadioButtonGroup termGroup;
		public Dictionary<string,iPage> entryDictionary;
		private cuiButton entryButton;
		private string lastReferenceID;

		public event ReferenceViewEvent requestClose;

		public string layoutPath
		{
			get { return Application.dataPath + "/BookEditor_SharedAssets/Resources/StandardLayouts/SimpleGlossaryView.xml"; }
		}

		private cuiWindow topWindow;
		public override cuiWindow TopWindow
		{
			get { return topWindow; }
		}

		public override cuiWindow ContentArea
		{
			get { return entryContainer; }
		}

		protected override cuiColorWindow BackgroundColor { get { return null; } }

		/// <summary>
		/// The layout must contain windows with these exact names and types, because each `as` cast
		/// yields null on a mismatch and the next member access would then throw.
		/// </summary>
		public SimpleGlossaryView()
		{
			lastReferenceID = string.Empty;

			dtManager.loadSourceFromResource("Fonts/SharedAssets_Fonts.xml");
				
			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML ();
			layoutReader.loadFromResource(layoutPath);
			
			topWindow = layoutReader.getTopWindow ();
			topWindow.Show = false;
			entriesList = topWindow.getWindowByName("RightScrollingWindow") as cuiScrollingWindow;
			termGroup =  entriesList.getSubWindowByName("TermGroup") as cuiRadioButtonGroup;
			termGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive;
			entryContainer = topWindow.getWindowByName("LeftScrollingWindow") as cuiScrollingWindow;
			headerText = topWindow.getWindowByName("Guide.BodyText") as cuiLabel;
			searchBox = topWindow.getWindowByName("TextArea") as cuiTextControlDynamic;
			searchBox.onTextEditDelegate += SearchTextChange;
			clearSearchButton = topWindow.getWindowByName("clearSearchButton") as cuiButton; 
			clearSearchButton.onClickDelegate += ClearSearch;
			closeGlossaryButton = topWindow.getWindowByName("CloseButton") as cuiButton;
			closeGlossaryButton.onReleaseDelegate += CloseGlossary;
			closeGlossaryOutsideButton = topWindow.getWindowByName("Close Outside Button") as cuiButton;
			closeGlossaryOutsideButton.onReleaseDelegate += CloseGlossary;
			SwapMode = SwapModeType.RemovePrevThenLoad;
		}

		protected override void handlePageChange (iPage currentPage)
		{
			headerText.Text.RawValue = currentPage.Name;
		}

		//--------IDISPOSABLE
		public virtual void Dispose()
		{
			TopWindow.destroy();
		}

		public void ClearSearch()
		{
			searchBox.Value = string.Empty;
			searchBox.CursorPosition = 0;
		}

		/// <summary>
		/// This overload matches the button delegate signature. It ignores clicks from any button
		/// other than clearSearchButton and then runs the public ClearSearch.
		/// </summary>
		private void ClearSearch( cuiButton sender )
		{
			if(sender != clearSearchButton)
				return;

			ClearSearch();
		}

		private void CloseGlossary(cuiButton sender)
		{
			if(requestClose != null)
				requestClose(this);
		}

		/// <summary>
		/// Filters buttons by a case-insensitive substring match on their label text and restacks
		/// the visible ones with no gaps.
		/// </summary>
		private void SearchTextChange(cuiTextControl sender, string newValue)
		{
			int entryNum = 0;
			entriesList.ScrollPos = new Vector2i (0, 0);
			string allTitles = string.Empty;
			for (int index = 0; index < entryButtons.Count; index++) 
			{
				// A null or empty search shows every button.
				if (string.IsNullOrEmpty(newValue) || (entryButtons [index].getWindowByName ("Label") as cuiLabel).Text.RawValue.ToLower().Contains(newValue.ToLower())) 
				{
					if(allTitles == string.Empty)
						allTitles = (entryButtons [index].getWindowByName ("Label") as cuiLabel).Text.RawValue;

					entryButtons[index].Show = true;
					// Matches are restacked by match count, not list index. With buttons 30 tall,
					// matches at indices 0, 3 and 5 land at y 0, 30 and 60.
					entryButtons[index].RelativePos = new Vector2f (entryButtons [index].RelativePos.x, entryButtons [index].RelativeSize.y * entryNum);
					entryNum++;
				} 
				else 
				{
					entryButtons[index].Show = false;
				}
			}
			// The scroll size is recomputed after buttons are hidden and moved, then the list is
			// reset to the top.
			entriesList.calculateScrollSize ();
			entriesList.ScrollPos = new Vector2i (0, 0);
			for (int index = 0; index < entryButtons.Count; index++) 
			{
				if(entryButtons[index].Show)
					entryButtons[index].updateWindowPose(true);
			}
			// Scrolls 10 down and 10 back, so the net offset stays at zero.
			entriesList.scroll (new Vector2i (0, 10));
			entriesList.scroll (new Vector2i (0, -10));
		}

		public void LoadEntryButtons(iReference glossary)
		{
			entryButtons = new List<cuiButton> ();
			entryDictionary = new Dictionary<string,iPage> ();

			List<iPage> sortedEntries;
			if (glossary.iEntries.Count > 0) {
				// Entries are sorted by Name with the default string comparer.
				sortedEntries = glossary.iEntries.OrderBy (o => o.Name).ToList ();
			} else {
				sortedEntries = new List<iPage> ();
			}

			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML ();
			layoutReader.loadFromResource (Application.dataPath + "/BookEditor_SharedAssets/Resources/StandardLayouts/GlossaryButton.xml");
			for (int i = 0; i < sortedEntries.Count; i++)
			{
				entryButton = layoutReader.getTopWindow () as cuiButton;
				(entryButton.getWindowByName ("Label") as cuiLabel).Text.RawValue = sortedEntries [i].Name;
				termGroup.addSubWindow (entryButton);
				// Buttons are stacked by index. With buttons 30 tall, the third button (i = 2)
				// sits at y 60.
				entryButton.RelativePos = new Vector2f (entryButton.RelativePos.x, entryButton.RelativeSize.y * i);
				entryButton.MessageText.RawValue = "glossary://" + sortedEntries[i].ReferenceID;

				entryButtons.Add (entryButton);

				// A duplicate ReferenceID still gets a button, but only the first entry with that
				// ID is kept in the dictionary.
				if (!entryDictionary.ContainsKey (sortedEntries [i].ReferenceID)) {
					entryDictionary.Add (sortedEntries [i].ReferenceID, sortedEntries [i]);
				} else {
					Debug.LogWarning ("duplicate glossary ReferenceID: " + sortedEntries [i].ReferenceID);
				}
			}
		}

		/// <summary>
		/// An ID that is not in entryDictionary does nothing.
		/// </summary>
		public void DisplayEntry(string referenceID)
		{
			if (entryDictionary.ContainsKey (referenceID)) {
				for (int index = 0; index < entryButtons.Count; index++) {
					// Buttons are matched by label name, not ID, so among entries sharing a name
					// the first button in the list gets selected.
					if((entryButtons[index].getWindowByName("Label") as cuiLabel).Text.RawValue
						== entryDictionary[referenceID].Name)
					{
						// The previous selection is released before the new one is assigned.
						if(termGroup.CurrentSelection != null)
							termGroup.CurrentSelection.release(false);
						termGroup.CurrentSelection = (cuiRadioButton)entryButtons[index];
						break;
					}
				}

				CurrentPage = entryDictionary [referenceID];
				lastReferenceID = referenceID;

				// Scrolls only when the selected button lies above the visible range or below it.
				// For example, with ScrollPos.y 100, Size.y 200 and a button at 350, the list
				// scrolls to 350.
				if (entriesList.ScrollPos.y > termGroup.CurrentSelection.Pos.y || entriesList.ScrollPos.y + entriesList.Size.y < termGroup.CurrentSelection.Pos.y) {
					entriesList.ScrollPos = new Vector2i (0, termGroup.CurrentSelection.Pos.y);
				}
				
			}
		}

		public string CurrentEntryReferenceID
		{
			get{
				if(CurrentPage != null){
					// Assumes CurrentPage is an Entry and returns an empty string when no page is
					// set.
					return ((Entry)CurrentPage).ReferenceID;
				}
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Stays empty until DisplayEntry succeeds with a known ID.
		/// </summary>
		public string LastEntryReferenceID{
			get{
				return lastReferenceID;
			}
		}
	}
}
