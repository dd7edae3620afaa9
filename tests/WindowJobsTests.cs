/*
 * Tests the window toolkit on its own, without the program: each test builds a fresh scene, reads
 * an XML layout from tests/Layouts into a window tree, drives it with simulated mouse frames and
 * checks positions, selections, events and serialized output. readLayout and openLayout turn a
 * layout file into a live top window. drag, TestScene.MouseAt and TestScene.Click each step
 * frames, so window state is read only after the input has been processed. The round-trip and
 * replay tests write files under the engine's persistent data path and read them back.
 */
using System.Collections.Generic;
using System.IO;
using Castle;
using Castle.Units;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class WindowJobsTests
	{
		/// <summary>
		/// The scene's window manager; every layout opened by openLayout is added to it.
		/// </summary>
		readonly cuiWindowManagerMulti_Unity3DOrtho manager;

		/// <summary>
		/// xUnit builds a new instance for each test, so every test starts on a freshly reset
		/// 1024x768 engine with Castle's static state cleared.
		/// </summary>
		public WindowJobsTests()
		{
			manager = TestScene.Open();
		}

		static string layoutFolder
		{
			// The trailing separator lets readLayout append a file name directly and lets
			// "TESTS/x.xml" inside a layout become an absolute path in this folder.
			get { return Path.Combine(Path.Combine(TestScene.RepoRoot, "tests"), "Layouts") + Path.DirectorySeparatorChar; }
		}

		/// <summary>
		/// A test layout from tests/Layouts, its wdt-ref and wdt-add paths under TESTS/ pointed at that
		/// folder.
		/// </summary>
		static cuiLayoutReader_XML readLayout(string file)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			// Plain text replacement, so every occurrence of "TESTS/" in the file is rewritten,
			// not only those in wdt-ref and wdt-add paths.
			reader.loadValue(File.ReadAllText(layoutFolder + file).Replace("TESTS/", layoutFolder));
			return reader;
		}

		cuiWindow openLayout(string file)
		{
			// The window tree comes from the reader, so each call gives a separate tree even for
			// the same file.
			cuiWindow top = readLayout(file).getTopWindow();
			manager.addTopWindow(top);
			// The assertions that follow read the tree as it stands after these two frames.
			EngineHost.Step(2);
			return top;
		}

		/// <summary>
		/// Press, a frame held, four steps to the end point, a frame held there, release.
		/// </summary>
		static void drag(int fromX, int fromY, int toX, int toY)
		{
			// MouseAt steps one frame itself, so the press below is seen at an already placed
			// mouse.
			TestScene.MouseAt(fromX, fromY);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			for (int i = 1; i <= 4; ++i)
			{
				// The product is taken before the division, so 0 to 100 moves to 25, 50, 75 and
				// 100; the fourth step already reaches the end point and the next call only holds
				// it a frame.
				TestScene.MouseAt(fromX + (toX - fromX) * i / 4, fromY + (toY - fromY) * i / 4);
			}
			TestScene.MouseAt(toX, toY);
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		[Fact]
		public void LayoutXmlBecomesWindowTreePlacedByStylers()
		{
			cuiWindow screen = openLayout("Screen.xml");

			cuiWindow left = screen.getWindowByPath("Left");
			Assert.Equal(new Vector2i(10, 10), left.Pos);
			Assert.Equal(new Vector2i(300, 200), left.Size);
			Assert.Equal(new Vector2i(200, 40), left.getWindowByPath("Caption").Size);
			Assert.Equal(new Vector2i(50, 50), left.getWindowByPath("Body:More").Size);
			Assert.IsAssignableFrom<cuiLabel>(screen.getWindowByPath("Page:Title"));
			// Corner keeps its 100x50 size 4 pixels from the right and 8 from the bottom:
			// 1024-100-4 = 920, 768-50-8 = 710.
			Assert.Equal(new Vector2i(1024 - 100 - 4, 768 - 50 - 8), screen.getWindowByPath("Corner").Pos);
			Assert.Equal(new Vector2i(150, 100), screen.getWindowByPath("Half").Size);
			cuiWindow quarter = screen.getWindowByPath("Quarter");
			// 256x384 is a quarter of the 1024 width and half of the 768 height; its screen
			// position is half the width and a quarter of the height.
			Assert.Equal(new Vector2i(256, 384), quarter.Size);
			Assert.Equal(new Vector2i(512, 192), quarter.ScreenPos);

			// A window reference given another layout holds that layout alone.
			cuiWindowReference shared = cuiWindowReference.makeWindowReference(screen, "Shared", "StandardLayouts/DefaultPage.xml");
			// Changing ResourcePath after creation replaces the DefaultPage content instead of
			// adding to it, so only one sub-window remains.
			shared.ResourcePath = "StandardLayouts/GlossaryButton.xml";
			Assert.Single(shared.ReferenceWindow.SubWindows);
		}

		[Fact]
		public void AnchoredWindowStaysAnchoredWhenItsSizeChanges()
		{
			cuiWindow corner = openLayout("Screen.xml").getWindowByPath("Corner");

			corner.Size = new Vector2i(200, 100);
			EngineHost.Step();

			// After growing to 200x100 the same margins hold: 1024-200-4 = 820, 768-100-8 = 660.
			Assert.Equal(new Vector2i(1024 - 200 - 4, 768 - 100 - 8), corner.Pos);
		}

		[Fact]
		public void ButtonClickFiresDelegateActionAndMetricsEvent()
		{
			// The button's text uid, Test.Go, is the ID the metrics event carries.
			dtManager.loadSourceFromValue("<castle_dynamictext><text><uid>Test.Go</uid><value>Go</value></text></castle_dynamictext>");
			cuiButton go = (cuiButton)openLayout("Controls.xml").getWindowByPath("Go");
			RecordingWriter writer = new RecordingWriter();
			cmManager.AddWriter(writer);
			int clicks = 0;
			go.OnClickDelegate += sender => clicks++;
			List<string> messages = new List<string>();
			Defines.OnButtonActionEvent listen = (sender, message) => messages.Add(message);
			// onButtonAction is a static event, so the listener is removed in finally and cannot
			// outlive this test even if the click throws.
			cuiButton.onButtonAction += listen;
			try
			{
				TestScene.Click(140, 115);
			}
			finally
			{
				cuiButton.onButtonAction -= listen;
			}

			Assert.Equal(1, clicks);
			Assert.Equal(new[] { "next page" }, messages);
			Assert.Contains(writer.events, e => e.ID == "Test.Go" && e.Description == "cuiButton.clicked");
		}

		[Fact]
		public void RadioGroupAndTableKeepTheirSelectionModes()
		{
			cuiWindow radio = openLayout("Radio.xml");
			cuiRadioButtonGroup group = (cuiRadioButtonGroup)radio.getWindowByPath("Group");
			cuiRadioButtonTable table = (cuiRadioButtonTable)radio.getWindowByPath("Table");

			TestScene.Click(50, 20);
			TestScene.Click(250, 20);
			// Clicking the selected group button again leaves it depressed, while in the table a
			// second click on a selected button releases it.
			TestScene.Click(250, 20);
			Assert.Equal(cuiButton.ButtonState.Normal, group.getButton(0).State);
			Assert.Equal(cuiButton.ButtonState.Depressed, group.getButton(1).State);
			Assert.Same(group.getButton(1), group.CurrentSelection);

			TestScene.Click(50, 120);
			TestScene.Click(250, 120);
			Assert.Equal(2, table.CurrentSelectionList.Count);
			TestScene.Click(50, 120);
			Assert.Equal(cuiButton.ButtonState.Normal, table.getButton(0).State);
			Assert.Equal(cuiButton.ButtonState.Depressed, table.getButton(1).State);
		}

		[Fact]
		public void SliderButtonFollowsTheMouse()
		{
			cuiSlider slider = (cuiSlider)openLayout("Movers.xml").getWindowByPath("Slider");
			// The button's centre in castle x; the drag below moves it 100 pixels to the right.
			int start = slider.Button.Pos.x + slider.Button.Size.x / 2;

			drag(start, 10, start + 100, 10);

			Assert.Equal(start + 100, slider.Button.Pos.x + slider.Button.Size.x / 2);
			Assert.Equal(75f, slider.SliderValue, 0);
		}

		[Fact]
		public void ScrollingWindowContentFollowsTheMouse()
		{
			cuiScrollingWindow list = (cuiScrollingWindow)openLayout("Movers.xml").getWindowByPath("List");
			cuiWindow item = list.getWindowByPath("Item");

			drag(500, 280, 500, 180);

			// Dragging up by 100 pixels (280 to 180) scrolls the content down by 100, bringing the
			// item's top to screen y 0.
			Assert.Equal(new Vector2i(0, 100), list.ScrollPos);
			Assert.Equal(new Vector2i(400, 0), item.ScreenPos);
		}

		[Fact]
		public void SnappableWindowFollowsTheMouseAndSnapsOrGoesBack()
		{
			cuiWindow movers = openLayout("Movers.xml");
			cuiSnappableDraggableWindow tile = (cuiSnappableDraggableWindow)movers.getWindowByPath("Tile");
			cuiWindow slot = movers.getWindowByPath("Slot");
			tile.snapWindows.Add(slot);
			List<cuiWindow> snaps = new List<cuiWindow>();
			tile.OnWindowSnap += (sender, to) => snaps.Add(to);

			TestScene.MouseAt(130, 430);
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step();
			TestScene.MouseAt(400, 300);
			// The grab point at 130,430 was 30,30 inside the tile, and that offset is kept while
			// moving.
			Assert.Equal(new Vector2i(370, 270), tile.ScreenPos);
			TestScene.MouseAt(620, 420);
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
			// The release leaves the tile at the slot, and the first snap event names that slot.
			Assert.Equal(new Vector2i(610, 410), tile.ScreenPos);

			drag(640, 440, 300, 100);
			// Dropped away from any slot, the tile goes back to 100,400, where it stood before the
			// first grab, and the second snap event carries null.
			Assert.Equal(new Vector2i(100, 400), tile.ScreenPos);
			Assert.Equal(new[] { slot, null }, snaps);
		}

		static string writeLayout(cuiWindow top, string file)
		{
			cuiLayoutWriter_XML writer = new cuiLayoutWriter_XML();
			writer.write(top.getWindowData());
			writer.saveToPath(file);
			// Gives back the written text so a second write of the same tree can be compared
			// character by character.
			return File.ReadAllText(file);
		}

		static void assertSameTree(cuiWindow expected, cuiWindow actual)
		{
			Assert.Equal(expected.Name, actual.Name);
			Assert.Equal(expected.GetType(), actual.GetType());
			Assert.Equal(expected.ScreenPos, actual.ScreenPos);
			Assert.Equal(expected.Size, actual.Size);
			// Only the styler count is compared, not the stylers' settings.
			Assert.Equal(expected.stylers.Count, actual.stylers.Count);
			Assert.Equal(expected.SubWindows.Count, actual.SubWindows.Count);
			for (int i = 0; i < expected.SubWindows.Count; ++i)
			{
				// Children are compared by index, so the order of sub-windows must also survive
				// the round trip.
				assertSameTree(expected.SubWindows[i], actual.SubWindows[i]);
			}
		}

		void assertRoundTrip(string layout)
		{
			cuiWindow first = openLayout(layout);
			// Both writes go to this same file; the second overwrites the first after its text has
			// been kept in written.
			string file = Path.Combine(Application.persistentDataPath, "Written" + layout);
			string written = writeLayout(first, file);
			manager.removeTopWindow(first);

			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(file);
			cuiWindow again = reader.getTopWindow();
			manager.addTopWindow(again);
			EngineHost.Step(2);

			assertSameTree(first, again);
			// Writing the reread tree must give exactly the same XML as the first write.
			Assert.Equal(written, writeLayout(again, file));
		}

		[Fact]
		public void WindowTreeWrittenToLayoutXmlReadsBackTheSame()
		{
			assertRoundTrip("Screen.xml");
		}

		[Fact]
		public void RadioControlsWriteBackUnderTheTypeNamesLayoutsUse()
		{
			assertRoundTrip("Radio.xml");
		}

		[Fact]
		public void RecordedInputReplaysWithTheSameResult()
		{
			cuiSlider slider = (cuiSlider)openLayout("Movers.xml").getWindowByPath("Slider");
			cuiInputStream recording = new cuiInputStream(manager);
			recording.StartRecording();
			drag(50, 10, 150, 10);
			recording.StopRecording();
			float recorded = slider.SliderValue;
			string file = Path.Combine(Application.persistentDataPath, "Recorded.xml");
			Castle.Utilities.cauSerializer.serializeToFile<cuiInputStream>(recording, file, null);

			// Open resets the engine and Castle's static state, so the replay runs in a fresh
			// scene on its own copy of the layout.
			cuiWindowManagerMulti_Unity3DOrtho replayManager = TestScene.Open();
			cuiWindow movers = readLayout("Movers.xml").getTopWindow();
			cuiSlider replayed = (cuiSlider)movers.getWindowByPath("Slider");
			replayManager.addTopWindow(movers);
			EngineHost.Step(2);
			cuiInputCollector_InputStream player = new cuiInputCollector_InputStream();
			player.stream = Castle.Utilities.cauSerializer.deserializeFromFile<cuiInputStream>(file);
			// The player takes the place of the manager's live input, so the replay moves the
			// slider without any mouse input.
			replayManager.InputCollector = player;
			player.play();
			// The player keeps the recording's own clock, so frames run until it has played all.
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			// The 10-second wall-clock limit ends the loop even if the player never reaches
			// STOPPED.
			while (player.State != cuiAnimatedTexturedWindow.AnimationState.STOPPED && clock.ElapsedMilliseconds < 10000)
			{
				EngineHost.Step();
			}

			Assert.Equal(75f, recorded, 0);
			Assert.Equal(recorded, replayed.SliderValue, 0);
		}

		[Fact]
		public void RadioSelectionLetsGoOfReleasedButtons()
		{
			cuiWindow radio = openLayout("Radio.xml");
			cuiRadioButtonGroup group = (cuiRadioButtonGroup)radio.getWindowByPath("Group");
			cuiRadioButtonTable table = (cuiRadioButtonTable)radio.getWindowByPath("Table");
			// In MutuallyExclusive mode a second click on the selected button releases it, leaving
			// no selection.
			table.SelectionOption = cuiRadioButtonTable.SelectionOptions.MutuallyExclusive;

			group.SelectionOption = cuiRadioButtonGroup.SelectionOptions.MutuallyExclusive;
			TestScene.Click(50, 20);
			TestScene.Click(250, 20);
			TestScene.Click(250, 20);
			Assert.Null(group.CurrentSelection);

			group.SelectionOption = cuiRadioButtonGroup.SelectionOptions.Checkbox;
			TestScene.Click(50, 20);
			TestScene.Click(250, 20);
			TestScene.Click(50, 20);
			TestScene.Click(250, 20);
			// In Checkbox mode each button is clicked twice, so both end released and
			// CurrentSelection is null.
			Assert.Null(group.CurrentSelection);

			TestScene.Click(50, 120);
			TestScene.Click(250, 120);
			TestScene.Click(250, 120);
			Assert.Null(table.CurrentSelection);
		}
	}
}
