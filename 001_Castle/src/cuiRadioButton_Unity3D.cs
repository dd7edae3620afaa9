/*
 * Presents a radio button through an orthographic 3D anchor that also carries text mesh content.
 * Three protected constructors take a name, a value string or a dtTextInterface, and each builds
 * its own cuiTextMeshWindowAnchor_Unity3DOrtho once the base is set up. Two static factories
 * expose the value and text forms. Every state override updates the base first and then forwards
 * the change to the anchor, so the anchor always reads the updated window. Destroying the button
 * destroys the anchor after the base teardown.
 */
using Castle.Units;
using UnityEngine;

namespace Castle
{
    public class cuiRadioButton_Unity3D : cuiRadioButton_Unity, cuiAnchoredTextWindow, cuiAnchoredWindow
    {
        /// <summary>
        /// Owned by this button: created in each constructor and released in destroyThis.
        /// </summary>
        protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;

        protected cuiRadioButton_Unity3D(cuiWindow parent, string name)
            : base(parent, name)
        {
            // Assigned after the base constructor returns. Overrides triggered during base
            // construction would find it null, hence the null checks below.
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiRadioButton_Unity3D(cuiWindow parent, string val, string name)
            : base(parent, val, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        protected cuiRadioButton_Unity3D(cuiWindow parent, dtTextInterface text, string name)
            : base(parent, text, name)
        {
            anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
        }
        /// <summary>
        /// Factory for the value-string constructor; both val and name default to empty strings.
        /// </summary>
        public static cuiRadioButton_Unity3D makeRadioButton_Unity3D(cuiWindow parent, string val = "", string name = "")
        {
            return new cuiRadioButton_Unity3D(parent, val, name);
        }
        /// <summary>
        /// Factory for the text-interface constructor, for content that is not a plain string.
        /// </summary>
        public static cuiRadioButton_Unity3D makeRadioButton_Unity3D(cuiWindow parent, dtTextInterface text, string name = "")
        {
            return new cuiRadioButton_Unity3D(parent, text, name);
        }

        /// <summary>
        /// Draw the Radio Button.
        /// </summary>
        protected override void drawThis()
        {
        }

        /// <summary>
        /// The type layouts name.
        /// </summary>
        public override System.Type getUnityType()
        {
            // Reports the general radio button type instead of this Unity subclass.
            return typeof(cuiRadioButton);
        }

        /// <summary>
        /// A get accesor on the parent casted to Window.
        /// </summary>
        public cuiAnchoredWindow Parent { get { return (parent is cuiAnchoredWindow) ? (cuiAnchoredWindow)parent : null; } }
        public cuiWindow getWindow() { return this; }
        public cuiWindowAnchor Anchor { get { return anchor; } }

        protected override void destroyThis()
        {
            base.destroyThis();
            // The anchor is torn down only after the base teardown.
            anchor.destroyAnchor();
        }
        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            // The anchor is told after the base has recorded the new window manager, so it sees
            // the current one.
            if (anchor != null) { anchor.WindowManagerChange(this); }
        }
        protected override void sendOnWindowOrderChange()
        {
            base.sendOnWindowOrderChange();
            // The anchor updates its depth only after the base has sent the order change.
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
                // The protected show field is checked before the base setter runs, so re-setting
                // the current state does nothing. For example, Show = true on a shown button calls
                // neither the base nor the anchor.
                bool changen = show != value;
                if (changen)
                {
                    base.Show = value;
                    // Hands the anchor the field's value after the base update, not the requested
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
            // Only a rotation that the base reports as changed reaches the anchor.
            if (changen && anchor != null) { anchor.RotChange(this); }
            return changen;
        }
        /// <summary>
        /// Update the position.
        /// </summary>
        protected override bool updateWindowPos()
        {
            // The anchor is notified only when the base says the position moved; the result is
            // returned as is.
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
                // Size changes follow the same rule as position: the anchor is notified only on a
                // reported change.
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
        /// This setter calls the anchor without a null check, so it depends on the constructor
        /// having completed.
        /// </summary>
        public override Vector2i ChildScreenOffset { get { return base.ChildScreenOffset; } set { base.ChildScreenOffset = value; anchor.PosChange(this); } }
       }
}
