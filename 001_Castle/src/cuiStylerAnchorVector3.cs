/*
 * Keeps a window at the on-screen spot of a fixed world point, projected through a camera that is
 * given directly or found by name among Camera.allCameras. Each window update from the target runs
 * OnUpdate, which resolves the camera from its saved name when needed and calls apply only when
 * the camera has moved or the point's screen projection has changed. apply runs calculatePosition,
 * which converts the point to pixels, adds the offset, shifts by alignment and writes the position
 * back to the target. Size is never changed by this styler.
 */
#define TRACE_CUISTYLER

using Castle.Units;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Castle {
    public class cuiStylerAnchorVector3 : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {


        /// <summary>
        /// Live camera reference; fromCameraName keeps its name so GetCamera can find the camera
        /// again after deserialization or while the reference is null.
        /// </summary>
        private Camera fromCamera;

        [SerializeField]
        private string fromCameraName;

        /// <summary>
        /// World-space point the window follows.
        /// </summary>
        private Vector3 anchorVector3;

        /// <summary>
        /// State from the last change-triggered apply in OnUpdate: the camera position and the
        /// anchor's screen point, both starting at zero.
        /// </summary>
        private Vector3 prevCamPos = new Vector3();

        private Vector3 prevScreenPoint = new Vector3();

        

        private Defines.AlignmentHorizontal horizontal;
        private Defines.AlignmentVertical vertical;

        /// <summary>
        /// Selects between the pixel offset and the size-relative offset; the last of Offset or
        /// RelativeOffset to be set decides.
        /// </summary>
        private bool useRelativeOffset = false;

        private Vector2i offset;
        private Vector2f relativeOffset;

        /// <summary>
        /// Parent stored by addParentEvents and cleared by removeParentEvents.
        /// </summary>
        protected cuiWindow targetParent;

        /// <summary>
        /// Last parent and parent size seen by the parent handlers, so apply runs only on a real
        /// change.
        /// </summary>
        private cuiWindow parentCache;
        private Vector2i parentSizeCache;

        /// <summary>
        /// Re-entrance guard: while apply runs, nested apply calls return at once.
        /// </summary>
        private bool fallacy = false;

        public cuiStylerAnchorVector3() {
            // default constructor;
        }

        /// <summary>
        /// Alignment and offsets go through setters that call apply. The camera reference is copied
        /// but fromCameraName is not; serialization writes the camera's own name while the
        /// reference is set.
        /// </summary>
        public cuiStylerAnchorVector3(cuiStylerAnchorVector3 anchor) : base(anchor) {
            Horizontal = anchor.Horizontal;
            Vertical = anchor.Vertical;

            useRelativeOffset = anchor.useRelativeOffset;
            offset = anchor.offset;
            relativeOffset = anchor.relativeOffset;

            fromCamera = anchor.fromCamera;
            anchorVector3 = anchor.anchorVector3;
        }

        #region interfaces

        /// <summary>
        /// calculate new region for given window using this styler adjustments
        /// </summary>
        public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
            bool valueChanged = false;

            newRegion = new WindowRegion(region);
            valueChanged |= this.calculatePosition(window, region, out newRegion);

            return valueChanged;
        }

        /// <summary>
        /// calculate new position for given window using this styler adjustments
        /// </summary>
        public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
            newRegion = new WindowRegion(region);

            // Without a camera the region comes back unchanged and false reports no change.
            if (fromCamera != null) {

                // Viewport coordinates run from 0 to 1 from the bottom-left; they are scaled to
                // pixels with y flipped so the origin is top-left, so a 1024x768 camera and point
                // (0.5, 0.25) give (512, 576).
                Vector3 screenPos = fromCamera.WorldToViewportPoint(anchorVector3);

                // The pixel point is written straight into Pos and marked as local coordinates.
                newRegion.PositionCoordinates = cuiWindow.Coordinates.Local;
                newRegion.Pos = new Vector2i(fromCamera.pixelWidth, fromCamera.pixelHeight);
                newRegion.Pos.x = (int)(newRegion.Pos.x * screenPos.x);
                newRegion.Pos.y = newRegion.Pos.y - (int)(newRegion.Pos.y * screenPos.y);

                newRegion.Pos.x += AppliableOffset.x;
                newRegion.Pos.y += AppliableOffset.y;

                // Alignment chooses which window edge sits on the point: CENTER moves left by half
                // the width with integer division, RIGHT by the full width, LEFT not at all;
                // vertical works the same with TOP, MIDDLE and BOTTOM and the window height.
                if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
                    //Noop
                } else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
                    newRegion.Pos.x -= (region.Size.x / 2); //center window
                } else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
                    newRegion.Pos.x -= region.Size.x;
                }


                if (Vertical == Defines.AlignmentVertical.TOP) {
                    //Noop
                } else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
                    newRegion.Pos.y -= (region.Size.y / 2); //center window
                } else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
                    newRegion.Pos.y -= region.Size.y;
                }


                newRegion.calculatePositionFromWindow(window);
                return true;
            }
            return false;
        }

        /// <summary>
        /// calculate new size for given window using this styler adjustments
        /// </summary>
        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
            // Size is never adjusted: the region is copied unchanged and false is returned.
            newRegion = new WindowRegion(region);
            return false;
        }


        #endregion

        /// <summary>
        /// Applies the styling based on the given WindowRegion.
        /// Calculations are done based on the given WindowRegion, and no further
        /// assumptions are made.
        /// </summary>
        public override void apply() {
            // Returns when already running or when the target, its parent, the camera or the
            // window manager is missing.
            if (fallacy || Target == null || Target.Parent == null || fromCamera == null || Target.WindowManager == null) {
                return;
            }
            fallacy = true;

            WindowRegion newRegion;
            if (calculatePosition(Target, Target.WindowRegion, out newRegion)) {
                // Only the computed position is written back.
                target.Pos = newRegion.Pos;
            }

            fallacy = false;
        }

        public Camera FromCamera {
            get { return fromCamera; }
            set {
                fromCamera = value;
                // A null camera leaves the previous name in place, so OnUpdate can look that
                // camera up again by name.
                if (fromCamera != null) {
                    fromCameraName = fromCamera.name;
                }
                this.apply();
            }
        }
        public Vector3 AnchorVector3 {
            get { return anchorVector3; }
            set {
                anchorVector3 = value;
                this.apply();
            }
        }


        public Defines.AlignmentHorizontal Horizontal {
            get { return horizontal; }
            set {
                horizontal = value;
                this.apply();
            }
        }

        public Defines.AlignmentVertical Vertical {
            get { return vertical; }
            set {
                vertical = value;
                this.apply();
            }
        }

        public Vector2i Offset {
            get { return offset; }
            set {
                offset = value;
                this.useRelativeOffset = false;
                this.apply();
            }
        }

        public Vector2f RelativeOffset {
            get { return relativeOffset; }
            set {
                relativeOffset = value;
                this.useRelativeOffset = true;
                this.apply();
            }
        }

        /// <summary>
        /// Offset actually added: in relative mode the target's current size is scaled, so a 300x40
        /// target with (-0.5, 1) gives (-150, 40); with no target it is zero.
        /// </summary>
        protected Vector2i AppliableOffset {
            get {
                if (useRelativeOffset) {
                    if (Target != null) {
                        Vector2i targetSize = Target.Size;
                        return new Vector2i(targetSize.x * relativeOffset.x, Target.Size.y * relativeOffset.y);
                    } else {
                        return new Vector2i(0, 0);
                    }
                } else {
                    return offset;
                }
            }
        }


        protected override void removeTargetEvents(cuiWindow target) {
            target.OnWindowUpdateEvent -= OnUpdate;
            removeParentEvents();
            base.removeTargetEvents(target);
        }

        protected override void addTargetEvents(cuiWindow target) {
            // Subscribes OnUpdate to window updates and records the current parent before the base
            // registration runs.
            target.OnWindowUpdateEvent += OnUpdate;
            this.addParentEvents(target.Parent);
            base.addTargetEvents(target);
        }

        protected void addParentEvents(cuiWindow parent) {
            // The old parent is always dropped first, so a null parent leaves targetParent null.
            removeParentEvents();
            if (parent != null) {
                targetParent = parent;
            }
        }

        protected void removeParentEvents() {
            targetParent = null;
        }

        #region handlers

        protected void targetParentEvent(cuiWindow sender) {
            // Applies only when the target's parent differs from the cached one, then remembers
            // it.
            if (this.Target.Parent != parentCache) {
                parentCache = Target.Parent;
                this.apply();
            }
        }

        protected void targetParentSizeEvent(cuiWindow sender) {
            // Ignores events that report the same size as the last one seen.
            if (parentSizeCache != sender.Size) {
                parentSizeCache = sender.Size;
                this.apply();
            }
        }

        private void OnUpdate(cuiWindow sender) {
            // Hidden windows are not updated.
            if (target.Show) {

                // While no camera is set, the name lookup runs again on every update until an
                // enabled camera with that name appears.
                if (fromCamera == null) {
                    fromCamera = GetCamera(fromCameraName);
                }

                if (fromCamera != null) {

                    // Camera position and the projected screen point of the anchor are compared,
                    // so camera rotation or viewport changes also trigger apply() here.
                    Vector3 screenPoint = fromCamera.WorldToScreenPoint(anchorVector3);
                    if (fromCamera.transform.position != prevCamPos || screenPoint != prevScreenPoint) {
                        apply();
                        // Recorded after apply whether or not apply moved the window.
                        prevCamPos = fromCamera.transform.position;
                        prevScreenPoint = screenPoint;
                    }
                }
            }
        }

        #endregion

        #region Serialization

        public override List<cuiAttributePair> getSerialAttributes() {
            var ret = base.getSerialAttributes();

            ret.Add(new cuiAttributePair("Horizontal", Horizontal.ToString()));
            ret.Add(new cuiAttributePair("Vertical", Vertical.ToString()));

            // Only the offset form currently in use is written.
            if (useRelativeOffset) {
                ret.Add(cuiFactory.makeAttr("RelativeOffset", relativeOffset));
            } else {
                ret.Add(cuiFactory.makeAttr("Offset", offset));
            }

            // The camera name is always written; with no live camera the saved name is used, which
            // may be null.
            if (fromCamera != null) {
                ret.Add(new cuiAttributePair("Camera", fromCamera.name.ToString()));
            } else {
                ret.Add(new cuiAttributePair("Camera", fromCameraName));
            }

            // Components are joined with commas using the invariant culture's number format, so the
            // decimal separator is always a period.
            ret.Add(new cuiAttributePair("Vector3", anchorVector3.x.ToString(CultureInfo.InvariantCulture) + "," + anchorVector3.y.ToString(CultureInfo.InvariantCulture) + "," + anchorVector3.z.ToString(CultureInfo.InvariantCulture)));

            return ret;
        }

        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
            base.setSerialAttributes(attrList, relativeTo);

            // Keys not listed are ignored. Alignment and offsets use setters that call apply,
            // while Camera and Vector3 assign fields directly, so they take effect on a later
            // setter, an OnUpdate change or an explicit apply.
            foreach (cuiAttributePair pair in attrList) {

                switch (pair.Key) {
                    case "Horizontal":
                        try {
                            // Reads the alignment by name, falling back to its integer value;
                            // input that is neither throws from int.Parse.
                            Horizontal = (Defines.AlignmentHorizontal)Enum.Parse(typeof(Defines.AlignmentHorizontal), pair.Value);
                        } catch (Exception) {
                            Horizontal = (Defines.AlignmentHorizontal)int.Parse(pair.Value);
                        }
                        continue;
                    case "Vertical":
                        try {
                            Vertical = (Defines.AlignmentVertical)Enum.Parse(typeof(Defines.AlignmentVertical), pair.Value);
                        } catch (Exception) {
                            Vertical = (Defines.AlignmentVertical)int.Parse(pair.Value);
                        }
                        continue;
                    case "Offset":
                        Offset = cuiFactory.parseVector2i(pair.Value);
                        continue;
                    case "RelativeOffset":
                        RelativeOffset = cuiFactory.parseVector2f(pair.Value);
                        continue;
                    case "Camera":
                        fromCameraName = pair.Value;
                        // The name is kept even when no enabled camera with it exists yet, so
                        // OnUpdate can resolve it later.
                        fromCamera = GetCamera(pair.Value);
                        continue;
                    case "Vector3":
                        anchorVector3 = cuiFactory.parseUnityVector3(pair.Value);
                        continue;
                    default:
                        continue;
                }
            }
        }

        #endregion


        /// <summary>
        /// Returns the first camera in Camera.allCameras whose name matches, or null.
        /// Camera.allCameras lists only enabled cameras, so a disabled camera is not found.
        /// </summary>
        private Camera GetCamera(string name) {
            Camera [] allCams = Camera.allCameras;

            foreach (Camera cam in allCams) {
                if (cam.name == name) {
                    return cam;
                }
            }
            return null;
        }
    }
}
