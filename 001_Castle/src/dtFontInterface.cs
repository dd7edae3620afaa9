using UnityEngine;

namespace Castle {
    /// <summary>
    /// A font entry stored by UID in a dtManager; implemented both by concrete fonts and by aliases
    /// that forward to another font.
    /// </summary>
    public interface dtFontInterface {
        string getUID();

    	string getFontPath();
    	float getSize();
    	string getFontColor();
    	string getStyle();
    	string getVertAlign();
    	string getHorAlign();

        string FontPath { get; set; }
        float FontSize { get; set; }
        string FontColor { get; set; }
        string FontStyle { get; set; }
        string FontVertAlign { get; set; }
        string FontHorAlign { get; set; }

        GUIStyle UnityStyle { get;}
    	bool isValid();
        bool isLocal();

        void setManager(dtManager mgr);

        event FontDelegate OnAttributeChange;
    }
}
