/*
 * Implements a scrollable container window. Its children's combined bounding box sets ScrollSize,
 * and the scroll position is stored as the negated ChildScreenOffset. Every position change goes
 * through setScrollPos, which clamps to the range 0..MaxScrollPos. Mouse drags and touches drive a
 * small state machine: IDLE, then ACTIVE_SCROLLING while dragging, then MOMENTUM_SCROLLING after
 * release. Momentum is a per-frame OnUpdateEvent handler that scrolls by two DampenCurve
 * velocities until both are done. Adding, removing, moving, resizing or showing a child recomputes
 * ScrollSize while AutoScrollSize is on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Timers;
using Castle;
using Castle.Units;
using Castle.Generics;

namespace Castle
{
    public class cuiScrollingWindow : cuiWindow
    {
        protected cuiScrollingWindow(cuiWindow parent,
                                     string name = "")
            : base(parent, name)
        {
            DescendantPriorityOverride = true;
        }
        
        public static cuiScrollingWindow makeScrollingWindow(cuiWindow parent,
														     string name = "")
		{
			// Chooses the concrete class from Defines.UseCastleImpl; if the setting matches
			// neither implementation, the result is null.
			cuiScrollingWindow win = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CAST_CUI)
			{
				win = new cuiScrollingWindow(parent, name);
			}
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				win = cuiScrollingWindow_Unity3D.makeScrollingWindow_Unity3D(parent, name);
			}
			return win;
		}

		public void scroll(Vector2i direction)
		{
			setScrollPos(ScrollPos + direction);
		}
        
		public void scrollPercent(Vector2f direction)
		{
            // Direction is a fraction of ScrollSize per axis, e.g. ScrollSize (400,1000) and
            // direction (0,0.1) move the position by (0,100) before clamping.
            setScrollPos(ScrollPos + new Vector2i(new Vector2f(ScrollSize) * direction));
		}

		public void calculateScrollSize()
		{
			onChildResize(null);
		}

		public event Defines.BasicWindowDelegate onAutoScrollSizeChange;
		private bool autoScrollSize = true;
		public bool AutoScrollSize
		{
			get { return autoScrollSize; }
			// Unlike the other setters, this fires onAutoScrollSizeChange on every assignment,
			// even when the value is unchanged; turning it on recomputes ScrollSize at once.
			set 
			{ 
				autoScrollSize = value;
				if(autoScrollSize)
				{
					this.onChildResize(null);
				}
				if(onAutoScrollSizeChange != null)
				{
					onAutoScrollSizeChange(this);
				}
			}
		}

		private bool autoScrollSizeRecursive = false;
		public bool AutoScrollSizeRecursive
		{
			get { return autoScrollSizeRecursive; }
			set
			{
				// Turning this on forces AutoScrollSize on as well, which triggers the recompute;
				// turning it off leaves AutoScrollSize as it is.
				autoScrollSizeRecursive = value;
				if(autoScrollSizeRecursive)
				{
					this.AutoScrollSize = true;
				}
			}
		}

		public event Defines.BasicWindowDelegate onScrollSizeChange;
		protected Vector2i scrollSize;
		public Vector2i ScrollSize
		{
			get { return scrollSize; }
			set 
			{ 
				// Fires onScrollSizeChange only on an actual change, so repeated recomputes with
				// the same result raise no event.
				if(scrollSize != value)
				{
					scrollSize = value;
					if(onScrollSizeChange != null)
					{
						onScrollSizeChange(this);
					}
				}
			}
		}

		public event Defines.BasicWindowDelegate onEnableScrollingMomentumChange;
		private bool enableScrollingMomentum = true;
		public bool EnableScrollingMomentum
		{
			get { return this.enableScrollingMomentum; }
			set
			{
				if(this.enableScrollingMomentum != value)
				{
					this.enableScrollingMomentum = value;
					if(this.onEnableScrollingMomentumChange != null)
					{
						this.onEnableScrollingMomentumChange(this);
					}
				}
			}
		}

		private void onChildShow(cuiWindow sender, bool show)
		{
			onChildResize(sender);
		}

		public void ChildResize(cuiWindow sender)
		{
			onChildResize(sender);
		}
		
		/// <summary>
		/// Does nothing unless AutoScrollSize is on and there is at least one child. ScrollSize
		/// becomes the width and height of the box spanning the visible children, not an offset
		/// from the origin. For example, children at (0,0) size (100,50) and (20,200) size (100,40)
		/// give the corners (0,0) and (120,240), so ScrollSize is (120,240).
		/// </summary>
		private void onChildResize(cuiWindow sender)
		{
			if(AutoScrollSize)
			{
				if(this.SubWindows.Count > 0)
				{
					if(AutoScrollSizeRecursive)
					{
						onChildResizeRecursive(sender);
					}
					else
					{
						// Bounds are in parent-relative Pos; the recursive variant uses ScreenPos
						// instead.
						Vector2i upperLeft = this.SubWindows[0].Pos;
						Vector2i lowerRight = this.SubWindows[0].Pos + this.SubWindows[0].Size;
						cuiWindow curWin = null;
						for(int i = 0; i < this.SubWindows.Count; i++)
						{
							curWin = this.SubWindows[i];
							if(curWin.Show)
							{
								if(upperLeft.x > curWin.Pos.x)
								{
									upperLeft.x = curWin.Pos.x;
								}
								if(upperLeft.y > curWin.Pos.y)
								{
									upperLeft.y = curWin.Pos.y;
								}
	
								if(lowerRight.x < curWin.Pos.x + curWin.Size.x)
								{
									lowerRight.x = curWin.Pos.x + curWin.Size.x;
								}
								if(lowerRight.y < curWin.Pos.y + curWin.Size.y)
								{
									lowerRight.y = curWin.Pos.y + curWin.Size.y;
								}
							}
						}
						this.ScrollSize = lowerRight + -1 * upperLeft;
					}
				}
			}
		}

		/// <summary>
		/// Measures the whole subtree in screen coordinates, so grandchildren that stick out of
		/// their parents also widen the scroll area.
		/// </summary>
		private void onChildResizeRecursive(cuiWindow sender)
		{
			if(AutoScrollSize)
			{
				if(this.SubWindows.Count > 0)
				{
					Vector2i upperLeft = this.SubWindows[0].ScreenPos;
					Vector2i lowerRight = this.SubWindows[0].ScreenPos + this.SubWindows[0].Size;
					onChildResizeRecursiveHelper(this, ref upperLeft, ref lowerRight);
					this.ScrollSize = lowerRight + -1 * upperLeft;
				}
			}
		}

		/// <summary>
		/// Walks depth first from the given window and widens the ref corners in place. A window's
		/// children are visited only when that window is shown and has children.
		/// </summary>
		private void onChildResizeRecursiveHelper(cuiWindow child, ref Vector2i upperLeft, ref Vector2i lowerRight)
		{
			if(child.Show && child.SubWindows.Count > 0)
			{
				cuiWindow subChild = null;
				for(int i = 0; i < child.SubWindows.Count; i++)
				{
					subChild = child.SubWindows[i];
					if(upperLeft.x > subChild.ScreenPos.x)
					{
						upperLeft.x = subChild.ScreenPos.x;
					}
					if(upperLeft.y > subChild.ScreenPos.y)
					{
						upperLeft.y = subChild.ScreenPos.y;
					}
					
					if(lowerRight.x < subChild.ScreenPos.x + subChild.Size.x)
					{
						lowerRight.x = subChild.ScreenPos.x + subChild.Size.x;
					}
					if(lowerRight.y < subChild.ScreenPos.y + subChild.Size.y)
					{
						lowerRight.y = subChild.ScreenPos.y + subChild.Size.y;
					}
					onChildResizeRecursiveHelper(subChild, ref upperLeft, ref lowerRight);
				}
			}
		}
		
		/// <summary>
		/// Raises ScrollSize per axis to at least the window's own Size, e.g. ScrollSize (100,800)
		/// in a window of (300,400) becomes (300,800).
		/// </summary>
		private void checkMinimumScrollSize(cuiWindow sender)
		{
			//get the lower bounding area. check to see what is greater: the lower bounding area or the size;
			Vector2i minBound = new Vector2i(ScrollSize);
			if(this.Size.x > minBound.x)
			{
				minBound.x = Size.x;
			}
			if(this.Size.y > minBound.y)
			{
				minBound.y = Size.y;
			}
			
			this.ScrollSize = minBound;
		}
		                                                                                            
		private ObservableEvent<cuiScrollingWindow> _onScrollPosChange = new ObservableEvent<cuiScrollingWindow>();
		public ObservableEvent<cuiScrollingWindow> onScrollPosChange 
		{ 
			get { return this._onScrollPosChange;}
			set {this._onScrollPosChange = value;}
		}

		public virtual Vector2i ScrollPos
		{
			// Content moves opposite to the scroll, so a scroll of (0,50) is stored as a child
			// offset of (0,-50).
			get { return -1 * ChildScreenOffset; }
			set
			{
				if(ScrollPos != value)
				{
					setScrollPos(value);
					// Setting the position directly also stops any momentum scroll by returning to
					// IDLE and detaching the update handler.
					this.gotoState_Idle();
				}
			}
		}
		
		/// <summary>
		/// Clamp order matters: lower bound, then MaxScrollPos, then reset to the start when the
		/// content fits. Both axes are floored at 0.
		/// </summary>
		private void setScrollPos(Vector2i value)
		{	
			// Example: with ScrollSize (500,300) and Size (200,300), a request of (350,20) gives x
			// clamped to MaxScrollPos.x 300. For y, MaxScrollPos.y is 0, so y is clamped to 0, and
			// the content fits, so y is also reset to 0. The offset becomes (-300,0).
			if(value.x < 0)
			{
				value.x = 0;
			}
			if(value.x > MaxScrollPos.x)
			{
				value.x = MaxScrollPos.x;
			}

			// When the content is smaller than the window, MaxScrollPos is negative and the clamp
			// above can push the value below 0. This reset, done last, restores 0.
			if(ScrollSize.x <= Size.x)
			{
				value.x = 0;
			}

			if(value.y < 0)
			{
				value.y = 0;
			}
			if(value.y > MaxScrollPos.y)
			{
				value.y = MaxScrollPos.y;
			}

			if(ScrollSize.y <= Size.y)
			{
				value.y = 0;
			}

			ChildScreenOffset = -1*value;
			
			if(onScrollPosChange != null)
			{
				onScrollPosChange.fire(this);
			}
        }

        public Vector2i MaxScrollPos
        {
			// Can be negative per axis when the content is smaller than the window; setScrollPos
			// handles that case.
			get { return ScrollSize - Size; }
		}

        /// <summary>
        /// Only when the base reports a size change is ScrollSize raised to at least the new window
        /// size.
        /// </summary>
        protected override bool updateWindowSize()
        {
			if(base.updateWindowSize())
			{
				checkMinimumScrollSize(this);
				return true;
			}
			return false;
		}
		
		public override void setConstrainingBoundary(BoundingRegioni _parentBoundary)
		{
			// Children are clipped to the visible viewport of this window, intersected with the
			// parent's limit, rather than to the full scroll content.
			boundary = new BoundingRegioni(ScreenPos, ScreenPos + Size);
			if(_parentBoundary != null)
			{
				boundary = boundary.intersect(_parentBoundary);
			}
			parentBoundary = boundary;
			for(int i = 0; i < SubWindows.Count; i++)
			{
				(SubWindows[i] as cuiWindow).setConstrainingBoundary(parentBoundary);
			}
		}
		public override void updateBoundary()
		{
			// Passes its own rectangle as the parent limit, so the intersection leaves the
			// boundary equal to this window's rectangle.
			boundary = new BoundingRegioni(ScreenPos, ScreenPos + Size);
			setConstrainingBoundary(boundary);
		}
      
        /// <summary>
        /// The empty body means key events do nothing here, and the base handler is not invoked.
        /// </summary>
        protected override void receiveKeyInput(cuiKeyEvent keyEvent)
        {
			
		}

        protected enum STATE
        {
			IDLE,
			ACTIVE_SCROLLING,
			MOMENTUM_SCROLLING
        }
        protected STATE state = STATE.IDLE;
        
        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
			// A left press or hold inside the window starts a drag, and it can also interrupt a
			// momentum scroll in progress.
			if(state == STATE.IDLE || state == STATE.MOMENTUM_SCROLLING)
			{
				if(mouseEvent.Used == false && containsScreenPos(mouseEvent.Pos))
				{
					if(mouseEvent.isButton(cuiMouseEvent.MouseButton.BUTTON0, cuiMouseEvent.MouseState.PRESS) ||
					   mouseEvent.isButton(cuiMouseEvent.MouseButton.BUTTON0, cuiMouseEvent.MouseState.DOWN))
					{
						//prevent the window from losing focus
						if(windowManager != null)
						{
							this.windowManager.setWindowFocus(this);
						}
						state = STATE.ACTIVE_SCROLLING;
						storeInitialEvent = new cuiMouseEvent(mouseEvent);
						prevMousePos = mouseEvent.Pos;
					}
				}
			}
			else if(state == STATE.ACTIVE_SCROLLING)
			{
				// Marks the gesture as a real scroll once the pointer has moved more than 0.01 of
				// the viewport height since the last sample. A release without such movement goes
				// back to IDLE, and the event is left unused.
				if((Vector2i.Distance(mouseEvent.Pos, prevMousePos)/
					windowManager.Viewport.Resolution.y) > 0.01f)
				{
					scrolled = true;
				}
				else if(!scrolled && mouseEvent.isButton(cuiMouseEvent.MouseButton.BUTTON0, cuiMouseEvent.MouseState.RELEASE))
				{
					state = STATE.IDLE;
					LinkedList<cuiWindow> winList = new LinkedList<cuiWindow>();
					getWindowOrder(ref winList);
					winList.RemoveLast();
				}
				
				// While the button is held, each event scrolls by the pointer delta. Any other
				// button state ends the drag, either into momentum or straight to IDLE. A drag
				// that actually scrolled consumes the event so that windows underneath do not
				// treat it as a click.
				if(mouseEvent.isButton(cuiMouseEvent.MouseButton.BUTTON0, cuiMouseEvent.MouseState.DOWN))
				{
					updateState_ActiveScrolling(mouseEvent.Pos);
				}
				else if(EnableScrollingMomentum)
				{
					gotoState_MomentumScrolling(prevMousePos, mouseEvent.Pos);
					if(scrolled)
					{
					mouseEvent.use();
					scrolled = false;
					}
				}
				else
				{
					state = STATE.IDLE;
					if(scrolled)
					{
					mouseEvent.use();
					scrolled = false;
					}
					storeInitialEvent = null;
				}
			}
		
            base.receiveMouseInput(mouseEvent);
        }

		/// <summary>
		/// True while a velocity curve exists and has not finished, i.e. when there is motion.
		/// </summary>
		public bool Moving
		{
			get { return scrollVelocityX != null && scrollVelocityY != null && !(scrollVelocityX.isDone() && scrollVelocityY.isDone()); }
		}

		private bool scrolled = false;
		private cuiMouseEvent storeInitialEvent = null;
		private DampenCurve scrollVelocityX = null;
		private DampenCurve scrollVelocityY = null;
		private Vector2i prevMousePos = new Vector2i(0,0);
		/// <summary>
		/// The content follows the pointer: dragging down by 30 px makes the delta (0,-30), which
		/// scrolls toward the top.
		/// </summary>
		private void updateState_ActiveScrolling(Vector2i curMousePos)
		{
			this.scroll(prevMousePos - curMousePos);
			prevMousePos = curMousePos;
		}
		
		/// <summary>
		/// The initial velocity per axis is the last pointer delta divided by the frame time, e.g.
		/// 20 px over 0.016 s gives 1250. The handler is removed before it is added, so repeated
		/// entries never attach it twice.
		/// </summary>
		private void gotoState_MomentumScrolling(Vector2i prevMousePos,
												 Vector2i curMousePos)
		{
			if(state == STATE.ACTIVE_SCROLLING)
			{
				state = STATE.MOMENTUM_SCROLLING;
				float timeElapsed = cuiWindowManager_Unity.get().getElapsedTime();
				scrollVelocityX = new DampenCurve((prevMousePos.x-curMousePos.x)/timeElapsed, 1f);
				scrollVelocityY = new DampenCurve((prevMousePos.y-curMousePos.y)/timeElapsed, 1f);
				scrollVelocityX.valAtPlusInterval(timeElapsed);
				scrollVelocityY.valAtPlusInterval(timeElapsed);
				OnUpdateEvent -= updateState_MomentumScrolling;
				OnUpdateEvent += updateState_MomentumScrolling;
			}
		}

		/// <summary>
		/// Each frame advances both curves by the elapsed time and scrolls by velocity times time.
		/// The handler detaches itself once both curves are done, or once the state has been
		/// changed by other input.
		/// </summary>
		private void updateState_MomentumScrolling()
		{
			if(state == STATE.MOMENTUM_SCROLLING)
			{
				if(scrollVelocityX.isDone() && scrollVelocityY.isDone())
				{
					gotoState_Idle();
				}
				else
				{
					float timeElapsed = cuiWindowManager_Unity.get().getElapsedTime();
					Vector2f vel = new Vector2f(
														this.scrollVelocityX.valAtPlusInterval(timeElapsed),
														this.scrollVelocityY.valAtPlusInterval(timeElapsed));
					this.scroll(new Vector2i(vel * timeElapsed));
				}
			}
			else
			{
				gotoState_Idle();
			}
		}

		private void gotoState_Idle()
		{
			state = STATE.IDLE;
			OnUpdateEvent -= updateState_MomentumScrolling;
		}


		private Vector2f prevTouchPos = new Vector2f(0,0);
		private int activeTouchID = 0;
		/// <summary>
		/// Only a BEGAN touch inside the window, on an unused event, claims focus. It starts a
		/// scroll only from IDLE, recording the finger ID so that other fingers are ignored until
		/// this one ends.
		/// </summary>
		protected override void receiveTouchInput(cuiTouchEvent touchEvent)
        {
			if(touchEvent.Used == false && containsScreenPos(new Vector2i(touchEvent.Pos)) &&
			   touchEvent.State == cuiTouchEvent.TouchState.BEGAN)
			{
				if(windowManager != null)
				{
					this.windowManager.setWindowFocus(this);
				}
                if(this.state == STATE.IDLE)
                {
                    this.state = STATE.ACTIVE_SCROLLING;
                    prevTouchPos = touchEvent.Pos;
                    this.activeTouchID = touchEvent.FingerID;
				}
            }
			else if(state == STATE.ACTIVE_SCROLLING && activeTouchID == touchEvent.FingerID)
			{
				if(touchEvent.State == cuiTouchEvent.TouchState.MOVED)
				{
					// Like the mouse drag, the content follows the finger, and each move consumes
					// the event.
					this.scroll(new Vector2i(prevTouchPos - touchEvent.Pos));
                    prevTouchPos = touchEvent.Pos;
                    touchEvent.use();
                }
                else if(touchEvent.State == cuiTouchEvent.TouchState.ENDED ||
				    touchEvent.State == cuiTouchEvent.TouchState.CANCELED ||
				    touchEvent.State == cuiTouchEvent.TouchState.ERROR)
				{
					// Ended, canceled and errored touches all end the drag the same way, using the
					// last recorded position and the final position as the momentum delta.
					if(EnableScrollingMomentum)
					{
					gotoState_MomentumScrolling(new Vector2i(prevTouchPos),
					                            new Vector2i(touchEvent.Pos));
					}
					else
					{
						this.state = STATE.IDLE;
					}
				}
			}
            base.receiveTouchInput(touchEvent);
        }
		
		/// <summary>
		/// Subscribes to the child's size, position and show events so ScrollSize tracks the child
		/// later, then recomputes right away.
		/// </summary>
		public override bool addSubWindow(cuiWindow window)
		{
			if(window != null)
			{
				base.addSubWindow(window);
				window.OnSizeEvent += onChildResize;
				window.OnPosEvent += onChildResize;
				window.onWindowShowEvent += onChildShow;
				
				
				//always update the scrollsize
				this.onChildResize(window);
				
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Unsubscribes the same three handlers before recomputing, so a removed window no longer
		/// changes this ScrollSize.
		/// </summary>
		public override bool removeSubWindow(cuiWindow window)
		{
			if(window != null)
			{
				base.removeSubWindow(window);
				window.OnSizeEvent -= onChildResize;
				window.OnPosEvent -= onChildResize;
				window.onWindowShowEvent -= onChildShow;

				
				//always update the scrollsize
				this.onChildResize(window);
				
				return true;
			}
			return false;
		}

		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes();
			attributes.Add(cuiFactory.makeScrollSizeAttr(ScrollSize));
			attributes.Add(cuiFactory.makeScrollPosAttr(ScrollPos));
			attributes.Add(cuiFactory.makeAutoScrollSizeAttr(AutoScrollSize));
			attributes.Add(cuiFactory.makeAttr("EnableScrollingMomentum", EnableScrollingMomentum));
			attributes.Add(cuiFactory.makeAttr("AutoScrollSizeRecursive", AutoScrollSizeRecursive));
			return attributes;
		}

		/// <summary>
		/// Attributes are applied in list order. ScrollPos is clamped against the ScrollSize
		/// current at that moment, and turning AutoScrollSize on recomputes ScrollSize, which
		/// overrides a loaded value.
		/// </summary>
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			cuiAttributePair attr = null;
			for(int i = 0; i < attributes.Count; i++)
			{
				attr = attributes[i];
				switch(attr.Key)
				{
				case "ScrollSize":
					ScrollSize = cuiFactory.parseSize(attr.Value);
					break;
				case "ScrollPos":
					ScrollPos = cuiFactory.parsePos(attr.Value);
					break;
				case "AutoScrollSize":
					AutoScrollSize = cuiFactory.parseBool(attr.Value);
					break;
				case "AutoScrollSizeRecursive":
					AutoScrollSizeRecursive = cuiFactory.parseBool(attr.Value);
					break;
				case "EnableScrollingMomentum":
					EnableScrollingMomentum = cuiFactory.parseBool(attr.Value);
					break;
				}
			}
		}
	}
}
