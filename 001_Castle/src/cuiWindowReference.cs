/*
 * A window that shows a layout loaded from a resource path. The XML layout reader reads the
 * layout, which is attached under an inner child window named after this one plus ".Ref"; both
 * windows stretch to full relative size. Changing the path replaces that content. When saved, the
 * window records its path as an attribute and skips the inner window, so the layout is rebuilt
 * from the path rather than stored. It also carries a Unity orthographic anchor, which is
 * destroyed along with the window.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
namespace Castle
{
    public class cuiWindowReference : cuiWindow, cuiAnchoredWindow
    {
        private cuiWindow referenceWindow;
        protected cuiWindowDataType referenceDataType;
        protected cuiWindowAnchor_Unity3DOrtho anchor;
        private string resourcePath = string.Empty;

        #region Static Construction.
        /// <summary>
        /// The inner window must exist before ResourcePath is set, because loading attaches to it;
        /// an empty filePath equals the initial empty path, so nothing is loaded.
        /// </summary>
        protected cuiWindowReference(cuiWindow parent, string name, string filePath)
            : base(parent, name)
        {
            RelativeSize = new Vector2f(1, 1);
            referenceWindow = cuiWindow.makeWindow(this, name + ".Ref");
            referenceWindow.RelativeSize = new Vector2f(1, 1);
            ResourcePath = filePath;

            anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }
        public static cuiWindowReference makeWindowReference(cuiWindow parent, string name, string filePath)
        {
            return new cuiWindowReference(parent, name, filePath);
        }
        public static cuiWindowReference makeWindowReference(cuiWindow parent, string name)
        {
            return new cuiWindowReference(parent, name, string.Empty);
        }
        #endregion Static Construction.
        
        /**
         * Returns the path that the window reference uses to load its layout.
         */
        public string ResourcePath {
            get { return resourcePath; }
            // Reloads only on a real change; the new layout replaces the one under ReferenceWindow.
            set { if (resourcePath != value) setResourcePath(value); }
        }
        public cuiWindow ReferenceWindow { get { return referenceWindow; } }

        /// <summary>
        /// Loads first, then destroys every existing child of the inner window, iterating a ToArray
        /// snapshot rather than the live list, and attaches the new top window; resourcePath is
        /// updated last.
        /// </summary>
        protected void setResourcePath(string path)
        {
            cuiLayoutReader_XML xml = new cuiLayoutReader_XML();
            xml.loadFromResource(path, null);
            referenceDataType = xml.getTopWindowDataType();
            foreach (cuiWindow loaded in ReferenceWindow.SubWindows.ToArray()) loaded.destroy();
            ReferenceWindow.addSubWindow(xml.getTopWindow());
            resourcePath = path;
        }

        /// <summary>
        /// Draws nothing of its own.
        /// </summary>
        protected override void drawThis()
        {
        }

        // Anchored Window Interface.
        public cuiAnchoredWindow Parent {
            // Null when the parent window does not implement cuiAnchoredWindow.
            get { if (parent is cuiAnchoredWindow)return (cuiAnchoredWindow)parent; else return null; }
        }

        public cuiWindowAnchor Anchor { get { return anchor; } }

        // Garbage Collection.
        public cuiWindow getWindow(){ return this; }
        /// <summary>
        /// Serialization records this window's type as cuiWindow.
        /// </summary>
        public override Type getUnityType() { return typeof(cuiWindow); }

        protected override void destroyThis()
        {
            base.destroyThis();
            anchor.destroyAnchor();
        }

        // Serialization Methods.
        public override cuiWindowDataType getWindowData(cuiWindow[] ignore)
        {
            // TrimStart removes leading characters drawn from the set in "Castle.", not the prefix
            // as a whole string; "Castle.cuiWindow" still becomes "cuiWindow" because lowercase c
            // is not in that set.
            cuiWindowDataType retval = new cuiWindowDataType(null, getUnityType().ToString().TrimStart("Castle.".ToCharArray()), Name);
            retval.attributes = getWindowDataAttributes();
            bool test;
            foreach (cuiWindow win in SubWindows)
            {
                // Background windows, the inner layout window and ignored windows are left out,
                // since the layout comes back from ResourcePath on load.
                if (!isBackground(win) && win != ReferenceWindow)
                {
                    test = true;
                    for (int iter = 0; iter < ignore.Length; iter++)
                    {
                        if (win == ignore[iter])
                        {
                            test = false;
                            break;
                        }
                    }
                    if (test)
                    {
                        retval.children.Add(win.getWindowData(ignore));
                    }
                }
            }
            foreach (cuiStyler styler in getStylersByType<cuiStyler>())
            {
                retval.stylers.Add(styler.getSerialData());
            }
            return retval;
        }
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            // Only ResourcePath is acted on, and it calls setResourcePath directly, so the layout
            // reloads even when the path is unchanged.
            if (attributes == null) return;
            foreach (cuiAttributePair pair in attributes)
            {
                switch (pair.Key)
                {
                    case "ResourcePath":
                        string path = pair.value;
                        setResourcePath(path);
                        break;
                }
            }
        }
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> retval = base.getWindowDataAttributes();
            retval.Add(cuiFactory.makeAttr("ResourcePath", ResourcePath));
            return retval;
        }
    }
}
