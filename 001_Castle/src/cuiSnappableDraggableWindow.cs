/*
 * Extends a draggable window so that, when dropped, it snaps onto the first shown target in
 * snapWindows that overlaps it or any of its direct subwindows, and otherwise returns to its
 * stored original region. Snapping moves the window so its AnchorPos point lands on the target's
 * center. It records the target in SnappedTo and fires OnWindowSnap with the target, or with null
 * on reset. The original region is captured by setStartPose, which runs at the end of
 * setWindowDataAttributes once size and position are loaded.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Castle;
using Castle.Units;
using Castle.Generics;
using Color = UnityEngine.Color;

using System.Linq;

namespace Castle
{
    public class cuiSnappableDraggableWindow : cuiDraggableWindow
    {
        protected cuiSnappableDraggableWindow(cuiWindow parent, string name)
            : base(parent, name)
        {
            OnWindowDrop += findSnapPoint;
        }

        public static cuiSnappableDraggableWindow makeSnappableDraggableWindow(cuiWindow parent)        {
            cuiSnappableDraggableWindow win = null;
            if (Defines.UseCastleImpl == Defines.CastleImplementation.CAST_CUI) {
                win = new cuiSnappableDraggableWindow(parent, string.Empty);
            } else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D) {
                win = cuiSnappableDraggableWindow_Unity3D.makeSnappableDraggableWindow_Unity3D(parent, string.Empty);
            }
            return win;
		}

		public static cuiSnappableDraggableWindow makeSnappableDraggableWindow(cuiWindow parent, string name)
		{
			cuiSnappableDraggableWindow win = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.CAST_CUI)
			{
				win = new cuiSnappableDraggableWindow(parent, name);
			}
			else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				win = cuiSnappableDraggableWindow_Unity3D.makeSnappableDraggableWindow_Unity3D(parent, name);
			}
			return win;
		}
		
		public delegate void SnapWindowDelegate(cuiSnappableDraggableWindow sender, cuiWindow snapTo);
		
		public List<cuiWindow> snapWindows = new List<cuiWindow>();
		public List<string> SnapWindows
		{
			// Exposes the targets as their names for serialization.
			get {return snapWindows.Select(x => x.Name).ToList();}
			set
			{
			}
		}
		
		private cuiWindow snappedTo = null;
		public cuiWindow SnappedTo
		{
			get{return snappedTo;}
			set{snappedTo = value;}
		}
		public WindowRegion origWindowRegion;
		[XmlIgnore]
		public ObservableEvent<cuiSnappableDraggableWindow, cuiWindow> OnWindowSnap = new ObservableEvent<cuiSnappableDraggableWindow, cuiWindow>();
		
		/// <summary>
		/// Places onto the target without firing OnWindowSnap; a drop target may still receive its
		/// own OnSnap.
		/// </summary>
		public void setSnapPos(cuiWindow win)
		{
			place(win, false);
		}
		
		public void setStartPose()
		{
			origWindowRegion = WindowRegion;
		}
		
		private bool placed = false;
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
		{
			// Only while the application is playing and the window is unlocked, a new press on a
			// placed window clears placed as the next drag begins.
			if(UnityEngine.Application.isPlaying && !locked && !mouseEvent.Used)
			{
				if(containsScreenPos(mouseEvent.Pos) || startDrag)
				{
					if(placed && mouseEvent.isButton(cuiMouseEvent.MouseButton.BUTTON0, cuiMouseEvent.MouseState.PRESS))
					{
						placed = false;
					}
				}
			}
			
			base.receiveMouseInput(mouseEvent);
		}
		
		protected void findSnapPoint(cuiDraggableWindow sender, cuiMouseEvent mouseEvent)
		{
			findSnapPoint(mouseEvent.Pos);
		}
		
		protected void findSnapPoint(Vector2i inputPos)
		{
			// Targets are tried in list order, so earlier entries win when several overlap.
			for(int j = 0; j < snapWindows.Count; j++)
			{
				if(snapWindows[j].WindowShow && snapWindows[j].isWindowOverlap(this))
				{
					place(snapWindows[j]);
					return;
				}
				for(int i = 0; i < SubWindows.Count; i++)
				{
					if(snapWindows[j].WindowShow && snapWindows[j].isWindowOverlap(SubWindows[i]))
					{
						place(snapWindows[j]);
						return;
					}
				}
			}
			reset();
		}
		
		//The place here is inside the widget, where this should "snap" or clamp the widget to this coordinate.
		public event Defines.BasicWindowDelegate OnAnchorEvent;
		/// <summary>
		/// A fraction of this window's own size; the default (0.5,0.5) is its center.
		/// </summary>
		private Vector2f anchorPos = new Vector2f(0.5f,0.5f);
		public Vector2f AnchorPos
		{
			get{return anchorPos;}
			set
			{
				if(anchorPos != value)
				{
					UnityEngine.Debug.Log("set anchorPos");
					anchorPos = value;
					if(OnAnchorEvent != null)
					{
						OnAnchorEvent(this);
					}
				}
			}
		}
		
		private void place(cuiWindow snap, bool sendEvent = true)
		{
			
			// Example: Size (100,60) with anchor (0.5,0.5) gives (50,30). A target at (200,100) of
			// size (40,40) gives a half size of (20,20), so ScreenPos = (200,100) - (30,10) =
			// (170,90), and both centers fall at (220,120).
			ScreenPos = snap.ScreenPos - (((Vector2i)(Size * AnchorPos)) - snap.Size/2);
			this.placed = true;
			snappedTo = snap;
			
			// The test compares exact runtime types, so only windows whose type is exactly
			// cuiDropWindow, and that are unlocked, get OnSnap.
			if((snappedTo.GetType() == typeof(cuiDropWindow)) &&
			   !((cuiDropWindow)snappedTo).locked)
			{
				((cuiDropWindow)snappedTo).OnSnap.fire((cuiDropWindow)snappedTo, this);
			}
			
			if(sendEvent)
			{
				OnWindowSnap.fire(this, snap);
			}
		}
		
		public void reset()
		{
			// Restores the region captured by setStartPose and fires OnWindowSnap with a null
			// target so listeners see the unsnap.
			this.setWindowRegion(origWindowRegion);
			snappedTo=null;
			placed = false;
			OnWindowSnap.fire(this, null);
		}
		
		public override List<cuiAttributePair> getWindowDataAttributes()
		{ 
			List<cuiAttributePair> attributes = base.getWindowDataAttributes();
			attributes.Add(cuiFactory.makeListAttr("SnapPos", SnapWindows));
			attributes.Add(cuiFactory.makeAttr("AnchorPos", AnchorPos));
			return attributes;
		}
		
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			cuiAttributePair attr = null;
			for(int i = 0; i < attributes.Count; i++)
			{
				attr = attributes[i];
				switch(attr.Key)
				{
				case "SnapPos":
					SnapWindows = cuiFactory.parseStringList(attr.value);
					break;
				case "AnchorPos":
					AnchorPos = cuiFactory.parseVector2f(attr.value);
					break;
				}
			}
			//all members have been defined by now, the original pos and size
			//should be stored and used to reset this window
			setStartPose();
		}
	}
}
