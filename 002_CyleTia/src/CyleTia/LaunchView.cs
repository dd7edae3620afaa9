/*
 * Declares the sign-in screen's contract. The view raises login, account-creation and skip
 * requests, and controllers set its texts, toggle its fields and clear the password.
 */
using System;

using Castle;

namespace CyleTia
{
	public delegate void LaunchViewEvent(LaunchView view);
	/// <summary>
	/// user and pass carry the entered credentials.
	/// </summary>
	public delegate void LaunchViewLoginEvent(LaunchView view, string user, string pass);

	/// <summary>
	/// The sign-in screen as LoginController and BookController see it.
	/// </summary>
	public interface LaunchView : IDisposable
	{
		event LaunchViewLoginEvent onLoginRequest;
		event LaunchViewEvent onAccountCreateRequest;
		event LaunchViewEvent debugSkipRequest;

		string Username { get; }
		string Message { get; set; }
		string ApplicationName { get; set; }
		string AppDescription { get; set; }
		bool EnableLoginFields { get; set; }
		cuiWindow TopWindow { get; }

		void clearPassword();
	}
}
