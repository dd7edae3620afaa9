/*
 * Splits a panel into a title bar and a content area, found among its sub-windows by the names
 * "TitleBar" and "ContentWindow". Title height, title width and the title background's resource
 * path arrive as attributes or through properties, and each change reruns setSizing. setSizing
 * sizes the title from a fraction of the screen height and gives the content whatever height lies
 * below it. It does nothing until the panel has a WindowManager, so the constructor also hooks a
 * handler that runs it on the first update event; parent resizes rerun it as well.
 */
using UnityEngine;
using System.Collections.Generic;

using Castle.Units;

namespace Castle
{
    public class TitledPanel : cuiWindow_Unity3D
    {
        
        /// <summary>
        /// Cached between calls and set only when a matching sub-window is found, so it keeps the
        /// last match.
        /// </summary>
        private cuiWindow title;
        private cuiWindow content;

        /// <summary>
        /// Fraction of the screen height, converted to pixels in setSizing.
        /// </summary>
        protected float titleHeight;
        protected float titleWidth;
        protected string titleResourcePath;

        protected TitledPanel(cuiWindow parent, string name) : base(parent,name)
        {
            // Subscribes Update, which runs setSizing once and then unsubscribes itself.
            base.OnUpdateEvent += new Defines.OnWindowUpdate(this.Update);
        }

        private static cuiFactory.MakeWindowType sfMakeTitledPanelFunc;
        public static void registerFactoryMethod()
        {
            string wType = "TitledPanel";
            if (sfMakeTitledPanelFunc == null)
            {
                sfMakeTitledPanelFunc = new cuiFactory.MakeWindowType(TitledPanel.makeTitledPanel);
            }
            cuiFactory.addMakeTypeFunction(wType, sfMakeTitledPanelFunc);

        }

        public static TitledPanel makeTitledPanel(string name = "", List<cuiAttributePair> attributes = null, List<cuiWindowDataType> children = null, cuiWindow parent = null)
        {
            TitledPanel retVal = new TitledPanel(parent,name);
            retVal.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
            return retVal;
        }

        private void Update()
        {
            this.setSizing();
            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this handler runs only on the first event.
            OnUpdateEvent -= new Defines.OnWindowUpdate(this.Update);
        }

        protected override void onParentSizeChange(cuiWindow sender)
        {
            base.onParentSizeChange(sender);
            this.setSizing();
        }

        public float TitleHeight
        {
            get { return titleHeight; }
            set { titleHeight = value; this.setSizing(); }
        }

        public float TitleWidth
        {
            get { return titleWidth; }
            set { titleWidth = value; this.setSizing(); }
        }

        public string TitleResourcePath
        {
            get { return titleResourcePath; }
            set { titleResourcePath = value; this.setSizing(); }
        }

        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> retAtts = base.getWindowDataAttributes();
            // Written with the current culture's ToString and read back with Convert.ToSingle,
            // which also uses the current culture.
            retAtts.Add(cuiFactory.makeAttr("TitleHeight", this.titleHeight.ToString()));
            retAtts.Add(cuiFactory.makeAttr("TitleWidth", this.titleWidth.ToString()));
            retAtts.Add(cuiFactory.makeAttr("TitleResourcePath", this.titleResourcePath));
            return retAtts;
        }

        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair att = null;
            // The list must not be null here; makeTitledPanel substitutes an empty list.
            for (int i = 0; i < attributes.Count; i++)
            {
                att = attributes[i];
                if (att.Key == "TitleHeight")
                {
                    this.TitleHeight = System.Convert.ToSingle(att.value);
                }
                else if (att.Key == "TitleWidth")
                {
                    this.TitleWidth = System.Convert.ToSingle(att.value);
                }
                else if (att.Key == "TitleResourcePath")
                {
                    // The value is first looked up as a text key in dtManager. An empty result
                    // falls back to the raw value as the path.
                    string val = dtManager.getDTManager().getTextValue(att.value);
                    if (val == string.Empty)
                    {
                        val = att.value;
                    }
                    this.TitleResourcePath = val;
                }
            }

        }

        private void setSizing()
        {
            if (this.WindowManager != null)
            {
                // When several sub-windows share a name, the last one wins.
                for (int i = 0; i < this.SubWindows.Count; i++)
                {
                    if (this.SubWindows[i].Name == "TitleBar")
                    {
                        title = this.SubWindows[i];
                    }
                    else if (this.SubWindows[i].Name == "ContentWindow")
                    {
                        content = this.SubWindows[i];
                    }
                }
                // Local pixel values. Both stay 0 when there is no title bar, so the content then
                // fills the whole panel.
                int TitleHeight = 0;
                int TitleStart = 0;
                if (title != null)
                {
                    Castle.Units.Vector2i sSize = this.WindowManager.getViewport().ScreenSize;
                    // For example, a 1080-pixel-high screen with titleHeight 0.05 gives a 54-pixel
                    // title.
                    TitleHeight = (int)(sSize.y * this.titleHeight);
                    // The relative width is applied first; Size then keeps the resulting width and
                    // overrides the height with the pixel value.
                    title.RelativeSize = new Castle.Units.Vector2f(titleWidth, 0);
                    title.Size = new Castle.Units.Vector2i(title.Size.x, TitleHeight);
                    Castle.Units.Vector2i titlePos = title.Pos;
                    TitleStart = titlePos.y;
                    // Creates a background that fills the title bar when none exists and a path is
                    // set. Otherwise an existing background only has its path swapped when it
                    // differs.
                    if (title.Background == null && titleResourcePath != null)
                    {
                        title.Background =
                            cuiGraphicControl.makeGraphicControl
                            (
                            title,
                            this.titleResourcePath,
                            "TitleBarBackground"
                            );
                        title.Background.RelativeSize = new Castle.Units.Vector2f(1,1);
                        title.Background.RelativePos = new Castle.Units.Vector2f(0,0);
                    }
                    else if (title.Background != null && titleResourcePath != title.Background.ResourcePath)
                    {
                        title.Background.ResourcePath = titleResourcePath;
                    }
                    title.SizeCoordinates = cuiWindow.Coordinates.LocalRelative;
                    title.PositionCoordinates = cuiWindow.Coordinates.LocalRelative;
                }
                if (content != null)
                {
                    // The content takes the panel height left below the title's bottom edge. A
                    // 400-pixel panel with a 54-pixel title at y 6 gives (400 - 60) / 400 = 0.85
                    // and a position of y 60.
                    content.RelativeSize = new Castle.Units.Vector2f(1, (float)(this.Size.y - (TitleHeight + TitleStart)) / (float)this.Size.y);
                    content.Pos = new Castle.Units.Vector2i(0, TitleHeight + TitleStart);
                    content.SizeCoordinates = cuiWindow.Coordinates.LocalRelative;
                    content.PositionCoordinates = cuiWindow.Coordinates.LocalRelative;
                }
            }
        }

    }
}
