using System;
using System.Collections.Generic;
using System.Globalization;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Base window: a node in the window tree with a region (position and size in local, screen or
	/// relative coordinates), rotation, visibility, draw order, stylers and input handling.
	/// A window is drawn and gets input only when it and all its parents show.
	/// </summary>
	public class cuiWindow : cuiManagedObject, cuiWindowSerializable, cuiStylerLatchInterface
	{
		/// <summary>
		/// Which value of a region is kept when the others are recomputed: local pixels, a fraction
		/// of the parent (of both axes, or of its width or height only), screen pixels or a fraction
		/// of the screen.
		/// </summary>
		public enum Coordinates
		{
			Local,
			LocalRelative,
			LocalRelative_Width,
			LocalRelative_Height,
			Screen,
			ScreenRelative,
			ScreenRelative_Width,
			ScreenRelative_Height
		}

		protected cuiWindow parent;
		protected List<cuiWindow> subWindows = new List<cuiWindow>();
		protected bool show = true;
		private bool windowShow = true;
		protected float rot;
		protected int windowOrder = -1;
		protected WindowRegion region;
		protected Vector2i childScreenOffset = new Vector2i(0, 0);
		protected BoundingRegioni boundary;
		protected BoundingRegioni parentBoundary;
		public LinkedList<cuiStyler> stylers = new LinkedList<cuiStyler>();
		private bool descendantPriorityOverride;
		private bool destroyed;
		// The mouse event that began the click under way, and the window that took its press.
		private static cuiMouseEvent clickPress;
		private static cuiWindow clickTaker;
		private ObservableEvent<cuiWindow, bool> _onWindowShowEvent = new ObservableEvent<cuiWindow, bool>();

		#region Constructor
		protected cuiWindow(cuiWindow parent, string name) : base(name)
		{
			region = new WindowRegion();
			region.PositionCoordinates = Coordinates.Local;
			region.SizeCoordinates = Coordinates.Local;
			if (parent != null)
			{
				parent.addSubWindow(this);
			}
		}

		/// <summary>
		/// Makes a plain window for the current implementation (Defines.UseCastleImpl).
		/// </summary>
		public static cuiWindow makeWindow(cuiWindow parent, string name = "")
		{
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				return cuiWindow_Unity3D.makeWindow_Unity3D(parent, name);
			}
			return new cuiWindow(parent, name);
		}
		#endregion

		#region Events
		public event Defines.BasicWindowDelegate OnParentEvent;
		public event Defines.BasicWindowDelegate OnSizeEvent;
		public event Defines.BasicWindowDelegate OnPosEvent;
		public event Defines.BasicWindowDelegate OnScreenPosEvent;
		public event Defines.BasicWindowDelegate OnRotEvent;
		public event Defines.OnWindowShow OnShowEvent;
		public event Defines.BasicWindowDelegate OnWindowOrderChange;
		public event Defines.OnWindowUpdate OnUpdateEvent;
		public event Defines.BasicWindowDelegate OnWindowUpdateEvent;
		public event Defines.OnWindowFocus onWindowFocus;
		public event Defines.ChildWindowDelegate OnAddSubWindow;
		public event Defines.ChildWindowDelegate OnRemoveSubWindow;
		public event Defines.KeyEventDelegate OnKeyEvent;
		public event Defines.BasicWindowDelegate onWindowShowTrue;

		/// <summary>
		/// Fired with the window and its effective visibility whenever that visibility changes.
		/// </summary>
		public ObservableEvent<cuiWindow, bool> onWindowShowEvent
		{
			get { return _onWindowShowEvent; }
			set { _onWindowShowEvent = value; }
		}
		#endregion

		#region Hierarchy
		public cuiWindow Parent
		{
			get { return parent; }
			set
			{
				if (value == parent)
					return;
				if (value != null)
				{
					value.addSubWindow(this);
				}
				else if (parent != null)
				{
					parent.removeSubWindow(this);
				}
			}
		}

		public List<cuiWindow> SubWindows
		{
			get { return subWindows; }
		}

		public bool IsDestroyed
		{
			get { return destroyed; }
		}

		/// <summary>
		/// Appends the window as the last (topmost) child, taking it from its old parent.
		/// </summary>
		public virtual bool addSubWindow(cuiWindow window)
		{
			return insertSubWindowAt(window, subWindows.Count);
		}

		/// <summary>
		/// Puts the window among the children at the index (0 is drawn first, under its siblings);
		/// a child already here is moved.
		/// </summary>
		public virtual bool insertSubWindowAt(cuiWindow window, int index)
		{
			if (window == null || window == this || isDescendantOf(window))
				return false;
			if (index < 0) index = 0;
			if (window.parent == this)
			{
				subWindows.Remove(window);
				if (index > subWindows.Count) index = subWindows.Count;
				subWindows.Insert(index, window);
				notifyWindowOrderChange();
				return true;
			}
			if (window.parent != null)
			{
				window.parent.removeSubWindow(window);
			}
			if (index > subWindows.Count) index = subWindows.Count;
			subWindows.Insert(index, window);
			window.setParent(this);
			if (OnAddSubWindow != null) OnAddSubWindow(this, window);
			return true;
		}

		public virtual bool removeSubWindow(cuiWindow window)
		{
			if (window == null || !subWindows.Remove(window))
				return false;
			if (window.parent == this)
			{
				window.setParent(null);
			}
			if (OnRemoveSubWindow != null) OnRemoveSubWindow(this, window);
			notifyWindowOrderChange();
			return true;
		}

		private void setParent(cuiWindow newParent)
		{
			parent = newParent;
			if (parent != null && parent.WindowManager != null)
			{
				WindowManager = parent.WindowManager;
			}
			handle_OnParentChange(this);
			if (OnParentEvent != null) OnParentEvent(this);
			WindowShow = show && (parent == null || parent.WindowShow);
			updateWindowPose(true);
			notifyWindowOrderChange();
		}

		protected virtual void handle_OnParentChange(cuiWindow self)
		{
		}

		public bool isDescendantOf(cuiWindow ancestor)
		{
			for (cuiWindow w = parent; w != null; w = w.parent)
			{
				if (w == ancestor) return true;
			}
			return false;
		}

		/// <summary>
		/// Windows a child is not offset from (for example a frame drawn behind the content).
		/// </summary>
		public virtual bool isBackground(cuiWindow window)
		{
			return getBackgroundWindows().Contains(window);
		}

		protected virtual List<cuiWindow> getBackgroundWindows()
		{
			List<cuiWindow> windows = new List<cuiWindow>();
			if (background != null && background.parent == this) windows.Add(background);
			return windows;
		}

		private cuiGraphicControl background;

		/// <summary>
		/// A child drawn first, under the other children and not offset with them; setting a new
		/// one destroys the old one.
		/// </summary>
		public cuiGraphicControl Background
		{
			get { return background; }
			set
			{
				if (background == value) return;
				if (background != null && background.parent == this) background.destroy();
				background = value;
				if (background != null) insertSubWindowAt(background, 0);
			}
		}

		/// <summary>
		/// The priority of the metrics events this window files.
		/// </summary>
		public cmEvent.EventPriority EventPriority { get; set; } = cmEvent.EventPriority.VERBOSE;

		protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
		{
			base.handle_OnWindowManagerChange(windowManager);
			for (int i = 0; i < subWindows.Count; ++i)
			{
				subWindows[i].WindowManager = windowManager;
			}
			updateWindowPose(false);
		}

		private void notifyWindowOrderChange()
		{
			if (WindowManager != null) WindowManager.notifyWindowOrderChange();
		}
		#endregion

		#region Region
		public Vector2i Pos
		{
			get { return region.Pos; }
			set
			{
				region.Pos = value;
				region.PositionCoordinates = Coordinates.Local;
				updateWindowPos();
			}
		}

		public virtual Vector2i Size
		{
			get { return region.Size; }
			set
			{
				region.Size = value;
				region.SizeCoordinates = Coordinates.Local;
				updateWindowSize();
			}
		}

		public Vector2i ScreenPos
		{
			get { return region.ScreenPos; }
			set
			{
				region.ScreenPos = value;
				region.PositionCoordinates = Coordinates.Screen;
				updateWindowPos();
			}
		}

		public Vector2i getScreenPos()
		{
			return region.ScreenPos;
		}

		public Vector2f RelativePos
		{
			get { return region.RelativePos; }
			set { setRelativePos(value, Coordinates.LocalRelative); }
		}
		public Vector2f RelativePos_Width
		{
			get { return region.RelativePos; }
			set { setRelativePos(value, Coordinates.LocalRelative_Width); }
		}
		public Vector2f RelativePos_Height
		{
			get { return region.RelativePos; }
			set { setRelativePos(value, Coordinates.LocalRelative_Height); }
		}
		public Vector2f ScreenRelativePos
		{
			get { return region.ScreenRelativePos; }
			set { setScreenRelativePos(value, Coordinates.ScreenRelative); }
		}
		public Vector2f ScreenRelativePos_Width
		{
			get { return region.ScreenRelativePos; }
			set { setScreenRelativePos(value, Coordinates.ScreenRelative_Width); }
		}
		public Vector2f ScreenRelativePos_Height
		{
			get { return region.ScreenRelativePos; }
			set { setScreenRelativePos(value, Coordinates.ScreenRelative_Height); }
		}

		public Vector2f RelativeSize
		{
			get { return region.RelativeSize; }
			set { setRelativeSize(value, Coordinates.LocalRelative); }
		}
		public Vector2f RelativeSize_Width
		{
			get { return region.RelativeSize; }
			set { setRelativeSize(value, Coordinates.LocalRelative_Width); }
		}
		public Vector2f RelativeSize_Height
		{
			get { return region.RelativeSize; }
			set { setRelativeSize(value, Coordinates.LocalRelative_Height); }
		}
		public Vector2f ScreenRelativeSize
		{
			get { return region.ScreenRelativeSize; }
			set { setScreenRelativeSize(value, Coordinates.ScreenRelative); }
		}
		public Vector2f ScreenRelativeSize_Width
		{
			get { return region.ScreenRelativeSize; }
			set { setScreenRelativeSize(value, Coordinates.ScreenRelative_Width); }
		}
		public Vector2f ScreenRelativeSize_Height
		{
			get { return region.ScreenRelativeSize; }
			set { setScreenRelativeSize(value, Coordinates.ScreenRelative_Height); }
		}

		protected void setRelativePos(Vector2f value, Coordinates coordinates)
		{
			region.RelativePos = value;
			region.PositionCoordinates = coordinates;
			updateWindowPos();
		}
		protected void setScreenRelativePos(Vector2f value, Coordinates coordinates)
		{
			region.ScreenRelativePos = value;
			region.PositionCoordinates = coordinates;
			updateWindowPos();
		}
		protected void setRelativeSize(Vector2f value, Coordinates coordinates)
		{
			region.RelativeSize = value;
			region.SizeCoordinates = coordinates;
			updateWindowSize();
		}
		protected void setScreenRelativeSize(Vector2f value, Coordinates coordinates)
		{
			region.ScreenRelativeSize = value;
			region.SizeCoordinates = coordinates;
			updateWindowSize();
		}

		/// <summary>
		/// Changing the kind keeps the window where it is and rebases the stored values.
		/// </summary>
		public Coordinates PositionCoordinates
		{
			get { return region.PositionCoordinates; }
			set
			{
				region.convertPositionTo(this, value);
				updateWindowPos();
			}
		}

		public Coordinates SizeCoordinates
		{
			get { return region.SizeCoordinates; }
			set
			{
				region.convertSizeTo(this, value);
				updateWindowSize();
			}
		}

		/// <summary>
		/// True while the position follows the parent's size (any relative kind).
		/// </summary>
		public bool UseRelativePos
		{
			get { return region.PositionCoordinates != Coordinates.Local && region.PositionCoordinates != Coordinates.Screen; }
			set
			{
				if (value != UseRelativePos)
					PositionCoordinates = value ? Coordinates.LocalRelative : Coordinates.Local;
			}
		}

		public bool UseRelativeSize
		{
			get { return region.SizeCoordinates != Coordinates.Local && region.SizeCoordinates != Coordinates.Screen; }
			set
			{
				if (value != UseRelativeSize)
					SizeCoordinates = value ? Coordinates.LocalRelative : Coordinates.Local;
			}
		}

		/// <summary>
		/// A copy of the region; changing it does not move the window (use setWindowRegion).
		/// </summary>
		public WindowRegion WindowRegion
		{
			get { return new WindowRegion(region); }
			set { setWindowRegion(value); }
		}

		public void setWindowRegion(WindowRegion newRegion)
		{
			if (newRegion == null) return;
			region = new WindowRegion(newRegion);
			updateWindowPose(true);
		}

		public void setPosSize(Vector2i pos, Vector2i size)
		{
			region.Size = size;
			region.SizeCoordinates = Coordinates.Local;
			region.Pos = pos;
			region.PositionCoordinates = Coordinates.Local;
			updateWindowPose(true);
		}

		public void sizeRelativeToParent(float width, float height)
		{
			RelativeSize = new Vector2f(width, height);
		}

		/// <summary>
		/// Offset added to the screen position of every child that is not a background window
		/// (scrolling).
		/// </summary>
		public virtual Vector2i ChildScreenOffset
		{
			get { return childScreenOffset; }
			set
			{
				if (childScreenOffset == value) return;
				childScreenOffset = value;
				for (int i = 0; i < subWindows.Count; ++i)
				{
					if (!isBackground(subWindows[i])) subWindows[i].updateWindowPos();
				}
			}
		}

		/// <summary>
		/// Recomputes the position from the kept value; on a change it fires the events and moves
		/// the children. True if the window moved.
		/// </summary>
		protected virtual bool updateWindowPos()
		{
			Vector2i oldPos = region.Pos;
			Vector2i oldScreenPos = region.ScreenPos;
			region.calculatePositionFromWindow(this);
			bool posChanged = oldPos != region.Pos;
			bool screenPosChanged = oldScreenPos != region.ScreenPos;
			if (posChanged && OnPosEvent != null) OnPosEvent(this);
			if (screenPosChanged)
			{
				if (OnScreenPosEvent != null) OnScreenPosEvent(this);
				for (int i = 0; i < subWindows.Count; ++i)
				{
					subWindows[i].updateWindowPos();
				}
			}
			return posChanged || screenPosChanged;
		}

		/// <summary>
		/// Recomputes the size from the kept value; on a change it fires OnSizeEvent and updates the
		/// children, whose relative values depend on it. True if the size changed.
		/// </summary>
		protected virtual bool updateWindowSize()
		{
			// Compared with the size last reported: the Size setter and the layout attributes
			// store the new value in the region before this runs.
			region.calculateSizeFromWindow(this);
			if (reportedSize == region.Size)
				return false;
			reportedSize = region.Size;
			if (OnSizeEvent != null) OnSizeEvent(this);
			for (int i = 0; i < subWindows.Count; ++i)
			{
				subWindows[i].updateWindowPose(false);
				subWindows[i].onParentSizeChange(this);
			}
			return true;
		}

		private Vector2i reportedSize = new Vector2i(0, 0);

		/// <summary>
		/// Called on each child after this window's size changed (and the child was laid out again).
		/// </summary>
		protected virtual void onParentSizeChange(cuiWindow parent)
		{
		}

		/// <summary>
		/// Recomputes size and position, and with recursive also every descendant's.
		/// </summary>
		public virtual bool updateWindowPose(bool recursive = true)
		{
			bool changed = updateWindowSize();
			changed |= updateWindowPos();
			if (recursive)
			{
				for (int i = 0; i < subWindows.Count; ++i)
				{
					subWindows[i].updateWindowPose(true);
				}
			}
			return changed;
		}

		public float Rot
		{
			get { return rot; }
			set { setRotation(value); }
		}

		protected virtual bool setRotation(float newRot)
		{
			if (rot == newRot) return false;
			rot = newRot;
			if (OnRotEvent != null) OnRotEvent(this);
			return true;
		}

		public virtual bool containsScreenPos(Vector2i point)
		{
			Vector2i sp = region.ScreenPos;
			Vector2i size = region.Size;
			return point.x >= sp.x && point.y >= sp.y && point.x < sp.x + size.x && point.y < sp.y + size.y;
		}

		public bool isWindowOverlap(cuiWindow window)
		{
			if (window == null) return false;
			Vector2i a = ScreenPos, asz = Size, b = window.ScreenPos, bsz = window.Size;
			return a.x < b.x + bsz.x && b.x < a.x + asz.x && a.y < b.y + bsz.y && b.y < a.y + asz.y;
		}

		public virtual void setConstrainingBoundary(BoundingRegioni _parentBoundary)
		{
			parentBoundary = _parentBoundary;
			updateBoundary();
		}

		/// <summary>
		/// The boundary is the parent's constraint; windows that clip (scrolling) narrow it.
		/// </summary>
		public virtual void updateBoundary()
		{
			boundary = parentBoundary;
			for (int i = 0; i < subWindows.Count; ++i)
			{
				subWindows[i].setConstrainingBoundary(boundary);
			}
		}
		#endregion

		#region Show
		public virtual bool Show
		{
			get { return show; }
			set
			{
				show = value;
				WindowShow = value && (parent == null || parent.WindowShow);
			}
		}

		/// <summary>
		/// True when the window and all its parents show. Setting it passes the parent's effective
		/// visibility down the tree (the window's own Show still counts).
		/// </summary>
		public virtual bool WindowShow
		{
			get { return windowShow; }
			set
			{
				bool newValue = value && show;
				bool changed = newValue != windowShow;
				windowShow = newValue;
				if (changed)
				{
					handle_SelfOnWindowShow(windowShow);
					if (OnShowEvent != null) OnShowEvent(this, windowShow);
					if (_onWindowShowEvent != null) _onWindowShowEvent.fire(this, windowShow);
					if (windowShow && onWindowShowTrue != null) onWindowShowTrue(this);
				}
				for (int i = 0; i < subWindows.Count; ++i)
				{
					subWindows[i].WindowShow = windowShow;
				}
			}
		}

		protected virtual void handle_SelfOnWindowShow(bool selfWindowShow)
		{
		}
		#endregion

		#region Order
		public int WindowOrder
		{
			get { return windowOrder; }
			set
			{
				if (windowOrder != value)
				{
					windowOrder = value;
					sendOnWindowOrderChange();
				}
			}
		}

		protected virtual void sendOnWindowOrderChange()
		{
			if (OnWindowOrderChange != null) OnWindowOrderChange(this);
		}

		/// <summary>
		/// Numbers this window and its descendants in draw order (parents before children, children
		/// in list order) starting at order, and appends them to orderList; total is the next free
		/// number.
		/// </summary>
		public virtual void calculateWindowOrder(int order, out int total, LinkedList<cuiWindow> orderList)
		{
			WindowOrder = order;
			if (orderList != null) orderList.AddLast(this);
			int next = order + 1;
			for (int i = 0; i < subWindows.Count; ++i)
			{
				subWindows[i].calculateWindowOrder(next, out next, orderList);
			}
			total = next;
		}

		/// <summary>
		/// Appends this window and its descendants in draw order, without renumbering them.
		/// </summary>
		public void getWindowOrder(ref LinkedList<cuiWindow> orderList)
		{
			if (orderList == null) orderList = new LinkedList<cuiWindow>();
			orderList.AddLast(this);
			for (int i = 0; i < subWindows.Count; ++i)
			{
				subWindows[i].getWindowOrder(ref orderList);
			}
		}

		/// <summary>
		/// When set, input goes to the descendants of this window before the window itself.
		/// </summary>
		public bool DescendantPriorityOverride
		{
			get { return descendantPriorityOverride; }
			set { descendantPriorityOverride = value; }
		}
		#endregion

		#region Stylers
		public void addStyler(cuiStyler styler)
		{
			if (styler == null || stylers.Contains(styler)) return;
			stylers.AddLast(styler);
			OnWindowManagerChange += styler.WindowManagerChange;
		}

		public void removeStyler(cuiStyler styler)
		{
			if (styler == null) return;
			if (stylers.Remove(styler))
			{
				OnWindowManagerChange -= styler.WindowManagerChange;
			}
		}

		public bool hasStyler(cuiStyler styler)
		{
			return stylers.Contains(styler);
		}

		public cuiStyler getStylerByName(string name)
		{
			foreach (cuiStyler styler in stylers)
			{
				if (styler.Name == name) return styler;
			}
			return null;
		}

		public cuiStyler getStylerByType(Type type)
		{
			foreach (cuiStyler styler in stylers)
			{
				if (type.IsInstanceOfType(styler)) return styler;
			}
			return null;
		}

		public T getStylerByType<T>()
		{
			foreach (cuiStyler styler in stylers)
			{
				if (styler is T) return (T)styler;
			}
			return default(T);
		}

		public List<T> getStylersByType<T>()
		{
			List<T> result = new List<T>();
			foreach (cuiStyler styler in stylers)
			{
				if (styler is T) result.Add((T)styler);
			}
			return result;
		}
		#endregion

		#region Lookup
		/// <summary>
		/// Breadth first from this window (itself included): the nearest window with the name.
		/// </summary>
		public cuiWindow getWindowByName(string name)
		{
			Queue<cuiWindow> queue = new Queue<cuiWindow>();
			queue.Enqueue(this);
			while (queue.Count > 0)
			{
				cuiWindow w = queue.Dequeue();
				if (w.Name == name) return w;
				for (int i = 0; i < w.subWindows.Count; ++i) queue.Enqueue(w.subWindows[i]);
			}
			return null;
		}

		/// <summary>
		/// A direct child with the name.
		/// </summary>
		public cuiWindow getSubWindowByName(string name)
		{
			for (int i = 0; i < subWindows.Count; ++i)
			{
				if (subWindows[i].Name == name) return subWindows[i];
			}
			return null;
		}

		/// <summary>
		/// Breadth first from this window (itself included): the nearest window of the type.
		/// </summary>
		public cuiWindow getWindowByType(Type type)
		{
			Queue<cuiWindow> queue = new Queue<cuiWindow>();
			queue.Enqueue(this);
			while (queue.Count > 0)
			{
				cuiWindow w = queue.Dequeue();
				if (type.IsInstanceOfType(w)) return w;
				for (int i = 0; i < w.subWindows.Count; ++i) queue.Enqueue(w.subWindows[i]);
			}
			return null;
		}

		public T getWindowByType<T>() where T : cuiWindow
		{
			return getWindowByType(typeof(T)) as T;
		}

		/// <summary>
		/// This window and every descendant of the type, parents before their children.
		/// </summary>
		public List<T> getAllSubWindowsByType<T>() where T : class
		{
			List<T> result = new List<T>();
			T self = this as T;
			if (self != null) result.Add(self);
			collectSubWindowsByType(result);
			return result;
		}

		private void collectSubWindowsByType<T>(List<T> result) where T : class
		{
			for (int i = 0; i < subWindows.Count; ++i)
			{
				T t = subWindows[i] as T;
				if (t != null) result.Add(t);
				subWindows[i].collectSubWindowsByType(result);
			}
		}

		/// <summary>
		/// Follows a ':'-separated path of child names from this window; ".." steps to the parent.
		/// With includesThis the first name may be this window's own (the paths a unit's event and
		/// object paths hold start below it). Null if any step is missing.
		/// </summary>
		public cuiWindow getWindowByPath(WindowPath path, bool includesThis = false, bool logMissing = false)
		{
			if (path == null) return null;
			string[] names = path.List;
			cuiWindow current = this;
			int start = 0;
			if (includesThis && names.Length > 0 && names[0] == Name)
				start = 1;
			for (int i = start; i < names.Length && current != null; ++i)
			{
				if (names[i] == string.Empty) continue;
				current = names[i] == ".." ? current.parent : current.getSubWindowByName(names[i]);
			}
			if (current == null && logMissing)
			{
				UnityEngine.Debug.LogWarning("cuiWindow.getWindowByPath: no window at " + path + " from " + Name);
			}
			return current;
		}

		public cuiWindow getWindowByPath(string path)
		{
			return getWindowByPath(new WindowPath(path), false, false);
		}

		/// <summary>
		/// Names from just below the ancestor down to this window, joined by ':'; with no ancestor,
		/// from the root. Empty if the ancestor is not above this window.
		/// </summary>
		public string getPathToParent(cuiWindow ancestor = null)
		{
			if (ancestor == this) return string.Empty;
			List<string> names = new List<string>();
			cuiWindow w = this;
			while (w != null && w != ancestor)
			{
				names.Insert(0, w.Name);
				w = w.parent;
			}
			if (w != ancestor) return string.Empty;
			return string.Join(WindowPath.DELIM.ToString(), names.ToArray());
		}

		/// <summary>
		/// A path from this window to the relative that getWindowByPath resolves from this window:
		/// ".." for each step up to the common ancestor, then the names down.
		/// </summary>
		public string getPathToAnyRelative(cuiWindow relative)
		{
			if (relative == null) return string.Empty;
			List<string> steps = new List<string>();
			cuiWindow common = this;
			while (common != null && common != relative && !relative.isDescendantOf(common))
			{
				steps.Add("..");
				common = common.parent;
			}
			if (common == null) return string.Empty;
			string down = relative.getPathToParent(common);
			if (down != string.Empty) steps.Add(down);
			return string.Join(WindowPath.DELIM.ToString(), steps.ToArray());
		}

		/// <summary>
		/// The topmost shown window at the screen point, searching children last-drawn first.
		/// </summary>
		public cuiWindow getWindowByFocus(Vector2i screenPos)
		{
			if (!show) return null;
			for (int i = subWindows.Count - 1; i >= 0; --i)
			{
				cuiWindow found = subWindows[i].getWindowByFocus(screenPos);
				if (found != null) return found;
			}
			return containsScreenPos(screenPos) ? this : null;
		}
		#endregion

		#region Input
		/// <summary>
		/// Hands this frame's events to this window (not its children: the manager calls every
		/// window in order, topmost first). A window that does not show gets nothing. The rest of a
		/// click (held, released) whose press a window took and which has hidden since stays that
		/// window's: the windows that show under it get it used.
		/// </summary>
		public virtual void handleInput(List<cuiInputEvent> inputEvents)
		{
			if (destroyed || !WindowShow || inputEvents == null) return;
			for (int i = 0; i < inputEvents.Count; ++i)
			{
				cuiInputEvent ev = inputEvents[i];
				if (ev is cuiMouseEvent)
				{
					cuiMouseEvent mouse = (cuiMouseEvent)ev;
					if (mouse != clickPress && mouse.isAnyButton(cuiMouseEvent.MouseState.PRESS))
					{
						clickPress = mouse;
						clickTaker = null;
					}
					if (clickTaker != null && (clickTaker.destroyed || !clickTaker.WindowShow)
						&& (mouse.isAnyButton(cuiMouseEvent.MouseState.DOWN) || mouse.isAnyButton(cuiMouseEvent.MouseState.RELEASE)))
					{
						mouse.use();
					}
					bool used = mouse.Used;
					receiveMouseInput(mouse);
					if (mouse == clickPress && !used && mouse.Used) clickTaker = this;
				}
				else if (ev is cuiKeyEvent)
				{
					if (OnKeyEvent != null) OnKeyEvent((cuiKeyEvent)ev);
					receiveKeyInput((cuiKeyEvent)ev);
				}
				else if (ev is cuiTouchGroupEvent)
				{
					foreach (cuiTouchEvent touch in ((cuiTouchGroupEvent)ev).Touches)
					{
						receiveTouchInput(touch);
					}
				}
				else if (ev is cuiTouchEvent)
				{
					receiveTouchInput((cuiTouchEvent)ev);
				}
			}
		}

		protected virtual void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
		}

		protected virtual void receiveKeyInput(cuiKeyEvent keyEvent)
		{
		}

		protected virtual void receiveTouchInput(cuiTouchEvent touchEvent)
		{
		}

		/// <summary>
		/// Tells listeners whether this window now has the manager's focus.
		/// </summary>
		public void distribute_onWindowFocus()
		{
			bool focused = WindowManager != null && WindowManager.FocusedWindow == this;
			if (onWindowFocus != null) onWindowFocus(this, focused);
		}
		#endregion

		#region Update, draw, destroy
		/// <summary>
		/// Once a frame, shown or not (animations may show the window): fires the update events,
		/// then updates the children.
		/// </summary>
		public virtual void update()
		{
			if (destroyed) return;
			if (OnUpdateEvent != null) OnUpdateEvent();
			if (OnWindowUpdateEvent != null) OnWindowUpdateEvent(this);
			List<cuiWindow> children = new List<cuiWindow>(subWindows);
			for (int i = 0; i < children.Count; ++i)
			{
				if (!children[i].destroyed) children[i].update();
			}
		}

		/// <summary>
		/// Draws this window and then its children, skipping any window that does not show.
		/// </summary>
		public virtual void draw()
		{
			if (destroyed || !show) return;
			drawThis();
			if (Defines.ShowDebugWindowBorders) drawBorder();
			for (int i = 0; i < subWindows.Count; ++i)
			{
				subWindows[i].draw();
			}
		}

		protected virtual void drawThis()
		{
		}

		protected virtual void drawBorder()
		{
		}

		/// <summary>
		/// Destroys the children, drops the stylers, leaves the parent and frees this window's own
		/// resources (destroyThis). A second call does nothing.
		/// </summary>
		public void destroy()
		{
			if (destroyed) return;
			destroyed = true;
			List<cuiWindow> children = new List<cuiWindow>(subWindows);
			for (int i = 0; i < children.Count; ++i)
			{
				children[i].destroy();
			}
			List<cuiStyler> oldStylers = new List<cuiStyler>(stylers);
			for (int i = 0; i < oldStylers.Count; ++i)
			{
				removeStyler(oldStylers[i]);
			}
			if (WindowManager != null && WindowManager.FocusedWindow == this)
			{
				WindowManager.FocusedWindow = null;
			}
			if (parent != null)
			{
				parent.removeSubWindow(this);
			}
			destroyThis();
		}

		protected virtual void destroyThis()
		{
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Type name without the "Castle." namespace.
		/// </summary>
		protected string getWindowDataTypeName()
		{
			string typeName = getUnityType().ToString();
			const string prefix = "Castle.";
			return typeName.StartsWith(prefix) ? typeName.Substring(prefix.Length) : typeName;
		}

		public virtual cuiWindowDataType getWindowData()
		{
			return getWindowData((cuiWindow[])null);
		}

		public virtual cuiWindowDataType getWindowData(cuiWindow ignore)
		{
			return getWindowData(new cuiWindow[] { ignore });
		}

		/// <summary>
		/// Layout data of this window: type, name, attributes, stylers and the children except
		/// those listed in ignore.
		/// </summary>
		public virtual cuiWindowDataType getWindowData(cuiWindow[] ignore)
		{
			cuiWindowDataType wdt = new cuiWindowDataType(getWindowDataTypeName(), Name);
			wdt.attributes = getWindowDataAttributes();
			for (int i = 0; i < subWindows.Count; ++i)
			{
				if (ignore != null && Array.IndexOf(ignore, subWindows[i]) >= 0) continue;
				wdt.addChild(subWindows[i].getWindowData());
			}
			for (LinkedListNode<cuiStyler> node = stylers.First; node != null; node = node.Next)
			{
				wdt.stylers.Add(node.Value.getSerialData());
			}
			return wdt;
		}

		/// <summary>
		/// Pos or RelativePos or ScreenPos or ScreenRelativePos (by the position kind), the same for
		/// the size, the kinds when they are not plain, Rotation, Show, DescendantPriorityOverride.
		/// </summary>
		public virtual List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attributes = new List<cuiAttributePair>();
			switch (region.PositionCoordinates)
			{
				case Coordinates.Local:
					attributes.Add(new cuiAttributePair("Pos", vectorText(region.Pos)));
					break;
				case Coordinates.Screen:
					attributes.Add(new cuiAttributePair("ScreenPos", vectorText(region.ScreenPos)));
					break;
				case Coordinates.LocalRelative:
				case Coordinates.LocalRelative_Width:
				case Coordinates.LocalRelative_Height:
					attributes.Add(new cuiAttributePair("RelativePos", vectorText(region.RelativePos)));
					break;
				default:
					attributes.Add(new cuiAttributePair("ScreenRelativePos", vectorText(region.ScreenRelativePos)));
					break;
			}
			if (region.PositionCoordinates != Coordinates.Local && region.PositionCoordinates != Coordinates.LocalRelative && region.PositionCoordinates != Coordinates.Screen)
			{
				attributes.Add(new cuiAttributePair("PositionCoordinates", region.PositionCoordinates.ToString()));
			}
			switch (region.SizeCoordinates)
			{
				case Coordinates.Local:
				case Coordinates.Screen:
					attributes.Add(new cuiAttributePair("Size", vectorText(region.Size)));
					break;
				case Coordinates.LocalRelative:
				case Coordinates.LocalRelative_Width:
				case Coordinates.LocalRelative_Height:
					attributes.Add(new cuiAttributePair("RelativeSize", vectorText(region.RelativeSize)));
					break;
				default:
					attributes.Add(new cuiAttributePair("ScreenRelativeSize", vectorText(region.ScreenRelativeSize)));
					break;
			}
			if (region.SizeCoordinates != Coordinates.Local && region.SizeCoordinates != Coordinates.LocalRelative && region.SizeCoordinates != Coordinates.Screen)
			{
				attributes.Add(new cuiAttributePair("SizeCoordinates", region.SizeCoordinates.ToString()));
			}
			if (rot != 0f)
			{
				attributes.Add(new cuiAttributePair("Rotation", rot.ToString(CultureInfo.InvariantCulture)));
			}
			attributes.Add(new cuiAttributePair("Show", show.ToString()));
			if (descendantPriorityOverride)
			{
				attributes.Add(new cuiAttributePair("DescendantPriorityOverride", descendantPriorityOverride.ToString()));
			}
			return attributes;
		}

		/// <summary>
		/// Reads the attributes getWindowDataAttributes writes (others are left to subclasses), then
		/// lays the window out again.
		/// </summary>
		public virtual void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			if (attributes == null) return;
			bool poseChanged = false;
			for (int i = 0; i < attributes.Count; ++i)
			{
				cuiAttributePair pair = attributes[i];
				if (pair == null || pair.Value == null) continue;
				switch (pair.Key)
				{
					case "Pos":
						region.Pos = parseVector2i(pair.Value);
						region.PositionCoordinates = Coordinates.Local;
						poseChanged = true;
						break;
					case "ScreenPos":
						region.ScreenPos = parseVector2i(pair.Value);
						region.PositionCoordinates = Coordinates.Screen;
						poseChanged = true;
						break;
					case "RelativePos":
						region.RelativePos = parseVector2f(pair.Value);
						if (!isRelativeLocal(region.PositionCoordinates)) region.PositionCoordinates = Coordinates.LocalRelative;
						poseChanged = true;
						break;
					case "ScreenRelativePos":
						region.ScreenRelativePos = parseVector2f(pair.Value);
						if (!isRelativeScreen(region.PositionCoordinates)) region.PositionCoordinates = Coordinates.ScreenRelative;
						poseChanged = true;
						break;
					case "Size":
						region.Size = parseVector2i(pair.Value);
						region.SizeCoordinates = Coordinates.Local;
						poseChanged = true;
						break;
					case "RelativeSize":
						region.RelativeSize = parseVector2f(pair.Value);
						if (!isRelativeLocal(region.SizeCoordinates)) region.SizeCoordinates = Coordinates.LocalRelative;
						poseChanged = true;
						break;
					case "ScreenRelativeSize":
						region.ScreenRelativeSize = parseVector2f(pair.Value);
						if (!isRelativeScreen(region.SizeCoordinates)) region.SizeCoordinates = Coordinates.ScreenRelative;
						poseChanged = true;
						break;
					case "PositionCoordinates":
						region.PositionCoordinates = parseCoordinates(pair.Value, region.PositionCoordinates);
						poseChanged = true;
						break;
					case "SizeCoordinates":
						region.SizeCoordinates = parseCoordinates(pair.Value, region.SizeCoordinates);
						poseChanged = true;
						break;
					case "Rotation":
						Rot = parseFloat(pair.Value);
						break;
					case "Show":
						Show = parseBool(pair.Value, show);
						break;
					case "DescendantPriorityOverride":
						DescendantPriorityOverride = parseBool(pair.Value, false);
						break;
				}
			}
			if (poseChanged)
			{
				updateWindowPose(true);
			}
		}

		/// <summary>
		/// Applies the data's attributes to this window and each child's data to the child of the
		/// same name.
		/// </summary>
		public void mergeWindowData(cuiWindowDataType wdt)
		{
			if (wdt == null) return;
			setWindowDataAttributes(wdt.attributes);
			for (int i = 0; i < wdt.children.Count; ++i)
			{
				cuiWindow child = getSubWindowByName(wdt.children[i].Name);
				if (child != null) child.mergeWindowData(wdt.children[i]);
			}
		}

		private static bool isRelativeLocal(Coordinates c)
		{
			return c == Coordinates.LocalRelative || c == Coordinates.LocalRelative_Width || c == Coordinates.LocalRelative_Height;
		}

		private static bool isRelativeScreen(Coordinates c)
		{
			return c == Coordinates.ScreenRelative || c == Coordinates.ScreenRelative_Width || c == Coordinates.ScreenRelative_Height;
		}

		private static string vectorText(Vector2i v)
		{
			return v.x + "," + v.y;
		}

		private static string vectorText(Vector2f v)
		{
			return v.x.ToString(CultureInfo.InvariantCulture) + "," + v.y.ToString(CultureInfo.InvariantCulture);
		}

		private static readonly char[] vectorDelimiters = new char[] { ',', '\t' };

		private static float parseFloat(string text)
		{
			float value;
			if (float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return value;
			if (float.TryParse(text.Trim(), out value)) return value;
			return 0f;
		}

		private static Vector2i parseVector2i(string text)
		{
			string[] parts = text.Split(vectorDelimiters);
			int x, y;
			if (parts.Length < 2 || !int.TryParse(parts[0].Trim(), out x) || !int.TryParse(parts[1].Trim(), out y))
				return new Vector2i(0, 0);
			return new Vector2i(x, y);
		}

		private static Vector2f parseVector2f(string text)
		{
			string[] parts = text.Split(vectorDelimiters);
			if (parts.Length < 2) return new Vector2f(0f, 0f);
			return new Vector2f(parseFloat(parts[0]), parseFloat(parts[1]));
		}

		private static bool parseBool(string text, bool fallback)
		{
			string t = text.Trim();
			if (string.Equals(t, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(t, "Yes", StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(t, "False", StringComparison.OrdinalIgnoreCase) || string.Equals(t, "No", StringComparison.OrdinalIgnoreCase)) return false;
			return fallback;
		}

		private static Coordinates parseCoordinates(string text, Coordinates fallback)
		{
			try
			{
				return (Coordinates)Enum.Parse(typeof(Coordinates), text.Trim(), true);
			}
			catch (ArgumentException)
			{
				return fallback;
			}
		}
		#endregion
	}
}
