/*
 * Builds a text caret as a LetterMesh whose quad is a thin solid bar rather than a glyph. The
 * constructor uses the node-less base constructor, so no character lookup happens there. updateUV
 * fetches the '.' glyph only to get a texture point, and setting CursorWidth rebuilds the vertices
 * through setupVerts. Width, style flags and color are overridden so layout code treats the caret
 * as an unstyled letter at most two units wide.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{
    public class CursorMesh:LetterMesh
    {
        private int cursorPosition;
        private bool showCursor;
        private int cursorWidth = 2;
        private string _color = "white";

        public CursorMesh(TextDOM.TextNode node, dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
            : base(defaultFont, ViewportHeight, fontSizeScale)
        {
            this.node = node;
            
            // preferredStyle is always set by the base constructor. updateUV reaches setupVerts
            // only when the style has a font, so the explicit call here also covers a style
            // without one.
            if (preferredStyle != null)
            {
                updateUV();
                setupVerts();
            }
        }

        public override void updateUV()
        {
            if (preferredStyle != null && preferredStyle.font != null)
            {
                CharacterInfo info;

                //make sure that the character we are looking for is in the font -- much better efficiency if you do RequestCharactersInTexture with larger strings
                if(!preferredStyle.font.GetCharacterInfo(CURSOR_CHAR, out info, 
                    (int)fontSize, fontStyle))
                {
                    preferredStyle.font.RequestCharactersInTexture(CURSOR_CHAR.ToString(), (int) fontSize, fontStyle);
                    preferredStyle.font.GetCharacterInfo(CURSOR_CHAR, out info, (int) fontSize, fontStyle);
                }

                //the cursor is drawn with a single uv point taken from the middle of the character
                CursorWidth = Mathf.RoundToInt(info.width/2f);
                
                uv = LetterMeshInfo.generateUVs(info);
                // Collapsing all four corners to the midpoint between the top-left and
                // bottom-right UVs makes the whole quad sample one texel. The caret then renders
                // as a flat block of that color instead of a dot shape.
                uv[0] = new Vector2((uv[3].x+uv[0].x) / 2f,(uv[3].y+uv[0].y) / 2f);
                uv[1] = uv[0];
                uv[2] = uv[0];
                uv[3] = uv[0];
            }
        }

        public override char ch
        {
            get
            {
                return CURSOR_CHAR;
            }
        }

        private static char CURSOR_CHAR = '.';

        public int CursorWidth
        {
            get
            {
                return cursorWidth;
            }
            set
            {
                // Values below 2 are kept as given, including 0 or negatives, and anything 2 or
                // larger is stored as 2. Every assignment rebuilds the vertices, so preferredStyle
                // must already exist.
                if (value < 2)
                {
                    cursorWidth = value;
                }
                else
                {
                    cursorWidth = 2;
                }
                setupVerts();
            }
        }

        public override float width
        {
            get
            {
                // Layout that reads width gets the caret width rather than a glyph width.
                return cursorWidth;
            }
        }

        public int CursorPosition
        {
            get
            {
                return cursorPosition;
            }
            set
            {
                cursorPosition = value;
            }
        } 
        
        public bool ShowCursor
        {
            get
            {
                return showCursor;
            }
            set
            {
                showCursor = value;
            }
        }

        public override bool superscript
        {
            get
            {
                return false;
            }
        }

        public override bool subscript
        {
            get
            {
                return false;
            }
        }

        public override bool underline
        {
            get
            {
                return false;
            }
        }

        public override string color {
            get
            {
                return _color;
            }
            set
            {
                // Unlike the base class, whose setter discards the value, the caret keeps its own
                // color, which starts as "white".
                _color = value;
            }
        }

        protected void setupVerts()
        {


            // The bar runs from 0.1 of the line height above the origin to 0.9 below it, in
            // UpperLeft, UpperRight, BottomLeft, BottomRight order. With lineHeight 20 and width 2
            // the corners are (0,2), (2,2), (0,-18) and (2,-18).
            vert[0] = new Vector3(0, 0.1f* preferredStyle.lineHeight, 0);
            vert[2] = new Vector3(0, 0.9f * -preferredStyle.lineHeight, 0);
            vert[1] = new Vector3(cursorWidth, 0.1f * preferredStyle.lineHeight, 0);
            vert[3] = new Vector3(cursorWidth, 0.9f * -preferredStyle.lineHeight, 0);
        }
    }
}
