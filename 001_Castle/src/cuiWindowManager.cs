/*
 * A window manager tracks the GUI's top window, viewport, cameras, focus and font scaling. It
 * publishes events for top-window and focus changes, per-frame updates, font-scale changes and
 * mouse, key and touch input. cuiWindowManagerMulti adds more than one top window, and the editor
 * variant exposes its own Update call. Viewport and FocusedWindow are each reachable both as a
 * property and as method calls.
 */
using System;
using UnityEngine;
using Castle.Units;
using Castle;

namespace Castle
{
	public interface cuiWindowManager
	{
		void                            Start();
		string                          Name                         { get; set; }
		float                           FontSizeScaleFactor          { get; set; }
		bool                            DebugWindows                 { get; set; }
		/// <summary>
		/// GuiHome and the two cameras are getter-only, so callers can't replace them through this
		/// interface.
		/// </summary>
		GameObject                      GuiHome                      { get; }
		float                           CastleCameraDepth            { get; set; }
		int                             CASTLE_LAYER                 { get; }
		Camera                          camera                       { get; }
		Camera                          GUICamera                    { get; }
		bool                            AutoResizeViewportToWindowSize { get; set; }
		float                           CastleDepthIncrement         { get; }
		bool                            isInUpdateLoop();
		void                            setViewport( cuiViewport viewport );
		cuiViewport                     getViewport();
		cuiViewport                     Viewport                     { get; set; }
		void                            setTopWindow( cuiWindow window );
		cuiWindow                       getTopWindow();
		bool                            isTopWindow( cuiWindow window );
		void                            destroyAllWindows();
		void                            destroy();
		float                           getElapsedTime();
		void                            setWindowFocus( cuiWindow focusedWindow );
		cuiWindow                       FocusedWindow              { get; set; }
		void                            notifyWindowOrderChange();
		void                            UpdateRequest();
		void                            handleViewportEvent_Resize( Vector2i size );
		/// <summary>
		/// Top-window and focus events share the basic window delegate, and all three update events
		/// share OnWindowUpdate.
		/// </summary>
		event Defines.BasicWindowDelegate OnSetTopWindow;
		event Defines.BasicWindowDelegate OnFocusWindow;
		event Defines.OnWindowUpdate    OnUpdate;
		event Defines.OnWindowUpdate    OnUpdateOnce;
		event Defines.OnWindowUpdate    OnNextFrameUpdate;
		event Defines.BasicDelegate     OnFontSizeScaleFactorChange;
		/// <summary>
		/// Input arrives as separate mouse, key and touch-group events, each with its own delegate
		/// type.
		/// </summary>
		event Defines.MouseEventDelegate OnMouseEvent;
		event Defines.KeyEventDelegate  OnKeyEvent;
		event Defines.TouchGroupEventDelegate OnTouchEvent;
	} //end cuiWindowManager



	/**
	 *  This interface is for window managers that allow
	 *  the usage of multiple top levels windows.
	 */
	public interface cuiWindowManagerMulti : cuiWindowManager
	{
		/// <summary>
		/// Only the multi interface can add and remove top windows; the base interface offers
		/// setTopWindow and isTopWindow.
		/// </summary>
		void                            addTopWindow( cuiWindow window );
		void                            removeTopWindow( cuiWindow window );
	} //end cuiWindowManagerMulti



	/**
	 *  Editor window manager.
	 */
	public interface cuiWindowManager_Editor : cuiWindowManagerMulti
	{
		/// <summary>
		/// Update is declared only for the editor manager, alongside the Start method that every
		/// manager has.
		/// </summary>
		void                            Update();
	} //end cuiWindowManager_Editor
}
