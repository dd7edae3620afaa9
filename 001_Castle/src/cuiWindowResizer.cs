/*
 * Moves a textured window, with animation, between its normal place and an enlarged, centred view
 * on its window manager's top window, and back again. Three overlay buttons created as children of
 * the target drive this: an enlarge button, a full-area enlarge button that hides the first while
 * hovered, and a reduce button. ResizerState runs from NORMAL to ENLARGE while growing, to LARGE
 * once the animation ends, to REDUCE while shrinking, and then back to NORMAL. The original
 * parent, position, screen position and size are captured when leaving NORMAL and restored by
 * onReduceDone.
 */
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	/// <summary>
	/// This assists UI elements to resize windows, usually from normal to full-screen state and back.
	/// This is a non-windowed object.
	/// 
	/// Note that this class does not destroy items. The cuiWindowResizer should be owned/held/destroyed
	/// by the owner of the target UI elements, or some containing object.
	/// </summary>
	public class cuiWindowResizer : cuiObject
	{
		protected enum ResizerState
		{
			NORMAL,
			ENLARGE,
			LARGE,
			REDUCE
		}

		//current state of the Resizer
		protected ResizerState state;

		//target window being resized.
		protected cuiTexturedWindow targetWindow;

			//saved original values of target (to be used when reducing):
			protected cuiWindow originalParent;
			/// <summary>
			/// Screen position before enlarging; the enlarge animation starts here, converted to
			/// top-window coordinates.
			/// </summary>
			protected Vector2i originalScreenPos;
			protected Vector2i originalPos;
			protected Vector2i originalSize;

		/// <summary>
		/// Set only by the FullSize setter and never cleared here; once set, gotoEnlarge stops
		/// using the native size.
		/// </summary>
		protected bool useCustomFullsize;
		protected Vector2i fullSize;

		//sub-window elements:
		protected cuiButton enlargeButton;
		protected cuiButton enlargeFullButton;
		protected cuiButton reduceButton;

			//window animation object:
			private cuiWindowAnimation resizeAnim;

		/// <summary>
		/// Buttons are created only for a non-null target, so makeResizer and every other method
		/// need a target. Each button starts at the target's full size, and only enlargeButton
		/// starts visible.
		/// </summary>
		protected cuiWindowResizer(cuiTexturedWindow target)
		{
			targetWindow = target;
		
			if (targetWindow != null)
			{
					enlargeButton = cuiButton.makeButton(targetWindow, "", "");
					enlargeButton.Size = (target.Size);
					enlargeButton.Pos = new Vector2i(0,0);
					enlargeButton.onClickDelegate += onEnlarge;
					enlargeButton.Show = true;
						
					//enlargeFullButton Used for enlarge only.
					//has an invisible enlargeButton to overlap and disable enlargeButton on hover
					//so that the reduce button can take over.
					enlargeFullButton = cuiButton.makeButton(targetWindow, "", "");
					enlargeFullButton.Size = (target.Size);
					enlargeFullButton.onClickDelegate += onEnlarge;

					enlargeFullButton.Show = false;
						
					reduceButton = cuiButton.makeButton(targetWindow, "", "Button.Reduce");
					reduceButton.Size = (target.Size);
					reduceButton.Pos = new Vector2i(0,0);
					reduceButton.onClickDelegate += onReduce;
					reduceButton.Show = false;
					// Normal and hover textures are cleared here; makeResizer may set a Normal
					// icon afterwards.
					reduceButton.setTexture(cuiButton.ButtonState.Normal, null);
					reduceButton.setTexture(cuiButton.ButtonState.Hover, null);
			}
		}


		public static cuiWindowResizer makeResizer(cuiTexturedWindow target, string enlargePath, string reducePath, dtManager dtMgr)
		{
			cuiWindowResizer wr = new cuiWindowResizer(target);
			if (enlargePath != "")
			{
				wr.enlargeButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, enlargePath, ""));
				wr.enlargeButton.getTexture(cuiButton.ButtonState.Normal).Size = new Vector2i(75,25);
				// Places the 75-wide icon near the top right of the rendered area: with target
				// width 400 and render width 380, x is 400 - (10 + 74) = 316 and y is 1.
				wr.enlargeButton.getTexture(cuiButton.ButtonState.Normal).Pos = new Vector2i(wr.targetWindow.Size.x - ( (wr.targetWindow.Size.x - wr.targetWindow.getRenderSize().x)/2 + wr.enlargeButton.getTexture(cuiButton.ButtonState.Normal).Size.x - 1), 1);
				wr.enlargeFullButton.setTexture(cuiButton.ButtonState.Hover, cuiTexturedWindow.makeTexturedWindow(null, enlargePath, ""));
				wr.enlargeFullButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(.98f, .98f);
			}
			// Hooked to both hover and exit, so enlargeButton is hidden exactly while the full
			// button is hovered.
			wr.enlargeFullButton.onExitHoverDelegate += wr.OnFullButtonHover;
			wr.enlargeFullButton.onHoverDelegate += wr.OnFullButtonHover;

			if (reducePath != "")
			{
				wr.reduceButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, reducePath, ""));
				wr.reduceButton.getTexture(cuiButton.ButtonState.Normal).Size = new Vector2i(75,25);
				wr.reduceButton.getTexture(cuiButton.ButtonState.Normal).Pos = new Vector2i(wr.targetWindow.Size.x - wr.reduceButton.Size.x - 1, 1);
			}

				wr.enlargeFullButton.Font = dtMgr.getFont("Button.White");
				wr.enlargeButton.Font = dtMgr.getFont("Button.White");
				wr.reduceButton.Font = dtMgr.getFont("Button.White");
			
			return wr;
		}

		protected void OnFullButtonHover(cuiButton sender)
		{
			if (enlargeFullButton.State == cuiButton.ButtonState.Hover)
			{
				enlargeButton.Show = false;
			}
			else
			{
				enlargeButton.Show = true;	
			}
		}

		public void onLargeDone(cuiWindow animationTarget)
		{
			reduceButton.Show = true;
			reduceButton.Size = animationTarget.Size;
			state = ResizerState.LARGE; //ENLARGE does not indicate completed state.
		}

		protected void onEnlarge(cuiButton sender)
		{
			gotoEnlarge();
		}

		public void gotoEnlarge()
		{
			//parent must be set first, prior to enlarging,
			//in case need to use target's cuiWindowManager (which does not exist if not rooted to a window)
			if (state == ResizerState.NORMAL)
				originalParent = targetWindow.Parent;
			if (state == ResizerState.NORMAL)
			{
			originalPos = targetWindow.Pos;
			originalScreenPos = targetWindow.getScreenPos();
			originalSize = targetWindow.Size;
			}

			// Without a custom size, the target's native size is re-read on every enlarge.
			if (!useCustomFullsize)
				fullSize = targetWindow.getNativeSize();


			state = ResizerState.ENLARGE;

			cuiWindow topWindow = targetWindow.WindowManager.getTopWindow();
				targetWindow.Parent = topWindow;
				// Keeps the window visually in place after reparenting: screen (120,80) under a
				// top window at (20,10) gives pos (100,70).
				targetWindow.Pos = originalScreenPos - targetWindow.WindowManager.getTopWindow().getScreenPos();

				resizeAnim = new cuiWindowAnimation(targetWindow);
				resizeAnim.addKey(new cuiWindowAnimation.AnimationKey(0, true, originalScreenPos - targetWindow.WindowManager.getTopWindow().getScreenPos(), originalSize, cuiWindowAnimation.AnimationKey.MODE.NONE));
				// Key 0 is the current rectangle, and key 1 is fullSize placed by
				// cuiSizer.getCenterOnParent within the top window; onLargeDone fires at the end.
				resizeAnim.addKey(new cuiWindowAnimation.AnimationKey(1f, true, cuiSizer.getCenterOnParent(topWindow.Size, fullSize), fullSize, cuiWindowAnimation.AnimationKey.MODE.NONE));
				resizeAnim.OnAnimationEnd += onLargeDone;
				resizeAnim.play("");
				reduceButton.sizeRelativeToParent(1,1);
				if (reduceButton.getTexture(cuiButton.ButtonState.Normal) != null)
				{
					// Pins the icon 1 pixel from the right edge: width 800 and an icon width of 75
					// give x 724.
					reduceButton.getTexture(cuiButton.ButtonState.Normal).Pos = new Vector2i(targetWindow.Size.x - reduceButton.getTexture(cuiButton.ButtonState.Normal).Size.x - 1, 1);
				}

				enlargeButton.Show = false;
				enlargeFullButton.Show = false;
		}

		protected void onReduce(cuiButton sender)
		{
				gotoReduce();
		}

		public void gotoReduce()
		{
			// Acts only once enlarging has finished, so clicks during either animation are
			// ignored.
			if (state == ResizerState.LARGE)
			{
			state = ResizerState.REDUCE;
			resizeAnim = new cuiWindowAnimation(targetWindow);
			resizeAnim.addKey(new cuiWindowAnimation.AnimationKey(0, true, targetWindow.Pos, fullSize, cuiWindowAnimation.AnimationKey.MODE.NONE));
			resizeAnim.addKey(new cuiWindowAnimation.AnimationKey(1f, true, originalParent.getScreenPos() + originalPos, originalSize, cuiWindowAnimation.AnimationKey.MODE.NONE));
			resizeAnim.OnAnimationEnd += onReduceDone;

				resizeAnim.play("");

			reduceButton.Show = false;
			}
		}

		public void jumpToReduce()
		{
			if (resizeAnim != null)
			{
				resizeAnim.stop("");
			}
			// originalParent is set only by gotoEnlarge, so a resizer that was never enlarged is
			// left untouched apart from stopping any animation.
			if (originalParent != null)
			{
				onReduceDone(targetWindow);
			}
		}

		public void onReduceDone(cuiWindow animationTarget)
		{
			enlargeButton.Show = true;
			// enlargeFullButton stays hidden from construction until the first reduce completes,
			// and from then on it is shown in NORMAL.
			enlargeFullButton.Show = true;
			targetWindow.Size = originalSize;
			enlargeButton.Size = originalSize;
			targetWindow.Pos = originalPos;
			targetWindow.Parent = originalParent;
			enlargeFullButton.Parent = targetWindow;

			state = ResizerState.NORMAL;
			reduceButton.Show = false;
		}

		public Vector2i FullSize
		{
			set
			{
				fullSize = value;
				useCustomFullsize = true;
			}
		}

		public void disable(bool makeDisabled)
		{
			if (makeDisabled)
			{
				// Detaching the buttons removes them from the target; re-enabling reattaches all
				// three, whatever their Show flags.
				enlargeButton.Parent = null;
				enlargeFullButton.Parent = null;
				reduceButton.Parent = null;
			}
			else
			{
				enlargeButton.Parent = targetWindow;
				enlargeFullButton.Parent = targetWindow;
				reduceButton.Parent = targetWindow;
			}
		}
	}
}
