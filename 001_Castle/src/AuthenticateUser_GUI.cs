/*
 * Shows a modal login form over a window manager and runs authentication against a web connection.
 * The constructor builds every widget once and hooks the manager's key events; start() puts the
 * form on top, optionally behind a blocking message, and end() restores the previous top window.
 * The Login button, the Guest button or Enter calls attemptLogin, which starts the connection's
 * authentication and subscribes updateLogin to the top window's update event. updateLogin animates
 * a progress text until the connection leaves ATTEMPT_AUTH, then sets the status, fires the
 * OnAuthentication handlers and unsubscribes itself. The attemptingAuth flag blocks a second
 * attempt while one is pending.
 */
using Castle;
using Castle.Generics;
using UnityEngine;

public class AuthenticateUser_GUI
{
 	public delegate void AuthenticateDelegate(bool success);
	
	public AuthenticateUser_GUI(cuiWindowManager manager, cmWebConnectionInterface connection)
	{
		// mgr must be set before setupLayout, which reads its viewport resolution and subscribes
		// to its key events.
		mgr = manager;
		
		setupLayout();

		this.connection = connection;
	}
	/// <summary>
	/// Lock-free add and remove: each loop builds a new combined delegate and publishes it only if
	/// the field still holds the value it started from, retrying when another thread changed it in
	/// between.
	/// </summary>
	public event AuthenticateDelegate OnAuthentication
	{
		add
		{
			AuthenticateDelegate current;
			AuthenticateDelegate authenticateDelegate = this.authenticationHandlers;
			do
			{
				current = authenticateDelegate;
				AuthenticateDelegate value2 = (AuthenticateDelegate) System.Delegate.Combine(current, value);
				authenticateDelegate = System.Threading.Interlocked.CompareExchange<AuthenticateDelegate>(ref this.authenticationHandlers, value2, current);
			}
			while (authenticateDelegate != current);
		}
		remove
		{
			AuthenticateDelegate current;
			AuthenticateDelegate authenticateDelegate = this.authenticationHandlers;
			do
			{
				current = authenticateDelegate;
				AuthenticateDelegate value2 = (AuthenticateDelegate) System.Delegate.Remove(current, value);
				authenticateDelegate = System.Threading.Interlocked.CompareExchange<AuthenticateDelegate>(ref this.authenticationHandlers, value2, current);
			}
			while (authenticateDelegate != current);
		}
	}
	
	public void start()
	{
		Debug.Log("Auth.start without message");
		// An empty message means start skips the message overlay.
		start(string.Empty);
	}
	public void start(string message)
	{
		// A manager of several top windows keeps the others under its root: the form goes on top
		// of them.
		if (this.mgr is cuiWindowManagerMulti)
		{
			((cuiWindowManagerMulti)this.mgr).addTopWindow(this.topWindow);
		}
		else
		{
			// With a single-top-window manager the current top window is remembered, reparented
			// under the form and hidden, so end() can hand it back.
			this.prevTopWindow = this.mgr.getTopWindow();
			this.mgr.setTopWindow(this.topWindow);
			if(this.prevTopWindow != null)
			{
				this.prevTopWindow.Parent = this.topWindow;
				this.prevTopWindow.Show = false;
			}
		}
		
		this.topWindow.Show = true;
		// Focus starts on the login field so typing goes there at once.
		this.mgr.setWindowFocus(this.loginField);
		// A non-empty message opens the overlay and locks both fields until its Ok button calls
		// dismissMessage.
		if (message != string.Empty)
		{
			this.messageLabel.Value = message;
			this.messageGroup.Show = true;
			this.loginField.ReadOnly = true;
			this.passwordField.ReadOnly = true;
		}
		
	}
	public void end()
	{	
		// A multi-top-window manager only needs the form removed and hidden; no previous window
		// was swapped out.
		if (this.mgr is cuiWindowManagerMulti)
		{
			((cuiWindowManagerMulti)this.mgr).removeTopWindow(this.topWindow);
			this.topWindow.Show = false;
			return;
		}
		// prevTopWindow is null when nothing was on top at start(), and then null is passed back
		// as the new top window.
		if (this.prevTopWindow != null)
		{
			this.prevTopWindow.Parent = null; // unlinks us
			this.prevTopWindow.Show = true;
		}
		this.mgr.setTopWindow(this.prevTopWindow); // re-link add/remove our input handlers
		this.topWindow.Show = false;
	}
	
	public string LoginName
	{
		get	{return this.loginField.Value;}
	}
	
	public bool ShowQuit
	{
		set {
				// The stored value is also what setupLayout applies to the quit button when it is
				// created.
				showQuit = value;
				if (quitButton != null)
					quitButton.Show = showQuit;
			}
		get { return showQuit; }
	}
	
	// Events
	protected void onLogin(cuiButton sender)
	{
		this.attemptLogin(this.loginField.Value, this.passwordField.Value);
	}
	protected void onQuit(cuiButton sender)
	{
		Application.Quit();
	}
	protected void onGuestLogin(cuiButton sender)
	{
		// The fields are filled so the form shows the credentials that are being submitted.
		this.loginField.Value = "guest";
		this.passwordField.Value = "guest";
		this.attemptLogin("guest", "guest");
	}
	protected void onForgotPassword(cuiButton sender)
	{
		// Without a connection there is no address to open, so the button does nothing.
		if (this.connection != null)
		{
			Application.OpenURL(this.connection.ForgotPasswordURL);
		}
	}
	protected void onKeyStroke(cuiKeyEvent ev)
	{
		// The key hook stays attached to the manager while the form is hidden, so events are
		// ignored here instead.
		if (this.topWindow.Show == false)
			return;

		// Tab without Shift cycles login field → password field → Login button → login field; the
		// Hover state makes the focused button look selected.
		if (ev.isKey(Castle.Defines.Keycode.TAB, cuiKeyEvent.KeyState.PRESS) && 
			(!ev.keyDown(Castle.Defines.Keycode.SHIFT_LEFT) && !ev.keyDown(Castle.Defines.Keycode.SHIFT_RIGHT)))
		{
			if (this.loginField.Focused)
			{
				cuiWindowManager_Unity.get().setWindowFocus(this.passwordField);
			}
			else if (this.passwordField.Focused)
			{
				cuiWindowManager_Unity.get().setWindowFocus(this.loginButton);
				this.loginButton.State = cuiButton.ButtonState.Hover;
			}
			else
			{
				cuiWindowManager_Unity.get().setWindowFocus(this.loginField);
			}
		}
		else if (ev.isKey(Castle.Defines.Keycode.TAB, cuiKeyEvent.KeyState.PRESS) && 
			(ev.keyDown(Castle.Defines.Keycode.SHIFT_LEFT) || ev.keyDown(Castle.Defines.Keycode.SHIFT_RIGHT)))
		{
			if (this.loginField.Focused)
			{
				cuiWindowManager_Unity.get().setWindowFocus(this.loginButton);
				this.loginButton.State = cuiButton.ButtonState.Hover;
			}
			else if (this.passwordField.Focused)
			{
				cuiWindowManager_Unity.get().setWindowFocus(this.loginField);
			}
			else
			{
				cuiWindowManager_Unity.get().setWindowFocus(this.passwordField);
			}
		}
		else if (ev.isKey(Castle.Defines.Keycode.ENTER, cuiKeyEvent.KeyState.PRESS))
		{
			// Enter submits whatever is typed, whichever widget has focus.
			this.attemptLogin(this.loginField.Value, this.passwordField.Value);
		}
	}
	protected void dismissMessage(cuiButton sender)
	{
		// Undoes the lock that start(message) placed on the form.
		this.messageGroup.Show = false;
		this.loginField.ReadOnly = false;
		this.passwordField.ReadOnly = false;
	}
	
	// Public
	public cuiWindow TopWindow {get{return this.topWindow;}}
	public bool isOpen()
	{
		// Visible alone is not enough; the top window must also be attached to a window manager.
		return (this.topWindow.WindowManager != null && this.topWindow.Show == true);
	}
	public enum AuthenticationStatus{INPUT,IN_PROGRESS,SUCCESS,FAILED};
	public AuthenticationStatus getStatus()
	{
		return this.status;
	}
	public bool ShowGuestButton
	{
		get { return this.guestButton.Show; }
		// Showing the guest button hides the forgot-password button, and hiding it shows that
		// button again.
		set { this.guestButton.Show = value; forgotPWButton.Show = !value;  }
	}
	
	// Private
	protected void attemptLogin(string user, string password)
	{
		// Ignores repeat submits until updateLogin reaches a final state and clears the flag.
		if (this.attemptingAuth == false)
		{
			attemptingAuth = true;
			if (this.connection != null)
			{
				// Surrounding whitespace is trimmed from both values before they are sent.
				this.connection.startAuthenication(user.Trim(), password.Trim());
			}

			// Subscribing before the direct call means that if the connection has already settled,
			// that first call unsubscribes at once; otherwise it keeps polling every window
			// update.
			this.topWindow.OnUpdateEvent += new Castle.Defines.OnWindowUpdate(updateLogin);
			status = AuthenticationStatus.IN_PROGRESS;
			// Called once now so the progress text shows without waiting for the next update.
			this.updateLogin();
		}
	}
	protected void updateLogin()
	{
		// Without a connection nothing is polled, so the progress text and status are left
		// unchanged.
		if (this.connection == null)
			return;
		
		if (this.connection.AuthenticationStatus == cmWebConnectionState.ATTEMPT_AUTH)
		{
			// The text uses the ticker from before this frame's update.
			errorWindow.Value = "Connecting"+this.ticker;
			this.updateTimer += this.mgr.getElapsedTime();
			// Dots grow once the accumulated elapsed time passes 0.75, and adding the fifth dot
			// resets to none, giving "Connecting", "Connecting.", … "Connecting...." and
			// repeating.
			if (this.updateTimer > 0.75)
			{
				this.updateTimer = 0;
				this.ticker += ".";
				if (this.ticker == ".....")
				{
					this.ticker = string.Empty;
				}
			}
		}
		else
		{
			if (this.connection.AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS)
			{
				errorWindow.Value	= "Connected!";
				this.status			= AuthenticationStatus.SUCCESS;
			}
			else if (this.connection.AuthenticationStatus == cmWebConnectionState.AUTH_FAILED)
			{
				this.status = AuthenticationStatus.FAILED;
				errorWindow.Value = "Error: Your login name and password do not match.";
			}
			else if (this.connection.AuthenticationStatus == cmWebConnectionState.CANNOT_FIND_SERVER)
			{
				this.status = AuthenticationStatus.FAILED;
				// A proxy name-resolution failure adds the configured proxy to the message; any
				// other server error asks the user to check the connection.
				if (this.connection.LastError.Contains("ProxyNameResolution"))
				{
					errorWindow.Value = "Error: Could not connect to server [" + 
						this.connection.URLServer + "] \n Check Proxy Configuration " + 
						this.connection.ProxyServer;
				}
				else
				{
					errorWindow.Value = "Error: Could not connect to server [" + this.connection.URLServer + "] \n Check Internet Connection.";
				}
			}
			else
			{
				// NO_LICENSE, AUTH_ERROR: the connection's own message.
				this.status = AuthenticationStatus.FAILED;
				errorWindow.Value = "Error: " + this.connection.AuthenticationMessage;
			}
			
			// Handlers fire for any final state.
			if (this.authenticationHandlers != null)
			{
				// Handlers get the connection's AuthenticationSuccess flag rather than this form's
				// status value.
				this.authenticationHandlers(this.connection.AuthenticationSuccess);
			}
			
			// A freshly built delegate unsubscribes the earlier one because delegates compare
			// equal by target and method.
			this.topWindow.OnUpdateEvent -= new Castle.Defines.OnWindowUpdate(updateLogin);
			// Clearing the flag lets the user try again, for example after a failed login.
			this.attemptingAuth = false;
		}
	}

	private void setupLayout()
	{
		// Builds the whole widget tree under topWindow, sized to the viewport resolution, and
		// hooks the key handler.
		cuiWindow loginGroup;
		
		
		// load my fonts
		dtManager.loadSourceFromResource("CastleResources/Data/castleFonts_df");
		// The font source has to be loaded before the named fonts can be fetched from it.
		dtFontInterface	bold = dtManager.getDTManager().getFont("Castle.Login.Bold");
		dtFontInterface	text = dtManager.getDTManager().getFont("Castle.Login");
		dtFontInterface	button = dtManager.getDTManager().getFont("Castle.Login.Button");

		this.topWindow = cuiWindow.makeWindow(null, "Authentication.TopWindow");
		this.topWindow.Size = this.mgr.getViewport().Resolution;

		loginGroup = cuiWindow.makeWindow(this.topWindow, "Authentication.LoginGroup");
		// The login group takes 60% by 50% of the form and is centered; its border is 110% of it
		// and centered too, so the border frames it.
		loginGroup.sizeRelativeToParent(0.6f, 0.5f);
		cuiSizer.centerOnParent(loginGroup);
		loginGroup.Background = cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground");
		loginGroup.Background.sizeRelativeToParent(1, 1);
		cuiTexturedWindow loginBorder = cuiTexturedWindow.makeTexturedWindow(loginGroup, "CastleResources/Textures/simpleBorder");
		loginBorder.sizeRelativeToParent(1.1f, 1.1f);
		cuiSizer.centerOnParent(loginBorder);
		
		errorWindow = cuiLabel.makeLabel(loginGroup, string.Empty, "Authentication.ErrorLabel");
		// The error text uses the top 30% of the login group, above the two input rows.
		errorWindow.sizeRelativeToParent(1, 0.3f);
		errorWindow.Font = bold;
		
		cuiWindow userGroup = cuiWindow.makeWindow(loginGroup);
		userGroup.sizeRelativeToParent(1, 0.3f);
		// The user row starts at one third of the group height and the password row at two thirds;
		// with a group 300 high that gives 100 and 200, under an error label 90 high.
		userGroup.Pos = new Castle.Units.Vector2i(0f, 1f * loginGroup.Size.y/3f);
		cuiLabel userLabel = cuiLabel.makeLabel(userGroup, "Login Email:", string.Empty);
		userLabel.Pos = new Castle.Units.Vector2i(0, 0);
		userLabel.sizeRelativeToParent(0.35f, 1);
		userLabel.Font = bold;
		this.loginField = cuiTextField.makeTextField(userGroup, string.Empty, "Authentication.Username");
		// The field starts at 40% of the row width and the label ends at 35%, leaving a 5% gap
		// between them.
		this.loginField.Pos = new Castle.Units.Vector2i(0.4f*userGroup.Size.x, 0f);
		this.loginField.sizeRelativeToParent(0.6f, 0.30f);
		this.loginField.Font = text;
		this.loginField.Background = cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground");
		this.loginField.Background.sizeRelativeToParent(1, 1);
		
		cuiWindow passwordGroup = cuiWindow.makeWindow(loginGroup);
		passwordGroup.sizeRelativeToParent(1, 0.3f);
		passwordGroup.Pos = new Castle.Units.Vector2i(0f, 2f * loginGroup.Size.y/3f);
		cuiLabel passwordLabel = cuiLabel.makeLabel(passwordGroup, "Password:", string.Empty);
		passwordLabel.Pos = new Castle.Units.Vector2i( 0, 0);
		passwordLabel.sizeRelativeToParent(0.35f, 1);
		passwordLabel.Font = bold;
		this.passwordField = cuiTextField.makeTextField(passwordGroup, string.Empty, "Authentication.Password");
		this.passwordField.Pos = new Castle.Units.Vector2i(0.4f*passwordGroup.Size.x, 0f);
		this.passwordField.sizeRelativeToParent(0.6f, 0.30f);
		// Password mode is set only on this field, not on the login field.
		this.passwordField.Mode = cuiTextField.TextFieldMode.Password;
		this.passwordField.Font = text;
		this.passwordField.Background = cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground");
		this.passwordField.Background.sizeRelativeToParent(1, 1);
		
		this.loginButton = cuiButton.makeButton(this.topWindow, "Login", "Authenication.Login");
		this.loginButton.sizeRelativeToParent(0.5f, 0.08f);
		// The button's top sits 5% below the group's bottom edge: with Pos.y 150 and Size.y 300
		// that is 450 × 1.05 = 472.5, truncated to 472.
		cuiSizer.centerHorizontalOnParent(this.loginButton, (int)((loginGroup.Pos.y+loginGroup.Size.y)*1.05f));
		this.loginButton.onClickDelegate += new SenderDelegate<cuiButton>(onLogin);
		this.loginButton.Font = button;
		this.loginButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground"));
		this.loginButton.setTexture(cuiButton.ButtonState.Hover, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground_Yellow"));		
		this.loginButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		this.loginButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		
		this.forgotPWButton  = cuiButton.makeButton(this.topWindow, "Forget your Password?", "Authenication.ForgotPassword");
		this.forgotPWButton.sizeRelativeToParent(0.5f, 0.08f);
		// Placed 2% below the Login button's bottom edge.
		cuiSizer.centerHorizontalOnParent(this.forgotPWButton, (int)((this.loginButton.Pos.y+this.loginButton.Size.y)*1.02f));
		this.forgotPWButton.onClickDelegate += new SenderDelegate<cuiButton>(onForgotPassword);
		forgotPWButton.Font = button;
		forgotPWButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground"));
		forgotPWButton.setTexture(cuiButton.ButtonState.Hover, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground_Yellow"));		
		forgotPWButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		forgotPWButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);

		guestButton = cuiButton.makeButton(this.topWindow, "Login as Guest", "Authenication.GuestLogin");
		guestButton.sizeRelativeToParent(0.5f, 0.08f);
		// Same vertical position as the Login button, so when shown the guest button sits where
		// that button is.
		cuiSizer.centerHorizontalOnParent(guestButton, (int)((loginGroup.Pos.y+loginGroup.Size.y)*1.05f));
		guestButton.onClickDelegate += new SenderDelegate<cuiButton>(onGuestLogin);
		guestButton.Font = button;
		guestButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground"));
		guestButton.setTexture(cuiButton.ButtonState.Hover, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground_Yellow"));		
		guestButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		guestButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		
		// Hidden until ShowGuestButton is set to true.
		guestButton.Show = false;
		
		this.messageGroup = cuiWindow.makeWindow(this.topWindow, "Authentication.MessageGroup");
		// The message overlay is as large as the whole form and stays hidden until start() gets a
		// message.
		this.messageGroup.sizeRelativeToParent(1, 1);
		this.messageGroup.Background = cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground");
		this.messageGroup.Background.sizeRelativeToParent(1, 1);
		cuiTexturedWindow messageBorder = cuiTexturedWindow.makeTexturedWindow(this.messageGroup, "CastleResources/Textures/simpleBorder");
		messageBorder.sizeRelativeToParent(0.6f, 0.65f);
		cuiSizer.centerHorizontalOnParent(messageBorder, 0.15f);
		this.messageLabel = cuiLabel.makeLabel(messageBorder, string.Empty, string.Empty);
		this.messageLabel.RelativePos = new Castle.Units.Vector2f(0.05f, 0);
		this.messageLabel.sizeRelativeToParent(0.9f, 0.8f);
		this.messageLabel.Font = button;
		
		cuiButton okButton = cuiButton.makeButton(messageBorder, "Ok", string.Empty);
		okButton.sizeRelativeToParent(0.3f, 0.15f);
		cuiSizer.centerHorizontalOnParent(okButton, 0.82f);
		okButton.Font = button;
		
		okButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground"));
		okButton.setTexture(cuiButton.ButtonState.Hover, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground_Yellow"));		
		okButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		okButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);

		okButton.onClickDelegate += new SenderDelegate<cuiButton>(dismissMessage);
		this.messageGroup.Show = false;
		
		quitButton = cuiButton.makeButton(this.topWindow, "Quit", "Authenication.Quit");
		quitButton.sizeRelativeToParent(0.25f, 0.08f);
		quitButton.onClickDelegate += new SenderDelegate<cuiButton>(onQuit);
		quitButton.Font = button;
		quitButton.setTexture(cuiButton.ButtonState.Normal, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground"));
		quitButton.setTexture(cuiButton.ButtonState.Hover, cuiTexturedWindow.makeTexturedWindow(null, "CastleResources/Textures/shadeBackground_Yellow"));		
		quitButton.getTexture(cuiButton.ButtonState.Normal).sizeRelativeToParent(1,1);
		quitButton.getTexture(cuiButton.ButtonState.Hover).sizeRelativeToParent(1,1);
		
		// Applies the value held by ShowQuit.
		quitButton.Show = showQuit;
		
		this.mgr.OnKeyEvent += new Castle.Defines.KeyEventDelegate(onKeyStroke);

	}

	/// <summary>
	/// Written only through CompareExchange in the event accessors.
	/// </summary>
	private AuthenticateDelegate authenticationHandlers;
	/// <summary>
	/// Set in attemptLogin and cleared by updateLogin once the connection reaches a final state.
	/// </summary>
	private bool attemptingAuth;
	/// <summary>
	/// Elapsed time gathered since the last dot was added to ticker.
	/// </summary>
	private float updateTimer;
	private cmWebConnectionInterface connection;
	private cuiWindowManager mgr;
	/// <summary>
	/// Used only with a single-top-window manager.
	/// </summary>
	private cuiWindow prevTopWindow;
	private cuiWindow topWindow;
	private cuiWindow messageGroup;
	private cuiLabel messageLabel;
	private cuiLabel errorWindow;
	private cuiTextField loginField;
	private cuiTextField passwordField;
	private cuiButton loginButton;
	private cuiButton guestButton;
	private cuiButton forgotPWButton;
	private cuiButton quitButton;
	private string ticker = string.Empty;
	/// <summary>
	/// Starts at INPUT; nothing in this class sets it back to INPUT once an attempt has begun.
	/// </summary>
	AuthenticationStatus status = AuthenticationStatus.INPUT;
	private bool showQuit = true;
}
