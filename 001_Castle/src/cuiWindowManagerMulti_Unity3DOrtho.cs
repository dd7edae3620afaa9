using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// The 3D orthographic window manager with several top windows. They are the children of one
	/// root window that covers the viewport (getTopWindow returns it): the last added is drawn on
	/// top and gets input first; a window inserted at index 0 of the root goes under the others.
	/// Put it on a GameObject (AddComponent); the engine then calls Start, Update, LateUpdate and
	/// OnDestroy.
	/// </summary>
	public class cuiWindowManagerMulti_Unity3DOrtho : cuiWindowManager_Unity3DOrtho, cuiWindowManagerMulti
	{
		public const string TOP_WINDOW_NAME = "Castle.TopWindows";

		protected cuiWindow topWindows;

		/// <summary>
		/// Creates a GameObject "Castle.Instance" holding a new manager.
		/// </summary>
		public static new cuiWindowManagerMulti_Unity3DOrtho make()
		{
			GameObject go = new GameObject("Castle.Instance");
			return go.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
		}

		protected override void _Start()
		{
			base._Start();
			makeTopWindows();
		}

		/// <summary>
		/// Makes the root the first time it is needed (starting the manager if it has not
		/// started).
		/// </summary>
		protected cuiWindow makeTopWindows()
		{
			if (topWindows == null || topWindows.IsDestroyed)
			{
				if (GuiHome == null)
				{
					return null;
				}
				if (topWindows == null || topWindows.IsDestroyed)
				{
					topWindows = cuiWindow.makeWindow(null, TOP_WINDOW_NAME);
					topWindows.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
					base.setTopWindow(topWindows);
				}
			}
			return topWindows;
		}

		/// <summary>
		/// The root window whose children are the top windows.
		/// </summary>
		public new cuiWindow getTopWindow()
		{
			return makeTopWindows();
		}

		/// <summary>
		/// Adds the window as the topmost top window (a window already there moves to the top).
		/// </summary>
		public void addTopWindow(cuiWindow window)
		{
			if (window == null) return;
			cuiWindow root = makeTopWindows();
			if (root == null || window == root) return;
			root.addSubWindow(window);
			window.WindowManager = this;
			notifyWindowOrderChange();
			UpdateRequest();
		}

		/// <summary>
		/// Takes the window out of the top windows without destroying it.
		/// </summary>
		public void removeTopWindow(cuiWindow window)
		{
			if (window == null || topWindows == null || window.Parent != topWindows) return;
			topWindows.removeSubWindow(window);
			notifyWindowOrderChange();
			UpdateRequest();
		}

		public List<cuiWindow> TopWindows
		{
			get { return topWindows != null ? new List<cuiWindow>(topWindows.SubWindows) : new List<cuiWindow>(); }
		}

		/// <summary>
		/// Makes the window the only top window (the others are taken out, not destroyed); null
		/// takes them all out.
		/// </summary>
		public override void setTopWindow(cuiWindow window)
		{
			cuiWindow root = makeTopWindows();
			if (root == null || window == root)
			{
				base.setTopWindow(window);
				return;
			}
			List<cuiWindow> old = new List<cuiWindow>(root.SubWindows);
			for (int i = 0; i < old.Count; ++i)
			{
				if (old[i] != window) root.removeSubWindow(old[i]);
			}
			if (window != null) addTopWindow(window);
			notifyWindowOrderChange();
		}

		public override bool isTopWindow(cuiWindow window)
		{
			return window != null && (window == topWindows || (topWindows != null && window.Parent == topWindows));
		}

		/// <summary>
		/// Destroys every top window; the root stays for the windows added next.
		/// </summary>
		public override void destroyAllWindows()
		{
			if (topWindows == null) return;
			List<cuiWindow> old = new List<cuiWindow>(topWindows.SubWindows);
			for (int i = 0; i < old.Count; ++i)
			{
				old[i].destroy();
			}
			if (FocusedWindow != null && FocusedWindow.IsDestroyed) FocusedWindow = null;
			notifyWindowOrderChange();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			if (topWindows != null && !topWindows.IsDestroyed) topWindows.destroy();
			topWindows = null;
		}
	}
}
