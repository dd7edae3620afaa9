using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using CyleTia.Book;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The guide, glossary, periodic table and book as the learner reaches them from the program's
	/// start (the case's tabs and links; start/'s --book scene). The case runs need the stand-in
	/// server on 8123 (.ci/run starts it).
	/// </summary>
	public class GuideJobsTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "GuideJobs_" + Guid.NewGuid().ToString("N"));
		cuiWindowManagerMulti_Unity3DOrtho mgr;
		CastleSetup sable;
		CyviNia shell;

		public void Dispose()
		{
			if (sable != null && sable.castleConnection != null)
				sable.castleConnection.close();
			try { Directory.Delete(persistent, true); } catch (IOException) { }
			// The next run loads the process-wide project anew, as a new process would.
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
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
			Assert.True(w != null && w.WindowShow, "no window " + path);
			// Held two frames, as start/ does: the case's tabs act on the button being down.
			Vector2i centre = w.ScreenPos + w.Size / 2;
			TestScene.MouseAt(centre.x, centre.y);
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

		/// <summary>
		/// The page shown in a view's content area: its page window is "PageGroup.NAME".
		/// </summary>
		string page(string contentArea)
		{
			cuiWindow area = find(contentArea);
			cuiWindow w = area == null ? null : area.SubWindows.Find(sub => sub.Name.StartsWith("PageGroup.") && sub.WindowShow);
			return w == null ? null : w.Name.Substring("PageGroup.".Length);
		}

		/// <summary>
		/// start/'s scene with the case run, signed in as the learner on a new attempt, on the
		/// case's first page.
		/// </summary>
		void startCase()
		{
			mgr = TestScene.Open();
			EngineHost.PersistentDataPath = persistent;
			SimClickable.OnSimActionEvent = new Castle.Generics.ObservableEvent<string>();
			sable = mgr.gameObject.AddComponent<CastleSetup>();
			shell = mgr.gameObject.AddComponent<CyviNia>();
			shell.mgr = mgr;
			shell.sable = sable;
			shell.RunType = CyleTia.Module.PlayerType.CaseModule;
			shell.runAuth = true;
			EngineHost.Step(40);
			click("Login/SableAccount/User/UserField");
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("student1");
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step();
			Assert.True(waitFor(() => shows("TrackSelectionView") || shows("ContinueCaseView")));
			if (shows("ContinueCaseView"))
			{
				click("ContinueCaseView/StartOverFirstButton");
				click("ContinueCaseView/StartOverButton");
				Assert.True(waitFor(() => shows("TrackSelectionView")));
			}
			click("TrackSelectionView/Full CaseButton");
			click("TrackSelectionView/SubmitButton");
			Assert.True(waitFor(() => page("CaseStudy/ContentPane") == "Meet the patient"));
		}

		/// <summary>The case's last page, the one with the guide, glossary and periodic-table links.</summary>
		void gotoReferences()
		{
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

			click(caseLinks + "GuideLink");
			Assert.True(waitFor(() => page(guidePage) == "Links"));
			click(guideLinks + "GuidePrevLink");
			Assert.True(waitFor(() => page(guidePage) == "Moving on"));
			click("Guide/NextPage.cuiButton");
			Assert.True(waitFor(() => page(guidePage) == "Links"));
			click(guideLinks + "GuideNextLink");
			Assert.True(waitFor(() => page(guidePage) == "Legend"));
			click("Guide/PreviousPage.cuiButton");
			Assert.True(waitFor(() => page(guidePage) == "Links"));
			click(guideLinks + "GuideCloseLink");

			Assert.True(waitFor(() => !shows("Guide")));
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void TheGuideTabOpensTheGuideWithItsLegendAndItsEndUnlocksCasePagesThenReturnsToTheCasePage()
		{
			startCase();
			click("CaseStudy/NextButton");
			Assert.Equal("History", page("CaseStudy/ContentPane"));

			click("CaseStudy/ProgressBarArea/NonScrollingProceduralProgressBar/GlossaryManualRadioGroup/ManualTab");
			Assert.True(waitFor(() => page(guidePage) == "Welcome"));
			Assert.False(shows("CaseStudy"));
			Assert.IsType<CyleTia.Guide.GuideWithLegendView>(CyleTia.Guide.GuideController.guideView);
			for (int i = 0; i < 3; i++)
				click("Guide/NextPage.cuiButton");
			Assert.True(waitFor(() => page(guidePage) == "Legend"));
			// The legend page's widget: the second segment, potassium switched off; the page
			// change that brought it closes only the full legend.
			Assert.True(shows("Guide/Legend/LegendPage/Segment1"));
			Assert.False(shows("Guide/Legend/LegendPage/Segment0"));
			Assert.True(shows("Guide/Legend/LegendPage/Sodium"));
			Assert.False(shows("Guide/Legend/LegendPage/Potassium"));

			iPage diagnosis, references;
			Assert.True(shell.casestudy.tryGetPageByUID("p4", out diagnosis));
			Assert.True(shell.casestudy.tryGetPageByUID("guide-refs", out references));
			Assert.True(diagnosis.locked);
			click("Guide/NextPage.cuiButton");
			Assert.True(waitFor(() => !diagnosis.locked));
			Assert.True(references.isCompleted);
			Assert.True(shell.guide.Completed);

			click("Guide/ProgressBarParent/NonScrollingProceduralProgressBar/GlossaryManualGroup/ManualTab");
			Assert.True(waitFor(() => !shows("Guide")));
			Assert.Equal("History", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void AGlossaryLinkOpensItsTermInASortedListThatSearchNarrowsAndCloseReturns()
		{
			startCase();
			gotoReferences();

			click(caseLinks + "GlossaryLink");
			Assert.True(waitFor(() => shows("Glossary")));
			Assert.Equal("Synapse", ((cuiLabel)find("Glossary/Guide.BodyText")).Value);
			Func<string[]> terms = () => find("Glossary/RightScrollingWindow/TermGroup").SubWindows.Where(b => b.WindowShow)
				.Select(b => ((cuiLabel)b.getWindowByName("Label")).Value).ToArray();
			Assert.Equal(new[] { "Axon", "Myelin", "Synapse" }, terms());

			click("Glossary/TextArea");
			type("y");
			Assert.Equal(new[] { "Myelin", "Synapse" }, terms());
			type("x");
			Assert.Empty(terms());
			Assert.True(shows("Glossary"));

			click("Glossary/CloseButton");
			Assert.False(shows("Glossary"));
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void APeriodicTableLinkAndTheCasesPeriodicTableButtonOpenTheTableOnTheirElementAndCloseReturns()
		{
			startCase();
			gotoReferences();

			click(caseLinks + "PeriodicTableLink");
			Assert.True(waitFor(() => shows("PeriodicTable")));
			Assert.Equal("Potassium", page("PeriodicTable/LeftScrollingWindow"));
			click("PeriodicTable/CloseButton");
			Assert.False(shows("PeriodicTable"));

			click("CaseStudy/PeriodicTableTab");
			Assert.True(waitFor(() => shows("PeriodicTable")));
			Assert.Equal("Sodium", page("PeriodicTable/LeftScrollingWindow"));
			click("PeriodicTable/CloseButton");
			Assert.False(shows("PeriodicTable"));
			Assert.Equal("References", page("CaseStudy/ContentPane"));
		}

		[Fact]
		public void TheBookOpensAPageFromItsContentsTurnsPagesAndFollowsAPageLink()
		{
			// start/'s --book scene: CastleSetup, then a BookController in place of CyviNia.
			mgr = TestScene.Open();
			sable = mgr.gameObject.AddComponent<CastleSetup>();
			BookController book = mgr.gameObject.AddComponent<BookController>();
			book.mgr = mgr;
			book.sable = sable;
			EngineHost.Step(5);
			const string toc = "TOC_ProgressBarView/NonScrollingProceduralProgressBar/SectionRadioGroup/";
			Func<string> title = () => ((cuiLabel)find("Book/ContentPane").SubWindows[0].getWindowByName("Title")).Value;
			Func<string> number = () => ((cuiLabel)find("Book/PageNumber")).Value;
			Assert.True(shows(toc + "CellsEntries/The neuronEntryButton"));

			click(toc + "CellsEntries/SignalsEntryButton");
			Assert.False(shows("TOC_ProgressBarView"));
			Assert.Equal("2", number());
			click("Book/PrevButton");
			Assert.Equal("1", number());
			click("Book/NextButton");
			click("Book/NextButton");
			Assert.Equal("3", number());
			Assert.Equal("Links", title());

			click("Book/ContentPane/BookPage/FirstPageLink");
			Assert.Equal("1", number());
			Assert.Equal("Neurons", title());

			click("TopBar/Strip/TOC");
			Assert.True(shows("TOC_ProgressBarView"));
			Assert.False(shows("Book"));
		}
	}
}
