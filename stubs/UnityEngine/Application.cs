// Stands in for the Unity engine: settings come from EngineHost.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		/// <summary>
		/// Fixed values in this stub, and assignable; Unity reads version and productName from the
		/// player settings and exposes them as read-only properties.
		/// </summary>
		public static string version = "1.0";
		public static string productName = "Application";

		public static string dataPath { get { return EngineHost.DataPath; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		/// <summary>
		/// Always false here, whereas in Unity it is true while the game runs inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return !EngineHost.EditMode; } }

		public static RuntimePlatform platform
		{
			get
			{
				switch (Environment.OSVersion.Platform)
				{
					case PlatformID.Win32NT:
						return RuntimePlatform.WindowsPlayer;
					case PlatformID.MacOSX:
						return RuntimePlatform.OSXPlayer;
					default:
						return RuntimePlatform.LinuxPlayer;
				}
			}
		}

		public static void Quit()
		{
			EngineHost.RequestQuit();
		}

		public static void CancelQuit()
		{
			EngineHost.s_CancelQuit = true;
		}

		/// <summary>
		/// Only prints the URL and records it in EngineHost.OpenedURLs, whereas Unity hands the URL
		/// to the system to open.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
			EngineHost.OpenedURLs.Add(url);
		}

		public static void CaptureScreenshot(string filename)
		{
			CaptureScreenshot(filename, 1);
		}

		/// <summary>
		/// There is no picture to take: the file is a blank (black) greyscale PNG of the screen's
		/// size times superSize.
		/// </summary>
		public static void CaptureScreenshot(string filename, int superSize)
		{
			int scale = Math.Max(1, superSize);
			int width = Screen.width * scale, height = Screen.height * scale;
			MemoryStream pixels = new MemoryStream();
			pixels.WriteByte(0x78);
			pixels.WriteByte(0x9C);
			using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(pixels, System.IO.Compression.CompressionMode.Compress, true))
			{
				byte[] row = new byte[width + 1];
				for (int y = 0; y < height; y++)
				{
					deflate.Write(row, 0, row.Length);
				}
			}
			// The Adler-32 of rows of zeros: a = 1, b = the byte count.
			long count = (long)(width + 1) * height;
			uint adler = (uint)((count % 65521) << 16) | 1;
			pixels.Write(BigEndian(adler), 0, 4);
			using (FileStream file = File.Create(filename))
			{
				file.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				MemoryStream header = new MemoryStream();
				header.Write(BigEndian((uint)width), 0, 4);
				header.Write(BigEndian((uint)height), 0, 4);
				header.Write(new byte[] { 8, 0, 0, 0, 0 }, 0, 5);
				PngChunk(file, "IHDR", header.ToArray());
				PngChunk(file, "IDAT", pixels.ToArray());
				PngChunk(file, "IEND", new byte[0]);
			}
			Debug.Log("CaptureScreenshot: " + filename + " (" + width + "x" + height + ", blank)");
		}

		static byte[] BigEndian(uint value)
		{
			return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		static void PngChunk(Stream file, string type, byte[] data)
		{
			byte[] typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++)
			{
				typeAndData[i] = (byte)type[i];
			}
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in typeAndData)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
				}
			}
			file.Write(BigEndian((uint)data.Length), 0, 4);
			file.Write(typeAndData, 0, typeAndData.Length);
			file.Write(BigEndian(~crc), 0, 4);
		}

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name)
		{
			SceneManagement.SceneManager.LoadScene(name);
		}

		[Obsolete("Use SceneManager.GetActiveScene().name")]
		public static string loadedLevelName
		{
			get { return SceneManagement.SceneManager.GetActiveScene().name; }
		}
	}
}
