/*
 * Loads the shared font source, then builds a progress display from an XML layout and keeps its
 * progress bar and label. SetLabel and SetProgress update those two windows, and Dispose destroys
 * the whole window tree.
 */
using System;

using Castle;
using Castle.Units;

public class AssetBundleContollerView : IDisposable
{
    public cuiWindow TopWindow;
    protected cuiWindow progress;
    protected cuiLabel label;

    public string layoutPath { get { return "BookEditor_SharedAssets/Resources/StandardLayouts/AssetBundleControllerView.xml"; } }

    public AssetBundleContollerView()
    {
        dtManager.loadSourceFromResource("Resources/Fonts/SharedAssets_Fonts.xml");
        cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
        reader.loadFromResource(layoutPath);
        TopWindow = reader.getTopWindow();
        progress = TopWindow.getWindowByName("ProgressBar");
        label = TopWindow.getWindowByName("Label") as cuiLabel;
    }
   
    public void Dispose()
    {
        TopWindow.destroy();
    }

    public void SetLabel(string update)
    {
        label.Value = update;
    }

	public void SetProgress( float newProgress )
    {
        // Only the x part of the relative size changes and the height is kept. For example, 0.5
        // gives a bar half as wide in relative terms as 1.0.
        progress.RelativeSize = new Vector2f(newProgress, progress.RelativeSize.y);
    }
}
