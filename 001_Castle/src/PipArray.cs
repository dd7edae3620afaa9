/*
 * Shows a row of pips, each a cuiGraphicControl subwindow whose image switches among four resource
 * paths by state. Pips are tracked by name in an ordered list without duplicates. In setPipState
 * the integer index picks the name, the name picks the subwindow, and the state picks the path
 * assigned to its ResourcePath. The four paths and the name list are saved as attributes and
 * restored in order, with paths resolved through dtManager.
 */
using Castle.Generics;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PipArray : Castle.cuiWindow_Unity3D
{
    //-----------------------------------------------------------------
    //  VARIABLES
    //-----------------------------------------------------------------
    #region VARIABLES
    private static Castle.cuiFactory.MakeWindowType makePipArrayDelegate;
    /// <summary>
    /// Resource path for the Disabled state; this and the Unfilled, Filled and Active paths below
    /// stay empty until set.
    /// </summary>
    protected string pipDisabled = string.Empty;
    protected string pipUnfilled = string.Empty;
    protected string pipFilled = string.Empty;
    protected string pipActive = string.Empty;
    /// <summary>
    /// List order defines pip indexes: position 0 is the pip addressed by index 0.
    /// </summary>
    protected List<string> pipSubWindowNames = new List<string>();
    #endregion

    //===================================================================
    //  CONSTRUCTORS
    //===================================================================
    #region CONSTRUCTORS
    protected PipArray(Castle.cuiWindow parent, string name) :
        base(parent, name)
    {
    }

    public static void registerFactoryMethod()
    {
        string Type = "PipArray";

        if (makePipArrayDelegate == null)
            makePipArrayDelegate = new Castle.cuiFactory.MakeWindowType(makePipArray);

        Castle.cuiFactory.addMakeTypeFunction(Type, makePipArrayDelegate);
    }
    public static PipArray makePipArray(string name = "", System.Collections.Generic.List<Castle.cuiAttributePair> attributes = null,
                                     System.Collections.Generic.List<Castle.cuiWindowDataType> children = null, Castle.cuiWindow parent = null)
    {
        PipArray window = new PipArray(parent, name);
        window.setWindowDataAttributes(attributes);
        return window;
    }
    #endregion

    //===================================================================
    //  METHODS
    //===================================================================
    #region METHODS
    public void setPipState(int index, PipState state)
    {
        // Example: with names ["A","B"], setPipState(1, Filled) sets B's ResourcePath to
        // PipFilled. An index past the end, or a name that does not resolve to a
        // cuiGraphicControl, throws inside the try. The exception is only logged with
        // Debug.LogError, so the caller sees no error.
        try
        {
            Castle.cuiGraphicControl pipGraphic = getSubWindowByName(pipSubWindowNames[index]) as Castle.cuiGraphicControl;

            pipGraphic.ResourcePath = getPipResourcePath(state);
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public string PipDisabled
    {
        get
        {
            return this.pipDisabled;
        }
        set
        {
            this.pipDisabled = value;
        }
    }

    public string PipUnfilled
    {
        get
        {
            return this.pipUnfilled;
        }
        set
        {
            this.pipUnfilled = value;
        }
    }

    public string PipFilled
    {
        get
        {
            return this.pipFilled;
        }
        set
        {
            this.pipFilled = value;
        }
    }

    public string PipActive
    {
        get
        {
            return this.pipActive;
        }
        set
        {
            this.pipActive = value;
        }
    }

    /// <summary>
    /// A value outside the declared states, such as (PipState)9, falls to default and yields an
    /// empty path.
    /// </summary>
    protected string getPipResourcePath(PipState state)
    {
        switch (state)
        {
            case PipState.Active:
                return PipActive;
            case PipState.Disabled:
                return PipDisabled;
            case PipState.Unfilled:
                return PipUnfilled;
            case PipState.Filled:
                return PipFilled;
            default:
                return string.Empty;
        }
    }

    public void clearPipSubWindows()
    {
        // Forgets the names only; the subwindows stay as children.
        this.pipSubWindowNames.Clear();
    }

    public void appendPipSubWindow(string subWindowName)
    {
        // A name already present is ignored, so it keeps its first position and index.
        if (!this.pipSubWindowNames.Contains(subWindowName))
        {
            this.pipSubWindowNames.Add(subWindowName);
        }
    }

    public void appendPipSubWindow(Castle.cuiGraphicControl subWindow)
    {
        // Reparents the control to this array when needed, before recording its name.
        if (subWindow.Parent != this)
        {
            subWindow.Parent = this;
        }

        appendPipSubWindow(subWindow.Name);
    }
    #endregion

    //-----------------------------------------------------------------
    //  SERIALIZATION
    //-----------------------------------------------------------------
    #region SERIALIZATION
    public override System.Collections.Generic.List<Castle.cuiAttributePair> getWindowDataAttributes()
    {
        System.Collections.Generic.List<Castle.cuiAttributePair> result = base.getWindowDataAttributes();
        result.Add(Castle.cuiFactory.makeAttr("PipDisabled", this.PipDisabled));
        result.Add(Castle.cuiFactory.makeAttr("PipUnfilled", this.PipUnfilled));
        result.Add(Castle.cuiFactory.makeAttr("PipFilled", this.PipFilled));
        result.Add(Castle.cuiFactory.makeAttr("PipActive", this.PipActive));

        // Each name becomes its own "PipSubWindowName" attribute in list order, which is what
        // restores the indexes on load.
        foreach (string s in this.pipSubWindowNames)
        {
            result.Add(Castle.cuiFactory.makeAttr("PipSubWindowName", s));
        }

        return result;
    }

    public override void setWindowDataAttributes(System.Collections.Generic.List<Castle.cuiAttributePair> attributes)
    {
        base.setWindowDataAttributes(attributes);

        Castle.cuiAttributePair currAttribute = null;

        // The loop tolerates a null list. Names are appended to whatever the list already holds,
        // since loading does not clear it, and duplicates are skipped.
        for (int i = 0; attributes != null && i < attributes.Count; i++)
        {
            currAttribute = attributes[i];
            if (currAttribute.Key == "PipDisabled")
            {
                // Each path is resolved through dtManager's getTextValue, with no fallback to the
                // raw text.
                this.PipDisabled = Castle.dtManager.getDTManager().getTextValue(currAttribute.Value);
            }
            if (currAttribute.Key == "PipUnfilled")
            {
                this.PipUnfilled = Castle.dtManager.getDTManager().getTextValue(currAttribute.Value);
            }
            if (currAttribute.Key == "PipFilled")
            {
                this.PipFilled = Castle.dtManager.getDTManager().getTextValue(currAttribute.Value);
            }
            if (currAttribute.Key == "PipActive")
            {
                this.PipActive = Castle.dtManager.getDTManager().getTextValue(currAttribute.Value);
            }
            if (currAttribute.Key == "PipSubWindowName")
            {
                this.appendPipSubWindow(currAttribute.Value);
            }
        }
    }
    #endregion

    //-----------------------------------------------------------------
    //  METHODS
    //-----------------------------------------------------------------
    #region METHODS
    public enum PipState
    {
        /// <summary>
        /// Declared order gives Disabled the value 0 through Active the value 3.
        /// </summary>
        Disabled,
        Unfilled,
        Filled,
        Active
    }
    #endregion
}
