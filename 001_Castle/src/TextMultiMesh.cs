/*
 * Lays out the text of a TextDOM as per-character quads and keeps a CharacterMesh in step with it,
 * optionally with a cursor quad. init builds one LetterMesh per character, groups them into
 * LetterMeshLines by width and newlines, places their vertices line by line, stores horizontal and
 * vertical alignment shifts on each line, places the cursor and then pushes the visible letters to
 * the mesh. Resize, ApplyChangesToText and the AvailableHeight setter rerun parts of that pipeline
 * on the same letter objects, and refreshUV re-reads UVs, rebuilds the mesh and fires
 * onUpdateMeshEvent. allCharacters and linesOfCharacters hold the same LetterMesh objects, and
 * getVisibleLetters can append the cursor to allCharacters, so each rebuild first removes it. Each
 * instance joins the static list all and registers refreshUV for font texture rebuilds; Dispose
 * undoes both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Castle;
using Castle.Units;

namespace Castle
{
public class TextMultiMesh : IDisposable
{
	public delegate void UpdateDelegate();
	/// <summary>
	/// Raised by refreshUV and the AvailableHeight setter after the mesh has been rebuilt, and
	/// through refreshUV by ApplyChangesToText; Resize does not raise it.
	/// </summary>
	public event UpdateDelegate onUpdateMeshEvent;

	/// <summary>
	/// Rebuilt by generateCursor and placed by setCursorPosition; it is a LetterMesh-like quad that
	/// only reaches the mesh through getVisibleLetters when ShowCursor is set.
	/// </summary>
	protected CursorMesh cursorMesh;
	private GUIStyle style;
	private dtFontInterface defaultFont;
	private TextDOM textDom;
	protected float maxWidth;
	private TextWrappingOptions multiline;
	/// <summary>
	/// Each LetterMesh's line field is an index into this list, and the lines' LineHeight values
	/// feed Height, cursor placement and getLineRegion.
	/// </summary>
	protected List<LetterMeshLine> linesOfCharacters = new List<LetterMeshLine>();
	/// <summary>
	/// Letters in text order; a letter's index here matches its totalPosition once generateAllList
	/// or ApplyChangesToText has run.
	/// </summary>
	protected List<LetterMesh> allCharacters = new List<LetterMesh>();
	private float fontScaleFactor = 1;

	#region public classes — TextWrappingOptions
	public enum TextWrappingOptions
	{
		/// <summary>
		/// Breaks at '\n' and when a letter would pass maxWidth, carrying the partial word to the
		/// next line.
		/// </summary>
		MULTILINE_WRAP,
		/// <summary>
		/// Breaks only at '\n'; lines may run past maxWidth.
		/// </summary>
		MULTILINE_OVERFLOW,
		SINGLELINE_CLIP,
		SINGLELINE_OVERFLOW,
	}
	#endregion

	#region public static variables
	/// <summary>
	/// Registry of live instances: init adds to it, Dispose removes from it.
	/// </summary>
	public static List<TextMultiMesh> all = new List<TextMultiMesh>();
	#endregion
	/********************************************************************************************
	********************************************************************************************/
	#region destructors and disposal
	~TextMultiMesh()
	{
		CharacterMeshFontManager.subDelegate(new Font.FontTextureRebuildCallback(refreshUV));
	}
	/// <summary>
	/// Unregisters refreshUV from font texture rebuilds, disposes the mesh and drops this instance
	/// from all; the finalizer above does only the unregistering.
	/// </summary>
	public void Dispose()
	{
		CharacterMeshFontManager.subDelegate(new Font.FontTextureRebuildCallback(refreshUV));
		Mesh.Dispose();
		all.Remove(this);
    }
    #endregion
    /********************************************************************************************
    ********************************************************************************************/

	#region public TextMultiMesh()
	public TextMultiMesh(dtFontInterface defaultFont, TextDOM textDom, float maxWidth, float viewportHeight)
	{
		// All fields must be set before init, which reads every one of them. This form leaves
		// availableHeight at -1, showCursor false, the cursor at 0 and wrapping at MULTILINE_WRAP.
		this.textDom = textDom;
		ViewportHeight = viewportHeight;
		this.defaultFont = defaultFont;
		this.style = defaultFont.UnityStyle;
		this.maxWidth = maxWidth;
		init();
	}
	/// <summary>
	/// Same as the short form but also sets the height used for vertical alignment, cursor
	/// visibility and position, wrapping mode and font scale, all before init runs.
	/// </summary>
	public TextMultiMesh(dtFontInterface defaultFont, TextDOM textDom, float maxWidth, float availableHeight, float viewportHeight, bool showCursor, int cursorPosition, TextWrappingOptions multiline = TextWrappingOptions.MULTILINE_WRAP, float fontScaleFactor = 1)
	{
		this.textDom = textDom;
		this.availableHeight = availableHeight;
		ViewportHeight = viewportHeight;
		this.defaultFont = defaultFont;
		this.style = defaultFont.UnityStyle;
		this.maxWidth = maxWidth;
		this.showCursor = showCursor;
		this.multiline = multiline;
		this.fontScaleFactor = fontScaleFactor;
		this.cursorPosition = cursorPosition;
		init();
	}
	#endregion

	#region protected var mesh
	protected CharacterMesh mesh = new CharacterMesh();

	public CharacterMesh Mesh
	{
		get
		{
			return mesh;
		}
	}
	#endregion

	#region public int Lines {get;}
	public int Lines
	{
		get
		{
			return linesOfCharacters.Count;
		}
	}
	#endregion

	#region public float Height {get;}
	/// <summary>
	/// Sums the heights of all lines, e.g. lines of 20 and 24 give 44. When that sum is 0, as with
	/// no lines at all, it falls back to the cursor's line height, or to the style's line height
	/// without a cursor, so alignment still has a height to work with.
	/// </summary>
	public float Height
	{
		get // mostly in case the string is empty
		{
			float _height = 0;
			for (int i = 0; i < linesOfCharacters.Count; i++)
			{
				_height += linesOfCharacters[i].LineHeight;
			}
			
			if (_height == 0)
			{
				if (CursorMesh != null)
				{
					_height = CursorMesh.lineHeight;
				}
				else
				{
					_height = style.lineHeight;
				}
			}

			return _height;
		}
	}
	#endregion

	#region public float ViewportHeight {get set}
	private float viewportHeight;

	public float ViewportHeight
	{
		get
		{
			return viewportHeight;
		}
		set
		{
			viewportHeight = value;
		}
	}
	#endregion

	#region public float AvailableHeight {get set}
	/// <summary>
	/// Stays -1 until a constructor, Resize or the setter gives it a value; it is only read by
	/// vertical alignment and cursor placement.
	/// </summary>
	private float availableHeight = -1;

	public float AvailableHeight
	{
		get
		{
			return availableHeight;
		}
		set
		{
			// Only a changed value does work: the cursor is taken out, lines get a new vertical
			// shift, the cursor is placed again and the mesh rebuilt, while line breaking, vertex
			// positions and UVs are left as they were.
			if (availableHeight != value)
			{
				availableHeight = value;
				allCharacters.Remove(cursorMesh);
				applyVertAlignment();
				setCursorPosition(CursorPosition);
				mesh.updateMesh(getVisibleLetters());

				if (onUpdateMeshEvent != null)
				{
					onUpdateMeshEvent();
				}
			}
		}
	}
	#endregion

	#region public bool ShowCursor {get set}
	private bool showCursor;

	public bool ShowCursor
	{
		get
		{
			return showCursor;
		}
		set
		{
			if (showCursor != value)
			{
				showCursor = value;
				// refreshUV regenerates and places the cursor only when it is now shown; when
				// hidden, getVisibleLetters leaves it out of the rebuilt mesh.
				refreshUV();
			}
		}
	}
	#endregion

	#region public int CursorPosition {get}
	/// <summary>
	/// Index into the visible letter list; set only by the long constructor and ApplyChangesToText.
	/// </summary>
	private int cursorPosition;

	public int CursorPosition
	{
		get
		{
			return cursorPosition;
		}
	}
	#endregion

	#region public static float calcWidth(GUIStyle compareStyle, TextDOM textDom)
	/// <summary>
	/// Sums glyph widths of every node's text at a font size scaled for the viewport, with no
	/// wrapping; '\n' and '\t' add nothing. Returns 0 when the style, the DOM or the style's font
	/// is null.
	/// </summary>
	public static float calcWidth(GUIStyle compareStyle, TextDOM textDom, float ViewportHeight, float fontScaleFactor)
	{
		float _width = 0;

		// Works on a copy so that setting fontSize leaves the caller's style untouched.
		GUIStyle localStyle = new GUIStyle(compareStyle);
		localStyle.fontSize = LetterMeshInfo.calcFontSizeByPixelDensity(compareStyle, ViewportHeight, fontScaleFactor);

		bool hasVertInfo = false;
		FontStyle nodeFontStyle;
		TextDOM.TextNode curNode = null;

		if (localStyle != null && textDom != null && localStyle.font != null)
		{
			for (int j = 0; j < textDom.OrderedList.Count; j++)
			{
				curNode = textDom.OrderedList[j];
				nodeFontStyle = LetterMeshInfo.getNodeFontStyle(curNode);

				for (int i = 0; i < curNode.text.Length; i++)
				{
					char curChar = curNode.text[i];
					hasVertInfo = false;
					// Reset for each character; a glyph that is never found leaves hasVertInfo
					// false and adds no width.
					CharacterInfo ch = new CharacterInfo();

					if (curChar != '\n' && curChar != '\t')
					{
						if (localStyle != null && localStyle.font != null)
						{
							if (!localStyle.font.GetCharacterInfo(curChar, out ch, localStyle.fontSize, nodeFontStyle))
							{
								// On a first miss it asks LetterMeshInfo to request the node's
								// characters and looks again; on a second miss it logs and tries
								// FontStyle.Normal as a last fallback.
								LetterMeshInfo.requestCharacters(curNode, localStyle, -1);

								hasVertInfo = localStyle.font.GetCharacterInfo(curChar, out ch, localStyle.fontSize, nodeFontStyle);

								if (!hasVertInfo)
								{
									Debug.LogWarning("Could not find character for: [" + curChar + "] at " + nodeFontStyle + " with: " + localStyle.font.name);
									hasVertInfo = localStyle.font.GetCharacterInfo(curChar, out ch, localStyle.fontSize, FontStyle.Normal);
								}
							}
							else
							{
								hasVertInfo = true;
							}
						}
						else
						{
							Debug.Log(String.Format("TextMultiMesh.calcWidth - localStyle [{0}] could not be loaded", curNode.fontID));
						}
					}

					if (hasVertInfo)
					{
						_width += ch.width;
					}
				}
			}
		}

		return _width;
	}
	#endregion

	#region protected List<LetterMesh> getVisibleLetters()
	/// <summary>
	/// In the single-line modes only the first line is returned, as a new list. In every other case
	/// the result is allCharacters itself, so adding the cursor below also puts the cursor into
	/// allCharacters. It first takes out a cursor left there by an earlier call, as the rebuilds do.
	/// </summary>
	protected List<LetterMesh> getVisibleLetters()
	{
		allCharacters.Remove(cursorMesh);
		List<LetterMesh> visibleChars = new List<LetterMesh>();

		if (multiline == TextWrappingOptions.SINGLELINE_CLIP ||
			multiline == TextWrappingOptions.SINGLELINE_OVERFLOW)
		{
			if (linesOfCharacters.Count > 0)
			{
				visibleChars.AddRange(linesOfCharacters[0].list);
			}
			else
			{
				visibleChars = allCharacters;
			}
		}
		else
		{
			visibleChars = allCharacters;
		}
		
		if (ShowCursor)
		{
			visibleChars.Add(cursorMesh);
		}

		return visibleChars;
	}
	#endregion

	#region public int getLetterPosByCoord(Vector3 pt)
	/// <summary>
	/// Finds the line whose vertical span holds pt.y, then lets that line pick the letter by
	/// position; -1 when no line holds that y.
	/// </summary>
	public int getLetterPosByCoord(Vector3 pt)
	{
		LetterMeshLine _line = getLine(pt);
		if (_line != null)
		{
			return _line.getLetter(pt);
		}
		else
		{
			return -1;
		}
	}
	#endregion

	#region public LetterMesh getLetterByCoord(Vector3 pt)
	public LetterMesh getLetterByCoord(Vector3 pt)
	{
		int pos = getLetterPosByCoord(pt);

		// The position is used as an index into allCharacters, so out-of-range results give null
		// rather than a letter.
		if (pos >= 0 && pos < allCharacters.Count)
		{
			return allCharacters[pos];
		}
		return null;
	}
	#endregion

	#region public int getLetterPosByTri(int triangleIndex)
	public int getLetterPosByTri(int triangleIndex)
	{
		// Divides by four, so indices 8 to 11 all map to the letter at index 2.
		return allCharacters[triangleIndex / 4].totalPosition;
	}
	#endregion

	/* public CursorMesh CursorMesh {get} */
	#region
	public CursorMesh CursorMesh
	{
		get
		{
			return cursorMesh;
		}
	}
	#endregion

	/* protected void init() */
	#region
	protected void init()
	{
		// Order matters: the cursor exists before anything reads it, lines need the letters,
		// formatText needs the lines, and cursor placement needs the vertex positions. This first
		// generateCursor runs with no letters yet, so the cursor takes the top node; refreshUV
		// regenerates it once letters exist.
		all.Add(this);
		generateCursor();
		generateAllList(textDom.OrderedList, out allCharacters);

		// format the string
        formatTextIntoLines(allCharacters, out linesOfCharacters);
        // Fills in each letter's vertices and RightEdge and each line's LineVerticalStart.
        formatText(linesOfCharacters);

		// apply additional information to the string
		setUV(allCharacters);

		// custom (pixel-movement) lining for format based flags
		applyHorzAlignment();
		// Runs after line breaking because it reads Height, which sums the line heights.
		applyVertAlignment();

		// Reads Vert(0) and RightEdge from the letters, so it must follow formatText.
		setCursorPosition(CursorPosition);

		// do the last bit of redo ending
		refreshUV();

		// Registers last so that refreshUV is only called back once the mesh is complete.
		addUVUpdateDelegates();
	}
	#endregion

	/* public void Resize(int maxWidth, float availableHeight, float viewportHeight, float fontScaleFactor) */
	#region
	public void Resize(int maxWidth, float availableHeight, float viewportHeight, float fontScaleFactor = 1)
	{
		// Reflows the existing letters for a new width and height; letters and UVs are not
		// rebuilt, so the new fontScaleFactor only reaches letters created later.
		this.maxWidth = maxWidth;
		this.availableHeight = availableHeight;
		ViewportHeight = viewportHeight;
		this.fontScaleFactor = fontScaleFactor;

		// Keeps the cursor from being laid out as an ordinary letter.
		allCharacters.Remove(cursorMesh);
		formatTextIntoLines(allCharacters, out linesOfCharacters);
		formatText(linesOfCharacters);

		applyHorzAlignment();
		applyVertAlignment();

		setCursorPosition(CursorPosition);

		mesh.updateMesh(getVisibleLetters());
	}
	#endregion

	/* protected void generateAllList(List<TextDOM.TextNode> orderedList, out List<LetterMesh> allList) */
	#region
	protected void generateAllList(List<TextDOM.TextNode> orderedList, out List<LetterMesh> allList)
	{
		// Walks every node's text in order and makes one mesh per character, using
		// SuperSubScriptMesh for subscript or superscript nodes. totalPosition is the running
		// count, so nodes "ab" and "c" give positions 0, 1 and 2.
		allList = new List<LetterMesh>();

		for (int i = 0; i < orderedList.Count; i++)
		{
			for (int j = 0; j < orderedList[i].text.Length; j++)
			{
				LetterMesh CharMesh = null;

				if (orderedList[i].subscript || orderedList[i].superscript)
				{
					CharMesh = new SuperSubScriptMesh(orderedList[i], j, defaultFont, ViewportHeight, fontScaleFactor);
				}
				else
				{
					CharMesh = new LetterMesh(orderedList[i], j, defaultFont, ViewportHeight, fontScaleFactor);
				}

				CharMesh.totalPosition = allList.Count;
				allList.Add(CharMesh);
			}
		}
	}
	#endregion

    /* public void ApplyChangesToText(TextDOM newDom) */
    #region
    public void ApplyChangesToText(TextDOM newDom, int newCursorPos, bool showCursor)
    {
        // Diffs the character codes of the old and new top-node text and edits allCharacters in
        // place, so letters for unchanged characters are kept and only inserted ones are built;
        // afterwards every letter belongs to newDom.TopNode.
        allCharacters.Remove(cursorMesh);
        this.showCursor = showCursor;
        this.cursorPosition = newCursorPos;

        var diff = my.utils.Diff.DiffInt(my.utils.Diff.DiffCharCodes(textDom.TopNode.text, false), 
                                         my.utils.Diff.DiffCharCodes(newDom.TopNode.text, false));

        // offset adds up the letters already deleted minus those inserted, so StartA, which indexes the old text, is
        // moved to the matching index in the list being edited.
        int offset = 0;
        // Example: old "abcdef", new "bcdXef". Deleting 'a' at StartA 0 removes index 0 and makes
        // offset 1; inserting 'X' at StartA 4 then goes to index 3, giving b c d X e f.
        for (int x = 0; x < diff.Length; x++)
        {
            if (diff[x].deletedA > 0)
            {
                // A deletion that would reach past the list is skipped rather than applied in
                // part.
                if (allCharacters.Count > 0 && (diff[x].StartA - offset) <= (allCharacters.Count -1) && (diff[x].StartA - offset + diff[x].deletedA) <= allCharacters.Count)
                {
                    allCharacters.RemoveRange(diff[x].StartA - offset, diff[x].deletedA);
                }
            }

            if (diff[x].insertedB > 0)
            {
                LetterMesh insertLetter;
                List<LetterMesh> insertLetters = new List<LetterMesh>();

                for (int y = 0; y < diff[x].insertedB; y++)
                {
                    // Inserted letters are always plain LetterMesh objects for the top node, at
                    // their index in the new text.
                    insertLetter = new LetterMesh(newDom.TopNode, (diff[x].StartB + y), defaultFont, ViewportHeight, fontScaleFactor);
                    insertLetters.Add(insertLetter);
                }

                allCharacters.InsertRange(diff[x].StartA - offset, insertLetters);   
            }

            offset += diff[x].deletedA - diff[x].insertedB;
        }

        // Trims any surplus so the list never holds more letters than the new text has characters.
        if (allCharacters.Count > (newDom.TopNode.text.Length))
        {
            allCharacters.RemoveRange(newDom.TopNode.text.Length, allCharacters.Count - newDom.TopNode.text.Length);
        }

        // Sets the indices again after the edit. totalPosition starts at 0 here, as
        // generateAllList starts it at 0.
        for (int i = 0; i < allCharacters.Count; i++)
        {
            // nodePosition equals the overall index because every letter now refers to the one top
            // node.
            allCharacters[i].totalPosition = i;
            allCharacters[i].nodePosition = i;
            allCharacters[i].node = newDom.TopNode;
        }

        textDom = newDom;

        // Lines, UVs and vertices are all rebuilt here because letters were added and removed.
        formatTextIntoLines(allCharacters, out linesOfCharacters);
        setUV(allCharacters);
        formatText(linesOfCharacters);
        
        applyHorzAlignment();
        applyVertAlignment();

        // Rebuilds the cursor if shown, sets UVs, pushes the mesh and raises onUpdateMeshEvent.
        refreshUV();
    }
    #endregion

	/* protected void formatTextIntoLines(List<LetterMesh> allList, out List<LetterMeshLine> lineList) */
	#region
	protected void formatTextIntoLines(List<LetterMesh> allList, out List<LetterMeshLine> lineList)
	{
		// Fills lines greedily in text order. With maxWidth 0 the result is empty, and Height then
		// falls back to a single line height.
		lineList = new List<LetterMeshLine>();
		
		if (maxWidth == 0)
		{
			return;
		}

		float lineWidth = 0;
		LetterMeshLine curLine = new LetterMeshLine();
		// Counts letters since the last plain space; spaces in subscript or superscript count as
		// part of the word.
		int wordLength = 0;

		for (int i = 0; i < allList.Count; i++)
		{
			LetterMesh letter = allList[i] as LetterMesh;
			curLine.add(letter);
			// Line index as it stands when the letter is added; letters carried to the next line
			// get it raised by one below.
			letter.line = lineList.Count;

			if (letter.ch != ' ' || letter.subscript || letter.superscript)
			{
				wordLength++;
			}
			else
			{
				wordLength = 0;
			}

			float underlineOffset = 0;

			// create new line when text is greater than area or when a carriage return is reached
			if ((multiline == TextWrappingOptions.MULTILINE_WRAP || 
			     multiline == TextWrappingOptions.SINGLELINE_CLIP) && 
				 lineWidth + letter.characterVertInfo.width + underlineOffset > maxWidth || letter.ch == '\n')
			{
				LetterMeshLine newLine = new LetterMeshLine();

				if (multiline == TextWrappingOptions.MULTILINE_WRAP)
				{
					// The partial word moves down only when it does not fill the whole line.
					// Example: "ab cde" where 'e' overflows moves 'c', 'd' and 'e' to the next
					// line, leaving "ab " behind; a line that is one long word keeps the
					// overflowing letter.
					if (lineWidth + letter.characterVertInfo.width > maxWidth && 
					    wordLength != curLine.Count && 
					    curLine.Count >= wordLength)
					{
						newLine.addRange(curLine.list.GetRange(curLine.Count - wordLength, wordLength));
						curLine.removeRange(curLine.Count - wordLength, wordLength);
						lineWidth = 0;
						for (int j = 0; j < newLine.list.Count; j++)
						{
							newLine.list[j].line += 1;
							lineWidth += calcSpacing(newLine.list[j]);
						}
					}
					else
					{
						lineWidth = 0;
					}
				}

				lineList.Add(curLine);
				curLine = newLine;

				// The single-line modes stop here, adding the new line so later code sees a second
				// line; letters after the break belong to no line.
				if (multiline == TextWrappingOptions.SINGLELINE_CLIP ||
				    multiline == TextWrappingOptions.SINGLELINE_OVERFLOW)
				{
					lineList.Add(curLine);
					return;
				}
			}

			lineWidth += calcSpacing(letter);
		}

		// The last line is always added, even if empty, so a nonzero maxWidth always yields at
		// least one line.
		lineList.Add(curLine);
	}
	#endregion

	/* protected void formatText(List<LetterMeshLine> lineList) */
	#region
	protected void formatText(List<LetterMeshLine> lineList)
	{
		// Lays lines from the top down with y decreasing. totalVertOffset positions glyphs, while
		// totalLineOffset records each line's top in LineVerticalStart.
		float totalVertOffset = 0;
		float totalLineOffset = 0;

		for (int i = 0; i < lineList.Count; i++)
		{
			// move to the next line
			LetterMeshLine LetterMeshLine = lineList[i];

			bool prevUnderline = false;
			float prevEndPoint = 0.0f;

			// For the first line the glyph baseline comes from the '|' glyph's vert.y at the
			// line's largest font size, or at the style's line height when the line has no
			// MaxLetter.
			if (LetterMeshLine == lineList[0])
			{
                CharacterInfo vert;
                if (LetterMeshLine.MaxLetter != null)
                {
                    LetterMeshInfo.requestCharacters("|", LetterMeshLine.MaxLetter.preferredStyle, LetterMeshInfo.getNodeFontStyle(LetterMeshLine.MaxLetter.node), (int)LetterMeshLine.MaxFontSize);
                    LetterMeshInfo.getCharacterInfo('|', LetterMeshLine.MaxLetter.node, LetterMeshLine.MaxLetter.preferredStyle, (int)LetterMeshLine.MaxFontSize, out vert);
                }
                else
                {
                    LetterMeshInfo.requestCharacters("|", style, style.fontStyle, (int)style.lineHeight);
                    LetterMeshInfo.getCharacterInfo('|', textDom.TopNode, style, (int)style.lineHeight, out vert);
                }
                totalVertOffset = -vert.vert.y;

				totalLineOffset = 0;
			}
			else
			{
				// Each later line moves down by its own LineHeight, so three lines of height 20
				// start at 0, -20 and -40.
				totalVertOffset -= LetterMeshLine.LineHeight;
				totalLineOffset -= LetterMeshLine.LineHeight;
			}

			LetterMeshLine.LineVerticalStart = totalLineOffset;

			float horzOffset = 0;

			for (int j = 0; j < LetterMeshLine.list.Count; j++)
			{
				LetterMesh curChar = LetterMeshLine.list[j];

				// Letters that are not valid characters get no vertices and do not move later
				// letters along.
				if (curChar.validCharacter)
				{
                    Vector2f charVertTopLeft = new Vector2f(horzOffset + curChar.characterVertInfo.x, totalVertOffset + curChar.characterVertInfo.y + curChar.FontVerticalOffset);
					Vector2f charVertBottomRight = new Vector2f(charVertTopLeft.x + curChar.characterVertInfo.width, charVertTopLeft.y + curChar.characterVertInfo.height);

                    curChar.topEdge = totalVertOffset - LetterMeshLine.LineHeight;

					// Draw the character
					curChar.vert[0] = new Vector3(charVertTopLeft.x, charVertTopLeft.y, 0);
					// Vertices 0 and 1 share the first y, vertices 2 and 3 the second; 0 and 2
					// share the left x, 1 and 3 the right x.
					curChar.vert[2] = new Vector3(charVertTopLeft.x, charVertBottomRight.y, 0);
					curChar.vert[1] = new Vector3(charVertBottomRight.x, charVertTopLeft.y, 0);
					curChar.vert[3] = new Vector3(charVertBottomRight.x, charVertBottomRight.y, 0);

					// draw the underline
					if (curChar.underline)
					{
						// The underline is a strip one unit tall placed from the underline glyph's
						// info, two units above its bottom.
						Vector2f underlineVertLowerRight = new Vector2f(charVertBottomRight.x, totalVertOffset + curChar.underlineInfo.vert.y + curChar.underlineInfo.vert.height -2);

						float charVertStart = charVertTopLeft.x;

						// An underline that follows another underlined letter starts where that
						// letter's glyph ended, so neighbouring underlines join without gaps.
						if (prevUnderline)
						{
							charVertStart = prevEndPoint;
						}

						curChar.underlineVert[0] = new Vector3(charVertStart, underlineVertLowerRight.y);
						curChar.underlineVert[2] = new Vector3(charVertStart, underlineVertLowerRight.y - 1);

						curChar.underlineVert[1] = new Vector3(underlineVertLowerRight.x, underlineVertLowerRight.y);
						curChar.underlineVert[3] = new Vector3(underlineVertLowerRight.x, underlineVertLowerRight.y - 1);
					}

                    // Letters advance by their width rather than the glyph width; RightEdge is
                    // where setCursorPosition places a cursor after the last letter.
                    horzOffset += calcSpacing(curChar);
                    curChar.RightEdge = horzOffset;
					
					if (curChar.underline)
					{
						prevUnderline = true;
						prevEndPoint = charVertBottomRight.x;
					}
					else
					{
						prevUnderline = false;
					}
				}
			}
		}
	}
	#endregion

	/* private float calcSpacing(LetterMesh ch) */
	#region
	private float calcSpacing(LetterMesh ch)
	{
		// The one width measure used both for line breaking and for placing letters.
		float returnValue = 0;

		returnValue += ch.width;
		
		return returnValue;
	}
	#endregion

	/* private float fix_boldKerning_maxX; */
	private float fix_boldKerning_maxX;
	/* private float fix_boldKerning_glyphWidth; */
	private float fix_boldKerning_glyphWidth;
    /* private float fix_boldKerning_advance; */
    private float fix_boldKerning_advance;
    /* private float fix_boldKerning_spacingMultiplier = 2; */
    private float fix_boldKerning_spacingMultiplier = 2;

	/* private float fix_boldKerning(LetterMesh ch) */
	#region
	private float fix_boldKerning(LetterMesh ch)
	{
		if (ch.fontStyle == FontStyle.Bold ||
			ch.fontStyle == FontStyle.BoldAndItalic)
		{
			fix_boldKerning_maxX = ch.maxX;
			fix_boldKerning_glyphWidth = ch.glyphWidth;
			fix_boldKerning_advance = ch.glyphWidth - ch.maxX;

			if (ch.ch != ' ')
			{
				fix_boldKerning_maxX -= 2;
			}

			if (ch.advance == 0)
			{
				fix_boldKerning_glyphWidth += 2;
				fix_boldKerning_spacingMultiplier = 2;
			}
			else
			{
				fix_boldKerning_glyphWidth += 1;
				fix_boldKerning_spacingMultiplier = 1;
			}

			return fix_boldKerning_maxX + (fix_boldKerning_advance * fix_boldKerning_spacingMultiplier);
		}

		return ch.width;
	}
	#endregion

	/* protected void applyHorzAlignment() */
	#region
	protected void applyHorzAlignment()
	{
		for (int i = 0; i < linesOfCharacters.Count; i++)
		{
			float lineWidth = linesOfCharacters[i].LineWidth;
			float horzOffset = 0;
			
			// setup alignment
			if (style.alignment == TextAnchor.UpperLeft ||
			    style.alignment == TextAnchor.MiddleLeft || 
			    style.alignment == TextAnchor.LowerLeft)
			{
				
			}
			else if (style.alignment == TextAnchor.UpperCenter || 
			         style.alignment == TextAnchor.LowerCenter ||
			         style.alignment == TextAnchor.MiddleCenter)
			{
				horzOffset = (maxWidth - lineWidth) / 2;
			}
			else if (style.alignment == TextAnchor.UpperRight || 
			         style.alignment == TextAnchor.MiddleRight ||
			         style.alignment == TextAnchor.LowerRight)
			{
				horzOffset = maxWidth - lineWidth;
			}

			// apply the pixel measurements
			linesOfCharacters[i].AlignmentShiftX = horzOffset;
		}
	}
	#endregion

	/* protected void applyVertAlignment() */
	#region
	protected void applyVertAlignment()
	{
		// Height is read once and the same shift goes to every line. Example: availableHeight 100
		// and Height 40 give -30 for middle and -60 for lower alignment; upper alignment keeps 0.
		float vertOffset = Height;
		float alignmentShiftY = 0;

		// setup alignment
		if (style.alignment == TextAnchor.UpperLeft ||
			style.alignment == TextAnchor.UpperCenter ||
			style.alignment == TextAnchor.UpperRight)
		{
			
		}

		if (style.alignment == TextAnchor.MiddleLeft ||
			style.alignment == TextAnchor.MiddleCenter ||
			style.alignment == TextAnchor.MiddleRight)
		{
			alignmentShiftY = -(availableHeight - vertOffset) / 2;
		}

		if (style.alignment == TextAnchor.LowerLeft ||
			style.alignment == TextAnchor.LowerCenter ||
			style.alignment == TextAnchor.LowerRight)
		{
			alignmentShiftY = -(availableHeight - vertOffset);
		}

		// apply the pixel measurements
		for (int i = 0; i < linesOfCharacters.Count; i++)
		{
			linesOfCharacters[i].AlignmentShiftY = alignmentShiftY;
		}
	}
	#endregion

	/* public void refreshUV() */
	#region
	public void refreshUV()
	{
		// Public because it is registered as the font texture rebuild callback, which calls it
		// when glyph UVs may have moved.
		if (ShowCursor)
		{
			generateCursor();
			setCursorPosition(CursorPosition);
		}

		setUV(allCharacters);
		mesh.updateMesh(getVisibleLetters());
		if (onUpdateMeshEvent != null)
		{
			onUpdateMeshEvent();
		}
	}
	#endregion

	/* protected void setUV(List<LetterMesh> list) */
	#region
	protected void setUV(List<LetterMesh> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].updateUV();
		}
	}
	#endregion

	#region protected void addUVUpdateDelegates()
	/// <summary>
	/// Registers for both the preferred and the default font of each letter, so a rebuild of either
	/// refreshes this text.
	/// </summary>
	protected void addUVUpdateDelegates()
	{
		for (int i = 0; i < allCharacters.Count; i++)
		{
			CharacterMeshFontManager.addDelegate(allCharacters[i].preferredStyle.font, new Font.FontTextureRebuildCallback(refreshUV));
			CharacterMeshFontManager.addDelegate(allCharacters[i].defaultStyle.font, new Font.FontTextureRebuildCallback(refreshUV));
		}
	}
	#endregion

	#region protected void generateCursor()
	protected void generateCursor()
	{
		try
		{
			// Takes out the old cursor so it is never counted as a letter when choosing the new
			// cursor's node.
			if (cursorMesh != null)
			{
				allCharacters.Remove(cursorMesh);
			}

			GUIStyle cursorStyle = style;
			TextDOM.TextNode cursorNode = textDom.TopNode;
			List<LetterMesh> visibleList = allCharacters;

			if (multiline == TextWrappingOptions.SINGLELINE_CLIP ||
				multiline == TextWrappingOptions.SINGLELINE_OVERFLOW)
			{
				if (linesOfCharacters.Count > 0)
				{
					visibleList = linesOfCharacters[0].list;
				}
				else
				{
					visibleList = allCharacters;
				}
			}
			else
			{
				visibleList = allCharacters;
			}

			// The cursor takes the node of the letter at its position, or of the last letter when
			// the position is past the end; with no letters or a negative position it keeps the
			// top node.
			if (0 <= CursorPosition & CursorPosition < visibleList.Count)
			{
				cursorStyle = visibleList[CursorPosition].preferredStyle;
				cursorNode = visibleList[CursorPosition].node;
			}
			else if (CursorPosition >= visibleList.Count && visibleList.Count > 0)
			{
				cursorStyle = visibleList[visibleList.Count - 1].preferredStyle;
				cursorNode = visibleList[visibleList.Count - 1].node;
			}
			cursorMesh = new CursorMesh(cursorNode, defaultFont, ViewportHeight, fontScaleFactor);
		}
		catch (Exception e)
		{
			Debug.Log (e.Message);
		}
	}
	#endregion

	#region protected void setCursorPosition(int value)
	protected void setCursorPosition(int value)
	{
		List<LetterMesh> visibleList = allCharacters;

		if (multiline == TextWrappingOptions.SINGLELINE_CLIP ||
			multiline == TextWrappingOptions.SINGLELINE_OVERFLOW)
		{
			if (linesOfCharacters.Count > 0)
			{
				visibleList = linesOfCharacters[0].list;
			}
			else
			{
				visibleList = allCharacters;
			}
		}
		else
		{
			visibleList = allCharacters;
		}

		// Position 0, or no visible letters, puts the cursor at the alignment origin: x is 0,
		// maxWidth / 2 or maxWidth by alignment, minus half the cursor width so it centres there.
		if (value == 0 || visibleList.Count == 0)
		{
			float horzCursorOffset = getCursorWidthAdjustment(style.alignment);
			float vertCursorOffset = -getCursorHeightAdjustment(style.alignment); // multi-line

			cursorMesh.alignmentShift = new Vector2f(horzCursorOffset - (cursorMesh.width/2), vertCursorOffset);
			cursorMesh.color = defaultFont.FontColor;
			cursorMesh.line = 0;
		}
		else if (value < visibleList.Count)
		{
			float vertCursorOffset = -getCursorHeightAdjustment(style.alignment); // multi-line
			
			for (int i = 0; i < visibleList[value].line; i++)
			{
				vertCursorOffset -= linesOfCharacters[i].LineHeight;
			}

			// Centred on the left edge of the letter at that position, taking that letter's colour
			// and line.
			cursorMesh.alignmentShift = new Vector2f(visibleList[value].Vert(0).x - (cursorMesh.width/2), vertCursorOffset);
			cursorMesh.color = visibleList[value].color;
			cursorMesh.line = visibleList[value].line;
		}
		else if (value >= visibleList.Count)
		{
			float vertCursorOffset = -getCursorHeightAdjustment(style.alignment); // multi-line
			
			// Past the end, the cursor sits just right of the last letter's RightEdge, on that
			// letter's line.
			for (int i = 0; i < visibleList[visibleList.Count - 1].line; i++)
			{
				// Guards the height lookup against a line index with no matching entry in the
				// list.
				if (i < linesOfCharacters.Count)
				{
					vertCursorOffset -= linesOfCharacters[i].LineHeight;
				}
			}

			cursorMesh.alignmentShift = new Vector2f(visibleList[visibleList.Count - 1].RightEdge + (cursorMesh.width/2), vertCursorOffset); // multi-line
			cursorMesh.color = visibleList[visibleList.Count - 1].color;
			cursorMesh.line = visibleList[visibleList.Count - 1].line;
		}

		cursorMesh.CursorPosition = value;
	}
	#endregion

	#region protected float getCursorHeightAdjustment(TextAnchor alignment)
	/// <summary>
	/// Same magnitude as the shift from applyVertAlignment; callers negate it to get the same
	/// direction.
	/// </summary>
	protected float getCursorHeightAdjustment(TextAnchor alignment)
	{
		float returnValue = 0;
		
		switch (alignment)
		{
		case TextAnchor.UpperLeft:
		case TextAnchor.UpperCenter:
		case TextAnchor.UpperRight:
			returnValue = 0;
			break;
		case TextAnchor.MiddleLeft:
		case TextAnchor.MiddleCenter:
		case TextAnchor.MiddleRight:
			returnValue = (availableHeight - Height) / 2;
			break;
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerRight:
			returnValue = availableHeight - Height;
			break;
		}

		return returnValue;
	}
	#endregion

	#region protected float getCursorWidthAdjustment(TextAnchor alignment)
	/// <summary>
	/// The switch reads style.alignment; the only caller passes that same value.
	/// </summary>
	protected float getCursorWidthAdjustment(TextAnchor alignment)
	{
		float returnValue = 0;
		
		switch (style.alignment)
		{
		case TextAnchor.UpperLeft:
		case TextAnchor.MiddleLeft:
		case TextAnchor.LowerLeft:
			returnValue = 0;
			break;
		case TextAnchor.UpperCenter:
		case TextAnchor.MiddleCenter:
		case TextAnchor.LowerCenter:
			returnValue = maxWidth / 2;
			break;
		case TextAnchor.UpperRight:
		case TextAnchor.MiddleRight:
		case TextAnchor.LowerRight:
			returnValue = maxWidth;
			break;
		}

		return returnValue;
	}
	#endregion

	public Regionf getLineRegion(int line)
	{
		Regionf returnValue = new Regionf(0, 0, 0, 0);

		if (line >= 0 && line < linesOfCharacters.Count)
		{
			for (int i = 0; i < line; i++)
			{
				returnValue.y -= linesOfCharacters[i].LineHeight;
			}

			returnValue.height -= linesOfCharacters[line].LineHeight;

            if (linesOfCharacters[line].Count > 0 && linesOfCharacters[line][0] != null)
            {
                returnValue.x = linesOfCharacters[line][0].Vert(0).x;
            }
            else
            {
                returnValue.x = 0;
            }

            for (int i = 0; i < linesOfCharacters[line].list.Count; i++)
            {
                returnValue.width += linesOfCharacters[line].list[i].advance;
            }
        }

		return returnValue;
	}

	/// <summary>
	/// Returns the first line whose vertical span holds the given y, or null when none does.
	/// </summary>
	public LetterMeshLine getLine(Vector3 point)
	{
		for (int i = 0; i < linesOfCharacters.Count; i++)
		{
			if (linesOfCharacters[i].containsY(point.y))
			{
				return linesOfCharacters[i];
			}
		}

		return null;
	}

	public LetterMeshLine getLine(int line)
	{
		return linesOfCharacters[line];
	}
}
}
