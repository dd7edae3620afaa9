/*
 * Exercises the windowing library's widgets in a bare test scene, without the case program. The
 * constructor opens a `TestScene` and keeps its window manager. Each test builds windows from an
 * XML layout in tests/Layouts or in code, adds them as top windows, advances frames with
 * `EngineHost.Step`, and checks sizes, positions, states and event counts. `TestScene.Click` takes
 * screen points with y measured from the top, while `EngineHost.SetMousePosition` takes y from the
 * bottom, hence the `768 - y` in the drag tests.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Castle;
using Castle.Units;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class GraphicsJobsTests
	{
		/// <summary>
		/// xUnit builds a new class instance for each test, so every test gets its own freshly
		/// opened scene and manager.
		/// </summary>
		readonly cuiWindowManagerMulti_Unity3DOrtho manager;

		public GraphicsJobsTests()
		{
			manager = TestScene.Open();
		}

		/// <summary>
		/// Reads the named layout file and adds its top window to the manager before returning it.
		/// </summary>
		cuiWindow layout(string file)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromPath(Path.Combine(TestScene.RepoRoot, "tests", "Layouts", file));
			cuiWindow top = reader.getTopWindow();
			manager.addTopWindow(top);
			return top;
		}

		cuiWindow topWindow(string name, int width, int height)
		{
			cuiWindow top = cuiWindow.makeWindow(null, name);
			top.Size = new Vector2i(width, height);
			manager.addTopWindow(top);
			return top;
		}

		// Colour and textured windows from a layout; a graphic control picks its kind by path.
		[Fact]
		public void LayoutMakesColourAndFittedTexturedWindows()
		{
			cuiWindow screen = layout("Graphics.xml");

			cuiColorWindow shade = Assert.IsAssignableFrom<cuiColorWindow>(screen.getSubWindowByName("Shade"));
			Assert.Equal(Color.red, shade.Color);
			cuiTexturedWindow picture = Assert.IsAssignableFrom<cuiTexturedWindow>(screen.getSubWindowByName("Picture"));
			// The picture keeps its texture's 64x32 native size but renders at half that, 32x16.
			Assert.Equal(new Vector2i(64, 32), picture.getNativeSize());
			Assert.Equal(new Vector2i(32, 16), picture.getRenderSize());

			// A "#" colour string makes a colour window. A path ending in .png makes a textured
			// window, sized here 32x32.
			Assert.IsAssignableFrom<cuiColorWindow>(cuiGraphicControl.makeGraphicControl(screen, "#00FF00"));
			cuiGraphicControl byExtension = cuiGraphicControl.makeGraphicControl(screen, "CastleResources/Textures/Play.png");
			Assert.Equal(new Vector2i(32, 32), Assert.IsAssignableFrom<cuiTexturedWindow>(byExtension).Size);
			// A path with no extension still resolves to a texture, not to a colour window.
			cuiGraphicControl byAsset = cuiGraphicControl.makeGraphicControl(screen, "CastleResources/Textures/shadeBackground");
			Assert.False(byAsset is cuiColorWindow);
			Assert.Equal(new Vector2i(64, 32), Assert.IsAssignableFrom<cuiTexturedWindow>(byAsset).getNativeSize());
		}

		// An image sequence shows one frame at a time at its frame rate, and holds the last.
		[Fact]
		public void ImageSequenceStepsThroughFramesAtItsFrameRate()
		{
			cuiImageSequenceWindow flipbook = Assert.IsAssignableFrom<cuiImageSequenceWindow>(layout("Graphics.xml").getSubWindowByName("Flipbook"));
			Assert.Equal(3, flipbook.FrameCount);
			// One step before `play` lets the sequence set up its frames.
			EngineHost.Step();
			flipbook.play();

			EngineHost.Step(4);
			// After four steps the sequence has moved to the second frame, and only that frame is
			// shown.
			Assert.Equal(1, flipbook.CurrentFrame);
			Assert.True(flipbook.getFrame(1).Show);
			Assert.False(flipbook.getFrame(0).Show);

			EngineHost.Step(10);
			Assert.Equal(2, flipbook.CurrentFrame);
			// At the end it holds the last frame and reports PAUSED rather than STOPPED.
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, flipbook.State);
			Assert.True(flipbook.getFrame(2).Show);
		}

		// A window animation moves and resizes its window over frames and reports its end.
		[Fact]
		public void WindowAnimationMovesAndResizesThenEnds()
		{
			cuiWindow box = topWindow("Box", 10, 10);
			cuiWindowAnimation animation = new cuiWindowAnimation(box);
			// Keys at 0 and 1 second. After five steps position and size lie strictly between the
			// two keys; after forty steps in all, they sit exactly on the second key.
			animation.addKey(new cuiWindowAnimation.AnimationKey(0f, true, new Vector2i(0, 0), new Vector2i(10, 10)));
			animation.addKey(new cuiWindowAnimation.AnimationKey(1f, true, new Vector2i(300, 60), new Vector2i(110, 30)));
			int ended = 0;
			animation.OnAnimationEnd += sender => ended++;
			animation.play();

			EngineHost.Step(5);
			Assert.InRange(box.Pos.x, 1, 299);
			Assert.InRange(box.Size.x, 11, 109);
			Assert.Equal(0, ended);

			EngineHost.Step(35);
			Assert.Equal(new Vector2i(300, 60), box.Pos);
			Assert.Equal(new Vector2i(110, 30), box.Size);
			Assert.Equal(1, ended);
			// The animation reports its state with the animated textured window's `AnimationState`
			// enum.
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, animation.State);
		}

		// The manager's first frame gives animations no time of its own.
		[Fact]
		public void FirstFrameElapsedTimeIsShort()
		{
			// The elapsed time reported before any step must already lie between 0 and 1 second.
			Assert.InRange(manager.getElapsedTime(), 0f, 1f);
		}

		// A looping animation played backwards wraps round to its last key.
		[Fact]
		public void WindowAnimationLoopsBackwards()
		{
			cuiWindow box = topWindow("Box", 10, 10);
			cuiWindowAnimation animation = new cuiWindowAnimation(box);
			animation.addKey(new cuiWindowAnimation.AnimationKey(0f, true, new Vector2i(0, 0), new Vector2i(10, 10)));
			animation.addKey(new cuiWindowAnimation.AnimationKey(0.5f, true, new Vector2i(300, 60), new Vector2i(110, 30)));
			int loops = 0;
			animation.onAnimationLoopDelegate += () => loops++;
			animation.Loop = true;
			// Played backwards and looping, time runs down from the 0.5 key and wraps. 25 steps
			// give one or two wraps, and time stays within the keys' 0 to 0.5 range.
			animation.Speed = -1f;
			animation.play();

			EngineHost.Step(25);
			Assert.InRange(loops, 1, 2);
			Assert.InRange(animation.CurrentTime, 0f, 0.5f);
		}

		// A styler animation on a window inside a parent, keyed relative to the parent.
		[Fact]
		public void StylerAnimationMovesWindowRelativeToParentAndEnds()
		{
			cuiWindow parent = topWindow("Parent", 400, 200);
			cuiWindow box = cuiWindow.makeWindow(parent, "Box");
			cuiStylerAnimation styler = new cuiStylerAnimation();
			styler.Target = box;
			// Keys are fractions of the 400x200 parent. The end key gives position 0.5×400 by
			// 0.5×200, which is (200,100), and size 0.5×400 by 0.25×200, which is (200,50).
			styler.addRelativeKey(0f, true, new Vector2f(0f, 0f), new Vector2f(0.1f, 0.1f));
			styler.addRelativeKey(0.5f, true, new Vector2f(0.5f, 0.5f), new Vector2f(0.5f, 0.25f));
			int ended = 0;
			styler.OnAnimationEnd += sender => ended++;
			styler.apply();

			EngineHost.Step(20);
			Assert.Equal(new Vector2i(200, 100), box.Pos);
			Assert.Equal(new Vector2i(200, 50), box.Size);
			Assert.Equal(1, ended);
			// After relative keys, the box's size is kept in local relative coordinates.
			Assert.Equal(cuiWindow.Coordinates.LocalRelative, box.SizeCoordinates);
		}

		// The expand animator grows a pop-up into view and shrinks it away again.
		[Fact]
		public void ExpandAnimatorShowsAndHidesPopUp()
		{
			cuiWindow parent = topWindow("Parent", 400, 200);
			cuiWindow popup = cuiWindow.makeWindow(parent, "PopUp");
			// Fractions of the 400x200 parent: position (100,50) and size (200,100), which the
			// shown pop-up must reach.
			popup.RelativePos = new Vector2f(0.25f, 0.25f);
			popup.RelativeSize = new Vector2f(0.5f, 0.5f);
			ExpandCenter_OutWindowAnimator animator = new ExpandCenter_OutWindowAnimator();
			animator.Target = popup;
			int stops = 0;
			animator.OnStop += (sender, name) => stops++;

			animator.AnimateShow();
			EngineHost.Step(12);
			Assert.True(popup.Show);
			Assert.Equal(new Vector2i(100, 50), popup.Pos);
			Assert.Equal(new Vector2i(200, 100), popup.Size);

			animator.AnimateHide();
			EngineHost.Step(15);
			Assert.False(popup.Show);
			// At least one stop is expected for the show and one for the hide.
			Assert.True(stops >= 2);
		}
	
		// A pop-up button opens its modal window; a press outside dismisses it.
		[Fact]
		public void PopupButtonOpensModalAndPressOutsideDismissesIt()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			cuiPopupButton button = cuiPopupButton.makePopupButton(screen, "Menu");
			button.Pos = new Vector2i(100, 100);
			button.Size = new Vector2i(200, 100);
			int opened = 0, dismissed = 0;
			button.onOpen += sender => opened++;
			EngineHost.Step(2);
			// The handler is attached two frames after the button is made.
			button.ModalWindow.onDismiss += sender => dismissed++;

			// (150,150) lies inside the button at 100–300 by 100–200, and (600,500) lies outside
			// it.
			TestScene.Click(150, 150);
			Assert.Equal(1, opened);
			Assert.Equal(cuiModalWindow.ModalWindowState.Open, button.ModalWindow.State);
			Assert.True(button.ModalWindow.WindowShow);

			TestScene.Click(600, 500);
			Assert.Equal(cuiModalWindow.ModalWindowState.Closed, button.ModalWindow.State);
			Assert.False(button.ModalWindow.WindowShow);
			Assert.Equal(1, dismissed);

			// A press in the button's first input pass opens its modal as well.
			cuiPopupButton early = cuiPopupButton.makePopupButton(screen, "Early");
			early.Pos = new Vector2i(500, 100);
			early.Size = new Vector2i(200, 100);
			early.onOpen += sender => opened++;
			TestScene.Click(550, 150);
			Assert.Equal(2, opened);
			Assert.Equal(cuiModalWindow.ModalWindowState.Open, early.ModalWindow.State);
		}

		// A pop-up from a layout slides in, with its text, when the window it watches shows.
		[Fact]
		public void PopUpSlidesInOnItsShowEvent()
		{
			cuiWindow screen = layout("PopUps.xml");
			cuiPopUp tip = Assert.IsAssignableFrom<cuiPopUp>(screen.getSubWindowByName("Tip"));
			cuiWindow trigger = screen.getSubWindowByName("Trigger");
			dtText words = dtText.makeText(string.Empty, "Look here");
			// The tip's expected numbers, position (500,200) and size (250,400), are these
			// fractions of a 1000 by 800 area.
			tip.SetShowEvent(new Vector2f(0.5f, 0.25f), words, new Vector2f(0.25f, 0.5f), trigger, "OnShowEvent", (Defines.OnWindowShow)null);

			trigger.Show = true;
			EngineHost.Step(12);
			Assert.True(tip.WindowShow);
			Assert.Equal(new Vector2i(500, 200), tip.Pos);
			Assert.Equal(new Vector2i(250, 400), tip.Size);
			cuiLabel label = Assert.IsAssignableFrom<cuiLabel>(tip.getWindowByName("Words"));
			Assert.True(label.WindowShow);
			Assert.Equal("Look here", label.Value);
		}

		// A dialog reports the button pressed.
		[Fact]
		public void DialogReturnsTheButtonPressed()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			cuiDialog dialog = cuiDialog.makeDialog(screen, "Save the page?", cuiDialog.DialogType.YES_NO, "Ask");
			List<cuiDialog.DialogResponse> answers = new List<cuiDialog.DialogResponse>();
			dialog.OnDialogClose = (sender, response) => answers.Add(response);
			EngineHost.Step();

			// The right-hand point answers NO and the left-hand point YES, in the order clicked.
			TestScene.Click(750, 675);
			TestScene.Click(450, 675);
			Assert.Equal(new[] { cuiDialog.DialogResponse.NO, cuiDialog.DialogResponse.YES }, answers.ToArray());
		}
	
		/// <summary>
		/// Counts how many times the graph calls back when its bar changes end.
		/// </summary>
		class BarGraphListener : BarGraphCommunicator
		{
			public int ended;
			public void EndBarGraph() { ended++; }
		}

		// Layout widgets made by the factory: a highlight border rings its parent, a titled
		// panel splits title from content, a pip array switches its pips' art.
		[Fact]
		public void FactoryLayoutWidgetsSizeThemselves()
		{
			cuiWindow screen = layout("Widgets.xml");
			EngineHost.Step(2);

			cuiWindow edge = screen.getWindowByName("Edge");
			Assert.IsType<HighlightBorder>(edge);
			// The border takes its parent's 200x100. The bottom strip sits 10 below the top of the
			// 100 height, at y 90.
			Assert.Equal(new Vector2i(200, 100), edge.Size);
			Assert.Equal(new Vector2i(200, 10), edge.getSubWindowByName("Top").Size);
			Assert.Equal(new Vector2i(10, 82), edge.getSubWindowByName("Left").Size);
			Assert.Equal(new Vector2i(0, 90), edge.getSubWindowByName("Bottom").Pos);

			TitledPanel panel = Assert.IsType<TitledPanel>(screen.getWindowByName("Panel"));
			cuiWindow title = panel.getSubWindowByName("TitleBar");
			Assert.Equal(new Vector2i(300, 76), title.Size);
			Assert.Equal(Color.blue, Assert.IsAssignableFrom<cuiColorWindow>(title.Background).Color);
			Assert.Equal(new Vector2i(0, 76), panel.getSubWindowByName("ContentWindow").Pos);

			PipArray pips = Assert.IsType<PipArray>(screen.getWindowByName("Pips"));
			// A filled pip shows the 64x32 texture; an unfilled pip switches to a plain white
			// colour path.
			pips.setPipState(0, PipArray.PipState.Filled);
			pips.setPipState(1, PipArray.PipState.Unfilled);
			Assert.Equal(new Vector2i(64, 32), ((cuiTexturedWindow)pips.getSubWindowByName("Pip0")).getNativeSize());
			Assert.Equal("#FFFFFF", ((cuiGraphicControl)pips.getSubWindowByName("Pip1")).ResourcePath);
		}

		// A table grows by a row and a column of cells made from Castle's cell template.
		[Fact]
		public void TableAddsRowsAndColumnsOfTemplateCells()
		{
			Table grid = Assert.IsType<Table>(layout("Widgets.xml").getWindowByName("Grid"));
			grid.addCell(0, 0);
			grid.addRow();
			grid.addColumn();
			EngineHost.Step();

			// One added row and one added column leave two entries in each size list.
			Assert.Equal("1,1", grid.sRowSizes);
			Assert.Equal("1,1", grid.sColumnSizes);
			Cell corner = Assert.IsType<Cell>(grid.CellArray[1, 1]);
			// The new corner cell is named by its row and column and is made from the template, so
			// it has a border and a label reading "Cell Text".
			Assert.Equal("Cell(1,1)", corner.Name);
			Assert.Equal(new Vector2f(1f, 1f), corner.RelativePos);
			Assert.NotNull(corner.getWindowByName("Border"));
			Assert.Equal("Cell Text", corner.getWindowByType<cuiLabel>().Value);
		}

		// Bar graph bars grow to their values and the graph tells its communicator.
		[Fact]
		public void BarGraphBarsGrowToTheirValues()
		{
			BarGraph chart = Assert.IsType<BarGraph>(layout("Widgets.xml").getWindowByName("Chart"));
			EngineHost.Step();
			BarGraphListener listener = new BarGraphListener();
			// Two bars change, to 0.5 and 0.2, at rate 0.1. Three steps are not enough; after
			// eight the listener has been told once for both bars.
			chart.SetChangeBarSizeEvent(0, 0.5f, 0.1f, listener);
			chart.SetChangeBarSizeEvent(1, 0.2f, 0.1f, listener);

			EngineHost.Step(3);
			Assert.Equal(0, listener.ended);
			EngineHost.Step(5);
			Assert.Equal(1, listener.ended);
			Assert.Equal(0.5f, chart.Values[0], 3);
			Assert.Equal(0.2f, chart.Values[1], 3);
			// Both values fit a 200-high plot: 0.5 gives a bar 100 high, and 0.2 gives a bar 40
			// high whose top is at 200−40=160.
			Assert.Equal(100, chart.Bars[0].Size.y);
			Assert.Equal(160, chart.Bars[1].Pos.y);
		}

		// A window follows the mouse while its button is held, and stops on release.
		[Fact]
		public void DragAndDropMovesWindowWithTheMouse()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			cuiButton handle = cuiButton.makeButton(screen, "Drag", "Handle");
			handle.Pos = new Vector2i(100, 100);
			handle.Size = new Vector2i(100, 100);
			WindowDragNDrop drag = new WindowDragNDrop(handle);
			int stops = 0;
			drag.onStop += sender => stops++;
			EngineHost.Step(2);

			// Presses at (150,150) in top-down coordinates and moves by (+20,+10) while held, so
			// the handle goes from (100,100) to (120,110).
			EngineHost.SetMousePosition(150, 768 - 150);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			EngineHost.SetMousePosition(170, 768 - 160);
			EngineHost.Step(2);
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step(2);
			// This move comes after the release, so it must leave the handle where it stopped.
			EngineHost.SetMousePosition(300, 768 - 300);
			EngineHost.Step(2);

			Assert.Equal(new Vector2i(120, 110), handle.Pos);
			Assert.Equal(1, stops);
		}
	
		// A GameObject shown in a window is held by the window's scene node, scaled to it.
		[Fact]
		public void GameObjectWindowScalesItsObjectToTheWindow()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			GameObject model = new GameObject("Model");
			cuiGameObjectWindow window = cuiGameObjectWindow.makeGameObjectWindow(screen, model, "ModelWindow");
			window.Pos = new Vector2i(100, 100);
			window.Size = new Vector2i(256, 384);
			EngineHost.Step(2);

			Assert.Same(model, window.UnityGameObject);
			Assert.NotNull(model.transform.parent);
			// The model is parented to a scene node, which is scaled to 0.5 for this window.
			Assert.Equal(0.5f, model.transform.parent.localScale.y, 3);

			// Its prefab placement is saved and read back the same where the decimal mark is a comma.
			window.PrefabPos = new Vector3(0.5f, -1.25f, 2f);
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture writes decimals with a comma, so saving and reading back must not
			// depend on the current culture. The old culture is restored in `finally` for the
			// tests that follow.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				string saved = window.getWindowDataAttributes().Find(a => a.Key == "PrefabPos").value;
				Assert.Equal(window.PrefabPos, cuiFactory.parseUnityVector3(saved));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		// An object handed to a window before any prefab loaded keeps its own scale.
		[Fact]
		public void GameObjectWindowKeepsTheScaleOfAnObjectHandedToIt()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			GameObject model = new GameObject("Model");
			cuiGameObjectWindow.makeGameObjectWindow(screen, model, "ModelWindow");
			EngineHost.Step(2);

			// A model handed over directly keeps its scale of one.
			Assert.Equal(Vector3.one, model.transform.localScale);
		}

		// Dragging across a turnable window turns its object (a full window width is a turn);
		// the drag starts once the press is older than a double click.
		[Fact]
		public void PosableWindowTurnsItsObjectWhenDragged()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			GameObject model = new GameObject("Model");
			cuiPosableGameObjectWindow window = cuiPosableGameObjectWindow.makePosableGameObjectWindow(screen, model, "Turntable");
			window.Pos = new Vector2i(100, 100);
			window.Size = new Vector2i(200, 200);
			window.Turnable = true;
			window.IgnoreVerticalTurn = true;
			EngineHost.Step(2);

			EngineHost.SetMousePosition(200, 768 - 200);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, true);
			// Ten steps of holding make the press older than a double click, so the move that
			// follows counts as a drag.
			EngineHost.Step(10);
			EngineHost.SetMousePosition(150, 768 - 200);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();

			float turned = model.transform.eulerAngles.y;
			// A 50-pixel drag is a quarter of the 200-wide window, so the object turns 90°. Taking
			// the smaller of the angle and 360 minus the angle accepts either turning direction.
			Assert.Equal(90f, Mathf.Min(turned, 360f - turned), 0);
		}

		// A camera window makes its camera draw into the window's part of the screen.
		[Fact]
		public void CameraWindowPointsItsCameraAtTheWindow()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			Camera sceneCamera = new GameObject("SceneCamera").AddComponent<Camera>();
			cuiCameraWindow view = cuiCameraWindow.makeCameraWindow(screen, sceneCamera, "View");
			view.Pos = new Vector2i(100, 200);
			view.Size = new Vector2i(300, 100);
			EngineHost.Step(2);

			// Unity measures camera rects from the bottom, so the window's top at y 200 with
			// height 100 becomes 768−200−100 = 468.
			Assert.Equal(new Rect(100, 468, 300, 100), sceneCamera.pixelRect);
			view.Show = false;
			EngineHost.Step();
			Assert.False(sceneCamera.enabled);
		}

		// A movie window made by path plays, pauses and stops.
		[Fact]
		public void MovieWindowPlaysPausesAndStops()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			// A path ending in .ogv makes a movie window, which keeps the path as given.
			cuiGraphicControl graphic = cuiGraphicControl.makeGraphicControl(screen, "StreamingAssets/Intro.ogv", "Movie");
			cuiMovieTexturedWindow movie = Assert.IsAssignableFrom<cuiMovieTexturedWindow>(graphic);
			Assert.Equal("StreamingAssets/Intro.ogv", movie.TexturePath);
			EngineHost.Step(2);

			movie.play();
			EngineHost.Step(2);
			Assert.Equal(cuiMovieTexturedWindow.MovieState.PLAYING, movie.State);
			movie.pause();
			EngineHost.Step();
			Assert.Equal(cuiMovieTexturedWindow.MovieState.PAUSED, movie.State);
			movie.stop();
			EngineHost.Step();
			Assert.Equal(cuiMovieTexturedWindow.MovieState.STOPPED, movie.State);
		}

		// The movie controller's play button starts the movie; another press pauses it.
		[Fact]
		public void MovieControllerPlayButtonTogglesThePlay()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			cuiMovieController player = cuiMovieController.makeMovieController(screen, "StreamingAssets/Intro.ogv", "Player");
			player.Pos = new Vector2i(100, 100);
			player.Size = new Vector2i(400, 300);
			EngineHost.Step(2);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, player.State);

			// (300,250) lies inside the 400x300 controller at (100,100). The first click plays and
			// the second pauses.
			TestScene.Click(300, 250);
			EngineHost.Step();
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PLAYING, player.State);
			TestScene.Click(300, 250);
			EngineHost.Step();
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.PAUSED, player.State);
		}
	
		// A mesh button on a prefab shown in a window is clicked in the scene.
		[Fact]
		public void MeshButtonInGameObjectWindowIsClickedInTheScene()
		{
			cuiWindow screen = topWindow("Screen", 1024, 768);
			GameObject console = new GameObject("Console");
			GameObject knob = new GameObject("Knob");
			knob.transform.parent = console.transform;
			knob.AddComponent<MeshRenderer>();
			knob.AddComponent<BoxCollider>();
			knob.AddComponent<cuiMeshButton_UnityMono>();
			// Registers the built object in the pool under the prefab path, so that the window can
			// load it by that path.
			caResourcePool.contribute("Models/Console.prefab", console);
			cuiGameObjectWindow window = cuiGameObjectWindow.makeGameObjectWindow(screen, "Models/Console.prefab", "ConsoleWindow");
			window.Pos = new Vector2i(300, 200);
			window.Size = new Vector2i(400, 400);
			EngineHost.Step(2);

			cuiMeshButton button = window.getWindowByType<cuiMeshButton>();
			int clicks = 0;
			button.OnClickDelegate += sender => clicks++;
			Transform shownKnob = window.UnityGameObject.transform.Find("Knob");
			// Projects the knob shown in the window to screen space and flips y for the top-down
			// click.
			Vector3 onScreen = manager.camera.WorldToScreenPoint(shownKnob.position);
			TestScene.Click((int)onScreen.x, Screen.height - (int)onScreen.y);
			// A click far from the knob must not add to the click count.
			TestScene.Click(10, 10);

			Assert.Equal(1, clicks);
		}
	}
}
