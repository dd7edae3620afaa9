/*
 * Gives the legacy radio button group a Unity orthographic window anchor, created in the
 * constructor, so a scene object follows the group. Each change is forwarded to the anchor after
 * the base class applies it. Position, size and rotation are forwarded only when the base reports
 * a change, and visibility only when the value differs. Name, depth, window manager, window show,
 * parent and child offset are forwarded on every set. Destroying the group destroys the anchor
 * after the base teardown.
 */
namespace Castle
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class cuiRadioButtonGroupLegacy_Unity3D : cuiRadioButtonGroupLegacy, cuiAnchoredWindow
    {
        protected cuiWindowAnchor_Unity3DOrtho anchor;

        public cuiRadioButtonGroupLegacy_Unity3D(cuiWindow parent, int rows, int columns, string name) : base(parent, rows, columns, name)
        {
            this.anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// Empty, so the group draws nothing of its own here.
        /// </summary>
        protected override void drawThis()
        {
        }

        public cuiAnchoredWindow Parent
        {
            get
            {
                if (base.parent is cuiAnchoredWindow)
                {
                    return (cuiAnchoredWindow) base.parent;
                }
                return null;
            }
        }

        public cuiWindowAnchor Anchor =>
            this.anchor;

        public cuiWindow getWindow() => 
            this;

        protected override void destroyThis()
        {
            base.destroyThis();
            this.anchor.destroyAnchor();
        }

        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            if (this.anchor != null)
            {
                this.anchor.WindowManagerChange(this);
            }
        }

        protected override void sendOnWindowOrderChange()
        {
            base.sendOnWindowOrderChange();
            if (this.anchor != null)
            {
                this.anchor.DepthChange(this);
            }
        }

        public override string Name
        {
            get => 
                base.Name;
            set
            {
                base.Name = value;
                if (this.anchor != null)
                {
                    this.anchor.NameChange(this);
                }
            }
        }

        public override bool WindowShow
        {
            get => 
                base.WindowShow;
            set
            {
                // Passes the value read back from the base getter, not the argument, so the anchor
                // gets whatever the base settled on.
                base.WindowShow = value;
                if (this.anchor != null)
                {
                    this.anchor.updateWindowActiveRec(base.WindowShow);
                }
            }
        }

        public override bool Show
        {
            get => 
                base.Show;
            set
            {
                // Setting the current value does nothing, and the anchor hears only of real
                // changes.
                bool flag = this.show != value;
                if (flag)
                {
                    base.Show = value;
                    if (this.anchor != null)
                    {
                        this.anchor.ShowChange(this, this.show);
                    }
                }
            }
        }

        protected override bool setRotation(float newRot)
        {
            bool flag = base.setRotation(newRot);
            if (flag && (this.anchor != null))
            {
                this.anchor.RotChange(this);
            }
            return flag;
        }

        /// <summary>
        /// Forwards to the anchor only when the base reports a real move, and returns that result
        /// unchanged.
        /// </summary>
        protected override bool updateWindowPos()
        {
            if (base.updateWindowPos())
            {
                if (this.anchor != null)
                {
                    this.anchor.PosChange(this);
                }
                return true;
            }
            return false;
        }

        protected override bool updateWindowSize()
        {
            if (base.updateWindowSize())
            {
                if (this.anchor != null)
                {
                    this.anchor.SizeChange(this);
                }
                return true;
            }
            return false;
        }

        protected override void handle_OnParentChange(cuiWindow self)
        {
            // The base handler runs first, so any parent state it updates is in place before the
            // anchor is told.
            base.handle_OnParentChange(self);
            if (this.anchor != null)
            {
                this.anchor.ParentChange(self);
            }
        }

        public override Castle.Units.Vector2i ChildScreenOffset
        {
            get => 
                base.ChildScreenOffset;
            set
            {
                base.ChildScreenOffset = value;
                // Every assignment, even one that leaves the offset unchanged, reaches the anchor
                // as a position change.
                this.anchor.PosChange(this);
            }
        }
    }
}
