/*
 * A multiline text window drawn with Unity's immediate-mode GUI as a word-wrapped label inside a
 * scroll view, with a "|" marker inserted at the cursor while it is focused and editable. Scroll
 * state lives in scrollPosition, which drawThis reads and writes back each frame,
 * calcScrollPosition moves when the cursor changes under focus, and vertical mouse drags shift one
 * line at a time through scrollByLine. A mouse release maps the pointer to a string index through
 * the render style, offset by the scroll, and takes focus. Only the ScrollPosition setter raises
 * OnScrollPosition.
 */
using System;

using Castle;
using Castle.Units;

// Unity dependent 
using UnityEngine;
 
using Castle;

namespace Castle {
///\ingroup unity
public class cuiTextArea_Unity : cuiTextArea {
    /// <summary>
    /// Backing delegate for OnScrollPosition; null while nobody is subscribed.
    /// </summary>
    private Defines.BasicWindowDelegate fp;
    public event Defines.BasicWindowDelegate OnScrollPosition {
        add{ Defines.BasicWindowDelegate comparand; Defines.BasicWindowDelegate sum;
            // Lock-free add: combine with the value just read and store it only if fp still holds
            // that value, otherwise another thread changed it and the loop retries.
            do { comparand = fp; sum = comparand + value; } while(System.Threading.Interlocked.CompareExchange(ref fp, sum, comparand) != comparand);
        }
        remove{ Defines.BasicWindowDelegate comparand; Defines.BasicWindowDelegate sum;
            // Same retry loop as add, removing the handler instead.
            do { comparand = fp; sum = comparand - value; } while(System.Threading.Interlocked.CompareExchange(ref fp, sum, comparand) != comparand);
        }
    }
        
    //-----------------------
    // members
    //-----------------------
    // data
    private Vector2i startMousePos;
    /// <summary>
    /// Pixel offset of the scroll view; writes to this field directly, as drawThis and the scroll
    /// helpers do, raise no OnScrollPosition event.
    /// </summary>
    protected Vector2f scrollPosition = new Vector2f(0, 0);
    protected bool drawCursor = true;
    /// <summary>
    /// Holds GUIStyle.none until the first drawThis replaces it with a copy of the skin's textField
    /// style.
    /// </summary>
    private GUIStyle defaultRenderStyle = GUIStyle.none;
    /// <summary>
    /// Gives each instance its own control name for GUI.SetNextControlName.
    /// </summary>
    private System.Guid guid = System.Guid.NewGuid();

    //-----------------------
    // static "constructors"
    //-----------------------
    protected cuiTextArea_Unity(cuiWindow parent, string name)
    :   base(parent, name) {
        // Each constructor marks the base text window as multiline.
        multiline = true;
    }

    protected cuiTextArea_Unity(cuiWindow parent, string val, string name)
        :   base(parent, val, name) {
        multiline = true;
    }

    protected cuiTextArea_Unity(cuiWindow parent, dtTextInterface text,  string name)
        :   base(parent, text, name) {
        multiline = true;
    }

    ///\name static construction functions
    ///\{
    /**
    * Construct a textArea.  Don't forget to call AddWindow to put it into 
    * the window heigharchy.
    * \param parent this window's requested parent
    * \param name this window's requested name
    */
    static public cuiTextArea_Unity makeTextArea_Unity(cuiWindow parent, string name="") {
        cuiTextArea_Unity newWin = new cuiTextArea_Unity(parent, name);
        return newWin;
    }

    static public cuiTextArea_Unity makeTextArea_Unity(cuiWindow parent, string val, string name) {
        cuiTextArea_Unity newWin = new cuiTextArea_Unity(parent, val, name);
        return newWin;
    }

    static public cuiTextArea_Unity makeTextArea_Unity(cuiWindow parent, 
    dtTextInterface text, string name) {
        cuiTextArea_Unity newWin = new cuiTextArea_Unity(parent, text, name);
        return newWin;
    }

    ///\}

    public override int CursorPosition {
        get{ return base.CursorPosition; }
        set {
            // Scroll is recomputed only on a real change and only while focused, so moving the
            // cursor of an unfocused area leaves the view where it is.
            if (base.CursorPosition != value) {
                base.CursorPosition = value;
                if (Focused) {
                    calcScrollPosition(getRenderStyle());
                }
            }
        }
    }

    public Vector2f ScrollPosition {
        get { return scrollPosition; }
        set { 
            scrollPosition = value; 
            // The only path that notifies OnScrollPosition subscribers.
            if(null != fp) fp(this);
        }
    }

    public virtual void resetScroll() {
        // Writes the field directly, so no scroll event is raised.
        scrollPosition = new Vector2f(0,0);
    }

    protected override void drawThis() {
        // Refreshed from the current skin every draw, so getRenderStyle's fallback follows skin
        // changes.
        defaultRenderStyle=new GUIStyle(GUI.skin.textField);
        Rect scrollArea=getDrawRect();


        // The group makes later rects relative to the draw rect, which is why the scroll view
        // starts at (0,0).
        GUI.BeginGroup(scrollArea);

        
        GUIStyle hScroll=new GUIStyle(GUI.skin.horizontalScrollbar);
        // A fixed size of zero leaves the scrollbar unforced to a fixed size.
        hScroll.fixedHeight=0;
        hScroll.fixedWidth=0;
        GUIStyle vScroll=new GUIStyle(GUI.skin.verticalScrollbar);
        vScroll.fixedHeight=0;
        vScroll.fixedWidth=0;
        GUIStyle style = getRenderStyle();

        GUIContent contents=new GUIContent(getDrawValue());

        GUI.SetNextControlName(guid.ToString());

        Color oldCursorColor=GUI.skin.settings.cursorColor;
        
        // Cursor colour temporarily matches the text colour and is restored before the scroll view
        // ends.
        GUI.skin.settings.cursorColor=style.normal.textColor;

        // Content height gets a 10% margin: text measuring 200 px becomes 220; anything shorter
        // than the window is raised to Size.y so no vertical scrolling appears.
        float maxHeight=style.CalcHeight(contents, Size.x)*1.1f;
        
        if(maxHeight<Size.y) maxHeight=Size.y;

        Vector2 scrollPos= new Vector2(scrollPosition.x, scrollPosition.y);
        // BeginScrollView returns the position after any user scrolling, which is copied back into
        // the field.
        scrollPos=GUI.BeginScrollView(new Rect(0, 0, Size.x, Size.y), scrollPos, 
                new Rect(0, 0, Size.x, maxHeight), hScroll, vScroll);
        
        scrollPosition.x = scrollPos.x;
        scrollPosition.y = scrollPos.y;
        
        // The label is given ten times the window height so long text is not cut by its own rect;
        // the scroll view does the clipping.
        GUI.Label(new Rect(0, 0, Size.x, Size.y*10), contents.text, style);
        
        GUI.skin.settings.cursorColor=oldCursorColor;
        GUI.EndScrollView();
        GUI.EndGroup();
    }

    protected virtual string getDrawValue() {
        if (!Focused || ReadOnly || ! drawCursor)
            return DrawValue;
        else {
            int cursor=CursorPosition;
            if (cursor>DrawValue.Length) cursor=DrawValue.Length;
            // The cursor is clamped first: "abc" with cursor 5 draws as "abc|".
            return DrawValue.Insert(cursor, "|");
        }
    }
    
    protected override GUIStyle getRenderStyle() {
        GUIStyle style;
        if (Font==null) 
            style=defaultRenderStyle;
        else
            style = Font.UnityStyle;
        // These settings are applied to the returned style object itself, the shared default or
        // the font's style, not to a copy.
        style.wordWrap=true;
        
        style.clipping=TextClipping.Clip;
        
        return style;
    }

    private Rect getDrawRect() {
        Vector2i pt=getScreenPos();
        // Insets two pixels on each side: a 100x40 window at (10,20) draws in (12,22,96,36).
        return new Rect(pt.x+2, pt.y+2, Size.x -4, Size.y - 4);
    }

    protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {

        // A read-only area ignores all mouse input, including the focus grab.
        if (readOnly) return;
        
        if (! mouseEvent.Used && containsScreenPos(mouseEvent.Pos)) {

            if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE)) {
                jumpCursor(mouseEvent.Pos);
                mouseEvent.use();
                
                startMousePos=mouseEvent.Pos;
            
                // focus grab
                if (windowManager != null) windowManager.setWindowFocus(this);
            } else if (!mouseEvent.Used && mouseEvent.isButton(0, cuiMouseEvent.MouseState.DOWN)) {
            
                // Positive when the pointer has moved up since the last recorded point. With a 20
                // px line the threshold is 10, so moving up 12 px scrolls one line and resets the
                // start, requiring another 10 px for the next line.
                int moved=startMousePos.y - mouseEvent.Pos.y;
                float threshold=getRenderStyle().CalcHeight(new GUIContent(" "), 50)/2f;
                
                if (moved >= threshold) {
                    scrollByLine(1);
                    startMousePos=mouseEvent.Pos;
                } else if (moved <= -1f*threshold) {
                    scrollByLine(-1);
                    startMousePos=mouseEvent.Pos;
                }
            }
        }
    }

    protected virtual void jumpCursor(Vector2i mousePoint) {
        CursorPosition=returnStringIndex(mousePoint);
    }

    protected override int returnStringIndex(Vector2i pt) {
        // Maps the point through the draw rect, with the scroll offset added, against the text as
        // drawn including the cursor marker.
        return getRenderStyle().GetCursorStringIndex(
            getDrawRect(), 
            new GUIContent(getDrawValue()),
            new Vector2(pt.x + scrollPosition.x, pt.y + scrollPosition.y));
    }

    protected override void receiveKeyInput(cuiKeyEvent keyEvent) {
        // don't do anything if not focussed 
        if (!Focused) return;
        if (readOnly) return;
    }

    protected override void lineShiftCursor(int direction) {
        GUIStyle style=getRenderStyle();
        // One line's height, measured from a single space at width 50.
        float charHeight=style.CalcHeight(new GUIContent(" "), 50);

        // Ten window heights tall so lines below the visible area can still be located.
        Rect rectArea=new Rect(0,0,Size.x, Size.y*10);
        // we need the string with the cursor as well

        GUIContent guiContent=new GUIContent(getDrawValue());

        Vector2 oldCursorPixels=style.GetCursorPixelPosition(rectArea,
            guiContent, CursorPosition);
        // Moves the cursor's pixel position one line up for direction -1 or down for +1.
        oldCursorPixels.y+=direction*charHeight;

        // Going above the top lands in the middle of the first line, so the index lookup stays on
        // line one.
        if (oldCursorPixels.y < 0) 
            oldCursorPixels.y = charHeight/2f;

        CursorPosition=
            style.GetCursorStringIndex(rectArea, guiContent, oldCursorPixels);
    }

    private void calcScrollPosition(GUIStyle style) {
        string value = DrawValue;
        string substr=string.Empty;

        // Past the end the index is clamped, so a cursor at the very end measures the whole
        // text.
        if (value.Length!=0)
            substr=value.Substring(0, Math.Min(CursorPosition, value.Length));

        float lineHeight=style.lineHeight;
        
        float currentLine=style.CalcHeight(new GUIContent(substr), Size.x);

        if (currentLine>scrollPosition.y+Size.y) {
            scrollPosition.y = currentLine - Size.y + lineHeight;
        } else if (currentLine<scrollPosition.y) {
            scrollPosition.y = currentLine - lineHeight;
        }
    }

    /// <summary>
    /// Does nothing with the cursor at the end. Otherwise shifts one line, then clamps like
    /// calcScrollPosition: cursor height 60, scroll 60, step +1 gives 80, pulled back to 40 so the
    /// cursor line stays visible.
    /// </summary>
    private void scrollByLine(int direction) {
        if (CursorPosition<DrawValue.Length) {
            string substr=DrawValue.Substring(0, CursorPosition);

            float lineHeight=getRenderStyle().lineHeight;
            
            float currentLine=getRenderStyle().CalcHeight(
                    new GUIContent(substr), Size.x);

            scrollPosition.y += direction*lineHeight;
            
            if (currentLine>scrollPosition.y+Size.y) {
                scrollPosition.y = currentLine - Size.y + lineHeight;
            } else if (currentLine<scrollPosition.y) {
                scrollPosition.y = currentLine - lineHeight;
            }
        }
    }

    /// <summary>
    /// Reports the base cuiTextArea type rather than this subclass.
    /// </summary>
    public override System.Type getUnityType() {
        return typeof(cuiTextArea);
    }

} // class
} // namespace

/* vim: set autoindent noai: */
