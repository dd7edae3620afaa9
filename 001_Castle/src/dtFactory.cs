/*
 * Turns font, font-alias and text records into managed objects through their own static factories,
 * passing empty strings where a record's style, alignment or text is null. tryMakeColor parses a
 * colour string in hex, comma-separated or named form, and the other colour helpers fall back to
 * opaque black when parsing fails. makeGUIStyle builds on these: it loads the font from
 * caResourcePool, rounds its size, parses its colour and maps its style and alignment words onto
 * Unity's enums. dtAutoLoader loads Castle's font source only when that resource can be found.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Castle
{
	public delegate void FontDelegate(dtFontInterface font);

	/// <summary>
	/// Builds dynamic-text objects from the records a dtReader gives, and the Unity values
	/// (colours, GUI styles) that a font's strings describe.
	/// </summary>
	public static class dtFactory
	{
		public static dtFont makeFont(dtManager manager, dtFontData data)
		{
			// Null style and alignment strings become empty, so dtFont.makeFont never receives
			// null for them.
			return dtFont.makeFont(manager, data._uid, data._file, data._color, data._size, data._style ?? "", data._vAlign ?? "", data._hAlign ?? "");
		}

		public static dtFontAlias makeFontAlias(dtManager manager, dtFontAliasData data)
		{
			return dtFontAlias.makeFontAlias(manager, data._uid, data._aliasedFont);
		}

		public static dtText makeText(dtManager manager, dtTextData data)
		{
			return dtText.makeText(manager, data._uid, data._value ?? "");
		}

		/// <summary>
		/// Reads "#RGB", "#RRGGBB", "#RRGGBBAA" (the form cuiColorWindow writes), "r,g,b[,a]"
		/// with bytes or 0..1 floats, or a colour name such as "black".
		/// </summary>
		public static bool tryMakeColor(string value, out Color32 color)
		{
			// This preset is what every false return leaves behind, and makeColor32 relies on it
			// for its opaque-black fallback.
			color = new Color32(0, 0, 0, 255);
			if (string.IsNullOrEmpty(value))
				return false;
			string s = value.Trim();
			if (s.StartsWith("#"))
			{
				string hex = s.Substring(1);
				if (hex.Length == 3)
					hex = "" + hex[0] + hex[0] + hex[1] + hex[1] + hex[2] + hex[2];
				uint rgba;
				if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgba))
					return false;
				if (hex.Length == 6)
					rgba = (rgba << 8) | 0xFF;
				// Bytes are read from high to low as r, g, b, a, so 0x11223344 gives (0x11, 0x22,
				// 0x33, 0x44).
				color = new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
				return true;
			}
			string[] parts = s.Split(',');
			if (parts.Length == 3 || parts.Length == 4)
			{
				// Alpha defaults to 1, which is full opacity on the 0..1 scale.
				float[] channels = new float[] { 0, 0, 0, 1 };
				bool unit = true;
				for (int i = 0; i < parts.Length; i++)
				{
					if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out channels[i]))
						return false;
					// The 0..1 scale is used only when every channel is at most 1. "1,0.5,0" is
					// read as floats, while "255,128,0" and the mixed "0.5,200,0" are read as
					// bytes.
					unit &= channels[i] <= 1f;
				}
				// On the byte scale the default alpha of 1 would be almost transparent, so three
				// byte channels get 255 instead.
				if (parts.Length == 3 && !unit)
					channels[3] = 255;
				float scale = unit ? 255f : 1f;
				// Values are clamped before the byte cast, so 300 gives 255 and -5 gives 0.
				color = new Color32((byte)Mathf.Clamp(channels[0] * scale, 0, 255), (byte)Mathf.Clamp(channels[1] * scale, 0, 255), (byte)Mathf.Clamp(channels[2] * scale, 0, 255), (byte)Mathf.Clamp(channels[3] * scale, 0, 255));
				return true;
			}
			// Names match in any case, and any other text returns false.
			switch (s.ToLowerInvariant())
			{
				case "black": color = new Color32(0, 0, 0, 255); return true;
				case "white": color = new Color32(255, 255, 255, 255); return true;
				case "red": color = new Color32(255, 0, 0, 255); return true;
				case "green": color = new Color32(0, 255, 0, 255); return true;
				case "blue": color = new Color32(0, 0, 255, 255); return true;
				case "yellow": color = new Color32(255, 235, 4, 255); return true;
				case "gray": case "grey": color = new Color32(128, 128, 128, 255); return true;
				case "clear": color = new Color32(0, 0, 0, 0); return true;
			}
			return false;
		}

		public static bool tryMakeColor(string value)
		{
			Color32 c;
			return tryMakeColor(value, out c);
		}

		/// <summary>
		/// An unreadable string gives opaque black.
		/// </summary>
		public static Color32 makeColor32(string value)
		{
			Color32 c;
			tryMakeColor(value, out c);
			return c;
		}

		public static Color makeColor(string value)
		{
			// Color32 converts implicitly to Color, dividing each channel by 255.
			return makeColor32(value);
		}

		public static GUIStyle makeGUIStyle(dtFontInterface font)
		{
			GUIStyle style = new GUIStyle();
			if (font == null)
				return style;
			style.font = caResourcePool.withdraw<Font>(font.getFontPath(), false, true);
			style.fontSize = Mathf.RoundToInt(font.getSize());
			style.normal.textColor = makeColor(font.getFontColor());
			// The style is matched by substring in any case, so "Bold Italic" gives BoldAndItalic.
			string fs = (font.getStyle() ?? "").ToLowerInvariant();
			bool bold = fs.Contains("bold"), italic = fs.Contains("italic");
			style.fontStyle = bold && italic ? FontStyle.BoldAndItalic : bold ? FontStyle.Bold : italic ? FontStyle.Italic : FontStyle.Normal;
			// TextAnchor runs row by row from UpperLeft (0) to LowerRight (8), so "middle" with
			// "right" gives 1*3+2 = 5, MiddleRight. Alignment words match case-sensitively, and
			// any other word falls back to upper or left.
			int row = font.getVertAlign() == "middle" ? 1 : font.getVertAlign() == "lower" ? 2 : 0;
			int col = font.getHorAlign() == "center" ? 1 : font.getHorAlign() == "right" ? 2 : 0;
			style.alignment = (TextAnchor)(row * 3 + col);
			style.wordWrap = true;
			return style;
		}
	}

	/// <summary>
	/// Loads the dynamic-text sources that every Castle program shares when the general dtManager
	/// is first made: Castle's own fonts, where the program ships them.
	/// </summary>
	public static class dtAutoLoader
	{
		/// <summary>
		/// The path has no extension, as Resources.Load expects.
		/// </summary>
		public const string CastleFonts = "CastleResources/Data/castleFonts_df";

		public static void autoload()
		{
			if (Resources.Load(CastleFonts) != null)
				dtManager.loadSourceFromResource(CastleFonts);
		}
	}
}
