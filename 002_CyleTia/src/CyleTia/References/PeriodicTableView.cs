/*
 * Shows periodic-table entries as a vertical list of buttons in a radio group, and shows the
 * selected entry as the current page. LoadEntryButtons must run before DisplayEntry, because it
 * creates the button list and the ReferenceID dictionary that DisplayEntry reads. DisplayEntry
 * finds the matching button by its label text, selects it and remembers the ID. The close button
 * raises requestClose for a controller.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle;
using System.Linq;


namespace CyleTia.References
{
    public class PeriodicTableView : PageView_Base, IReferenceView, System.IDisposable
    {
		private cuiScrollingWindow entriesList;
		private cuiScrollingWindow entryContainer;
		private List<cuiButton> entryButtons;
        private cuiRadioButtonGroup termGroup;
		private cuiWindow topWindow;
		private string lastReferenceID = string.Empty;
		
		public event ReferenceViewEvent requestClose;
		
		public System.Collections.Generic.Dictionary<string, PeriodicEntry> entryDictionary;

        public PeriodicTableView() {
            cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
            reader.loadFromResource(UnityEngine.Application.dataPath + "/BookEditor/Resources/Layouts/SimplePeriodicTableView.xml");

            topWindow = reader.getTopWindow();
            termGroup = topWindow.getSubWindowByName("TermGroup") as cuiRadioButtonGroup;
            termGroup.SelectionOption = cuiRadioButtonGroup.SelectionOptions.Checkbox;
            entryContainer = topWindow.getWindowByName("LeftScrollingWindow") as cuiScrollingWindow;
            (topWindow.getWindowByName("CloseButton") as cuiButton).onReleaseDelegate += closeTable;
        }

        private void closeTable(cuiButton sender) {
            if (requestClose != null)
                requestClose(this);
        }

        protected override void handlePageChange(iPage currentPage) {
            UnityEngine.Debug.Log("PeriodicTableView.handlePageChange");
        }
		
		public virtual void Dispose() {
			this.TopWindow.destroy();
		}
		
		public override cuiWindow TopWindow {
			get {
                return topWindow;
            }
        }

        public override cuiWindow ContentArea {
            get { return entryContainer; }
        }

        protected override cuiColorWindow BackgroundColor
        {
            get { return null; }
        }

		public void LoadEntryButtons(iReference glossary) {
			entryButtons = new List<cuiButton>();
			entryDictionary = new Dictionary<string, PeriodicEntry>();
			// Only the first section of the model is read, and the argument must be a
			// PeriodicTableModel.
			List<PeriodicEntry> entries = (((PeriodicTableModel)glossary).Sections[0] as PeriodicSection).Entries.Cast<PeriodicEntry>().ToList();
			cuiLayoutReader_XML  reader = new cuiLayoutReader_XML();
			reader.loadFromResource(UnityEngine.Application.dataPath + "/BookEditor/Resources/Layouts/GlossaryButton.xml");
			for (int i = 0; i < entries.Count; i++) {
				cuiButton button = reader.getTopWindow() as cuiButton;
                ((cuiLabel)button.getWindowByName("Label")).Text.RawValue = entries[i].Name;
                termGroup.addSubWindow(button);
				// Button i sits at i × its height, e.g. with height 0.05 the third button (i = 2)
				// is at 0.1.
				button.RelativePos = new Castle.Units.Vector2f(button.RelativePos.x, button.RelativeSize.y * i);
				button.MessageText.RawValue = "periodicTable://" + entries[i].ReferenceID;
				entryButtons.Add(button);
				// A duplicate ReferenceID still gets a button, but the dictionary keeps the first
				// entry.
				if (!entryDictionary.ContainsKey(entries[i].ReferenceID)) {
					entryDictionary.Add(entries[i].ReferenceID, entries[i]);
				} else {
					Debug.LogWarning("duplicate glossary ReferenceID: " + entries[i].ReferenceID);
				}
			}
		}
		
		public void DisplayEntry(string referenceID) {
            UnityEngine.Debug.Log("DisplayEntry: " + entryDictionary.ContainsKey(referenceID) + " : " + referenceID);
            foreach (var item in entryDictionary)
            {
                UnityEngine.Debug.Log(item.Key);
            }
            if (entryDictionary.ContainsKey(referenceID)) {
				for (int i = 0; i < entryButtons.Count; i++) {
					// Buttons are matched by label name, so if two entries share a name the first
					// button is selected. The previous selection is released before the new one is
					// set.
					if (((cuiLabel)entryButtons[i].getWindowByName("Label")).Text.RawValue == entryDictionary[referenceID].Name) {
						if (termGroup.CurrentSelection != null) termGroup.CurrentSelection.release();
						termGroup.CurrentSelection = (cuiRadioButton)entryButtons[i];
						break;
					}
				}
                UnityEngine.Debug.Log(referenceID);
                UnityEngine.Debug.Log(entryDictionary[referenceID]);
				// An unknown ID changes nothing, including LastEntryReferenceID.
				CurrentPage = entryDictionary[referenceID];
                lastReferenceID = referenceID;
			}
		}

		/// <summary>
		/// Casts CurrentPage to Entry; returns string.Empty when no page is shown.
		/// </summary>
		public string CurrentEntryReferenceID {
			get {
				if (CurrentPage != null) 
					return ((Entry)CurrentPage).ReferenceID;
				return string.Empty;
			}
		}

		public string LastEntryReferenceID {
			get {
				return lastReferenceID;
			}
		}
	}
	

}
