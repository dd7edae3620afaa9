/*
 * Extends the anchored window contract with a texture, vertical and horizontal flip flags, and
 * alpha blending.
 */
using Castle.Units;
using UnityEngine;
namespace Castle
{
	public interface cuiAnchoredTexturedWindow : cuiAnchoredWindow
	{
		event Defines.OnWindowUpdate OnChangeTexture;

		Texture getTexture();

		bool getFlipVertical();

		bool getFlipHorizontal();

		string TexturePath
		{
			get;
		}

		/// <summary>
		/// AlphaBlend is the only writable member added here.
		/// </summary>
		float AlphaBlend
		{
			get;
			set;
		}

		bool EnableAlpha
		{
			get;
		}

		event Defines.BasicWindowDelegate OnAlphaBlend;
	}
}
