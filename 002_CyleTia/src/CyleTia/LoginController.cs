/*
 * Runs the login screen. It takes credentials from a SimpleLoginView, hands them to the web
 * connection after a short timer, and shows the authentication result on the view. A login request
 * disables the fields and starts the timer. The timer calls startAuth, and the connection's
 * callback is sent to the window manager's next frame update before any UI changes. A successful
 * login, or the debug skip, raises RequestClose. Every failure re-enables the fields, shows a
 * message and clears the password.
 */
using System;

using UnityEngine;

using Castle;
using Castle.Utilities;

namespace CyleTia
{
    public class LoginController : IDisposable
    {
        public LaunchView launchView;
        public delegate void LoginControllerEvent (LoginController sender);
		
		public LoginControllerEvent RequestOpen;
        public event LoginControllerEvent RequestClose;
		
        cmWebConnectionInterface connection;

        SimpleMainThreadTimer connectionLoginDelay;
        string _loginuser;
        string _loginpassword;

        public LoginController (cmWebConnectionInterface connection, bool ShowDebugSkip)
		{
			this.connection = connection;
			//create
			launchView = new SimpleLoginView ();
			//bind login event to our login request
			launchView.onLoginRequest += new LaunchViewLoginEvent (login);

			launchView.onAccountCreateRequest += new LaunchViewEvent (launchBrowser);

            // The cast assumes launchView still holds the SimpleLoginView created just above.
            launchView.debugSkipRequest += new LaunchViewEvent (debugSkip);

            ((SimpleLoginView)launchView).ShowDebugSkip = ShowDebugSkip;
        }
		
		#region HandleEvents
		public void Dispose ()
        {
			if(launchView != null)
			{
				launchView.Dispose();
			}
		}
		
		private void login (LaunchView view, string user, string pass)
		{			
			// The timer is created once and reused, so each later login only restarts the same
			// 0.1-second delay.
			if (connectionLoginDelay == null)
			{
				connectionLoginDelay = new SimpleMainThreadTimer(0.1f, startAuth);
			}
			
			// Removing the handler before adding it keeps exactly one subscription, however many
			// times login runs.
			connection.onAuthentication -= authenticationHandler;
			connection.onAuthentication += authenticationHandler;
			launchView.Message = "Attempting to Login...";
			
			launchView.EnableLoginFields = false;
			/*blatantly dumb delay for 0.1s*/
			
			_loginuser = user;
			// The credentials are stored in fields because the timer callback startAuth takes no
			// arguments and reads them when it fires.
			_loginpassword = pass;
			
			connectionLoginDelay.start(); //just an extra delay for demo purposes so the label updates
		}

		private void startAuth()
		{
			connection.startAuthenication(_loginuser,_loginpassword);
		}

		private void launchBrowser (LaunchView view)
		{
			Application.OpenURL (connection.ForgotPasswordURL);
		}

		/// <summary>
		/// UI updates are not made here but queued on OnNextFrameUpdate, so the view changes only
		/// during the window manager's own frame update.
		/// </summary>
		private void authenticationHandler (Castle.cmWebConnectionInterface sender, cmWebConnectionState state)
		{
			//Delegate to main
			launchView.TopWindow.WindowManager.OnNextFrameUpdate+= new Castle.Defines.OnWindowUpdate(()=>{
				authenticationHandler_MainThread(sender,state);
			});
		}		
		
		private void authenticationHandler_MainThread (Castle.cmWebConnectionInterface sender, cmWebConnectionState state)
		{
			//update login success / failure signal
			Debug.Log ("Returned login " + state.ToString());

			if (state == cmWebConnectionState.AUTH_SUCCESS)
			{
                // The username comes from the view, not from the credentials stored for startAuth.
                Castle.dtManager.getDTManager().getText("User.Name", true).RawValue = launchView.Username;
                launchView.Message = "Successful Login";
                
                if (RequestClose != null)
                    RequestClose(this);
			}
			else if (state == cmWebConnectionState.AUTH_FAILED)
			{
				launchView.EnableLoginFields = true;
				
				switch(sender.AuthenticationMessage) {
				// The not-found text and an empty message both get the standard
				// invalid-credentials text. On iPhone and Android it is plain text; elsewhere it
				// adds a markup link to the connection's ForgotPasswordURL.
				case "Username and password combo not found" :
				case "" :
                        if (Project.RuntimePlatform == RuntimePlatform.IPhonePlayer || Project.RuntimePlatform == RuntimePlatform.Android)
                        {
                            launchView.Message = "Invalid Username/Password Combination. Need help? Ask your teacher to reset your password.";
                        }
						else
                        {
                        launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\"" + connection.ForgotPasswordURL + "\">Forget your password?</a></color></b></u>";
						}                    
					break;
				// Any other server message is shown exactly as received.
				default :
					launchView.Message = sender.AuthenticationMessage;
					break;
				}
				
				launchView.clearPassword();
			}
			else if (state == cmWebConnectionState.CANNOT_FIND_SERVER)
			{
				launchView.EnableLoginFields = true;
				launchView.Message = "Connection Error: " + connection.LastError;
                launchView.clearPassword();
            }
			else  //if failed..
			{
				launchView.EnableLoginFields = true;
                if (Project.RuntimePlatform == RuntimePlatform.IPhonePlayer || Project.RuntimePlatform == RuntimePlatform.Android)
                {
                    launchView.Message = "Invalid Username/Password Combination. Need help? Ask your teacher to reset your password.";
                }
				else
                {
					launchView.Message = "Invalid Username/Password Combination.\n <u><b><color val=\"blue\"><a val=\"" + connection.ForgotPasswordURL + "\">Forget your password?</a></color></b></u>";
				}                        			
				launchView.clearPassword();
			}
			Debug.Log ("returned login DONE");
		}
		
		#region Open/Close
		bool _isOpen = false;
		public void open ()
		{
            _isOpen = true;
            launchView.TopWindow.Show = true;
        }
		
		public void close ()
		{		
            _isOpen = false;
            launchView.TopWindow.Show = false;
        }
		
		/// <summary>
		/// Raises RequestClose without any authentication, the same result as a successful login
		/// but without setting the user name.
		/// </summary>
		private void debugSkip (LaunchView view)
        {
            if (RequestClose != null)
                RequestClose(this);
        }

		public bool isOpen ()
		{
			return _isOpen;
		}
        #endregion
        #endregion
    }
}
