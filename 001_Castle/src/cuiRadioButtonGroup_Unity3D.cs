/*
 * Keeps a radio button group's Unity scene objects in step with the window through an orthographic
 * 3D anchor. The constructor creates a cuiWindowAnchor_Unity3DOrtho for the group. Each override
 * runs the base behaviour first and then reports the change to the anchor: name, visibility,
 * rotation, position, size, parent, window manager, draw order and child offset. Destroying the
 * group tears the anchor down after the base teardown.
 */
using Castle.Units;
using System;
using UnityEngine;

namespace Castle
{
    public class cuiRadioButtonGroup_Unity3D : cuiRadioButtonGroup, cuiAnchoredWindow
    {
        /// <summary>
        /// Owned by this group: created in the constructor and released in destroyThis.
        /// </summary>
        protected cuiWindowAnchor_Unity3DOrtho anchor;

        protected cuiRadioButtonGroup_Unity3D(cuiWindow parent, string uid, string name)
            : base(parent, uid, name)
        {
            // The anchor is set only after the base constructor has run. Any override reached
            // during base construction would see a null anchor, which is why most overrides check
            // it first.
            anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }
        /// <summary>
        /// The constructor is protected, so callers go through this factory; the name defaults to
        /// an empty string.
        /// </summary>
        public static cuiRadioButtonGroup_Unity3D makeRadioButtonGroup_Unity3D(cuiWindow parent, string uid, string name = "")
        {
            cuiRadioButtonGroup_Unity3D rbg = null;
            rbg = new cuiRadioButtonGroup_Unity3D(parent, uid, name);
            return rbg;
        }

        /// <summary>
        /// Draw the Radio Button Group.
        /// </summary>
        protected override void drawThis()
        {
            // Do nothing, this is a container.
        }
        /// <summary>
        /// A get accesor on the parent casted to Window.
        /// </summary>
        public cuiAnchoredWindow Parent { get { return (parent is cuiAnchoredWindow) ? (cuiAnchoredWindow)parent : null; } }
        /// <summary>
        /// Reports the general group type rather than this Unity subclass.
        /// </summary>
        public override System.Type getUnityType() { return typeof(cuiRadioButtonGroup); }
        public cuiWindowAnchor Anchor { get { return anchor; } }

        /// <summary>
        /// Gives anchor code the window itself through the cuiAnchoredWindow interface.
        /// </summary>
        public cuiWindow getWindow() { return this; }

        protected override void destroyThis()
        {
            base.destroyThis();
            // The anchor is destroyed only after the base teardown has finished.
            anchor.destroyAnchor();
        }
        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            // Each override from here on follows the same order: update the base state first, then
            // notify the anchor so it reads the new values.
            if (anchor != null) { anchor.WindowManagerChange(this); }
        }
        protected override void sendOnWindowOrderChange()
        {
            base.sendOnWindowOrderChange();
            if (anchor != null) { anchor.DepthChange(this); }
        }
        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                if (anchor != null) { anchor.NameChange(this); }
            }
        }

        public override bool WindowShow
        {
            get
            {
                return base.WindowShow;
            }

            set
            {
                base.WindowShow = value;
                if (anchor != null) { anchor.updateWindowActiveRec(WindowShow); }
            }
        }

        public override bool Show
        {
            get
            {
                return base.Show;
            }

            set
            {
                // Compares against the protected show field before the base setter runs. Setting
                // the current value skips both the base and the anchor; for example, Show = false
                // while already hidden does nothing.
                bool changen = show != value;
                if (changen)
                {
                    base.Show = value;
                    // Passes the field as it stands after the base setter, not the requested
                    // value.
                    if (anchor != null) { anchor.ShowChange(this, show); }
                }
            }
        }
        /// <summary>
        /// Change the rotation.
        /// </summary>
        protected override bool setRotation(float newRot)
        {
            bool changen = base.setRotation(newRot);
            // The anchor hears only of rotations that the base reports as real changes; the same
            // flag is returned to the caller.
            if (changen && anchor != null) { anchor.RotChange(this); }
            return changen;
        }
        /// <summary>
        /// Update the position.
        /// </summary>
        protected override bool updateWindowPos()
        {
            // The anchor is notified only when the base reports that the position moved, and that
            // result is passed back unchanged.
            if (base.updateWindowPos())
            {
                if (anchor != null) { anchor.PosChange(this); }
                return true;
            }
            return false;
        }
        protected override bool updateWindowSize()
        {
            if (base.updateWindowSize())
            {
                if (anchor != null) { anchor.SizeChange(this); }
                return true;
            }
            return false;
        }
        protected override void handle_OnParentChange(cuiWindow self)
        {
            base.handle_OnParentChange(self);
            if (anchor != null) { anchor.ParentChange(self); }
        }
        /// <summary>
        /// Unlike the other overrides, this setter calls the anchor without a null check, so it
        /// must not run before construction has finished.
        /// </summary>
        public override Vector2i ChildScreenOffset { get { return base.ChildScreenOffset; } set { base.ChildScreenOffset = value; anchor.PosChange(this); } }

    }
}
