using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using Castle.Utilities;
using CyleTia;
using CyleTia.Configuration;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The shell around the modules, from the program's start as start/ joins it: sign-in, class
	/// and track choice, continue or start over, the cloud-save and bundle views, the menu bar and
	/// background music. Needs the stand-in server on 8123 (.ci/run starts it).
	/// </summary>
	public class ShellJobsTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "ShellJobs_" + Guid.NewGuid().ToString("N"));
		cuiWindowManagerMulti_Unity3DOrtho mgr;
		CastleSetup sable;
		CyviNia shell;

		public void Dispose()
		{
			closeConnection();
			try { Directory.Delete(persistent, true); } catch (IOException) { }
			newProcess();
		}

		/// <summary>
		/// What a new process starts without: the loaded project and the sound manager.
		/// </summary>
		static void newProcess()
		{
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
			typeof(casSoundManager_Unity).GetField("sMgr", hidden).SetValue(null, null);
		}

		void closeConnection()
		{
			if (sable != null && sable.castleConnection != null)
				sable.castleConnection.close();
		}

		/// <summary>
		/// The scene as start/ makes it, run up to the sign-in window; a second call is a second run
		/// of the program on the same persistent folder.
		/// </summary>
		void startProgram()
		{
			closeConnection();
			newProcess();
			mgr = TestScene.Open();
			EngineHost.PersistentDataPath = persistent;
			SimClickable.OnSimActionEvent = new Castle.Generics.ObservableEvent<string>();
			sable = mgr.gameObject.AddComponent<CastleSetup>();
			shell = mgr.gameObject.AddComponent<CyviNia>();
			shell.mgr = mgr;
			shell.sable = sable;
			shell.RunType = CyleTia.Module.PlayerType.CaseModule;
			EngineHost.Step(40);
		}

		cuiWindow find(string path)
		{
			cuiWindow w = mgr.getTopWindow();
			foreach (string name in path.Split('/'))
				w = w == null ? null : w.getWindowByName(name);
			return w;
		}

		bool shows(string path)
		{
			cuiWindow w = find(path);
			return w != null && w.WindowShow;
		}

		void click(string path)
		{
			cuiWindow w = find(path);
			Vector2i centre = w.ScreenPos + w.Size / 2;
			EngineHost.SetMousePosition(centre.x, Screen.height - centre.y);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step(2);
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step();
		}

		static void key(KeyCode code)
		{
			EngineHost.PressKey(code);
			EngineHost.Step(2);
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

		void typeSignIn(string user, string password)
		{
			click("Login/SableAccount/User/UserField");
			type(user);
			key(KeyCode.Tab);
			type(password);
			key(KeyCode.Return);
		}

		/// <summary>
		/// Signs in and waits for the first choice; an attempt the server still holds from an
		/// earlier test is started over unless told to stay on the continue view.
		/// </summary>
		void signIn(string user, string password, string firstView = "TrackSelectionView", bool startOver = true)
		{
			startProgram();
			typeSignIn(user, password);
			Assert.True(waitFor(() => shows(firstView) || shows("ContinueCaseView")));
			if (startOver && shows("ContinueCaseView"))
			{
				click("ContinueCaseView/StartOverFirstButton");
				click("ContinueCaseView/StartOverButton");
				Assert.True(waitFor(() => shows(firstView)));
			}
		}

		void chooseFullCase()
		{
			click("TrackSelectionView/Full CaseButton");
			click("TrackSelectionView/SubmitButton");
			Assert.True(waitFor(() => page() == "Meet the patient"));
		}

		string page()
		{
			cuiWindow pane = find("CaseStudy/ContentPane");
			cuiWindow w = pane == null ? null : pane.SubWindows.Find(sub => sub.Name.StartsWith("PageGroup."));
			return w == null ? null : w.Name.Substring("PageGroup.".Length);
		}

		cmWebConnection_SableAPI_v2 connection { get { return (cmWebConnection_SableAPI_v2)sable.castleConnection; } }

		string userFolder(string user)
		{
			return Path.Combine(persistent, ProjectController.ResourceProject.sable_game_name, user);
		}

		cmSessionInfo sessionOnceTheAttemptHasItsId(string user)
		{
			Assert.True(waitFor(() => int.TryParse(connection.AssignmentID, out _)));
			cmSessionInfo session = null;
			Assert.True(waitFor(() => (session = cauSerializer.deserializeFromFile<cmSessionInfo>(Path.Combine(userFolder(user), "sessionInfo.xml"))) != null
				&& session.assignment_attempt == connection.AssignmentID));
			return session;
		}

		[Fact]
		public void AnEmptyUserNameIsRefusedOnTheFormAndALaterSignInGoesOnAndForgotPasswordOpensItsPage()
		{
			startProgram();
			TextWriter console = Console.Out;
			StringWriter printed = new StringWriter();
			Console.SetOut(printed);
			try { click("Login/SableAccount/RegisterButton"); }
			finally { Console.SetOut(console); }
			Assert.Contains("OpenURL: " + connection.ForgotPasswordURL, printed.ToString());

			typeSignIn(string.Empty, "student1");
			cuiLabel message = (cuiLabel)find("Login/SableAccount/LocalAccountMessage");
			Assert.True(waitFor(() => message.Value == "User not found"));
			Assert.True(shows("Login"));

			typeSignIn("student@example.com", "student1");
			Assert.True(waitFor(() => shows("TrackSelectionView") || shows("ContinueCaseView")));
			Assert.False(shows("Login"));
		}

		[Fact]
		public void AStudentInTwoClassesPicksOneAndItsIdIsTheCourseSectionOfTheAttempt()
		{
			signIn("pat@example.com", "pat2", "SelectionView");
			Assert.Equal("Chemistry A", ((cuiButton)find("SelectionView/ButtonGroup/Chemistry AButton")).Value);
			Assert.Equal("Chemistry B", ((cuiButton)find("SelectionView/ButtonGroup/Chemistry BButton")).Value);

			click("SelectionView/Chemistry BButton");
			click("SelectionView/SubmitButton");
			Assert.True(shows("TrackSelectionView/BackButton"));
			click("TrackSelectionView/BackButton");
			Assert.True(shows("SelectionView"));
			Assert.False(shows("TrackSelectionView"));
			click("SelectionView/SubmitButton");
			chooseFullCase();

			Assert.Equal("202", sessionOnceTheAttemptHasItsId("pat@example.com").course_section_id);
			Assert.Equal("202", connection.CourseSectionID);
		}

		[Fact]
		public void TheTrackViewListsTheVisibleGroupsAndTheChosenGroupsRubricAndTrackGoWithTheAttempt()
		{
			signIn("student@example.com", "student1");
			cuiWindow group = find("TrackSelectionView/TrackButtonGroup");
			Assert.Equal(new[] { "Full CaseButton", "Short CaseButton" }, group.SubWindows.ConvertAll(w => w.Name).ToArray());

			key(KeyCode.RightArrow);
			key(KeyCode.RightArrow);
			key(KeyCode.RightArrow);
			key(KeyCode.LeftArrow);
			key(KeyCode.Return);

			Assert.True(waitFor(() => page() == "Meet the patient"));
			Assert.Equal("2", sessionOnceTheAttemptHasItsId("student@example.com").rubric_version_id);
			click("CaseStudy/NextButton");
			Assert.Equal("Diagnosis", page());
		}

		[Fact]
		public void StartOverAsksTwiceThenClearsTheUserFolderAndOpensTheFirstPageOnANewAttempt()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();
			string firstAttempt = sessionOnceTheAttemptHasItsId("student@example.com").assignment_attempt;
			click("CaseStudy/NextButton");
			Assert.Equal("History", page());

			signIn("student@example.com", "student1", startOver: false);
			Assert.True(shows("ContinueCaseView"));
			string marker = Path.Combine(userFolder("student@example.com"), "marker.xml");
			File.WriteAllText(marker, "<marker/>");
			click("ContinueCaseView/StartOverFirstButton");
			Assert.True(shows("ContinueCaseView/StartOverButton"));
			Assert.True(File.Exists(marker));
			click("ContinueCaseView/StartOverButton");
			Assert.True(waitFor(() => shows("TrackSelectionView")));
			chooseFullCase();

			Assert.False(File.Exists(marker));
			Assert.NotEqual(firstAttempt, sessionOnceTheAttemptHasItsId("student@example.com").assignment_attempt);
		}

		[Fact]
		public void TheCloudSaveViewShowsWhileTheSavedAttemptsComeBackAndTheBundleViewWithNoBundlesReportsLoaded()
		{
			startProgram();
			Assert.True(shows("AssetBundleView"));
			Assert.True(shell.AssetBundleController.BundlesAreLoaded);

			typeSignIn("student@example.com", "student1");
			bool cloudViewShown = false;
			Assert.True(waitFor(() => (cloudViewShown |= shows("CloudSavingView")) && (shows("TrackSelectionView") || shows("ContinueCaseView"))));
			Assert.False(shows("CloudSavingView"));
			Assert.False(shows("AssetBundleView"));
		}

		[Fact]
		public void TheMenuBarShowsTheLearnerAndItsVolumesSetTheSoundChannelsAndComeBackOnTheNextRun()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();
			Assert.Equal("student@example.com", ((cuiLabel)find("SimpleMenuBar/UserName")).Value);
			Assert.Equal("Student", ((cuiLabel)find("SimpleMenuBar/CaseRole")).Value);
			Assert.Equal("v1.0", ((cuiLabel)find("SimpleMenuBar/VersionLabel")).Value);
			Assert.NotEqual("...", ((cuiLabel)find("SimpleMenuBar/StatusLabel")).Value);

			click("SimpleMenuBar/OptionsButton");
			Assert.True(shows("SimpleMenuBar/OptionsBG"));
			click("SimpleMenuBar/musicVolumeLevelRadioTable5");
			click("SimpleMenuBar/sfxVolumeLevelRadioTable1");
			casSoundManager sound = casSoundManager_Unity.getSoundManager();
			Assert.Equal(5 / 6f, sound.getTypeVolume("MUSIC"), 3);
			Assert.Equal(1 / 6f, sound.getTypeVolume("SFX"), 3);
			Assert.Equal(5 / 6f, shell.project.getConfig<AudioConfiguration>().MusicVolume, 3);
			// The next page's save keeps the project with its audio configuration.
			click("CaseStudy/NextButton");
			Assert.True(waitFor(() => File.ReadAllText(Path.Combine(userFolder("student@example.com"), "project.xml")).Contains("<SFXVolume>0.16")));

			signIn("student@example.com", "student1", startOver: false);
			click("ContinueCaseView/ContinueButton");
			Assert.True(waitFor(() => page() == "History"));
			sound = casSoundManager_Unity.getSoundManager();
			Assert.Equal(5 / 6f, sound.getTypeVolume("MUSIC"), 3);
			Assert.Equal(1 / 6f, sound.getTypeVolume("SFX"), 3);
			Assert.Equal(cuiButton.ButtonState.Depressed, ((cuiRadioButton)find("SimpleMenuBar/musicVolumeLevelRadioTable5")).State);
		}

		[Fact]
		public void TheSyncTutorialHidesOnDismissAndOnTheStatusButtonWhoseStatusPopupShows()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();
			// It shows once the first page is done (a second).
			Assert.True(waitFor(() => shows("Popup_SyncTutorial.cuiWindow")));
			click("Popup_SyncTutorial.cuiWindow/Dismiss.cuiButton");
			Assert.True(waitFor(() => !shows("Popup_SyncTutorial.cuiWindow")));

			signIn("student@example.com", "student1");
			chooseFullCase();
			Assert.True(waitFor(() => shows("Popup_SyncTutorial.cuiWindow")));
			Assert.False(shows("SimpleMenuBar/StatusDescription"));
			Assert.True(waitFor(() => shell.menuBar.Status_Description != string.Empty));
			click("SimpleMenuBar/StatusButton");
			Assert.True(waitFor(() => !shows("Popup_SyncTutorial.cuiWindow")));
			Assert.True(shows("SimpleMenuBar/StatusDescription"));
			Assert.Equal(shell.menuBar.Status_Description, ((cuiLabel)find("SimpleMenuBar/StatusDescription/[Required]Comment")).Value);
		}

		[Fact]
		public void BackgroundMusicPlaysTheProjectsTopMusicOnTheMusicChannelAtItsVolume()
		{
			signIn("student@example.com", "student1");
			chooseFullCase();

			casSound_Unity music = (casSound_Unity)BackgroundMusicController.peek().Sound;
			Assert.Equal("MUSIC", music.SoundType);
			Assert.Equal(dtManager.getDTManager().getText("BackgroundMusic", false).Value, music.FilePath);
			Assert.True(music.Source.isPlaying);
			Assert.True(music.Source.loop);
			Assert.Same(caResourcePool.withdraw<AudioClip>(music.FilePath), music.Source.clip);
			Assert.Equal(casSoundManager_Unity.getSoundManager().getTypeVolume("MUSIC"), music.Source.volume);
			Assert.Equal(shell.project.getConfig<AudioConfiguration>().MusicVolume, music.Source.volume);

			click("SimpleMenuBar/OptionsButton");
			click("SimpleMenuBar/musicVolumeLevelRadioTable2");
			Assert.Equal(2 / 6f, music.Source.volume, 3);
		}
	}
}
