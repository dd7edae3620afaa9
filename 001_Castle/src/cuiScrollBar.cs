/*
 * Vertical scroll bar window built from four buttons: a full-size jump bar that moves the scroll
 * position to a clicked point, a draggable thumb, and up and down buttons that stay hidden until
 * one of their textures is set. It attaches to a target scrolling window through relative-to and
 * anchor-to stylers. It subscribes to that window's scroll position and size events to resize and
 * move the thumb. A drag starts on a thumb click, runs updateScroll from OnUpdateEvent, and ends
 * on release or when mouse input shows button 0 up. Settings round-trip through window-data
 * attributes for the factory.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Castle
{
    public class cuiScrollBar:cuiWindow_Unity3D
    {
        #region ENUMS
        public enum ScrollBarVisibility
        {
            HIDE_WHEN_NONSCROLLING,
            ALWAYS_VISIBLE,
        }
        #endregion

        #region PRIVATE VARS
        private cuiButton scrollBar;
        private cuiButton upButton;
        private cuiButton downButton;
        private cuiButton jumpBar;

        private cuiScrollingWindow targetScrollingWindow;
        /// <summary>
        /// Latest mouse Y, written by receiveMouseInput and read by the drag and jump calculations.
        /// </summary>
        private int mouseY;
        private int prevMouseY;
        private bool scrolling;
        private int startY;
        private int origBarY;
        private int origScrollPosY;
        /// <summary>
        /// Fraction of the screen used as the bar's width; the setter passes it on as
        /// ScreenRelativeSize_Height.
        /// </summary>
        private float screenRelativeWidth=0.03f;
        /// <summary>
        /// Each path field holds the last assigned value. The matching getter prefers the path of
        /// the graphic installed on the button and falls back to this field.
        /// </summary>
        private string scrollBarResourcePath = string.Empty; 
        private string scrollBarDepressedResourcePath = string.Empty; 
        private string scrollBarHoverResourcePath = string.Empty;
        private string upButtonHoverResourcePath = string.Empty; 
        private string upButtonResourcePath = string.Empty; 
        private string upButtonDepressedResourcePath = string.Empty; 
        private string downButtonHoverResourcePath = string.Empty; 
        private string downButtonResourcePath = string.Empty; 
        private string downButtonDepressedResourcePath = string.Empty; 
        private string targetScrollingWindowPath = string.Empty;
        /// <summary>
        /// Cached stylers, filled lazily by the relativeTo and anchorTo properties.
        /// </summary>
        private cuiStylerRelativeTo _relativeTo;
        private cuiStylerAnchorTo _anchorTo;
        #endregion

        #region SETTINGS VARS
        /// <summary>
        /// Defaults to ALWAYS_VISIBLE, so the thumb and jump bar show even when there is nothing to
        /// scroll.
        /// </summary>
        private ScrollBarVisibility autoHide = ScrollBarVisibility.ALWAYS_VISIBLE;
        #endregion

        #region CONSTRUCTORS
        private cuiScrollBar(cuiWindow parent,string name, cuiScrollingWindow targetScrollWindow=null):base(parent, name)
		{
            // The jump bar covers the whole bar, so a click anywhere off the thumb jumps the
            // scroll position.
            jumpBar = cuiButton.makeButton(this, "", "JumpBar");
            jumpBar.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
            jumpBar.onClickDelegate += jumpTo;

            scrollBar=cuiButton.makeButton(this,"","ScrollBar");
			scrollBar.RelativeSize = new Castle.Units.Vector2f(1f,1f);
            // A click starts a drag and a release ends it; receiveMouseInput also ends it when an
            // event shows button 0 up.
            scrollBar.onClickDelegate += beginScroll;
            scrollBar.onReleaseDelegate += endScroll;
			
            upButton = cuiButton.makeButton(this,"","UpButton");
            upButton.RelativeSize_Width = new Castle.Units.Vector2f(1f,1f);
            // Anchor styler targeting the up button with centre and bottom alignment; it is not
            // kept in a field.
            cuiStylerAnchor upAnchor = new cuiStylerAnchor();
            upAnchor.Horizontal = Defines.AlignmentHorizontal.CENTER;
            upAnchor.Vertical = Defines.AlignmentVertical.BOTTOM;
            upAnchor.Target = upButton;
            // Hidden until one of the up-button texture setters shows it.
            upButton.Show = false; //By default.

            downButton = cuiButton.makeButton(this, "", "DownButton");
            downButton.RelativeSize_Width = new Castle.Units.Vector2f(1f, 1f);
            cuiStylerAnchor downAnchor = new cuiStylerAnchor();
            downAnchor.Horizontal = Defines.AlignmentHorizontal.CENTER;
            downAnchor.Vertical = Defines.AlignmentVertical.BOTTOM;
            downAnchor.Target = downButton;
            downButton.Show = false; //By default.
            // Assigned last because the setter lays out the thumb, which must already exist; a
            // null target leaves the bar unattached.
            TargetScrollingWindow = targetScrollWindow;
		}
		#endregion
		
		#region SETTERS&GETTERS
		/// <summary>
		/// Registers makeScrollBar with cuiFactory under "cuiScrollBar". The delegate is cached in
		/// a static field, so repeated calls register the same instance.
		/// </summary>
		public static void registerFactoryMethod()
		{
			string unityType = "cuiScrollBar";
			if(windowFactoryMethod==null)
			{
				windowFactoryMethod=makeScrollBar;
			}
				
			cuiFactory.addMakeTypeFunction(unityType, windowFactoryMethod);
		}
		
		/// <summary>
		/// Factory entry that builds an unattached bar and applies attributes. The children list is
		/// not read here, and a null attribute list becomes an empty one so setWindowDataAttributes
		/// can loop over it.
		/// </summary>
		public static cuiScrollBar makeScrollBar(string name="",
			  					List<cuiAttributePair> attributes = null,
		        					List<cuiWindowDataType> children = null,
			  					cuiWindow parent = null)
		{
			cuiScrollBar window = new cuiScrollBar(parent,name);
			
			window.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
			
			return window;
		}
		
		/// <summary>
		/// Code path that attaches the target during construction and applies no attributes.
		/// </summary>
		public static cuiScrollBar makeScrollBar(cuiWindow parent,
		                                        string name,			  
			  					                cuiScrollingWindow targetScrollWindow)
		{
			cuiScrollBar window = new cuiScrollBar(parent,name,targetScrollWindow);

			return window;
		}
		
		public override System.Type getUnityType()
		{
			return typeof(cuiScrollBar);
		}

        public float ScreenRelativeWidth
        {
            get { return screenRelativeWidth; }
            // Stores the fraction and sets ScreenRelativeSize_Height to (value, 1); for example,
            // 0.03 is passed on as (0.03, 1).
            set
            {
                screenRelativeWidth = value;
                ScreenRelativeSize_Height = new Castle.Units.Vector2f(screenRelativeWidth,1f);
            }
        }

        public string ScrollBarResourcePath
        {
            get 
            {
                // Reports the path of the graphic actually installed, so after a load this matches
                // what is shown.
                if (scrollBar.getGraphic(cuiButton.ButtonState.Normal) != null)
                {
                    return scrollBar.getGraphic(cuiButton.ButtonState.Normal).ResourcePath;
                }
                else
                {
                    return scrollBarResourcePath;   
                }
            }
            set
            {
                scrollBarResourcePath = value;
                // An empty path only updates the field: the existing graphic stays and no new
                // control is made.
                if (scrollBarResourcePath != string.Empty)
                {
                    // Each non-empty assignment builds a new full-size graphic control and
                    // installs it for this button state.
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, scrollBarResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    scrollBar.setTexture(cuiButton.ButtonState.Normal, tex1);
                }
            }
        }

        public string ScrollBarDepressedResourcePath
        {
            get
            {
                if (scrollBar.getGraphic(cuiButton.ButtonState.Depressed) != null)
                {
                    return scrollBar.getGraphic(cuiButton.ButtonState.Depressed).ResourcePath;
                }
                else
                {
                    return scrollBarDepressedResourcePath;
                }
            }
            set
            {
                scrollBarDepressedResourcePath = value;
                if (scrollBarDepressedResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, scrollBarDepressedResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    scrollBar.setTexture(cuiButton.ButtonState.Depressed, tex1);
                }
            }
        }

        public string ScrollBarHoverResourcePath
        {
            get
            {
                if (scrollBar.getGraphic(cuiButton.ButtonState.Hover) != null)
                {
                    return scrollBar.getGraphic(cuiButton.ButtonState.Hover).ResourcePath;
                }
                else
                {
                    return scrollBarHoverResourcePath;
                }
            }
            set
            {
                scrollBarHoverResourcePath = value;
                if (scrollBarHoverResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, scrollBarHoverResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    scrollBar.setTexture(cuiButton.ButtonState.Hover, tex1);
                }
            }
        }

        public string UpButtonHoverResourcePath
        {
            get
            {
                if (upButton.getGraphic(cuiButton.ButtonState.Hover) != null)
                {
                    return upButton.getGraphic(cuiButton.ButtonState.Hover).ResourcePath;
                }
                else
                {
                    return upButtonHoverResourcePath;
                }
            }
            set
            {
                upButtonHoverResourcePath = value;
                if (upButtonHoverResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, upButtonHoverResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    upButton.setTexture(cuiButton.ButtonState.Hover, tex1);
                    // Giving the up button a texture for any state makes it visible.
                    upButton.Show = true;
                }
            }
        }

        public string UpButtonResourcePath
        {
            get
            {
                if (upButton.getGraphic(cuiButton.ButtonState.Normal) != null)
                {
                    return upButton.getGraphic(cuiButton.ButtonState.Normal).ResourcePath;
                }
                else
                {
                    return upButtonResourcePath;
                }
            }
            set
            {
                upButtonResourcePath = value;
                if (upButtonResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, upButtonResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    upButton.setTexture(cuiButton.ButtonState.Normal, tex1);
                    upButton.Show = true;
                }
            }
        }

        public string UpButtonDepressedResourcePath
        {
            get
            {
                if (upButton.getGraphic(cuiButton.ButtonState.Depressed) != null)
                {
                    return upButton.getGraphic(cuiButton.ButtonState.Depressed).ResourcePath;
                }
                else
                {
                    return upButtonDepressedResourcePath;
                }
            }
            set
            {
                upButtonDepressedResourcePath = value;
                if (upButtonDepressedResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, upButtonDepressedResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    upButton.setTexture(cuiButton.ButtonState.Depressed, tex1);
                    upButton.Show = true;
                }
            }
        }

        public string DownButtonHoverResourcePath
        {
            get
            {
                if (downButton.getGraphic(cuiButton.ButtonState.Hover) != null)
                {
                    return downButton.getGraphic(cuiButton.ButtonState.Hover).ResourcePath;
                }
                else
                {
                    return downButtonHoverResourcePath;
                }
            }
            set
            {
                downButtonHoverResourcePath = value;
                if (downButtonHoverResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, downButtonHoverResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    downButton.setTexture(cuiButton.ButtonState.Hover, tex1);
                    // Giving the down button a texture for any state makes it visible.
                    downButton.Show = true;
                }
            }
        }

        public string DownButtonResourcePath
        {
            get
            {
                if (downButton.getGraphic(cuiButton.ButtonState.Normal) != null)
                {
                    return downButton.getGraphic(cuiButton.ButtonState.Normal).ResourcePath;
                }
                else
                {
                    return downButtonResourcePath;
                }
            }
            set
            {
                downButtonResourcePath = value;
                if (downButtonResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, downButtonResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    downButton.setTexture(cuiButton.ButtonState.Normal, tex1);
                    downButton.Show = true;
                }
            }
        }

        public string DownButtonDepressedResourcePath
        {
            get
            {
                if (downButton.getGraphic(cuiButton.ButtonState.Depressed) != null)
                {
                    return downButton.getGraphic(cuiButton.ButtonState.Depressed).ResourcePath;
                }
                else
                {
                    return downButtonDepressedResourcePath;
                }
            }
            set
            {
                downButtonDepressedResourcePath = value;
                if (downButtonDepressedResourcePath != string.Empty)
                {
                    cuiGraphicControl tex1 = cuiGraphicControl.makeGraphicControl(this, downButtonDepressedResourcePath);
                    tex1.RelativeSize = new Castle.Units.Vector2f(1f, 1f);
                    downButton.setTexture(cuiButton.ButtonState.Depressed, tex1);
                    downButton.Show = true;
                }
            }
        }

        public ScrollBarVisibility Visibility
        {
            get
            {
                return autoHide;
            }
            set
            {
                // Visibility is reapplied at once when this is set.
                autoHide = value;
                updateHide();
            }
        }

        public cuiScrollingWindow TargetScrollingWindow
        {
            get { return targetScrollingWindow; }
            // Detaches the stylers and event handlers from the old target before attaching to the
            // new one, so the old window no longer drives this bar. With a new target it
            // immediately syncs thumb position, thumb size and visibility; with null, the thumb
            // keeps its last layout.
            set 
            {
                if (targetScrollingWindow != null)
                {
                    relativeTo.Source = null;
                    anchorTo.Source = null;
                    targetScrollingWindow.onScrollPosChange -= handleScrollPosUpdate;
                    targetScrollingWindow.onScrollSizeChange -= updateScrollBarSize;
                }
                targetScrollingWindow = value;
                if (targetScrollingWindow != null)
                {
                    relativeTo.Source = targetScrollingWindow;
                    anchorTo.Source = targetScrollingWindow;
                    targetScrollingWindow.onScrollPosChange += handleScrollPosUpdate;
                    targetScrollingWindow.onScrollSizeChange += updateScrollBarSize;
                    updateScrollBarPos();
                    updateScrollBarSize();
                    updateHide();
                }
            }
        }

        public string TargetScrollingWindowPath
        {
            get
            {
                // With a live target it reports a path computed from that window; otherwise it
                // reports the stored string.
                if (TargetScrollingWindow != null)
                {
                    return getPathToAnyRelative(TargetScrollingWindow);
                }
                return targetScrollingWindowPath;
            }
            set
            {
                targetScrollingWindowPath = value;
                cuiWindow ptsw = null;
                // Looks the path up from this window first and, if that fails, retries from the
                // window manager's top window.
                ptsw = getWindowByPath(TargetScrollingWindowPath);
                if (ptsw == null && cuiWindowManager_Unity.get() != null && cuiWindowManager_Unity.get().getTopWindow() != null)
                {
                    ptsw = cuiWindowManager_Unity.get().getTopWindow().getWindowByPath(targetScrollingWindowPath);
                }
                if (ptsw != null)
                {
                    // A found window that is not a cuiScrollingWindow casts to null, which
                    // detaches the bar.
                    TargetScrollingWindow = ptsw as cuiScrollingWindow;
                }
            }
        }
        #endregion

        #region METHODS
        private void handleScrollPosUpdate(cuiWindow sender = null)
        {
            updateScrollBarPos();
        }
        //Pulls the mouse input
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
            base.receiveMouseInput(mouseEvent);

            // Every mouse event updates the recorded Y, so drag and jump calculations use the
            // latest position.
            prevMouseY = mouseY;
            mouseY = mouseEvent.Pos.y;
            // Ends a drag as soon as an event shows button 0 up, even if the thumb's release
            // delegate did not fire.
            if (scrolling && !mouseEvent.buttonDown(0))
            {
                endScroll(scrollBar);
            }
		}
		
		private void beginScroll(cuiButton sender)
        {
            if (TargetScrollingWindow != null) { origBarY = TargetScrollingWindow.ScrollPos.y; }
            startY = mouseY - scrollBar.ScreenPos.y;
            // Removing before adding keeps updateScroll subscribed only once if a second click
            // arrives mid-drag.
            OnUpdateEvent -= updateScroll;
            OnUpdateEvent += updateScroll;
            scrolling = true;
		}

        /// <summary>
        /// Runs on each update during a drag and maps the mouse offset inside the target, less half
        /// the thumb height, to a scroll position.
        /// </summary>
        private void updateScroll()
        {
            if (TargetScrollingWindow != null)
            {
                float mouseYWindow = mouseY - TargetScrollingWindow.ScreenPos.y - scrollBar.Size.y * 0.5f;
                // Example: target at screen Y 100, height 200, thumb 40, scroll size 1000, mouse
                // at 170 gives (170 - 100 - 20) / 200 * 1000 = 250.
                int scrollP = Mathf.RoundToInt((mouseYWindow / (float)TargetScrollingWindow.Size.y) * (float)(TargetScrollingWindow.ScrollSize.y));
                // Only a lower bound of 1 is applied; this method sets no upper bound.
                if (scrollP < 1)
                {
                    scrollP = 1;
                }
                // Only Y changes; the current horizontal scroll position is kept.
                TargetScrollingWindow.ScrollPos = new Castle.Units.Vector2i(TargetScrollingWindow.ScrollPos.x, scrollP);
            }
        }
        
		private void endScroll(cuiButton sender)
        {
            // Unsubscribes the per-update drag and zeroes both mouse fields until the next input
            // event refills them.
            OnUpdateEvent -= updateScroll;
            scrolling = false;
            mouseY = 0;
            prevMouseY = 0;
		}
		
		/// <summary>
		/// Same mapping and lower bound as updateScroll, applied once on a jump-bar click using the
		/// last mouse Y recorded by receiveMouseInput.
		/// </summary>
		private void jumpTo(cuiButton sender)
        {
            if (TargetScrollingWindow != null)
            {
                float mouseYWindow = mouseY - TargetScrollingWindow.ScreenPos.y - scrollBar.Size.y * 0.5f;
                int scrollP = Mathf.RoundToInt((mouseYWindow / (float)TargetScrollingWindow.Size.y) * (float)(TargetScrollingWindow.ScrollSize.y));
                if (scrollP < 1)
                {
                    scrollP = 1;
                }
                TargetScrollingWindow.ScrollPos = new Castle.Units.Vector2i(TargetScrollingWindow.ScrollPos.x, scrollP);
            }
		}

        private void updateScrollBarPos()
        {
            if (TargetScrollingWindow != null)
            {
                // Places the thumb within the travel left after its own height, in proportion to
                // ScrollPos over MaxScrollPos. Example: thumb 0.25 high, ScrollPos 300,
                // MaxScrollPos 600 gives Y = 0.75 * 0.5 = 0.375.
                scrollBar.RelativePos = new Castle.Units.Vector2f(0, (1f - scrollBar.RelativeSize.y) * ((float)TargetScrollingWindow.ScrollPos.y / (float)TargetScrollingWindow.MaxScrollPos.y));
            }
            else
            {
                // Without a target the thumb returns to the top.
                scrollBar.RelativePos = new Castle.Units.Vector2f(0f, 0f);
            }
            anchor.PosChange(this);
        }

        protected override bool updateWindowSize()
        {
            bool result = base.updateWindowSize();
            // The thumb height is recomputed only when the base reports that the size changed.
            if (result)
            {
                updateScrollBarSize(this);
            }
            return result;
        }
        private void updateScrollBarSize(cuiWindow self = null)
        {
            if (TargetScrollingWindow != null)
            {
                float scrollBarHeight;
                Castle.Units.Vector2i size = TargetScrollingWindow.Size;
                // The thumb height is the visible share of the content, capped at 1. For example,
                // 200 visible of 800 gives 0.25, while 300 visible of 200 gives 1.
                scrollBarHeight = ((float)size.y / (float)TargetScrollingWindow.ScrollSize.y);
                scrollBarHeight = scrollBarHeight>1f?1f:scrollBarHeight;
                scrollBar.RelativeSize = new Castle.Units.Vector2f(1f, scrollBarHeight);
                updateHide();
            }
        }

        private void updateHide()
        {
            // In HIDE_WHEN_NONSCROLLING the thumb and jump bar show only while the content is
            // taller than the target; without a target they keep their current state. The up and
            // down buttons are not touched here.
            switch (Visibility)
            {
                case ScrollBarVisibility.HIDE_WHEN_NONSCROLLING:
                    if (TargetScrollingWindow != null)
                    {
                        scrollBar.Show = TargetScrollingWindow.ScrollSize.y > TargetScrollingWindow.Size.y;
                        jumpBar.Show = TargetScrollingWindow.ScrollSize.y > TargetScrollingWindow.Size.y;
                    }
                    break;
                case ScrollBarVisibility.ALWAYS_VISIBLE:
                    scrollBar.Show = true;
                    jumpBar.Show = true;
                    break;
                default:
                    break;
            }            
        }

        public override bool isBackground(cuiWindow window)
        {
            // Marks the four built-in buttons as background so getWindowData skips them as
            // children; the constructor creates them again on load.
            return window == scrollBar || base.isBackground(window) || window == jumpBar || window == upButton || window == downButton;
        }

        #endregion


        #region SERIALIZATION
        /// <summary>
        /// Reuses a relative-to styler already on this window, or else creates one that sizes this
        /// bar by height only, at factor 1 of its source.
        /// </summary>
        cuiStylerRelativeTo relativeTo
        {
            get
            {
                if (_relativeTo == null)
                {
                    _relativeTo = getStylerByType<cuiStylerRelativeTo>();
                    if (_relativeTo == null)
                    {
                        _relativeTo = new cuiStylerRelativeTo();
                        _relativeTo.setSize(cuiStylerRelativeTo.RelativeOptions.HEIGHTONLY, new Castle.Units.Vector2f(1f, 1f));
                        _relativeTo.Target = this;
                    }
                }
                return _relativeTo;
            }
        }
        /// <summary>
        /// The default anchor aligns the bar to the right and the vertical middle of its source,
        /// with a relative X offset of -1.
        /// </summary>
        cuiStylerAnchorTo anchorTo
        {
            get
            {
                if (_anchorTo == null)
                {
                    _anchorTo = getStylerByType<cuiStylerAnchorTo>();
                    if (_anchorTo == null)
                    {
                        _anchorTo = new cuiStylerAnchorTo();
                        _anchorTo.Vertical = Defines.AlignmentVertical.MIDDLE;
                        _anchorTo.Horizontal = Defines.AlignmentHorizontal.RIGHT;
                        _anchorTo.RelativeOffset = new Castle.Units.Vector2f(-1, 0);
                        _anchorTo.Target = this;
                    }
                }
                return _anchorTo;
            }
        }

        public override cuiWindowDataType getWindowData()
        {
            // Both of these overloads funnel into the array overload with an empty ignore list.
            return getWindowData((cuiWindow)null);
        }

        public override cuiWindowDataType getWindowData(cuiWindow ignore)
        {
            return getWindowData(new cuiWindow[]{});
        }
        public override cuiWindowDataType getWindowData(cuiWindow[] ignore)
        {
            // TrimStart removes any leading characters found in "Castle." rather than a prefix;
            // "Castle.cuiScrollBar" becomes "cuiScrollBar" because the lowercase c is not in that
            // set.
            cuiWindowDataType wdt = new cuiWindowDataType(null, getUnityType().ToString().TrimStart("Castle.".ToCharArray()), Name);

            wdt.attributes = getWindowDataAttributes();

            // Writes each child unless it is a built-in button or appears in the ignore array.
            foreach (cuiWindow child in SubWindows)
            {
                if (!isBackground(child))
                {
                    bool shouldSerialize = true;
                    for (int ii = 0; ii < ignore.Length; ii++)
                    {
                        if (child == ignore[ii])
                        {
                            shouldSerialize = false;
                            break;
                        }
                    }
                    if (shouldSerialize)
                    {
                        wdt.children.Add(child.getWindowData(ignore));
                    }
                }
            }
			foreach(cuiStyler styler in getStylersByType<cuiStyler>())
			{
				// Writes only stylers latched to this window and leaves out the two target
				// stylers, which setting TargetScrollingWindowPath rebuilds on load.
				if(styler.StylerLatch==this && styler!=relativeTo && styler!=anchorTo)
				{
					wdt.stylers.Add(styler.getSerialData());
				}
			}
            return wdt;
        }
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attrList = base.getWindowDataAttributes();

            // The values come through the property getters, so the paths reflect the installed
            // graphics and the target path is computed from the live target.
            attrList.Add(cuiFactory.makeAttr("ScrollBarResourcePath", ScrollBarResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("ScrollBarHoverResourcePath", ScrollBarHoverResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("ScrollBarDepressedResourcePath", ScrollBarDepressedResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("UpButtonResourcePath", UpButtonResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("UpButtonHoverResourcePath", UpButtonHoverResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("UpButtonDepressedResourcePath", UpButtonDepressedResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("DownButtonResourcePath", DownButtonResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("DownButtonHoverResourcePath", DownButtonHoverResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("DownButtonDepressedResourcePath", DownButtonDepressedResourcePath.ToString()));
            attrList.Add(cuiFactory.makeAttr("ScreenRelativeWidth", ScreenRelativeWidth.ToString()));
            attrList.Add(cuiFactory.makeAttr("TargetScrollingWindowPath", TargetScrollingWindowPath));
            attrList.Add(cuiFactory.makeAttr("Visibility", Visibility.ToString()));
            return attrList;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair attr = null;
            // Keys are applied in list order through the property setters, so each takes effect at
            // once; keys not matched here are handled only by the base call.
            for (int ii = 0; ii < attributes.Count; ++ii)
            {
                attr = attributes[ii];
                if (attr.Key == "TargetScrollingWindowPath") 
                {
                    // The path is resolved at once. If the target window does not exist yet, only
                    // the string is kept and the bar stays unattached.
                    TargetScrollingWindowPath = attr.Value;
                }

                else if (attr.Key == "ScreenRelativeWidth")
                {
                    float parsedResult;
                    // A value that fails to parse leaves parsedResult at 0, which gives a width of
                    // 0.
                    float.TryParse(attr.value, out parsedResult);
                    ScreenRelativeWidth = parsedResult;
                }
                else if (attr.Key == "Visibility")
                {
                    // Names are matched case-insensitively; a name that is not a member of the
                    // enum makes Enum.Parse throw.
                    Visibility = (ScrollBarVisibility)System.Enum.Parse(typeof(ScrollBarVisibility), attr.value, true); 
                }
                else if (attr.Key == "ScrollBarResourcePath")
                {
                    ScrollBarResourcePath = attr.value;
                }
                else if (attr.Key == "ScrollBarHoverResourcePath")
                {
                    ScrollBarHoverResourcePath = attr.value;
                }
                else if (attr.Key == "ScrollBarDepressedResourcePath")
                {
                    ScrollBarDepressedResourcePath = attr.value;
                }
                else if (attr.Key == "UpButtonResourcePath")
                {
                    UpButtonResourcePath = attr.value;
                }
                else if (attr.Key == "UpButtonHoverResourcePath")
                {
                    UpButtonHoverResourcePath = attr.value;
                }
                else if (attr.Key == "UpButtonDepressedResourcePath")
                {
                    UpButtonDepressedResourcePath = attr.value;
                }
                else if (attr.Key == "DownButtonResourcePath")
                {
                    DownButtonResourcePath = attr.value;
                }
                else if (attr.Key == "DownButtonHoverResourcePath")
                {
                    DownButtonHoverResourcePath = attr.value;
                }
                else if (attr.Key == "DownButtonDepressedResourcePath")
                {
                    DownButtonDepressedResourcePath = attr.value;
                }
            }
        }
        #endregion

        #region STATIC METHODS
        /// <summary>
        /// Factory delegate, set once by registerFactoryMethod and reused afterwards.
        /// </summary>
        private static cuiFactory.MakeWindowType windowFactoryMethod;
        #endregion
    }
}
