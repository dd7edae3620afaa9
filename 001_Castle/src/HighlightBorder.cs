/*
 * Provides a Border variant with its own factory name "HighlightBorder" and its own Unity type. It
 * adds no attributes and leaves all serialization and layout to Border. The constructor hooks
 * onFirstShow to the show event, and that handler detaches itself the first time the window is
 * shown.
 */
using Castle.Generics;
using System;
using UnityEngine;

public class HighlightBorder : Border
{
    //-----------------------------------------------------------------
    //  VARIABLES
    //-----------------------------------------------------------------
    #region VARIABLES
    private static Castle.cuiFactory.MakeWindowType makeHighlightBorderDelegate;
    #endregion

    //===================================================================
    //  CONSTRUCTORS
    //===================================================================
    #region CONSTRUCTORS
    protected HighlightBorder(Castle.cuiWindow parent, string name) :
        base(parent, name)
    {
        // The subscription lasts until the first show notification carrying true.
        onWindowShowEvent += onFirstShow;
    }

    public static void registerFactoryMethod()
    {
        string Type = "HighlightBorder";

        if (makeHighlightBorderDelegate == null)
            makeHighlightBorderDelegate = new Castle.cuiFactory.MakeWindowType(makeHighlightBorder);

        Castle.cuiFactory.addMakeTypeFunction(Type, makeHighlightBorderDelegate);
    }

    public static HighlightBorder makeHighlightBorder(string name = "", System.Collections.Generic.List<Castle.cuiAttributePair> attributes = null,
                                     System.Collections.Generic.List<Castle.cuiWindowDataType> children = null, Castle.cuiWindow parent = null)
    {
        HighlightBorder window = new HighlightBorder(parent, name);
        // Attributes go straight to Border's override, which applies them, unblocks layout and
        // runs setSizing.
        window.setWindowDataAttributes(attributes);
        return window;
    }
    #endregion

    protected void onFirstShow(Castle.cuiWindow sender, bool windowShow)
    {
        // Hide notifications (false) keep the handler subscribed.
        if (windowShow)
        {
            onWindowShowEvent -= onFirstShow;
        }
    }

    //-----------------------------------------------------------------
    //  SERIALIZATION
    //-----------------------------------------------------------------
    #region SERIALIZATION
    public override System.Collections.Generic.List<Castle.cuiAttributePair> getWindowDataAttributes()
    {
        // Both serialization overrides return or apply exactly what Border does.
        System.Collections.Generic.List<Castle.cuiAttributePair> result = base.getWindowDataAttributes();
        return result;
    }

    public override void setWindowDataAttributes(System.Collections.Generic.List<Castle.cuiAttributePair> attributes)
    {
        base.setWindowDataAttributes(attributes);
    }
    #endregion

    //-----------------------------------------------------------------
    //  METHODS
    //-----------------------------------------------------------------
    #region METHODS
    public override Type getUnityType()
    {
        // Reports the subclass type rather than Border.
        return typeof(HighlightBorder);
    }
    #endregion
}
