/*
 * Shows a table of contents as a full-screen dark window. A progress bar on the left 20% lists
 * sections (chapters) and their entries (pages), and a scrolling content area fills the rest. The
 * constructors differ only in where the SectionList comes from: a built-in one-section sample, a
 * list passed in, or a resource deserialized by name. Each constructor calls initTopWindow before
 * initProgressBar, because the bar's areas are parented to topWindow. Bar events become
 * onChangeChapter, carrying a section index, and onChangePage, carrying section and entry indices.
 * openChapter and focusPage drive the bar the other way, by UID.
 */
using System;
using UnityEngine;

using Castle;
using Castle.Units;
using Castle.Utilities;
using ProgressBar;

namespace CyleTia.Book {
	public class TOC_ProgressBarView : TOCView, IDisposable {
		public event TOC_ChaptersEvent onChangeChapter;
		public event TOC_ChapterPageEvent onChangePage;

		protected cuiWindow _content;
		protected cuiWindow topWindow;

		protected cuiScrollingWindow contentArea;

		protected Page content;
		protected SectionList sections;
		public BidirectionalProgressBarController bar;

		public TOC_ProgressBarView() {
			this.initTopWindow();

			// Create a dummy progress bar
			this.sections = new SectionList();

			// A sample section holding three entries, all using the same Red page style.
			Section segment1 = new Section("1", "NewProgressBar.ProgressBarSection.Red", "1", true, false, false);
			segment1.Entries.Add(new global::ProgressBar.Entry("entry1", "none", "page1", true, false, false, "NewProgressBar.ProgressBarPage.Red", string.Empty));
			segment1.Entries.Add(new global::ProgressBar.Entry("entry2", "none", "page2", true, false, false, "NewProgressBar.ProgressBarPage.Red", string.Empty));
			segment1.Entries.Add(new global::ProgressBar.Entry("entry3", "none", "page3", true, false, false, "NewProgressBar.ProgressBarPage.Red", string.Empty));
			this.sections.Sections.Add(segment1);

			this.initProgressBar(this.sections);
		}

		public TOC_ProgressBarView(SectionList sections) {
			this.initTopWindow();

			this.initProgressBar(sections);
		}

		public TOC_ProgressBarView(string loadSectionList) {
			this.initTopWindow();

			this.initProgressBar(cauSerializer.deserializeFromResources<SectionList>(loadSectionList, null));
		}

		/// <summary>
		/// Destroys the windows and then disposes the bar; callers must not use TopWindow or
		/// Content afterwards.
		/// </summary>
		public virtual void Dispose() {
			Debug.Log("~TOC_ProgressBarView");
			this.topWindow.destroy();
			this.contentArea.destroy();
			this.bar.Dispose();
		}

		private void initTopWindow() {
			// A null parent makes this a top-level window, and a relative size of 1,1 makes it
			// fill the screen.
			this.topWindow = cuiColorWindow.makeColorWindow(null, "0x131313", "TOC_ProgressBarView");
			this.topWindow.RelativePos = new Vector2f(0.0f, 0.0f);
			this.topWindow.RelativeSize = new Vector2f(1.0f, 1.0f);

			this.contentArea = cuiScrollingWindow.makeScrollingWindow(this.topWindow, "ContentArea");
			// The content area starts at 20% across, matching the bar's RelativeWidth of 0.2, and
			// 4% down.
			this.contentArea.RelativePos = new Vector2f(0.2f, 0.04f);
			this.contentArea.RelativeSize = new Vector2f(0.8f, 0.8f);
		}

		private void initProgressBar(SectionList sections) {
			this.sections = sections;
			// The field is replaced here so that openEntry searches the same list the bar
			// displays.
			this.bar = new BidirectionalProgressBarController(sections.Sections);
			this.bar.SideAlignment = ProgressBarController.SIDE_ALIGNMENT.LEFT;
			this.bar.EntryArea.Parent = this.topWindow;
			this.bar.SectionArea.Parent = this.topWindow;
			this.bar.RelativeWidth = 0.2f;
			this.bar.VerticalRelativePosition = 0.05f;

			this.bar.ProgressBarSectionOpen += this.openSection;

			this.bar.PreventSectionDeselect = true;

			this.bar.SectionButtonHeight = 0.08f;

			this.bar.toggleButtonEvent += this.openEntry;
		}

		private void openSection(ProgressBarController sender, int sectionNum) {
			if (this.onChangeChapter != null) this.onChangeChapter(this, sectionNum);
		}

		/// <summary>
		/// Scans sections in order for the first entry with this UID and reports its section index
		/// and entry index. For example, the second entry of the first section gives (0, 1).
		/// Nothing is raised when no one listens or no entry matches, and with duplicate UIDs the
		/// first match wins.
		/// </summary>
		private void openEntry(string entryUID) {
			if (this.onChangePage != null) {
				for (int i = 0; i < this.sections.Sections.Count; i++) {
					for (int j = 0; j < this.sections.Sections[i].Entries.Count; j++) {
						if (this.sections.Sections[i].Entries[j].UID == entryUID) {
							this.onChangePage(this, i, j);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Relies on section UIDs being chapter UIDs, which generateSectionList ensures.
		/// </summary>
		public void openChapter(Chapter ch) {
			this.bar.openSection(ch.UID);
		}

		public void focusPage(Page page) {
			this.bar.focusEntry(page.UID);
		}


		public cuiWindow TopWindow { get { return this.topWindow; } }

		public cuiWindow Content {
			get { return this._content; }
			set {
				// The old content is detached before the new content is attached, so this property
				// keeps at most one child in contentArea. Assigning null just clears it.
				if (this._content != null) this._content.Parent = null;

				this._content = value;

				if (this._content != null) this._content.Parent = this.contentArea;
			}
		}

		public string PageColor {
			get { return string.Empty; }
			set { }
		}

		private void updatePageColor() {
			if (this.content != null) {
				if (this.content.PageColor != string.Empty) {
					this.PageColor = this.content.PageColor;
				} else if (this.content.Book != null) {
					this.PageColor = this.content.Book.DefaultPageColor;
				}
			}
		}

		/// <summary>
		/// Builds one section per chapter, in enumeration order. The section style comes from the
		/// chapter's TOC_Color, so "Red" gives "NewProgressBar.ProgressBarSection.Red". Each page
		/// becomes an entry keyed by its UID, using its runtime type name, a fixed outline layout
		/// and a preview image path built from the UID.
		/// </summary>
		public static SectionList generateSectionList(Book book) {
			SectionList sections = new SectionList();

			foreach (Chapter ch in book.Chapters) {
				Section section = new Section(
					ch.UID,
					"NewProgressBar.ProgressBarSection." + ch.TOC_Color,
					ch.title,
					true,
					false,
					false
				);

				foreach (Page page in ch.Pages) {
					section.Entries.Add(new global::ProgressBar.Entry(
						page.UID,
						page.GetType().ToString(),
						page.Name,
						true,
						false,
						false,
						"ProgressBar/Resources/Layouts/ProgressBar/NewProgressBar/NewProgressBarPage_Outline.xml",
                    	"Project/Resources/Images/PagePreviews/" + page.UID + ".png"
					));
				}

				sections.Sections.Add(section);
			}

			return sections;
		}
	}
}
