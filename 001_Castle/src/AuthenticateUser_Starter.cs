/*
 * Opens the login form when the component starts and closes it once authentication succeeds; after
 * a failure the form stays open for another attempt.
 */
using UnityEngine;
using Castle;

public class AuthenticateUser_Starter : MonoBehaviour
{	
    public cuiWindowManager_Unity manager;
    public MonoBehaviour castleSetup;
    
	protected AuthenticateUser_GUI authGUI;


	private void Start()
	{
		// castleSetup must implement the nested interface, or this cast throws.
		this.authGUI = new AuthenticateUser_GUI(this.manager, ((CastleSetupTemp) this.castleSetup).castleConnection);
		this.authGUI.OnAuthentication += new AuthenticateUser_GUI.AuthenticateDelegate(onAuth);
		this.authGUI.start();
	}
	
	private void onAuth(bool success)
	{
		if (success == true)
		{
			this.authGUI.end();
		}
	}
	
	public interface CastleSetupTemp
	{
		cmWebConnectionInterface castleConnection {get;}
	}
}
