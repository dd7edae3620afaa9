/*
 * Positions a window inside its parent by horizontal and vertical alignment plus an absolute or
 * size-relative offset, serving as one styler for region, position and size. calculatePosition
 * returns a copy of the region in local coordinates, and apply writes its Pos to Target only when
 * it differs. Each alignment or offset setter calls apply at once, and fallacy blocks nested calls
 * to apply while one is running. apply also needs targetParent, which addTargetEvents records from
 * the target's parent, so a target that had no parent at that time is never moved.
 * getSerialAttributes and setSerialAttributes save and restore the settings as key/value pairs.
 */
using Castle.Units;
using Castle.Generics;

namespace Castle
{
	public class cuiStylerAnchor : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler
	{
		public cuiStylerAnchor()
		{}
		
		public cuiStylerAnchor(cuiStylerAnchor anchor)
			: base(anchor)
		{
			Horizontal = anchor.Horizontal;
			Vertical = anchor.Vertical;
			
			useRelativeOffset = anchor.useRelativeOffset;
			offset = anchor.offset;
			relativeOffset = anchor.relativeOffset;
		}


		/// <summary>
		/// Sets the region to be aligned.
		/// </summary>
		/// <returns><c>true</c> if this instance calculate region the specified window region; otherwise, <c>false</c>.</returns>
		/// <param name="region">Region.</param>
		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			// Region styling reduces to the position calculation below, so Size comes back
			// unchanged.
			return calculatePosition (window,region,out newRegion);
		}
		/// <summary>
		/// Sets the region to be aligned.
		/// </summary>
		/// <returns><c>true</c> if this instance set region the specified window region; otherwise, <c>false</c>.</returns>
		/// <param name="region">Region.</param>
		public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			// Size styling also only repositions; the region's Size is returned as given.
			return calculatePosition (window, region, out newRegion);
		}

		/// <summary>
		/// Sets the point to be aligned.
		/// </summary>
		/// <returns><c>true</c> if this instance set loc the specified loc; otherwise, <c>false</c>.</returns>
		/// <param name="region">Region.</param>
		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			// The result is always expressed in parent-local coordinates, whatever coordinates the
			// incoming region used.
			newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;

				if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
					newRegion.Pos.x = getAppliableOffset(region).x;
				} else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
					if (window.Parent != null) {
						// For example, a parent 200 wide, a region 50 wide and offset 10 give
						// (200-50)/2+10 = 85.
						newRegion.Pos.x = (window.Parent.Size.x - region.Size.x) / 2 + getAppliableOffset (region).x;
					}
				} else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
					if (window.Parent != null) {
						// RIGHT measures the offset inward from the parent's right edge: a parent
						// 200 wide, a region 50 wide and an offset of 10 give 200-50-10 = 140.
						newRegion.Pos.x = window.Parent.Size.x - region.Size.x - getAppliableOffset(region).x;
					} else {
						// With no parent, the right edge is taken as 0, so the region is placed at
						// -Size.x - offset.
						newRegion.Pos.x = -region.Size.x - getAppliableOffset(region).x;
					}
				} else if (Horizontal == Defines.AlignmentHorizontal.NONE) {
					newRegion.Pos.x = region.Pos.x;
				}
				
				if (Vertical == Defines.AlignmentVertical.TOP) {
					newRegion.Pos.y = getAppliableOffset(region).y;
				} else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
					// With no parent, MIDDLE and BOTTOM, like CENTER, keep the Pos copied from the
					// region.
					if (window.Parent != null) {
						newRegion.Pos.y = (window.Parent.Size.y - region.Size.y) / 2 + getAppliableOffset (region).y;
					}
				} else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
					if (window.Parent != null) {
						newRegion.Pos.y = window.Parent.Size.y - region.Size.y - getAppliableOffset(region).y;
					}
				} else if (Vertical == Defines.AlignmentVertical.NONE) {
					newRegion.Pos.y = region.Pos.y;
				}

			// Returns true only when the aligned Pos differs from the input;
			// calculatePositionFromWindow is called on the new region only in that case.
			if (region.Pos != newRegion.Pos) {
				newRegion.calculatePositionFromWindow (window);
				return true;
			}
			return false;
		}


		public override void apply()
		{
			// Nothing happens without a target, a recorded parent or a window manager, or while
			// another apply is already running.
			if (fallacy || Target == null || targetParent == null || Target.WindowManager == null) {
				return;
			}
			fallacy = true;
			
			WindowRegion newRegion;
			
			if (calculatePosition (Target, Target.WindowRegion, out newRegion)) {
				// Only Pos is written back; the rest of the computed region is discarded.
				Target.Pos = newRegion.Pos;
			}
			
			fallacy = false;

		}

		/// <summary>
		/// Gets or sets the horizontal.
		/// </summary>
		/// <value>The horizontal.</value>
		public Defines.AlignmentHorizontal Horizontal
		{
			// Each setter applies at once, so setting both axes repositions the window twice.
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
				// Setting Offset switches to absolute mode and setting RelativeOffset switches to
				// relative mode, so whichever was set last decides.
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
		/// Set for the duration of apply; any call that reaches apply meanwhile returns early.
		/// </summary>
		private bool fallacy = false;
		
		
		/// <summary>
		/// Relative offsets are fractions of the region's own size: a size of (200,40) with
		/// RelativeOffset (0.1,0.5) gives the products (20,20).
		/// </summary>
		protected Vector2i getAppliableOffset(WindowRegion region)
		{
			if (useRelativeOffset) {
				return new Vector2i(region.Size.x * relativeOffset.x, region.Size.y * relativeOffset.y);
			}
			return offset;
		}
		
		/// <summary>
		/// Only addParentEvents sets this; apply does nothing while it is null.
		/// </summary>
		protected cuiWindow targetParent = null;
		
		protected override void removeTargetEvents (cuiWindow target)
		{
			removeParentEvents ();
			base.removeTargetEvents (target);
		}
		
		protected override void addTargetEvents(cuiWindow target)
		{
			// The parent is recorded before the base class adds its own target events.
			addParentEvents(target.Parent);
			
			base.addTargetEvents(target);
		}
		
		protected void addParentEvents(cuiWindow parent)
		{
			// Clearing first means a null parent leaves targetParent null.
			removeParentEvents ();
			
			if (parent != null) {
				targetParent = parent;
			} 
		}
		
		
		protected void removeParentEvents()
		{
			targetParent = null;
		}
		
		protected void targetParentEvent(cuiWindow sender)
		{
			// Re-reads the sender's current parent before re-applying, so the alignment follows a
			// new parent.
			addParentEvents(sender.Parent);
			apply ();
		}

		public override System.Collections.Generic.List<cuiAttributePair> getSerialAttributes ()
		{
			System.Collections.Generic.List<cuiAttributePair> attrList = base.getSerialAttributes ();
			attrList.Add (new cuiAttributePair ("Horizontal", Horizontal.ToString ()));
			attrList.Add (new cuiAttributePair ("Vertical", Vertical.ToString ()));
			
			// Offset is written only when absolute and non-zero; otherwise RelativeOffset is
			// written, even when zero. A zero absolute offset therefore reloads as relative (0,0),
			// which gives the same zero offset.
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
						// Names are matched after upper-casing, so "left" reads as LEFT. Otherwise
						// the value is read as the enum's integer, and only when both attempts
						// fail is an error logged, with the axis left unchanged.
						Horizontal = (Defines.AlignmentHorizontal) System.Enum.Parse(typeof(Defines.AlignmentHorizontal), attr.Value.ToUpper());
					} catch(System.Exception e){
						try {
							Horizontal = (Defines.AlignmentHorizontal) int.Parse (attr.Value);
						} catch(System.Exception e2) {
							UnityEngine.Debug.LogError (" cuiStylerAnchor could not parse value: " + attr.Value + " into integer. Check values for Defines.AlignmentHorizontal. Page Name: " + Name);
						}
					}
					break;
				case "Vertical":
					try {
						Vertical = (Defines.AlignmentVertical) System.Enum.Parse(typeof(Defines.AlignmentVertical), attr.Value.ToUpper());
					} catch(System.Exception e){
						try {
							Vertical = (Defines.AlignmentVertical) int.Parse (attr.Value);
						} catch(System.Exception e2) {
							UnityEngine.Debug.LogError (" cuiStylerAnchor could not parse value: " + attr.Value + " into integer. Check values for Defines.AlignmentVertical Page Name: " + Name);
						}
					}
					break;
				case "Offset":
					// Each setter applies at once, so the window is repositioned once for each
					// recognised attribute as the list is read.
					Offset = cuiFactory.parseVector2i (attr.Value);
					break;
				case "RelativeOffset":
					RelativeOffset = cuiFactory.parseVector2f (attr.Value);
					break;
				default: break;
				}
			}
		}
	}
}
