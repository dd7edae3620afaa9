using System;
using Vector2i = Castle.Units.Vector2i;
using UnityEngine;

namespace Castle {
    /// <summary>
    /// Camera window for the orthographic 3D scene; outside play mode it renders its camera into a
    /// texture shown on a textured anchor, in play mode it uses a plain anchor.
    /// </summary>
    public class cuiCameraWindow_Unity3DOrtho : cuiCameraWindow_Unity,
    cuiAnchoredTexturedWindow {
        // Engine elements.
        protected cuiWindowAnchor_Unity3DOrtho anchor;

        protected UnityEngine.RenderTexture renderTexture;
        private int textureCounter = 0;

        /// <summary>
        /// Outside play mode the window hooks updateRender and gets a textured anchor; in play mode
        /// neither happens, so updateRender never runs and the casts to the textured anchor never
        /// see a plain one.
        /// </summary>
        protected cuiCameraWindow_Unity3DOrtho(cuiWindow parent, Camera camera, string name)
            : base(parent, camera, name) {
            if (!Application.isPlaying) {
                OnUpdateEvent += updateRender;
                anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(this, false);
            } else {
                anchor = new cuiWindowAnchor_Unity3DOrtho(this);
            }
        }

        /// <summary>
        /// A null camera is allowed; updateRender then only clears the anchor texture until a
        /// camera is set.
        /// </summary>
        public static cuiCameraWindow_Unity3DOrtho makeCameraWindow_Unity3DOrtho(cuiWindow parent, string name = "") {
            cuiCameraWindow_Unity3DOrtho newWindow = new cuiCameraWindow_Unity3DOrtho(parent, null, name);
            return newWindow;
        }

        public static cuiCameraWindow_Unity3DOrtho makeCameraWindow_Unity3DOrtho(cuiWindow parent, Camera camera, string name = "") {
            cuiCameraWindow_Unity3DOrtho newWindow = new cuiCameraWindow_Unity3DOrtho(parent, camera, name);
            return newWindow;
        }

        /**
         * Special accessor to get the window's parent assuming it is a cuiAnchoredWindow.
         */
        public new cuiAnchoredWindow Parent {
            get {
                // Null when the parent is not anchored, so callers must check before using the
                // parent's anchor.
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
            return typeof(cuiCameraWindow);
        }

        /**
         * Retrieve the cuiWindow associated with this anchored window.
         */
        public cuiWindow getWindow() {
            return this;
        }

        /// <summary>
        /// The camera is unhooked from the texture before Release so it does not keep a released
        /// target; the anchor goes last, after the base teardown.
        /// </summary>
        protected override void destroyThis() {
            if (renderTexture != null) {
                if (Camera != null) {
                    ((Camera)Camera).targetTexture = null;
                }
                renderTexture.Release();
                renderTexture = null;
            }

            base.destroyThis();

            anchor.destroyAnchor();
        }

        /**
         * Update the render texture to the calculated size of 
         * the window.
         */
        private void updateRender() {
            // Every step is skipped in play mode, when hidden, or when either size axis is zero,
            // so no zero-sized texture is ever made.
            try {
                if (!Application.isPlaying) {
                    if (WindowShow) {
                        if (Size.x > 0 && Size.y > 0) {
                            if (Camera != null) {
                                // Create the new render texture if necessary.
                                if (renderTexture == null || renderTexture.width != Size.x * 2 || renderTexture.height != Size.y * 2) {
                                    // The camera and anchor drop the old texture before it is
                                    // released, so neither points at freed memory.
                                    if (renderTexture != null) {
                                        ((Camera)Camera).targetTexture = null;
                                        ((cuiTexturedWindowAnchor_Unity3DOrtho)anchor).setTexture(null);
                                        renderTexture.Release();
                                        renderTexture = null;
                                    }

                                    if (renderTexture == null) {
                                        renderTexture = new RenderTexture((int)(Size.x * 2), (int)(Size.y * 2), 0, RenderTextureFormat.Default);
                                        // The counter makes each rebuilt texture name unique per
                                        // camera, e.g. "RenderTexture.<id>.3" after the third
                                        // build.
                                        ++textureCounter;
                                    }

                                    renderTexture.name = "RenderTexture." + ((Camera)Camera).GetInstanceID() + "." + textureCounter;
                                    renderTexture.depth = 24;
                                    renderTexture.Create();

                                    ((Camera)Camera).targetTexture = renderTexture;
                                    ((cuiTexturedWindowAnchor_Unity3DOrtho)anchor).setTexture(renderTexture);
                                }

                                // Render the scene.
                                Camera unityCamera = (Camera)Camera;
                                bool reset = false;
                                // A depth-only clear would leave old texture content behind; it is
                                // swapped for a transparent solid clear for this render and
                                // restored after.
                                if (unityCamera.clearFlags == CameraClearFlags.Depth) {
                                    reset = true;
                                    unityCamera.clearFlags = CameraClearFlags.SolidColor;
                                    unityCamera.backgroundColor = Color.clear;
                                }
                                ((Camera)Camera).rect = new Rect(0, 0, 1, 1);
                                // Old contents are discarded since the clear redraws every pixel.
                                renderTexture.DiscardContents();
                                ((Camera)Camera).Render();
                                if (reset) {
                                    unityCamera.clearFlags = CameraClearFlags.Depth;
                                }
                            } else if (Camera == null) // Otherwise ensure we are cleared out (safe guard).
                              {
                                ((cuiTexturedWindowAnchor_Unity3DOrtho)anchor).setTexture(null);
                            }
                        }
                    }
                }
            } catch (MissingReferenceException e) {
                Debug.LogError(e);
                Camera = null;
            }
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

        /// <summary>
        /// The anchor hears only real changes, and gets the stored value after the base setter ran.
        /// </summary>
        public override bool Show {
            get {
                return base.Show;
            }
            set {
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
            // The anchor is used without a null check here, unlike the other setters.
            set {
                base.ChildScreenOffset = value;
                anchor.PosChange(this);
            }
        }

        /**
         * Event indicates texture change.
         */
        public new event Defines.OnWindowUpdate OnChangeTexture;

        /**
         * Returns the current texture or null.
         */
        public Texture getTexture() { return renderTexture; }

        /**
         * Returns true iff the texture should be flipped vertically.
         */
        public bool getFlipVertical() { return false; }

        /**
         * Returns true iff the texture should be flipped horizontally.
         */
        public bool getFlipHorizontal() { return false; }

        /**
         * Default property accessors.
         */
        public string TexturePath { get { return string.Empty; } }

        /**
         * Control the alpha blend.
         */
        public float AlphaBlend {
            // Fixed values: the render texture has no alpha blend, and sets are ignored.
            get { return 0f; }
            set { }
        }

        /**
         * Control the enable.
         */
        public bool EnableAlpha {
            get { return false; }
            set { }
        }

        /**
         * Informs depenendents about changes aggregated via methods.
         */
        public event Defines.BasicWindowDelegate OnAlphaBlend;

    }
}
