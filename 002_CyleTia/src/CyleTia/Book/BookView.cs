using System;

using Castle;

namespace CyleTia.Book
{
	public delegate void BookViewEvent(BookView sender);

	/// <summary>
	/// The page-turning screen of a book as BookController sees it (SimpleBookView).
	/// </summary>
	public interface BookView : IDisposable
	{
		event BookViewEvent onNextPageTurn;
		event BookViewEvent onPreviousPageTurn;

		cuiWindow TopWindow { get; }
		Page CurrentPage { get; set; }
	}
}
