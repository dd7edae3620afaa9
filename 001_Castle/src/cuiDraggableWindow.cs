/*
 * A button the user can drag across the screen with mouse button 0 while the application is
 * playing and the window is not locked. A press inside the window starts a drag and fires
 * OnWindowDrag. Later held-button events move the window, and a release or up event ends the drag
 * and fires OnWindowDrop with that event. The locked flag stops dragging and is saved in window
 * data.
 */
using Castle;
using Castle.Units;
using Castle.Generics;
using System.Collections.Generic;
using UnityEngine;

/** This is a sample window, went implemented in unity its used as the draggable window prefab
*/
namespace Castle
{
    public class cuiDraggableWindow : cuiButton_Unity
    {
        public ObservableEvent<cuiDraggableWindow> OnWindowDrag = new ObservableEvent<cuiDraggableWindow>();
        public ObservableEvent<cuiDraggableWindow,cuiMouseEvent> OnWindowDrop = new ObservableEvent<cuiDraggableWindow,cuiMouseEvent>();

        protected cuiDraggableWindow(cuiWindow parent, string name) : base(parent, name) {
        }

        #region Factory Methods
        /// <summary>
        /// Makes the draggable window.
        /// </summary>
        /// <returns> Unity3D based implementation of draggable Window. </returns>
        /// <param name="parent">Parent.</param>
        public static cuiDraggableWindow makeDraggableWindow(cuiWindow parent)
        {
            cuiDraggableWindow ret = null;
            // NULL builds a plain instance and UNITY3D builds the Unity3D subclass. Any other
            // implementation setting returns null.
            if(Defines.UseCastleImpl==Defines.CastleImplementation.NULL)
            {
                ret = new cuiDraggableWindow(parent, string.Empty);
            }else if(Defines.UseCastleImpl==Defines.CastleImplementation.UNITY3D)
            {
                ret = cuiDraggableWindow_Unity3D.makeDraggableWindow_Unity3D(parent, string.Empty);
            }
            return ret;
        }

        public static cuiDraggableWindow makeDraggableWindow(cuiWindow parent, string name)
        {
            cuiDraggableWindow ret = null;
            if(Defines.UseCastleImpl==Defines.CastleImplementation.NULL)
            {
                ret = new cuiDraggableWindow(parent, name);
            }else if(Defines.UseCastleImpl==Defines.CastleImplementation.UNITY3D)
            {
                ret = cuiDraggableWindow_Unity3D.makeDraggableWindow_Unity3D(parent, name);
            }
            return ret;
        }
        #endregion
        protected bool startDrag;
        /// <summary>
        /// offset is set on press and added to the mouse position on each move while dragging.
        /// </summary>
        private Vector2i start, offset;
        /// <summary>
        /// Writing this field directly skips the drag cancel that the locked setter performs.
        /// </summary>
        public bool _locked;
        #region Methods
        /// <summary>
        /// Only draggable if the editor is playing.
        /// </summary>
        /// <param name="mouseEvent">Mouse event.</param>
        protected override void receiveMouseInput(cuiMouseEvent mouseEvent){
            // In edit mode, or while locked, no dragging happens, but the event still reaches the
            // base button below.
            if (UnityEngine.Application.isPlaying && !locked)
            {
                if (!mouseEvent.Used){
                    // Once a drag has started, events are handled even after the pointer leaves
                    // the window, so a fast move does not lose the window.
                    if(containsScreenPos(mouseEvent.Pos)||startDrag){
                        // Movement is checked before PRESS, so the press event only starts the
                        // drag. With a Size of (200,100), divided per component, the offset is
                        // (-100,-50), and a mouse at (500,300) puts ScreenPos at (400,250).
                        if (startDrag&&mouseEvent.isButton (0, cuiMouseEvent.MouseState.DOWN)) {
                            ScreenPos = mouseEvent.Pos+offset;
                        }
                        if (mouseEvent.isButton (0, cuiMouseEvent.MouseState.PRESS)) {
                            start = ScreenPos;
                            offset = Size/-2;
                            startDrag = true;
                            OnWindowDrag.fire(this);
                        }
                    }
                }
                // This end check also runs for events another window has already used, so a
                // release consumed elsewhere still ends the drag.
                if(startDrag){
                    if (mouseEvent.isButton (0, cuiMouseEvent.MouseState.RELEASE)||mouseEvent.isButton (0, cuiMouseEvent.MouseState.UP)) {
                        startDrag = false;
                        OnWindowDrop.fire(this,mouseEvent);
                    }
                }
            }
            // The event is always forwarded, so button behaviour keeps working while dragging or
            // locked.
            base.receiveMouseInput(mouseEvent);
        }
        #endregion

        #region Fields and PropertyValues
        /// <summary>
		/// Sets a value indicating whether this instance is locked from dragging.
		/// </summary>
		/// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
		public bool locked{
			get{return _locked;}
			set{
				_locked = value;
				// Locking in the middle of a drag ends it without firing OnWindowDrop.
				if(_locked){
					startDrag = false;
					start = ScreenPos;
					offset = Size/-2;
				}
			}
		}
        #endregion

        #region cuiDataWindow
        #region cuiDataWindow Interface
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> ret = base.getWindowDataAttributes();
            ret.Add(cuiFactory.makeAttr("locked", locked));
            return ret;
        }
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair currPair = null;
            for(int i = 0; i < attributes.Count;i++){
                currPair = attributes [i];
                switch (currPair.Key) {
                    case "locked":
                        // bool.Parse accepts True or False in any letter case and throws on any
                        // other text.
                        locked = bool.Parse(currPair.value);
                        break;
                    default:
                        break;
                }
                
            }

        }
	#endregion
        #endregion
    }
}
