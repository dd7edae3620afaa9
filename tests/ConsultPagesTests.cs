using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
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
	/// The case-page controllers on their pages of the full track's Consult section (consult-*, after
	/// the Questions), as the program starts them through the page chain. Needs the stand-in server
	/// on 8123 (.ci/run starts it).
	/// </summary>
	public class ConsultPagesTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "ConsultPages_" + Guid.NewGuid().ToString("N"));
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

		static bool completed(string uid)
		{
			return CasePage(uid).isCompleted;
		}

		/// <summary>
		/// Continue comes back on a timer after each step; it is clicked once it shows.
		/// </summary>
		static void clickWhenShown(string path)
		{
			Assert.True(WaitFor(() => Shows(path)), path + " never shows");
			Click(path);
		}

		static bool plays(string path, string state)
		{
			Animator a = ((cuiGameObjectWindow)Find(path)).UnityGameObject.GetComponent<Animator>();
			return a.GetCurrentAnimatorStateInfo(0).IsName(state);
		}

		/// <summary>
		/// The case as the run saved it holds the page completed.
		/// </summary>
		bool savedCompleted(string uid)
		{
			try
			{
				XDocument doc = XDocument.Load(Path.Combine(persistent, "CyleTiaDemo", "student@example.com", "case_v2.xml"));
				return doc.Descendants("Page").Any(p => (string)p.Attribute("UID") == uid && (string)p.Element("isCompleted") == "true");
			}
			catch (Exception e) when (e is IOException || e is XmlException)
			{
				return false;
			}
		}

		string metric(string id)
		{
			cmEvent ev = metrics.events.LastOrDefault(e => e.eID == id);
			return ev == null ? null : ev.eValue;
		}

		[Fact]
		public void ConsultPagesWalkTheirConditionsAndComplete()
		{
			signIn();

			// ConsultController: each condition's walkthrough ends on its last label; the page
			// completes once all three are done, and not before.
			OpenCasePage("consult-consult", "Consult");
			Assert.False(Shows("Consult/ContinueButton"));
			foreach (var walk in new[] { Tuple.Create(0, 9, "Wilsons.7"), Tuple.Create(1, 8, "Schizo.6"), Tuple.Create(2, 8, "Parkinsons.6") })
			{
				Assert.False(completed("consult-consult"));
				Click("Consult/Radio" + walk.Item1);
				Assert.False(Shows("Consult/Labels/Wilsons.7"));
				for (int i = 0; i < walk.Item2; i++)
					Click("Consult/ContinueButton");
				Assert.True(Shows("Consult/Labels/" + walk.Item3));
				Assert.True(Shows("Consult/ReplayButton"));
			}
			Assert.Equal(new Vector2i(320, 240), ((cuiMovieTexturedWindow)Find("Consult/Video")).getMovieSize());
			Assert.True(completed("consult-consult"));
			Assert.False(CasePage("consult-base").locked);
			Assert.True(WaitFor(() => savedCompleted("consult-consult")));

			// ConsultBaseController: finds its windows once loaded (it moves its label) and completes
			// by its page's timer.
			OpenCasePage("consult-base", "Consult base");
			Assert.Equal(0.65f, Find("ConsultBase/PinkLabel").RelativePos.y, 3);
			Assert.True(WaitFor(() => completed("consult-base")));

			// ConsultBrainController: four Continues from the head turn to the bouton complete it.
			OpenCasePage("consult-brain", "Consult brain");
			Assert.Equal("Meet the consultant, then Continue.", ((cuiLabel)Find("ConsultBrain/PinkLabel/Comment")).Value);
			clickWhenShown("ConsultBrain/ContinueButton");
			Assert.True(plays("ConsultBrain/PatientImage", "Base Layer.PatientHeadTurn"));
			clickWhenShown("ConsultBrain/ContinueButton");
			Assert.True(Shows("ConsultBrain/BrainSlide"));
			Click("ConsultBrain/ContinueButton");
			Assert.True(Shows("ConsultBrain/NerveSlide"));
			Assert.False(completed("consult-brain"));
			Click("ConsultBrain/ContinueButton");
			Assert.True(Shows("ConsultBrain/BoutonSlide"));
			Assert.True(plays("ConsultBrain/MagnifySynapse", "Base Layer.VesicleGrp"));
			Assert.True(completed("consult-brain"));

			// ConsultDiseaseController: each condition's chain shows its content; all three complete it.
			OpenCasePage("consult-disease", "Consult disease");
			Assert.NotNull(((cuiTexturedWindow)Find("ConsultDisease/MagnifyObjectBackground")).Resource);
			foreach (var chain in new[] { Tuple.Create(0, 3, "Wilsons.7"), Tuple.Create(1, 2, "Schizo.6"), Tuple.Create(2, 2, "Parkinsons.6") })
			{
				Assert.False(completed("consult-disease"));
				Click("ConsultDisease/Radio" + chain.Item1);
				for (int i = 0; i < chain.Item2; i++)
					clickWhenShown("ConsultDisease/ContinueButton");
				Assert.True(Shows("ConsultDisease/" + chain.Item3));
				Assert.True(Shows("ConsultDisease/ConditionMeas" + chain.Item1 + "/ContentWindow"));
			}
			Assert.True(completed("consult-disease"));
		}

		[Fact]
		public void DiagnosisAndSummaryPagesTakeTheirAnswersAndSendTheirMetrics()
		{
			signIn();

			// DifferentialDiagnosisController: no hypothesis field before a choice, no submit before
			// a hypothesis; a wrong choice is sent and hidden, the right one is sent and completes.
			OpenCasePage("consult-ddx", "Differential diagnosis");
			Assert.False(Shows("Diagnosis/ExplainTextField"));
			Click("Diagnosis/Wilson");
			Assert.True(Shows("Diagnosis/ExplainTextField"));
			Assert.False(Shows("Diagnosis/Button"));
			Click("Diagnosis/TextField");
			TypeText("copper in the liver");
			Assert.True(WaitFor(() => Shows("Diagnosis/Button")));
			Click("Diagnosis/Button");
			Assert.True(Shows("Diagnosis/IncorrectAnswer"));
			Assert.False(Shows("Diagnosis/Wilson"));
			Assert.Equal("First choice: Wilson's disease\nHypothesis: copper in the liver\n\n", metric("ICST.Hypothesis"));
			Assert.False(completed("consult-ddx"));
			Click("Diagnosis/Parkinsons");
			Click("Diagnosis/TextField");
			TypeText("tremor");
			Assert.True(WaitFor(() => Shows("Diagnosis/Button")));
			Click("Diagnosis/Button");
			Assert.True(Shows("Diagnosis/CorrectAnswer"));
			// The keyboard left open by the first hypothesis copies none of it into the second.
			Assert.EndsWith("Second choice: Parkinson's disease\nHypothesis: tremor\n\n", metric("ICST.Hypothesis"));
			Assert.True(completed("consult-ddx"));

			// CaseSummaryController: submit shows only once all four fields hold five letters.
			OpenCasePage("consult-summary", "Case summary");
			for (int i = 1; i <= 4; i++)
			{
				Assert.False(Shows("Summary/Button"));
				Click("Summary/Field" + i + "/TextField");
				TypeText("answer " + i);
				EngineHost.Step();
			}
			Assert.True(WaitFor(() => Shows("Summary/Button")));
			Click("Summary/Button");
			Assert.True(((cuiTextArea)Find("Summary/Field1/TextField")).ReadOnly);
			Assert.True(completed("consult-summary"));

			// CaseSummaryModel_v3: the same from its window paths, and its answers go out as its metric.
			OpenCasePage("consult-summary3", "Case summary v3");
			Click("Summary3/Field1/TextField");
			TypeText("a tremor");
			EngineHost.Step();
			Assert.False(Shows("Summary3/SubmitButton"));
			Click("Summary3/Field2/TextField");
			TypeText("levodopa");
			Assert.True(WaitFor(() => Shows("Summary3/SubmitButton")));
			Click("Summary3/SubmitButton");
			Assert.Equal("Findings:\na tremor\n\nAdvice:\nlevodopa\n\n", metric("consult-summary"));
			Assert.True(completed("consult-summary3"));
			Assert.False(CasePage("consult-credits").locked);
		}

		[Fact]
		public void AHypothesisWrittenBeforeAnotherChoiceGoesOutWithTheChoiceSubmitted()
		{
			signIn();
			OpenCasePage("consult-ddx", "Differential diagnosis");
			Click("Diagnosis/Wilson");
			Click("Diagnosis/TextField");
			TypeText("copper in the liver");
			Click("Diagnosis/Parkinsons");
			Click("Diagnosis/TextField");
			TypeText(" and a tremor");
			Assert.True(WaitFor(() => Shows("Diagnosis/Button")));
			Click("Diagnosis/Button");
			Assert.Equal("First choice: Parkinson's disease\nHypothesis: copper in the liver and a tremor\n\n", metric("ICST.Hypothesis"));
		}

		[Fact]
		public void CreditsExtensionAndPrognosisPagesComplete()
		{
			signIn();

			OpenCasePage("consult-credits", "Credits");
			Assert.True(WaitFor(() => completed("consult-credits")));

			// ExtensionController: each button plays its transporter state and shows its label; the
			// page waits for both.
			OpenCasePage("consult-extension", "Extension");
			Click("Extension/PumpNormalButton/Button");
			Assert.True(plays("Extension/PumpToxin", "Base Layer.DAT_Transport"));
			Assert.True(Shows("Extension/BoxLabelNormal"));
			Assert.False(completed("consult-extension"));
			Click("Extension/PumpAbnormalButton/Button");
			Assert.True(plays("Extension/PumpToxin", "Base Layer.DAT_AddInhibitor"));
			Assert.True(Shows("Extension/BoxLabelAbnormal"));
			Assert.True(completed("consult-extension"));

			// PrognosisController: the page shows, plays its video and completes five seconds on.
			OpenCasePage("consult-prognosis", "Prognosis");
			Assert.True(Shows("Prognosis/Video"));
			Assert.Equal(new Vector2i(320, 240), ((cuiMovieTexturedWindow)Find("Prognosis/Video")).getMovieSize());
			Assert.False(completed("consult-prognosis"));
			Assert.True(WaitFor(() => completed("consult-prognosis"), 10));
		}
	}
}
