/*
 * Runs the whole program through the static ProgramRun helpers and checks what a learner sees: the
 * sign-in window, good and bad sign-ins, paging through the case and the guide, the glossary tab,
 * the exit question, continuing an attempt, and the save-data version warning. xUnit builds a new
 * instance for each test, so each test gets its own persistent folder, and Dispose hands that
 * folder to End once the test is over. Tests that call the signIn helper more than once run the
 * program twice on that same folder. The second run can then find what the first run saved.
 */
using System;
using System.IO;
using Castle;
using Castle.Serialization;
using CyleTia;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	public class ProgramStartTests : IDisposable
	{
		/// <summary>
		/// The "N" format writes the Guid as 32 hex digits with no hyphens, so each instance gets
		/// its own folder under the temp path.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "ProgramStart_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// xUnit calls this after every test, passing End the folder this instance used.
			End(persistent);
		}

		/// <summary>
		/// Starts the program and signs in as the learner; the stand-in server may hold an attempt
		/// from an earlier test, in which case the learner starts over unless told to stay on the
		/// continue view.
		/// </summary>
		void signIn(CyleTia.Module.PlayerType runType, string module, bool startOver = true)
		{
			Start(runType, persistent);
			// The cast to bool? is needed for the conditional to compile. It maps false to null
			// rather than false, so SignIn is given no start-over answer at all.
			SignIn(startOver: startOver ? true : (bool?)null);
			// The wait ends on either view, so callers that keep the continue view go on from
			// ContinueCaseView instead of the module.
			Assert.True(WaitFor(() => Shows(module) || Shows("ContinueCaseView")));
		}

		[Fact]
		public void CompressionHelperRoundTripsAFolderIntoAFreshOne()
		{
			string from = Path.Combine(persistent, "user");
			Directory.CreateDirectory(Path.Combine(from, "Modules"));
			File.WriteAllText(Path.Combine(from, "project.xml"), "<Project/>");
			File.WriteAllText(Path.Combine(from, "Modules", "case.xml"), "<Case page=\"2\"/>");
			// Nothing creates the "up" folder first, so the test depends on CompressDirectory
			// writing into a folder that is not there yet.
			string archive = Path.Combine(persistent, "up", "user.CompressedSave_7.cecf");
			string to = Path.Combine(persistent, "restored");

			CompressionHelper.CompressDirectory(from, archive);
			// The second call writes onto the archive the first call made. The restore below must
			// still give back both files.
			CompressionHelper.CompressDirectory(from, archive);
			// The target folder "restored" does not exist beforehand either.
			CompressionHelper.DecompressToDirectory(archive, to);

			Assert.Equal("<Project/>", File.ReadAllText(Path.Combine(to, "project.xml")));
			// The nested file proves that subfolders survive the round trip, not just top-level
			// files.
			Assert.Equal("<Case page=\"2\"/>", File.ReadAllText(Path.Combine(to, "Modules", "case.xml")));
		}

		[Fact]
		public void TheProgramStartsThroughCyviNiaToTheSignInWindowUnderTheMenuBar()
		{
			Start(CyleTia.Module.PlayerType.GuideModule, persistent);

			// Start alone, with no sign-in, must leave the sign-in window showing.
			Assert.True(Find("Login").Show);
			Assert.IsAssignableFrom<cuiTextControlDynamic>(Find("Login/SableAccount/User/UserField"));
			Assert.IsAssignableFrom<cuiTextControlDynamic>(Find("Login/SableAccount/Pass/PassField"));
			Assert.IsAssignableFrom<cuiButton>(Find("Login/SableAccount/SubmitButton"));
			// The loading screen must already be hidden when Start returns.
			Assert.False(Find("Loading Screen").Show);
			// With the project version "1.0", for example, the label must read "v1.0".
			Assert.Equal("v" + ProjectController.ResourceProject.version, ((cuiLabel)Find("SimpleMenuBar/VersionLabel")).Value);
		}

		// Needs the stand-in server on 8123 (.ci/run starts it).
		[Fact]
		public void SigningInAsTheLearnerTypesItMakesTheUserFolderAndGoesOnToANewAttempt()
		{
			Start(CyleTia.Module.PlayerType.GuideModule, persistent);
			// (an attempt an earlier test left on the server is started over)
			SignIn();

			// The user folder is persistent/<sable_game_name>/<user name>.
			string user = Path.Combine(persistent, ProjectController.ResourceProject.sable_game_name, "student@example.com");
			string session = Path.Combine(user, "sessionInfo.xml");
			// sessionInfo.xml appears only after the sign-in completes, so the test polls for it
			// rather than checking once.
			Assert.True(WaitFor(() => File.Exists(session)));
			Assert.False(Find("Login").Show);
			Assert.Equal("student@example.com", dtManager.getDTManager().getText("User.Name", true).Value);
			Assert.Equal("student@example.com", ((cuiLabel)Find("SimpleMenuBar/UserName")).Value);
		}

		[Fact]
		public void AWrongPasswordKeepsTheSignInWindowWithItsMessageAndAnEmptyPassword()
		{
			Start(CyleTia.Module.PlayerType.GuideModule, persistent);
			Click("Login/SableAccount/User/UserField");
			TypeText("student@example.com");
			// Tab moves focus from the user field to the password field. Step lets the engine
			// handle the key before the password is typed.
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			TypeText("wrong");
			Click("Login/SableAccount/SubmitButton");

			cuiLabel message = (cuiLabel)Find("Login/SableAccount/LocalAccountMessage");
			// StartsWith is used because the message may carry more text after this prefix.
			Assert.True(WaitFor(() => message.Value.StartsWith("Invalid Username/Password")));
			Assert.True(Find("Login").Show);
			// A failed sign-in clears the typed password.
			Assert.Equal(string.Empty, ((cuiTextControl)Find("Login/SableAccount/Pass/PassField")).Value);
		}

		// The module tests need the stand-in server on 8123 (.ci/run starts it).
		[Fact]
		public void TheCaseOpensOnItsFirstPageAndItsNextAndPreviousButtonsMoveThroughIt()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");

			Assert.True(WaitFor(() => PageIn("CaseStudy/ContentPane") == "Meet the patient"));
			Click("CaseStudy/NextButton");
			// This check has no WaitFor, so the test expects the page to change by the time Click
			// returns.
			Assert.Equal("History", PageIn("CaseStudy/ContentPane"));
			Click("CaseStudy/NextButton");
			// The second Next goes past History, and Prev must bring the case back to it.
			Click("CaseStudy/PrevButton");
			Assert.Equal("History", PageIn("CaseStudy/ContentPane"));
		}

		[Fact]
		public void TheGuideRunOpensTheGuideAndItsNextAndPreviousButtonsMoveThroughIt()
		{
			signIn(CyleTia.Module.PlayerType.GuideModule, "Guide");

			Assert.True(WaitFor(() => PageIn("Guide/ContentPane/ManualContentParent") == "Welcome"));
			Click("Guide/NextPage.cuiButton");
			Assert.Equal("Moving on", PageIn("Guide/ContentPane/ManualContentParent"));
			Click("Guide/PreviousPage.cuiButton");
			Assert.Equal("Welcome", PageIn("Guide/ContentPane/ManualContentParent"));
		}

		[Fact]
		public void TheCasesGlossaryTabOpensTheGlossaryOnItsFirstTerm()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			// The glossary must stay hidden until its tab is clicked.
			Assert.False(Shows("Glossary"));

			Click("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/GlossaryManualRadioGroup/GlossaryTab");

			Assert.True(Shows("Glossary"));
			Assert.Equal("Axon", ((cuiLabel)Find("Glossary/Guide.BodyText")).Value);
			Assert.Equal("Axon", PageIn("Glossary/LeftScrollingWindow"));
		}

		[Fact]
		public void TheMenuBarsExitAsksFirstAndNoKeepsTheProgramRunning()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			Assert.True(WaitFor(() => PageIn("CaseStudy/ContentPane") == "Meet the patient"));
			// The open Work-up section puts its Diagnosis entry under No.
			Click("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/SectionRadioGroup/Work-upSection");

			Click("SimpleMenuBar/QuitButton");
			Assert.True(Shows("SimpleMenuBar/ExitBG"));
			Assert.Equal("Are you sure you want to exit?", ((cuiLabel)Find("SimpleMenuBar/ExitBG/ExitQuestion")).Value);
			Click("SimpleMenuBar/ExitBG/NoButton");
			Assert.False(Shows("SimpleMenuBar/ExitBG"));
			// Choosing No must not ask the engine to quit.
			Assert.False(EngineHost.QuitRequested);
			// Ten more frames give any delayed quit or page change time to show. The case must
			// still be on its first page afterwards.
			EngineHost.Step(10);
			Assert.Equal("Meet the patient", PageIn("CaseStudy/ContentPane"));
		}

		[Fact]
		public void ASecondRunOffersToContinueAndContinueOpensTheCaseOnTheSyncedPage()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			Assert.True(WaitFor(() => PageIn("CaseStudy/ContentPane") == "Meet the patient"));
			// A save syncs only once the server has given the new attempt its id.
			cmWebConnection_SableAPI_v2 connection = (cmWebConnection_SableAPI_v2)Sable.castleConnection;
			// An AssignmentID that parses as an integer is the id the server gave the attempt.
			Assert.True(WaitFor(() => int.TryParse(connection.AssignmentID, out _)));
			Click("CaseStudy/NextButton");
			SyncSave();
			// The first run's connection is closed before the second run signs in.
			Sable.castleConnection.close();

			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy", false);
			// The second run stops on the continue view, which offers Start Over next to Continue.
			Assert.True(Shows("ContinueCaseView/StartOverFirstButton"));
			Click("ContinueCaseView/ContinueButton");

			// Continue opens the page the first run synced: History, one Next after the first
			// page.
			Assert.True(WaitFor(() => PageIn("CaseStudy/ContentPane") == "History"));
		}

		[Fact]
		public void SavedDataOfAnotherVersionAsksBeforeItContinuesAndBackThenContinueOpensTheCaseOnce()
		{
			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy");
			Click("CaseStudy/NextButton");
			SyncSave();
			Sable.castleConnection.close();

			signIn(CyleTia.Module.PlayerType.CaseModule, "CaseStudy", false);
			// The program's own project is a version on, so the saved one (1.0) needs the warning.
			ProjectController.ResourceProject.version = "1.1";
			// ResourceProject is reached statically and is shared across tests. The finally block
			// puts the version back to "1.0" even if an assertion fails, so later version-label
			// checks are not thrown off.
			try
			{
				Click("ContinueCaseView/ContinueButton");
				Assert.True(WaitFor(() => Shows("SelectionView")));
				// Going back and continuing again must show the warning a second time.
				Click("SelectionView/BackButton");
				Click("ContinueCaseView/ContinueButton");
				Assert.True(WaitFor(() => Shows("SelectionView")));
				Assert.Equal("Save Data Warning", ((cuiLabel)Find("SelectionView/Title")).Value);
				Click("SelectionView/I understand.Button");
				Click("SelectionView/SubmitButton");

				Assert.True(WaitFor(() => PageIn("CaseStudy/ContentPane") == "History"));
				// The Back and Continue round must leave exactly one CaseStudy window under the
				// top window.
				Assert.Single(Manager.getTopWindow().SubWindows.FindAll(w => w.Name == "CaseStudy"));
			}
			finally
			{
				ProjectController.ResourceProject.version = "1.0";
			}
		}

		[Fact]
		public void AButtonCopiedFromItsLayoutDataIsMadeAgainByTheFactory()
		{
			TestScene.Open();
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor_SharedAssets/Resources/StandardLayouts/TrackSelectionButton.xml");
			cuiWindow template = reader.getTopWindow();

			// The factory rebuilds the button from the template's window data, under a new window
			// named "Group" as its parent.
			cuiWindow copy = cuiFactory.make(template.getWindowData(), cuiWindow.makeWindow(null, "Group"));

			Assert.IsAssignableFrom<cuiRadioButton>(copy);
			// The copy must be a radio button and must keep the template's size.
			Assert.Equal(template.Size, copy.Size);
		}
	}
}
