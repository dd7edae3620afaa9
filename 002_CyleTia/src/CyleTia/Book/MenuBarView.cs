using System;

using Castle;

namespace CyleTia.View.MenuBar
{
	public delegate void MenuBarViewEvent(MenuBarView sender);

	/// <summary>
	/// The extra button a book's menu bar shows beside Quit.
	/// </summary>
	public enum MenuBarView_ContextButton
	{
		NONE,
		BACK,
		TOC
	}

	/// <summary>
	/// The book's menu bar as BookController sees it (SimpleMenuBarView_Desktop).
	/// </summary>
	public interface MenuBarView : IDisposable
	{
		event MenuBarViewEvent RequestBack;
		event MenuBarViewEvent RequestTOC;
		event MenuBarViewEvent RequestQuit;

		MenuBarView_ContextButton ContextButton { get; set; }
		bool AutoHide { get; set; }
		cuiWindow TopWindow { get; }

		void show();
	}
}
