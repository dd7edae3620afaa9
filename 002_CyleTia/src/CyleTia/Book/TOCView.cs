using System;

using Castle;

namespace CyleTia.Book
{
	public delegate void TOC_ChaptersEvent(TOCView sender, int chapterNum);
	public delegate void TOC_ChapterPageEvent(TOCView sender, int chapterNum, int pageNum);

	/// <summary>
	/// A book's table of contents as BookController sees it (TOC_ProgressBarView): picking a
	/// chapter previews it in Content, picking a page opens it.
	/// </summary>
	public interface TOCView : IDisposable
	{
		event TOC_ChaptersEvent onChangeChapter;
		event TOC_ChapterPageEvent onChangePage;

		cuiWindow TopWindow { get; }
		cuiWindow Content { get; set; }

		void openChapter(Chapter ch);
		void focusPage(Page page);
	}
}
