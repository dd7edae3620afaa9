/*
 * Drives the program's scene by clicks and typing through the shared ProgramRun helpers and checks
 * which page the guide, glossary, periodic table and book show after each step. The case tests
 * start the case, sign in on a new attempt, then reach the links either by turning pages or
 * through the case's tabs. The book test builds its scene by hand instead of through Start. The
 * page helper reads the shown page from its window name, so the checks compare page names rather
 * than page contents.
 */
using System;
using System.IO;
using System.Linq;
using Castle;
using Castle.Serialization;
using CyleTia;
using CyleTia.Book;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The guide, glossary, periodic table and book as the learner reaches them from the program's
	/// start (the case's tabs and links; start/'s --book scene). The case runs need the stand-in
	/// server on 8123 (.ci/run starts it).
	/// </summary>
	public class GuideJobsTests : IDisposable
	{
		/// <summary>
		/// Each test gets a new GUID-named folder, since xUnit makes a new instance of the class
		/// for every test, so runs do not share saves or sessions.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "GuideJobs_" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// Dispose runs once per test, so End gets this test's folder.
			End(persistent);
		}

		void click(string path)
		{
			// The message carries the path, so a failure names the step whose window was absent or
			// hidden.
			Assert.True(Shows(path), "no window " + path);
			Click(path);
		}

		/// <summary>
		/// The page shown in a view's content area: its page window is "PageGroup.NAME".
		/// </summary>
		string page(string contentArea)
		{
			cuiWindow area = Find(contentArea);
			// Only a shown PageGroup window counts, so the hidden pages a content area keeps are
			// passed over.
			cuiWindow w = area == null ? null : area.SubWindows.Find(sub => sub.Name.StartsWith("PageGroup.") && sub.WindowShow);
			// For example, "PageGroup.Links" gives "Links". A missing area or no shown page gives
			// null, which a WaitFor condition treats as not yet.
			return w == null ? null : w.Name.Substring("PageGroup.".Length);
		}

		/// <summary>Clicks the term of a glossary or periodic-table list by its label.</summary>
		void clickTerm(string termGroup, string term)
		{
			// Matches on each term button's Label child, cast to cuiLabel, so every sub-window of
			// the group needs such a label.
			Click(Find(termGroup).SubWindows.Find(b => ((cuiLabel)b.getWindowByName("Label")).Value == term));
		}

		/// <summary>
		/// start/'s scene with the case run, signed in as the learner on a new attempt, on the
		/// case's first page.
		/// </summary>
		void startCase()
		{
			Start(CyleTia.Module.PlayerType.CaseModule, persistent);
			SignIn();
			Assert.True(WaitFor(() => page("CaseStudy/ContentPane") == "Meet the patient"));
		}

		/// <summary>The case's last page, the one with the guide, glossary and periodic-table links.</summary>
		void gotoReferences()
		{
			// Takes at most five Next clicks and stops as soon as References shows; the assert
			// below fails if the page lies further on.
			for (int i = 0; i < 5 && page("CaseStudy/ContentPane") != "References"; i++)
				click("CaseStudy/NextButton");
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		const string guidePage = "Guide/ContentPane/ManualContentParent";
		const string caseLinks = "CaseStudy/ContentPane/PageGroup.References/Page/";
		const string guideLinks = guidePage + "/PageGroup.Links/Page/";

		[Fact]
		public void AGuideLinkOnACasePageOpensTheGuideWhoseLinksTurnAndCloseIt()
		{
			startCase();
			gotoReferences();
			// A nonzero title height shows the links page has been laid out.
			Assert.NotEqual(0, Find(caseLinks + "Title").Size.y);

			click(caseLinks + "GuideLink");
			// The guide opens over later frames, so its page is waited for.
			Assert.True(WaitFor(() => page(guidePage) == "Links"));
			Assert.NotEqual(0, Find(guideLinks + "Title").Size.y);
			click(guideLinks + "GuidePrevLink");
			Assert.True(WaitFor(() => page(guidePage) == "Moving on"));
			click("Guide/NextPage.cuiButton");
			Assert.True(WaitFor(() => page(guidePage) == "Links"));
			click(guideLinks + "GuideNextLink");
			Assert.True(WaitFor(() => page(guidePage) == "Legend"));
			click("Guide/PreviousPage.cuiButton");
			Assert.True(WaitFor(() => page(guidePage) == "Links"));
			click(guideLinks + "GuideCloseLink");

			Assert.True(WaitFor(() => !Shows("Guide")));
			// Closing from a guide link returns to the case page it was opened from.
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void TheGuideTabOpensTheGuideWithItsLegendAndItsEndUnlocksCasePagesThenReturnsToTheCasePageWithItsOwnTexts()
		{
			startCase();
			click("CaseStudy/NextButton");
			Assert.Equal("History", page("CaseStudy/ContentPane"));

			click("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/GlossaryManualRadioGroup/ManualTab");
			Assert.True(WaitFor(() => page(guidePage) == "Welcome"));
			// The guide takes the place of the case view while it shows.
			Assert.False(Shows("CaseStudy"));
			Assert.IsType<CyleTia.Guide.GuideWithLegendView>(CyleTia.Guide.GuideController.guideView);
			for (int i = 0; i < 3; i++)
				click("Guide/NextPage.cuiButton");
			Assert.True(WaitFor(() => page(guidePage) == "Legend"));
			// The legend page's widget: the second segment, potassium switched off; the page
			// change that brought it closes only the full legend.
			Assert.True(Shows("Guide/Legend/LegendPage/Segment1"));
			Assert.False(Shows("Guide/Legend/LegendPage/Segment0"));
			Assert.True(Shows("Guide/Legend/LegendPage/Sodium"));
			Assert.False(Shows("Guide/Legend/LegendPage/Potassium"));

			iPage diagnosis, references;
			Assert.True(Shell.casestudy.tryGetPageByUID("p4", out diagnosis));
			Assert.True(Shell.casestudy.tryGetPageByUID("guide-refs", out references));
			// p4 stays locked until the guide is read to its end, the page after Legend.
			Assert.True(diagnosis.locked);
			click("Guide/NextPage.cuiButton");
			Assert.True(WaitFor(() => !diagnosis.locked));
			// The same step completes the guide-refs page and the guide itself.
			Assert.True(references.isCompleted);
			Assert.True(Shell.guide.Completed);

			click("Guide/ProgressBarParent/NonScrollingProceduralProgressBar/GlossaryManualGroup/ManualTab");
			Assert.True(WaitFor(() => !Shows("Guide")));
			Assert.Equal("History", page("CaseStudy/ContentPane"));
			// The case page's title is still its own text after the guide was shown.
			Assert.Equal("Case study", ((cuiLabel)Find("CaseStudy/ContentPane/PageGroup.History/Page/Title")).Value);
		}

		[Fact]
		public void AGlossaryLinkOpensItsTermInASortedListWhoseTermsOpenOnOneClickThatSearchNarrowsAndCloseReturns()
		{
			startCase();
			gotoReferences();

			click(caseLinks + "GlossaryLink");
			Assert.True(WaitFor(() => Shows("Glossary")));
			Assert.Equal("Synapse", ((cuiLabel)Find("Glossary/Guide.BodyText")).Value);
			// The lambda reads the list afresh on each call, so after typing it gives only the
			// terms still shown.
			Func<string[]> terms = () => Find("Glossary/RightScrollingWindow/TermGroup").SubWindows.Where(b => b.WindowShow)
				.Select(b => ((cuiLabel)b.getWindowByName("Label")).Value).ToArray();
			// The list is sorted, whatever order the terms are later visited in.
			Assert.Equal(new[] { "Axon", "Myelin", "Synapse" }, terms());
			foreach (string term in new[] { "Myelin", "Synapse", "Axon" }) {
				clickTerm("Glossary/RightScrollingWindow/TermGroup", term);
				Assert.True(WaitFor(() => page("Glossary/LeftScrollingWindow") == term));
			}

			click("Glossary/TextArea");
			TypeText("y");
			// Typing "y" keeps Myelin and Synapse and drops Axon.
			Assert.Equal(new[] { "Myelin", "Synapse" }, terms());
			TypeText("x");
			// With "yx" no term matches, yet the glossary stays open.
			Assert.Empty(terms());
			Assert.True(Shows("Glossary"));

			click("Glossary/CloseButton");
			Assert.False(Shows("Glossary"));
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void APeriodicTableLinkAndTheCasesPeriodicTableButtonOpenTheTableOnTheirElementWhoseElementsOpenOnOneClickAndCloseReturns()
		{
			startCase();
			gotoReferences();

			click(caseLinks + "PeriodicTableLink");
			Assert.True(WaitFor(() => Shows("PeriodicTable")));
			// The link opens the table on Potassium, and the tab below opens it on Sodium.
			Assert.Equal("Potassium", page("PeriodicTable/LeftScrollingWindow"));
			click("PeriodicTable/CloseButton");
			Assert.False(Shows("PeriodicTable"));

			click("CaseStudy/PeriodicTableTab");
			Assert.True(WaitFor(() => Shows("PeriodicTable")));
			Assert.Equal("Sodium", page("PeriodicTable/LeftScrollingWindow"));
			foreach (string element in new[] { "Potassium", "Sodium" }) {
				clickTerm("PeriodicTable/TermGroup", element);
				// No WaitFor is used here, so one click must show the element within that same
				// step.
				Assert.Equal(element, page("PeriodicTable/LeftScrollingWindow"));
			}
			click("PeriodicTable/CloseButton");
			Assert.False(Shows("PeriodicTable"));
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void TheBookOpensAPageFromItsContentsTurnsPagesAndFollowsAPageLink()
		{
			// start/'s --book scene: CastleSetup, then a BookController in place of CyviNia.
			Manager = TestScene.Open();
			Sable = Manager.gameObject.AddComponent<CastleSetup>();
			BookController book = Manager.gameObject.AddComponent<BookController>();
			book.mgr = Manager;
			book.sable = Sable;
			// Five steps give CastleSetup and the BookController time to load the contents.
			EngineHost.Step(5);
			const string toc = "TOC_ProgressBarView/NonScrollingProceduralProgressBar/SectionRadioGroup/";
			Func<string> title = () => ((cuiLabel)Find("Book/ContentPane").SubWindows[0].getWindowByName("Title")).Value;
			Func<string> number = () => ((cuiLabel)Find("Book/PageNumber")).Value;
			Assert.True(Shows(toc + "CellsEntries/The neuronEntryButton"));

			click(toc + "CellsEntries/SignalsEntryButton");
			// Choosing an entry hides the contents and opens the book at that entry's page, here
			// page 2.
			Assert.False(Shows("TOC_ProgressBarView"));
			Assert.Equal("2", number());
			click("Book/PrevButton");
			Assert.Equal("1", number());
			click("Book/NextButton");
			click("Book/NextButton");
			Assert.Equal("3", number());
			Assert.Equal("Links", title());

			// The page link jumps straight back to page 1.
			click("Book/ContentPane/BookPage/FirstPageLink");
			Assert.Equal("1", number());
			Assert.Equal("Neurons", title());

			click("TopBar/Strip/TOC");
			// The TOC button brings back the contents and hides the book.
			Assert.True(Shows("TOC_ProgressBarView"));
			Assert.False(Shows("Book"));
		}
	}
}
