/*
 * Drives the shell through full program runs. Each run starts in startProgram, which closes any
 * running program, clears static state through newProcess, and starts again on this instance's
 * persistent folder. Calling startProgram again within a test (directly or through signIn) is
 * therefore a second run, and it finds the user folder, sessionInfo.xml and project.xml that the
 * first run left. Dispose ends the run and clears the same static state, so the next test does not
 * inherit the loaded project or the sound manager. sessionOnceTheAttemptHasItsId links the
 * connection's attempt id to the saved session file. Several tests use it to check what the
 * attempt carries.
 */
using System;
using System.IO;
using System.Reflection;
using Castle;
using Castle.Serialization;
using Castle.Utilities;
using CyleTia;
using CyleTia.Configuration;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The shell around the modules, from the program's start as start/ joins it: sign-in, class
	/// and track choice, continue or start over, the cloud-save and bundle views, the menu bar and
	/// background music. Needs the stand-in server on 8123 (.ci/run starts it).
	/// </summary>
	public class ShellJobsTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so this folder is unique to one test.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "ShellJobs_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			End(persistent);
			// newProcess runs after End, so the next test starts with no project and no sound
			// manager.
			newProcess();
		}

		/// <summary>
		/// What a new process starts without: the loaded project and the sound manager.
		/// </summary>
		static void newProcess()
		{
			ResetProject();
			// This uses reflection to set the private static field sMgr to null. GetField returns
			// null when no such field exists, so renaming the field makes this line throw.
			typeof(casSoundManager_Unity).GetField("sMgr", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		/// <summary>
		/// The scene as start/ makes it, run up to the sign-in window; a second call is a second run
		/// of the program on the same persistent folder.
		/// </summary>
		void startProgram()
		{
			// The order matters: close the previous run, reset static state, then start. Starting
			// first would reuse the last run's project and sound manager.
			Close();
			newProcess();
			Start(CyleTia.Module.PlayerType.CaseModule, persistent);
		}

		static void key(KeyCode code)
		{
			EngineHost.PressKey(code);
			// Two frames let the key be handled before the next key or check.
			EngineHost.Step(2);
		}

		/// <summary>
		/// Signs in and waits for the first choice; an attempt the server still holds from an
		/// earlier test is started over unless told to stay on the continue view.
		/// </summary>
		void signIn(string user, string password, string firstView = "TrackSelectionView", bool startOver = true)
		{
			startProgram();
			// As in the other sign-in helper, false becomes null, meaning no start-over answer.
			// The null argument goes to a parameter this class never sets, and firstView is the
			// view to wait for.
			SignIn(user, password, startOver ? true : (bool?)null, null, firstView);
		}

		void chooseFullCase()
		{
			Click("TrackSelectionView/Full CaseButton");
			Click("TrackSelectionView/SubmitButton");
			// Full Case must open on the case's first page.
			Assert.True(WaitFor(() => page() == "Meet the patient"));
		}

		string page()
		{
			return PageIn("CaseStudy/ContentPane");
		}

		/// <summary>
		/// Sable.castleConnection is read again on every access, so after a second run this
		/// property refers to the new connection.
		/// </summary>
		cmWebConnection_SableAPI_v2 connection { get { return (cmWebConnection_SableAPI_v2)Sable.castleConnection; } }

		string userFolder(string user)
		{
			return Path.Combine(persistent, ProjectController.ResourceProject.sable_game_name, user);
		}

		cmSessionInfo sessionOnceTheAttemptHasItsId(string user)
		{
			// First wait for the server's integer id, then keep re-reading sessionInfo.xml until
			// its attempt matches that id. A read that yields null fails the check, and WaitFor
			// tries again. The assignment inside the lambda keeps the last file read so that it
			// can be returned.
			Assert.True(WaitFor(() => int.TryParse(connection.AssignmentID, out _)));
			cmSessionInfo session = null;
			Assert.True(WaitFor(() => (session = cauSerializer.deserializeFromFile<cmSessionInfo>(Path.Combine(userFolder(user), "sessionInfo.xml"))) != null
				&& session.assignment_attempt == connection.AssignmentID));
			return session;
		}

		[Fact]
		public void AnEmptyUserNameIsRefusedOnTheFormAndALaterSignInGoesOnAndForgotPasswordOpensItsPage()
		{
			startProgram();
			// Printed captures the program's output around the click. The register button must
			// open the forgot-password URL.
			Assert.Contains("OpenURL: " + connection.ForgotPasswordURL, Printed(() => Click("Login/SableAccount/RegisterButton")));

			TypeSignIn(string.Empty, "student1");
			cuiLabel message = (cuiLabel)Find("Login/SableAccount/LocalAccountMessage");
			// An empty user name gets "User not found" and keeps the sign-in window up.
			Assert.True(WaitFor(() => message.Value == "User not found"));
			Assert.True(Shows("Login"));

			// The same form, filled in correctly, goes on to the track view or the continue view.
			TypeSignIn("student@example.com", "student1");
			Assert.True(WaitFor(() => Shows("TrackSelectionView") || Shows("ContinueCaseView")));
			Assert.False(Shows("Login"));
		}

		[Fact]
		public void AStudentInTwoClassesPicksOneAndItsIdIsTheCourseSectionOfTheAttempt()
		{
			signIn("pat@example.com", "pat2", "SelectionView");
			// Each class button is named after the class with "Button" appended.
			Assert.Equal("Chemistry A", ((cuiButton)Find("SelectionView/ButtonGroup/Chemistry AButton")).Value);
			Assert.Equal("Chemistry B", ((cuiButton)Find("SelectionView/ButtonGroup/Chemistry BButton")).Value);

			Click("SelectionView/Chemistry BButton");
			Click("SelectionView/SubmitButton");
			Assert.True(Shows("TrackSelectionView/BackButton"));
			Click("TrackSelectionView/BackButton");
			Assert.True(Shows("SelectionView"));
			Assert.False(Shows("TrackSelectionView"));
			// The form is submitted again without a new click, so the Chemistry B choice survives
			// the round trip through Back.
			Click("SelectionView/SubmitButton");
			chooseFullCase();

			// Both the saved session and the live connection must carry "202" as the course
			// section of the attempt.
			Assert.Equal("202", sessionOnceTheAttemptHasItsId("pat@example.com").course_section_id);
			Assert.Equal("202", connection.CourseSectionID);
		}

		[Fact]
		public void TheTrackViewListsTheVisibleGroupsAndTheChosenGroupsRubricAndTrackGoWithTheAttempt()
		{
			signIn("student@example.com", "student1");
			cuiWindow group = Find("TrackSelectionView/TrackButtonGroup");
			// Only two groups are listed, in this order.
			Assert.Equal(new[] { "Full CaseButton", "Short CaseButton" }, group.SubWindows.ConvertAll(w => w.Name).ToArray());
			// A pair for a module type that takes no track leaves the case's track as it is.
			EditorProjectController.CurrentProject.TrackGroups.Find(g => g.Name == "Short Case").TrackPairs.Add(new TrackPair { TrackUID = "track-full", ModuleName = "PeriodicTable" });

			key(KeyCode.RightArrow);
			key(KeyCode.RightArrow);
			key(KeyCode.RightArrow);
			key(KeyCode.LeftArrow);
			// The arrow keys move the track choice and Return submits it. The checks below show
			// which group the attempt got.
			key(KeyCode.Return);

			Assert.True(WaitFor(() => page() == "Meet the patient"));
			Click("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/SectionRadioGroup/PresentationSection");
			// A height above zero means the Diagnosis entry is laid out under Presentation.
			Assert.True(Find("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/SectionRadioGroup/PresentationEntries/DiagnosisEntryButton").Size.y > 0);
			Assert.Equal("2", sessionOnceTheAttemptHasItsId("student@example.com").rubric_version_id);
			Click("CaseStudy/NextButton");
			// One Next goes from the first page straight to Diagnosis, skipping History, so the
			// chosen track orders the pages.
			Assert.Equal("Diagnosis", page());
		}

		[Fact]
		public void StartOverAsksTwiceThenClearsTheUserFolderAndOpensTheFirstPageOnANewAttempt()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();
			string firstAttempt = sessionOnceTheAttemptHasItsId("student@example.com").assignment_attempt;
			Click("CaseStudy/NextButton");
			Assert.Equal("History", page());

			// Keeping the continue view lets the second run's Start Over buttons be exercised.
			signIn("student@example.com", "student1", startOver: false);
			Assert.True(Shows("ContinueCaseView"));
			string marker = Path.Combine(userFolder("student@example.com"), "marker.xml");
			// A marker file shows whether the user folder is cleared and when.
			File.WriteAllText(marker, "<marker/>");
			Click("ContinueCaseView/StartOverFirstButton");
			Assert.True(Shows("ContinueCaseView/StartOverButton"));
			// The first click only asks again; nothing is deleted yet.
			Assert.True(File.Exists(marker));
			Click("ContinueCaseView/StartOverButton");
			Assert.True(WaitFor(() => Shows("TrackSelectionView")));
			chooseFullCase();

			// The folder is cleared once the new attempt starts, and the new attempt gets a
			// different id.
			Assert.False(File.Exists(marker));
			Assert.NotEqual(firstAttempt, sessionOnceTheAttemptHasItsId("student@example.com").assignment_attempt);
		}

		[Fact]
		public void TheCloudSaveViewShowsWhileTheSavedAttemptsComeBackAndTheBundleViewWithNoBundlesReportsLoaded()
		{
			startProgram();
			// The bundle view shows at start, and with no bundles the controller already reports
			// them loaded.
			Assert.True(Shows("AssetBundleView"));
			Assert.True(Shell.AssetBundleController.BundlesAreLoaded);

			TypeSignIn("student@example.com", "student1");
			bool cloudViewShown = false;
			// The |= keeps cloudViewShown true once the cloud view has been seen. The wait
			// therefore ends only when that view has shown at least once and a next view is up.
			Assert.True(WaitFor(() => (cloudViewShown |= Shows("CloudSavingView")) && (Shows("TrackSelectionView") || Shows("ContinueCaseView"))));
			Assert.False(Shows("CloudSavingView"));
			Assert.False(Shows("AssetBundleView"));
		}

		[Fact]
		public void TheMenuBarShowsTheLearnerAndItsVolumesSetTheSoundChannelsAndComeBackOnTheNextRun()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();
			Assert.Equal("student@example.com", ((cuiLabel)Find("SimpleMenuBar/UserName")).Value);
			Assert.Equal("Student", ((cuiLabel)Find("SimpleMenuBar/CaseRole")).Value);
			Assert.Equal("v1.0", ((cuiLabel)Find("SimpleMenuBar/VersionLabel")).Value);
			// The status label must have moved on from its "..." placeholder.
			Assert.NotEqual("...", ((cuiLabel)Find("SimpleMenuBar/StatusLabel")).Value);

			Click("SimpleMenuBar/OptionsButton");
			Assert.True(Shows("SimpleMenuBar/OptionsBG"));
			Click("SimpleMenuBar/musicVolumeLevelRadioTable5");
			Click("SimpleMenuBar/sfxVolumeLevelRadioTable1");
			casSoundManager sound = casSoundManager_Unity.getSoundManager();
			// Radio entry n sets the volume to n/6: entry 5 gives about 0.833 for music and entry
			// 1 gives about 0.167 for sound effects, compared to three decimal places.
			Assert.Equal(5 / 6f, sound.getTypeVolume("MUSIC"), 3);
			Assert.Equal(1 / 6f, sound.getTypeVolume("SFX"), 3);
			Assert.Equal(5 / 6f, Shell.project.getConfig<AudioConfiguration>().MusicVolume, 3);
			// The next page's save keeps the project with its audio configuration.
			Click("CaseStudy/NextButton");
			// 1/6 is about 0.1667, so the saved project.xml must contain "<SFXVolume>0.16".
			Assert.True(WaitFor(() => File.ReadAllText(Path.Combine(userFolder("student@example.com"), "project.xml")).Contains("<SFXVolume>0.16")));

			signIn("student@example.com", "student1", startOver: false);
			Click("ContinueCaseView/ContinueButton");
			Assert.True(WaitFor(() => page() == "History"));
			// The sound manager is fetched again because newProcess cleared the one held before.
			sound = casSoundManager_Unity.getSoundManager();
			Assert.Equal(5 / 6f, sound.getTypeVolume("MUSIC"), 3);
			Assert.Equal(1 / 6f, sound.getTypeVolume("SFX"), 3);
			// The second run also restores the volume choice in the options window.
			Assert.Equal(cuiButton.ButtonState.Depressed, ((cuiRadioButton)Find("SimpleMenuBar/musicVolumeLevelRadioTable5")).State);
		}

		[Fact]
		public void TheSyncTutorialHidesOnDismissAndOnTheStatusButtonWhoseStatusPopupShows()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();
			// It shows once the first page is done (five seconds), whose save then syncs.
			Assert.True(WaitFor(() => Shows("Popup_SyncTutorial.cuiWindow")));
			Click("Popup_SyncTutorial.cuiWindow/Dismiss.cuiButton");
			Assert.True(WaitFor(() => !Shows("Popup_SyncTutorial.cuiWindow")));
			SyncSave();

			// Signing in with the default start-over begins a new attempt, and the tutorial shows
			// again.
			signIn("student@example.com", "student1");
			chooseFullCase();
			Assert.True(WaitFor(() => Shows("Popup_SyncTutorial.cuiWindow")));
			// The status button also hides the tutorial.
			Click("SimpleMenuBar/StatusButton");
			Assert.True(WaitFor(() => !Shows("Popup_SyncTutorial.cuiWindow")));
			SyncSave();

			// A continued attempt's sync leaves a description, which the status button shows.
			signIn("student@example.com", "student1", startOver: false);
			// After continuing an attempt, the sync leaves a non-empty description.
			Assert.True(WaitFor(() => Shell.menuBar.Status_Description != string.Empty));
			// The description stays hidden until the status button is clicked.
			Assert.False(Shows("SimpleMenuBar/StatusDescription"));
			Click("SimpleMenuBar/StatusButton");
			Assert.True(WaitFor(() => Shows("SimpleMenuBar/StatusDescription")));
			Assert.Equal(Shell.menuBar.Status_Description, ((cuiLabel)Find("SimpleMenuBar/StatusDescription/[Required]Comment")).Value);
		}

		[Fact]
		public void BackgroundMusicPlaysTheProjectsTopMusicOnTheMusicChannelAtItsVolume()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();

			// peek returns the top background music.
			casSound_Unity music = (casSound_Unity)BackgroundMusicController.peek().Sound;
			Assert.Equal("MUSIC", music.SoundType);
			Assert.Equal(dtManager.getDTManager().getText("BackgroundMusic", false).Value, music.FilePath);
			Assert.True(music.Source.isPlaying);
			Assert.True(music.Source.loop);
			// Assert.Same requires the clip to be the very object the resource pool holds for that
			// path, not just an equal one.
			Assert.Same(caResourcePool.withdraw<AudioClip>(music.FilePath), music.Source.clip);
			Assert.Equal(casSoundManager_Unity.getSoundManager().getTypeVolume("MUSIC"), music.Source.volume);
			// The playing volume must match both the music channel and the project's audio
			// configuration.
			Assert.Equal(Shell.project.getConfig<AudioConfiguration>().MusicVolume, music.Source.volume);

			Click("SimpleMenuBar/OptionsButton");
			Click("SimpleMenuBar/musicVolumeLevelRadioTable2");
			// Entry 2 gives 2/6, about 0.333, and the music that is already playing follows the
			// change.
			Assert.Equal(2 / 6f, music.Source.volume, 3);
		}
	}
}
