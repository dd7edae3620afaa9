/*
 * A login screen. It loads a mobile layout on Android and iPhone and a default layout elsewhere,
 * then finds its fields, labels and buttons by name. The login button and the Enter key raise
 * onLoginRequest with the trimmed username and password. The register and debug-skip buttons raise
 * onAccountCreateRequest and debugSkipRequest. While the view is shown, it listens to the global
 * window manager's key events so Tab and Shift+Tab cycle focus through username, password and
 * submit. Dispose removes that subscription before destroying the window, so the manager stops
 * calling into a destroyed view.
 */
using System;
using UnityEngine;

using Castle;
using static Castle.Defines;

namespace CyleTia {
	public class SimpleLoginView : LaunchView, IDisposable {
		public event LaunchViewLoginEvent onLoginRequest;
		public event LaunchViewEvent onAccountCreateRequest;
		public event LaunchViewEvent debugSkipRequest;

		protected cuiWindow loginWindow;
			protected cuiWindow sableAccount;
				protected cuiTextControlDynamic username;
				protected cuiTextControlDynamic password;
				protected cuiButton loginButton;
				protected cuiButton registerButton;
			protected cuiTextControl message;
			protected cuiTextControl applicationName;
			protected cuiTextControl appDescription;
			protected cuiButton debugSkip;

		public SimpleLoginView() {
			// Loads the shared font definitions before the layout that uses them is read.
			dtManager.loadSourceFromResource("Resources/Fonts/SharedAssets_Fonts.xml");

			cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();
			layoutReader.loadFromResource(layoutPath);

			this.loginWindow = layoutReader.getTopWindow();
			// Key events reach this view only through the top window, so tab and return handling
			// depends on this subscription.
			// Key strokes come from the window manager, which sees them all; the handler checks
			// that the view is shown.
			cuiWindowManager_Unity.get().OnKeyEvent += this.onKeyStroke;

			this.loginButton = this.loginWindow.getWindowByName("SubmitButton") as cuiButton;
			this.loginButton.onClickDelegate += this.login;

			// "User" and "Pass" are containers, and the first dynamic text control inside each is
			// taken. Indexing fails if a layout has none.
			this.username = this.loginWindow.getWindowByName("User").getAllSubWindowsByType<cuiTextControlDynamic>()[0];
			this.password = this.loginWindow.getWindowByName("Pass").getAllSubWindowsByType<cuiTextControlDynamic>()[0];

			this.message = this.loginWindow.getWindowByName("LocalAccountMessage") as cuiTextControl;
			// The message and description start empty. The title gets a fixed default that the
			// ApplicationName setter can replace.
			this.message.Value = string.Empty;
			this.message.Show = true;

			this.appDescription = this.loginWindow.getWindowByName("AppDescription") as cuiTextControl;
			this.appDescription.Value = string.Empty;
			this.appDescription.Show = true;

			this.applicationName = this.loginWindow.getWindowByName("ApplicationName") as cuiTextControl;
			this.applicationName.Value = "Brightleaf Login";
			this.applicationName.Show = true;

			this.registerButton = this.loginWindow.getWindowByName("RegisterButton") as cuiButton;
			this.registerButton.onClickDelegate += this.requestSABLEAcccount;

			// Going through the property puts the button in its Normal state and makes both fields
			// editable.
			this.EnableLoginFields = true;

			this.debugSkip = this.loginWindow.getWindowByName("Debug Skip") as cuiButton;
			this.debugSkip.onClickDelegate += this.DebugClose;
			this.debugSkip.Show = (Application.isEditor || Debug.isDebugBuild) ? true : true;
		}

		/// <summary>
		/// Read by the constructor. Only Android and iPhone pick the mobile layout; every other
		/// platform, including the editor, gets the default.
		/// </summary>
		public string layoutPath {
			get { 
				switch (Application.platform) {
				case RuntimePlatform.Android:
				case RuntimePlatform.IPhonePlayer:
					return "BookEditor_SharedAssets/Resources/StandardLayouts/SimpleLoginView_Mobile.xml";

				default:
					return "BookEditor_SharedAssets/Resources/StandardLayouts/SimpleLoginView_Default.xml";
				}
			}
		}

		public bool ShowDebugSkip { 
			get { return this.debugSkip.Show; }
			set { this.debugSkip.Show = value; }
		}

		protected void DebugClose(cuiButton sender) {
			if (this.debugSkipRequest != null) this.debugSkipRequest(this);
		}

		public virtual void Dispose() {
			// The manager is checked for null because Dispose may run when none exists; only then
			// is the handler removed.
			if (cuiWindowManager_Unity.get() != null) cuiWindowManager_Unity.get().OnKeyEvent -= this.onKeyStroke;
			this.loginWindow.destroy();
		}

		protected void login(cuiButton sender) {
			// Username is already trimmed by its property. Password is trimmed only here, so "  pw
			// " is sent as "pw" while the Password property still returns "  pw ".
			if (this.onLoginRequest != null) this.onLoginRequest(this, this.Username.Trim(), this.Password.Trim());
		}

		protected void onKeyStroke(cuiKeyEvent ev) {
			if (this.TopWindow.Show) {
				// TAB KEY
				if (ev.isKey(Keycode.TAB, cuiKeyEvent.KeyState.PRESS) && !ev.keyDown(Keycode.SHIFT_LEFT) && !ev.keyDown(Keycode.SHIFT_RIGHT)) {
					// Moves focus from username -> password -> submit button -> username
					if (this.username.Focused) {
						cuiWindowManager_Unity.get().setWindowFocus(this.password);
					} else if (this.password.Focused) {
						cuiWindowManager_Unity.get().setWindowFocus(this.loginButton);
						// Focus reached by Tab also puts the login button in the Depressed state.
						this.loginButton.State = cuiButton.ButtonState.Depressed;
					} else {
						// When focus is anywhere else, including outside these three controls, Tab
						// moves it to the username field and Shift+Tab moves it to the password
						// field.
						cuiWindowManager_Unity.get().setWindowFocus(this.username);
					}
				} 

				// TAB KEY + LEFT OR RIGHT SHIFT KEY
				else if (ev.isKey(Keycode.TAB, cuiKeyEvent.KeyState.PRESS) && (ev.keyDown(Keycode.SHIFT_LEFT) || ev.keyDown(Keycode.SHIFT_RIGHT))) {
					// Moves focus from username -> submit button -> password -> username
					if (this.username.Focused) {
						cuiWindowManager_Unity.get().setWindowFocus(this.loginButton);
						this.loginButton.State = cuiButton.ButtonState.Depressed;
					} else if (this.password.Focused) {
						cuiWindowManager_Unity.get().setWindowFocus(this.username);
					} else {
						cuiWindowManager_Unity.get().setWindowFocus(this.password);
					}
				}

				else if (ev.isKey(Keycode.ENTER, cuiKeyEvent.KeyState.PRESS)) this.login(null);
			}
		}

		protected void requestSABLEAcccount(cuiButton sender) {
			if (this.onAccountCreateRequest != null) this.onAccountCreateRequest(this);
		}

		/// <summary>
		/// The username is trimmed on every read, so callers always see it without surrounding
		/// spaces.
		/// </summary>
		public string Username { get { return ((cuiTextControl)this.username).Value.Trim(); } }
		public string Password { get { return ((cuiTextControl)this.password).Value; } }
		public string Message { 
			get { return this.message.Value; } 
			set { this.message.Text.RawValue = value; } 
		}
		public string ApplicationName { 
			get { return this.applicationName.Value; } 
			set { this.applicationName.Text.RawValue = value; } 
		}
		public string AppDescription { 
			get { return this.appDescription.Value; } 
			set { this.appDescription.Text.RawValue = value; } 
		}

		public bool EnableLoginFields {
			// Derived from the button state, so anything else that disables the button also makes
			// this report false.
			get { return this.loginButton.State != cuiButton.ButtonState.Disabled; }
			set {
				if (value) {
					this.loginButton.State = cuiButton.ButtonState.Normal;
					this.username.ReadOnly = false;
					this.password.ReadOnly = false;
				} else {
					this.loginButton.State = cuiButton.ButtonState.Disabled;
					this.username.ReadOnly = true;
					this.password.ReadOnly = true;
				}
			}
		}

		/// <summary>
		/// Clears only the password, leaving the username for another attempt.
		/// </summary>
		public void clearPassword() {
			((cuiTextControl)this.password).Text.RawValue = string.Empty;
		}

		public void clearFields() {
			((cuiTextControl)this.username).Text.RawValue = string.Empty;
			((cuiTextControl)this.password).Text.RawValue = string.Empty;
		}

		public cuiWindow TopWindow { get { return this.loginWindow; } }
	}
}
