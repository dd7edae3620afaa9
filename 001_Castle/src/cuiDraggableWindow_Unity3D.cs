using System;
using Vector2f = Castle.Units.Vector2f;
using Vector2i = Castle.Units.Vector2i;

namespace Castle {
    /**
     * A window that is mouse draggable.
     **/
    public class cuiDraggableWindow_Unity3D : cuiDraggableWindow,
    cuiAnchoredWindow {
        /// <summary>
        /// A mouse-draggable window with its own anchor in the orthographic scene; the anchor is
        /// made in the constructor, so it is set for all handlers below.
        /// </summary>
        protected cuiWindowAnchor_Unity3DOrtho anchor;

        protected cuiDraggableWindow_Unity3D(cuiWindow parent, string name) : base(parent, name) {
            anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }

        public static cuiDraggableWindow_Unity3D makeDraggableWindow_Unity3D(cuiWindow parent, string name = "") {
            cuiDraggableWindow_Unity3D newWindow = new cuiDraggableWindow_Unity3D(parent, name);
            return newWindow;
        }

        /**
         * Manually do not render for the draggable window.
         */
        protected override void drawThis() {
        }

        /**
         * Get the parent anchor.
         */
        public new cuiAnchoredWindow Parent {
            get {
                // Null unless the parent is an anchored window.
                if (parent is cuiAnchoredWindow) {
                    return (cuiAnchoredWindow)parent;
                }

                return null;
            }
        }

        /**
         * Get the anchor assoicated with this window.
         */
        public cuiWindowAnchor Anchor {
            get { return anchor; }
        }

        /**
         * Retrieve the cuiWindow associated with this anchored window.
         */
        public cuiWindow getWindow() {
            return this;
        }

        /// <summary>
        /// The base teardown runs before the anchor is destroyed.
        /// </summary>
        protected override void destroyThis() {
            base.destroyThis();

            anchor.destroyAnchor();
        }

        /**
         * Retrieve the unity type associated with this window.
         */
        public override System.Type getUnityType() {
            return typeof(cuiDraggableWindow);
        }

        /**
         * This method is an event handle that will occur when the window manager is changed on this
         * window.  This method should typically progress down the window hierarchy that belongs to
         * this window.
         */
        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager) {
            base.handle_OnWindowManagerChange(windowManager);
            if (anchor != null) { anchor.WindowManagerChange(this); }
        }

        /**
         * Called when the depth changes, so redistribute.
         */
        protected override void sendOnWindowOrderChange() {
            base.sendOnWindowOrderChange();
            if (anchor != null) { anchor.DepthChange(this); }
        }

        /**
         * Set/get the name of the window.
         */
        public override string Name {
            get {
                return base.Name;
            }
            set {
                base.Name = value;
                if (anchor != null) { anchor.NameChange(this); }
            }
        }

        override public bool WindowShow {
            get {
                return base.WindowShow;
            }
            set {
                base.WindowShow = value;
                if (anchor != null) {
                    anchor.updateWindowActiveRec(WindowShow);
                }
            }
        }

        public override bool Show {
            get {
                return base.Show;
            }
            set {
                // The anchor hears only real changes, after the base has stored the value.
                bool changed = (show != value);

                if (changed) {
                    // Save the value.
                    base.Show = value;

                    if (anchor != null) { anchor.ShowChange(this, show); }
                }
            }
        }

        /**
         * Handler to modify the rotation iff we have completed the base modification.
         */
        protected override bool setRotation(float newRot) {
            // The anchor only follows an accepted rotation.
            bool changed = base.setRotation(newRot);

            if (changed && anchor != null) { anchor.RotChange(this); }

            return changed;
        }

        /**
         * Handler to modify the window position.  This method will only occur iff the base handler
         * indicates we successfully changed position.
         */
        protected override bool updateWindowPos() {
            // The anchor moves only when the base reports a real position change; the result is
            // passed back.
            bool changed = base.updateWindowPos();

            if (changed) {
                if (anchor != null) { anchor.PosChange(this); }

                return true;
            }

            return false;
        }

        /**
         * Handler to update the window size, this method will only triger iff
         * the base windows modifications indicate that a successful change occured.
         */
        protected override bool updateWindowSize() {
            // The anchor is resized only when the base size really changed.
            bool changed = base.updateWindowSize();

            if (changed) {
                if (anchor != null) { anchor.SizeChange(this); }

                return true;
            }

            return false;
        }

        /**
         * Handles the event where a window changes parents.
         */
        protected override void handle_OnParentChange(cuiWindow self) {
            base.handle_OnParentChange(self);
            if (anchor != null) { anchor.ParentChange(self); }
        }

        /**
         * Modify the offset based on the visible children.
         **/
        public override Vector2i ChildScreenOffset {
            get {
                return base.ChildScreenOffset;
            }
            set {
                // No null check; the constructor always makes the anchor.
                base.ChildScreenOffset = value;
                anchor.PosChange(this);
            }
        }
    }
}
