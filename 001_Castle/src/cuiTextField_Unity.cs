/*
 * A single-line text window drawn as a non-wrapping immediate-mode GUI label, with a "|" marker at
 * the cursor while focused and editable. Size queries measure Value with the same render style
 * used for drawing. A button-0 release inside the window places the cursor through the style's
 * index lookup and takes focus; events left unused pass to the base class.
 */
using System;

using Castle;
using Castle.Units;

// Unity dependent 
using UnityEngine;
 
using Castle;

// default for text wrapping is *no* wrap
namespace Castle {
///\ingroup unity
public class cuiTextField_Unity : cuiTextField {

    //-----------------------
    // members
    //-----------------------
    // data
    protected bool drawCursor = true;
    /// <summary>
    /// Stays GUIStyle.none until the first drawThis, so size queries before any draw measure with
    /// that style.
    /// </summary>
    private GUIStyle defaultRenderStyle = GUIStyle.none;
    private System.Guid guid = System.Guid.NewGuid();
    /// <summary>
    /// Only calcScrollPosition writes this horizontal offset.
    /// </summary>
    private UnityEngine.Vector2 scrollPosition = new UnityEngine.Vector2(0,0);

    //-----------------------
    // static "constructors"
    //-----------------------
    protected cuiTextField_Unity(cuiWindow parent, string name)
    :   base(parent, name) {
        // Each constructor marks the base text window as single-line.
        multiline = false;
    }

    protected cuiTextField_Unity(cuiWindow parent, string val, string name)
        :   base(parent, val, name) {
        multiline = false;
    }

    protected cuiTextField_Unity(cuiWindow parent, dtTextInterface text,  string name)
        :   base(parent, text, name) {
        multiline = false;
    }

    ///\name static construction functions
    ///\{
    /**
    * Construct a textField.  Don't forget to call AddWindow to put it into 
    * the window heigharchy.
    * \param parent this window's requested parent
    * \param name this window's requested name
    */
    static public cuiTextField_Unity makeTextField_Unity(cuiWindow parent, string name="") {
        cuiTextField_Unity newWin = new cuiTextField_Unity(parent, name);
        return newWin;
    }

    static public cuiTextField_Unity makeTextField_Unity(cuiWindow parent, string val, string name) {
        cuiTextField_Unity newWin = new cuiTextField_Unity(parent, val, name);
        return newWin;
    }

    static public cuiTextField_Unity makeTextField_Unity(cuiWindow parent, 
    dtTextInterface text, string name) {
        cuiTextField_Unity newWin = new cuiTextField_Unity(parent, text, name);
        return newWin;
    }

    ///\}

    public override int getRequiredHeight() {
        // Height of Value, without the cursor marker, at the window's current width.
        return (int)getRenderStyle().CalcHeight(new GUIContent(Value), Size.x);
    }

    public override int getRequiredWidth() {
        float retMin, retMax;
        getRenderStyle().CalcMinMaxWidth(new GUIContent(Value), 
            out retMin, out retMax);
        // The minimum width from CalcMinMaxWidth, truncated to an int.
        return (int)retMin;
    }

    protected override void drawThis() {
        defaultRenderStyle=new GUIStyle(GUI.skin.textField);

        Rect renderArea = getDrawRect();
        
        Color saveColor = GUI.skin.settings.cursorColor;
        GUIStyle style = getRenderStyle();
        
        // Cursor colour is only overridden when a font is set, and restored after the label is
        // drawn.
        if (Font!=null)
            GUI.skin.settings.cursorColor=style.normal.textColor;

        GUI.SetNextControlName(guid.ToString());
        
        GUI.Label(renderArea, getDrawValue(), style);
        
        GUI.skin.settings.cursorColor=saveColor;
    }

    protected virtual string getDrawValue() {
        if (!Focused || ReadOnly || ! drawCursor)
            return DrawValue;
        else {
            int cursor=CursorPosition;
            if (cursor>DrawValue.Length) cursor=DrawValue.Length;
            return DrawValue.Insert(cursor, "|");
        }
    }
    
    protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {
        
        // Acts only on an unused button-0 release inside the window.
        if (! mouseEvent.Used && containsScreenPos(mouseEvent.Pos) &&
            mouseEvent.button(0) == cuiMouseEvent.MouseState.RELEASE) {
            jumpCursor(mouseEvent.Pos);
            mouseEvent.use();
            // focus grab
            if (windowManager != null) windowManager.setWindowFocus(this);
        }
    
        // Anything not consumed above, including releases outside the window, goes to the base
        // handler.
        if (!mouseEvent.Used) base.receiveMouseInput(mouseEvent);
    }

    protected virtual void jumpCursor(Vector2i mousePoint) {
        CursorPosition=returnStringIndex(mousePoint);
    }

    protected override int returnStringIndex(Vector2i pt) {
        // The point is mapped directly, with no scroll offset added.
        return getRenderStyle().GetCursorStringIndex(
            getDrawRect(), 
            new GUIContent(getDrawValue()),
            new Vector2(pt.x, pt.y));
    }

    /// <summary>
    /// Without a font the skin's textField copy is returned unchanged; with one, a style is built
    /// from the font and wrapping turned off.
    /// </summary>
    protected override GUIStyle getRenderStyle() {
        if (Font==null) 
            return defaultRenderStyle;
        
        GUIStyle style = dtFactory.makeGUIStyle(Font);
        style.wordWrap=false;
        
        return style;
    }

    private Rect getDrawRect() {
        Vector2i pt=getScreenPos();
        // don't ask why.  it doesn't work otherwise
        return new Rect(pt.x, pt.y, Size.x - 4, Size.y - 2);
    }

    private void calcScrollPosition(GUIStyle style) {
        TextEditor te = (TextEditor)GUIUtility.GetStateObject(
                        typeof(TextEditor), GUIUtility.keyboardControl);

        // find out if the cursor is in the right hand side of the text area;
        // if it is, scroll over.
        if (te!= null) {
            // Reads the keyboard-focused control's TextEditor state; a cursor at x 180 in a 150 px
            // window sets the offset to 30.
            if (te.graphicalCursorPos.x>=Size.x) {
                scrollPosition.x = te.graphicalCursorPos.x-Size.x;
            }
        }
    }

    public override System.Type getUnityType() {
        // Reports the base cuiTextField type rather than this subclass.
        return typeof(cuiTextField);
    }
} // class
} // namespace

/* vim: set autoindent noai: */
