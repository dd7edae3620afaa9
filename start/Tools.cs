using System;
using System.Collections.Generic;
using Castle;
using CyleTia;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The debug and test tools a scene holds for its testers: each named by --tool NAME is added,
	/// in the order named, to one "DebugTools" GameObject with the fields the scene sets (the
	/// program, its window manager); other names are other tools'. Their IMGUI controls show in
	/// dump and are clicked by "click gui:TEXT".
	/// </summary>
	public static class Tools
	{
		public static readonly List<string> Named = new List<string>();

		public static void join(cuiWindowManagerMulti_Unity3DOrtho mgr, CyviNia app)
		{
			if (Named.Count == 0)
				return;
			GameObject debug = new GameObject("DebugTools");
			List<MonoBehaviour> overlays = new List<MonoBehaviour>();
			ScreenshotButton screenshot = null;
			foreach (string option in Named)
			{
				string[] nameAndValue = option.Split(new char[] { ':' }, 2);
				switch (nameAndValue[0])
				{
					case "UnitTestWriter":
						UnitTestWriter writer = debug.AddComponent<UnitTestWriter>();
						writer.app = app;
						writer.WindowManager = mgr;
						overlays.Add(writer);
						break;
					case "UnitTestPlayer":
						UnitTestPlayer player = debug.AddComponent<UnitTestPlayer>();
						player.app = app;
						player.mgr = mgr;
						player.mouseIcon = Resources.Load<Texture2D>("CastleResources/Textures/Play");
						player.mouseIcon_down = player.mouseIcon;
						overlays.Add(player);
						break;
					case "DebugSaveLoad":
						DebugSaveLoad saves = debug.AddComponent<DebugSaveLoad>();
						saves.app = app;
						overlays.Add(saves);
						break;
					case "ScreenshotButton":
						// Shown by F6; the other tools' overlays are hidden while the shot is taken.
						screenshot = debug.AddComponent<ScreenshotButton>();
						screenshot.app = app;
						screenshot.AlwaysShowButton = false;
						break;
					case "ProfilerOverlay":
						ProfilerOverlay profiler = debug.AddComponent<ProfilerOverlay>();
						profiler.app = app;
						overlays.Add(profiler);
						break;
					case "DebugMetricLogger":
						debug.AddComponent<DebugMetricLogger>();
						break;
					case "DebugPageLabel":
						DebugPageLabel label = debug.AddComponent<DebugPageLabel>();
						label.app = app;
						overlays.Add(label);
						break;
					case "DebugAssetBundleTest":
						// The bundle files, comma-separated: --tool DebugAssetBundleTest:FILE,FILE
						DebugAssetBundleTest bundles = debug.AddComponent<DebugAssetBundleTest>();
						if (nameAndValue.Length > 1)
							bundles.AssetBundlePaths.AddRange(nameAndValue[1].Split(','));
						break;
					case "TextMesh_TesterScript":
						overlays.Add(debug.AddComponent<TextMesh_TesterScript>());
						break;
					case "DebugMemoryUsage":
						DebugMemoryUsage memory = debug.AddComponent<DebugMemoryUsage>();
						memory.cyviNia = app;
						overlays.Add(memory);
						break;
					case "DebugSimManager":
						overlays.Add(debug.AddComponent<DebugSimManager>());
						break;
				}
			}
			if (screenshot != null)
				screenshot.DisableBeforeScreenShot = overlays.ToArray();
		}

		/// <summary>
		/// MembraneSim_DebugOveray lives in the membrane sim's scene: its builder calls this with the
		/// scene's top object, which gets a "DebugOverlay" child holding it when --tool names it.
		/// </summary>
		public static void joinMembraneScene(GameObject top)
		{
			if (!Named.Contains("MembraneSim_DebugOveray"))
				return;
			GameObject overlay = new GameObject("DebugOverlay");
			overlay.transform.SetParent(top.transform, false);
			overlay.AddComponent<MembraneSim_DebugOveray>();
		}

		/// <summary>
		/// The centre of the control drawn last frame whose text is given ("gui:TEXT"), in pixels
		/// from the screen's top left.
		/// </summary>
		public static bool findControl(string target, out Vector2 centre)
		{
			centre = Vector2.zero;
			if (!target.StartsWith("gui:"))
				return false;
			GUIControl c = EngineHost.GUIControls.FindLast(x => x.Text == target.Substring(4));
			if (c == null)
				return false;
			centre = c.Rect.center;
			return true;
		}

		/// <summary>
		/// The controls the tools drew last frame, under the window tree.
		/// </summary>
		public static void dump()
		{
			foreach (GUIControl c in EngineHost.GUIControls)
				if (c.Rect.Overlaps(new Rect(0, 0, Screen.width, Screen.height)))
					Console.WriteLine("gui " + c.Kind + " (" + (int)c.Rect.x + ", " + (int)c.Rect.y + ") (" + (int)c.Rect.width + ", " + (int)c.Rect.height + ") \"" + c.Text + "\"");
		}
	}
}
