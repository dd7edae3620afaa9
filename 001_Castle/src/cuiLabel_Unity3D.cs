
/*
 * A Unity text label whose text layout and drawing are handed to a text-mesh orthographic anchor.
 * Required width and height and the string index under a point all come from the anchor, and the
 * label's own drawing hook is empty. Every state setter or handler lets the base apply the change
 * first and then forwards it to the anchor. Construction goes through the static factories, which
 * pick among name-only, text-value and text-interface constructors.
 */
using UnityEngine;

using System;

using Castle;
using Castle.Generics;
using Castle.Units;

using Defines = Castle.Defines;

namespace Castle {
    public class cuiLabel_Unity3D : cuiLabel_Unity, 
        cuiAnchoredTextWindow {
        // cuiAnchoredWindow
        protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

        protected cuiLabel_Unity3D(
            cuiWindow parent, String name) :
            base(parent, name) {
                anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        protected cuiLabel_Unity3D(
            cuiWindow parent, String val, String name) :
            base(parent, val, name) {
                anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        // dtTextInterface
        protected cuiLabel_Unity3D( 
            cuiWindow parent, dtTextInterface text, String name) :
            base(parent, text, name) {
                anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        #region  factory methods
        /// <summary>
        /// Declared new, these factories hide the base label factories of the same name and return
        /// the Unity3D type; with no name given, the label gets an empty name.
        /// </summary>
        public new static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent) {
            return new cuiLabel_Unity3D(parent, String.Empty);
        }

        public new static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent, String name) {
            return new cuiLabel_Unity3D(parent, name);
        }

        public static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent, String val, String name) {
            cuiLabel_Unity3D win = new cuiLabel_Unity3D(parent, val, name);

            return win;
        }

        // dtTextInterface
        public static cuiLabel_Unity3D makeLabel_Unity3D(cuiWindow parent, dtTextInterface text, String name) {
            cuiLabel_Unity3D win = new cuiLabel_Unity3D(parent, text, name);

            return win;
        }
        #endregion factory methods

        protected override void drawThis() {
            // anchor will draw
        }

        /**
         * Retrieve the unity type associated with this window: the type layouts name.
         */
        public override System.Type getUnityType() {
            return typeof(cuiLabel);
        }

        protected override void drawBorder() {
            // Adds nothing to the base border drawing.
            base.drawBorder();
        }

        public override int getRequiredHeight() {
            // Height and width are both measured by the anchor rather than the base label, so
            // layout code sees the anchor's figures.
            return anchor.getRequiredHeight();
        }

        public override int getRequiredWidth() {
            return anchor.getRequiredWidth();
        }

        #region cuiAnchoredwindow methods
        public cuiAnchoredWindow Parent {
            get {
                // Null when the parent is absent or not anchored.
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

        protected override int returnStringIndex(Vector2i pt) {
            // Hit testing is delegated: the anchor maps a point to an index in the string.
            return anchor.returnStringIndex(pt);
        }

        protected override void destroyThis() {
            base.destroyThis();

            anchor.destroyAnchor();
        }

        #region vars that can trigger an update event
        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager) {
            base.handle_OnWindowManagerChange(windowManager);
            if (anchor != null) {
                anchor.WindowManagerChange(this);
            }
        }

        protected override void sendOnWindowOrderChange() {
            base.sendOnWindowOrderChange();
            if (anchor != null) {
                // Order changes become depth changes on the anchor.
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
                    // Told after the base stores the new name, so the anchor reads the new value
                    // from the window.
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
                    // Sends the value read back through the getter.
                    anchor.updateWindowActiveRec(this.WindowShow);
                }
            }
        }

        public override bool Show {
            get {
                return base.Show;
            }
            set {
                // Assigning the current value does nothing, so the anchor is not told twice.
                bool change = this.show != value;
                if (change) {
                    base.Show = value;

                    if (anchor != null) {
                        // Only the show change is sent; unlike WindowShow, this setter does not
                        // refresh the anchor's active state.
                        anchor.ShowChange(this, this.show);
                    }
                }
            }
        }

        protected override bool setRotation(float newRot) {
            // The anchor follows rotation only when the base reports a change, and that result is
            // returned.
            bool changed = base.setRotation(newRot);
            if (changed) {
                if (anchor != null) {
                    anchor.RotChange(this);
                }
            }
            return changed;
        }

        protected override bool updateWindowPos() {
            // Position and size changes reach the anchor only when the base returns true; false
            // passes straight back.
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
                // Passes the handler's argument as the window whose parent changed.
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
