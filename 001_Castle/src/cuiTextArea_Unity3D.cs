/*
 * Renders a multi-line text area through a Unity 3D text-mesh anchor. Cursor placement is worked
 * out in the anchor's local 3D space. Mouse clicks map to a letter through the line under the
 * point. Up and down moves probe the target line at the cursor's current x position. Every change
 * the base accepts is passed on to the anchor afterwards. The changes covered are name,
 * visibility, rotation, position, size, depth order, parent and window manager. Required size,
 * cursor screen position and string-index lookups are all answered by the anchor.
 */
using Castle.Units;
using UnityEngine;


namespace Castle
{
    public class cuiTextArea_Unity3D : cuiTextArea_Unity, cuiAnchoredTextWindow, cuiAnchoredWindow
    {
        /// <summary>
        /// This is set in each constructor body, after the base constructor, so it is null during
        /// base construction. It is protected so the mobile subclass can use it.
        /// </summary>
        protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

        protected cuiTextArea_Unity3D(cuiWindow parent, string name)
            : base(parent, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiTextArea_Unity3D(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiTextArea_Unity3D(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }

        /// <summary>
        /// The constructors are protected, so these three factory overloads are the public way to
        /// create a text area.
        /// </summary>
        public static cuiTextArea_Unity3D makeTextArea_Unity3D(cuiWindow parent, string name = "")
        {
            cuiTextArea_Unity3D retval = new cuiTextArea_Unity3D(parent, name);
            return retval;
        }
        public static cuiTextArea_Unity3D makeTextArea_Unity3D(cuiWindow parent, string val, string name)
        {
            cuiTextArea_Unity3D retval = new cuiTextArea_Unity3D(parent, val, name);
            return retval;
        }
        public static cuiTextArea_Unity3D makeTextArea_Unity3D(cuiWindow parent, dtTextInterface text, string name)
        {
            cuiTextArea_Unity3D retval = new cuiTextArea_Unity3D(parent, text, name);
            return retval;
        }
        /// <summary>
        /// This is empty and the base is not called, so nothing is drawn by this class itself.
        /// </summary>
        protected override void drawThis()
        {
        }

        protected override void lineShiftCursor(int direction)
        {
            int currentLine = anchor.TextMesh.CursorMesh.line + direction;
            
            CursorMesh cursorMesh = anchor.TextMesh.CursorMesh;
            if (0 <= currentLine && currentLine < anchor.TextMesh.Lines)
            {
                // The cursor's x, taken from vertex 0 of its mesh, is compared with this line's
                // horizontal extent. The probe point is always at the line's vertical middle.
                Castle.Units.Regionf regionf = anchor.TextMesh.getLineRegion(currentLine);
                
                Vector3 currentPointLoacl3D;
                currentPointLoacl3D = new Vector3();
                if (regionf.x <= cursorMesh.Vert(0).x && cursorMesh.Vert(0).x < regionf.x + regionf.width)
                {
                    currentPointLoacl3D = new Vector3(cursorMesh.Vert(0).x, regionf.y + regionf.height / 2, 0);
                }
                else if (cursorMesh.Vert(0).x < regionf.x)
                {
                    currentPointLoacl3D = new Vector3(regionf.x, regionf.y + regionf.height / 2, 0);                    
                    LetterMeshLine lmlLine = anchor.TextMesh.getLine(currentLine);
                    if (lmlLine.Count > 0)
                    {
                        CursorPosition = lmlLine.list[0].totalPosition; return;
                    }
                }
                else if (cursorMesh.Vert(0).x >= regionf.x + regionf.width)
                {
                    currentPointLoacl3D = new Vector3(regionf.x + regionf.width, regionf.y + regionf.height / 2, 0);                    
                    LetterMeshLine lmlLine = anchor.TextMesh.getLine(currentLine);
                    if (lmlLine.Count > 0)
                    {
                        CursorPosition = lmlLine.list[lmlLine.Count-1].totalPosition+1; return;
                    }
                }
                // When the probe hits no letter, the cursor stays where it was.
                LetterMesh currentLetter = anchor.TextMesh.getLetterByCoord(currentPointLoacl3D);
                if (currentLetter != null)
                {
                    // A newline or carriage-return letter under the probe puts the cursor one
                    // position before it.
                    if (currentLetter.ch == '\n' || currentLetter.ch == '\r')
                        CursorPosition = currentLetter.totalPosition - 1;
                    else
                        CursorPosition = currentLetter.totalPosition;

                }
            }
        }

        
        #region Sizes
        public override int getRequiredHeight()
        {
            return anchor.getRequiredHeight();
        }

        public override int getRequiredWidth()
        {
            return anchor.getRequiredWidth();
        }
        #endregion
        #region AnchorWindow
        #region Properties
        public cuiAnchoredWindow Parent
        {
            get
            {
                return parent as cuiAnchoredWindow;
            }
        }
        public override Vector2i CursorScreenPosition
        {
            get 
            { 
                // The anchor computes this point from its text mesh instead of the base's 2D
                // layout.
                return anchor.getCursorScreenUpperLeftPoint();
            }
        }
        #endregion
        #region Methods
        protected override int returnStringIndex(Vector2i pt)
        {
            return anchor.returnStringIndex(pt);
        }

        //must be done in 3d 
        protected override void jumpCursor(Vector2i mousePoint)
        {
            // The screen point is converted to anchor-local 3D coordinates before the line is
            // looked up. A click outside every line puts the cursor at Value.Length + 1.
            LetterMeshLine currentLine = anchor.TextMesh.getLine(anchor.PointToLocal3D(mousePoint));
            if (currentLine != null)
            {
                int letterCount = currentLine.getLetter(anchor.PointToLocal3D(mousePoint));
                // When the hit index lies beyond the last letter's position, the cursor goes one
                // before it if that last letter is a line break, and otherwise to the index
                // itself.
                if (currentLine[currentLine.Count-1] != null && letterCount > currentLine[currentLine.Count - 1].totalPosition)
                {
                    if (currentLine[currentLine.Count-1].ch == '\n' || currentLine[currentLine.Count-1].ch == '\r')
                        CursorPosition = letterCount - 1;
                    else
                        CursorPosition = letterCount;
                }
                else
                    CursorPosition = letterCount;
            }
            else
                CursorPosition = Value.Length + 1;
        }

        public cuiWindowAnchor Anchor { get { return anchor; } }

        public cuiWindow getWindow()
        {
            return this;
        }

        protected override void destroyThis()
        {
            // The base is torn down before the anchor is destroyed.
            base.destroyThis();
            anchor.destroyAnchor();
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
                // The anchor is notified only when the visibility actually flips. It receives the
                // show field as the base setter left it.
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
        #region Callback Changes

        protected override bool setRotation(float newRot)
        {
            bool retval = base.setRotation(newRot);
            // Rotation reaches the anchor only if the base accepted it.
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
        #endregion

        #region TextWindow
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
                // An offset change is forwarded as a position change, with no null check.
                anchor.PosChange(this);
            }
        }
        #endregion
        #endregion
    }
}
