// Stands in for the Unity engine: a font gives glyph metrics computed from the font size; no glyphs are drawn.
using System;

namespace UnityEngine
{
	public sealed class Font : Object
	{
		public static event Action<Font> textureRebuilt;

		public delegate void FontTextureRebuildCallback();

		public int fontSize { get; set; }
		/// <summary>
		/// Fixed at true in this stub; Unity reports whether the font was imported as dynamic.
		/// </summary>
		public bool dynamic { get { return true; } }
		public string[] fontNames { get; set; }
		public Material material { get; set; }

		/// <summary>
		/// Derived from the size in this stub (16 gives 18); Unity takes the line height from the
		/// font's own metrics.
		/// </summary>
		public int lineHeight { get { return LineHeightFor(fontSize > 0 ? fontSize : 16); } }

		public Font()
		{
			fontSize = 16;
			material = new Material(Shader.Find("GUI/Text Shader"));
			material.mainTexture = new Texture2D(256, 256);
		}

		public Font(string name) : this()
		{
			this.name = name;
			fontNames = new string[] { name };
		}

		internal static int LineHeightFor(int size)
		{
			return (int)Math.Round(size * 1.15f);
		}

		/// <summary>
		/// Does nothing in this stub, so textureRebuilt is never raised; Unity renders the
		/// requested characters into the font texture, which can rebuild it.
		/// </summary>
		public void RequestCharactersInTexture(string characters)
		{
		}

		public void RequestCharactersInTexture(string characters, int size)
		{
		}

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info)
		{
			return GetCharacterInfo(ch, out info, 0, FontStyle.Normal);
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			return GetCharacterInfo(ch, out info, size, FontStyle.Normal);
		}

		// Metrics: advance about 0.55 of the size (space 0.3), glyph height the size.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			// Always succeeds in this stub, for any character; Unity returns false when the
			// character has not first been requested into the font texture.
			int s = size > 0 ? size : (fontSize > 0 ? fontSize : 16);
			info = Metrics(ch, s, style);
			return true;
		}

		internal static CharacterInfo Metrics(char ch, int size, FontStyle style)
		{
			CharacterInfo info = new CharacterInfo();
			info.index = ch;
			info.size = size;
			info.style = style;
			bool blank = char.IsWhiteSpace(ch) || char.IsControl(ch);
			float factor = ch == ' ' ? 0.3f : (ch == '\t' ? 1.2f : (blank ? 0f : 0.55f));
			if (style == FontStyle.Bold || style == FontStyle.BoldAndItalic)
			{
				factor *= 1.08f;
			}
			int advance = (int)Math.Round(size * factor);
			int bearing = blank ? 0 : (int)Math.Round(size * 0.05f);
			int glyphWidth = blank ? 0 : Math.Max(1, advance - 2 * bearing);
			int descent = (int)Math.Round(size * 0.2f);
			info.advance = advance;
			info.minX = bearing;
			info.maxX = bearing + glyphWidth;
			info.minY = blank ? 0 : -descent;
			info.maxY = blank ? 0 : size - descent;
			float u = (ch % 16) / 16f;
			float v = ((ch / 16) % 16) / 16f;
			float du = 1f / 16f;
			info.uvBottomLeft = new Vector2(u, v);
			info.uvBottomRight = new Vector2(u + du, v);
			info.uvTopLeft = new Vector2(u, v + du);
			info.uvTopRight = new Vector2(u + du, v + du);
			return info;
		}

		internal static float TextWidth(string text, int size, FontStyle style)
		{
			float width = 0f;
			float line = 0f;
			foreach (char c in text ?? "")
			{
				if (c == '\n')
				{
					width = Math.Max(width, line);
					line = 0f;
					continue;
				}
				line += Metrics(c, size, style).advance;
			}
			return Math.Max(width, line);
		}
	}

	public struct CharacterInfo
	{
		public int index;
		[Obsolete("use uvBottomLeft etc.")]
		public Rect uv;
		[Obsolete("use minX, maxX, minY, maxY")]
		public Rect vert;
		[Obsolete("use advance")]
		public float width;
		public int size;
		public FontStyle style;
		[Obsolete("use uvBottomLeft etc.")]
		public bool flipped;

#pragma warning disable 618
		public int advance
		{
			get { return (int)Math.Round(width); }
			set { width = value; }
		}

		public int glyphWidth
		{
			get { return (int)vert.width; }
			set { vert.width = value; }
		}

		public int glyphHeight
		{
			get { return (int)-vert.height; }
			set
			{
				float top = vert.y;
				vert.height = -value;
				vert.y = top;
			}
		}

		public int bearing
		{
			get { return (int)vert.x; }
			set { vert.x = value; }
		}

		public int minX
		{
			get { return (int)vert.x; }
			set
			{
				float right = vert.x + vert.width;
				vert.x = value;
				vert.width = right - value;
			}
		}

		public int maxX
		{
			get { return (int)(vert.x + vert.width); }
			set { vert.width = value - vert.x; }
		}

		public int maxY
		{
			get { return (int)vert.y; }
			set
			{
				float bottom = vert.y + vert.height;
				vert.y = value;
				vert.height = bottom - value;
			}
		}

		public int minY
		{
			get { return (int)(vert.y + vert.height); }
			set { vert.height = value - vert.y; }
		}

		public Vector2 uvBottomLeft
		{
			get { return new Vector2(uv.xMin, uv.yMin); }
			set { uv = Rect.MinMaxRect(value.x, value.y, Math.Max(uv.xMax, value.x), Math.Max(uv.yMax, value.y)); }
		}

		public Vector2 uvBottomRight
		{
			get { return new Vector2(uv.xMax, uv.yMin); }
			set { uv = Rect.MinMaxRect(Math.Min(uv.xMin, value.x), value.y, value.x, Math.Max(uv.yMax, value.y)); }
		}

		public Vector2 uvTopLeft
		{
			get { return new Vector2(uv.xMin, uv.yMax); }
			set { uv = Rect.MinMaxRect(value.x, Math.Min(uv.yMin, value.y), Math.Max(uv.xMax, value.x), value.y); }
		}

		public Vector2 uvTopRight
		{
			get { return new Vector2(uv.xMax, uv.yMax); }
			set { uv = Rect.MinMaxRect(Math.Min(uv.xMin, value.x), Math.Min(uv.yMin, value.y), value.x, value.y); }
		}
#pragma warning restore 618
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public bool richText { get; set; } = true;
		public TextAnchor anchor { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
