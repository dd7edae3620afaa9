using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ProgramStartTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "ProgramStart_" + Guid.NewGuid().ToString("N"));
		cuiWindowManagerMulti_Unity3DOrtho mgr;
		CastleSetup sable;

		public void Dispose()
		{
			if (sable != null && sable.castleConnection != null)
				sable.castleConnection.close();
			try { Directory.Delete(persistent, true); } catch (IOException) { }
			// The run changed the process-wide project (configs, module models): the next run
			// loads it anew, as a new process would.
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
		}

		/// <summary>
		/// The scene as start/ makes it: the window manager, CastleSetup and CyviNia on one
		/// GameObject, signing in (runAuth), on a fresh engine and fresh process-wide Castle state.
		/// </summary>
		void startProgram(CyleTia.Module.PlayerType runType = CyleTia.Module.PlayerType.GuideModule)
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

		/// <summary>
		/// Signs in as the learner; the stand-in server may hold an attempt from an earlier test,
		/// in which case the learner starts over (two clicks) unless told to continue.
		/// </summary>
		void signIn(CyleTia.Module.PlayerType runType, string module, bool startOver = true)
		{
			startProgram(runType);
			click(find("Login/SableAccount/User/UserField"));
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("student1");
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step();
			Assert.True(waitFor(() => shows("TrackSelectionView") || shows("ContinueCaseView")));
			if (startOver && shows("ContinueCaseView"))
			{
				click(find("ContinueCaseView/StartOverFirstButton"));
				click(find("ContinueCaseView/StartOverButton"));
				Assert.True(waitFor(() => shows("TrackSelectionView")));
			}
			// A new attempt asks for the track group first: the full case.
			if (shows("TrackSelectionView"))
			{
				click(find("TrackSelectionView/Full CaseButton"));
				click(find("TrackSelectionView/SubmitButton"));
			}
			Assert.True(waitFor(() => shows(module) || shows("ContinueCaseView")));
		}

		/// <summary>
		/// The page shown in a view's content area: its page window is "PageGroup.NAME".
		/// </summary>
		string page(string contentArea)
		{
			cuiWindow w = find(contentArea).SubWindows.Find(sub => sub.Name.StartsWith("PageGroup."));
			return w == null ? null : w.Name.Substring("PageGroup.".Length);
		}

		[Fact]
		public void CompressionHelperRoundTripsAFolderIntoAFreshOne()
		{
			string from = Path.Combine(persistent, "user");
			Directory.CreateDirectory(Path.Combine(from, "Modules"));
			File.WriteAllText(Path.Combine(from, "project.xml"), "<Project/>");
			File.WriteAllText(Path.Combine(from, "Modules", "case.xml"), "<Case page=\"2\"/>");
			string archive = Path.Combine(persistent, "up", "user.CompressedSave_7.cecf");
			string to = Path.Combine(persistent, "restored");

			CompressionHelper.CompressDirectory(from, archive);
			CompressionHelper.CompressDirectory(from, archive);
			CompressionHelper.DecompressToDirectory(archive, to);

			Assert.Equal("<Project/>", File.ReadAllText(Path.Combine(to, "project.xml")));
			Assert.Equal("<Case page=\"2\"/>", File.ReadAllText(Path.Combine(to, "Modules", "case.xml")));
		}

		[Fact]
		public void TheProgramStartsThroughCyviNiaToTheSignInWindowUnderTheMenuBar()
		{
			startProgram();

			Assert.True(find("Login").Show);
			Assert.IsAssignableFrom<cuiTextControlDynamic>(find("Login/SableAccount/User/UserField"));
			Assert.IsAssignableFrom<cuiTextControlDynamic>(find("Login/SableAccount/Pass/PassField"));
			Assert.IsAssignableFrom<cuiButton>(find("Login/SableAccount/SubmitButton"));
			Assert.False(find("Loading Screen").Show);
			Assert.Equal("v" + ProjectController.ResourceProject.version, ((cuiLabel)find("SimpleMenuBar/VersionLabel")).Value);
		}

		// Needs the stand-in server on 8123 (.ci/run starts it).
		[Fact]
		public void SigningInAsTheLearnerTypesItMakesTheUserFolderAndGoesOnToANewAttempt()
		{
			startProgram();
			click(find("Login/SableAccount/User/UserField"));
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("student1");
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step();

			string user = Path.Combine(persistent, ProjectController.ResourceProject.sable_game_name, "student@example.com");
			string session = Path.Combine(user, "sessionInfo.xml");
			Assert.True(waitFor(() => shows("TrackSelectionView") || File.Exists(session)));
			if (shows("TrackSelectionView"))
			{
				click(find("TrackSelectionView/Full CaseButton"));
				click(find("TrackSelectionView/SubmitButton"));
			}
			Assert.True(waitFor(() => File.Exists(session)));
			Assert.False(find("Login").Show);
			Assert.Equal("student@example.com", dtManager.getDTManager().getText("User.Name", true).Value);
			Assert.Equal("student@example.com", ((cuiLabel)find("SimpleMenuBar/UserName")).Value);
		}

		[Fact]
		public void AWrongPasswordKeepsTheSignInWindowWithItsMessageAndAnEmptyPassword()
		{
			startProgram();
			click(find("Login/SableAccount/User/UserField"));
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("wrong");
			click(find("Login/SableAccount/SubmitButton"));

			cuiLabel message = (cuiLabel)find("Login/SableAccount/LocalAccountMessage");
			Assert.True(waitFor(() => message.Value.StartsWith("Invalid Username/Password")));
			Assert.True(find("Login").Show);
			Assert.Equal(string.Empty, ((cuiTextControl)find("Login/SableAccount/Pass/PassField")).Value);
		}

		// The module tests need the stand-in server on 8123 (.ci/run starts it).
		[Fact]
		public void TheCaseOpensOnItsFirstPageAndItsNextAndPreviousButtonsMoveThroughIt()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");

			Assert.True(waitFor(() => page("CaseStudy/ContentPane") == "Meet the patient"));
			click(find("CaseStudy/NextButton"));
			Assert.Equal("History", page("CaseStudy/ContentPane"));
			click(find("CaseStudy/NextButton"));
			click(find("CaseStudy/PrevButton"));
			Assert.Equal("History", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void TheGuideRunOpensTheGuideAndItsNextAndPreviousButtonsMoveThroughIt()
		{
			signIn(CyleTia.Module.PlayerType.GuideModule, "Guide");

			Assert.True(waitFor(() => page("Guide/ContentPane/ManualContentParent") == "Welcome"));
			click(find("Guide/NextPage.cuiButton"));
			Assert.Equal("Moving on", page("Guide/ContentPane/ManualContentParent"));
			click(find("Guide/PreviousPage.cuiButton"));
			Assert.Equal("Welcome", page("Guide/ContentPane/ManualContentParent"));
		}

		[Fact]
		public void TheCasesGlossaryTabOpensTheGlossaryOnItsFirstTerm()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			Assert.False(shows("Glossary"));

			click(find("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/GlossaryManualRadioGroup/GlossaryTab"));

			Assert.True(shows("Glossary"));
			Assert.Equal("Axon", ((cuiLabel)find("Glossary/Guide.BodyText")).Value);
			Assert.Equal("Axon", page("Glossary/LeftScrollingWindow"));
		}

		[Fact]
		public void TheMenuBarsExitAsksFirstAndNoKeepsTheProgramRunning()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");

			click(find("SimpleMenuBar/QuitButton"));
			Assert.True(shows("SimpleMenuBar/ExitBG"));
			Assert.Equal("Are you sure you want to exit?", ((cuiLabel)find("SimpleMenuBar/ExitBG/ExitQuestion")).Value);
			click(find("SimpleMenuBar/ExitBG/NoButton"));
			Assert.False(shows("SimpleMenuBar/ExitBG"));
			Assert.False(EngineHost.QuitRequested);
		}

		[Fact]
		public void ASecondRunOffersToContinueAndContinueOpensTheCaseOnTheSyncedPage()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			Assert.True(waitFor(() => page("CaseStudy/ContentPane") == "Meet the patient"));
			// A save syncs only once the server has given the new attempt its id.
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)sable.castleConnection;
			Assert.True(waitFor(() => int.TryParse(connection.AssignmentID, out _)));
			click(find("CaseStudy/NextButton"));
			// The page's save syncs at once when no sync has been made yet; a later one asks the
			// learner to sync from the status button.
			cuiLabel status = (cuiLabel)find("SimpleMenuBar/StatusButton/StatusLabel");
			Assert.True(waitFor(() => status.Value == "Synced." || status.Value == "Sync"));
			if (status.Value == "Sync")
				click(find("SimpleMenuBar/StatusButton"));
			Assert.True(waitFor(() => status.Value == "Synced."));
			sable.castleConnection.close();

			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy", false);
			Assert.True(shows("ContinueCaseView/StartOverFirstButton"));
			click(find("ContinueCaseView/ContinueButton"));

			Assert.True(waitFor(() => page("CaseStudy/ContentPane") == "History"));
		}

		[Fact]
		public void AButtonCopiedFromItsLayoutDataIsMadeAgainByTheFactory()
		{
			TestScene.Open();
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor_SharedAssets/Resources/StandardLayouts/TrackSelectionButton.xml");
			cuiWindow template = reader.getTopWindow();

			cuiWindow copy = cuiFactory.make(template.getWindowData(), cuiWindow.makeWindow(null, "Group"));

			Assert.IsAssignableFrom<cuiRadioButton>(copy);
			Assert.Equal(template.Size, copy.Size);
		}
	}
}
