using System.IO;
using System.Reflection;
using Castle;
using Castle.Units;
using UnityEngine;
using Xunit;

// The engine stand-in and Castle's managers are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The scene every Castle program has: a GameObject holding the window manager, on a fresh
	/// engine whose data folder is the program's Assets, with Castle's process-wide state anew as
	/// in a new process.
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
			// The event log (with the writers earlier runs registered), the coroutine agent (on the
			// last scene's destroyed manager), and the static button and anchor events that
			// controllers listen to for the life of a process.
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(cmManager).GetField("cm", hidden).SetValue(null, null);
			typeof(Castle.Utilities.CoroutineManager).GetField("self", hidden).SetValue(null, null);
			typeof(cuiButton).GetField("onButtonActionEvent", hidden).SetValue(null, null);
			typeof(cuiTextControl).GetField("onAllAnchorPick", hidden).SetValue(null, null);
			cuiWindowManagerMulti_Unity3DOrtho mgr = new GameObject("Castle").AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			EngineHost.Step();
			return mgr;
		}

		/// <summary>
		/// The mouse at a castle point (pixels from the top left); the engine's Input has y up.
		/// </summary>
		public static void MouseAt(int x, int y)
		{
			EngineHost.SetMousePosition(x, Screen.height - y);
			EngineHost.Step();
		}

		/// <summary>
		/// A press and release of the left button at a castle point.
		/// </summary>
		public static void Click(int x, int y)
		{
			MouseAt(x, y);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		public static void Click(Vector2i castlePoint)
		{
			Click(castlePoint.x, castlePoint.y);
		}
	}
}
