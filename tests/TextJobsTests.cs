/*
 * Drives Castle's text widgets and the sign-in tool through simulated mouse and keyboard input, on
 * a 1024x768 scene that is opened anew for each test. Layouts are parsed from XML strings and
 * dynamic text is loaded from dtManager sources. Typing steps two frames so the focused control
 * takes the keys. The sign-in tests replace the server with ScriptedConnection, which records each
 * login and reports whatever state the test sets, so a test can move the window from connecting to
 * success or failure one step at a time.
 */
extern alias StartProgram;
using System.Collections.Generic;
using Castle;
using Castle.Serialization;
using Castle.Units;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The server's side of a sign-in, answered by the test: it keeps what it was asked and
	// reports the state the test gives it.
	class ScriptedConnection : cmWebConnectionInterface
	{
		/// <summary>
		/// Each entry is "user|password" as it was passed to startAuthenication.
		/// </summary>
		public List<string> logins = new List<string>();
		public cmWebConnectionState state = cmWebConnectionState.NOT_AUTH;
		public string message = string.Empty;

		/// <summary>
		/// Handlers added to these events are dropped and never called, so the window can only
		/// learn the outcome by reading the properties below.
		/// </summary>
		public event AuthenticationDelegate onAuthentication { add { } remove { } }
		public event AssignmentDelegate onAssignmentRequestReply { add { } remove { } }
		/// <summary>
		/// Only ATTEMPT_AUTH counts as not done. The starting NOT_AUTH counts as done but not
		/// successful.
		/// </summary>
		public bool AuthenticationDone { get { return state != cmWebConnectionState.ATTEMPT_AUTH; } }
		public bool AuthenticationSuccess { get { return state == cmWebConnectionState.AUTH_SUCCESS; } }
		public cmWebConnectionState AuthenticationStatus { get { return state; } }
		public string AuthenticationMessage { get { return message; } }
		public bool FailedToConnect { get { return state == cmWebConnectionState.CANNOT_FIND_SERVER; } }
		/// <summary>
		/// These URLs are only strings. sendURL below answers false with empty strings and makes no
		/// request.
		/// </summary>
		public string URLServer { get { return "http://127.0.0.1:8123/v2"; } }
		public string AuthURL { get { return URLServer + "/auth"; } }
		public string AssignmentURL { get { return URLServer + "/assignment"; } }
		public string MetricURL { get { return URLServer + "/metrics"; } }
		public string ForgotPasswordURL { get { return URLServer + "/forgot"; } }
		public string ApplicationID { get; set; }
		public string AssignmentID { get; set; }
		public string SessionToken { get; set; }
		public string AppVersion { get; set; }
		public string CourseSectionID { get; set; }
		public string ProxyServer { get; set; }
		public string Role { get { return "student"; } }
		public string Database { get { return string.Empty; } }
		public string LastError { get { return string.Empty; } }
		public int PacketQueueLength { get { return 0; } }

		/// <summary>
		/// Every call is kept, including ones with empty fields. Moving to ATTEMPT_AUTH holds the
		/// window in its waiting state until the test sets another state.
		/// </summary>
		public void startAuthenication(string username, string password)
		{
			logins.Add(username + "|" + password);
			state = cmWebConnectionState.ATTEMPT_AUTH;
		}

		public void requestAssignmentID() { }
		public void assignAssignmentID(string id) { }
		public bool sendURL(string page, string param, out string responseStr, out string status) { responseStr = status = string.Empty; return false; }
		public void close() { }
	}

	public class TextJobsTests
	{
		const int ScreenHeight = 768;
		readonly cuiWindowManagerMulti_Unity3DOrtho mgr;

		public TextJobsTests()
		{
			// TestScene.Open resets the engine and clears Castle's static events, so no window or
			// handler from an earlier test remains.
			mgr = TestScene.Open(1024, ScreenHeight);
		}

		/// <summary>
		/// Returns the root window of the XML layout. The caller shows it with setTopWindow.
		/// </summary>
		static cuiWindow loadLayout(string xml)
		{
			cuiLayoutReader_XML reader = new cuiLayoutReader_XML();
			reader.loadValue(xml);
			return reader.getTopWindow();
		}

		/// <summary>
		/// The whole string goes in at once, and a backspace character inside it deletes as the
		/// Backspace key would.
		/// </summary>
		static void type(string text)
		{
			EngineHost.TypeText(text);
			EngineHost.Step(2);
		}

		static Vector2i centre(cuiWindow win)
		{
			// Integer halves of the size, so a 300x30 field gets an offset of (150,15) from its
			// top left.
			return win.getScreenPos() + new Vector2i(win.Size.x / 2, win.Size.y / 2);
		}

		/// <summary>
		/// Test.Body's value embeds $Test.Enzyme, which the label shows in its place without the
		/// &lt;b&gt; tag. A font entry shares the uid Test.Body and is what the labels' Font
		/// attribute names.
		/// </summary>
		const string Texts =
			"<castle_dynamictext>" +
			"<font><uid>Test.Body</uid><file>CastleResources/Fonts/Default</file><size>20</size><color>#000000</color></font>" +
			"<text><uid>Test.Title</uid><value>Lactase breaks lactose down</value></text>" +
			"<text><uid>Test.Enzyme</uid><value>lactase</value></text>" +
			"<text><uid>Test.Body</uid><value>The enzyme <b>$Test.Enzyme</b> breaks lactose into glucose and galactose in the gut</value></text>" +
			"</castle_dynamictext>";

		[Fact]
		public void LabelShowsDynamicTextWrappedToItsWidth()
		{
			// Loaded before the layout, so the labels' dtText and Font uids can be found.
			dtManager.loadSourceFromValue(Texts);
			// Body is 200 wide, which forces its sentence to wrap. Fit is 200x40 with a font-fit
			// styler that must shrink the 20-point font to fit.
			cuiWindow page = loadLayout(
				"<castleUiLayout><wdt name=\"Page\" type=\"cuiWindow\"><wdt-attr key=\"Size\">1024,768</wdt-attr>" +
				"<wdt name=\"Body\" type=\"cuiLabel\"><wdt-attr key=\"Size\">200,400</wdt-attr>" +
				"<wdt-attr key=\"dtText\">Test.Body</wdt-attr><wdt-attr key=\"Font\">Test.Body</wdt-attr></wdt>" +
				"<wdt name=\"Fit\" type=\"cuiLabel\"><wdt-attr key=\"Pos\">300,0</wdt-attr><wdt-attr key=\"Size\">200,40</wdt-attr>" +
				"<wdt-attr key=\"dtText\">Test.Title</wdt-attr><wdt-attr key=\"Font\">Test.Body</wdt-attr>" +
				"<wdt-styler type=\"cuiStylerFontFitToSize\"><wdt-attr key=\"Source\"></wdt-attr></wdt-styler></wdt>" +
				"</wdt></castleUiLayout>");
			mgr.setTopWindow(page);
			EngineHost.Step(2);

			cuiLabel_Unity3D body = (cuiLabel_Unity3D)page.getWindowByName("Body");
			Assert.Equal("The enzyme lactase breaks lactose into glucose and galactose in the gut", body.Value);
			Assert.Equal("Test.Body", body.Font.getUID());
			TextMultiMesh mesh = ((cuiTextMeshWindowAnchor_Unity3DOrtho)body.Anchor).TextMesh;
			// More than one mesh line and a required height over 40 show that Body's text wrapped.
			Assert.True(mesh.Lines > 1);
			Assert.True(body.getRequiredHeight() > 40);

			cuiLabel fit = (cuiLabel)page.getWindowByName("Fit");
			Assert.True(fit.Font.FontSize < 20);
			Assert.True(fit.getRequiredHeight() <= 40);
		}

		/// <summary>
		/// Name starts empty and Code starts with "A-1". Answer is a text group whose text area
		/// TextField is reached by the path "Answer:TextField".
		/// </summary>
		const string Form =
			"<castleUiLayout><wdt name=\"Form\" type=\"cuiWindow\"><wdt-attr key=\"Size\">1024,768</wdt-attr>" +
			"<wdt name=\"Name\" type=\"cuiTextField\"><wdt-attr key=\"Pos\">10,10</wdt-attr><wdt-attr key=\"Size\">300,30</wdt-attr></wdt>" +
			"<wdt name=\"Code\" type=\"cuiTextField\"><wdt-attr key=\"Pos\">10,60</wdt-attr><wdt-attr key=\"Size\">300,30</wdt-attr><wdt-attr key=\"Text\">A-1</wdt-attr></wdt>" +
			"<wdt name=\"Answer\" type=\"cuiTextGroup\"><wdt-attr key=\"Pos\">10,200</wdt-attr><wdt-attr key=\"Size\">400,200</wdt-attr>" +
			"<wdt name=\"TextField\" type=\"cuiTextArea\"><wdt-attr key=\"Size\">400,200</wdt-attr></wdt></wdt>" +
			"</wdt></castleUiLayout>";

		[Fact]
		public void LearnerTypesIntoFieldAndArea()
		{
			cuiWindow form = loadLayout(Form);
			mgr.setTopWindow(form);
			EngineHost.Step(2);
			cuiTextField name = (cuiTextField)form.getWindowByName("Name");
			cuiTextField code = (cuiTextField)form.getWindowByName("Code");
			cuiTextArea answer = (cuiTextArea)form.getWindowByPath("Answer:TextField");
			List<string> changes = new List<string>();
			name.onValueChange += changes.Add;
			// Made read-only after loading, so the later "Z" has no effect on Code.
			code.ReadOnly = true;

			TestScene.Click(centre(name));
			Assert.True(name.Focused);
			// "A", "d", "x", then a backspace removes the "x", and "d", "a" give "Adda" with the
			// cursor at its end, 4.
			type("Adx\bda");
			Assert.Equal("Adda", name.Value);
			Assert.Equal(4, name.CursorPosition);
			Assert.Equal("Adda", changes[changes.Count - 1]);

			TestScene.Click(centre(code));
			type("Z");
			Assert.Equal("A-1", code.Value);

			TestScene.Click(centre(answer));
			Assert.True(answer.Focused);
			type("Lactase\nbreaks lactose");
			Assert.Equal("Lactase\nbreaks lactose", answer.Value);
			Assert.Equal(answer.Value.Length, answer.CursorPosition);
			// Name is unchanged, so only the focused area took the keys.
			Assert.Equal("Adda", name.Value);

			// (900,700) lies outside every control of the form (Answer spans x 10–410, y 200–400),
			// so focus is dropped.
			TestScene.Click(new Vector2i(900, 700));
			Assert.False(answer.Focused);
		}

		[Fact]
		public void AClickAtALinesStartAfterTypingPutsTheCursorBeforeItsFirstLetter()
		{
			cuiWindow form = loadLayout(Form);
			mgr.setTopWindow(form);
			EngineHost.Step(2);
			cuiTextArea answer = (cuiTextArea)form.getWindowByPath("Answer:TextField");
			TestScene.Click(centre(answer));
			type("Lactase\nbreaks lactose");

			// Five pixels in from the left and 30 down lands at the start of the second line, so
			// the cursor goes to index 8, just after "Lactase\n".
			TestScene.Click(answer.getScreenPos() + new Vector2i(5, 30));
			Assert.Equal("Lactase\n".Length, answer.CursorPosition);
		}

		[Fact]
		public void ClickOnAnchorInLabelFiresAnchorPick()
		{
			// The anchor wraps the first word, and its href is the phrase the pick event reports.
			dtManager.loadSourceFromValue("<castle_dynamictext><text><uid>Test.Link</uid>" +
				"<value><a href=\"Glossary.Lactase\">lactase</a> digests milk sugar</value></text></castle_dynamictext>");
			cuiWindow page = cuiWindow.makeWindow(null, "Page");
			page.Size = new Vector2i(1024, 768);
			cuiLabel link = cuiLabel.makeLabel(page, dtManager.getDTManager().getText("Test.Link"), "Link");
			link.Pos = new Vector2i(100, 100);
			link.Size = new Vector2i(400, 100);
			mgr.setTopWindow(page);
			EngineHost.Step(2);
			List<string> picked = new List<string>();
			Defines.TextPickDelegate listen = (sender, index, phrase) => picked.Add(phrase);
			// onAllAnchorPick is static and lives for the process, so the handler is removed in
			// finally even when an assert fails.
			cuiTextControl.onAllAnchorPick += listen;
			try
			{
				// This point is inside the label but not on the link, so nothing is picked. At
				// (110,110) the click falls on "lactase".
				TestScene.Click(new Vector2i(380, 110));
				Assert.Empty(picked);
				TestScene.Click(new Vector2i(110, 110));
				Assert.Equal(new[] { "Glossary.Lactase" }, picked);
			}
			finally
			{
				cuiTextControl.onAllAnchorPick -= listen;
			}
		}

		// The scene's CastleSetup holding the connection, and the starter joined as start/'s --tool AuthenticateUser_Starter joins it.
		cuiWindow openSignIn(ScriptedConnection server)
		{
			// The connection is set on CastleSetup before the tester is added. Named is cleared
			// right after, so only this call sees AuthenticateUser_Starter.
			mgr.gameObject.AddComponent<CastleSetup>().castleConnection = server;
			StartProgram::Start.Tools.Named.Add("AuthenticateUser_Starter");
			StartProgram::Start.AuthoringTools.addTester(mgr.gameObject, mgr);
			StartProgram::Start.Tools.Named.Clear();
			EngineHost.Step(2);
			return mgr.getTopWindow().getWindowByName("Authentication.TopWindow");
		}

		[Fact]
		public void SignInWindowSendsTypedLoginAndShowsResult()
		{
			ScriptedConnection server = new ScriptedConnection();
			cuiWindow top = openSignIn(server);
			Assert.True(top.WindowShow);
			cuiTextField email = (cuiTextField)top.getWindowByName("Authentication.Username");
			cuiTextField password = (cuiTextField)top.getWindowByName("Authentication.Password");
			cuiLabel status = (cuiLabel)top.getWindowByName("Authentication.ErrorLabel");
			Assert.True(email.Focused);
			// The leading space is typed, but the recorded login has no space, so it is trimmed on
			// the way to the connection.
			type(" student@example.com");
			EngineHost.PressKey(KeyCode.Tab);
			EngineHost.Step(2);
			Assert.True(password.Focused);
			type("student1");
			// DrawValue shows one asterisk per typed character.
			Assert.Equal("********", password.DrawValue);

			TestScene.Click(centre(top.getWindowByName("Authenication.Login")));
			Assert.Equal(new[] { "student@example.com|student1" }, server.logins);
			// While the state is ATTEMPT_AUTH, the status shows the connecting text.
			Assert.StartsWith("Connecting", status.Value);

			// Success followed by two frames shows "Connected!" and hides the sign-in window.
			server.state = cmWebConnectionState.AUTH_SUCCESS;
			EngineHost.Step(2);
			Assert.Equal("Connected!", status.Value);
			Assert.False(top.Show);
		}

		[Fact]
		public void FailedSignInKeepsFormOpenWithTheReason()
		{
			ScriptedConnection server = new ScriptedConnection();
			cuiWindow top = openSignIn(server);
			cuiLabel status = (cuiLabel)top.getWindowByName("Authentication.ErrorLabel");

			// Clicking with both fields empty records "|", the first of the two logins checked
			// below.
			TestScene.Click(centre(top.getWindowByName("Authenication.Login")));
			server.state = cmWebConnectionState.AUTH_FAILED;
			EngineHost.Step(2);
			Assert.Equal("Error: Your login name and password do not match.", status.Value);
			Assert.True(top.WindowShow);

			TestScene.Click(centre(top.getWindowByName("Authentication.Username")));
			type("student@example.com");
			// Return submits as the Login button does, recording the user with an empty password.
			EngineHost.PressKey(KeyCode.Return);
			EngineHost.Step(2);
			// The message is set before the state, because for NO_LICENSE the status shows "Error:
			// " followed by the connection's message.
			server.message = "You do not have access to this resource.";
			server.state = cmWebConnectionState.NO_LICENSE;
			EngineHost.Step(2);
			Assert.Equal(new[] { "|", "student@example.com|" }, server.logins);
			Assert.Equal("Error: You do not have access to this resource.", status.Value);
			Assert.True(top.WindowShow);
		}
	}
}
