/*
 * Aligns a window to another window, Source, instead of to its parent, working in screen
 * coordinates. calculatePosition starts from Source's ScreenPos and adds an alignment term and an
 * absolute or size-relative offset on each axis; apply then writes the result onto Target and
 * restores Target's earlier coordinate mode. Subscriptions to Source's screen-position and size
 * events call apply again whenever Source moves or resizes, and each alignment or offset setter
 * also applies at once. fallacy keeps apply from nesting, and the settings are saved and restored
 * as key/value pairs.
 */
using Castle.Units;
using Castle.Generics;
using UnityEngine;

namespace Castle
{
	public class cuiStylerAnchorTo : cuiStyler_Sourced, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
	{
		public cuiStylerAnchorTo()
		{}
		
		public cuiStylerAnchorTo(cuiStylerAnchorTo anchor)
			: base(anchor)
		{
			Horizontal = anchor.Horizontal;
			Vertical = anchor.Vertical;
			
			useRelativeOffset = anchor.useRelativeOffset;
			offset = anchor.offset;
			relativeOffset = anchor.relativeOffset;
		}

		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			bool returnMe = false;

			newRegion = new WindowRegion(region);
			
			// Only the position is computed; Size passes through unchanged.
			returnMe |= calculatePosition(window, region, out newRegion);
			
			return returnMe;
		}
		

		/// <summary>
		/// Sets the point to be aligned.
		/// </summary>
		/// <returns><c>true</c> if this instance set loc the specified loc; otherwise, <c>false</c>.</returns>
		/// <param name="region">Region.</param>
		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			
			// Without a source, the region is returned as given and no change is reported.
			if (Source == null) {
				return false;
			}
			newRegion.PositionCoordinates = cuiWindow.Coordinates.Screen;
			// On each aligned axis, the result starts at Source's screen position and the
			// alignment terms below are added to it.
			newRegion.ScreenPos = new Vector2i(Source.ScreenPos);
			
			if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
				newRegion.ScreenPos.x += getAppliableOffset(region).x;
			} else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
				// CENTER centres the region over Source: Source at x 100 and 300 wide, with a
				// region 100 wide and an offset of 0, gives 100 + (300-100)/2 = 200.
				newRegion.ScreenPos.x += (Source.Size.x - region.Size.x) / 2 + getAppliableOffset(region).x;
			} else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
				// RIGHT sets the region's right edge at Source's right edge, less the offset: 100
				// + 300 - 100 - 10 = 290 for an offset of 10.
				newRegion.ScreenPos.x += Source.Size.x - region.Size.x  - getAppliableOffset(region).x;
			} else if (Horizontal == Defines.AlignmentHorizontal.NONE) {
				// NONE restores the region's own screen coordinate, overwriting the Source value
				// set above.
				newRegion.ScreenPos.x = region.ScreenPos.x;
			}
			
			if (Vertical == Defines.AlignmentVertical.TOP) {
				newRegion.ScreenPos.y +=  getAppliableOffset(region).y;
			} else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
				newRegion.ScreenPos.y +=  (Source.Size.y - region.Size.y) / 2 + getAppliableOffset(region).y;
			} else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
				newRegion.ScreenPos.y +=  Source.Size.y - region.Size.y - getAppliableOffset(region).y;
			} else if (Vertical == Defines.AlignmentVertical.NONE) {
				newRegion.ScreenPos.y = region.ScreenPos.y;
			}

			// A change is reported only when the window has a parent, so a parentless window is
			// never moved by this styler.
			if (region.ScreenPos != newRegion.ScreenPos && window.Parent != null) {
				newRegion.calculatePositionFromWindow(window);
				return true;
			}
			return false;
		}
		public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion (region);
			return calculatePosition (window, region, out newRegion);
		}


		public override void apply()
		{
			// Skips when the window would anchor to itself, when either end or the manager is
			// missing, or while an apply is already running.
			if (fallacy || Target == null || Source == null || Target == Source || Target.WindowManager == null) {
				return;
			}
			fallacy = true;

			WindowRegion targetRegion = Target.WindowRegion;
			WindowRegion newRegion;
			if (calculatePosition (Target, targetRegion, out newRegion)) {
				newRegion.applyToWindow (Target);
				// The region is applied in screen coordinates, then Target's coordinate mode is
				// set back to the mode the region had before.
				Target.PositionCoordinates = targetRegion.PositionCoordinates;
			}
			
			fallacy = false;
		}
		
		/// <summary>
		/// Gets or sets the horizontal.
		/// </summary>
		/// <value>The horizontal.</value>
		public Defines.AlignmentHorizontal Horizontal
		{
			set { 
				horizontal = value;
				apply ();
			}
			get { return horizontal; }
		}
		private Defines.AlignmentHorizontal horizontal = Defines.AlignmentHorizontal.NONE;
		
		/// <summary>
		/// Gets or sets the vertical.
		/// </summary>
		/// <value>The vertical.</value>
		public Defines.AlignmentVertical Vertical
		{
			set { 
				vertical = value; 
				apply ();
			}
			get { return vertical; }
		}
		private Defines.AlignmentVertical vertical = Defines.AlignmentVertical.NONE;
		
		
		
		/// <summary>
		/// Gets or sets the offset.
		/// </summary>
		/// <value>The offset.</value>
		public Vector2i Offset
		{
			set { 
				offset = value; 
				useRelativeOffset = false;
				apply ();
			}
			get { return offset; }
		}
		private bool useRelativeOffset = false;
		private Vector2i offset = Vector2i.zero;
		
		/// <summary>
		/// Gets or sets the relative offset.
		/// </summary>
		/// <value>The relative offset.</value>
		public Vector2f RelativeOffset
		{
			set { 
				relativeOffset = value; 
				useRelativeOffset = true;
				apply ();
			}
			get { return relativeOffset; }
		}
		private Vector2f relativeOffset = Vector2f.zero;
		
		
		/// <summary>
		/// Marks an apply in progress; apply returns at once while it is set.
		/// </summary>
		private bool fallacy = false;


		protected Vector2i getAppliableOffset(WindowRegion region)
		{
			if (useRelativeOffset) {
				// For a region 80 wide and 30 high, RelativeOffset (0.5,0) gives the products
				// (40,0).
				return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
			}
			return offset;
		}

		protected override void addSourceEvents (cuiWindow win)
		{
			// Moving or resizing Source re-runs apply, which keeps Target attached to it.
			win.OnScreenPosEvent += targetEvent;
			win.OnSizeEvent += targetEvent;
		}
		
		protected override void removeSourceEvents (cuiWindow win)
		{
			win.OnScreenPosEvent -= targetEvent;
			win.OnSizeEvent -= targetEvent;
		}
		
		/// <summary>
		/// Two overloads let one handler name serve both an event that passes a window and one that
		/// passes a position; both simply re-apply.
		/// </summary>
		protected void targetEvent (cuiWindow sender)
		{
			apply ();
		}
		
		protected void targetEvent (Vector2i pos)
		{
			apply ();
		}

		public override System.Collections.Generic.List<cuiAttributePair> getSerialAttributes ()
		{
			System.Collections.Generic.List<cuiAttributePair> attrList = base.getSerialAttributes ();
			attrList.Add (new cuiAttributePair ("Horizontal", Horizontal.ToString ()));
			attrList.Add (new cuiAttributePair ("Vertical", Vertical.ToString ()));
			
			// An absolute offset is saved only when it is non-zero; otherwise the relative offset
			// is saved, even when zero.
			if (!useRelativeOffset && (offset.x != 0 || offset.y != 0)) {
				attrList.Add (cuiFactory.makeAttr ("Offset", offset));
			} else {
				attrList.Add(cuiFactory.makeAttr ("RelativeOffset", relativeOffset));
			}
			
			return attrList;
		}
		
		public override void setSerialAttributes (System.Collections.Generic.List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			base.setSerialAttributes (attrList, relativeTo);
			foreach (cuiAttributePair attr in attrList) {
				switch(attr.Key) {
				case "Horizontal": 
					try {
						// Names must match the enum's case exactly here; otherwise the value is
						// read as the enum's integer.
						Horizontal = (Defines.AlignmentHorizontal) System.Enum.Parse(typeof(Defines.AlignmentHorizontal), attr.Value);
					} catch(System.Exception e){
						Horizontal = (Defines.AlignmentHorizontal) int.Parse (attr.Value);
					}
					break;
				case "Vertical":
					try {
						Vertical = (Defines.AlignmentVertical) System.Enum.Parse(typeof(Defines.AlignmentVertical), attr.Value);
					} catch(System.Exception e){
						Vertical = (Defines.AlignmentVertical) int.Parse (attr.Value);
					}
					break;
				case "Offset":
					Offset = cuiFactory.parseVector2i (attr.Value);
					break;
				case "RelativeOffset":
					RelativeOffset = cuiFactory.parseVector2f (attr.Value);
					break;
				default: break;
				}
			}

			// One last apply after all attributes are read, in addition to the ones each setter
			// made.
			apply ();
		}
	}
}
