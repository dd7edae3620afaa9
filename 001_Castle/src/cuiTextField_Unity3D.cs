/*
 * Shows a single-line text field through a Unity 3D text-mesh anchor. The anchor measures the
 * required size, finds the letter under a screen point, and places the cursor on screen. Each
 * state change the base class accepts is forwarded to the anchor afterwards. The changes covered
 * are name, visibility, rotation, position, size, depth order, parent and window manager. The
 * anchor is created in every constructor and destroyed after base teardown.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiTextField_Unity3D : cuiTextField_Unity, cuiAnchoredTextWindow, cuiAnchoredWindow
    {
        /// <summary>
        /// This is assigned after the base constructor has returned, so overrides that run earlier
        /// see null. It is protected so the mobile subclass can reach it.
        /// </summary>
        protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;
        
        protected cuiTextField_Unity3D(cuiWindow parent, string name) : base(parent, name)
        {
            
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiTextField_Unity3D(cuiWindow parent, string val, string name) : base(parent, val, name)
        {
            
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiTextField_Unity3D(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name)
        {
            
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// These factories are the public way to create the field, because the constructors are
        /// protected.
        /// </summary>
        public static cuiTextField_Unity3D makeTextField_Unity3D(cuiWindow parent, string name = "")
        {
            cuiTextField_Unity3D retval = new cuiTextField_Unity3D(parent, name);
            
            return retval;
        }
        public static cuiTextField_Unity3D makeTextField_Unity3D(cuiWindow parent, string val, string name)
        {
            cuiTextField_Unity3D retval = new cuiTextField_Unity3D(parent, val, name);
            
            return retval;
        }
        public static cuiTextField_Unity3D makeTextField_Unity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextField_Unity3D retval = new cuiTextField_Unity3D(parent, text, name);
            
            return retval;
        }

        protected override void destroyThis()
        {
            // This runs the base teardown first, then destroys the anchor without a null check.
            base.destroyThis();
            anchor.destroyAnchor();
        }
        /// <summary>
        /// This is empty and the base is not called, so the field draws nothing of its own.
        /// </summary>
        protected override void drawThis()
        {
        }

        protected override void jumpCursor(Vector2i mousePoint)
        {
            // The anchor resolves the screen point to a letter mesh. With no letter under the
            // point, the cursor goes to Value.Length + 1.
            LetterMesh letterMesh = anchor.getLetterAtPoint(mousePoint);
            if (letterMesh != null)
            {
                    // Clicking a newline or carriage return puts the cursor one before that
                    // letter's position. For example, position 8 gives 7. Any other letter puts
                    // the cursor at its own position.
                    if (letterMesh.ch == '\n' || letterMesh.ch == '\r')
                        CursorPosition = letterMesh.totalPosition - 1;
                    else
                        CursorPosition = letterMesh.totalPosition;
            }
            else
                CursorPosition = Value.Length + 1;
        }

        public override int getRequiredHeight()
        {
            return anchor.getRequiredHeight();
        }

        public override int getRequiredWidth()
        {
            return anchor.getRequiredWidth();
        }

        public cuiAnchoredWindow Parent
        {
            get
            {
                // This is null when the parent is not an anchored window.
                return parent as cuiAnchoredWindow;
            }
        }
        public cuiWindowAnchor Anchor { get { return anchor; } }

        public cuiWindow getWindow()
        {
            return this;
        }

        protected override int returnStringIndex(Vector2i pt)
        {
            return anchor.returnStringIndex(pt);
        }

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

                // The field show is read before the change, so only a real transition calls the
                // base and then notifies the anchor with the updated field.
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
        #region Callback

        protected override bool setRotation(float newRot)
        {
            bool retval = base.setRotation(newRot);
            // The anchor is told only when the base accepted the rotation, and the base's result
            // is returned unchanged.
            if (retval)
                if (anchor != null)
                    anchor.RotChange(this);
            return retval;
        }

        protected override bool updateWindowPos()
        {
            // The anchor hears about a position change only when the base reports one.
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
            // The same rule applies to size: the anchor is notified only when the base changed it.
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

        
        #region TextField
        public override Vector2i ChildScreenOffset
        {
            get
            {
                return base.ChildScreenOffset;
            }
            set
            {
                base.ChildScreenOffset = value;
                // An offset change is reported to the anchor as a move, unconditionally.
                anchor.PosChange(this);
            }
        }

        public override Vector2i CursorScreenPosition
        {
            // The anchor takes this point from its text mesh, not from the base's layout.
            get { return anchor.getCursorScreenUpperLeftPoint(); }
        }
        #endregion
    }
}
