/*
 * Runs each debug or test tool component against a live program and drives it through its IMGUI
 * buttons. A test starts the program with its data in a per-test temp folder, then `tool<T>`
 * attaches the component to a shared "DebugTools" object, and the test sets the component's
 * program and window-manager fields. After at least one `Frame` or `Step`, the controls the tool
 * drew are in `EngineHost.GUIControls`, where `ClickControl` finds them by text and clicks them by
 * rectangle. `Dispose` ends the run, resets static start-program and resource-pool state so later
 * tests do not inherit it, and deletes whatever file or folder the test left in `made`.
 */
extern alias StartProgram;
using System;
using System.IO;
using System.Linq;
using Castle;
using Castle.Units;
using CyleTia;
using CyleTia.Sim;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The debug and test tools on the running program, as start/'s --tool puts them on the scene
	/// (a "DebugTools" object, the program and its window manager in their fields), used through
	/// their IMGUI buttons as a tester clicks them.
	/// </summary>
	public class DebugToolsTests : IDisposable
	{
		/// <summary>
		/// A fresh folder name for each test instance, so saves and profile output from one test
		/// never land in another's data.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "DebugTools_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A folder or file a test creates outside `persistent`, such as a recording folder or a
		/// screenshot. It stays null when a test creates nothing there.
		/// </summary>
		string made;

		public void Dispose()
		{
			End(persistent);
			// `Tools.Named` and `AssetBundles` are static, so a test that sets them would
			// otherwise pass them on to the next program start.
			StartProgram::Start.Tools.Named.Clear();
			caResourcePool.AssetBundles = null;
			// `made` can be either a directory or a file. A path that exists as neither is left
			// alone.
			if (made != null && Directory.Exists(made))
				Directory.Delete(made, true);
			else if (made != null && File.Exists(made))
				File.Delete(made);
		}

		/// <summary>
		/// Reuses the "DebugTools" object if one is already in the scene, so several tools in one
		/// test share it. Every call adds a new component, even when one of the same type is
		/// already there.
		/// </summary>
		static T tool<T>() where T : MonoBehaviour
		{
			GameObject debug = GameObject.Find("DebugTools") ?? new GameObject("DebugTools");
			return debug.AddComponent<T>();
		}

		/// <summary>
		/// True only for an exact text match among the controls recorded from the last drawn frame.
		/// A prefix does not match.
		/// </summary>
		static bool drawn(string text)
		{
			return EngineHost.GUIControls.Exists(c => c.Text == text);
		}

		/// <summary>
		/// A click on the control drawn last frame with this text (at a given point of it, 0..1).
		/// </summary>
		static void ClickControl(string text, float u = 0.5f, float v = 0.5f)
		{
			// `FindLast` picks the latest-drawn control when several share the text. The point is
			// truncated to whole pixels: with u 0.9 and v 0.8 on a rect at (10,30) sized 100x20,
			// the click goes to (100,46).
			GUIControl c = EngineHost.GUIControls.FindLast(x => x.Text == text);
			Assert.True(c != null, "no control " + text);
			ClickAt(new Vector2i((int)(c.Rect.x + c.Rect.width * u), (int)(c.Rect.y + c.Rect.height * v)));
		}

		void signIn(Module.PlayerType runType = Module.PlayerType.CaseModule)
		{
			Start(runType, persistent);
			SignIn();
			// A guide run shows its "Guide" window and any other run shows "CaseStudy", so this
			// waits for whichever the run type brings up.
			Assert.True(WaitFor(() => Shows(runType == Module.PlayerType.CaseModule ? "CaseStudy" : "Guide")));
		}

		bool onPage(string name)
		{
			// Page changes can take several frames, so this waits instead of checking once.
			return WaitFor(() => Shows("CaseStudy/ContentPane/PageGroup." + name));
		}

		[Fact]
		public void UnitTestWriterRecordsAPagesInputAndUnitTestPlayerReplaysItToTheSamePage()
		{
			signIn();
			UnitTestWriter writer = tool<UnitTestWriter>();
			writer.app = Shell;
			writer.WindowManager = Manager;
			// One frame lets the writer run and draw its buttons before they are looked up.
			Frame();
			// The newest folder under UnitTest, by creation time, is taken as this writer's folder
			// and kept for `Dispose` to delete.
			made = Directory.GetDirectories(Path.Combine(Application.dataPath, "..", "UnitTest")).OrderBy(Directory.GetCreationTime).Last();

			// Pause before any recording does nothing
			Assert.DoesNotContain("Exception", Printed(() => ClickControl("Pause")));
			ClickControl("Record");
			Click("CaseStudy/NextButton");
			Assert.True(onPage("History"));
			ClickControl("End");
			// The recording is named after the top window and the page it was recorded on.
			string recording = Path.Combine(made, "CaseStudy_Meet the patient.xml");
			Assert.True(File.Exists(recording));
			// A recorded event keeps the time it happened at, which replay paces by.
			cuiInputStream stream = new cuiInputStream();
			cuiKeyEvent key = new cuiKeyEvent();
			key.TimeStamp = key.TimeStamp.AddSeconds(-1);
			stream.EnqueueKeyEvent(key);
			cuiMouseEvent mouse = new cuiMouseEvent();
			mouse.TimeStamp = key.TimeStamp;
			stream.EnqueueMouseEvent(mouse);
			Assert.Equal(key.TimeStamp, stream.DequeueKeyEvent().TimeStamp);
			Assert.Equal(key.TimeStamp, stream.DequeueMouseEvent().TimeStamp);
			Click("CaseStudy/PrevButton");
			Assert.True(onPage("Meet the patient"));

			// A later run's scene holds the player in the writer's place.
			UnityEngine.Object.Destroy(writer);
			UnitTestPlayer player = tool<UnitTestPlayer>();
			player.app = Shell;
			player.mgr = Manager;
			Frame();
			// "Run:" lists the recordings; each entry is labelled with its folder name and file
			// name.
			ClickControl("Run:");
			ClickControl(Path.GetFileName(made) + "/CaseStudy_Meet the patient.xml");
			Assert.True(onPage("History"));
		}

		[Fact]
		public void DebugSaveLoadSavesASnapshotListsAndRestoresItAndSendsItToTheServer()
		{
			signIn();
			DebugSaveLoad saves = tool<DebugSaveLoad>();
			saves.app = Shell;
			// The attempt the snapshot goes to is the one the server has given.
			Assert.True(WaitFor(() => !Sable.castleConnection.AssignmentID.StartsWith("New_"), 30));
			Click("CaseStudy/NextButton");
			Assert.True(onPage("History"));

			ClickControl("Save Case");
			// NewSave's row lies partly under the Send button: clicked below it.
			ClickControl("NewSave", 0.9f, 0.8f);
			// The first text field drawn holds the proposed snapshot name, which the save then
			// uses as its folder name.
			GUIControl name = EngineHost.GUIControls.Find(c => c.Kind == "TextField");
			Assert.StartsWith("CyleTiaDemo_Case_History_", name.Text);
			ClickControl("Save");
			string snapshot = Path.Combine(persistent, "CyleTiaDemo", "DebugGameSaves", name.Text);
			Assert.True(File.Exists(Path.Combine(snapshot, "case_v2.xml")));

			Click("CaseStudy/NextButton");
			Assert.True(onPage("Lab results"));
			// Loading from "Lab results" has to bring the case back to "History", the page that
			// was current when the snapshot was saved.
			ClickControl("Load Case");
			ClickControl(name.Text);
			Assert.True(onPage("History"));

			// The program's own saves go the same way: the snapshot's is the one carrying its archive.
			System.Collections.Generic.List<cmPacket> sent = new System.Collections.Generic.List<cmPacket>();
			((cmWebConnection_SableAPI_v2)Sable.castleConnection).onSendSaveToDataStorePacket += (c, packet) => packet.OnReply += reply => sent.Add(reply);
			ClickControl("Send");
			ClickControl(name.Text);
			// The compressed archive sits beside the snapshot folder and is named after the
			// current assignment ID.
			string archive = snapshot + ".CompressedSave_" + Sable.castleConnection.AssignmentID + ".cecf";
			// Returns null until the archive exists, then returns the first reply whose sent
			// message contains the archive's bytes in Base64.
			Func<cmPacket> snapshotSent = () => File.Exists(archive) ? sent.Find(p => p.SendMessage.Contains(Convert.ToBase64String(File.ReadAllBytes(archive)))) : null;
			Assert.True(WaitFor(() => snapshotSent() != null, 30));
			Assert.Equal(cmPacket.STATUS.SUCCESS, snapshotSent().Status);
			Assert.Contains("Progress saved", snapshotSent().ReplyMessage);
		}

		[Fact]
		public void ScreenshotButtonShowsOnF6AndWritesABlankPngOfTheScreenTimesItsScale()
		{
			Start(Module.PlayerType.CaseModule, persistent);
			DebugPageLabel overlay = tool<DebugPageLabel>();
			overlay.app = Shell;
			ScreenshotButton shot = tool<ScreenshotButton>();
			shot.app = Shell;
			// With `AlwaysShowButton` off, the button appears only after F6. The overlay listed
			// here is switched off while the capture is taken.
			shot.AlwaysShowButton = false;
			shot.DisableBeforeScreenShot = new MonoBehaviour[] { overlay };
			Frame();
			Assert.False(drawn("Screenshot"));
			EngineHost.PressKey(KeyCode.F6);
			Frame();
			string folder = Path.Combine(Application.dataPath, "..", "Screenshots");
			// Any PNG written from one second before the click onward counts as the new one.
			// `Single` fails if none or more than one qualifies.
			DateTime before = DateTime.Now.AddSeconds(-1);

			ClickControl("Screenshot");
			Frame();
			Assert.False(overlay.enabled);
			// Nine steps give the capture time to finish and the overlay time to switch back on.
			EngineHost.Step(9);

			Assert.True(overlay.enabled);
			made = Directory.GetFiles(folder, "*.png").Single(f => File.GetLastWriteTime(f) >= before);
			byte[] png = File.ReadAllBytes(made);
			Assert.Equal(0x89, png[0]);
			// A PNG's IHDR stores the width big-endian in bytes 16–19 and the height in bytes
			// 20–23. For example, 2048 is 0x00000800, so byte 18 holds 0x08. The expected size is
			// the 1024x768 screen doubled.
			Assert.Equal(1024 * 2, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
			Assert.Equal(768 * 2, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
		}

		[Fact]
		public void ProfilerOverlaysSampleWritesARowOfProfileCsv()
		{
			Start(Module.PlayerType.CaseModule, persistent);
			tool<ProfilerOverlay>().app = Shell;
			Frame();

			ClickControl("Sample");

			string[] rows = File.ReadAllLines(Path.Combine(persistent, "ProfileOutput", "Profile.csv"));
			// The header row plus exactly one sample row, led by the page's name.
			Assert.Equal("Page,Memory Usage,CPU Time", rows[0]);
			Assert.Equal(2, rows.Length);
			Assert.StartsWith("Case.Start.Start,", rows[1]);
		}

		[Fact]
		public void DebugMetricLoggerLogsTheMetricsTheCaseSends()
		{
			signIn();
			tool<DebugMetricLogger>();
			Frame();
			string log = Printed(() =>
			{
				// Fires a sim action that opens the q-mc page, as a click in a sim would.
				SimClickable.OnSimActionEvent.fire("case://q-mc");
				Assert.True(onPage("Multiple choice"));
				EngineHost.Step(2);
				Click("MultipleChoice/Heart");
				Click("MultipleChoice/SubmitButton");
			});
			// Some printed line must carry the program-name prefix and the metric's ID.
			Assert.Contains(log.Split('\n'), l => l.StartsWith("[CyleTiaDemo] ") && l.Contains("mc-organ"));
		}

		[Fact]
		public void DebugPageLabelMovesTheGuideOnAndShowsItsPage()
		{
			signIn(Module.PlayerType.GuideModule);
			tool<DebugPageLabel>().app = Shell;
			Assert.True(WaitFor(() => PageIn("Guide/ContentPane/ManualContentParent") == "Welcome"));
			Frame();
			Assert.True(drawn("Guide: Using the case:Welcome"));

			ClickControl("Next");

			// No wait is used here: the Next button moves the guide within the click.
			Assert.Equal("Moving on", PageIn("Guide/ContentPane/ManualContentParent"));
			Assert.True(drawn("Guide: Using the case:Moving on"));
		}

		[Fact]
		public void DebugAssetBundleTestAndTextMeshTesterLoadWhatTheyAreGiven()
		{
			Start(Module.PlayerType.CaseModule, persistent);
			string bundle = Path.Combine(persistent, "bundle1");
			Directory.CreateDirectory(persistent);
			// An empty file stands in for a bundle so that a name is on disk. The second listed
			// path is never created.
			File.WriteAllText(bundle, "");
			// As start/ takes --tool DebugAssetBundleTest:FILE,FILE: the testers pass it by, the tools join it.
			StartProgram::Start.Tools.Named.Add("DebugAssetBundleTest:" + bundle + "," + Path.Combine(persistent, "missing"));
			// `addTester` returns false for this entry, and `Tools.join` then picks it up.
			Assert.False(StartProgram::Start.AuthoringTools.addTester(Manager.gameObject, Manager));
			StartProgram::Start.Tools.join(Manager, Shell);
			tool<TextMesh_TesterScript>();
			Frame();
			// Exactly one bundle is loaded, and it is the file that exists.
			Assert.Equal("bundle1", caResourcePool.AssetBundles.Single().name);

			ClickControl("Init");
			ClickControl("Request More Characters");

			Assert.Contains("abcdefghijklmnopqrstuvwxyz", dtManager.getDTManager().getText("TextMeshValue1").Value);
		}
		[Fact]
		public void DebugSimManagerListsTheSimsAndOpensAndClosesTheirFirstScenes()
		{
			StartProgram::Start.SimScenes.register();
			StartProgram::Start.MembraneScenes.Register();
			Start(Module.PlayerType.CaseModule, persistent);
			tool<DebugSimManager>();
			Frame();
			// Whole megabytes by integer division: 123,456,789 bytes is drawn as "TotalAlloc: 123
			// ".
			Assert.True(drawn("TotalAlloc: " + UnityEngine.Profiling.Profiler.GetTotalAllocatedMemory() / 1000000 + " "));
			SimScene cell = SimManager.getSimByName("CellSim", null).FirstSimScene;

			ClickControl("Manage Sim");
			// Each sim's row: its name, and the button for its first scene's state.
			Func<string, GUIControl> button = sim =>
			{
				GUIControl name = EngineHost.GUIControls.Find(c => c.Kind == "Label" && c.Text == sim);
				// A sim's button is the one drawn on the same row, at the same y, as its name
				// label.
				return EngineHost.GUIControls.Find(c => c.Kind == "Button" && c.Rect.y == name.Rect.y);
			};
			// Both sims load at the program's start.
			Assert.Equal("Close Sim", button("MembraneSim").Text);
			Assert.Equal("Close Sim", button("CellSim").Text);
			// Clicked by its rectangle because both rows read "Close Sim", and `ClickControl`
			// would take the last one drawn.
			ClickAt(new Vector2i((int)button("CellSim").Rect.center.x, (int)button("CellSim").Rect.center.y));
			Assert.True(WaitFor(() => !cell.IsLoaded));
			// Redraws the controls so the button's new text is read.
			Frame();
			Assert.Equal("Open Sim", button("CellSim").Text);
			ClickControl("Open Sim");
			Assert.True(WaitFor(() => cell.IsLoaded));
		}

		[Fact]
		public void MembraneSimDebugOverlayInTheSimsSceneLoadsMembranesAndAddsCalcium()
		{
			// A new process: no membranes built yet.
			SimulationManager.spaceContainer = null;
			StartProgram::Start.Tools.Named.Add("MembraneSim_DebugOveray");
			try
			{
				StartProgram::Start.MembraneScenes.Register();
				Start(Module.PlayerType.GuideModule, persistent);
			}
			finally
			{
				// Removed in `finally` so the overlay entry does not carry into other tests even
				// if the start throws.
				StartProgram::Start.Tools.Named.Remove("MembraneSim_DebugOveray");
			}
			Assert.NotNull(SimulationManager.singleton.transform.parent.Find("DebugOverlay").GetComponent<MembraneSim_DebugOveray>());
			// The overlay draws while the sim's scene is shown, as a sim widget shows it.
			SimManager.getSimByName("MembraneSim", null).FirstSimScene.Show = true;
			Frame();
			Assert.True(drawn("Load ST Scene") && drawn("Load GabaScene"));

			ClickControl("Load Empty Membranes");
			Frame();
			Assert.Equal(4, SimulationManager.spaceContainer.membranes.Count);
			// The scene buttons are no longer drawn once the membranes have loaded.
			Assert.False(drawn("Load ST Scene"));
			global::Region first = SimulationManager.spaceContainer.regions[0];
			// The calcium count before the click; the wait below expects exactly one more.
			int calcium = first.getParticleCount(ParticleFactory.ParticleEnum.Ca);
			ClickControl("Add 1 Calcium");
			Assert.True(WaitFor(() => first.getParticleCount(ParticleFactory.ParticleEnum.Ca) == calcium + 1));
		}

		[Fact]
		public void DebugMemoryUsageWalksTheCaseGuideAndGlossaryOfThePickedTrackLoggingMemory()
		{
			signIn();
			tool<DebugMemoryUsage>().cyviNia = Shell;
			Frame();
			Assert.True(drawn("To Begin, select a track."));

			ClickControl("Short Case");

			Assert.True(drawn("Picked Track: Short Case"));
			Assert.True(WaitFor(() => EngineHost.GUIControls.Exists(c => c.Text.StartsWith("Opening Case Page: History, UID=ref-p2 [Memory: "))));
			// The last step shows the glossary's last entry.
			string last = ((CyleTia.References.Glossary)Shell.project.Module.Find(m => m.Type == Module.ModuleType.GlossaryModule).ModuleModel).iPages.Last().ReferenceID;
			// Waits up to two minutes, since the walk covers the case, the guide and the whole
			// glossary.
			Assert.True(WaitFor(() => Shell.glossaryController.isOpen() && Shell.glossaryController.LastEntryReferenceID == last, 120));
		}
	}
}
