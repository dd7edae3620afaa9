// Stands in for the Unity engine: textures keep a size and pixels; nothing draws them.
using System;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width;
			m_Height = height;
			format = textureFormat;
		}

		internal override void OnCloned()
		{
			if (m_Pixels != null)
			{
				m_Pixels = (Color[])m_Pixels.Clone();
			}
		}

		static Color[] Fill(int count, Color c)
		{
			Color[] result = new Color[count];
			for (int i = 0; i < count; i++)
			{
				result[i] = c;
			}
			return result;
		}

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height)
				{
					m_Pixels = Fill(m_Width * m_Height, Color.white);
				}
				return m_Pixels;
			}
		}

		public Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates are always clamped here, while Unity clamps or repeats them
			// according to wrapMode.
			if (m_Width == 0 || m_Height == 0)
			{
				return Color.clear;
			}
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
			{
				Pixels[y * m_Width + x] = color;
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])Pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return result;
		}

		public Color32[] GetPixels32()
		{
			Color[] pixels = Pixels;
			Color32[] result = new Color32[pixels.Length];
			for (int i = 0; i < pixels.Length; i++)
			{
				result[i] = pixels[i];
			}
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, m_Width, m_Height, colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					int index = j * blockWidth + i;
					if (index < colors.Length)
					{
						SetPixel(x + i, y + j, colors[index]);
					}
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			Color[] pixels = Pixels;
			for (int i = 0; i < pixels.Length && i < colors.Length; i++)
			{
				pixels[i] = colors[i];
			}
		}

		/// <summary>
		/// Does nothing in this stub; in Unity, Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		// Only the size is read (PNG IHDR or JPEG SOF header); pixels stay white.
		public bool LoadImage(byte[] data)
		{
			int w;
			int h;
			if (!ImageHeader.TryReadSize(data, out w, out h))
			{
				return false;
			}
			m_Width = w;
			m_Height = h;
			m_Pixels = null;
			return true;
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			return LoadImage(data);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
			this.format = format;
		}

		/// <summary>
		/// No texture memory is allocated here; Create always reports success.
		/// </summary>
		public bool Create() { return true; }
		public void Release() { }
		public void DiscardContents() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); }
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.pixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return s;
		}
	}

	internal static class ImageHeader
	{
		public static bool TryReadSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null)
			{
				return false;
			}
			// PNG: 8-byte signature, then the IHDR chunk (length, "IHDR", width, height; big endian).
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47
				&& data[12] == (byte)'I' && data[13] == (byte)'H' && data[14] == (byte)'D' && data[15] == (byte)'R')
			{
				width = BigEndian(data, 16);
				height = BigEndian(data, 20);
				return width > 0 && height > 0;
			}
			// JPEG: walk the markers to a start-of-frame.
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					int length = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}

		static int BigEndian(byte[] data, int offset)
		{
			return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		BGRA32 = 14
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2
	}
}
