/*
 * Static helpers shared by the letter meshes. They derive a Unity FontStyle and a viewport-scaled
 * font size from a TextDOM node, make sure glyphs exist in a dynamic font's texture before lookup,
 * and return glyph metrics and UVs. calculateCharacterInfo is the central path: it looks up a
 * glyph, requests the whole node text and retries on a miss, can swap in UVs from a larger raster,
 * and builds synthetic metrics for newline and tab. All sizes go through
 * calcFontSizeByPixelDensity, which scales against a 600-pixel reference height.
 */
using UnityEngine;

namespace Castle
{
    public class LetterMeshInfo
    {
        private const float baseHeight = 600f;

        public LetterMeshInfo()
        {
          
        }
        
        public static bool getCharacterInfo(char ch, TextDOM.TextNode node, GUIStyle style, int fontSize, out CharacterInfo info)
        {
            // info is reset here and then reassigned by the delegate.
            info = default(CharacterInfo);
            return calculateCharacterInfo(ch, node, style, fontSize, out info);
        }

        public static bool calculateCharacterInfo(char ch, TextDOM.TextNode node, GUIStyle style, int fontSize, out CharacterInfo info)
        {

            // Control characters skip the font lookup. An exception anywhere below is logged and
            // reported as not found, leaving info as far as it was filled.
            bool characterFound = false;
            info = default(CharacterInfo);
            //get character
            try
            {
                FontStyle fontStyle = getNodeFontStyle(node);
                //special characters are not looked up in the font
                if (ch != '\0' && ch != '\n' && ch != '\r' && ch != '\t')
                {
                    // When style or its font is null, this condition fails and the else branch
                    // reports the character as found with default metrics.
                    if (style != null && style.font != null && !style.font.GetCharacterInfo(ch, out info,
                        fontSize, fontStyle))
                    {//unity does not load all Arabic characters
                        // Requesting the whole node text fills the texture in one batch, so later
                        // letters of the same node are likely already present.
                        requestCharacters(node, style, fontSize);

                        characterFound = style.font.GetCharacterInfo(ch, out info, fontSize, fontStyle);
                        if (!characterFound)
                        {//Unity does not load all Arabic characters in the correct Fontstyle if the fontstyle is not supported by the character
                            characterFound = style.font.GetCharacterInfo(ch, out info, fontSize, FontStyle.Normal);
                        }
                    }
                    else
                    {
                        characterFound = true;
                    }

                    if (Configuration.EnableHighResolutionFonts)
                    {
                        try
                        {
                            // If the font's native size is larger than the size just looked up,
                            // the glyph is fetched again at that size and only its four UVs are
                            // copied. The quad keeps the requested metrics but samples the larger
                            // raster, and a failure here is logged and leaves the original UVs.
                            if (style.font.fontSize > info.size)
                            {
                                CharacterInfo info2;
                                if (!style.font.GetCharacterInfo(ch, out info2, style.font.fontSize, fontStyle))
                                {//unity does not load all Arabic characters
                                    requestCharacters(node, style, style.font.fontSize);

                                    style.font.GetCharacterInfo(ch, out info2, style.font.fontSize, fontStyle);
                                    
                                }

                                info.uvTopLeft = info2.uvTopLeft;
                                info.uvTopRight = info2.uvTopRight;
                                info.uvBottomLeft = info2.uvBottomLeft;
                                info.uvBottomRight = info2.uvBottomRight;
                                
                            }
                        }
                        catch (System.Exception excep)
                        {
                            Debug.LogException(excep);
                        }
                    }
                }

                if(ch == '\n' || ch == '\r')
                {
                    characterFound = true;
                    CharacterInfo defaultNewLine;
                    // A newline gets zero width but the vertical extent of '|', so an empty line
                    // still has height for caret placement.
                    style.font.GetCharacterInfo('|', out defaultNewLine, fontSize, fontStyle);

                    info.style = fontStyle;
                    info.flipped = false;
                    info.width = 0;
                    info.vert = new Rect(0, defaultNewLine.vert.y, 0, defaultNewLine.vert.height);
                }
                else if (ch == '\t')
                {
                    characterFound = true;
                    CharacterInfo defaultNewLine;
                    style.font.GetCharacterInfo(' ', out defaultNewLine, fontSize, fontStyle);

                    info.style = fontStyle;
                    info.flipped = false;
                    info.width = 0;
                    // A tab keeps info.width at 0 but gets a vert rectangle four spaces wide.
                    info.vert = new Rect(0, defaultNewLine.vert.y, defaultNewLine.vert.width * 4, defaultNewLine.vert.height);

                }

            }
            catch (System.Exception ex)
            {
                Debug.LogError(ex.Message + " : " +ex.StackTrace);
                characterFound = false;
            }

            return characterFound;
        }

        

        public static int getNodeFontSize(TextDOM.TextNode node, GUIStyle style, float ViewportHeight, float fontSizeScale)
        {
            float tryFontSize = node.size;
            // A negative size falls back to the style's size; TextNode uses -1 for unset.
            if (tryFontSize < 0)
            {
                tryFontSize = style.fontSize;
            }
            if (node.superscript || node.subscript)
            {
                // Super- and subscripts use 60% of the size, truncated, so 20 becomes 12 before
                // scaling.
                tryFontSize = (int)(tryFontSize * .6f);
            }

            return calcFontSizeByPixelDensity(tryFontSize, ViewportHeight, fontSizeScale);
        }

        public static FontStyle getNodeFontStyle(TextDOM.TextNode node)
        {
            FontStyle nodeFont = FontStyle.Normal;
            // Links are drawn bold, so an italic link uses BoldAndItalic. Italic with no anchor
            // gives Italic, bold or any anchor gives Bold, and neither gives Normal.
            if (node.bold && node.italic || node.italic && node.anchor != string.Empty)
            {//Unity does not render links and italics in the same Fontstyle
                nodeFont = FontStyle.BoldAndItalic;
            }
            else if (node.italic)
            {
                nodeFont = FontStyle.Italic;
            }
            else if (node.bold || node.anchor != string.Empty)
            {
                nodeFont = FontStyle.Bold;
            }

            return nodeFont;
        }

        public static void requestAllCharacter(TextDOM.TextNode node, GUIStyle style, float ViewportHeight, float fontSizeScale)
        {
            if (node != null && style != null && style.font != null)
            {
                FontStyle nodeFont = getNodeFontStyle(node);
                int nodeSize = getNodeFontSize(node, style, ViewportHeight, fontSizeScale);
                // ToString covers the node and all descendants. The recursion below then requests
                // each descendant's text again with that child's own style and size.
                style.font.RequestCharactersInTexture(node.ToString(), nodeSize, nodeFont);
            }
            for (int i = 0; i < node.children.Count; i++)
            {
                requestAllCharacter(node.children[i], style, ViewportHeight, fontSizeScale);
            }
        }

        //send a node which has prompted us to check characters
        public static void requestCharacters(TextDOM.TextNode node, GUIStyle style, int fontSize = -1)
        {
            if (node != null)
            {
                FontStyle fontStyle = getNodeFontStyle(node);
                requestCharacters(node.ToString(), style, fontStyle, fontSize);
            }
            
        }

        //send a node which has prompted us to check characters
        public static void requestCharacters(string requestCharacters, GUIStyle style, FontStyle fontStyle, int fontSize = -1)
        {
            if (style != null && style.font != null)
            {

                // -1 means no explicit size, so the style's own fontSize is used.
                if (fontSize == -1)
                {
                    style.font.RequestCharactersInTexture(requestCharacters, style.fontSize, fontStyle);
                }
                else
                {
                    style.font.RequestCharactersInTexture(requestCharacters, fontSize, fontStyle);
                }
            }
        }

        public static Vector2[] generateUVs(CharacterInfo info)
        {
            Vector2[] uvs = new Vector2[] { 
                                info.uvTopLeft,//0
                                info.uvTopRight,//1
                                info.uvBottomLeft,//2
                                info.uvBottomRight//3
                                              };
            return uvs;
        }

        public static int calcFontSizeByPixelDensity(GUIStyle style, float ViewportHeight, float fontSizeScale)
        {
            // For example, lineHeight 20 at viewport 1200 and scale 1 gives 20/600*1200 = 40, then
            // 40/1.16132 ≈ 34.44, which rounds to 34.
            float newFontSize = ((float)style.lineHeight / baseHeight) * ViewportHeight;
            return Mathf.RoundToInt(newFontSize / 1.16132f * fontSizeScale);
        }

        public static int calcFontSizeByPixelDensity(float lineHeight, float ViewportHeight, float fontSizeScale)
        {
            float newFontSize = ((float)lineHeight / baseHeight) * ViewportHeight;
            // Callers in these files pass a font size as lineHeight. This overload floors where
            // the GUIStyle overload rounds, so 34.6 becomes 34 here but 35 there.
            int scaledFontSize = Mathf.FloorToInt(newFontSize / 1.16132f * fontSizeScale);
            return scaledFontSize;
        }

    }
}
