using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Case;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The case study as a learner meets it, started as start/ starts the program and signed in
	/// against the stand-in server on 8123: the progress bar, the pages' texts, links and page
	/// completion. Build runs (runAsBuild) keep locked and hidden entries shut.
	/// </summary>
	public class CaseJobsTests : IDisposable
	{
		const string Bar = "CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/SectionRadioGroup/";
		readonly string persistent = Path.Combine(Path.GetTempPath(), "CaseJobs_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			End(persistent);
		}

		/// <summary>
		/// Starts the program on the case, signs in and starts over any earlier attempt; back on
		/// the case's first page.
		/// </summary>
		void openCase(bool runAsBuild)
		{
			Start(CyleTia.Module.PlayerType.CaseModule, persistent, runAsBuild);
			SignIn();
			Assert.True(WaitFor(() => page() == "Meet the patient"));
		}

		/// <summary>
		/// A click a little inside the window's top left corner (where a link's text starts).
		/// </summary>
		void click(string path)
		{
			cuiWindow w = Find(path);
			Assert.True(w != null, "no window " + path);
			ClickAt(w.ScreenPos + new Vector2i(5, 5));
			EngineHost.Step();
		}

		string page()
		{
			return PageIn("CaseStudy/ContentPane");
		}

		cuiButton.ButtonState state(string path)
		{
			return ((cuiButton)Find(path)).State;
		}

		iPage casePage(string uid)
		{
			iPage p;
			Assert.True(CyviNia.inst.casestudyController.CaseStudy.tryGetPageByUID(uid, out p));
			return p;
		}

		[Fact]
		public void TheProgressBarUnfoldsASectionOpensUnlockedPagesAndKeepsHiddenAndLockedOnesOut()
		{
			openCase(true);

			Assert.True(Find(Bar + "PresentationEntries/Meet the patientEntryButton").Size.y > 0);
			Assert.Null(Find(Bar + "HiddenSection"));
			Assert.Equal(cuiButton.ButtonState.Disabled, state(Bar + "LinksEntries/LinksEntryButton"));
			click(Bar + "Work-upSection");
			Assert.True(Shows(Bar + "Work-upEntries"));
			Assert.False(Shows(Bar + "PresentationEntries"));
			Assert.False(Shows(Bar + "Work-upEntries/Lab resultsEntryButton"));
			click(Bar + "Work-upEntries/DiagnosisEntryButton");
			Assert.Equal("Meet the patient", page());

			// The first page's block unlocks and highlights the next after a second.
			Assert.True(WaitFor(() => state(Bar + "PresentationEntries/HistoryEntryButton") != cuiButton.ButtonState.Disabled));
			click(Bar + "PresentationSection");
			click(Bar + "PresentationEntries/HistoryEntryButton");
			Assert.Equal("History", page());

			// The last section's last entry fits on the bar.
			click(Bar + "QuestionsSection");
			cuiWindow last = Find(Bar + "QuestionsEntries/Group submitEntryButton"), bar = Find(Bar.TrimEnd('/'));
			Assert.True(last.Size.y > 0 && last.ScreenPos.y + last.Size.y <= bar.ScreenPos.y + bar.Size.y);
		}

		[Fact]
		public void ACasePagesOwnTitleAndBodyShowInsideThePage()
		{
			openCase(false);

			cuiLabel title = (cuiLabel)Find("CaseStudy/ContentPane/PageGroup.Meet the patient/Page/Title");
			cuiLabel body = (cuiLabel)Find("CaseStudy/ContentPane/PageGroup.Meet the patient/Page/Body");
			Assert.Equal("Case study", title.Value);
			Assert.Equal("Read the page, then go on.", body.Value);
			Assert.True(title.Size.x > 0 && title.Size.y > 0 && body.Size.x > 0 && body.Size.y > 0);
			Assert.True(body.ScreenPos.y >= title.ScreenPos.y + title.Size.y);
		}

		[Fact]
		public void LinksInAPagesTextOpenCasePagesAndWebLinksGoToTheBrowser()
		{
			openCase(false);
			const string links = "CaseStudy/ContentPane/PageGroup.Links/Page/";
			click(Bar + "LinksSection");
			click(Bar + "LinksEntries/LinksEntryButton");
			Assert.Equal("Links", page());

			click(links + "PrevLink");
			Assert.Equal("References", page());
			click("CaseStudy/NextButton");
			click(links + "NextLink");
			Assert.Equal("One event", page());
			click("CaseStudy/PrevButton");
			click(links + "FirstLink");
			Assert.Equal("Meet the patient", page());
			click(Bar + "LinksSection");
			click(Bar + "LinksEntries/LinksEntryButton");
			click(links + "HiddenLink");
			Assert.Equal("Hidden page", page());

			click(Bar + "LinksSection");
			click(Bar + "LinksEntries/LinksEntryButton");
			click(links + "WebLink");
			click(links + "WebButton");
			Assert.Equal(new[] { "https://example.org/", "http://example.org/case" }, EngineHost.OpenedURLs);
			Assert.Equal("Links", page());
		}

		[Fact]
		public void EachBlockConditionSendsItsMessagesToTheCaseAndEachCompletionIsSaved()
		{
			openCase(true);
			const string pageButton = "CaseStudy/ContentPane/PageGroup.{0}/Page/{1}";
			string user = Path.Combine(persistent, ProjectController.ResourceProject.sable_game_name, "student@example.com");
			CaseStudyView view = CyviNia.inst.casestudyController.CaseView;

			// F5 unlocks the next page the bar shows, past the hidden lab results.
			click("CaseStudy/NextButton");
			click(Bar + "Work-upSection");
			Assert.Equal(cuiButton.ButtonState.Disabled, state(Bar + "Work-upEntries/DiagnosisEntryButton"));
			EngineHost.PressKey(KeyCode.F5);
			EngineHost.Step();
			Assert.NotEqual(cuiButton.ButtonState.Disabled, state(Bar + "Work-upEntries/DiagnosisEntryButton"));

			// An immediate block (links page), then one event: complete, unlock and highlight the
			// next page with a pop-up.
			for (int i = 0; i < 5; i++)
				click("CaseStudy/NextButton");
			Assert.Equal("One event", page());
			click(string.Format(pageButton, "One event", "DoneButton"));
			Assert.True(casePage("case-event").isCompleted);
			Assert.False(casePage("case-events").locked);
			Assert.Same(Find(Bar + "EventsEntries/Two eventsEntryButton"), Find(Bar + "EventsEntries/Two eventsEntryButton/highlightWindow").Parent);
			Assert.True(Shows("CaseStudy/PopupAlert"));
			Assert.Contains("<isCompleted>true</isCompleted>", pageXml(user, "case-event"));

			// OR on either button starts the guide; AND on both ends it, completing this page
			// and unlocking the next.
			click("CaseStudy/NextButton");
			click(string.Format(pageButton, "Two events", "AButton"));
			Assert.True(view.GuideButtonEnabled);
			Assert.True(casePage("case-bar").locked);
			click(string.Format(pageButton, "Two events", "BButton"));
			Assert.True(casePage("case-events").isCompleted);
			Assert.False(casePage("case-bar").locked);

			// The bar stays read-only until Done; then the hidden page shows, the end page moves
			// first in its section and is unlocked.
			click("CaseStudy/NextButton");
			Assert.True(view.ReadOnlyProgressBar);
			click(Bar + "PresentationSection");
			Assert.Equal("Press Done first.", ((cuiLabel)Find("CaseStudy/PopupAlert/Message")).Value);
			click(string.Format(pageButton, "Progress bar", "DoneButton"));
			Assert.False(view.ReadOnlyProgressBar);
			Assert.True(casePage("p3").ShowInProgressBar);
			cuiWindow progress = Find(Bar + "ProgressEntries");
			Assert.Equal("The endEntryButton", progress.SubWindows[0].Name);
			Assert.True(progress.SubWindows[0].RelativePos.y < progress.SubWindows[1].RelativePos.y);
			Assert.False(casePage("case-end").locked);

			// F5 on the last page the bar shows does nothing.
			click(Bar + "ProgressEntries/The endEntryButton");
			Assert.Equal("The end", page());
			CyviNia.inst.unlockNextPage();
			Assert.Equal("The end", page());
		}

		static string pageXml(string user, string uid)
		{
			XDocument saved = XDocument.Load(Path.Combine(user, "case_v2.xml"));
			return saved.Descendants("Page").First(p => (string)p.Attribute("UID") == uid).ToString();
		}
	}
}
