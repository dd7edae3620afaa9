/*
 * Adds an orthographic anchor to the posable window and keeps it in step with the window. The
 * constructor creates the anchor. Each override first lets the base class apply a change to name,
 * visibility, rotation, position, size, parent, window manager or depth, then reports that change
 * to the anchor. Through Anchor and Parent, the window also acts as a node in a tree of anchored
 * windows.
 */
using System;
using UnityEngine;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public class cuiPosableGameObjectWindow_Unity3D : cuiPosableGameObjectWindow, cuiAnchoredGameObjectWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Created in the constructor with this window as its owner, so it exists before any of the
		/// change notifications below can fire.
		/// </summary>
		protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;
		protected cuiPosableGameObjectWindow_Unity3D (cuiWindow parent, GameObject gameObject, string name = "") : base(parent, gameObject, name)
		{
			anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
		}
		
		// convenience factories
		
		public static cuiPosableGameObjectWindow_Unity3D makePosableGameObjectWindow_Unity3D(cuiWindow parent, string prefabResource, string name = "")
		{
			GameObject gob = null;
			
			cuiPosableGameObjectWindow_Unity3D win = makePosableGameObjectWindow_Unity3D(parent, gob, name);
			return win;
		}
		
		/// <param name="gameObject">
		/// A <see cref="GameObject"/>
		/// </param>
		/// <returns>
		/// A <see cref="cuiPosableGameObjectWindow_Unity3D"/>
		/// </returns>
		public static cuiPosableGameObjectWindow_Unity3D makePosableGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name = "")
		{
			return new cuiPosableGameObjectWindow_Unity3D(parent, gameObject, name);
		}
		
		#region implement interface cuiAnchoredGameObjectWindow
		// implement interface cuiAnchoredGameObjectWindow
		public 	cuiWindowAnchor	Anchor { get {return anchor;} }
		
		
		public cuiWindow getWindow() { return this; }
		public override System.Type getUnityType ()
		{
			return typeof(cuiPosableGameObjectWindow);
		}
		#endregion
		
		#region implement interface cuiAnchoredWindow
		// implement interface cuiAnchoredWindow
		public	cuiAnchoredWindow	Parent
		{
			get
			{
				// A parent that is not a cuiAnchoredWindow is reported as null, so anything
				// walking up the anchored windows stops there.
				if (parent is cuiAnchoredWindow)
				{
					return (cuiAnchoredWindow)parent;
				}
				else
				{
					return null;
				}
			}
		}
		#endregion
		
		#region Credit cuiPool
		protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
		{
			base.handle_OnWindowManagerChange(windowManager);
			if (anchor != null)
				anchor.WindowManagerChange(this);
		}
		protected override void sendOnWindowOrderChange()
		{
			base.sendOnWindowOrderChange();
			if (anchor != null)
				anchor.DepthChange(this);
		}
		#endregion

		#region Properties
		public override string Name
		{
			get { return base.Name; }
			set
			{
				base.Name = value;
				if (anchor != null)
				{
					anchor.NameChange(this);
				}
			}
		}
		/// <summary>
		/// Every assignment is forwarded, even one that leaves the value the same, and the anchor
		/// receives the value read back from the base class.
		/// </summary>
		public override bool WindowShow 
		{ 
			get { return base.WindowShow; }
			set
			{ 
				base.WindowShow = value;
				
				if (anchor != null)
				{
					anchor.updateWindowActiveRec(WindowShow);
				}
			} 
		}
		public override bool Show 
		{ 
			get { return base.Show; }
			set
			{
				// The anchor hears about Show only on a real change, and it receives the stored
				// show field after the base class has updated it.
				bool showChanged = (show != value);
				if (showChanged)
				{
					base.Show = value;
					
					if (anchor != null)
					{
						anchor.ShowChange(this, show);
					}
				}
			} 
		}

		/// <summary>
		/// The anchor is told only when the base class reports that the rotation actually changed,
		/// and that same result is passed back to the caller.
		/// </summary>
		protected override bool setRotation(float newRot)
		{
			bool rotChange = base.setRotation(newRot);	
			if (rotChange)
			{
				if (anchor != null)
					anchor.RotChange(this);
			}
			return rotChange;
		}
		
		/// <summary>
		/// The anchor is notified only when the base class reports a moved window. updateWindowSize
		/// below follows the same pattern for size.
		/// </summary>
		protected override bool updateWindowPos()
		{
			if (base.updateWindowPos())
			{
				if (anchor != null)
				    anchor.PosChange(this);
				return true;
			}
			return false;
		}
		protected override bool updateWindowSize()
		{
			if (base.updateWindowSize())
			{
				if (anchor != null)
				    anchor.SizeChange(this);
				return true;
			}
			return false;
		}
		
		protected override void handle_OnParentChange(cuiWindow self)
		{
			base.handle_OnParentChange(self);
			if (anchor != null)
				anchor.ParentChange(self);
		}

		/// <summary>
		/// Moving the child offset shifts where the window lands on screen, so the anchor receives
		/// a position change.
		/// </summary>
		public override Vector2i ChildScreenOffset
		{
			get { return base.ChildScreenOffset; }
			set
			{
				base.ChildScreenOffset = value;
				anchor.PosChange(this);
			}
		}
		#endregion
	}
}
