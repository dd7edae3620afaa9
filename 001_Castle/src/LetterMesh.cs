/*
 * Represents one character of a TextDOM node as a four-corner quad with UVs from the node's Unity
 * font texture. The full constructor resolves the node's font, style and scaled size, then looks
 * up the glyph through LetterMeshInfo and stores its metrics and UVs. The node-less constructor
 * only prepares a style, for subclasses such as the caret. Layout code writes vert, topEdge and
 * alignmentShift, and the accessors add alignmentShift at read time, so vert keeps unshifted
 * coordinates. The contains and collisionDetect methods test points against the shifted quad or
 * the line band.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{
    public class LetterMesh
    {
        private float fontSizeScale;
        private float ViewportHeight;

        public TextDOM.TextNode node;
        public GUIStyle defaultStyle;
        public GUIStyle preferredStyle;
        public CharacterInfo underlineInfo;

        
        /// <summary>
        /// Index into node.text of this letter's character. ch and updateUV read node.text at this
        /// index, so it must stay below the text length.
        /// </summary>
        public int nodePosition;

        public int totalPosition;
        public int line;
        private Rect _characterVertInfo;
        //if none of the characters are valid we haven't found an appropriate character
        public bool validCharacter;

        /// <summary>
        /// Corners are indexed by UpperLeft, UpperRight, BottomLeft and BottomRight, matching the
        /// order LetterMeshInfo.generateUVs returns.
        /// </summary>
        public Vector3[] vert = new Vector3[4];
        public Vector3[] underlineVert = new Vector3[4];
        public Vector2[] uv = new Vector2[4];
        public Vector2[] underlineuv = new Vector2[4];
        /// <summary>
        /// Added by Vert, UnderlineVert and RightEdge but never written into vert itself, so
        /// changing alignment needs no vertex rebuild.
        /// </summary>
        public Vector2f alignmentShift = new Vector2f(0, 0);

        //the y value is used for the vertical change when we align

        public const int UpperLeft = 0;
        public const int UpperRight = 1;
        public const int BottomLeft = 2;
        public const int BottomRight = 3;

        //this is the set of stats for the character we use in the mesh -- it gets setup when we send the first(only) character
        private int _advance;
        private int _maxX;
        private int _bearing;
        private float _glyphWidth;
        private float _width;
        protected dtFontInterface _dtFont;

        public float topEdge;

        public int meshVert;//this is the mesh vertex index

        private float rightEdge;

        public LetterMesh(dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
        {
            this.ViewportHeight = ViewportHeight;
            defaultStyle = defaultFont.UnityStyle;
            _dtFont = defaultFont;
            // Copying the style keeps the fontSize change below off the font's shared UnityStyle.
            preferredStyle = new GUIStyle(defaultStyle);
            preferredStyle.fontSize = LetterMeshInfo.calcFontSizeByPixelDensity(defaultFont.getSize(), ViewportHeight, fontSizeScale);
        }

        public LetterMesh(TextDOM.TextNode node, int nodePosition, dtFontInterface defaultFont, float ViewportHeight, float fontSizeScale)
        {
            this.node = node;
            this.nodePosition = nodePosition;
            this.fontSizeScale = fontSizeScale;
            defaultStyle = defaultFont.UnityStyle;
            this.ViewportHeight = ViewportHeight;
            // node.font may resolve lazily through the owning TextDOM's manager, and a null result
            // falls back to the default font.
            if (node.font == null)
            {
                _dtFont = defaultFont;
                preferredStyle = new GUIStyle(defaultStyle);
            }
            else
            {
                _dtFont = node.font;
                preferredStyle = new GUIStyle(node.font.UnityStyle);
            }
            // Style and size must be set before the lookup below, because the glyph is fetched at
            // this style and at (int)fontSize.
            preferredStyle.fontStyle = LetterMeshInfo.getNodeFontStyle(node);
            preferredStyle.fontSize = LetterMeshInfo.getNodeFontSize(node, preferredStyle, ViewportHeight, fontSizeScale);
            
            CharacterInfo info;
            validCharacter = LetterMeshInfo.getCharacterInfo(node.text[nodePosition], node, preferredStyle, (int)fontSize, out info);
            setCharacterInfo(info);
            // updateUV repeats the glyph lookup and, for underlined nodes, also prepares the
            // underline UVs.
            updateUV();
        }

        public virtual void updateUV()
        {
            CharacterInfo info;
            validCharacter = LetterMeshInfo.getCharacterInfo(node.text[nodePosition], node, preferredStyle, (int)fontSize, out info);
            setCharacterInfo(info);
            // The underline reuses the centre point of the '.' glyph, as the caret does, so the
            // underline quad draws a flat color. underlineVert itself is not filled here.
            if (underline)
            {
                LetterMeshInfo.getCharacterInfo('.', node, preferredStyle, (int)fontSize, out underlineInfo);
                Vector2[] underlineUVInfo = LetterMeshInfo.generateUVs(underlineInfo);
                underlineuv[0] = new Vector2((underlineUVInfo[3].x + underlineUVInfo[0].x) / 2f, (underlineUVInfo[3].y + underlineUVInfo[0].y) / 2f);
                underlineuv[1] = underlineuv[0];
                underlineuv[2] = underlineuv[0];
                underlineuv[3] = underlineuv[0];
            }
        }

        protected virtual void setCharacterInfo(CharacterInfo info)
        {
            // Metrics are copied into fields so subclasses can override the virtual accessors
            // while the base keeps the looked-up values.
            _characterVertInfo = new Rect(info.vert);
            _glyphWidth = info.glyphWidth;
            _maxX = info.maxX;
            _advance = info.advance;
            _bearing = info.bearing;
            _width = info.width;
            uv = LetterMeshInfo.generateUVs(info);
        }


        public virtual char ch
        {
            get
            {
                return node.text[nodePosition];
            }
        }

        public Rect characterVertInfo
        {
            get
            {
                return _characterVertInfo;
            }
        }

        public virtual int advance
        {//how far from the rear edge to the point where the next character is placed at 0,0
            get
            {
                return _advance;
            }
        }

        public virtual int maxX
        {
            get
            {
                return _maxX;
            }
        }

        public virtual int bearing
        {
            get
            {
                return _bearing;
            }
        }

        public virtual float glyphWidth
        {
            get
            {
                return _glyphWidth;
            }
        }
        public virtual float width
        {
            get
            {
                return _width;
            }
        }

        public virtual float lineHeight
        {
            get
            {
                return preferredStyle.lineHeight;
            }
        }

        public virtual float fontSize
        {
            get
            {
                return preferredStyle.fontSize;
            }
        }

        public virtual FontStyle fontStyle
        {
            get
            {
                return preferredStyle.fontStyle;
            }
        }

        public virtual dtFontInterface dtFont
        {
            get
            {
                return _dtFont;
            }
        }

        public virtual bool superscript
        {
            get
            {
                return node.superscript;
            }
        }

        public virtual bool subscript
        {
            get
            {
                return node.subscript;
            }
        }

        public virtual bool underline
        {
            get
            {
                return node.underline;
            }
        }



        public virtual string color
        {
            get
            {
                return node.color;
            }
            // Assigned values are discarded, so the color always comes from the node.
            set
            {
            }
        }

        public virtual float FontVerticalOffset
        {
            get
            {
                return 0;
            }
        }

        public Vector3 Vert(int index)
        {
            // Returns the layout position plus alignmentShift. z is left unshifted.
            return new Vector3(vert[index].x + alignmentShift.x,
                vert[index].y + alignmentShift.y, vert[index].z);
        }

        public string Verts()
        {
            return string.Format("1:[{0}] 2:[{1}]  3:[{2}]  4:[{3}]", Vert(0), Vert(1), Vert(2), Vert(3));
        }

        public float RightEdge
        {
            get
            {
                // The stored edge is unshifted, and the getter adds the horizontal shift.
                return rightEdge + alignmentShift.x;
            }
            set
            {
                rightEdge = value;
            }
        }

        public Vector3 UnderlineVert(int index)
        {
            return new Vector3(underlineVert[index].x + alignmentShift.x,
                underlineVert[index].y + alignmentShift.y, underlineVert[index].z);
        }

        public bool containsX(float x)
        {
            Vector3 firstPosition = Vert(0);

            // Half-open on x: the left edge Vert(0) belongs to this letter and the right edge
            // Vert(3) to the next, so a point on a shared edge matches only one letter.
            return (firstPosition.x <= x && x < Vert(3).x);
        }

        public bool containsY(float y)
        {
            Vector3 firstPosition = Vert(0);

            // y grows upward here, and the point must lie between the top corner Vert(0) and the
            // bottom corner Vert(3), both inclusive. For example, corners at y 2 and -18 accept -5
            // but not 3.
            return (firstPosition.y >= y && y >= Vert(3).y);
        }

        public bool contains(float x, float y)
        {
            return containsX(x) && containsY(y);
        }
        public bool collisionDetectX(float x)
        {
            return containsX(x);
        }

        public bool collisionDetectY(float y)
        {
            // Unlike containsY, this band grows downward from topEdge by lineHeight and ignores
            // alignmentShift. topEdge 100 with lineHeight 20 accepts y from 100 to 120.
            return (topEdge <= y && y <= topEdge + lineHeight);
        }

        public bool collisionDetect(float x, float y)
        {
            return collisionDetectX(x) && collisionDetectY(y);
        }
    }
}
