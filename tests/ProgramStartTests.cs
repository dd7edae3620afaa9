using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Castle;
using Castle.Serialization;
using Castle.Units;
using CyleTia;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ProgramStartTests : IDisposable
	{
		readonly string persistent = Path.Combine(Path.GetTempPath(), "ProgramStart_" + Guid.NewGuid().ToString("N"));
		cuiWindowManagerMulti_Unity3DOrtho mgr;
		CastleSetup sable;

		public void Dispose()
		{
			if (sable != null && sable.castleConnection != null)
				sable.castleConnection.close();
			try { Directory.Delete(persistent, true); } catch (IOException) { }
			// The run changed the process-wide project (configs, module models): the next run
			// loads it anew, as a new process would.
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(ProjectController).GetField("resourceProject", hidden).SetValue(null, null);
			typeof(ProjectController).GetField("_CurrentProject", hidden).SetValue(null, null);
			typeof(EditorProjectController).GetField("currentProject", hidden).SetValue(null, null);
		}

		/// <summary>
		/// The scene as start/ makes it: the window manager, CastleSetup and CyviNia on one
		/// GameObject, signing in (runAuth), on a fresh engine and fresh process-wide Castle state.
		/// </summary>
		void startProgram()
		{
			mgr = TestScene.Open();
			EngineHost.PersistentDataPath = persistent;
			BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(cmManager).GetField("cm", hidden).SetValue(null, null);
			typeof(Castle.Utilities.CoroutineManager).GetField("self", hidden).SetValue(null, null);
			sable = mgr.gameObject.AddComponent<CastleSetup>();
			CyviNia shell = mgr.gameObject.AddComponent<CyviNia>();
			shell.mgr = mgr;
			shell.sable = sable;
			shell.RunType = CyleTia.Module.PlayerType.GuideModule;
			shell.runAuth = true;
			EngineHost.Step(40);
		}

		cuiWindow find(string path)
		{
			cuiWindow w = mgr.getTopWindow();
			foreach (string name in path.Split('/'))
				w = w == null ? null : w.getWindowByName(name);
			return w;
		}

		void click(cuiWindow w)
		{
			Vector2i centre = w.ScreenPos + w.Size / 2;
			EngineHost.SetMousePosition(centre.x, Screen.height - centre.y);
			EngineHost.Step();
			EngineHost.SetMouseButton(0, true);
			EngineHost.Step();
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

		[Fact]
		public void CompressionHelperRoundTripsAFolderIntoAFreshOne()
		{
			string from = Path.Combine(persistent, "user");
			Directory.CreateDirectory(Path.Combine(from, "Modules"));
			File.WriteAllText(Path.Combine(from, "project.xml"), "<Project/>");
			File.WriteAllText(Path.Combine(from, "Modules", "case.xml"), "<Case page=\"2\"/>");
			string archive = Path.Combine(persistent, "up", "user.CompressedSave_7.cecf");
			string to = Path.Combine(persistent, "restored");

			CompressionHelper.CompressDirectory(from, archive);
			CompressionHelper.CompressDirectory(from, archive);
			CompressionHelper.DecompressToDirectory(archive, to);

			Assert.Equal("<Project/>", File.ReadAllText(Path.Combine(to, "project.xml")));
			Assert.Equal("<Case page=\"2\"/>", File.ReadAllText(Path.Combine(to, "Modules", "case.xml")));
		}

		[Fact]
		public void TheProgramStartsThroughCyviNiaToTheSignInWindowUnderTheMenuBar()
		{
			startProgram();

			Assert.True(find("Login").Show);
			Assert.IsAssignableFrom<cuiTextControlDynamic>(find("Login/SableAccount/User/UserField"));
			Assert.IsAssignableFrom<cuiTextControlDynamic>(find("Login/SableAccount/Pass/PassField"));
			Assert.IsAssignableFrom<cuiButton>(find("Login/SableAccount/SubmitButton"));
			Assert.False(find("Loading Screen").Show);
			Assert.Equal("v" + ProjectController.ResourceProject.version, ((cuiLabel)find("MenuBar/VersionLabel")).Value);
		}

		// Needs the stand-in server on 8123 (.ci/run starts it).
		[Fact]
		public void SigningInAsTheLearnerTypesItMakesTheUserFolderAndGoesOnToANewAttempt()
		{
			startProgram();
			click(find("Login/SableAccount/User/UserField"));
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("student1");
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step();

			string user = Path.Combine(persistent, ProjectController.ResourceProject.sable_game_name, "student@example.com");
			Assert.True(waitFor(() => File.Exists(Path.Combine(user, "sessionInfo.xml"))));
			Assert.False(find("Login").Show);
			Assert.Equal("student@example.com", dtManager.getDTManager().getText("User.Name", true).Value);
			Assert.Equal("student@example.com", ((cuiLabel)find("MenuBar/UserName")).Value);
		}

		[Fact]
		public void AWrongPasswordKeepsTheSignInWindowWithItsMessageAndAnEmptyPassword()
		{
			startProgram();
			click(find("Login/SableAccount/User/UserField"));
			type("student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step();
			type("wrong");
			click(find("Login/SableAccount/SubmitButton"));

			cuiLabel message = (cuiLabel)find("Login/SableAccount/LocalAccountMessage");
			Assert.True(waitFor(() => message.Value.StartsWith("Invalid Username/Password")));
			Assert.True(find("Login").Show);
			Assert.Equal(string.Empty, ((cuiTextControl)find("Login/SableAccount/Pass/PassField")).Value);
		}

		[Fact]
		public void AButtonCopiedFromItsLayoutDataIsMadeAgainByTheFactory()
		{
			TestScene.Open();
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadFromResource("BookEditor_SharedAssets/Resources/StandardLayouts/TrackSelectionButton.xml");
			cuiWindow template = reader.getTopWindow();

			cuiWindow copy = cuiFactory.make(template.getWindowData(), cuiWindow.makeWindow(null, "Group"));

			Assert.IsAssignableFrom<cuiRadioButton>(copy);
			Assert.Equal(template.Size, copy.Size);
		}
	}
}
