/*
 * Pairs a snappable, draggable window with a Unity 3D orthographic window anchor. Every change the
 * base class accepts is relayed to the anchor once the base has applied it. The changes covered
 * are name, visibility, rotation, position, size, depth order, parent and window manager. The
 * window draws nothing itself, and its anchor is torn down right after the base teardown. Parent
 * and Anchor expose the anchored-window chain to callers.
 */
using Castle.Units;
using System;

namespace Castle
{
    public class cuiSnappableDraggableWindow_Unity3D : cuiSnappableDraggableWindow, cuiAnchoredWindow
    {
        #region Fields

        /// <summary>
        /// The anchor is set in the constructor body, after the base constructor has already run.
        /// Overrides reached before then see null, hence the null checks in the handlers.
        /// </summary>
        protected cuiWindowAnchor_Unity3DOrtho anchor;

        #endregion
        #region Constructors
        protected cuiSnappableDraggableWindow_Unity3D(cuiWindow parent, string name)
            : base(parent, name)
        {

            anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// The constructor is protected, so this factory is the public entry point.
        /// </summary>
        public static cuiSnappableDraggableWindow_Unity3D makeSnappableDraggableWindow_Unity3D(cuiWindow parent, string name = "")
        {
            cuiSnappableDraggableWindow_Unity3D retval = new cuiSnappableDraggableWindow_Unity3D(parent, name);
            return retval;
        }
        #endregion
        /// <summary>
        /// The body is empty and the base draw is not called, so this window renders nothing of its
        /// own here.
        /// </summary>
        protected override void drawThis()
        {
        }
        #region AnchoredWindow

        #region Properties


        public cuiAnchoredWindow Parent
        {
            get
            {
                // This returns null when there is no parent or the parent is not an anchored
                // window.
                return parent as cuiAnchoredWindow;
            }
        }
        public cuiWindowAnchor Anchor { get { return anchor; } }
        #endregion
        #region Methods
        public cuiWindow getWindow()
        {
            return this;
        }

        protected override void destroyThis()
        {
            // The base is destroyed first, then the anchor. There is no null check here, so this
            // assumes construction completed.
            base.destroyThis();
            anchor.destroyAnchor();
        }

        public override Type getUnityType()
        {
            // Returns the base snappable-draggable type, not this subclass.
            return typeof(cuiSnappableDraggableWindow);
        }

        #endregion

        #region Specialized Message Handlers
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
        #endregion
        #region Attributes
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                
                base.Name = value;
                if (anchor != null)
                    anchor.NameChange(this);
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
                // The anchor receives the WindowShow value read back after the base setter, not
                // the raw argument.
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
                // This compares against the field before the change, so repeated sets to the same
                // value neither call the base nor notify the anchor.
                bool showChanged = (show != value);
                if (showChanged)
                {
                    base.Show = value;
                    if (anchor != null)
                        anchor.ShowChange(this, show);
                }
            }
        }

        #endregion

        #region CallBack Changes

        protected override bool setRotation(float newRot)
        {
            bool retval = base.setRotation(newRot);
            // The anchor is notified only if the base accepted the new rotation.
            if (retval)
                if (anchor != null)
                    anchor.RotChange(this);
            return retval;
        }

        protected override bool updateWindowPos()
        {
            // The anchor hears about a move only when the base reports that the position changed.
            if(base.updateWindowPos())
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
        #endregion
        #region SnappableDraggWindow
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
                // An offset change is forwarded as a position change, with no null check and no
                // test of a return value.
                anchor.PosChange(this);
            }
        }
        #endregion
        #endregion
    }
}
