// Stands in for the Unity engine: settings come from EngineHost.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string version = "1.0";
		public static string productName = "Application";

		public static string dataPath { get { return EngineHost.DataPath; } }
		public static string persistentDataPath { get { return EngineHost.PersistentDataPath; } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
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

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
			EngineHost.OpenedURLs.Add(url);
		}

		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("CaptureScreenshot: " + filename + " (no screen to capture)");
		}

		public static void CaptureScreenshot(string filename, int superSize)
		{
			CaptureScreenshot(filename);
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
