using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Castle;
using Castle.Serialization;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// A stand-in server of the tests' own (stubs/SableServer) on its own port and temp data folder.
	/// </summary>
	sealed class OwnSableServer : IDisposable
	{
		/// <summary>
		/// Used on the server's command line, by the readiness probe in Start and in the URLs that
		/// MakeAssets writes.
		/// </summary>
		public readonly int Port;
		/// <summary>
		/// Unique for each instance and unchanged by Stop and Start, so the saves and metrics.txt
		/// outlast a restart; Dispose deletes it.
		/// </summary>
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "SableTest_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Null after Stop; each Start replaces it.
		/// </summary>
		Process proc;

		public OwnSableServer(int port)
		{
			Port = port;
			// So a constructed server already accepts connections, or the constructor has thrown
			// TimeoutException.
			Start();
		}

		public void Start()
		{
			string exe = Path.Combine(TestScene.RepoRoot, "stubs", "SableServer", "bin", "Debug", "net48", "SableServer.exe");
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" --port " + Port + " --data \"" + DataDir + "\"");
			info.UseShellExecute = false;
			info.RedirectStandardOutput = true;
			proc = Process.Start(info);
			// The redirected output is read and dropped, so the child does not stall on a full
			// pipe.
			proc.OutputDataReceived += (s, e) => { };
			proc.BeginOutputReadLine();
			DateTime end = DateTime.Now.AddSeconds(15);
			while (DateTime.Now < end)
			{
				try
				{
					using (TcpClient c = new TcpClient("127.0.0.1", Port))
						return;
				}
				catch (SocketException)
				{
					Thread.Sleep(100);
				}
			}
			throw new TimeoutException("SableServer did not start on " + Port);
		}

		public void Stop()
		{
			// On a server already stopped this only clears proc; otherwise it kills the process
			// and waits up to 5 seconds for it to exit.
			if (proc != null && !proc.HasExited)
			{
				proc.Kill();
				proc.WaitForExit(5000);
			}
			proc = null;
		}

		public string Metrics
		{
			get
			{
				string file = Path.Combine(DataDir, "metrics.txt");
				// An empty string before the server writes any metric, so the tests' Contains
				// checks stay false until then.
				return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
			}
		}

		/// <summary>
		/// A temp Application.dataPath holding a server.conf of the given kind pointed at this server.
		/// </summary>
		public string MakeAssets(string kind, string prefix)
		{
			// One folder for each kind, so folders for different kinds can coexist; a second call
			// with the same kind overwrites its server.conf.
			string dir = Path.Combine(DataDir, "Assets_" + kind);
			Directory.CreateDirectory(dir);
			string url = "http://127.0.0.1:" + Port + "/" + prefix;
			File.WriteAllText(Path.Combine(dir, "server.conf"),
				"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<cmConfiguration>\n" +
				"\t<Server>" + kind + "</Server>\n\t<ApiVersion>2</ApiVersion>\n" +
				"\t<ServerURL>" + url + "</ServerURL>\n" +
				"\t<AuthenticationURL>" + url + "/auth</AuthenticationURL>\n" +
				"\t<AssignmentURL>" + url + "/assignment</AssignmentURL>\n" +
				"\t<MetricURL>" + url + "/metrics</MetricURL>\n" +
				"\t<ForgotPasswordURL>" + url + "/forgot</ForgotPasswordURL>\n" +
				"\t<ProxyURL></ProxyURL>\n" +
				"\t<DataSaveURL>" + url + "/data</DataSaveURL>\n</cmConfiguration>\n");
			return dir;
		}

		public void Dispose()
		{
			Stop();
			// A folder that cannot be deleted because of an IOException is left behind; other
			// exceptions still propagate.
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}

	public class ConnectionJobsTests : IDisposable
	{
		cmWebConnectionInterface connection;

		public ConnectionJobsTests()
		{
			TestScene.Open();
			// Cleared so the attempt test can see the assignment id arrive in it.
			SessionLogManager.SessionID = null;
		}

		public void Dispose()
		{
			if (connection != null)
				connection.close();
		}

		/// <summary>
		/// The connection as the program makes it: CastleSetup on a GameObject, started by a frame,
		/// reads server.conf from Application.dataPath (optionally a temp one).
		/// </summary>
		T connect<T>(string dataPath = null) where T : class, cmWebConnectionInterface
		{
			// Without a path, EngineHost.DataPath keeps whatever it already holds.
			if (dataPath != null)
				EngineHost.DataPath = dataPath;
			CastleSetup setup = new GameObject("CastleSetup").AddComponent<CastleSetup>();
			setup.applicationName = "CyleTia";
			// CastleSetup builds its connection during this frame, so castleConnection is read
			// only after it.
			EngineHost.Step();
			connection = setup.castleConnection;
			// A connection of the wrong kind fails here as an assertion rather than as an invalid
			// cast.
			Assert.IsAssignableFrom<T>(connection);
			return (T)connection;
		}

		/// <summary>
		/// Steps frames until done holds, at most the given real seconds.
		/// </summary>
		static bool waitFor(Func<bool> done, double seconds = 10)
		{
			return ProgramRun.WaitFor(done, seconds);
		}

		static cmWebConnection_SableAPI_v2 signIn(cmWebConnection_SableAPI_v2 web, string user = "student@example.com", string password = "student1")
		{
			bool told = false;
			// Set on any reply, success or failure, so callers check the resulting state
			// themselves; each call has its own flag.
			web.onAuthentication += (sender, state) => told = true;
			web.startAuthenication(user, password);
			Assert.True(waitFor(() => told));
			return web;
		}

		static string requestAttempt(cmWebConnection_SableAPI_v2 web)
		{
			string id = null;
			// A failed reply becomes "failed", so the wait ends either way and the caller can
			// assert on it.
			web.onAssignmentRequestReply += (sender, success, assignmentID) => id = success ? assignmentID : "failed";
			web.requestAssignmentID();
			Assert.True(waitFor(() => id != null));
			return id;
		}

		[Fact]
		public void SignInReachesAuthSuccessForAKnownUserAndAuthFailedWithAMessageForAWrongPassword()
		{
			cmWebConnection_SableAPI_v2 web = signIn(connect<cmWebConnection_SableAPI_v2>());

			Assert.Equal(cmWebConnectionState.AUTH_SUCCESS, web.AuthenticationStatus);
			Assert.False(string.IsNullOrEmpty(web.SessionToken));
			Assert.Equal("Sam", web.AuthenticationReply.user_first_name);
			Assert.Equal("Student", web.AuthenticationReply.user_last_name);
			Assert.Equal("student", web.Role);
			Assert.Equal("101", web.CourseSectionID);

			// A second sign-in on the same connection replaces the earlier successful state.
			signIn(web, "student@example.com", "wrong");
			Assert.Equal(cmWebConnectionState.AUTH_FAILED, web.AuthenticationStatus);
			Assert.False(web.AuthenticationSuccess);
			Assert.Equal("Username and password combo not found", web.AuthenticationMessage);
		}

		[Fact]
		public void AssignmentAttemptAfterSignInGivesTheIdAndTheSessionLogHoldsIt()
		{
			cmWebConnection_SableAPI_v2 web = signIn(connect<cmWebConnection_SableAPI_v2>());

			string id = requestAttempt(web);

			Assert.Matches("^[0-9]+$", id);
			Assert.Equal(id, web.AssignmentID);
			Assert.Equal(id, SessionLogManager.SessionID);
		}

		[Fact]
		public void DataStoreListsSavesAndLoadsASave()
		{
			cmWebConnection_SableAPI_v2 web = signIn(connect<cmWebConnection_SableAPI_v2>());
			string id = requestAttempt(web);
			// The data store takes base64 text, here of a UTF-8 XML fragment, and must give it
			// back unchanged.
			string data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<save page=\"3\"/>"));

			// Nullable reply structs stay null until the callback runs, which is what the waits
			// test for.
			cmSableAPI_v2.StoreDatePacketReply? saved = null;
			web.saveToDataStore(id, data, (p, reply) => saved = reply);
			Assert.True(waitFor(() => saved != null));
			Assert.True(saved.Value.success);

			cmSableAPI_v2.ListStoreDataPacketReply? list = null;
			web.requestDataStoreList((p, reply) => list = reply);
			Assert.True(waitFor(() => list != null));
			Assert.Contains(list.Value.packages, a => a.assignID == id);

			cmSableAPI_v2.RetrieveDatePacketReply? loaded = null;
			web.loadFromDataStore(id, (p, reply) => loaded = reply);
			Assert.True(waitFor(() => loaded != null));
			Assert.Equal(data, loaded.Value.data);
		}

		[Fact]
		public void MetricsReachTheServerAndWaitInAllMetricsWhileItIsDown()
		{
			using (OwnSableServer server = new OwnSableServer(8131))
			{
				cmWebConnection_SableAPI_v2 web = connect<cmWebConnection_SableAPI_v2>(server.MakeAssets("SABLEv2", "v2"));
				web.ApplicationKey = "cyletia";
				web.RubricVersionID = "7";
				signIn(web);
				string local = Path.Combine(server.DataDir, "local");
				Directory.CreateDirectory(local);
				// The manager keeps its unsent metrics in the given local folder; StartFresh asks
				// for an id, and onAssignIdUpdate reports it.
				MetricManager metrics = new MetricManager(web, local);
				bool granted = false;
				metrics.onAssignIdUpdate += m => granted = true;
				metrics.StartFresh();
				Assert.True(waitFor(() => granted));

				cmManager.AddEvent("Q1", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "first", "A");
				Assert.True(waitFor(() => server.Metrics.Contains("Q1")));
				// An accented answer reaches the server as typed.
				cmManager.AddEvent("Q3", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "third", "Caf\u00e9");
				Assert.True(waitFor(() => server.Metrics.Contains("Caf\u00e9")));

				server.Stop();
				cmManager.AddEvent("Q2", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "second", "B");
				// With the server down, the event reaches AllMetrics.xml right after AddEvent,
				// with no frames stepped in between.
				Assert.Contains("Q2", File.ReadAllText(Path.Combine(local, "AllMetrics.xml")));

				server.Start();
				// Up to 20 seconds, so the queued Q2 has time to be resent after the restart.
				Assert.True(waitFor(() => server.Metrics.Contains("Q2"), 20));
				metrics.WebConnectionForOld.close();
			}
		}

		[Fact]
		public void UnsentMetricsInAllMetricsAreSentAfterARestart()
		{
			using (OwnSableServer server = new OwnSableServer(8133))
			{
				string assets = server.MakeAssets("SABLEv2", "v2");
				string local = Path.Combine(server.DataDir, "local");
				Directory.CreateDirectory(local);
				cmWebConnection_SableAPI_v2 web = connect<cmWebConnection_SableAPI_v2>(assets);
				web.RubricVersionID = "7";
				signIn(web);
				MetricManager metrics = new MetricManager(web, local);
				bool granted = false;
				metrics.onAssignIdUpdate += m => granted = true;
				metrics.StartFresh();
				Assert.True(waitFor(() => granted));
				server.Stop();
				cmManager.AddEvent("R1", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "restart", "C");
				// Closed while R1 is still unsent, so only AllMetrics.xml in the local folder
				// still holds it.
				web.close();

				server.Start();
				TestScene.Open();
				web = signIn(connect<cmWebConnection_SableAPI_v2>(assets));
				// A new manager on the same local folder finds R1 there and sends it with no new
				// event added.
				metrics = new MetricManager(web, local);
				Assert.True(waitFor(() => server.Metrics.Contains("R1"), 20));
				metrics.WebConnectionForOld.close();
			}
		}

		[Fact]
		public void FailedRepliesEndInAStateAndAFailedAttemptReply()
		{
			using (OwnSableServer server = new OwnSableServer(8134))
			{
				cmWebConnection_SableAPI_v2 web = signIn(connect<cmWebConnection_SableAPI_v2>(server.MakeAssets("SABLEv2", "v2")));
				server.Stop();

				// With the server stopped, the attempt request ends in a failed reply, and sign-in
				// ends in CANNOT_FIND_SERVER with its message.
				Assert.Equal("failed", requestAttempt(web));
				signIn(web);
				Assert.Equal(cmWebConnectionState.CANNOT_FIND_SERVER, web.AuthenticationStatus);
				Assert.Equal("Cannot find Server. Please check your internet connection.", web.AuthenticationMessage);

				// A transport fault that is no WebException (an address that is not http).
				web.Configuration.AuthenticationURL = "ftp://127.0.0.1:" + server.Port + "/v2/auth";
				// The ftp scheme makes the request fail in a way other than a WebException, which
				// ends in AUTH_ERROR.
				signIn(web);
				Assert.Equal(cmWebConnectionState.AUTH_ERROR, web.AuthenticationStatus);
			}
		}

		[Fact]
		public void AV1MetricTheServerKeepsRefusingIsSentThreeTimesThenDropped()
		{
			using (OwnSableServer server = new OwnSableServer(8140))
			using (HttpListener refusing = new HttpListener())
			{
				cmWebConnection_SableAPI_v1 web = connect<cmWebConnection_SableAPI_v1>(server.MakeAssets("SABLEv1", "v1"));
				web.startAuthenication("student@example.com", "student1");
				Assert.True(waitFor(() => web.AuthenticationSuccess));
				int posts = 0;
				// Answers every request with 401 and closes it; posts is counted with Interlocked
				// because the listener runs on a thread of its own.
				refusing.Prefixes.Add("http://127.0.0.1:8141/");
				refusing.Start();
				new Thread(() =>
				{
					try
					{
						while (true)
						{
							// GetContext throws once the listener is disposed at the end of the
							// using, which ends the loop through the empty catch.
							HttpListenerContext call = refusing.GetContext();
							Interlocked.Increment(ref posts);
							call.Response.StatusCode = 401;
							call.Response.KeepAlive = false;
							call.Response.Close();
						}
					}
					catch (Exception) { }
				}).Start();
				web.Configuration.MetricURL = "http://127.0.0.1:8141/metrics";

				web.onNewEvent(cmEvent.makeEvent("Refused", cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "kind", "v1"));
				// The connection sends one packet each 3 s while its queue is otherwise empty.
				Assert.True(waitFor(() => posts == 3, 12));
				// Four more seconds with no fourth post shows the event was dropped after its
				// third try.
				waitFor(() => posts > 3, 4);
				Assert.Equal(3, posts);
			}
		}

		[Theory]
		[InlineData("SABLEv1", "v1")]
		[InlineData("SABLE", "sable")]
		[InlineData("RESEARCH", "research")]
		public void OtherServerKindsSignInAndSendAMetric(string kind, string prefix)
		{
			// All three cases use port 8132.
			using (OwnSableServer server = new OwnSableServer(8132))
			{
				cmWebConnectionInterface web = connect<cmWebConnectionInterface>(server.MakeAssets(kind, prefix));
				web.startAuthenication("student@example.com", "student1");
				Assert.True(waitFor(() => web.AuthenticationSuccess));
				web.requestAssignmentID();
				// The session id leaves NoSession once this kind's attempt id has arrived.
				Assert.True(waitFor(() => SessionLogManager.SessionID != SessionLogManager.NoSession));

				cmManager.AddEvent("K_" + kind, cmEvent.EventClass.USER_CHOICE, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, "kind", kind);
				Assert.True(waitFor(() => server.Metrics.Contains("K_" + kind)));
			}
		}
	}
}
