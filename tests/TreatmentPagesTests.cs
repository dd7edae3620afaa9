extern alias StartProgram;
using System;
using System.IO;
using System.Linq;
using Castle;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The case's Treatment section (tr-* pages, one of each treatment and data-collection page
	/// kind), as the program starts them. Needs the stand-in server on 8123 (.ci/run starts it).
	/// </summary>
	public class TreatmentPagesTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "TreatmentPages_" + Guid.NewGuid().ToString("N"));
		readonly RecordingWriter metrics = new RecordingWriter();

		public void Dispose()
		{
			End(persistent);
		}

		void signIn()
		{
			StartCase(persistent);
			cmManager.AddWriter(metrics);
		}

		/// <summary>
		/// Opens a page through the case's own link handling and gives back the page's window path.
		/// </summary>
		string open(string uid, string name)
		{
			OpenCasePage(uid, name);
			return "CaseStudy/ContentPane/PageGroup." + name + "/";
		}

		static bool completes(string uid)
		{
			return WaitFor(() => CasePage(uid).isCompleted, 5);
		}

		static string text(string key)
		{
			return dtManager.getDTManager().getText(key).RawValue;
		}

		string metric(string id)
		{
			cmEvent ev = metrics.events.LastOrDefault(e => e.eID == id);
			return ev == null ? null : ev.eValue;
		}

		[Fact]
		public void SymptomsHistoryResearchAndChoicePagesTakeTheirInputAndComplete()
		{
			signIn();

			string p = open("tr-symptoms", "Symptoms");
			Click(p + "Page/5");
			Assert.True(Shows(p + "Page/PatientVideo/Video_2"));
			Assert.Equal(new Vector2i(320, 240), ((cuiMovieTexturedWindow)Find(p + "Page/PatientVideo/Video_2")).getMovieSize());
			Assert.Equal("Slow movement", ((cuiLabel)Find(p + "Page/PatientVideo/Title")).Value);
			Click(p + "Page/2");
			Assert.True(Shows(p + "Page/PatientPic") && !Shows(p + "Page/PatientVideo"));

			// The story types itself out, then shows its panels and completes.
			p = open("tr-history", "Patient story");
			Assert.True(completes("tr-history"));
			Assert.Equal(text("PatientHistory.Intro"), ((cuiLabel)Find(p + "Page/IntroLabel")).Value);
			Assert.True(Shows(p + "Page/PatientInfoPanel"));

			// Research: the pathway steps, both treatments, then two predictions graded and sent.
			p = open("tr-research", "Treatment research");
			Click(p + "Page/LDOPAButton");
			for (int i = 0; i < 7; i++)
				Click(p + "Page/ContinueButton/Button");
			Assert.True(Shows(p + "Page/ReplayButton"));
			Click(p + "Page/FirstTreatmentOptionButton");
			Assert.True(WaitFor(() => Shows(p + "Page/SecondTreatmentOptionButton")));
			Click(p + "Page/SecondTreatmentOptionButton");
			Assert.True(WaitFor(() => Shows(p + "Page/Instruction")));
			Click(p + "Page/Treatment1_Radios/RadioButtons/HigherCell/Higher");
			Assert.False(Shows(p + "Page/Submit/Button"));
			Click(p + "Page/Treatment2_Radios/RadioButtons/HigherCell/Higher");
			Click(p + "Page/Submit/Button");
			Assert.True(completes("tr-research"));
			Assert.Equal("Correct!", text("Treatment.Grade"));
			Assert.Equal("Levadopa: Higher, MAO-B Inhibitor: Higher", metric("ICST.TreatmentResearch"));

			// Choice: no submit before a treatment is chosen; the choice is graded.
			p = open("tr-choose", "Choose treatment");
			Assert.False(Shows(p + "Page/CheckAnswers"));
			Click(p + "Page/Treatment1List/RadioButton");
			Assert.Equal("Correct", text("ChooseTreatment.Grade"));
			Click(p + "Page/CheckAnswers");
			Assert.True(completes("tr-choose"));
		}

		/// <summary>
		/// A first prediction of Lower (the tables' first button) is taken like any other choice.
		/// </summary>
		[Fact]
		public void ResearchTakesLowerAsAPrediction()
		{
			signIn();
			string p = open("tr-research", "Treatment research");
			TreatmentController research = (TreatmentController)CasePage("tr-research");
			research.Treatment1Show = research.Treatment2Show = true;
			Click(p + "Page/Treatment1_Radios/RadioButtons/LowerCell/Lower");
			Click(p + "Page/Treatment2_Radios/RadioButtons/HigherCell/Higher");
			Click(p + "Page/Submit/Button");
			Assert.True(completes("tr-research"));
			Assert.Equal("Incorrect!", text("Treatment.Grade"));
			Assert.Equal("Levadopa: Lower, MAO-B Inhibitor: Higher", metric("ICST.TreatmentResearch"));
		}

		/// <summary>
		/// Each measurement button copies its pool's value into the page's table; the page completes
		/// once every table holds one. The pop-up page kinds take a measurement on their own. The
		/// autopilot flies the membrane sim's camera (shown by the page's sim widget) to a site, where
		/// that site's Measure pop-up shows.
		/// </summary>
		[Fact]
		public void DataCollectionPagesRecordEachMeasurementAndComplete()
		{
			// the membrane sim's scene, which holds the case's camera environment
			StartProgram::Start.MembraneScenes.Register();
			signIn();

			string p = open("tr-popup", "Measurement");
			Click(p + "Page/Measure");
			Assert.True(completes("tr-popup"));
			open("tr-popup-ap", "Action potential");
			Assert.True(completes("tr-popup-ap"));

			foreach (string[] stage in new[] { new[] { "tr-admission", "Admission data", "AdmissionDataCollection", "Admission" }, new[] { "tr-post", "Post-treatment data", "PostTreatmentDataCollection", "PostTreatment" } })
			{
				open(stage[0], stage[1]);
				// Autopilot: the sim window's camera flies to each site, the site's pop-up shows once
				// the page hears it arrive (the others hidden), and the sites stay locked until that
				// one is measured.
				Animator camera = ((Camera)((cuiCameraWindow)Find("SimCameraWindow")).Camera).GetComponent<Animator>();
				string autopilot = "DataCollectionHud/AutoPilotRadioButtons";
				string[] sites = { "Synaptic", "PostSyn", "Tissue" };
				Vector3 flownFrom = camera.transform.position;
				for (int i = 0; i < sites.Length; i++)
				{
					Assert.False(Shows(sites[i] + "Popup"));
					Click(autopilot + "/" + sites[i] + "Cell/" + sites[i] + "Button");
					Assert.True(WaitFor(() => Shows(sites[i] + "Popup"), 5));
					Assert.True(camera.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.GoToLocation" + (i + 1)));
					Assert.NotEqual(flownFrom, flownFrom = camera.transform.position);
					Assert.Single(sites, site => Shows(site + "Popup"));
					Assert.True(((cuiRadioButtonTable)Find(autopilot)).ReadOnly);
					Click(sites[i] + "Popup/Measure0");
				}
				Assert.False(CasePage(stage[0]).isCompleted);
				Click("TissuePopup/Measure1");
				Assert.True(completes(stage[0]));
				Assert.Equal(text("Tissue.1." + stage[3]), text(stage[2] + ".Tissue.1"));
				Assert.Equal(text("Tissue.1." + stage[3]), ((cuiLabel)Find("DataCollectionHud/Tissue/DataTableBackground/DataTable2/ContentWindow/Table2x2/Cell(1,1)/Range/BulletLabel")).Value);
			}
		}

		static void choose(string p, params string[] levels)
		{
			string[] panels = { "AnalyzeSynapsePanel", "AnalyzeFrequencyPanel", "AnalyzeTerminalPanel", "AnalyzeDopaminePanel" };
			for (int i = 0; i < levels.Length; i++)
				Click(p + "Page/" + panels[i] + "/NaRadioButtons/" + levels[i] + "Cell/" + levels[i]);
		}

		/// <summary>
		/// Check shows only once all four levels are chosen and completes only on four right;
		/// Evaluate grades each prediction chosen on Predict and completes once all four are checked.
		/// </summary>
		[Fact]
		public void AnalyzePredictAndEvaluatePagesGradeTheChoices()
		{
			signIn();

			string p = open("tr-analyze-adm", "Analyze admission");
			Assert.True(Shows(p + "Page"));
			choose(p, "Low", "Low", "Low");
			Assert.False(Shows(p + "Page/CheckAnswersButton"));
			choose(p, "High", "Low", "Low", "Low");
			Click(p + "Page/CheckAnswersButton");
			Assert.Equal("3 out of 4 correct.", ((cuiLabel)Find(p + "Page/CorrectLabel")).Value);
			Assert.False(CasePage("tr-analyze-adm").isCompleted);
			choose(p, "Low");
			Click(p + "Page/CheckAnswersButton");
			Assert.True(completes("tr-analyze-adm"));

			p = open("tr-predict", "Predict");
			choose(p, "High", "High", "High");
			Assert.False(Shows(p + "Page/CheckAnswersButton"));
			choose(p, "High", "High", "High", "Normal");
			Assert.Equal("Normal", text("PredictPostTreatment.3"));
			Click(p + "Page/CheckAnswersButton");
			Assert.True(completes("tr-predict"));

			p = open("tr-analyze-post", "Analyze post-treatment");
			choose(p, "High", "High", "Low", "Normal");
			Click(p + "Page/CheckAnswersButton");
			Assert.True(completes("tr-analyze-post"));

			p = open("tr-evaluate", "Evaluate prediction");
			// Predict's widgets wrote each choice into the ChoiceData the evaluation reads.
			Assert.Equal("High", ((cuiLabel)Find(p + "Page/TissueGroup/PredictionLabel2")).Value);
			for (int i = 0; i < 3; i++)
				Click(p + "Page/" + (i == 0 ? "SynapseGroup" : i == 1 ? "PostSynapticGroup" : "TissueGroup") + "/Grade" + i);
			Assert.False(CasePage("tr-evaluate").isCompleted);
			Click(p + "Page/TissueGroup/Grade3");
			Assert.True(completes("tr-evaluate"));
			Assert.Equal(new[] { "Correct", "Correct", "Incorrect", "Correct" }, Enumerable.Range(0, 4).Select(i => text("EvaluatePrediction.Grade." + i)));
		}
	}
}
