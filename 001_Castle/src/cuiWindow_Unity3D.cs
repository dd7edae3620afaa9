using System;
using UnityEngine;

using Castle.Units;


namespace Castle
{
	/// <summary>
	/// Window whose changes to position, size, rotation, depth, name, visibility, parent and window
	/// manager are forwarded to its own anchor, which draws it.
	/// </summary>
	public class cuiWindow_Unity3D : cuiWindow, cuiAnchoredWindow
	{
		protected cuiWindowAnchor_Unity3DOrtho anchor;

		/// <summary>
		/// The anchor is made here, so it exists for every instance built through this constructor.
		/// </summary>
		protected cuiWindow_Unity3D(cuiWindow parent, string name) : base(parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
		}

		public static cuiWindow_Unity3D makeWindow_Unity3D(cuiWindow parent, string name = "")
		{
			var window = new cuiWindow_Unity3D(parent, name);
			return window;
		}

		protected override void drawThis ()
		{

		}

		#region AnchoredWindow
		/// <summary>
		/// Null when the parent does not implement cuiAnchoredWindow, so the anchor chain stops at
		/// such a parent.
		/// </summary>
		public cuiAnchoredWindow Parent	{	get {	if(parent is cuiAnchoredWindow){return (cuiAnchoredWindow) parent;} return null;	}		}
		public cuiWindowAnchor Anchor	{	get {	return anchor;															}		}
		public cuiWindow getWindow		()	{	return this;		}
		#endregion

		#region cuiViewport
		public override Type getUnityType()
		{
			return typeof(cuiWindow);
		}
		#endregion

		#region cuiWindow_Unity3D_Overrides

		/** Destroy - U3DAnchor does the opengl cleanup */
		protected override void destroyThis()
		{
			// Base cleanup runs first and the anchor is destroyed after it.
			base.destroyThis();
			anchor.destroyAnchor();
		}

		/** Main window overrides. */

		protected override bool setRotation(float newRot)
		{
			// The anchor hears of a rotation only when the base reports a real change.
			bool changed = base.setRotation(newRot);
			if(changed && anchor != null)
			{
				anchor.RotChange(this);
			}
			return changed;
		}

		/** Just invalidate the LocalCoords and UV by calling base.
		 * the anchor has its own VBO to check updateVBO if its valid.
		 */
		protected override bool updateWindowPos()
		{
			// only if we changed
			if(base.updateWindowPos())
			{
				// Anchor is told only when base reports the position changed; the return value
				// passes that result on.
				if(anchor != null)
					anchor.PosChange(this);
				return true;
			}
			return false;
		}
		
		/** Just invalidate the LocalCoords and UV by calling base.
		 * the anchor has its own VBO to check updateVBO if its valid.
		 */
		protected override bool updateWindowSize()
		{
			// only if we changed
			if(base.updateWindowSize())
			{
				// Same rule as position: no size message to the anchor unless base changed the
				// size.
				if(anchor != null)
					anchor.SizeChange(this);
				return true;
			}
			return false;
		}
		

		protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
		{
			base.handle_OnWindowManagerChange(windowManager);
			if(anchor != null) anchor.WindowManagerChange(this);
		}


		/** Anchor is not processed just collected and the list is
		 * namaged delibertly outside of this hierarchical calling.
		 */
		protected override void sendOnWindowOrderChange()
		{
			base.sendOnWindowOrderChange();
			// The anchor only records the new depth here; nothing is rebuilt inside this call.
			if(anchor != null) anchor.DepthChange(this);
		}

		/**
		 * anchor references a cuiViewport as its window manager.
		 * to handle this correctly, for now the anchor takes three
		 * messages then can rebuild - or a window manager could
		 * be in charge of rebuilding windows and only the anchor
		 * triggered with messages.
		 */
		public override cuiWindowManager WindowManager
		{
			get
			{
				return base.WindowManager;
			}
			set
			{
				base.WindowManager = value;
				// Sent after base stores the value, so the anchor reads the new manager through
				// this window.
				if(anchor != null) anchor.WindowManagerChange(this);
			}
		}

		public override string Name
		{
			get	
			{
				return base.Name;
			}
			set
			{
				base.Name = value;
				if(anchor != null) anchor.NameChange(this);
			}
		}

		public override bool WindowShow
		{
			get
			{
				return base.WindowShow;
			}
			set
			{
				// The anchor is given the resulting WindowShow value, not the raw value, so it
				// sweeps children with the stored state.
				base.WindowShow = value;
				// we also need to rec the shows to let the anchor sweep downward specific children
				if(anchor != null)
					anchor.updateWindowActiveRec(WindowShow);
			}
		}

		public override bool Show
		{
			get
			{
				return base.Show;
			}
			set
			{
				// Setting the same value is a no-op, so neither base nor the anchor is told.
				var changed = !(show == value);
				if (changed)
				{
					base.Show = value;
					// we also need to rec the shows to let the anchor sweep downward specific children
					if(anchor != null)
						anchor.ShowChange(this , show);
				}
			}
		}

		protected override void handle_OnParentChange(cuiWindow self)
		{
			base.handle_OnParentChange(self);
			if(anchor != null)	anchor.ParentChange(self);
		}

		public override Castle.Units.Vector2i ChildScreenOffset 
		{
			set
			{
				base.ChildScreenOffset = value;
				// No null check on anchor here, unlike the other overrides.
				anchor.PosChange(this);
			}
			get
			{
				return base.ChildScreenOffset;
			}
		}



		#endregion
	}
}
