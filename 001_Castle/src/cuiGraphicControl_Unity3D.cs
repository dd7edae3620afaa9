
/*
 * A graphic control that draws nothing itself and keeps an orthographic window anchor in step with
 * its name, depth, visibility, rotation, position, size, parent and window manager. Each override
 * lets the base class apply the change first and then forwards it to the anchor, and destruction
 * tears down the base before the anchor.
 */
using UnityEngine;

using System;

using Castle;
using Castle.Generics;
using Castle.Units;

using Defines = Castle.Defines;

namespace Castle {
    public class cuiGraphicControl_Unity3D : cuiGraphicControl,
        cuiAnchoredWindow { // cuiAnchoredWindow
        /// <summary>
        /// Set in the constructor body after the base constructor returns; the null checks cover
        /// any override reached before then.
        /// </summary>
        protected cuiWindowAnchor_Unity3DOrtho anchor;

        public cuiGraphicControl_Unity3D(cuiWindow parent, String name) :
            base(parent, name) {
            anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// Left empty, so this class adds no drawing of its own.
        /// </summary>
        protected override void drawThis() {
        }

        #region cuiAnchoredwindow methods
        public cuiAnchoredWindow Parent {
            get {
                // Only an anchored parent is returned; otherwise null.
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
                // Window order changes reach the anchor as depth changes.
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
                    // Uses the value read back through the getter.
                    anchor.updateWindowActiveRec(this.WindowShow);
                }
            }
        }

        public override bool Show {
            get {
                return base.Show;
            }
            set {
                // Skips everything when the value is unchanged, so repeated assignments send
                // nothing to the anchor.
                bool change = this.show != value;
                if (change) {
                    base.Show = value;

                    if (anchor != null) {
                        anchor.ShowChange(this, this.show);
                        // Then refreshes the anchor's active state from WindowShow, not from the
                        // new Show value.
                        anchor.updateWindowActiveRec(this.WindowShow);
                    }
                }
            }
        }

        protected override bool setRotation(float newRot) {
            // The anchor hears of rotation only when the base reports a change; that result is
            // returned as is.
            bool changed = base.setRotation(newRot);
            if (changed) {
                if (anchor != null) {
                    anchor.RotChange(this);
                }
            }
            return changed;
        }

        protected override bool updateWindowPos() {
        	// Position and size follow the same rule: the anchor is told only when the base
        	// reports a change, and that boolean is returned.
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
                // Passes the window given to the handler rather than this.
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
