/*
 * Declares the contract for a window placed relative to a parent and an anchor, exposing its name,
 * position, screen position, size, visibility and window manager, with an event for each kind of
 * change. Callers read state through getters and subscribe to the events.
 */
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public interface cuiAnchoredWindow
	{
		event Defines.BasicWindowDelegate OnParentEvent;

		event Defines.BasicWindowDelegate OnSizeEvent;

		event Defines.BasicWindowDelegate OnPosEvent;

		event Defines.BasicWindowDelegate OnScreenPosEvent;

		event Defines.BasicWindowDelegate OnRotEvent;

		event Defines.OnWindowShow OnShowEvent;

		/// <summary>
		/// Show changes are offered both as the OnShowEvent event and as this settable observable.
		/// </summary>
		ObservableEvent<cuiWindow, bool> onWindowShowEvent
		{
			get;
			set;
		}

		event Defines.BasicWindowDelegate OnWindowOrderChange;

		event Defines.OnWindowUpdate OnUpdateEvent;

		event Defines.BasicObjectDelegate OnNameEvent;

		event Defines.OnWindowFocus onWindowFocus;

		event Defines.BasicObjectDelegate OnWindowManagerChange;

		/// <summary>
		/// WindowManager can be set by callers, while Parent, Name, Pos and Size are read-only
		/// here.
		/// </summary>
		cuiWindowManager WindowManager
		{
			get;
			set;
		}

		cuiAnchoredWindow Parent
		{
			get;
		}

		string Name
		{
			get;
		}

		Vector2i getScreenPos();

		Vector2i Pos
		{
			get;
		}

		Vector2i Size
		{
			get;
		}

		bool Show
		{
			get;
		}

		bool WindowShow
		{
			get;
		}

		cuiWindowAnchor Anchor
		{
			get;
		}

		/// <summary>
		/// Returns the cuiWindow behind this contract.
		/// </summary>
		cuiWindow getWindow();

		bool isBackground(cuiWindow window);
	}
}
