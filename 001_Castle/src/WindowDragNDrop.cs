using UnityEngine;
using Castle.Units;
namespace Castle {
    /// <summary>
    /// This class is designed to allow a 
    /// "Drag and Drop" function on windows when 
    /// they provide the OnMouseEvent event handler.
    /// It should be used in concert with some kind 
    /// of specific cuiButton object. 
    /// By setting the callback function correctly, 
    /// the windows will update their position to match 
    /// the current position of the mouse. 
    /// 
    /// The system has onStart, onMove, and onStop
    /// callbacks. validateStop allows a validation event to be set
    /// such that if the move is invalid (dropping a label 
    /// in the trash instead of on another label to swap, 
    /// because that label has a validation response) the 
    /// label snaps back to its original position.
    /// </summary>

    public class WindowDragNDrop {
        
        //two windows are required to allow
        // one to be dragged against another
        private cuiWindow moveWindow;
        private cuiButton button;
        private cuiWindow boundingWindow;
        private bool useEdge;
        private Vector2f ButtonSize;
        private bool disable;
        private bool lockX;
        private bool lockY;

        public bool Disable {
            get { return disable; }
            set { disable = value;}
        }

        public bool LockX {
            get { return lockX; }
            // Changing a lock re-snapshots the current position, so the axis stays pinned where
            // the window is now rather than where the last drag began.
            set { originalPos = moveWindow.Pos; originalRelativePos = moveWindow.RelativePos; lockX = value; }
        }
        public bool LockY {
            get { return lockY; }
            set { originalPos = moveWindow.Pos; originalRelativePos = moveWindow.RelativePos; lockY = value; }
        }
        public cuiWindow TargetWindow {
            get { return moveWindow; }
        }
        
        public cuiButton Button {
            get { return button; }
        }

        //make a drag and drop button
        public WindowDragNDrop(cuiButton source) {
            // With this constructor the button is itself the window being dragged.
            moveWindow = (cuiWindow)source;
            button = source;
            ButtonSize = source.RelativeSize;
            // Only the click is subscribed here; the move and release handlers are attached per
            // press in onClick.
            button.onClickDelegate += onClick;
            
        }
        
        //make a drag and drop with a target for moving
        // some other window
        public WindowDragNDrop(cuiWindow target, cuiButton source) {
            moveWindow = target;
            button = source;
            button.onClickDelegate += onClick;

        }
        
        //make a drag and drop kept inside a bounding window
        public WindowDragNDrop(cuiButton source, cuiWindow boundingWindow, bool useEdge) {
            moveWindow = source;
            button = source;
            this.boundingWindow = boundingWindow;
            this.useEdge = useEdge;
            button.onClickDelegate += onClick;
        }
        
        //delegates for the 'drag and drop' 
        // call contexts
        public event Defines.BasicDelegate onStart;
        public event Defines.BasicValidateDelegate validateStop;
        public event Defines.BasicDelegate onMove;
        public event Defines.BasicDelegate onStop;
        
        private Vector2i originalPos;
        private Vector2f originalRelativePos;
        private Vector2i prevMouse;
        private Vector2f relPrevMouse;
        public Vector2i OriginalPos { get { return originalPos; } }
        public Vector2i PrevMouse { get { return prevMouse; } }
        
        //handle the drag click start
        protected void onClick(cuiButton button) {
            // A disabled drag ignores the press completely, so no move or release handlers are
            // attached.
            if(Disable) { return; }
            // These subscriptions last one press; onRelease removes all three, on button release
            // or pointer exit.
            if (button.WindowManager != null) button.WindowManager.OnMouseEvent += _onMove;
            button.onReleaseDelegate += onRelease;
            button.onExitDelegate += onRelease;
            // A zero prevMouse marks the first move event of a drag, which only records the
            // pointer and does not shift the window.
            prevMouse = new Vector2i(0,0);
            originalPos = moveWindow.Pos;
            originalRelativePos = moveWindow.RelativePos;

            //do a onStart callback
            if(onStart != null) { onStart(this); }
        }
        
        //handle the drag over event
        protected void _onMove(cuiMouseEvent ev) {
            if(Disable) { return; }

            Vector2i pos = ev.Pos;
            // Converts the pixel pointer position to relative units using the viewport resolution
            // scaled by fixed factors. For example, x = 640 at width 1280 gives 640 / (1280 *
            // 0.6536) ≈ 0.765.
            Vector2f relPos = new Vector2f(ev.Pos.x / (moveWindow.WindowManager.getViewport().Resolution.x * 0.6536f), ev.Pos.y / (moveWindow.WindowManager.getViewport().Resolution.y * 0.77976f));

            //shift the base window by the amount of mouse move
            // so the title is alined to the mouse position
            if(prevMouse.x != 0 && prevMouse.y != 0) {
                if(moveWindow.UseRelativePos && boundingWindow == null) {
                    // Relative mode adds the relative pointer delta since the previous event.
                    moveWindow.RelativePos = moveWindow.RelativePos + relPos + 
                        -1 * relPrevMouse;
                        
                    // Clamps to x in [0, 0.7510] and y in [0, 0.8910] before the locks are
                    // applied.
                    if(moveWindow.RelativePos.x <= 0.0f) {
                        
                        moveWindow.RelativePos = new Vector2f(0.0f, moveWindow.RelativePos.y);            
                    }
                    if(moveWindow.RelativePos.x >= (0.7510f)) {
                        
                        
                        moveWindow.RelativePos = new Vector2f(0.7510f, moveWindow.RelativePos.y);            
                    }
                    if(moveWindow.RelativePos.y <= 0.0f) {
                        moveWindow.RelativePos = new Vector2f(moveWindow.RelativePos.x, 0.0f            );            
                    }
                    if(moveWindow.RelativePos.y >= (0.8910f)) {
                        moveWindow.RelativePos = new Vector2f(moveWindow.RelativePos.x, 0.8910f            );            
                    }

                    // Locks run after clamping, so a locked axis always returns to its snapshot
                    // value even if that is outside the clamp range.
                    if(lockX) { moveWindow.RelativePos = new Vector2f(originalRelativePos.x, moveWindow.RelativePos.y); }
                    if(lockY) { moveWindow.RelativePos = new Vector2f(moveWindow.RelativePos.x, originalRelativePos.y); }
                }
                else if(boundingWindow != null) {
                    float newX, newY;
                    // Each axis moves only while the pointer is inside the bounding window. With
                    // useEdge the area is inset by half the moved window's size on each side.
                    // Otherwise that axis keeps its current screen position.
                    newX = (ev.Pos.x >= boundingWindow.ScreenPos.x + (useEdge == false ? 0 : (moveWindow.Size.x / 2))) ? 
                          ((ev.Pos.x <= boundingWindow.ScreenPos.x  + boundingWindow.Size.x - (useEdge == false ? 0 : (moveWindow.Size.x / 2))) ? 
                              moveWindow.ScreenPos.x + ev.Pos.x + -1 * prevMouse.x : moveWindow.ScreenPos.x) : moveWindow.ScreenPos.x;

                    newY = (ev.Pos.y >= boundingWindow.ScreenPos.y + (useEdge == false ? 0 : (moveWindow.Size.y / 2))) ? 
                          ((ev.Pos.y <= boundingWindow.ScreenPos.y  + boundingWindow.Size.y - (useEdge == false ? 0 : (moveWindow.Size.y / 2))) ? 
                              moveWindow.ScreenPos.y + ev.Pos.y + -1 * prevMouse.y : moveWindow.ScreenPos.y) : moveWindow.ScreenPos.y;

                    moveWindow.ScreenPos = new Vector2i(newX, newY);
                    if(lockX) { moveWindow.Pos = new Vector2i(originalPos.x, moveWindow.Pos.y); }
                    if(lockY) { moveWindow.Pos = new Vector2i(moveWindow.Pos.x, originalPos.y); }

                    // Then keeps the window's centre within the bounding window's size in Pos
                    // coordinates. The centre may reach the edge, so up to half the window can
                    // hang outside.
                    if(moveWindow.Pos.x + (moveWindow.Size.x / 2) < 0) { moveWindow.Pos = new Vector2i(-(moveWindow.Size.x/2), moveWindow.Pos.y); }
                    if(moveWindow.Pos.x + (moveWindow.Size.x / 2) > boundingWindow.Size.x) { moveWindow.Pos = new Vector2i(boundingWindow.Size.x - (moveWindow.Size.x/2), moveWindow.Pos.y); }
                    if(moveWindow.Pos.y + (moveWindow.Size.y / 2) < 0) { moveWindow.Pos = new Vector2i(moveWindow.Pos.x, -(moveWindow.Size.y/2)); }
                    if(moveWindow.Pos.y + (moveWindow.Size.y / 2) > boundingWindow.Size.y) { moveWindow.Pos = new Vector2i(moveWindow.Pos.x, boundingWindow.Size.y - (moveWindow.Size.y/2)); }
                }
                else {
                    // Unbounded pixel mode moves by the raw pointer delta.
                    moveWindow.Pos = moveWindow.Pos + ev.Pos + -1 * prevMouse;
                    if(lockX) { moveWindow.Pos = new Vector2i(originalPos.x, moveWindow.Pos.y); }
                    if(lockY) { moveWindow.Pos = new Vector2i(moveWindow.Pos.x, originalPos.y); }
                }
                
            }
            // Stored after moving so the next event computes the delta from this one.
            prevMouse = pos;
            relPrevMouse = relPos;

            //if there are callbacks for onMove context
            if(onMove != null) { onMove(this); }
        }

        //handle the drag released event
        protected void onRelease(cuiButton button) {
            // Handlers are removed before the Disable check so a drag disabled mid-way still stops
            // listening.
            if (button.WindowManager != null) button.WindowManager.OnMouseEvent -= _onMove;
            button.onReleaseDelegate -= onRelease;
            button.onExitDelegate -= onRelease;

            if(Disable) { return; }

            //call the Validation callback
            // if the result is not valid
            // then revert the button position completely
            if(validateStop != null && validateStop(this) == false) {
                if(moveWindow.UseRelativePos == true) {
                    moveWindow.RelativePos = originalRelativePos;
                }
                else {
                    moveWindow.Pos = originalPos;
                }
            }
            if(onStop != null) { onStop(this); }
        }

    }
}
