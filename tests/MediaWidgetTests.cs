/*
 * Drives a started program through the case's media pages and checks its pop-ups, flipbook and
 * animation players and utility widgets by their window paths. Each test opens its page through
 * openCasePage, which starts the case in this instance's temporary folder, waits for the
 * controller and the first page group, then opens the page by uid and name. Paths are a per-page
 * prefix constant plus child names. Clicks go through Click, and results are checked at once with
 * Shows or polled with WaitFor. The last test builds pop-up widgets directly in a test scene
 * instead of through a page.
 */
using System;
using System.IO;
using System.Reflection;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using Page = CyleTia.Page;
using CyleTia.Widgets;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// Pop-ups, players and utility widgets on the case's "Media" pages (m-*), started as start/
	/// starts the program.
	/// </summary>
	public class MediaWidgetTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test gets its own folder. The GUID's
		/// "N" format gives 32 hex digits with no hyphens.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "MediaWidgets_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// End is given the same folder that openCasePage passed to StartCase.
			End(persistent);
		}

		/// <summary>
		/// Signs in to the case and has its controller open a page, as a case:// link does.
		/// </summary>
		Page openCasePage(string uid, string name)
		{
			StartCase(persistent);
			// The test fails here if WaitFor returns false: either the controller never listed a
			// page or the "Meet the patient" group never appeared in the window tree.
			Assert.True(WaitFor(() => CaseStudyController.inst.Count > 0 && Find("CaseStudy/ContentPane/PageGroup.Meet the patient") != null));
			return OpenCasePage(uid, name);
		}

		/// <summary>
		/// The trailing slash lets child names be appended directly, e.g. popups + "PopUp/Message".
		/// </summary>
		const string popups = "CaseStudy/ContentPane/PageGroup.Pop-ups/";

		/// <summary>
		/// Clicks the pop-ups page's windows in turn, then lets the pop-ups run 30 frames.
		/// </summary>
		static void clickPopUps(params string[] paths)
		{
			foreach (string path in paths)
				Click(popups + path);
			// All clicks happen before any stepping, so the caller's asserts see the state after
			// the whole sequence, not after each click.
			EngineHost.Step(30);
		}

		[Fact]
		public void PopUpsShowAndHideFromThePageButtonsAndTheNoteDismissesItself()
		{
			Page page = openCasePage("m-popups", "Pop-ups");
			Assert.False(Shows(popups + "PopUp"));
			Assert.False(Shows(popups + "PopUpV2"));
			Assert.False(Shows(popups + "Note"));

			clickPopUps("Page/ShowButton", "Page/ShowV2Button", "Page/ShowNoteButton");
			Assert.True(Shows(popups + "PopUp/Message"));
			Assert.True(Shows(popups + "PopUpV2/Message"));
			Assert.True(Shows(popups + "Note/Button"));
			// Checks the widget's own isShowing flag as well as the window's visibility.
			Assert.True(page.getWidgetByName<PopUpWidget_v2>("PopUpV2").isShowing);

			int dismissed = 0;
			// The handler is attached after showing and before hiding, so the count covers only
			// the Note's own button. One click must give exactly one event.
			page.getWidgetByName<DismissablePopUpWidget>("Note").OnDismissed += w => dismissed++;
			clickPopUps("Page/HideButton", "Page/HideV2Button", "Note/Button");
			Assert.False(Shows(popups + "PopUp"));
			Assert.False(Shows(popups + "PopUpV2"));
			Assert.False(Shows(popups + "Note"));
			Assert.Equal(1, dismissed);
		}
		const string players = "CaseStudy/ContentPane/PageGroup.Players/";

		[Fact]
		public void PlayersPlayPauseStopAndReplayTheirFlipbooksAndAKeyFrameHoldsItsPlayer()
		{
			openCasePage("m-players", "Players");
			cuiImageSequenceWindow flipbook = (cuiImageSequenceWindow)Find(players + "Player/Flipbook");
			Click(players + "Player/PlayButton");
			// Each state is polled in turn: play, then pause, then stop on the same flipbook.
			Assert.True(WaitFor(() => flipbook.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING));
			Click(players + "Player/PauseButton");
			Assert.True(WaitFor(() => flipbook.State == cuiAnimatedTexturedWindow.AnimationState.PAUSED));
			Click(players + "Player/StopButton");
			Assert.True(WaitFor(() => flipbook.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED));

			// The keyed player holds its flipbook for the key frame's half second, then plays on.
			cuiImageSequenceWindow keyed = (cuiImageSequenceWindow)Find(players + "KeyedPlayer/Flipbook");
			Assert.True(Shows(players + "KeyedPlayer"));
			// Before any click, the keyed player's flipbook is stopped even though the player is
			// visible.
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, keyed.State);
			Click(players + "KeyedPlayer/PlayButton");
			// The two waits run in order: PAUSED must be seen first (the key-frame hold), then
			// PLAYING.
			Assert.True(WaitFor(() => keyed.State == cuiAnimatedTexturedWindow.AnimationState.PAUSED));
			Assert.True(WaitFor(() => keyed.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING));

			// Play gives way to replay once the flipbook has run to its end.
			cuiImageSequenceWindow replayed = (cuiImageSequenceWindow)Find(players + "PlayReplay/Flipbook");
			Assert.True(Shows(players + "PlayReplay/PlayButton"));
			Assert.False(Shows(players + "PlayReplay/ReplayButton"));
			Click(players + "PlayReplay/PlayButton");
			// The replay button only appears after the flipbook reaches its end, so it is polled
			// rather than checked right after the click.
			Assert.True(WaitFor(() => Shows(players + "PlayReplay/ReplayButton")));
			Assert.False(Shows(players + "PlayReplay/PlayButton"));
			Click(players + "PlayReplay/ReplayButton");
			Assert.True(WaitFor(() => replayed.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING));
		}
		/// <summary>
		/// The window must be a cuiAnimatedGameObjectWindow, or the cast throws. It counts as
		/// playing only when the window state is PLAYING and the Unity Animation component reports
		/// that named clip playing.
		/// </summary>
		static bool playing(cuiWindow heart, string clip)
		{
			cuiAnimatedGameObjectWindow w = (cuiAnimatedGameObjectWindow)heart;
			return w.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING && w.UnityGameObject.GetComponent<Animation>().IsPlaying(clip);
		}

		[Fact]
		public void PlayerV2PlaysItsPrefabsFirstClipUntilTheClipEnds()
		{
			openCasePage("m-players", "Players");
			cuiAnimatedGameObjectWindow heart = (cuiAnimatedGameObjectWindow)Find(players + "PlayerV2/Heart");
			// The clips are listed in order, and play starts with the first, "Fill".
			Assert.Equal(new[] { "Fill", "Pump" }, heart.Animations);
			Assert.Equal(cuiAnimatedTexturedWindow.AnimationState.STOPPED, heart.State);
			Click(players + "PlayerV2/PlayButton");
			Assert.True(WaitFor(() => playing(heart, "Fill")));
			Assert.True(WaitFor(() => heart.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED));
			// Once the clip ends, the Unity Animation must have stopped as well, not just the
			// window state.
			Assert.False(heart.UnityGameObject.GetComponent<Animation>().isPlaying);
		}

		[Fact]
		public void PlayReplayV2PlaysReplaysAndStepsThroughItsClipsAndResetShowsPlayAgain()
		{
			openCasePage("m-players", "Players");
			const string v2 = players + "PlayReplayV2/";
			cuiWindow heart = Find(v2 + "Heart");
			Assert.False(Shows(v2 + "ReplayButton"));
			Click(v2 + "PlayButton");
			// No wait here: the clip must already be playing right after the click.
			Assert.True(playing(heart, "Fill"));
			Assert.True(Shows(v2 + "ReplayButton"));
			Assert.False(Shows(v2 + "PlayButton"));

			Click(v2 + "NextButton");
			Assert.True(playing(heart, "Pump"));
			// Waits for "Pump" to finish, so Replay restarts a finished clip.
			Assert.True(WaitFor(() => !playing(heart, "Pump")));
			Click(v2 + "ReplayButton");
			Assert.True(playing(heart, "Pump"));
			Click(v2 + "PrevButton");
			Assert.True(playing(heart, "Fill"));

			Click(v2 + "NextButton");
			// Reset from the second clip must bring back the Play button, and the next Play starts
			// again at "Fill".
			Click(v2 + "ResetButton");
			Assert.True(Shows(v2 + "PlayButton"));
			Assert.False(Shows(v2 + "ReplayButton"));
			Click(v2 + "PlayButton");
			Assert.True(playing(heart, "Fill"));
		}
		const string utilities = "CaseStudy/ContentPane/PageGroup.Utilities/";

		[Fact]
		public void AnimationClickMorePlaysEachDoneStagesClipAndAStageReplaysItsOwn()
		{
			openCasePage("m-utility", "Utilities");
			cuiWindow heart = Find(utilities + "Heart");
			Click(utilities + "StageOne/MoreButton");
			// Each stage's More plays its own clip: stage one plays "Fill", stage two plays
			// "Pump", and stage one's Replay goes back to "Fill".
			Assert.True(playing(heart, "Fill"));
			Click(utilities + "StageTwo/MoreButton");
			Assert.True(playing(heart, "Pump"));
			Click(utilities + "StageOne/ReplayButton");
			Assert.True(playing(heart, "Fill"));
		}

		[Fact]
		public void TheUtilitiesPageRunsItsClocksFillsItsTableAndStepsThroughItsStages()
		{
			Page page = openCasePage("m-utility", "Utilities");

			// Clocks tick ten times a second from their start times: the alarm rings at 08:00:03 and
			// the timer runs out after three ticks, each showing its pop-up.
			Assert.True(WaitFor(() => Shows(utilities + "Alarm/Message") && Shows(utilities + "TimeUp/Message")));
			// Reads the private currentTime field by reflection. If the field is renamed, GetField
			// returns null and GetValue throws.
			FieldInfo now = typeof(Clock_UtilityWidget).GetField("currentTime", BindingFlags.NonPublic | BindingFlags.Instance);
			Clock24TimeStamp clock = (Clock24TimeStamp)now.GetValue(page.getWidgetByName("Clock"));
			Assert.Equal(8, clock.Hour);
			// Uses >= because the clock may tick past 08:00:03 before WaitFor returns.
			Assert.True(clock.Second >= 3);

			Assert.Equal("Sodium", ((cuiLabel)Find(utilities + "Table/Cell00/Text")).Value);
			Assert.Equal("4.1", ((cuiLabel)Find(utilities + "Table/Cell11/Text")).Value);
			// The cell's text label takes its cell's size.
			Assert.Equal(Find(utilities + "Table/Cell11").Size, Find(utilities + "Table/Cell11/Text").Size);
			Assert.True(Shows(utilities + "Notes/Note"));

			Assert.False(Shows(utilities + "StageOne/Text"));
			Assert.False(Shows(utilities + "StageTwo"));
			Click(utilities + "StageOne/MoreButton");
			Assert.True(Shows(utilities + "StageOne/Text"));
			Assert.True(Shows(utilities + "StageTwo/MoreButton"));
			int done = 0, stageDone = 0;
			// Both handlers are attached before the second click, so each count covers only the
			// last stage. Stages[1] is the second stage.
			page.getWidgetByName("Steps").Done += w => done++;
			((ClickMoreWidget)page.getWidgetByName("Steps")).Stages[1].DoneEvent += s => stageDone++;
			Click(utilities + "StageTwo/MoreButton");
			Assert.True(Shows(utilities + "StageTwo/Text"));
			Assert.Equal(1, done);
			Assert.Equal(1, stageDone);
		}

		[Fact]
		public void ThePatientHistoryShowsTheSickInfantForTheSickAnswerOnly()
		{
			openCasePage("m-history", "Patient history");
			const string history = "CaseStudy/ContentPane/PageGroup.Patient history/";
			Click(history + "BirthStage/MoreButton");
			Click(history + "SickStage/MoreButton");
			// Both stages must be opened before the sick stage's image can show. Then answering
			// "birth" hides it and answering "sick" shows it again.
			Assert.True(Shows(history + "SickStage/BlueBaby"));

			Click(history + "BirthStage/BirthAnswer");
			Assert.False(Shows(history + "SickStage/BlueBaby"));
			Click(history + "SickStage/SickAnswer");
			Assert.True(Shows(history + "SickStage/BlueBaby"));
		}
		[Fact]
		public void APopUpShownOnceStaysHiddenAndHideConditionsWaitForItToShowWhenTold()
		{
			// These widgets are built directly under the test scene's window manager rather than
			// on a case page.
			cuiWindowManagerMulti_Unity3DOrtho mgr = TestScene.Open();
			const string layouts = "BookEditor/Resources/Layouts/Widgets/PopupWidget/";
			PopUpWidget_v2 v2 = new PopUpWidget_v2();
			v2.LayoutPath = layouts + "PopupWidget_v2.xml";
			// With DismissOnlyIfVisible, a hide fired before any show is ignored (shown stays
			// false), and a later show still opens it.
			v2.DismissOnlyIfVisible = true;
			v2.start();
			Assert.False(v2.TopWindow.Show);
			// Conditions are fired by hand, with each condition passed to its own event.
			v2.HideConditions.Event.fire(v2.HideConditions);
			Assert.False(v2.shown);
			v2.ShowConditions.Event.fire(v2.ShowConditions);
			Assert.True(v2.TopWindow.Show);
			v2.HideConditions.Event.fire(v2.HideConditions);
			Assert.False(v2.TopWindow.Show);
			// After one show and one hide the widget is done, so the next show doesn't reopen it.
			Assert.True(v2.isDone);
			v2.ShowConditions.Event.fire(v2.ShowConditions);
			Assert.False(v2.TopWindow.Show);

			// Without DismissOnlyIfVisible, HidePreventsShow lets a hide before any show keep it away.
			PopUpWidget_v2 prevented = new PopUpWidget_v2();
			prevented.LayoutPath = layouts + "PopupWidget_v2.xml";
			// With HidePreventsShow, a hide that comes first keeps the later show from opening it.
			prevented.HidePreventsShow = true;
			prevented.start();
			prevented.HideConditions.Event.fire(prevented.HideConditions);
			prevented.ShowConditions.Event.fire(prevented.ShowConditions);
			Assert.False(prevented.TopWindow.Show);

			// The first pop-up is shown once by default too; a saved showing one starts open.
			PopUpWidget v1 = new PopUpWidget();
			v1.LayoutPath = layouts + "PopupWidget.xml";
			// isShowing is set and the parent attached before start, so the pop-up opens as soon
			// as it starts.
			v1.isShowing = true;
			v1.TopWindow.Parent = mgr.getTopWindow();
			v1.start();
			Assert.True(v1.TopWindow.Show);
			v1.Hide();
			// The 30 frames let the hide take effect. After the later Show and 30 more frames, it
			// still stays hidden.
			EngineHost.Step(30);
			Assert.False(v1.TopWindow.Show);
			v1.Show();
			EngineHost.Step(30);
			Assert.False(v1.TopWindow.Show);
		}
	}
}
