using System;
using System.Globalization;
using System.IO;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// Does what the program's main scene and the player would: makes the scene's objects, then
	/// steps frames while it reads an input script from standard input, one command a line:
	/// wait N | mouse X Y | click X Y | click WINDOW/PATH | rightclick X Y or WINDOW/PATH | drag FROM to TO | key KEYCODE | type TEXT | dump | quit.
	/// Coordinates are Castle's: pixels from the screen's top left.
	/// Options: --width W --height H --persistent DIR --data DIR --run-type PLAYERTYPE --no-auth --run-as-build
	/// --book (a BookController in place of CyviNia), --lesson-pages (the guide of lesson pages in place of the Guide),
	/// --tool NAME (a debug, test or authoring tool, repeatable: start/Tools.cs, start/AuthoringTools.cs).
	/// </summary>
	public static class Program
	{
		static cuiWindowManagerMulti_Unity3DOrtho mgr;

		public static int Main(string[] args)
		{
			int width = 1024, height = 768;
			bool runAuth = true, book = false;
			bool runAsBuild = false, lessons = false;
			Module.PlayerType runType = Module.PlayerType.GuideModule;
			for (int i = 0; i < args.Length; i += 2)
			{
				if (args[i] == "--no-auth")
				{
					runAuth = false;
					i--;
					continue;
				}
				if (args[i] == "--run-as-build")
				{
					runAsBuild = true;
					i--;
					continue;
				}
				if (args[i] == "--lesson-pages")
				{
					lessons = true;
					i--;
					continue;
				}
				if (args[i] == "--book")
				{
					book = true;
					i--;
					continue;
				}
				if (i + 1 >= args.Length)
				{
					Console.Error.WriteLine("missing value for " + args[i]);
					return 2;
				}
				switch (args[i])
				{
					case "--run-type": runType = (Module.PlayerType)Enum.Parse(typeof(Module.PlayerType), args[i + 1], true); break;
					case "--width": width = int.Parse(args[i + 1]); break;
					case "--height": height = int.Parse(args[i + 1]); break;
					case "--persistent": EngineHost.PersistentDataPath = args[i + 1]; break;
					case "--data": EngineHost.DataPath = args[i + 1]; break;
					case "--tool": Tools.Named.Add(args[i + 1]); break;
					case "--membrane": MembraneScenes.Run(args[i + 1]); break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			EngineHost.SetScreenSize(width, height);
			SimScenes.register();
			MembraneScenes.Register();
			if (lessons)
				LessonPages.Use();

			GameObject scene = new GameObject("Castle");
			mgr = scene.AddComponent<cuiWindowManagerMulti_Unity3DOrtho>();
			CastleSetup sable = scene.AddComponent<CastleSetup>();
			if (book)
			{
				// The book player's scene holds a BookController in place of CyviNia.
				CyleTia.Book.BookController reader = scene.AddComponent<CyleTia.Book.BookController>();
				reader.mgr = mgr;
				reader.sable = sable;
				reader.runAuth = runAuth;
			}
			else if (!AuthoringTools.addTester(scene, mgr))
			{
				CyviNia shell = scene.AddComponent<CyviNia>();
				shell.mgr = mgr;
				shell.sable = sable;
				shell.RunType = runType;
				shell.runAuth = runAuth;
				shell.runAsBuild = runAsBuild;
				Tools.join(mgr, shell);
			}
			EngineHost.Step();
			// The tools join the scene once the window manager has started.
			AuthoringTools.add(scene);

			string line;
			while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				if (!run(line))
					break;
			}
			// The player's process ends here, with any worker threads the program left running.
			Environment.Exit(0);
			return 0;
		}

		static bool run(string line)
		{
			string[] words = line.Split(new char[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "wait":
					steps(int.Parse(rest));
					break;
				case "mouse":
					moveTo(rest);
					steps(1);
					break;
				case "click":
				case "rightclick":
					if (!moveTo(rest))
						break;
					steps(1);
					// A click holds the button for two frames, as a hand does: it is pressed, then held.
					EngineHost.SetMouseButton(words[0] == "click" ? 0 : 1, true);
					steps(2);
					EngineHost.SetMouseButton(words[0] == "click" ? 0 : 1, false);
					steps(1);
					break;
				case "drag":
					// "drag FROM to TO": pressed at FROM, carried to TO with the button held, released.
					string[] ends = rest.Split(new string[] { " to " }, 2, StringSplitOptions.None);
					if (ends.Length < 2 || !moveTo(ends[0]))
						break;
					steps(1);
					EngineHost.SetMouseButton(0, true);
					steps(2);
					if (moveTo(ends[1]))
						steps(2);
					EngineHost.SetMouseButton(0, false);
					steps(1);
					break;
				case "key":
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
					steps(1);
					break;
				case "type":
					foreach (char c in rest)
					{
						EngineHost.TypeText(c.ToString());
						steps(1);
					}
					break;
				case "dump":
					dump(mgr.getTopWindow(), 0);
					Tools.dump();
					break;
				case "quit":
					Application.Quit();
					steps(1);
					return false;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
			return true;
		}

		static void steps(int frames)
		{
			for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
				EngineHost.Step();
		}

		/// <summary>
		/// "X Y" in Castle's pixels, or a window path whose centre is taken.
		/// </summary>
		static bool moveTo(string target)
		{
			string[] xy = target.Split(' ');
			float x, y;
			if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				EngineHost.SetMousePosition(x, Screen.height - y);
				return true;
			}
			cuiWindow w = find(target);
			Vector2 control;
			if (w == null && Tools.findControl(target, out control))
			{
				EngineHost.SetMousePosition(control.x, Screen.height - control.y);
				return true;
			}
			if (w == null)
			{
				Console.WriteLine("no window " + target);
				return false;
			}
			Vector2i centre = w.ScreenPos + w.Size / 2;
			EngineHost.SetMousePosition(centre.x, Screen.height - centre.y);
			return true;
		}

		static cuiWindow find(string path)
		{
			cuiWindow w = mgr.getTopWindow();
			foreach (string name in path.Split('/'))
			{
				if (w == null)
					break;
				w = w.getWindowByName(name);
			}
			return w;
		}

		static void dump(cuiWindow w, int depth)
		{
			if (w == null || !w.WindowShow)
				return;
			string text = w is cuiTextControl ? " \"" + ((cuiTextControl)w).Value + "\"" : string.Empty;
			if (w is cuiButton && ((cuiButton)w).State != cuiButton.ButtonState.Normal)
				text += " (" + ((cuiButton)w).State + ")";
			cuiAnimatedGameObjectWindow animated = w as cuiAnimatedGameObjectWindow;
			Animation animation = animated != null && animated.UnityGameObject != null ? animated.UnityGameObject.GetComponent<Animation>() : null;
			if (animation != null)
			{
				text += " (" + animated.State;
				foreach (string clip in animated.Animations)
					if (animation.IsPlaying(clip))
						text += " " + clip;
				text += ")";
			}
			cuiMovieTexturedWindow movie = w as cuiMovieTexturedWindow;
			MMT.MobileMovieTexture file = movie != null ? movie.Resource as MMT.MobileMovieTexture : null;
			if (movie != null)
				text += " (" + movie.State + (file != null ? " " + file.Path + " " + file.Width + "x" + file.Height : string.Empty) + ")";
			Camera camera = w is cuiCameraWindow ? ((cuiCameraWindow)w).Camera as Camera : null;
			if (camera != null)
				text += " (camera " + camera.name + " at " + camera.transform.position + ")";
			Console.WriteLine(new string(' ', depth * 2) + w.Name + " [" + w.GetType().Name + "] " + w.ScreenPos + " " + w.Size + text);
			foreach (cuiWindow sub in w.SubWindows)
				dump(sub, depth + 1);
		}
	}
}
