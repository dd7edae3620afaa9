/*
 * Reports a textured window's pixel size: the Unity texture's width and height when one exists,
 * otherwise the window's native size.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{	
	public class TexturedWindowInfo
	{
        public TexturedWindowInfo()
        {
        }

		//Quick accessor
		public static Vector2i GetImageSize(cuiTexturedWindow window)
		{
			Vector2i result;
			if (window is cuiTexturedWindow_Unity && GetImageSize(((cuiTexturedWindow_Unity)window).getTexture(), out result))
			{
				return result;
			}
			return window.getNativeSize();
		}

        public static bool GetImageSize(Texture asset, out Castle.Units.Vector2i size)
        {
            if (asset != null)
            {
                size.x = asset.width;
                size.y = asset.height;
                return true;
            }
            // A missing texture gives 1x1 and false, so the caller falls back instead of using
            // that size.
            size.x = size.y = 1;
            return false;
        }
	}
}
