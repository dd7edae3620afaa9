/*
 * Adjusts the window at startup and then optionally loads the next scene. Start runs step1, which
 * records the launch size and fullscreen flag and requests a windowed mode. Every later Update
 * runs step2, which waits until the window is no longer fullscreen. It then applies the desktop
 * resolution in the recorded mode, or clamps an oversized window to the desktop, or applies the
 * forced size. Finally it loads the scene at the next build index when useAsStartupConfig is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class AutoResolutionStartup : MonoBehaviour {

	/// <summary>
	/// Only step1 sets this, and Start calls step1, so Update goes straight to step2 from the first
	/// frame.
	/// </summary>
	bool doneStep1 = false;
	bool startupFullscreen = true;
	Resolution startupResolution = new Resolution();
	Resolution desktopResolution = new Resolution();
	public bool UseForceResolution = false;
	public Vector2 forceResolution = new Vector2();
	public bool Use4x3 = false;
	public bool useAsStartupConfig = true;

	// Use this for initialization
	void Start () {
		doneStep1 = false;
		step1();
	}
	
	// Update is called once per frame
	void Update () {
		if(!doneStep1) step1();
		else if(doneStep1) step2();
	}

	void step1()
	{
		startupResolution.width = Screen.width;
		startupResolution.height = Screen.height;
		startupFullscreen = Screen.fullScreen;

		Debug.Log("AutoResolutionStartup.startupResolution: "+startupResolution.width + "," +startupResolution.height);

		if(Screen.fullScreen && !Use4x3)
		{
			Screen.SetResolution(startupResolution.width, startupResolution.height, false);
		}
		else // going to be windowed.
		{
			// Width comes from the height at a 4:3 ratio using integer division; for example,
			// height 1080 gives 1080/3*4 = 1440, and height 1081 also gives 1440.
			Screen.SetResolution(startupResolution.height/3*4, startupResolution.height, false);
		}

		doneStep1 = true;
	}

	void step2()
	{
		if(Screen.fullScreen) return; // that means we just started... and it worked... we're done here.
		
		desktopResolution.height = Screen.currentResolution.height;
		desktopResolution.width = Screen.currentResolution.width;

		Debug.Log("AutoResolutionStartup.desktopResolution: "+desktopResolution.width + "," +desktopResolution.height);

		if(startupFullscreen) // they want full screen, but windowed failed.
		{
			Debug.Log("AutoResolutionStartup.Goto Fullscreen");
			if(!Use4x3) Screen.SetResolution(desktopResolution.width, desktopResolution.height, startupFullscreen);
			else Screen.SetResolution(desktopResolution.height/3*4, desktopResolution.height, startupFullscreen);
			Debug.Log("AutoResolutionStartup.Goto Fullscreen Done");
		}
		else if(startupResolution.width > desktopResolution.width || startupResolution.height > desktopResolution.height) // where too big for full screen
		{
			if(!Use4x3) Screen.SetResolution(desktopResolution.width, desktopResolution.height, startupFullscreen);
			else Screen.SetResolution(desktopResolution.height/3*4, desktopResolution.height, startupFullscreen);
		}

		if(UseForceResolution)
		{
			// This runs after the branches above, so a forced size replaces whatever they
			// requested.
			Screen.SetResolution((int)this.forceResolution.x, (int)this.forceResolution.y, startupFullscreen);
		}

		if(this.useAsStartupConfig)
		{
			Debug.Log("AutoResolutionStartup Load Next Level");
			SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
		}
	}
}
