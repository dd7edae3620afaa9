using Castle.Units;

namespace Castle
{
	/// <summary>
	/// The part of the screen the windows are laid out in: the screen size windows are measured
	/// against, the design resolution, the region of the engine's screen it covers and the centre
	/// the cameras look at. Converts engine input and window coordinates (y up) to castle space
	/// (y down, from the region's corner).
	/// </summary>
	[System.Xml.Serialization.XmlInclude(typeof(cuiViewport_Unity))]
	public class cuiViewport
	{
		public delegate void ViewportDelegate(cuiViewport sender);

		protected cuiWindowManager windowManager;
		protected Vector2i screenSize = new Vector2i(0, 0);
		protected Vector2i resolution = new Vector2i(0, 0);
		protected Regioni viewportRegion = new Regioni(0, 0, 0, 0);
		protected Vector2i castleSpaceCenter = new Vector2i(0, 0);
		protected float zoomFactor = 1f;
		private bool useUnityDPI;
		private bool dirty = true;

		public event ViewportDelegate onViewportZoomFactorEvent;
		public event ViewportDelegate onCastleSpaceCenterEvent;

		/// <summary>
		/// For XmlSerializer: a recorded cuiInputStream keeps the viewport it was recorded in.
		/// </summary>
		public cuiViewport()
		{
		}

		public cuiViewport(cuiWindowManager windowManager)
		{
			this.windowManager = windowManager;
		}

		[System.Xml.Serialization.XmlIgnore]
		public cuiWindowManager WindowManager
		{
			get { return windowManager; }
			set { windowManager = value; }
		}

		/// <summary>
		/// Size in pixels that windows and relative values are measured against. A change lays the
		/// windows out again on the next update.
		/// </summary>
		public Vector2i ScreenSize
		{
			get { return screenSize; }
			set
			{
				if (screenSize != value)
				{
					screenSize = value;
					dirty = true;
				}
			}
		}

		/// <summary>
		/// Design resolution; drawing is scaled by ScreenSize / Resolution.
		/// </summary>
		public Vector2i Resolution
		{
			get { return resolution; }
			set
			{
				if (resolution != value)
				{
					resolution = value;
					dirty = true;
				}
			}
		}

		public Vector2f ResolutionF
		{
			get { return new Vector2f((float)resolution.x, (float)resolution.y); }
		}

		/// <summary>
		/// Region of the engine's screen covered, in pixels from the lower left corner.
		/// </summary>
		public Regioni ViewportRegion
		{
			get { return viewportRegion; }
			set { viewportRegion = value != null ? value : new Regioni(0, 0, 0, 0); }
		}

		public Vector2i CastleSpaceCenter
		{
			get { return castleSpaceCenter; }
			set
			{
				if (castleSpaceCenter != value)
				{
					castleSpaceCenter = value;
					if (onCastleSpaceCenterEvent != null) onCastleSpaceCenterEvent(this);
				}
			}
		}

		public float ZoomFactor
		{
			get { return zoomFactor; }
			set
			{
				if (zoomFactor != value)
				{
					zoomFactor = value;
					if (onViewportZoomFactorEvent != null) onViewportZoomFactorEvent(this);
				}
			}
		}

		public bool UseUnityDPI
		{
			get { return useUnityDPI; }
			set { useUnityDPI = value; }
		}

		/// <summary>
		/// After a change of size or resolution, tells the manager, which lays the windows out
		/// again.
		/// </summary>
		public virtual void update()
		{
			if (!dirty) return;
			dirty = false;
			if (resolution.x == 0 || resolution.y == 0) resolution = screenSize;
			if (windowManager != null) windowManager.handleViewportEvent_Resize(screenSize);
			if (onViewportZoomFactorEvent != null) onViewportZoomFactorEvent(this);
		}

		/// <summary>
		/// Called before the windows draw (immediate-mode back ends set their scale here).
		/// </summary>
		public virtual void preDraw()
		{
		}

		/// <summary>
		/// A point in the engine's window (y down, from its upper left corner) to castle space.
		/// </summary>
		public Vector2i transformUnityWindowToCastleSpace(Vector2i windowPoint)
		{
			int top = screenHeight() - (viewportRegion.y + viewportRegion.height);
			return scaleToCastle(new Vector2i(windowPoint.x - viewportRegion.x, windowPoint.y - top));
		}

		/// <summary>
		/// Engine input (pixels, y up, from the lower left corner) to castle space.
		/// </summary>
		public Vector2i transformUnityInputToCastleSpace(Vector2i inputPoint)
		{
			int height = viewportRegion.height > 0 ? viewportRegion.height : screenSize.y;
			return scaleToCastle(new Vector2i(inputPoint.x - viewportRegion.x, height - (inputPoint.y - viewportRegion.y)));
		}

		/// <summary>
		/// Castle space back to engine input pixels.
		/// </summary>
		public Vector2i transformCastleSpaceToUnityInput(Vector2i castlePoint)
		{
			int height = viewportRegion.height > 0 ? viewportRegion.height : screenSize.y;
			Vector2i p = scaleToRegion(castlePoint);
			return new Vector2i(p.x + viewportRegion.x, height - p.y + viewportRegion.y);
		}

		private int screenHeight()
		{
			return viewportRegion.y + viewportRegion.height;
		}

		private Vector2i scaleToCastle(Vector2i regionPoint)
		{
			if (viewportRegion.width <= 0 || viewportRegion.height <= 0) return regionPoint;
			return new Vector2i((float)regionPoint.x * screenSize.x / viewportRegion.width, (float)regionPoint.y * screenSize.y / viewportRegion.height);
		}

		private Vector2i scaleToRegion(Vector2i castlePoint)
		{
			if (screenSize.x <= 0 || screenSize.y <= 0 || viewportRegion.width <= 0 || viewportRegion.height <= 0) return castlePoint;
			return new Vector2i((float)castlePoint.x * viewportRegion.width / screenSize.x, (float)castlePoint.y * viewportRegion.height / screenSize.y);
		}
	}
}
