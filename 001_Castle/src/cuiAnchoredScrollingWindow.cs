namespace Castle
{
	/// <summary>
	/// An anchored window that scrolls its children (its anchor masks them).
	/// </summary>
	public interface cuiAnchoredScrollingWindow : cuiAnchoredWindow
	{
	}
}
