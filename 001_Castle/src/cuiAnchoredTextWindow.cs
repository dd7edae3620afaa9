namespace Castle
{
	/// <summary>
	/// A text window drawn by a text mesh anchor (cuiTextMeshWindowAnchor_Unity3DOrtho): the text,
	/// font, cursor and layout options it reads and the changes it listens to.
	/// </summary>
	public interface cuiAnchoredTextWindow : cuiAnchoredWindow
	{
		dtTextInterface Text { get; }

		dtFontInterface Font { get; }

		string DrawValue { get; }

		int CursorPosition { get; }

		bool ShowCursor { get; }

		bool Multiline { get; }

		cuiTextControl.TextWrappingOptions TextWrappingMode { get; }

		Defines.AlignmentVertical OverrideFontVerticalAlignment { get; }

		Defines.AlignmentHorizontal OverrideFontHorizontalAlignment { get; }

		void sendNewRequiredHeight();

		event Defines.SetDtTextDelegate onSetText;

		event Defines.SetDtFontDelegate onSetFont;

		event Defines.BasicWindowDelegate onCursorPositionChange;

		event Defines.OnWindowShow onCursorShowChange;

		event Defines.BasicWindowDelegate onTextWrappingChange;

		event Defines.AlignmentDelegate onAlignmentChange;
	}
}
