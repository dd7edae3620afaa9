/*
 * Holds one laid-out row of LetterMesh objects and the metrics layout needs from it. Adding a
 * single letter updates the tallest letter and the largest font size incrementally, while bulk
 * adds and removals rescan the whole list through updateLineHeight. getLetter maps a point to a
 * caret position using each letter's totalPosition. The alignment shift setters push the shift
 * into every letter already in the row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
    public class LetterMeshLine
    {
        /// <summary>
        /// Letters in left-to-right order, which getLetter relies on when it scans.
        /// </summary>
        protected List<LetterMesh> line = new List<LetterMesh>();

        protected float lineVerticalStart;

        protected float lineHeight;

        protected float maxFontSize;

        protected LetterMesh maxLetter;

        protected float alignmentShiftX, alignmentShiftY;

        public LetterMeshLine()
        {

        }

        public void add(LetterMesh letter)
        {
            line.Add(letter);
            // Only a strictly greater height replaces maxLetter, so among equal heights the first
            // letter added stays MaxLetter. Both maxima start at 0.
            if (letter.lineHeight > lineHeight)
            {
                maxLetter = letter;
                lineHeight = letter.lineHeight;
            }
            if (letter.fontSize > maxFontSize)
            {
                maxFontSize = letter.fontSize;
            }
        }


        public void addRange(LetterMeshLine line)
        {
            // The other line's LetterMesh objects are shared, not copied, so shifts set through
            // either line affect both.
            this.line.AddRange(line.line);
            updateLineHeight();
        }

        public void addRange(List<LetterMesh> line)
        {
            this.line.AddRange(line);
            updateLineHeight();
        }

        public void removeRange(int startAt, int length)
        {
            // List.RemoveRange throws if the range falls outside the list.
            line.RemoveRange(startAt, length);
            updateLineHeight();
        }

        /// <summary>
        /// Returns the letter position before the character to the left of the y-axis
        /// </summary>
        /// <param name="pt">Location to retrieve the character closest to the y-axis</param>
        /// <returns></returns>
        public int getLetter(Vector3 pt)
        {
            // A point vertically outside the line returns -1, as does a line with no letters.
            if(containsY(pt.y))
            {//the point refers to this line

                for (int i = 0; i < list.Count; i++)
                {
                    LetterMesh letter = list[i];

                    //is the point in front of the character's forward edge
                    if (pt.x <= letter.Vert(0).x)
                    {
                        // A point on or before a letter's left edge, including in the gap before
                        // it, places the caret before that letter.
                        return letter.totalPosition - 1;
                    }
                    else
                    {
                        Vector3 firstPosition = letter.Vert(0);
                        if (firstPosition.x <= pt.x)
                        {//pt lands either within the current character's bounds or off the edge of the character

                            if (pt.x <= letter.Vert(3).x)
                            {//within

                                // For example, a letter spanning x 0 to 10 with totalPosition 5
                                // returns 5 for x = 7 and 4 for x = 3. The midpoint 5 counts as
                                // the second half.
                                if (pt.x >= letter.Vert(0).x + (letter.Vert(3).x - letter.Vert(0).x) / 2)
                                {//if the point is within the second half of the character's width

                                    return letter.totalPosition;
                                }
                                else
                                {
                                    return letter.totalPosition - 1;
                                }

                            }
                            //else will continue to the next candidate
                        }
                    }
                }

                if (line.Count > 0)
                {
                    // A point past the right end of every letter puts the caret after the last
                    // one.
                    return line[line.Count-1].totalPosition+1;
                }

                
                
            }
            return -1;
        }

        public LetterMesh this[int i]
        {
            get
            {
                // Out-of-range indices return null rather than throwing.
                if (i >= 0 && i < line.Count)
                {
                    return line[i];
                }

                return null;
            }
        }

        public int Count
        {
            get
            {
                return line.Count;
            }
        }

        public float LineVerticalStart
        {
            get
            {
                return lineVerticalStart;
            }
            set
            {
                lineVerticalStart = value;
            }
        }

        public float LineHeight
        {//the line height calculated as the greatest line height inside this
            get
            {
                return lineHeight;
            }
        }

        public float LineWidth
        {//the line width calculated as the sum of the advances of all characters
            get
            {
                float lineWidth = 0;
                for (int i = 0; i < list.Count; i++)
                {
                    // Sums advances, so spacing after the last glyph is included and vertex
                    // extents are ignored.
                    lineWidth += list[i].advance;
                }
                return lineWidth;
            }
        }


        public float MaxFontSize
        {
            get
            {
                return maxFontSize;
            }
        }

        public LetterMesh MaxLetter
        {
            get
            {
                return maxLetter;
            }
        }

        public float AlignmentShiftX
        {
            get
            {
                return alignmentShiftX;
            }
            set
            {
                alignmentShiftX = value;
                // The shift is copied only into letters present now, and letters added later keep
                // their own shift, so set it after the row is complete.
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].alignmentShift.x = value;
                }
            }
        }

        public float AlignmentShiftY
        {
            get
            {
                return alignmentShiftY;
            }
            set
            {
                alignmentShiftY = value;
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].alignmentShift.y = value;
                }
            }
        }

        public bool containsY(float y)
        {
            // y grows upward, and the band runs from the shifted line start down by LineHeight.
            // Start 0, shift 0 and height 20 accept y from -20 to 0.
            return LineVerticalStart + AlignmentShiftY >= y &&
                y >= LineVerticalStart + AlignmentShiftY - LineHeight;
        }

        public void updateLineHeight()
        {
            // Rescans from zero so that removals can lower the height and the font size.
            lineHeight = 0f;
            maxFontSize = 0;
            for (int i = 0; i < list.Count; i++)
            {
                LetterMesh currentChar = list[i];
                if (currentChar.lineHeight > lineHeight)
                {
                    lineHeight = currentChar.lineHeight;
                    maxLetter = currentChar;
                }

                if (currentChar.fontSize > maxFontSize)
                {
                    maxFontSize = currentChar.fontSize;
                }
            }

        }

        public string ToString()
        {
            string returnString = string.Empty;
            for (int i = 0; i < line.Count; i++)
            {
                // Concatenates each letter's ch, so a caret contributes '.'.
                returnString += line[i].ch;
            }
            return returnString;
        }

        public List<LetterMesh> list
        {
            get
            {
                return line;
            }
        }
    }
}
