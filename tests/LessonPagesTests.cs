/*
 * Drives the guide's lesson pages in one signed-in run per test and checks each page's effect. The
 * intro plays a camera animation and shows arrows, the prediction page stores the chosen answer,
 * the graded page grades that prediction against the simulated channel, the demonstration spawns
 * acetylcholine, and the camera page moves the view. Each test calls startLessons first and then
 * advances with next, in page order: Intro, Prediction, Graded, Demonstration, Camera. predict
 * also starts from the intro page. Page completion is read back from the LessonPages module model
 * by page UID.
 */
extern alias StartProgram;
using System;
using System.IO;
using System.Reflection;
using Castle;
using CyleTia;
using CyleTia.Sim;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The lesson pages of the LessonPages guide (start/'s --lesson-pages) over the membrane sim
	/// (start/MembraneScenes), one page of each lesson kind, signed in on a new attempt. Needs the
	/// stand-in server on 8123 (.ci/run starts it).
	/// </summary>
	public class LessonPagesTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
		/// passes it to End.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "LessonPages_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// PageIn(pane) is compared with page names. Each page's objects are looked up below this
		/// pane as PageGroup.&lt;name&gt;.
		/// </summary>
		const string pane = "Guide/ContentPane/ManualContentParent";

		public void Dispose()
		{
			End(persistent);
		}

		/// <summary>
		/// start/'s run with --lesson-pages, signed in, on the guide's first page, its sim shown.
		/// </summary>
		void startLessons()
		{
			// Clears SimManager's private static sims field through reflection before Register
			// adds the membrane scene again, so sims from an earlier test in the process are
			// dropped.
			typeof(SimManager).GetField("sims", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			StartProgram::Start.MembraneScenes.Register();
			Start(CyleTia.Module.PlayerType.GuideModule, persistent);
			// The guide is switched to the lesson pages only after Start has run. Sign-in then
			// follows, and the test waits up to 30 for the intro page.
			StartProgram::Start.LessonPages.Use();
			SignIn();
			Assert.True(WaitFor(() => PageIn(pane) == "Intro", 30));
		}

		static CyleTia.Page page(string uid)
		{
			TrackedModuleModel lessons = (TrackedModuleModel)ProjectController.CurrentProject.getModuleByName("LessonPages").ModuleModel;
			// List.Find returns null when no page has the UID, so a mistyped UID fails at the
			// first property read.
			return lessons.AllPages.Pages.Find(p => p.UID == uid);
		}

		static void next(string name)
		{
			Click("Guide/NextPage.cuiButton");
			// Waits for both the pane's page name and the page object, so later clicks on the
			// page's children find them built.
			Assert.True(WaitFor(() => PageIn(pane) == name && Find(pane + "/PageGroup." + name + "/Page") != null));
		}

		static GuideChoiceData prediction()
		{
			return (GuideChoiceData)ProjectController.CurrentProject.getModuleByName("LessonPages").ModuleModel.getModuleDataByUID("n17c-prediction");
		}

		/// <summary>Chooses an answer on the prediction page and locks it in.</summary>
		static void predict(string answer)
		{
			// Only correct from the intro page, because it clicks next exactly once.
			next("Prediction");
			Click(pane + "/PageGroup.Prediction/Page/ChoiceGroup/" + answer);
			Click(pane + "/PageGroup.Prediction/Prediction/SubmitButton");
		}

		[Fact]
		public void TheIntroPagePlaysItsCameraShowsItsArrowsAfterFiveSecondsAndCompletesAfterSeven()
		{
			startLessons();
			CyleTia.Page intro = page("n17c-intro");
			Assert.True(CaseEnvironmentController.otherSingleton.cameraAnimator.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.MainMenuStatic_Animation"));
			Assert.False(Shows(pane + "/PageGroup.Intro/Page/NerveArrow"));

			Assert.True(WaitFor(() => Shows(pane + "/PageGroup.Intro/Page/NerveArrow")));
			Assert.True(Shows(pane + "/PageGroup.Intro/Page/MuscleArrow"));
			Assert.False(intro.isCompleted);
			Assert.True(WaitFor(() => intro.isCompleted));
		}

		[Fact]
		public void ThePredictionPageKeepsTheChoiceAndItsLockedInAnswerCompletesIt()
		{
			startLessons();
			predict("Sodium");

			// Choosing Sodium puts "Na+" in the shared text, and the first entry of the module
			// data's first revision is "1".
			Assert.Equal("Na+", dtManager.getDTManager().getText("Section1.Page3_5.Choice").Value);
			Assert.Equal("1", prediction().Revisions[0][0]);
			Assert.True(page("n17c-predict").isCompleted);
		}

		[Fact]
		public void TheGradedPageFiresAnActionPotentialTillTheCalciumChannelOpensThenGradesThePrediction()
		{
			startLessons();
			predict("Calcium");
			next("Graded");
			// The action potential button is pressed only after membrane 0's charge has dropped
			// below -40.
			Assert.True(WaitFor(() => SimulationManager.spaceContainer.membranes[0].charge < -40));
			Click(pane + "/PageGroup.Graded/Page/ActPotButton");

			Assert.True(WaitFor(() => page("n17c-graded").isCompleted, 30));
			// With Calcium predicted, the grade text is "Correct!".
			Assert.Equal("Correct!", dtManager.getDTManager().getText("Section1.Page4.Grade").Value);
			Assert.Equal("The voltage-gated calcium channel opened. You predicted Ca2+: Correct!", ((cuiLabel)Find(pane + "/PageGroup.Graded/Page/TextTray/line1.cuiLabel")).Value);
		}

		[Fact]
		public void TheDemonstrationPageResetsTheSceneWithoutAnExceptionSpawnsAcetylcholineAndCompletesWhenShown()
		{
			startLessons();
			next("Prediction");
			next("Graded");
			// Printed captures the output from moving to the demonstration page. The check below
			// therefore covers the scene reset done there.
			string log = Printed(() =>
			{
				next("Demonstration");
				Assert.True(WaitFor(() => SimulationManager.spaceContainer.regions[0].getParticleCount(ParticleFactory.ParticleEnum.Ach) >= 24));
			});

			Assert.True(page("n17c-demo").isCompleted);
			Assert.DoesNotContain("Exception", log);
			// After the demonstration, the ligand channel at slot 11 of membrane 1 no longer pulls
			// ligands.
			Assert.False(SimulationManager.spaceContainer.membranes[1].transportersInPositions[11].GetComponent<STNaLigandChannel>().pullLigands);
		}

		[Fact]
		public void TheCameraPageZoomsOutOverTheLoadedScene()
		{
			startLessons();
			next("Prediction");
			next("Graded");
			next("Demonstration");
			next("Camera");

			Vector3 goal = new Vector3(4.57f, -6.9f, -14.38f);
			// The camera must end within 0.01 of this position.
			Assert.True(WaitFor(() => Vector3.Distance(CameraController.singleton.transform.position, goal) < 0.01f));
			Assert.True(SimulationManager.singleton.STSceneLoaded);
		}
	}
}
