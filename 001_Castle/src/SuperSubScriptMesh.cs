/*
 * A letter whose glyph is drawn at the reduced super- or subscript size while it reports the line
 * height of a full-size style. FontVerticalOffset raises or lowers the glyph.
 */
using UnityEngine;
using System;

namespace Castle
{
    public class SuperSubScriptMesh : LetterMesh
    {
        private GUIStyle standardStyle;



        public SuperSubScriptMesh(dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
            : base(defaultFont, ViewportHeight, fontSizeScale)
        {
            
        }

        public SuperSubScriptMesh(TextDOM.TextNode node, int nodePosition, dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
            : base(node, nodePosition, defaultFont, ViewportHeight, fontSizeScale)
        {
            standardStyle = new GUIStyle(preferredStyle);

            // Rebuilds the full size from node.size, falling back to the font size when it is
            // unset or non-positive, then scales it like the other sizes.
            standardStyle.fontSize = (int)Math.Round((double)node.size);
            if (standardStyle.fontSize <= 0)
            {
                standardStyle.fontSize = (int)defaultFont.FontSize;
            }
            standardStyle.fontSize = LetterMeshInfo.calcFontSizeByPixelDensity(standardStyle, ViewportHeight, fontSizeScale);
        }
        
        

        public override float lineHeight
        {
            get
            {
                // The node-less constructor leaves standardStyle null, so the reduced style's
                // height is used.
                return standardStyle != null ? standardStyle.lineHeight : preferredStyle.lineHeight;
            }
        }


        public float sublineHeight
        {
            get
            {
                return preferredStyle.lineHeight;
            }
        }

        public override float FontVerticalOffset
        {
            get
            {
                if (superscript)
                {
                    // For example, lineHeight 30 and sublineHeight 18 give 30 - 19.8 = 10.2.
                    return lineHeight - sublineHeight * 1.1f;
                }
                else if (subscript)
                {
                    return -(lineHeight + characterVertInfo.y) * .1f;
                }
                return 0;
            }
        }

    }
}
