/*
 * Keeps a window pinned to the on-screen spot of a scene object seen through a camera; both are
 * looked up with GameObject.Find from paths that are set directly or read back from serialized
 * attributes. Each window update from the target runs TargetWindowUpdate, which retries missing
 * lookups and calls apply only when the object or the camera has moved or turned since the last
 * apply. apply runs calculatePosition, which projects the object into pixel space, adds the
 * offset, shifts by alignment and writes the position back to the target. The region, position and
 * size styler calls all route to that same projection.
 */
#define TRACE_CUISTYLER

using Castle.Units;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Castle {
    public class cuiStylerAnchorToGameObject : cuiStyler_Base, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {

        /// <summary>
        /// Paths handed to GameObject.Find; they are kept after the lookup so getSerialAttributes
        /// can write them back.
        /// </summary>
        private string _gameObjectPath;
        private string _cameraPath;


        /// <summary>
        /// Cached lookup results; null means not found yet, and applyGameObject and applyCamera
        /// search again only while these are null.
        /// </summary>
        private Transform gameObjectTransform;
        private Transform cameraTransform;

        private Camera cam;

        /// <summary>
        /// Poses recorded after the last change-triggered apply; TargetWindowUpdate compares
        /// against them to skip updates where nothing moved.
        /// </summary>
        private Vector3 gameObjectLastPosition;
        private Quaternion gameObjectLastRotation;
        private Vector3 cameraLastPosition;
        private Quaternion cameraLastRotation;

        /// <summary>
        /// Chooses between the pixel offset and the size-relative offset; whichever of Offset or
        /// RelativeOffset was set last decides.
        /// </summary>
        private bool useRelativeOffset = false;

        private Vector2i offset;
        private Vector2f relativeOffset;


        private Defines.AlignmentHorizontal horizontal;
        private Defines.AlignmentVertical vertical;

        /// <summary>
        /// Re-entrance guard for apply: while it is true, any nested apply call returns at once.
        /// </summary>
        private bool fallacy = false;

   

        
        /// <summary>
        /// Last parent and parent size seen, compared by the parent handlers so apply runs only on
        /// a real change.
        /// </summary>
        private cuiWindow parentCache;
        private Vector2i parentSizeCache;

        public cuiStylerAnchorToGameObject() {
        }

        /// <summary>
        /// Copies go through the property setters, so each assignment calls apply, and assigning
        /// the two paths repeats the GameObject.Find lookups for the copy.
        /// </summary>
        public cuiStylerAnchorToGameObject(cuiStylerAnchorToGameObject anchor) : base(anchor) {
            this.Horizontal = anchor.Horizontal;
            this.Vertical = anchor.Vertical;

            useRelativeOffset = anchor.useRelativeOffset;
            offset = anchor.offset;
            relativeOffset = anchor.relativeOffset;

            cameraPath = anchor.cameraPath;
            gameObjectPath = anchor.gameObjectPath;
        }


        public string gameObjectPath {
            get { return _gameObjectPath; }
            // Assigning a path drops any cached transform and looks the object up again.
            set {
                _gameObjectPath = value;
                gameObjectTransform = null;
                applyGameObject();
            }
        }

        public string cameraPath {
            get { return _cameraPath; }
            // Clearing both camera fields makes applyCamera search again for the new path.
            set {
                _cameraPath = value;
                cameraTransform = null;
                cam = null;
                applyCamera();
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
        /// Offset actually added to the position. In relative mode it scales the target's current
        /// size: a 200x100 target with relative offset (0.5, -0.1) gives (100, -10); without a
        /// target it is zero.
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

        /// <summary>
        /// Writes only the offset form currently in use, so a reload restores the same mode.
        /// </summary>
        public override List<cuiAttributePair> getSerialAttributes() {
            var ret = base.getSerialAttributes();

            ret.Add(new cuiAttributePair("Horizontal", Horizontal.ToString()));
            ret.Add(new cuiAttributePair("Vertical", Vertical.ToString()));

            if (useRelativeOffset) {
                ret.Add(cuiFactory.makeAttr("RelativeOffset", relativeOffset));
            } else {
                ret.Add(cuiFactory.makeAttr("Offset", offset));
            }

            // The camera path is written whenever it is set; the object path is
            // always written, even when null.
            if (cameraPath != null) {
                ret.Add(new cuiAttributePair("Camera", cameraPath));
            }


            ret.Add(new cuiAttributePair("GameObject", gameObjectPath));

            return ret;
        }

        public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
            base.setSerialAttributes(attrList, relativeTo);

            // Each recognized key goes through its property setter, so apply may run once per
            // attribute; unknown keys are ignored, and when both offset keys appear the later one
            // decides the mode.
            foreach (cuiAttributePair pair in attrList) {

                switch (pair.Key) {
                    case "Horizontal":
                        // Reads the alignment by name first and falls back to its integer value;
                        // input that is neither throws from int.Parse.
                        try {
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
                        cameraPath = pair.Value;
                        continue;
                    case "GameObject":
                        gameObjectPath = pair.Value;
                        continue;
                    default:
                        continue;
                }
            }
        }

        #region interfaces

        /// <summary>
        /// calculate new region for given window using this styler adjustments
        /// </summary>
        public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
            bool valueChanged = false;

            // calculatePosition overwrites this copy through its out parameter, so both the region
            // and the result are exactly what calculatePosition produced.
            newRegion = new WindowRegion(region);
            valueChanged |= this.calculatePosition(window, region, out newRegion);

            return valueChanged;
        }

        /// <summary>
        /// calculate new position for given window using this styler adjustments
        /// </summary>
        public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
            newRegion = new WindowRegion(region);

            // Without both a camera and an object there is nothing to project; the region comes
            // back unchanged and false reports no change.
            if (cam == null || gameObjectTransform == null) {
                return false;
            }
            newRegion.PositionCoordinates = cuiWindow.Coordinates.Screen;
            // Viewport coordinates run from 0 to 1 with the origin at the bottom-left; the next
            // lines scale them to pixels and flip y so the origin is top-left. For an 800x600
            // camera and viewport point (0.25, 0.75) this gives (200, 150).
            Vector3 screenPos = cam.WorldToViewportPoint(gameObjectTransform.position);

            Vector2i newScreenPos = new Vector2i(cam.pixelWidth, cam.pixelHeight);
            newScreenPos.x = (int)(newScreenPos.x * screenPos.x);
            newScreenPos.y = newScreenPos.y - (int)(newScreenPos.y * screenPos.y);

            newRegion.ScreenPos = newScreenPos;

            // The offset and the alignment shifts below are applied to Pos, while the projected
            // point was stored in ScreenPos.
            newRegion.Pos.x += AppliableOffset.x;
            newRegion.Pos.y += AppliableOffset.y;

            // Alignment picks which edge of the window sits on the point: LEFT keeps the left edge
            // there, CENTER moves left by half the width with integer division (a 101-pixel window
            // moves 50), RIGHT by the full width.
            if (Horizontal == Defines.AlignmentHorizontal.LEFT) {
                //Noop
            } else if (Horizontal == Defines.AlignmentHorizontal.CENTER) {
                newRegion.Pos.x -= (region.Size.x / 2); //center window
            } else if (Horizontal == Defines.AlignmentHorizontal.RIGHT) {
                newRegion.Pos.x -= region.Size.x;
            }


            // Same rule vertically with the window height: the TOP edge, the middle or the BOTTOM
            // edge lands on the point.
            if (Vertical == Defines.AlignmentVertical.TOP) {
                //Noop
            } else if (Vertical == Defines.AlignmentVertical.MIDDLE) {
                newRegion.Pos.y -= (region.Size.y / 2); //center window
            } else if (Vertical == Defines.AlignmentVertical.BOTTOM) {
                newRegion.Pos.y -= region.Size.y;
            }


            // Final conversion of the region for this window is left to WindowRegion.
            newRegion.calculatePositionFromWindow(window);

            return true;
        }

        /// <summary>
        /// calculate new size for given window using this styler adjustments
        /// </summary>
        public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion) {
            // Size is not computed separately; this returns the same region and result as
            // calculatePosition.
            newRegion = new WindowRegion(region);

            return this.calculatePosition(window, region, out newRegion);
        }


        #endregion

        /// <summary>
        /// Applies the styling based on the given WindowRegion.
        /// Calculations are done based on the given WindowRegion, and no further
        /// assumptions are made.
        /// </summary>
        public override void apply() {
            // Returns when already running or when the target, its parent, the camera or the
            // window manager is missing. A missing scene object is not checked here;
            // calculatePosition then returns false and the position stays as it was.
            if (fallacy || Target == null || Target.Parent == null || cam == null ||  Target.WindowManager == null) {
                return;
            }
            fallacy = true;

            WindowRegion newRegion;
            if (calculatePosition(Target, Target.WindowRegion, out newRegion)) {
                // Only the position is written back; the region's size is not applied.
                target.Pos = newRegion.Pos;
            }

            fallacy = false;
        }


        /// <summary>
        /// Same choice as AppliableOffset, but it scales the size of the given region instead of
        /// the target's, so it needs no target.
        /// </summary>
        protected Vector2i getAppliableOffset(WindowRegion region) {
            if (this.useRelativeOffset) {
                return new Vector2i(region.Size.x * this.relativeOffset.x, region.Size.y * this.relativeOffset.y);
            } else {
                return this.offset;
            }
        }

        #region handlers

        protected override void removeTargetEvents(cuiWindow win) {
            base.removeTargetEvents(win);
            win.OnWindowUpdateEvent -= TargetWindowUpdate;
        }

        protected override void addTargetEvents(cuiWindow win) {
            base.addTargetEvents(win);

            // Window updates drive the change check in TargetWindowUpdate.
            win.OnWindowUpdateEvent += TargetWindowUpdate;
        }

        private void applyGameObject() {
            // Searches only while nothing is cached, so once found the object is not looked up
            // again until the path changes. GameObject.Find returns only active objects, so a
            // missing or inactive object leaves the field null and the search, with its log lines,
            // repeats on the next update.
            if (gameObjectTransform == null) {
                Debug.Log("find gameObjectTransform: " + gameObjectPath);
                GameObject gameObject = GameObject.Find(gameObjectPath);
                if (gameObject != null) {
                    Debug.Log("set gameObjectTransform");
                    gameObjectTransform = gameObject.GetComponent<Transform>();
                }
            }
        }

        private void applyCamera() {
            if (cameraTransform == null) {
                GameObject cameraObject = GameObject.Find(cameraPath);
                if (cameraObject != null) {
                    // Both come from the same object; if it has no Camera component, cam stays
                    // null while cameraTransform is set, so no new search happens and
                    // TargetWindowUpdate keeps returning early.
                    cam = cameraObject.GetComponent<Camera>();
                    cameraTransform = cameraObject.GetComponent<Transform>();
                }
            }
        }

        protected void TargetWindowUpdate(cuiWindow sender) {

            // Hidden windows are not repositioned and do no lookups.
            if (!target.Show) {
                return;
            }
            applyGameObject();
            applyCamera();
            if (gameObjectTransform == null) {
                return;
            }

            if (cameraTransform == null || cam == null) {
                return;
            }

		    // Unity's Vector3 and Quaternion equality operators compare approximately, so
		    // movements below their tolerance do not trigger apply.
		    if (gameObjectTransform.position != gameObjectLastPosition ||
                 cameraTransform.position != cameraLastPosition ||
                 gameObjectTransform.rotation != gameObjectLastRotation ||
                 cameraTransform.rotation != cameraLastRotation )
		    {

                apply();
			    // Poses are recorded after apply whether or not apply moved the window.
			    gameObjectLastPosition = gameObjectTransform.position;
                gameObjectLastRotation = gameObjectTransform.rotation;
                cameraLastPosition = cameraTransform.position;
                cameraLastRotation = cameraTransform.rotation;

            }
        }

        protected void targetParentEvent(cuiWindow sender) {
            // Applies only when the target's parent differs from the cached one, then remembers
            // the new parent.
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

        #endregion
    }
}
