using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using Page = CyleTia.Page;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Pop-ups, players and utility widgets on the case's "Media" pages (m-*), started as start/
	/// starts the program.
	/// </summary>
	public class MediaWidgetTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "MediaWidgets_" + Guid.NewGuid().ToString("N"));
		cuiWindowManagerMulti_Unity3DOrtho mgr;
		CastleSetup sable;

		public void Dispose()
		{
			if (sable != null && sable.castleConnection != null)
				sable.castleConnection.close();
			try { Directory.Delete(persistent, true); } catch (IOException) { }
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
		}

		// Needs the stand-in server on 8123 (.ci/run starts it).
		void signIn(CyleTia.Module.PlayerType runType, string module)
		{
			mgr = TestScene.Open();
			EngineHost.PersistentDataPath = persistent;
			SimClickable.OnSimActionEvent = new Castle.Generics.ObservableEvent<string>();
			sable = mgr.gameObject.AddComponent<CastleSetup>();
			CyviNia shell = mgr.gameObject.AddComponent<CyviNia>();
			shell.mgr = mgr;
			shell.sable = sable;
			shell.RunType = runType;
			shell.runAuth = true;
			EngineHost.Step(40);
			click(find("Login/SableAccount/User/UserField"));
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("student1");
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step();
			Assert.True(waitFor(() => shows("TrackSelectionView") || shows("ContinueCaseView")));
			if (shows("ContinueCaseView"))
			{
				click(find("ContinueCaseView/StartOverFirstButton"));
				click(find("ContinueCaseView/StartOverButton"));
				Assert.True(waitFor(() => shows("TrackSelectionView")));
			}
			click(find("TrackSelectionView/Full CaseButton"));
			click(find("TrackSelectionView/SubmitButton"));
			Assert.True(waitFor(() => shows(module)));
		}

		/// <summary>
		/// Signs in to the case and has its controller open a page, as a progress-bar click does.
		/// </summary>
		Page openCasePage(string uid, string name)
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			Assert.True(waitFor(() => CaseStudyController.inst.Count > 0 && find("CaseStudy/ContentPane/PageGroup.Meet the patient") != null));
			// A controller of an earlier run in this process stays in the list ahead of this run's.
			CaseStudyController controller = CaseStudyController.inst[CaseStudyController.inst.Count - 1];
			typeof(CaseStudyController).GetMethod("requestChangePage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, new object[] { null, uid });
			Assert.True(waitFor(() => shows("CaseStudy/ContentPane/PageGroup." + name)));
			iPage page;
			Assert.True(controller.CaseStudy.tryGetPageByUID(uid, out page));
			return page is PageRef ? ((PageRef)page).PageValue : (Page)page;
		}

		cuiWindow find(string path)
		{
			cuiWindow w = mgr.getTopWindow();
			foreach (string name in path.Split('/'))
				w = w == null ? null : w.getWindowByName(name);
			return w;
		}

		void click(cuiWindow w)
		{
			Vector2i centre = w.ScreenPos + w.Size / 2;
			EngineHost.SetMousePosition(centre.x, Screen.height - centre.y);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		static void type(string text)
		{
			foreach (char c in text)
			{
				EngineHost.TypeText(c.ToString());
				EngineHost.Step();
			}
		}

		static bool waitFor(Func<bool> done, double seconds = 15)
		{
			DateTime end = DateTime.Now.AddSeconds(seconds);
			while (!done() && DateTime.Now < end)
			{
				EngineHost.Step();
				Thread.Sleep(20);
			}
			return done();
		}

		bool shows(string path)
		{
			cuiWindow w = find(path);
			return w != null && w.WindowShow;
		}

		const string popups = "CaseStudy/ContentPane/PageGroup.Pop-ups/";

		[Fact]
		public void PopUpsShowAndHideFromThePageButtonsAndTheNoteDismissesItself()
		{
			Page page = openCasePage("m-popups", "Pop-ups");
			Assert.False(shows(popups + "PopUp"));
			Assert.False(shows(popups + "PopUpV2"));
			Assert.False(shows(popups + "Note"));

			click(find(popups + "Page/ShowButton"));
			click(find(popups + "Page/ShowV2Button"));
			click(find(popups + "Page/ShowNoteButton"));
			EngineHost.Step(30);
			Assert.True(shows(popups + "PopUp/Message"));
			Assert.True(shows(popups + "PopUpV2/Message"));
			Assert.True(shows(popups + "Note/Button"));
			Assert.True(page.getWidgetByName<PopUpWidget_v2>("PopUpV2").isShowing);

			int dismissed = 0;
			page.getWidgetByName<DismissablePopUpWidget>("Note").OnDismissed += w => dismissed++;
			click(find(popups + "Page/HideButton"));
			click(find(popups + "Page/HideV2Button"));
			click(find(popups + "Note/Button"));
			EngineHost.Step(30);
			Assert.False(shows(popups + "PopUp"));
			Assert.False(shows(popups + "PopUpV2"));
			Assert.False(shows(popups + "Note"));
			Assert.Equal(1, dismissed);
		}
		const string players = "CaseStudy/ContentPane/PageGroup.Players/";

		[Fact]
		public void PlayersPlayPauseStopAndReplayTheirFlipbooksAndAKeyFrameHoldsItsPlayer()
		{
			openCasePage("m-players", "Players");
			cuiImageSequenceWindow flipbook = (cuiImageSequenceWindow)find(players + "Player/Flipbook");
			click(find(players + "Player/PlayButton"));
			Assert.True(waitFor(() => flipbook.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING));
			click(find(players + "Player/PauseButton"));
			Assert.True(waitFor(() => flipbook.State == cuiAnimatedTexturedWindow.AnimationState.PAUSED));
			click(find(players + "Player/StopButton"));
			Assert.True(waitFor(() => flipbook.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED));

			// The keyed player holds its flipbook for the key frame's half second, then plays on.
			cuiImageSequenceWindow keyed = (cuiImageSequenceWindow)find(players + "KeyedPlayer/Flipbook");
			Assert.True(shows(players + "KeyedPlayer"));
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, keyed.State);
			click(find(players + "KeyedPlayer/PlayButton"));
			Assert.True(waitFor(() => keyed.State == cuiAnimatedTexturedWindow.AnimationState.PAUSED));
			Assert.True(waitFor(() => keyed.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING));

			// Play gives way to replay once the flipbook has run to its end.
			cuiImageSequenceWindow replayed = (cuiImageSequenceWindow)find(players + "PlayReplay/Flipbook");
			Assert.True(shows(players + "PlayReplay/PlayButton"));
			Assert.False(shows(players + "PlayReplay/ReplayButton"));
			click(find(players + "PlayReplay/PlayButton"));
			Assert.True(waitFor(() => shows(players + "PlayReplay/ReplayButton")));
			Assert.False(shows(players + "PlayReplay/PlayButton"));
			click(find(players + "PlayReplay/ReplayButton"));
			Assert.True(waitFor(() => replayed.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING));
		}
		static bool playing(cuiWindow heart, string clip)
		{
			cuiAnimatedGameObjectWindow w = (cuiAnimatedGameObjectWindow)heart;
			return w.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING && w.UnityGameObject.GetComponent<Animation>().IsPlaying(clip);
		}

		[Fact]
		public void PlayerV2PlaysItsPrefabsFirstClipUntilTheClipEnds()
		{
			openCasePage("m-players", "Players");
			cuiAnimatedGameObjectWindow heart = (cuiAnimatedGameObjectWindow)find(players + "PlayerV2/Heart");
			Assert.Equal(new[] { "Fill", "Pump" }, heart.Animations);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, heart.State);
			click(find(players + "PlayerV2/PlayButton"));
			Assert.True(waitFor(() => playing(heart, "Fill")));
			Assert.True(waitFor(() => heart.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED));
			Assert.False(heart.UnityGameObject.GetComponent<Animation>().isPlaying);
		}

		[Fact]
		public void PlayReplayV2PlaysReplaysAndStepsThroughItsClipsAndResetShowsPlayAgain()
		{
			openCasePage("m-players", "Players");
			const string v2 = players + "PlayReplayV2/";
			cuiWindow heart = find(v2 + "Heart");
			Assert.False(shows(v2 + "ReplayButton"));
			click(find(v2 + "PlayButton"));
			Assert.True(playing(heart, "Fill"));
			Assert.True(shows(v2 + "ReplayButton"));
			Assert.False(shows(v2 + "PlayButton"));

			click(find(v2 + "NextButton"));
			Assert.True(playing(heart, "Pump"));
			Assert.True(waitFor(() => !playing(heart, "Pump")));
			click(find(v2 + "ReplayButton"));
			Assert.True(playing(heart, "Pump"));
			click(find(v2 + "PrevButton"));
			Assert.True(playing(heart, "Fill"));

			click(find(v2 + "NextButton"));
			click(find(v2 + "ResetButton"));
			Assert.True(shows(v2 + "PlayButton"));
			Assert.False(shows(v2 + "ReplayButton"));
			click(find(v2 + "PlayButton"));
			Assert.True(playing(heart, "Fill"));
		}
		const string utilities = "CaseStudy/ContentPane/PageGroup.Utilities/";

		[Fact]
		public void AnimationClickMorePlaysEachDoneStagesClipAndAStageReplaysItsOwn()
		{
			openCasePage("m-utility", "Utilities");
			cuiWindow heart = find(utilities + "Heart");
			click(find(utilities + "StageOne/MoreButton"));
			Assert.True(playing(heart, "Fill"));
			click(find(utilities + "StageTwo/MoreButton"));
			Assert.True(playing(heart, "Pump"));
			click(find(utilities + "StageOne/ReplayButton"));
			Assert.True(playing(heart, "Fill"));
		}

		[Fact]
		public void TheUtilitiesPageRunsItsClocksFillsItsTableAndStepsThroughItsStages()
		{
			Page page = openCasePage("m-utility", "Utilities");

			// Clocks tick ten times a second from their start times: the alarm rings at 08:00:03 and
			// the timer runs out after three ticks, each showing its pop-up.
			Assert.True(waitFor(() => shows(utilities + "Alarm/Message") && shows(utilities + "TimeUp/Message")));
			FieldInfo now = typeof(Clock_UtilityWidget).GetField("currentTime", BindingFlags.NonPublic | BindingFlags.Instance);
			Clock24TimeStamp clock = (Clock24TimeStamp)now.GetValue(page.getWidgetByName("Clock"));
			Assert.Equal(8, clock.Hour);
			Assert.True(clock.Second >= 3);

			Assert.Equal("Sodium", ((cuiLabel)find(utilities + "Table/Cell00/Text")).Value);
			Assert.Equal("4.1", ((cuiLabel)find(utilities + "Table/Cell11/Text")).Value);
			Assert.True(shows(utilities + "Notes/Note"));

			Assert.False(shows(utilities + "StageOne/Text"));
			Assert.False(shows(utilities + "StageTwo"));
			click(find(utilities + "StageOne/MoreButton"));
			Assert.True(shows(utilities + "StageOne/Text"));
			Assert.True(shows(utilities + "StageTwo/MoreButton"));
			int done = 0;
			page.getWidgetByName("Steps").Done += w => done++;
			click(find(utilities + "StageTwo/MoreButton"));
			Assert.True(shows(utilities + "StageTwo/Text"));
			Assert.Equal(1, done);
		}

		[Fact]
		public void ThePatientHistoryShowsTheSickInfantForTheSickAnswerOnly()
		{
			openCasePage("m-history", "Patient history");
			const string history = "CaseStudy/ContentPane/PageGroup.Patient history/";
			click(find(history + "BirthStage/MoreButton"));
			click(find(history + "SickStage/MoreButton"));
			Assert.True(shows(history + "SickStage/BlueBaby"));

			click(find(history + "BirthStage/BirthAnswer"));
			Assert.False(shows(history + "SickStage/BlueBaby"));
			click(find(history + "SickStage/SickAnswer"));
			Assert.True(shows(history + "SickStage/BlueBaby"));
		}
		[Fact]
		public void APopUpShownOnceStaysHiddenAndHideConditionsWaitForItToShowWhenTold()
		{
			mgr = TestScene.Open();
			const string layouts = "BookEditor/Resources/Layouts/Widgets/PopupWidget/";
			PopUpWidget_v2 v2 = new PopUpWidget_v2();
			v2.LayoutPath = layouts + "PopupWidget_v2.xml";
			v2.DismissOnlyIfVisible = true;
			v2.start();
			Assert.False(v2.TopWindow.Show);
			v2.HideConditions.Event.fire(v2.HideConditions);
			Assert.False(v2.shown);
			v2.ShowConditions.Event.fire(v2.ShowConditions);
			Assert.True(v2.TopWindow.Show);
			v2.HideConditions.Event.fire(v2.HideConditions);
			Assert.False(v2.TopWindow.Show);
			Assert.True(v2.isDone);
			v2.ShowConditions.Event.fire(v2.ShowConditions);
			Assert.False(v2.TopWindow.Show);

			// Without DismissOnlyIfVisible, HidePreventsShow lets a hide before any show keep it away.
			PopUpWidget_v2 prevented = new PopUpWidget_v2();
			prevented.LayoutPath = layouts + "PopupWidget_v2.xml";
			prevented.HidePreventsShow = true;
			prevented.start();
			prevented.HideConditions.Event.fire(prevented.HideConditions);
			prevented.ShowConditions.Event.fire(prevented.ShowConditions);
			Assert.False(prevented.TopWindow.Show);

			// The first pop-up is shown once by default too; a saved showing one starts open.
			PopUpWidget v1 = new PopUpWidget();
			v1.LayoutPath = layouts + "PopupWidget.xml";
			v1.isShowing = true;
			v1.TopWindow.Parent = mgr.getTopWindow();
			v1.start();
			Assert.True(v1.TopWindow.Show);
			v1.Hide();
			EngineHost.Step(30);
			Assert.False(v1.TopWindow.Show);
			v1.Show();
			EngineHost.Step(30);
			Assert.False(v1.TopWindow.Show);
		}
	}
}
