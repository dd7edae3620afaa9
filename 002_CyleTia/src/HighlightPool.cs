/*
 * Keeps one highlight frame per source window in a static dictionary. The first request to show a
 * window loads a frame layout from XML and attaches the frame to that window. It also subscribes
 * to the window's position and size events, and a size change re-runs the layout. Hiding sets the
 * frame invisible and unsubscribes, but keeps the dictionary entry, so a later show reuses the
 * same frame without loading it again.
 */
using System.Collections.Generic;
using UnityEngine;

using Castle;
using Castle.Units;
using Castle.Generics;


public class HighlightPool
{
    static int lineWidth;
    /// <summary>
    /// Key is the source window; value is the frame attached to it.
    /// </summary>
    static Dictionary<cuiWindow, cuiWindow> hDict = new Dictionary<cuiWindow, cuiWindow>();
    /// <summary>
    /// Border thickness as a fraction of viewport width. For example, a 1920-wide screen gives
    /// (int)(1920 × 0.01) = 19.
    /// </summary>
    static float screenWidthRelativeSize = 0.01f;
    static cuiLayoutReader_XML reader = new cuiLayoutReader_XML();

    public static void HighlightWindow(cuiWindow win, bool show)
    {
        Debug.Log(string.Format("HighlightWindow({0},{1})", win.Name, show));
        cuiWindow hWin = null;
        if (hDict.ContainsKey(win))
        {
            hWin = hDict[win];
        }
        else if (show)
        {
            hWin = NewHighlightWindow(win);
            hDict.Add(win, hWin);
            win.OnPosEvent += OnSourcePosChange;
            win.OnSizeEvent += OnSourceSizeChange;
        }
        else
        {
            // Hiding a window that was never highlighted only logs a warning.
            Debug.LogWarning("Cannot hide key: " + win.Name + ". Key not found.");
        }
        if (hWin != null)
        {
            hWin.Show = show;
            if (show)
            {
                setSize(hWin, win);
            }
            else
            {
                win.OnPosEvent -= OnSourcePosChange;
                win.OnSizeEvent -= OnSourceSizeChange;
            }
        }
    }

    private static cuiWindow NewHighlightWindow(cuiWindow mngr)
    {
        // The shared reader reloads the layout on each call, so every source gets its own frame
        // instance.
        reader.loadFromResource("Project/Guide_SynapticTransmission/Resources/Layouts/Highlight.xml", null);
        cuiWindow win = reader.getTopWindow();
        Debug.Log("new win name: " + win.Name);
        mngr.addSubWindow(win);
        return win;
    }

    private static void setSize(cuiWindow hWin, cuiWindow source)
    {
        // Recomputed on every layout, so a changed viewport width is picked up on the next size
        // change or show.
        lineWidth = (int)(source.WindowManager.getViewport().ScreenSize.x * screenWidthRelativeSize);
        hWin.Size = source.Size;
        cuiWindow window = hWin.getWindowByName("Top");
        // Worked example for a 200×100 source with a line width of 10. Top is 200×10 at (0,-10);
        // Right is 10×120 at (200,-10); Bottom is 200×10 at (0,100); Left is 10×120 at (-10,-10).
        // The side strips are two line widths taller so they cover the corners.
        window.Size = new Vector2i(source.Size.x, lineWidth);
        window.Pos = new Vector2i(0, -window.Size.y);

        window = hWin.getWindowByName("Right");
        window.Size = new Vector2i(lineWidth, source.Size.y + lineWidth * 2);
        window.Pos = new Vector2i(source.Size.x, -window.Size.x);

        window = hWin.getWindowByName("Bottom");
        window.Size = new Vector2i(source.Size.x, lineWidth);
        window.Pos = new Vector2i(0, source.Size.y);

        window = hWin.getWindowByName("Left");
        window.Size = new Vector2i(lineWidth, source.Size.y + lineWidth * 2);
        window.Pos = new Vector2i(-window.Size.x, -window.Size.x);
    }

    public static void OnSourceSizeChange(cuiWindow triggerWindow = null)
    {
        // Reached only through the subscription made after the window was added. An unknown key
        // would throw KeyNotFoundException.
        cuiWindow hWin = hDict[triggerWindow];
        setSize(hWin, triggerWindow);
    }
    /// <summary>
    /// Subscribed alongside the size handler, but its body is empty.
    /// </summary>
    public static void OnSourcePosChange(cuiWindow sender = null) {
    }

    /// <summary>
    /// Page models call this when they are hidden; its body is empty.
    /// </summary>
    public static void HideAll()
    {
    }

}
