using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Shares materials between windows: one material per texture, source material and render
	/// queue, the mask material and font materials by path.
	/// </summary>
	public static class caMaterialPool
	{
		public const string UNLIT_SHADER = "CastleResources/Shaders/Unlit";
		public const string MASK_SHADER = "CastleResources/Shaders/Mask";

		private static Dictionary<string, Material> shared = new Dictionary<string, Material>();
		private static Dictionary<Material, int> fontUsers = new Dictionary<Material, int>();
		private static Dictionary<string, Material> fonts = new Dictionary<string, Material>();
		private static Material mask;
		private static dtFontInterface fallbackFont;

		public const string DEFAULT_FONT = "DefaultFont";
		public const string DEFAULT_FONT_PATH = "CastleResources/Fonts/Default";

		private static Shader loadShader(string path)
		{
			Shader shader = Resources.Load<Shader>(path);
			return shader != null ? shader : Shader.Find(path);
		}

		/// <summary>
		/// A material like the source showing the texture at the render queue, shared by every
		/// caller asking for the same three.
		/// </summary>
		public static Material getSharedMaterial(Texture texture, Material source, int renderQueue)
		{
			string key = (texture != null ? texture.GetInstanceID() : 0) + "/" + (source != null ? source.GetInstanceID() : 0) + "/" + renderQueue;
			Material material;
			if (!shared.TryGetValue(key, out material) || material == null)
			{
				material = source != null ? new Material(source) : new Material(loadShader(UNLIT_SHADER));
				material.mainTexture = texture;
				material.renderQueue = renderQueue;
				shared[key] = material;
			}
			return material;
		}

		/// <summary>
		/// The material scrolling windows clip their children with.
		/// </summary>
		public static Material loadMask()
		{
			if (mask == null)
			{
				mask = new Material(loadShader(MASK_SHADER));
				mask.name = "Castle.Mask";
			}
			return mask;
		}

		/// <summary>
		/// The material of the font at the path (a Resources path), at the render queue; counted
		/// until depositFont gives it back.
		/// </summary>
		public static Material loadFont(string fontPath, int renderQueue = 3000)
		{
			string key = fontPath + "/" + renderQueue;
			Material material;
			if (!fonts.TryGetValue(key, out material) || material == null)
			{
				Font font = string.IsNullOrEmpty(fontPath) ? null : Resources.Load<Font>(fontPath);
				material = font != null && font.material != null ? new Material(font.material) : new Material(loadShader(UNLIT_SHADER));
				material.name = fontPath;
				material.renderQueue = renderQueue;
				fonts[key] = material;
			}
			int users;
			fontUsers.TryGetValue(material, out users);
			fontUsers[material] = users + 1;
			return material;
		}

		/// <summary>
		/// The font text windows start with: the "DefaultFont" of the text manager when it has
		/// one, else a local font at the default path.
		/// </summary>
		public static dtFontInterface defaultFont()
		{
			dtManager manager = dtManager.getDTManager();
			dtFontInterface font = manager != null ? manager.getFont(DEFAULT_FONT) : null;
			if (font != null) return font;
			if (fallbackFont == null)
			{
				fallbackFont = dtFont.makeFont(null, DEFAULT_FONT, DEFAULT_FONT_PATH, "000000", 16);
			}
			return fallbackFont;
		}

		public static void depositFont(Material material)
		{
			int users;
			if (material == null || !fontUsers.TryGetValue(material, out users)) return;
			if (users > 1)
			{
				fontUsers[material] = users - 1;
			}
			else
			{
				fontUsers.Remove(material);
			}
		}
	}
}
