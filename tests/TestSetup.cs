using System.IO;
using Castle;
using UnityEngine;
using Xunit;

// The engine stand-in and Castle's managers are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The scene every Castle program has: a GameObject holding the window manager, on a fresh
	/// engine whose data folder is the program's Assets.
	/// </summary>
	public static class TestScene
	{
		public static string RepoRoot
		{
			get
			{
				string dir = Directory.GetCurrentDirectory();
				while (dir != null && !File.Exists(Path.Combine(dir, "Castle_CyleTia.slnx")))
					dir = Path.GetDirectoryName(dir);
				return dir;
			}
		}

		public static cuiWindowManagerMulti_Unity3DOrtho Open(int width = 1024, int height = 768)
		{
			EngineHost.Reset();
			EngineHost.DataPath = Path.Combine(RepoRoot, "002_CyleTia", "Assets");
			EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "CastleTests");
			EngineHost.SetScreenSize(width, height);
			cuiWindowManagerMulti_Unity3DOrtho mgr = new GameObject("Castle").AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			EngineHost.Step();
			return mgr;
		}
	}
}
