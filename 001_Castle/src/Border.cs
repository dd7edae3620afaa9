/*
 * Builds a frame of four graphic pieces (top, left, right and bottom) that takes its parent's size
 * and follows it. Each piece is found by name among the subwindows or created lazily from
 * BorderResourcePath. setSizing lays the pieces out from BorderSize and Spacing, which are
 * fractions of the screen width or height as chosen by ScreenOptions. Layout stays blocked by
 * prevent_SetSize until setWindowDataAttributes has applied an attribute list. After that it
 * reruns on the first update, on parent resizes and whenever a layout property changes. Changing
 * the resource path destroys the cached pieces so they are rebuilt from the new path.
 */
using Castle.Generics;
using System;
using System.Collections.Generic;

public class Border : Castle.cuiWindow_Unity3D
{
    //-----------------------------------------------------------------
    //  VARIABLES
    //-----------------------------------------------------------------
    #region VARIABLES
    private static Castle.cuiFactory.MakeWindowType makeBorderDelegate;
    /// <summary>
    /// Parent size seen by the first-update check. It starts at (0,0), so a parent with a nonzero
    /// size triggers a layout there, and it is written nowhere else.
    /// </summary>
    private Castle.Units.Vector2i parentSize = new Castle.Units.Vector2i(0, 0);
    /// <summary>
    /// Cached border pieces. Each stays null until its property getter finds or creates it, and
    /// removeBorderWindows resets all four to null.
    /// </summary>
    private Castle.cuiGraphicControl _top;
    private Castle.cuiGraphicControl _left;
    private Castle.cuiGraphicControl _right;
    private Castle.cuiGraphicControl _bottom;
    /// <summary>
    /// Selects which screen axis BorderSize and Spacing scale against; NONE leaves both at zero
    /// pixels.
    /// </summary>
    protected ScreenOptionTypes screenOptions = new ScreenOptionTypes();
    /// <summary>
    /// A fraction of the chosen screen dimension, not pixels: on a 1000-pixel axis, 0.01 gives a
    /// 10-pixel thick frame.
    /// </summary>
    protected float borderSize = 0f;
    protected float spacing = 0f;
    protected string borderResourcePath = string.Empty;
    #endregion

    //===================================================================
    //  CONSTRUCTORS
    //===================================================================
    #region CONSTRUCTORS
    protected Border(Castle.cuiWindow parent, string name) :
        base(parent, name)
    {
        // Runs on the first update only, because InitializeBorder removes itself from the event.
        OnUpdateEvent += InitializeBorder;
    }

    /// <summary>
    /// The delegate is created once and reused; each call registers it again under "Border".
    /// </summary>
    public static void registerFactoryMethod()
    {
        string Type = "Border";

        if (makeBorderDelegate == null)
            makeBorderDelegate = new Castle.cuiFactory.MakeWindowType(makeBorder);

        Castle.cuiFactory.addMakeTypeFunction(Type, makeBorderDelegate);
    }

    public static Border makeBorder(string name = "", List<Castle.cuiAttributePair> attributes = null,
                                     List<Castle.cuiWindowDataType> children = null, Castle.cuiWindow parent = null)
    {
        // Attributes are applied straight away; a null list is passed on as empty because
        // setWindowDataAttributes walks it without a check.
        Border window = new Border(parent, name);
        window.setWindowDataAttributes(attributes ?? new List<Castle.cuiAttributePair>());
        return window;
    }
    #endregion

    //===================================================================
    //  PROPERTIES
    //===================================================================
    protected Castle.cuiGraphicControl top
    {
        get
        {
            // Lazy lookup: an existing subwindow named "Top" that is a cuiGraphicControl is
            // reused, otherwise one is created from BorderResourcePath, so reading this property
            // can add a child window.
            if (_top == null)
            {
                _top = getSubWindowByName("Top") as Castle.cuiGraphicControl;

                if (_top == null)
                {
                    _top = Castle.cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Top");
                }
            }

            return _top;
        }
    }

    protected Castle.cuiGraphicControl left
    {
        get
        {
            // Same find-or-create rule as top, using the name "Left".
            if (_left == null)
            {
                _left = getSubWindowByName("Left") as Castle.cuiGraphicControl;

                if (_left == null)
                {
                    _left = Castle.cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Left");
                }
            }

            return _left;
        }
    }

    protected Castle.cuiGraphicControl right
    {
        get
        {
            // Same find-or-create rule as top, using the name "Right".
            if (_right == null)
            {
                _right = getSubWindowByName("Right") as Castle.cuiGraphicControl;

                if (_right == null)
                {
                    _right = Castle.cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Right");
                }
            }

            return _right;
        }
    }

    protected Castle.cuiGraphicControl bottom
    {
        get
        {
            // Same find-or-create rule as top, using the name "Bottom".
            if (_bottom == null)
            {
                _bottom = getSubWindowByName("Bottom") as Castle.cuiGraphicControl;

                if (_bottom == null)
                {
                    _bottom = Castle.cuiGraphicControl.makeGraphicControl(this, BorderResourcePath, "Bottom");
                }
            }

            return _bottom;
        }
    }

    private void InitializeBorder()
    {
        // Lays the frame out when a parent exists and its size differs from the cached one, then
        // caches that size. The handler unsubscribes whether or not it did any work, and setSizing
        // itself still does nothing if attributes have not been applied yet.
        if (this.parent != null && this.parentSize != this.parent.Size)
        {
            setSizing();
            this.parentSize = this.parent.Size;
        }
        OnUpdateEvent -= InitializeBorder;
    }

    /// <summary>
    /// Detect if the parent window has changed its size
    /// </summary>
    protected override void onParentSizeChange(Castle.cuiWindow sender)
    {
        base.onParentSizeChange(sender);
        // Runs after the base handling so the pieces are recomputed against the parent's new size.
        setSizing();
    }

    public ScreenOptionTypes ScreenOptions
    {
        get { return screenOptions; }
        set
        {
            // Each layout setter stores the value and reruns setSizing, which does nothing while
            // attributes are loading.
            screenOptions = value;
            setSizing();
        }
    }

    public float BorderSize
    {
        get { return borderSize; }
        set
        {
            borderSize = value;
            setSizing();
        }
    }

    public float Spacing
    {
        get { return spacing; }
        set
        {
            spacing = value;
            setSizing();
        }
    }

    public string BorderResourcePath
    {
        get
        {
            return borderResourcePath;
        }
        set
        {
            // Only a real change rebuilds. The old pieces are destroyed, and the next getter
            // access, such as inside setSizing, recreates them from the new path.
            if (borderResourcePath != value)
            {
                borderResourcePath = value;
                removeBorderWindows();
                setSizing();
            }
        }
    }

    protected void removeBorderWindows()
    {
        // Destroys whichever pieces have been cached and clears all four fields, so the getters
        // look them up or create them again.
        if (_top != null)
        {
            _top.destroy();
        }
        if (_bottom != null)
        {
            _bottom.destroy();
        }
        if (_left != null)
        {
            _left.destroy();
        }
        if (_right != null)
        {
            _right.destroy();
        }
        _top = null;
        _bottom = null;
        _left = null;
        _right = null;
    }

    public enum ScreenOptionTypes
    {
        NONE,
        WIDTH,
        HEIGHT
    }

    protected override List<Castle.cuiWindow> getBackgroundWindows()
    {
        // The base list may be null; a list is created only when there are pieces to add.
        List<Castle.cuiWindow> result = base.getBackgroundWindows();
        
        // Reading each getter here creates any missing piece, so the check fails only if a
        // creation returns null.
        if (top != null && left != null && right != null && bottom != null)
        {
            if (result == null)
                result = new List<Castle.cuiWindow>();

            result.Add(top);
            result.Add(left);
            result.Add(right);
            result.Add(bottom);
        }

        return result;
    }

    /// <summary>
    /// Reading top, left, right and bottom here may create those pieces as a side effect.
    /// </summary>
    public override bool isBackground(Castle.cuiWindow window) { return base.isBackground(window) || window == top || window == left || window == right || window == bottom; }

    //-----------------------------------------------------------------
    //  SERIALIZATION
    //-----------------------------------------------------------------
    #region SERIALIZATION
    public override List<Castle.cuiAttributePair> getWindowDataAttributes()
    {
        List<Castle.cuiAttributePair> result = base.getWindowDataAttributes();
        // ScreenOptions is written as its enum name, such as "WIDTH", and the floats with the
        // current culture's ToString.
        result.Add(Castle.cuiFactory.makeAttr("ScreenOptions", screenOptions.ToString()));
        result.Add(Castle.cuiFactory.makeAttr("BorderSize", borderSize.ToString()));
        result.Add(Castle.cuiFactory.makeAttr("Spacing", spacing.ToString()));
        result.Add(Castle.cuiFactory.makeAttr("BorderResourcePath", BorderResourcePath));
        return result;
    }

    public override void setWindowDataAttributes(List<Castle.cuiAttributePair> attributes)
    {
        // Blocks setSizing while the property setters below fire, so the layout is computed once
        // at the end from the final values.
        prevent_SetSize = true;
        base.setWindowDataAttributes(attributes);

        Castle.cuiAttributePair currAttribute = null;
        int i = 0;

        // BorderResourcePath gets a pass of its own before the other keys, so the pieces exist for
        // the new path before sizes are applied. The value is looked up through dtManager's
        // getTextValue, and an empty result means the raw attribute text is used as the path.
        for (i = 0; i < attributes.Count; i++)
        {
            currAttribute = attributes[i];
            if (currAttribute.Key == "BorderResourcePath")
            {
                string resTextValue = Castle.dtManager.getDTManager().getTextValue(currAttribute.value);
                if (resTextValue == String.Empty)
                {
                    resTextValue = currAttribute.value;
                }
                BorderResourcePath = resTextValue;
            }
        }

        // Second pass for numeric and enum values; a later duplicate key overwrites an earlier
        // one.
        for (i = 0; i < attributes.Count; i++)
        {
            currAttribute = attributes[i];
            if (currAttribute.Key == "ScreenOptions")
            {
                // Accepts the numeric form and the name. "1" converts to WIDTH. "WIDTH" makes
                // Convert.ToInt32 throw and falls through to Enum.Parse, which throws in turn for
                // an unknown name.
                try
                {
                    ScreenOptions = (ScreenOptionTypes)Convert.ToInt32(currAttribute.value);
                }
                catch (Exception)
                {
                    ScreenOptions = (ScreenOptionTypes)Enum.Parse(typeof(ScreenOptionTypes), currAttribute.value);
                }
            }
            else if (currAttribute.Key == "BorderSize")
                BorderSize = Convert.ToSingle(currAttribute.value);
            else if (currAttribute.Key == "Spacing")
                Spacing = Convert.ToSingle(currAttribute.value);
        }
        // Layout is unblocked only here. Because the field starts true, setSizing has no effect
        // until some attribute list has been applied.
        prevent_SetSize = false;

        setSizing();
    }
    #endregion

    //-----------------------------------------------------------------
    //  METHODS
    //-----------------------------------------------------------------
    #region METHODS
    private bool prevent_SetSize = true;
    private void setSizing()
    {
        // thiis is run when string properties are still setting, which will distort the coordinates.
        // This method can be run multiple times no harm done, so we just block it until we've finished loading serialized data.
        if (!prevent_SetSize && WindowManager != null)
        {
            // w is the piece thickness and spaceW how far each piece reaches outside the frame.
            // Both are pixels truncated toward zero, and both stay 0 with NONE.
            int w = 0;
            int spaceW = 0;

            if (screenOptions == ScreenOptionTypes.WIDTH)
            {
                w = (int)(WindowManager.getViewport().ScreenSize.x * borderSize);
                spaceW = (int)(WindowManager.getViewport().ScreenSize.x * spacing);
            }
            if (screenOptions == ScreenOptionTypes.HEIGHT)
            {
                w = (int)(WindowManager.getViewport().ScreenSize.y * borderSize);
                spaceW = (int)(WindowManager.getViewport().ScreenSize.y * spacing);
            }

            // The SizeCoordinates mode is saved and restored around copying the parent's Size, so
            // the mode is unchanged after the pixel size is set.
            if (Parent != null)
            {
                Coordinates coords = this.SizeCoordinates;

                this.Size = Parent.Size;

                this.SizeCoordinates = coords;
            }


            // Example with w = 10, spaceW = 5 and Size 200x100: top is 210x10 at (-5,-5) and
            // bottom is 210x10 at (-5,95). Left is 10x92 at (-5,4) and right is 10x92 at (195,4).
            // The sides start at w - spaceW - 1 and are 2w - 2 shorter than the full height, so
            // each overlaps top and bottom by one pixel.
            top.Size = new Castle.Units.Vector2i(Size.x + spaceW * 2, w);
            top.Pos = new Castle.Units.Vector2i(-spaceW, -spaceW);

            right.Size = new Castle.Units.Vector2i(w, Size.y + spaceW * 2 - 2 * w + 2);
            right.Pos = new Castle.Units.Vector2i(Size.x - right.Size.x + spaceW, -spaceW + w - 1);

            bottom.Size = new Castle.Units.Vector2i(Size.x + spaceW * 2, w);
            bottom.Pos = new Castle.Units.Vector2i(-spaceW, Size.y - bottom.Size.y + spaceW);

            left.Size = new Castle.Units.Vector2i(w, Size.y + spaceW * 2 - 2 * w + 2);
            left.Pos = new Castle.Units.Vector2i(-spaceW, -spaceW + w - 1);

            // Every subwindow, not only the four pieces, is switched to LocalRelative coordinates
            // after the pixel values are set.
            for (int i = 0; i < SubWindows.Count; i++)
            {
                SubWindows[i].PositionCoordinates = Castle.cuiWindow.Coordinates.LocalRelative;
                SubWindows[i].SizeCoordinates = Castle.cuiWindow.Coordinates.LocalRelative;
            }
        }
    }
    #endregion

    //-----------------------------------------------------------------
    //  METHODS
    //-----------------------------------------------------------------
    #region METHODS
    public override Type getUnityType()
    {
        // Reports Border itself; HighlightBorder overrides this to report its own type.
        return typeof(Border);
    }
    #endregion
}
