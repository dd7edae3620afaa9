using UnityEngine;

namespace Castle
{
    /// <summary>
    /// A font entry stored by UID in a dtManager; implemented both by concrete fonts and by aliases
    /// that forward to another font.
    /// </summary>
	/// <summary>
	/// Font contract with getters and matching properties; changes to attributes are reported
	/// through OnAttributeChange.
	/// </summary>
	public interface dtFontInterface : dtAliasable
	{
		string                          getFontPath();
		float                           getSize();
		string                          getFontColor();
		string                          getUID();
		string                          getStyle();
		string                          getVertAlign();
		string                          getHorAlign();
		string                          FontPath { get; set; }
		float                           FontSize { get; set; }
		string                          FontColor { get; set; }
		string                          FontStyle { get; set; }
		string                          FontVertAlign { get; set; }
		string                          FontHorAlign { get; set; }
		dtManager                       Manager { get; }
		/// <summary>
		/// The font is tied to a dtManager; Manager reads the value that was set here.
		/// </summary>
		void                            setManager( dtManager mgr );
		event FontDelegate              OnAttributeChange;
		/// <summary>
		/// Exposes the font settings as a Unity GUIStyle.
		/// </summary>
		GUIStyle                        UnityStyle { get; }
		/// <summary>
		/// Tells whether this font is local rather than shared through its manager.
		/// </summary>
		bool                            isLocal();
	} //end dtFontInterface
}
