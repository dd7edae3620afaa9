using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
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

	/// <summary>
	/// The program as start/ starts it (the window manager, CastleSetup and CyviNia on one
	/// GameObject, signing in), and the learner's hands on it: windows found by a '/'-path from
	/// the top window, clicks held two frames as start/ holds them, typing and waits that step
	/// frames. Callers import it with "using static Tests.ProgramRun;".
	/// </summary>
	public static class ProgramRun
	{
		/// <summary>
		/// The run's window manager, where Find looks, and the CastleSetup End closes; a scene of
		/// a test's own (e.g. start/'s --book) sets them.
		/// </summary>
		public static cuiWindowManagerMulti_Unity3DOrtho Manager { get; set; }
		public static CastleSetup Sable { get; set; }
		public static CyviNia Shell { get; private set; }

		/// <summary>
		/// One frame of the helpers below; a test may step its own (e.g. to note what each frame shows).
		/// Start and End set it back to the engine's step.
		/// </summary>
		public static Action Frame = EngineHost.Step;

		/// <summary>
		/// The scene as start/ makes it, on a fresh engine, run 40 frames up to the sign-in window.
		/// setUp sees CastleSetup before the program does (e.g. to give it a connection).
		/// </summary>
		public static CyviNia Start(CyleTia.Module.PlayerType runType, string persistentPath, bool runAsBuild = false, Action<CastleSetup> setUp = null)
		{
			Frame = EngineHost.Step;
			Manager = TestScene.Open();
			EngineHost.PersistentDataPath = persistentPath;
			SimClickable.OnSimActionEvent = new Castle.Generics.ObservableEvent<string>();
			Sable = Manager.gameObject.AddComponent<CastleSetup>();
			if (setUp != null)
				setUp(Sable);
			Shell = Manager.gameObject.AddComponent<CyviNia>();
			Shell.mgr = Manager;
			Shell.sable = Sable;
			Shell.RunType = runType;
			Shell.runAuth = true;
			Shell.runAsBuild = runAsBuild;
			EngineHost.Step(40);
			return Shell;
		}

		/// <summary>
		/// Closes the run's connection to the server.
		/// </summary>
		public static void Close()
		{
			if (Sable != null && Sable.castleConnection != null)
				Sable.castleConnection.close();
		}

		/// <summary>
		/// A run changes the process-wide project (configs, module models, the sims): the next run loads it
		/// anew, as a new process would.
		/// </summary>
		public static void ResetProject()
		{
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
			typeof(CyleTia.Sim.SimManager).GetField("sims", hidden).SetValue(null, null);
			CyleTia.Sim.SimController.inst.Clear();
		}

		/// <summary>
		/// The end of a test's runs: the connection closed, the persistent folder gone, the project reset.
		/// </summary>
		public static void End(string persistentPath)
		{
			Close();
			Sable = null;
			try { Directory.Delete(persistentPath, true); } catch (IOException) { }
			ResetProject();
			Frame = EngineHost.Step;
		}

		public static cuiWindow Find(string path)
		{
			cuiWindow w = Manager.getTopWindow();
			foreach (string name in path.Split('/'))
				w = w == null ? null : w.getWindowByName(name);
			return w;
		}

		public static bool Shows(string path)
		{
			cuiWindow w = Find(path);
			return w != null && w.WindowShow;
		}

		/// <summary>
		/// The page shown in a view's content area: its page window is "PageGroup.NAME".
		/// </summary>
		public static string PageIn(string contentArea)
		{
			cuiWindow area = Find(contentArea);
			cuiWindow w = area == null ? null : area.SubWindows.Find(sub => sub.Name.StartsWith("PageGroup."));
			return w == null ? null : w.Name.Substring("PageGroup.".Length);
		}

		/// <summary>
		/// The mouse at a castle point, the left button held two frames, as start/ does (the
		/// case's tabs act on the button being down), then released.
		/// </summary>
		public static void ClickAt(Vector2i point)
		{
			EngineHost.SetMousePosition(point.x, Screen.height - point.y);
			Frame();
			EngineHost.SetMouseButton(0, true);
			Frame();
			Frame();
			EngineHost.SetMouseButton(0, false);
			Frame();
		}

		public static void Click(cuiWindow w)
		{
			ClickAt(w.ScreenPos + w.Size / 2);
		}

		public static void Click(string path)
		{
			cuiWindow w = Find(path);
			Assert.True(w != null, "no window " + path);
			Click(w);
		}

		public static void TypeText(string text)
		{
			foreach (char c in text)
			{
				EngineHost.TypeText(c.ToString());
				Frame();
			}
		}

		/// <summary>
		/// What the program prints to standard output while the action runs.
		/// </summary>
		public static string Printed(Action action)
		{
			StringWriter printed = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(printed);
			try { action(); }
			finally { Console.SetOut(console); }
			return printed.ToString();
		}

		/// <summary>
		/// Steps frames until done holds, at most the given real seconds.
		/// </summary>
		public static bool WaitFor(Func<bool> done, double seconds = 15)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				Frame();
				Thread.Sleep(20);
			}
			return done();
		}

		/// <summary>
		/// Waits for the save the run made to sync: the first sync goes at once, a later one asks
		/// the learner to sync from the menu bar's status button.
		/// </summary>
		public static void SyncSave()
		{
			cuiLabel status = (cuiLabel)Find("SimpleMenuBar/StatusButton/StatusLabel");
			Assert.True(WaitFor(() => status.Value == "Synced." || status.Value == "Sync"));
			if (status.Value == "Sync")
				Click("SimpleMenuBar/StatusButton");
			Assert.True(WaitFor(() => status.Value == "Synced."));
		}

		/// <summary>
		/// Types the user and password into the sign-in window and presses Return.
		/// </summary>
		public static void TypeSignIn(string user, string password)
		{
			Click("Login/SableAccount/User/UserField");
			TypeText(user);
			EngineHost.PressKey(KeyCode.Tab);
			Frame();
			TypeText(password);
			EngineHost.PressKey(KeyCode.Return);
			Frame();
		}

		/// <summary>
		/// Signs in and waits for the first choice (firstView) or the continue view; an attempt the
		/// server still holds from an earlier test is started over (startOver), continued (false)
		/// or left on its continue view (null). A new attempt then chooses its track group, unless
		/// track is null.
		/// </summary>
		public static void SignIn(string user = "student@example.com", string password = "student1", bool? startOver = true, string track = "Full Case", string firstView = "TrackSelectionView")
		{
			TypeSignIn(user, password);
			Assert.True(WaitFor(() => Shows(firstView) || Shows("ContinueCaseView")));
			if (startOver == true && Shows("ContinueCaseView"))
			{
				Click("ContinueCaseView/StartOverFirstButton");
				Click("ContinueCaseView/StartOverButton");
				Assert.True(WaitFor(() => Shows(firstView)));
			}
			else if (startOver == false && Shows("ContinueCaseView"))
				Click("ContinueCaseView/ContinueButton");
			if (track != null && Shows("TrackSelectionView"))
			{
				Click("TrackSelectionView/" + track + "Button");
				Click("TrackSelectionView/SubmitButton");
			}
		}

		/// <summary>
		/// Starts the program on the case as start/ does, signs the learner in (SignIn) and waits
		/// for the case study's view.
		/// </summary>
		public static void StartCase(string persistentPath, bool startOver = true)
		{
			Start(CyleTia.Module.PlayerType.CaseModule, persistentPath);
			SignIn(startOver: startOver);
			Assert.True(WaitFor(() => Shows("CaseStudy")));
		}

		/// <summary>
		/// Moves the signed-in case to a page through its controller's own link handling
		/// ("case://UID"), waits for it to show and gives back the page.
		/// </summary>
		public static CyleTia.Page OpenCasePage(string uid, string name)
		{
			SimClickable.OnSimActionEvent.fire("case://" + uid);
			Assert.True(WaitFor(() => Shows("CaseStudy/ContentPane/PageGroup." + name)));
			EngineHost.Step(2);
			return CasePage(uid);
		}

		/// <summary>
		/// A page of this run's case by its UID.
		/// </summary>
		public static CyleTia.Page CasePage(string uid)
		{
			iPage page;
			// A controller of an earlier run in this process stays in the list ahead of this run's.
			Assert.True(CaseStudyController.inst[CaseStudyController.inst.Count - 1].CaseStudy.tryGetPageByUID(uid, out page));
			return page is PageRef ? ((PageRef)page).PageValue : (CyleTia.Page)page;
		}
	}
}
