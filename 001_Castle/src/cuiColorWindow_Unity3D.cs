using System;
using Vector2i = Castle.Units.Vector2i;
using UnityEngine;

namespace Castle {
    /**
     * Implements a simple colored window which can be used for solid backgrounds or
     * focusable mouse event catching.
     */
    public class cuiColorWindow_Unity3D : cuiColorWindow, cuiAnchoredTexturedWindow {
        /// <summary>
        /// Texture from the shared pool, or a 1x1 colour texture built and added to it; it goes
        /// back to the pool on a change or on destroy.
        /// </summary>
        private Texture2D texture;

        protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

        protected cuiColorWindow_Unity3D(cuiWindow parent, string name, string color) :
            base(parent, name, color) {
        }

        public static cuiColorWindow_Unity3D makeColorWindow_Unity3D(cuiWindow parent, string color, string name = "") {
            cuiColorWindow_Unity3D newWindow = new cuiColorWindow_Unity3D(parent, name, color);

            // The anchor is made after the constructor, so applyResourcePath during base
            // construction runs with a null anchor.
            newWindow.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(newWindow, false);
            if (newWindow.texture != null) { newWindow.anchor.setTexture(newWindow.texture); }

            return newWindow;
        }

        /**
         * Default accessors.
         */
        public override object Resource {
            get { return texture; }
        }

        /**
         * Handler method to modify the resource path.
         */
        protected override void applyResourcePath(string path) {
            // Does nothing while applying is delayed; the old texture is kept.
            if (!delayApplyResource) {
                // Check if the texture was already configured.  If so, remove it.  And
                // add the new texture.
                if (texture != null) {
                    // The old texture goes back to the pool before a new one is taken, so each
                    // window holds at most one.
                    caResourcePool.deposit(ref texture);
                }

                // We can only get the resource if the identifier is valid (not empty).  In the case
                // the identifier is empty, we will always use the black texture.
                if (path == string.Empty) {
                    // An empty path becomes "black", so the pool is never asked for an empty name.
                    path = "black";
                }
                texture = caResourcePool.withdraw<Texture2D>(path, false, true);

                // If the texture is missing, we will provide a default texture based on the color.
                if (texture == null) {
                    // Fallback when the pool has none: a 1x1 texture filled with the colour from
                    // ResourcePath, given to the pool under path so later lookups find it.
                    texture = new Texture2D(1, 1);

                    Color32 color32 = dtFactory.makeColor32(ResourcePath);
                    texture.name = color32.ToString();

                    // Loops cover the single 1x1 pixel; Apply uploads it.
                    for (int rt = 0; rt < texture.width; ++rt) {
                        for (int jt = 0; jt < texture.height; ++jt) {
                            texture.SetPixel(rt, jt, color32);
                        }
                    }

                    texture.Apply();
                    caResourcePool.contribute(path, texture);
                }

                // Send texture change event.
                distributeOnChangeTexture();
            }
        }

        /**
         * Retrieves the texture used, null if none was configured.
         */
        public Texture getTexture() { return texture; }

        /**
         * Returns true iff the texture should be flipped horizontally.
         */
        public bool getFlipHorizontal() { return false; }

        /**
         * Returns true iff the texture should be flipped vertically.
         */
        public bool getFlipVertical() { return false; }

        /**
         * Get the parent anchor.
         */
        public new cuiAnchoredWindow Parent {
            get {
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
         * Get the unity class type of this window.
         */
        public override System.Type getUnityType() {
            return typeof(cuiColorWindow);
        }

        /**
         * Retrieve the cuiWindow associated with this anchored window.
         */
        public cuiWindow getWindow() {
            return this;
        }

        /// <summary>
        /// The base teardown runs first, then the anchor, then the texture returns to the pool.
        /// </summary>
        protected override void destroyThis() {
            base.destroyThis();

            anchor.destroyAnchor();
            if (texture != null) { caResourcePool.deposit(ref texture); }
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
                // Only a real change reaches the base and the anchor, which then gets the stored
                // value.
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
            bool changed = base.setRotation(newRot);

            if (changed && anchor != null) { anchor.RotChange(this); }

            return changed;
        }

        /**
         * Handler to modify the window position.  This method will only occur iff the base handler
         * indicates we successfully changed position.
         */
        protected override bool updateWindowPos() {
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
                // The anchor is used without a null check; the factory always sets it.
                base.ChildScreenOffset = value;
                anchor.PosChange(this);
            }
        }
    }
}
