
/*
 * Wraps a Unity GameObject in a window and keeps an orthographic anchor in step with that window's
 * state. The constructor creates the anchor, and each overridden setter or handler lets the base
 * class apply the change first and then forwards it to the anchor, so the anchor reads values that
 * are already stored. Position, size and rotation reach the anchor only when the base reports a
 * change, and Show only when the value differs. Destroying the window tears down the base first,
 * then the anchor. The constructor is protected, so callers go through the static factories.
 */
using UnityEngine;

using System;

using Castle;
using Castle.Generics;
using Castle.Units;

using Defines = Castle.Defines;

namespace Castle {
    public class cuiGameObjectWindow_Unity3D : cuiGameObjectWindow,
        cuiAnchoredGameObjectWindow {
        // cuiAnchoredWindow
        protected cuiGameObjectWindowAnchor_Unity3DOrtho anchor;

        protected cuiGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name) :
            base (parent, gameObject, name) {
            anchor = new cuiGameObjectWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// Creates the window with a null GameObject and then records the prefab resource path on
        /// it, so no object is attached at construction time.
        /// </summary>
        public static cuiGameObjectWindow_Unity3D makeGameObjectWindow_Unity3D(cuiWindow parent, string prefabResource, string name) {
            var win = makeGameObjectWindow_Unity3D(parent, (GameObject)null, name);

            win.PrefabPath = prefabResource;

            return win;
        }

        public static cuiGameObjectWindow_Unity3D makeGameObjectWindow_Unity3D(cuiWindow parent, GameObject gameObject, string name) {
            return new cuiGameObjectWindow_Unity3D(parent, gameObject, name);
        }

        #region cuiAnchoredwindow methods
        public cuiAnchoredWindow Parent {
            get {
                // Yields the parent only when it is itself anchored; a missing or unanchored
                // parent gives null.
                if (parent is cuiAnchoredWindow) {
                    return (cuiAnchoredWindow)parent;
                }
                else {
                    return null;
                }
            }
        }

        public cuiWindowAnchor Anchor {
            get { return anchor; }
        }

        public cuiWindow getWindow() {
            return this;
        }
        #endregion cuiAnchoredwindow methods

        /// <summary>
        /// Reports the base cuiGameObjectWindow type rather than this subclass.
        /// </summary>
        public override System.Type getUnityType() {
            return typeof(cuiGameObjectWindow);
        }

        protected override void destroyThis() {
            base.destroyThis();

            anchor.destroyAnchor();
        }

        #region vars that can trigger an update event
        /// <summary>
        /// Passes the newly set object to the anchor so it can follow the replacement; a call made
        /// before the anchor exists is skipped.
        /// </summary>
        protected override void setGameObject(GameObject newGameObject) {
            base.setGameObject(newGameObject);

            if (anchor != null) {
                anchor.ObjectChange(this, newGameObject);
            }
        }

        public override Defines.AlignmentHorizontal AlignHorz {
            get {
                return base.AlignHorz;
            }
            set {
                base.AlignHorz = value;
                if (anchor != null) {
                    // Both axes are passed, read back from the fields after the base setter has
                    // stored the new value, so a horizontal change also resends the current
                    // vertical alignment.
                    anchor.AlignmentChange(this.alignHorz, this.alignVert);
                }
            }
        }

        public override Defines.AlignmentVertical AlignVert {
            get {
                return base.AlignVert;
            }
            set {
                base.AlignVert = value;
                if (anchor != null) {
                    anchor.AlignmentChange(this.alignHorz, this.alignVert);
                }
            }
        }

        public override bool CompressZAxis {
            get {
                return base.CompressZAxis;
            }
            set {
                base.CompressZAxis = value;
                if (anchor != null) {
                    anchor.CompressZChange(this);
                }
            }
        }

        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager) {
            base.handle_OnWindowManagerChange(windowManager);
            if (anchor != null) {
                anchor.WindowManagerChange(this);
            }
        }

        /// <summary>
        /// A change in window order is handed to the anchor as a depth change, after the base has
        /// sent its own notifications.
        /// </summary>
        protected override void sendOnWindowOrderChange() {
            base.sendOnWindowOrderChange();
            if (anchor != null) {
                anchor.DepthChange(this);
            }
        }

        public override string Name {
            get {
                return base.Name;
            }
            set {
                base.Name = value;
                if (anchor != null) {
                    anchor.NameChange(this);
                }
            }
        }

        public override bool WindowShow {
            get {
                return base.WindowShow;
            }
            set {
                base.WindowShow = value;
                if (anchor != null) {
                    // Passes the value read back through the getter rather than the assigned
                    // value.
                    anchor.updateWindowActiveRec(this.WindowShow);
                }
            }
        }

        public override bool Show {
            get {
                return base.Show;
            }
            set {
                // Compares against the stored flag so that assigning the current value sends
                // nothing to the anchor.
                bool change = this.show != value;
                if (change) {
                    base.Show = value;

                    if (anchor != null) {
                        anchor.ShowChange(this, this.show);
                        // After the show change, the anchor's active state is refreshed from
                        // WindowShow rather than from Show.
                        anchor.updateWindowActiveRec(this.WindowShow);
                    }
                }
            }
        }

        protected override bool setRotation(float newRot) {
            // The base result is returned unchanged, so callers still see whether the rotation
            // moved.
            bool changed = base.setRotation(newRot);
            if (changed) {
                if (anchor != null) {
                    anchor.RotChange(this);
                }
            }
            return changed;
        }

        protected override bool updateWindowPos() {
            // The anchor is moved only when the base reports that the position changed; the same
            // boolean is passed up.
            if (base.updateWindowPos()) {
                if (anchor != null) {
                    anchor.PosChange(this);
                }
                return true;
            } else {
            	return false;
            }
        }

        protected override bool updateWindowSize() {
            if (base.updateWindowSize()) {
                if (anchor != null) {
                    anchor.SizeChange(this);
                }
                return true;
            } else {
            	return false;
            }
        }

        protected override void handle_OnParentChange(cuiWindow self) {
            base.handle_OnParentChange(self);

            if (anchor != null) {
                // Forwards the window passed to the handler, not this, as the one whose parent
                // changed.
                anchor.ParentChange(self);
            }
        }

        public override Vector2i ChildScreenOffset {
            get {
                return base.ChildScreenOffset;
            }
            set {
                base.ChildScreenOffset = value;

                // base window clears child offset when the size changes
                //   need to recalculate anchored position
                anchor.PosChange(this);
            }
        }

        #endregion vars that can trigger an update event
    }
}
