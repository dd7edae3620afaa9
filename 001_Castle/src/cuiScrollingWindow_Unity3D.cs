/*
 * Binds a scrolling window to a Unity 3D orthographic anchor object. Each window change that the
 * base class accepts is passed on to the anchor after the base has handled it, so the anchor
 * always reads the updated state. The changes covered are name, visibility, rotation, position,
 * size, depth order, parent and window manager. The anchor lives exactly as long as the window: it
 * is created in the constructor and destroyed after the base teardown. Parent and Anchor let
 * callers walk a chain of anchored windows.
 */
using Castle.Units;
using System;

namespace Castle
{
    public class cuiScrollingWindow_Unity3D : cuiScrollingWindow, cuiAnchoredScrollingWindow, cuiAnchoredWindow
    {
        /// <summary>
        /// The anchor is assigned in the constructor body, which C# runs only after the base
        /// constructor returns. Any override reached before that point finds anchor null, which is
        /// why the handlers below check for null before notifying it.
        /// </summary>
        protected cuiScrollingWindow_Unity3D(cuiWindow parent, string name = "") : base(parent, name)
        {
            anchor = new cuiScrollingWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// The constructors are protected, so this static factory is the public way to create the
        /// window.
        /// </summary>
        public static cuiScrollingWindow_Unity3D makeScrollingWindow_Unity3D(cuiWindow parent, string name = "")
        {
            cuiScrollingWindow_Unity3D retval = new cuiScrollingWindow_Unity3D(parent, name);
            return retval;
        }

        #region AnchoredWindow
        #region Fields

        private cuiScrollingWindowAnchor_Unity3DOrtho anchor;

        #endregion

        public cuiWindow getWindow()
        {
            return this;
        }

        // Properties

        public cuiAnchoredWindow Parent
        {
            get
            {
                // This is null when the parent is missing or is not itself an anchored window.
                return base.Parent as cuiAnchoredWindow;
            }
        }
        public cuiWindowAnchor Anchor { get { return anchor; } }

        //Methods

        public override System.Type getUnityType()
        {
            // Reports the base scrolling-window type rather than this Unity3D subclass.
            return typeof(cuiScrollingWindow);
        }

        // Destructors and Constructors
        protected override void destroyThis()
        {
            // The base teardown runs first and the anchor is destroyed last. This setter has no
            // null check, so it relies on the constructor having assigned the anchor.
            base.destroyThis();
            anchor.destroyAnchor();
        }

        // Specialized Message Handlers
        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            if (anchor != null)
                anchor.WindowManagerChange(this);
        }
        protected override void sendOnWindowOrderChange()
        {
            base.sendOnWindowOrderChange();
            if (anchor != null)
                anchor.DepthChange(this);
        }

        // Attributes
        public override string Name
        {
            set
            {                
                base.Name = value;
                if (anchor != null)
                    anchor.NameChange(this);
            }
            get
            {
                return base.Name;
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
                if (anchor != null)
                    anchor.updateWindowActiveRec(WindowShow);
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
                // show is the base field as it was before the change. The anchor is told only on a
                // real transition, and it receives the field as base.Show left it.
                bool showChanged = (show != value);
                if (showChanged)
                {
                    base.Show = value;
                    if (anchor != null)
                        anchor.ShowChange(this, show);
                }
            }
        }

        protected override bool setRotation(float newRot)
        {
            // The anchor is told only when the base reports that the rotation was actually
            // applied. The same result is returned to the caller.
            bool retval = base.setRotation(newRot);
            if (retval)
                if (anchor != null)
                    anchor.RotChange(this);
            return retval;
        }

        protected override bool updateWindowPos()
        {
            if (base.updateWindowPos())
            {
                if (anchor != null)
                    anchor.PosChange(this);
                return true;
            }
            return false;
        }

        protected override bool updateWindowSize()
        {
            if (base.updateWindowSize())
            {
                if (anchor != null)
                    anchor.SizeChange(this);
                return true;
            }
            return false;
        }

        protected override void handle_OnParentChange(cuiWindow self)
        {
            base.handle_OnParentChange(self);
            if (anchor != null)
                anchor.ParentChange(self);
        }

        #endregion
        #region ScrollingWindow

        #region Properties

        public override Vector2i ChildScreenOffset
        {
            get
            {
                return base.ChildScreenOffset;
            }
            set
            {
                base.ChildScreenOffset = value;
                // A change of child offset is reported to the anchor as a position change. It is
                // sent unconditionally, because the base setter returns no result to test.
                anchor.PosChange(this);
            }
        }

        public override Vector2i ScrollPos
        {
            get
            {
                return base.ScrollPos;
            }
            set
            {
                // This forwards straight to the base. Unlike ChildScreenOffset, it does not notify
                // the anchor.
                base.ScrollPos = value;
            }
        }
        #endregion
        #endregion
    }
}
