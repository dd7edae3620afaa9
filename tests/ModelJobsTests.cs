/*
 * Tests the project model without a full program start. A CyviNia player on a test scene
 * deserializes the shipped modules, moves through case pages along tracks, serializes a session to
 * a temporary folder and loads it back. UpdateFromNinePointNine applies only to projects at
 * version "0.9", raises them to "1.0" and counts its runs. The save test rewrites the saved
 * version to "0.9" and expects loading to run that updater exactly once. userFolder sets CyviNia's
 * static serialize path, so tests that save must call it before serializing.
 */
using System.IO;
using Castle;
using Castle.Serialization;
using CyleTia;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Brings a save from version 0.9 up to 1.0, as a release's updater would.
	/// </summary>
	public class UpdateFromNinePointNine : ProjectUpdater
	{
		/// <summary>
		/// Static and shared by all instances, so the save test resets it to 0 just before loading.
		/// </summary>
		public static int runs;

		public bool validToApply(Project project)
		{
			return project.version == "0.9";
		}

		public void applyUpdate(Project project)
		{
			runs++;
			// After this line validToApply is false, so a second check cannot apply the update
			// again.
			project.version = "1.0";
		}
	}

	public class ModelJobsTests
	{
		readonly cuiWindowManagerMulti_Unity3DOrtho mgr;

		public ModelJobsTests()
		{
			// Each test gets its own scene. Only the save test hands the scene's window manager to
			// its player.
			mgr = TestScene.Open();
		}

		static CyviNia casePlayer()
		{
			CyviNia player = new GameObject("CyviNia").AddComponent<CyviNia>();
			player.RunType = Module.PlayerType.CaseModule;
			player.menuBar = new CyleTia.MenuBar.MenuBar();
			return player;
		}

		static string userFolder(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "CastleTests", name);
			// Removes the folder's earlier contents recursively, so the file checks only see what
			// this run wrote.
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			// A static path, shared by every player in the process.
			CyviNia.serializeDataPath = dir;
			return dir;
		}

		[Fact]
		public void ResourceProjectLoadsEveryModuleWithPagesSectionsAndTracks()
		{
			CyviNia player = casePlayer();
			player.DeserializeFreshModules();

			// These counts describe the shipped resource project on the default track.
			Assert.Equal(9, player.project.Module.Count);
			Assert.Equal(2, ((iTrackable)player.casestudy).Tracks.Count);
			Assert.Equal(11, player.casestudy.iSections.Count);
			Assert.Equal(48, player.casestudy.iPages.Count);
			Assert.Equal(5, player.guide.iPages.Count);
			Assert.Equal(3, player.glossary.iEntries.Count);
			Assert.Equal(2, player.periodicTable.iEntries.Count);
		}

		[Fact]
		public void CaseNavigationFollowsTheCurrentTrack()
		{
			CyviNia player = casePlayer();
			player.DeserializeFreshModules();
			iCase c = player.casestudy;

			iPage history, next, prev;
			Assert.True(c.tryGetPageByUID("p2", out history));
			// After p2, the next page is "Lab results", which is hidden from the progress bar.
			Assert.True(c.tryGetNextPage(history, out next));
			Assert.Equal("Lab results", next.Name);
			Assert.False(next.ShowInProgressBar);
			Assert.True(c.tryGetPrevPage(next, out prev));
			Assert.Equal("History", prev.Name);

			((iTrackable)c).CurrentTrackID = "track-short";
			Assert.Single(c.iSections);
			Assert.Equal(new[] { "Meet the patient", "Diagnosis" }, new[] { c.iPages[0].Name, c.iPages[1].Name });
			// On the short track, p2 is no longer reachable.
			Assert.False(c.tryGetPageByUID("p2", out history));
		}

		[Fact]
		public void SavedAttemptLoadsBackAndItsUpdaterRunsOnce()
		{
			CastleSetup setup = new GameObject("CastleSetup").AddComponent<CastleSetup>();
			setup.applicationName = "CyleTia";
			CyviNia player = casePlayer();
			player.mgr = mgr;
			player.sable = setup;
			player.runAuth = false;
			EngineHost.Step(19);
			string dir = userFolder("ModelJobs-save");
			player.DeserializeFreshModules();
			((iTrackable)player.casestudy).CurrentTrackID = "track-short";
			player.casestudy.CurrentPageID = "short-p4";
			player.casestudy.iPages[0].isCompleted = true;

			player.SerializeAllModules();
			foreach (string file in new[] { "project.xml", "case_v2.xml", "guide.xml", "sessionInfo.xml" })
				Assert.True(File.Exists(Path.Combine(dir, file)), file);
			string projectXml = Path.Combine(dir, "project.xml");
			// Marks the saved project as version 0.9 so the updater applies on load.
			File.WriteAllText(projectXml, File.ReadAllText(projectXml).Replace("<version>1.0</version>", "<version>0.9</version>"));

			UpdateFromNinePointNine.runs = 0;
			CyviNia back = casePlayer();
			back.DeserializeModules(dir);
			Assert.Equal(1, UpdateFromNinePointNine.runs);
			Assert.Equal("1.0", back.project.version);
			Assert.Equal("track-short", ((iTrackable)back.casestudy).CurrentTrackID);
			Assert.Equal("short-p4", back.casestudy.CurrentPageID);
			Assert.True(back.casestudy.iPages[0].isCompleted);
			// Only the first page's completion was set, so the second page must load back not
			// completed.
			Assert.False(back.casestudy.iPages[1].isCompleted);
			Assert.Equal(3, back.glossary.iEntries.Count);
			Assert.Equal(2, back.periodicTable.iEntries.Count);
		}

		[Fact]
		public void FreshStartAfterASaveReadsTheShippedModulesAgain()
		{
			CyviNia player = casePlayer();
			userFolder("ModelJobs-restart");
			player.DeserializeFreshModules();
			player.casestudy.CurrentPageID = "ref-p2";
			player.SerializeAllModules();

			player.DeserializeFreshModules();
			Assert.NotNull(player.casestudy);
			Assert.NotNull(player.guide);
			// A fresh deserialize resets CurrentPageID to empty, even though a page was saved just
			// before.
			Assert.Equal(string.Empty, player.casestudy.CurrentPageID);
		}
	}
}
