using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Castle;
using Castle.Serialization;
using CyleTia;
using CyleTia.Configuration;
using UnityEngine;
using Xunit;
using static Tests.ProgramRun;

namespace Tests
{
	/// <summary>
	/// The cloud save: restore after sign-in, sync after a page and from the menu bar's status
	/// button, the save sent on exit, and the unthreaded request manager. Each test has a stand-in
	/// server of its own (ports 8135-8139).
	/// </summary>
	public class CloudSaveJobsTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "CloudSave_" + Guid.NewGuid().ToString("N"));
		cmWebConnectionInterface connection;
		cuiLabel statusLabel;
		readonly List<string> statuses = new List<string>();

		public void Dispose()
		{
			if (connection != null)
				connection.close();
			End(persistent);
		}

		/// <summary>
		/// The scene as start/ makes it, on one machine's persistent folder, with the connection
		/// CastleSetup would make from a server.conf pointed at the test's own server.
		/// </summary>
		void startProgram(OwnSableServer server, string machine)
		{
			if (connection != null)
				connection.close();
			ResetProject();
			Start(CyleTia.Module.PlayerType.CaseModule, Path.Combine(persistent, machine), setUp: sable =>
			{
				cmConfiguration config;
				Assert.True(cmConfiguration.Read(Path.Combine(server.MakeAssets("SABLEv2", "v2"), "server.conf"), out config));
				sable.castleConnection = connection = cmFactory.make(sable.applicationName, string.Empty, config);
			});
			statusLabel = (cuiLabel)Find("SimpleMenuBar/StatusButton/StatusLabel");
			statuses.Clear();
			Frame = frame;
		}

		/// <summary>
		/// One frame of the run's clicks, typing and waits; the menu bar's status label is noted
		/// each time it changes.
		/// </summary>
		void frame()
		{
			EngineHost.Step();
			if (statusLabel != null && (statuses.Count == 0 || statuses[statuses.Count - 1] != statusLabel.Value))
				statuses.Add(statusLabel.Value);
		}

		string page()
		{
			return PageIn("CaseStudy/ContentPane");
		}

		string userFolder(string machine)
		{
			return Path.Combine(persistent, machine, ProjectController.ResourceProject.sable_game_name, "student@example.com");
		}

		/// <summary>
		/// The attempt's id in the user folder's sessionInfo.xml: a save syncs only then.
		/// </summary>
		static bool hasAttemptId(string user)
		{
			string session = Path.Combine(user, "sessionInfo.xml");
			return File.Exists(session) && Regex.IsMatch(File.ReadAllText(session), "<assignment_attempt>[0-9]+<");
		}

		/// <summary>
		/// A new attempt's first save syncs at once, and fails when the attempt has no id yet; it
		/// has ended, and the attempt has its id.
		/// </summary>
		bool newAttemptSettled(string machine)
		{
			return WaitFor(() => hasAttemptId(userFolder(machine)) && (statusLabel.Value == "Alert" || statusLabel.Value == "Synced."));
		}

		/// <summary>
		/// The page the server's copy of the save was on: the archive unpacked, its case model read.
		/// </summary>
		static string serverPage(OwnSableServer server)
		{
			string[] saves = Directory.GetFiles(Path.Combine(server.DataDir, "saves"), "*.txt");
			if (saves.Length == 0 || new FileInfo(saves[0]).Length == 0)
				return null;
			string archive = Path.Combine(server.DataDir, "check.cecf"), to = Path.Combine(server.DataDir, "check");
			File.WriteAllBytes(archive, Convert.FromBase64String(File.ReadAllText(saves[0])));
			CompressionHelper.DecompressToDirectory(archive, to);
			Match m = Regex.Match(File.ReadAllText(Path.Combine(to, "case_v2.xml")), "<CurrentPageID>([^<]+)<");
			return m.Groups[1].Value;
		}

		// Auto-sync after a page, and the status button.
		[Fact]
		public void AfterAutoSyncAfterAPagesSaveIsSentAndTheStatusButtonSendsAtOnce()
		{
			using (OwnSableServer server = new OwnSableServer(8135))
			{
				startProgram(server, "m1");
				CloudSyncConfiguration sync = new CloudSyncConfiguration();
				sync.AutoSyncAfter_Secs = 3600;
				ProjectController.ResourceProject.appendConfig(sync);
				SignIn(startOver: null);
				Assert.True(WaitFor(() => Shows("CaseStudy") && page() == "Meet the patient"));
				Assert.True(newAttemptSettled("m1"));

				// Within AutoSyncAfter of the last sync the page's save asks for one.
				Click("CaseStudy/NextButton");
				Assert.True(WaitFor(() => statusLabel.Value == "Sync"));
				statuses.Clear();
				Click("SimpleMenuBar/StatusButton");
				Assert.True(WaitFor(() => statusLabel.Value == "Synced."));
				Assert.Equal(new[] { "Sync", "Syncing...", "Synced." }, statuses);
				Assert.Equal("ref-p2", serverPage(server));

				// Once AutoSyncAfter has passed since that sync, the next page's save is sent by itself.
				sync.AutoSyncAfter_Secs = 1;
				Thread.Sleep(1100);
				statuses.Clear();
				Click("CaseStudy/NextButton");
				Assert.True(WaitFor(() => statuses.Count > 1 && statusLabel.Value == "Synced."));
				Assert.Equal(new[] { "Syncing...", "Synced." }, statuses.GetRange(statuses.Count - 2, 2));
				Assert.Equal("ref-p3", serverPage(server));
			}
		}

		// Restore after sign-in.
		[Fact]
		public void SignInUnpacksTheServersNewerCopyOnASecondMachineAndOverOlderLocalFiles()
		{
			using (OwnSableServer server = new OwnSableServer(8136))
			{
				startProgram(server, "m1");
				SignIn(startOver: null);
				Assert.True(WaitFor(() => Shows("CaseStudy") && page() == "Meet the patient"));
				Assert.True(newAttemptSettled("m1"));
				Click("CaseStudy/NextButton");
				Assert.True(WaitFor(() => statusLabel.Value == "Sync"));
				Click("SimpleMenuBar/StatusButton");
				Assert.True(WaitFor(() => statusLabel.Value == "Synced."));

				// A second machine has no local files: the server's copy is unpacked.
				startProgram(server, "m2");
				SignIn(startOver: null);
				Assert.True(WaitFor(() => Shows("ContinueCaseView")));
				Assert.True(File.Exists(Path.Combine(userFolder("m2"), "case_v2.xml")));
				Click("ContinueCaseView/ContinueButton");
				Assert.True(WaitFor(() => Shows("CaseStudy") && page() == "History"));
				// The first save after a continue is sent at once.
				Click("CaseStudy/NextButton");
				Assert.True(WaitFor(() => statusLabel.Value == "Synced."));

				// The first machine's files are older than the server's copy now.
				startProgram(server, "m1");
				SignIn(startOver: null);
				Assert.True(WaitFor(() => Shows("ContinueCaseView")));
				Click("ContinueCaseView/ContinueButton");
				Assert.True(WaitFor(() => Shows("CaseStudy") && page() == "Lab results"));
			}
		}

		/// <summary>
		/// The start program in a process of its own (the program ends its process on quit), on a
		/// copy of the Assets whose server.conf points at the given server.
		/// </summary>
		sealed class StartRun : IDisposable
		{
			readonly Process proc;
			readonly StringBuilder output = new StringBuilder();
			int waits;

			public StartRun(OwnSableServer server, string persistent)
			{
				string assets = server.MakeAssets("SABLEv2", "v2");
				string from = Path.Combine(TestScene.RepoRoot, "002_CyleTia", "Assets");
				foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				{
					string to = Path.Combine(assets, file.Substring(from.Length + 1));
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					if (!File.Exists(to))
						File.Copy(file, to);
				}
				string exe = Path.Combine(TestScene.RepoRoot, "start", "bin", "Debug", "net48", "Start.exe");
				ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" --persistent \"" + persistent + "\" --data \"" + assets + "\" --run-type CaseModule");
				info.UseShellExecute = false;
				info.RedirectStandardInput = true;
				info.RedirectStandardOutput = true;
				proc = Process.Start(info);
				proc.OutputDataReceived += (s, e) =>
				{
					lock (output)
					{
						output.AppendLine(e.Data);
						if (e.Data == "> wait 2")
							waits++;
					}
				};
				proc.BeginOutputReadLine();
				proc.StandardInput.AutoFlush = true;
			}

			public bool Ended { get { return proc.HasExited; } }

			public string Output { get { lock (output) return output.ToString(); } }

			/// <summary>
			/// Output from here on only.
			/// </summary>
			public void Forget()
			{
				lock (output) output.Clear();
			}

			int Waits { get { lock (output) return waits; } }

			public void Send(params string[] lines)
			{
				foreach (string line in lines)
					proc.StandardInput.WriteLine(line);
			}

			/// <summary>
			/// Lets frames run (after a dump each time when asked) until done holds or the run ends;
			/// each "wait 2" is sent once the program has taken the last.
			/// </summary>
			public bool RunUntil(Func<bool> done, bool dump = false, double seconds = 30)
			{
				DateTime end = DateTime.Now.AddSeconds(seconds);
				while (!done() && !proc.HasExited && DateTime.Now < end)
				{
					int taken = Waits;
					try { Send(dump ? "dump\nwait 2" : "wait 2"); } catch (IOException) { }
					while (Waits == taken && !proc.HasExited && DateTime.Now < end)
						Thread.Sleep(20);
				}
				return done();
			}

			public void Dispose()
			{
				if (!proc.HasExited)
					proc.Kill();
				proc.WaitForExit(5000);
			}
		}

		// Exit.
		[Fact]
		public void ExitsYesWaitsForTheSyncOnItsWayAfterAFailureRetrySendsTheSaveAndTheRunEnds()
		{
			using (OwnSableServer server = new OwnSableServer(8137))
			using (StartRun run = new StartRun(server, persistent))
			{
				string user = Path.Combine(persistent, "CyleTiaDemo", "student@example.com");
				run.Send("wait 40", "click Login/SableAccount/User/UserField", "type student@example.com", "key Tab", "type student1", "key Return",
					"wait 200", "click TrackSelectionView/Full CaseButton", "click TrackSelectionView/SubmitButton");
				Assert.True(run.RunUntil(() => hasAttemptId(user) && Regex.IsMatch(run.Output, "SaveRequestManager (Failed|Success)SendingSave")));
				run.Forget();
				run.Send("click CaseStudy/NextButton");
				Assert.True(run.RunUntil(() => Regex.IsMatch(run.Output, "StatusLabel \\[.*\"Sync\""), true));
				server.Stop();

				// Exit right after the status button's sync began: the quit waits for it, and it fails.
				run.Forget();
				run.Send("click SimpleMenuBar/StatusButton", "click SimpleMenuBar/QuitButton", "click SimpleMenuBar/ExitBG/YesButton");
				Assert.True(run.RunUntil(() => run.Output.Contains(QuitView.FailedMessage.Split('\n')[0]), true));
				string failed = run.Output.Substring(run.Output.IndexOf(QuitView.FailedMessage.Split('\n')[0]));
				Assert.Contains("RetryButton [", failed);
				Assert.Contains("CloseButton [", failed);
				Assert.False(run.Ended);

				server.Start();
				run.Send("click QuitView/RetryButton");
				Assert.True(run.RunUntil(() => run.Ended));
				Assert.Equal("ref-p2", serverPage(server));
			}
		}

		SaveRequestManager managerOn(OwnSableServer server, string folder, params string[] files)
		{
			if (connection == null)
			{
				TestScene.Open();
				EngineHost.DataPath = server.MakeAssets("SABLEv2", "v2");
				CastleSetup setup = new GameObject("CastleSetup").AddComponent<CastleSetup>();
				EngineHost.Step();
				connection = setup.castleConnection;
				cmWebConnection_SableAPI_v2 web = (cmWebConnection_SableAPI_v2)connection;
				web.ApplicationKey = "cyletia";
				web.startAuthenication("student@example.com", "student1");
				Assert.True(WaitFor(() => web.AuthenticationSuccess));
				web.requestAssignmentID();
				Assert.True(WaitFor(() => int.TryParse(web.AssignmentID, out _)));
			}
			string dir = Path.Combine(persistent, folder, "student");
			Directory.CreateDirectory(dir);
			for (int i = 0; i < files.Length; i++)
				File.WriteAllText(Path.Combine(dir, "f" + i + ".xml"), files[i]);
			return new SaveRequestManager((cmWebConnection_SableAPI_v2)connection, dir);
		}

		// The unthreaded request manager.
		[Fact]
		public void TheUnthreadedManagerSendsTheFolderAndASecondMachinesEmptyFolderGetsItBack()
		{
			using (OwnSableServer server = new OwnSableServer(8138))
			{
				SaveRequestManager saves = managerOn(server, "m1", "<Case page=\"p3\"/>");
				Assert.True(saves.InitiateCloudSave());
				Assert.True(WaitFor(() => saves.Status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave));

				SaveRequestManager restore = managerOn(server, "m2");
				bool finished = false;
				restore.OnFinished += () => finished = true;
				restore.InitiateSaveRequest();
				Assert.True(WaitFor(() => finished));
				Assert.Equal(SaveRequestManager.SaveRequestStatus.SuccessWritingFile, restore.Status);
				Assert.Equal("<Case page=\"p3\"/>", File.ReadAllText(Path.Combine(persistent, "m2", "student", "f0.xml")));
			}
		}

		[Fact]
		public void ASaveWaitsOutALockHeldElsewhereAndASkippedRequestLeavesTheNextOnesWorking()
		{
			using (OwnSableServer server = new OwnSableServer(8139))
			{
				SaveRequestManager saves = managerOn(server, "m1", "<Case/>");
				object writer = new object();
				Assert.True(saves.tryLockDirectory(writer));
				Assert.True(saves.InitiateCloudSave());
				EngineHost.Step(3);
				Assert.Equal(SaveRequestManager.SaveRequestStatus.CompressingSavedData, saves.Status);
				saves.tryUnlockDirectory(writer);
				Assert.True(WaitFor(() => saves.Status == SaveRequestManager.SaveRequestStatus.SuccessSendingSave));

				// Skip while the saved attempts are asked for (the cloud-save view's Skip).
				saves.InitiateSaveRequest();
				saves.CancelConnections(null);
				Assert.True(saves.ReadyToCloudSave);
				bool finished = false;
				saves.OnFinished += () => finished = true;
				saves.InitiateSaveRequest();
				Assert.True(WaitFor(() => finished));
			}
		}
	}
}
