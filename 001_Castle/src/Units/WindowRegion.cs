/*
 * Keeps a window's position and size in several forms at once: parent-local pixels (Pos, Size),
 * fractions of the parent, absolute screen pixels and fractions of the screen. PositionCoordinates
 * and SizeCoordinates name which form is the source of truth. The calculate methods read the
 * parent's size and screen position and the total screen size from the window, its parent, the
 * manager's viewport or Screen, then rebuild every other form from the source. The convert methods
 * change which form is the source, recomputing fractions when a per-dimension mode is involved.
 * applyToWindow runs both calculations and then hands the region to the window.
 */
using UnityEngine;

namespace Castle.Units
{
	public class WindowRegion {
		/// <summary>
		/// Pos is the pixel offset inside the parent and ScreenPos the absolute pixel position.
		/// There is no separate screen size field, so Size is the pixel size in both frames.
		/// </summary>
		public Vector2i Pos, ScreenPos, Size;
		/// <summary>
		/// Relative values are fractions of the parent, and ScreenRelative values are fractions of
		/// the total screen or viewport.
		/// </summary>
		public Vector2f RelativePos, ScreenRelativePos, RelativeSize, ScreenRelativeSize;
		/// <summary>
		/// The calculate and convert methods refill these caches from whichever window was passed
		/// most recently. parentScreenPos is only written when that window has a parent, so for a
		/// root window it keeps its previous value, which starts at (0,0).
		/// </summary>
		private Vector2i parentScreenPos = new Vector2i();
		private Vector2i parentSize = new Vector2i();
		private Vector2i totalScreenSize = new Vector2i();
		
		/// <summary>
		/// These select which stored form the calculate methods treat as authoritative. Every other
		/// form is overwritten from that one.
		/// </summary>
		public cuiWindow.Coordinates PositionCoordinates;
		public cuiWindow.Coordinates SizeCoordinates;
		
		
		/// <summary>
		/// All values are zero, with position LocalRelative and size ScreenRelative. Applying this
		/// region gives a zero-size window at the parent's origin.
		/// </summary>
		public WindowRegion() {
			Pos = new Vector2i(0,0);
			ScreenPos = new Vector2i(0,0);
			RelativePos = new Vector2f(0f,0f);
			ScreenRelativePos = new Vector2f(0f,0f);
			Size = new Vector2i(0,0);
			RelativeSize = new Vector2f(0f,0f);
			ScreenRelativeSize = new Vector2f(0f,0f);
			PositionCoordinates = cuiWindow.Coordinates.LocalRelative;
			SizeCoordinates = cuiWindow.Coordinates.ScreenRelative;
		}
		public WindowRegion(cuiWindow window) {
			Pos = window.Pos;
			RelativePos = window.RelativePos;
			Size = window.Size;
			RelativeSize = window.RelativeSize;
			
			ScreenPos = window.ScreenPos;
			ScreenRelativePos = window.ScreenRelativePos;
			ScreenRelativeSize = window.ScreenRelativeSize;
			
			PositionCoordinates = window.PositionCoordinates;
			SizeCoordinates = window.SizeCoordinates;
		}
		/// <summary>
		/// Uses pos as both the local and the screen position, as if the parent sat at the screen
		/// origin. Both modes are Local, so the next calculate call recomputes the fractions and
		/// ScreenPos from the pixels.
		/// </summary>
		public WindowRegion(Vector2i pos, Vector2i size, Vector2f relativePos, Vector2f relativeSize) {
			Pos = pos;
			RelativePos = relativePos;
			ScreenPos = pos;
			ScreenRelativePos = relativePos;
			Size = size;
			RelativeSize = relativeSize;
			ScreenRelativeSize = relativeSize;
			
			PositionCoordinates = cuiWindow.Coordinates.Local;
			SizeCoordinates = cuiWindow.Coordinates.Local;
		}
		/// <summary>
		/// Both modes are Local, so the pixel values win on the next calculation. The given screen
		/// values will be replaced by ones derived from Pos.
		/// </summary>
		public WindowRegion(Vector2i pos, Vector2i size, Vector2f relativePos, Vector2f relativeSize, Vector2i screenPos, Vector2f screenRelativePos, Vector2f screenRelativeSize) {
			Pos = pos;
			RelativePos = relativePos;
			ScreenPos = screenPos;
			ScreenRelativePos = screenRelativePos;
			Size = size;
			RelativeSize = relativeSize;
			ScreenRelativeSize = screenRelativeSize;
			
			PositionCoordinates = cuiWindow.Coordinates.Local;
			SizeCoordinates = cuiWindow.Coordinates.Local;
		}
		/// <summary>
		/// Pixel constructor. The fractions start at zero and both modes are Local, so a later
		/// calculate call fills them in from the pixels.
		/// </summary>
		public WindowRegion(int x, int y, int width, int height) {
			Pos.x = x;
			Pos.y = y;
			ScreenPos.x = x;
			ScreenPos.y = y;
			ScreenRelativePos.x = 0f;
			ScreenRelativePos.y = 0f;
			RelativePos.x = 0f;
			RelativePos.y = 0f;
			
			
			Size.x = width;
			Size.y = height;
			RelativeSize.x = 0f;
			RelativeSize.y = 0f;
			ScreenRelativeSize.x = 0f;
			ScreenRelativeSize.y = 0f;
			
			PositionCoordinates = cuiWindow.Coordinates.Local;
			SizeCoordinates = cuiWindow.Coordinates.Local;
		}
		/// <summary>
		/// Stores the arguments as fractions and also truncates them into the pixel fields, so 0.5
		/// becomes 0 until recalculated. Both modes are LocalRelative, so width 0.5 in an 800-pixel
		/// parent later gives Size.x 400.
		/// </summary>
		public WindowRegion(float x, float y, float width, float height) {
			Pos.x = (int)x;
			Pos.y = (int)y;
			ScreenPos.x = (int)x;
			ScreenPos.y = (int)y;
			RelativePos.x = x;
			RelativePos.y = y;
			ScreenRelativePos.x = x;
			ScreenRelativePos.y = y;
			
			Size.x = (int)width;
			Size.y = (int)height;
			RelativeSize.x = width;
			RelativeSize.y = height;
			ScreenRelativeSize.x = width;
			ScreenRelativeSize.y = height;
			
			PositionCoordinates = cuiWindow.Coordinates.LocalRelative;
			SizeCoordinates = cuiWindow.Coordinates.LocalRelative;
		}
		
		
		public WindowRegion(WindowRegion copy) {
			Pos = copy.Pos;
			RelativePos = copy.RelativePos;
			ScreenPos = copy.ScreenPos;
			ScreenRelativePos = copy.ScreenRelativePos;
			Size = copy.Size;
			RelativeSize = copy.RelativeSize;
			ScreenRelativeSize = copy.ScreenRelativeSize;
			
			PositionCoordinates = copy.PositionCoordinates;
			SizeCoordinates = copy.SizeCoordinates;
		}
		/// <summary>
		/// Writes every component into this region's existing vectors and copies both coordinate
		/// modes. The cached parent values are not copied.
		/// </summary>
		public void shallowCopy(WindowRegion copy) {
			Pos.x = copy.Pos.x;
			RelativePos.x = copy.RelativePos.x;
			ScreenPos.x = copy.ScreenPos.x;
			ScreenRelativePos.x = copy.ScreenRelativePos.x;
			Size.x = copy.Size.x;
			RelativeSize.x = copy.RelativeSize.x;
			ScreenRelativeSize.x = copy.ScreenRelativeSize.x;
			
			Pos.y = copy.Pos.y;
			RelativePos.y = copy.RelativePos.y;
			ScreenPos.y = copy.ScreenPos.y;
			ScreenRelativePos.y = copy.ScreenRelativePos.y;
			Size.y = copy.Size.y;
			RelativeSize.y = copy.RelativeSize.y;
			ScreenRelativeSize.y = copy.ScreenRelativeSize.y;
			
			PositionCoordinates = copy.PositionCoordinates;
			SizeCoordinates = copy.SizeCoordinates;
		}
		
		
		/// <summary>
		/// Position and size use separate inputs, so their order does not affect results. Both must
		/// finish before the window receives the region, or it would get stale derived values.
		/// </summary>
		public void applyToWindow(cuiWindow window) {
			calculatePositionFromWindow(window);
			calculateSizeFromWindow(window);
			window.setWindowRegion(this);
		}
		
		
		/// <summary>
		/// Switching the mode first makes the current value in that mode's source field
		/// authoritative. For example, passing Screen treats the existing ScreenPos as truth.
		/// </summary>
		public void calculatePositionFromWindow(cuiWindow window, cuiWindow.Coordinates positionCoordinates) {
			PositionCoordinates = positionCoordinates;
			calculatePositionFromWindow(window);
		}
		/// <summary>
		/// The parent size comes from the parent window, else the manager's viewport, else the full
		/// Unity screen. If any divisor below is zero, the float division gives infinity or NaN
		/// instead of throwing.
		/// </summary>
		public void calculatePositionFromWindow(cuiWindow window) {
			//Set Parent Values
			if(window.Parent != null) {
				parentSize = window.Parent.Size;
				parentScreenPos = window.Parent.ScreenPos;
				// Children other than the parent's background window are shifted by the parent's
				// ChildScreenOffset in screen space.
				if(!window.Parent.isBackground(window)) {
					parentScreenPos += window.Parent.ChildScreenOffset;
				}
			}else if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
				parentSize = window.WindowManager.Viewport.ScreenSize;
			}else {
				parentSize = new Vector2i(Screen.width, Screen.height);
			}
			
			// Without a viewport, the total falls back to parentSize, which is the parent's size
			// rather than the screen's when a parent exists.
			if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
				totalScreenSize = window.WindowManager.Viewport.ScreenSize;
			}else {
				totalScreenSize = parentSize;
			}

			// The pixel offset is authoritative. With parent (800,600) at screen (100,50) and Pos
			// (200,150), RelativePos is (0.25,0.25) and ScreenPos is (300,200). A 1600x1200 total
			// then gives ScreenRelativePos (0.1875,0.1667).
			if(PositionCoordinates == cuiWindow.Coordinates.Local) {
				RelativePos = new Vector2f((float)Pos.x / (float)parentSize.x, (float)Pos.y / (float)parentSize.y);
				ScreenPos = Pos + parentScreenPos;
				ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.x, (float)ScreenPos.y / (float)totalScreenSize.y);
			}else if(PositionCoordinates == cuiWindow.Coordinates.LocalRelative) {
				// Position floors the result: RelativePos (0.333,0.5) in an 800x600 parent gives
				// Pos (266,300).
				Pos = new Vector2i( Mathf.FloorToInt((float)parentSize.x * RelativePos.x), Mathf.FloorToInt((float)parentSize.y * RelativePos.y));
				ScreenPos = Pos + parentScreenPos;
				ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.x, (float)ScreenPos.y / (float)totalScreenSize.y);
			}else if(PositionCoordinates == cuiWindow.Coordinates.LocalRelative_Width) {
				// Both axes scale by the parent's width so spacing keeps its aspect. RelativePos
				// (0.1,0.1) in 800x600 gives Pos (80,80), not (80,60).
				Pos = new Vector2i( Mathf.FloorToInt((float)parentSize.x * RelativePos.x), Mathf.FloorToInt((float)parentSize.x * RelativePos.y));
				ScreenPos = Pos + parentScreenPos;
				ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.x, (float)ScreenPos.y / (float)totalScreenSize.x);
			}else if(PositionCoordinates == cuiWindow.Coordinates.LocalRelative_Height) {
				// Both axes scale by the parent's height. RelativePos (0.1,0.1) in 800x600 gives
				// Pos (60,60).
				Pos = new Vector2i( Mathf.FloorToInt((float)parentSize.y * RelativePos.x), Mathf.FloorToInt((float)parentSize.y * RelativePos.y));
				ScreenPos = Pos + parentScreenPos;
				ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.y, (float)ScreenPos.y / (float)totalScreenSize.y);
			}else if(PositionCoordinates == cuiWindow.Coordinates.Screen) {
				// The absolute pixel position is authoritative, and the local offset is recovered
				// by subtracting the parent's screen position.
				Pos = ScreenPos - parentScreenPos;
				RelativePos = new Vector2f((float)Pos.x / (float)parentSize.x, (float)Pos.y / (float)parentSize.y);
				ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.x, (float)ScreenPos.y / (float)totalScreenSize.y);
			}else if(PositionCoordinates == cuiWindow.Coordinates.ScreenRelative) {
				// The screen fraction is turned into pixels by Vector2i's constructor, and the
				// local values are then derived from it.
				ScreenPos = new Vector2i(totalScreenSize * ScreenRelativePos);
				Pos = ScreenPos - parentScreenPos;
				RelativePos = new Vector2f((float)Pos.x / (float)parentSize.x, (float)Pos.y / (float)parentSize.y);
			}else if(PositionCoordinates == cuiWindow.Coordinates.ScreenRelative_Width) {
				// Both axes scale by the total screen width, so (0.1,0.1) on 1600x1200 gives
				// screen pixels near (160,160).
				ScreenPos = new Vector2i( totalScreenSize.x * ScreenRelativePos.x, totalScreenSize.x * ScreenRelativePos.y);
				Pos = ScreenPos - parentScreenPos;
				RelativePos = new Vector2f((float)Pos.x / (float)parentSize.x, (float)Pos.y / (float)parentSize.x);
			}else if(PositionCoordinates == cuiWindow.Coordinates.ScreenRelative_Height) {
				ScreenPos = new Vector2i( totalScreenSize.y * ScreenRelativePos.x, totalScreenSize.y * ScreenRelativePos.y);
				Pos = ScreenPos - parentScreenPos;
				RelativePos = new Vector2f((float)Pos.x / (float)parentSize.y, (float)Pos.y / (float)parentSize.y);
			}
		}
		public void calculateSizeFromWindow(cuiWindow window, cuiWindow.Coordinates usingSizeCoordinates) {
			SizeCoordinates = usingSizeCoordinates;
			calculateSizeFromWindow(window);
		}
		/// <summary>
		/// Mirrors the position calculation but ignores parent screen position and offset. Pixel
		/// sizes use CeilToInt, so a nonzero fraction never collapses to zero: 0.001 of 800 gives
		/// 0.8, which becomes 1 pixel. There is no Screen branch, so in Screen mode no field
		/// changes.
		/// </summary>
		public void calculateSizeFromWindow(cuiWindow window) {
			//Set Parent Values
			if(window.Parent != null) {
				parentSize = window.Parent.Size;
			}else if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
				parentSize = window.WindowManager.Viewport.ScreenSize;
			}else {
				parentSize = new Vector2i(Screen.width, Screen.height);
			}
			
			if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
				totalScreenSize = window.WindowManager.Viewport.ScreenSize;
			}else {
				totalScreenSize = parentSize;
			}
			
			// Pixel size is authoritative, and both fractions come from it. Size 400 in an
			// 800-pixel parent on a 1600-pixel screen gives 0.5 and 0.25.
			if(SizeCoordinates == cuiWindow.Coordinates.Local) {
				RelativeSize = new Vector2f((float)Size.x / (float)parentSize.x, (float)Size.y / (float)parentSize.y);
				ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.x, (float)Size.y / (float)totalScreenSize.y);
			}else if(SizeCoordinates == cuiWindow.Coordinates.LocalRelative) {
				// With RelativeSize (0.5,0.25) in 800x600, Size becomes (400,150).
				Size = new Vector2i( Mathf.CeilToInt((float)parentSize.x * RelativeSize.x), Mathf.CeilToInt((float)parentSize.y * RelativeSize.y));
				ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.x, (float)Size.y / (float)totalScreenSize.y);
			}else if(SizeCoordinates == cuiWindow.Coordinates.LocalRelative_Width) {
				// Height is also a fraction of the parent's width, so (0.5,0.5) in 800x600 gives a
				// 400x400 square.
				Size = new Vector2i( Mathf.CeilToInt((float)parentSize.x * RelativeSize.x), Mathf.CeilToInt((float)parentSize.x * RelativeSize.y));
				ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.x, (float)Size.y / (float)totalScreenSize.x);
			}else if(SizeCoordinates == cuiWindow.Coordinates.LocalRelative_Height) {
				Size = new Vector2i( Mathf.CeilToInt((float)parentSize.y * RelativeSize.x), Mathf.CeilToInt((float)parentSize.y * RelativeSize.y));
				ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.y, (float)Size.y / (float)totalScreenSize.y);
			}else if(SizeCoordinates == cuiWindow.Coordinates.ScreenRelative) {
				// The screen fraction is authoritative. The pixel size is taken from the total
				// screen and then re-expressed against the parent.
				Size = new Vector2i( Mathf.CeilToInt((float)totalScreenSize.x * ScreenRelativeSize.x), Mathf.CeilToInt((float)totalScreenSize.y * ScreenRelativeSize.y));				
				RelativeSize = new Vector2f((float)Size.x / (float)parentSize.x, (float)Size.y / (float)parentSize.y);
			}else if(SizeCoordinates == cuiWindow.Coordinates.ScreenRelative_Width) {
				Size = new Vector2i( Mathf.CeilToInt((float)totalScreenSize.x * ScreenRelativeSize.x), Mathf.CeilToInt((float)totalScreenSize.x * ScreenRelativeSize.y));				
				RelativeSize = new Vector2f((float)Size.x / (float)parentSize.x, (float)Size.y / (float)parentSize.x);
			}else if(SizeCoordinates == cuiWindow.Coordinates.ScreenRelative_Height) {
				Size = new Vector2i( Mathf.CeilToInt((float)totalScreenSize.y * ScreenRelativeSize.x), Mathf.CeilToInt((float)totalScreenSize.y * ScreenRelativeSize.y));				
				RelativeSize = new Vector2f((float)Size.x / (float)parentSize.y, (float)Size.y / (float)parentSize.y);
			}
			
		}
		
		/// <summary>
		/// True for the four modes that scale both axes by a single dimension. Only these change
		/// what a stored fraction means.
		/// </summary>
		protected static bool IsRelativeByDimension(cuiWindow.Coordinates coord) {
			return coord == cuiWindow.Coordinates.ScreenRelative_Width || coord == cuiWindow.Coordinates.ScreenRelative_Height ||
					coord == cuiWindow.Coordinates.LocalRelative_Width || coord == cuiWindow.Coordinates.LocalRelative_Height;
		}
		/// <summary>
		/// Fractions are only rebuilt when the old or new mode is per-dimension. Between the other
		/// modes the existing per-axis fractions already fit, so only the label changes. Pos and
		/// ScreenPos must be current, for example from an earlier calculate call.
		/// </summary>
		public void convertPositionTo(cuiWindow window, cuiWindow.Coordinates newPositionCoordinates) {
			if(IsRelativeByDimension(newPositionCoordinates) || IsRelativeByDimension(PositionCoordinates)) {
				//Set Parent Values
				if(window.Parent != null) {
					parentSize = window.Parent.Size;
				}else if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
					parentSize = window.WindowManager.Viewport.ScreenSize;
				}else {
					parentSize = new Vector2i(Screen.width, Screen.height);
				}
				
				if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
					totalScreenSize = window.WindowManager.Viewport.ScreenSize;
				}else {
					totalScreenSize = parentSize;
				}
				
				// Rebuilds per-axis fractions from the current pixels. Pos (80,60) in 800x600
				// gives RelativePos (0.1,0.1).
				if(newPositionCoordinates == cuiWindow.Coordinates.ScreenRelative || newPositionCoordinates == cuiWindow.Coordinates.LocalRelative || newPositionCoordinates == cuiWindow.Coordinates.Local) {
					RelativePos = new Vector2f((float)Pos.x / (float)parentSize.x, (float)Pos.y / (float)parentSize.y);
					ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.x, (float)ScreenPos.y / (float)totalScreenSize.y);
				}else if(newPositionCoordinates == cuiWindow.Coordinates.ScreenRelative_Width || newPositionCoordinates == cuiWindow.Coordinates.LocalRelative_Width) {
					RelativePos = new Vector2f((float)Pos.x / (float)parentSize.x, (float)Pos.y / (float)parentSize.x);
					ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.x, (float)ScreenPos.y / (float)totalScreenSize.x);
				}else if(newPositionCoordinates == cuiWindow.Coordinates.ScreenRelative_Height || newPositionCoordinates == cuiWindow.Coordinates.LocalRelative_Height) {
					RelativePos = new Vector2f((float)Pos.x / (float)parentSize.y, (float)Pos.y / (float)parentSize.y);
					ScreenRelativePos = new Vector2f((float)ScreenPos.x / (float)totalScreenSize.y, (float)ScreenPos.y / (float)totalScreenSize.y);
				}
			}
			
			// The mode is set even when no branch above recomputed anything, for example when
			// converting to Screen.
			PositionCoordinates = newPositionCoordinates;
		}
		/// <summary>
		/// Same rules as convertPositionTo, applied to Size and its fractions.
		/// </summary>
		public void convertSizeTo(cuiWindow window, cuiWindow.Coordinates newSizeCoordinates) {
			if(IsRelativeByDimension(newSizeCoordinates) || IsRelativeByDimension(SizeCoordinates)) {
				//Set Parent Values
				if(window.Parent != null) {
					parentSize = window.Parent.Size;
				}else if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
					parentSize = window.WindowManager.Viewport.ScreenSize;
				}else {
					parentSize = new Vector2i(Screen.width, Screen.height);
				}
				
				if(window.WindowManager!=null && window.WindowManager.getViewport()!=null) {
					totalScreenSize = window.WindowManager.Viewport.ScreenSize;
				}else {
					totalScreenSize = parentSize;
				}
				
				if(newSizeCoordinates == cuiWindow.Coordinates.ScreenRelative || newSizeCoordinates == cuiWindow.Coordinates.LocalRelative || newSizeCoordinates == cuiWindow.Coordinates.Local) {
					RelativeSize = new Vector2f((float)Size.x / (float)parentSize.x, (float)Size.y / (float)parentSize.y);
					ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.x, (float)Size.y / (float)totalScreenSize.y);
				}else if(newSizeCoordinates == cuiWindow.Coordinates.ScreenRelative_Width || newSizeCoordinates == cuiWindow.Coordinates.LocalRelative_Width) {
					RelativeSize = new Vector2f((float)Size.x / (float)parentSize.x, (float)Size.y / (float)parentSize.x);
					ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.x, (float)Size.y / (float)totalScreenSize.x);
				}else if(newSizeCoordinates == cuiWindow.Coordinates.ScreenRelative_Height || newSizeCoordinates == cuiWindow.Coordinates.LocalRelative_Height) {
					RelativeSize = new Vector2f((float)Size.x / (float)parentSize.y, (float)Size.y / (float)parentSize.y);
					ScreenRelativeSize = new Vector2f((float)Size.x / (float)totalScreenSize.y, (float)Size.y / (float)totalScreenSize.y);
				}
			}
			
			SizeCoordinates = newSizeCoordinates;
		}
		
		/// <summary>
		/// The text lists the seven vectors on two lines. The coordinate modes and cached parent
		/// values are not included.
		/// </summary>
		public string ToString() {
			return string.Format("Pos:{0} RelativePos:{1} ScreenPos:{2} ScreenRelativePos:{3} \n Size:{4} RelativeSize:{5} ScreenRelativeSize:{6}", Pos.ToString(), RelativePos.ToString(), ScreenPos.ToString(), ScreenRelativePos.ToString(), Size.ToString(), RelativeSize.ToString(), ScreenRelativeSize.ToString());
		}
		
	}
}
