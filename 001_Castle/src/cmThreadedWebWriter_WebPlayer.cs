using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Castle;

/// <summary>
/// !!!!!!!!!!! NON-STANDALONE ONLY!!!!!!!!!
/// WEBPLAYER ONLY
/// WII ONLY
/// 
/// There are several workarounds here, compared to the standalone
/// version found in: cmThreadedWebWriter_Standalone.cs
/// 
/// 1) Since WII and WebPlayer doesn't allow for external 
///    threads, we use unity's coroutines as a threading emulation.
/// 
/// 2) WebPlayer does NOT use the .NET/C# HTTPWebResponse/HTTPWebRequests
///    but instead must use Unity's WWW.
///    WWW unfortunately doesn't allow for POST calls so a work around is to
///    encode the POST parameters as a URL based GET call.
///    This means that non-ascii symbols such as 'ó' must be escaped
///    using a special function called Uri.EcapeDataString
/// </summary>

public class cmThreadedWebWriter_WebPlayer : MonoBehaviour, 
                                Castle.cmThreadedWebWriterInterface
{
	/// <summary>
	/// Browser and Wii build: no threads, so each event is sent immediately on the caller's thread.
	/// </summary>
	protected bool alive;
    protected cmWebConnectionInterface connect;

    protected string url = string.Empty;
    protected string urlParams = string.Empty;

    public static cmThreadedWebWriter_WebPlayer makeThreadedWebWriter(cmWebConnectionInterface connect, string url, string urlParams = "")
    {
        Debug.Log("cmThreadedWebWriter_WebPlayer.constructor");

        // Reuses a scene object with this name if one exists, otherwise takes one from the pool.
        // Each call still adds another component.
        GameObject go = GameObject.Find("cmThreadedWebWriter_WebPlayer");
        if (GameObject.Find("cmThreadedWebWriter_WebPlayer") == null)
        {
            go = cauGameObjectPool.Withdraw("cmThreadedWebWriter_WebPlayer");
        }

        cmThreadedWebWriter_WebPlayer inst = go.AddComponent<cmThreadedWebWriter_WebPlayer>();
        inst.url = url;
        inst.urlParams = urlParams;
        inst.connect = connect;

		return inst;
    }

	/// <summary>
	/// Nothing to start or stop; there is no background work in this version.
	/// </summary>
	public void startThread()
	{
	}

	// MUST be called upon destruction of your game
	// As there still exists a backgroud thread listening for events
	// that will complain that the WebWriter is dead if you
	// Add an event to this thread after the app quits (or this object
	// gets idly garbage collected)
    //
    // Rely on the C# garbage collect / destructor not unity's because
    // unity kills the object then calls gameObject Destroy, instead of calling
    // OnDestroy first.  Ugh.
	public void stopThread()
	{
	}

	public bool isAlive()
	{
        // Alive only after a successful sign-in, unlike the standalone writer, which tracks its
        // own flag.
        return connect.AuthenticationSuccess;
	}

	public void addEvent(string ev)
	{
        string response;
        string status;
        // The database name is appended to every event here, which the standalone writer does not
        // do.
        connect.sendURL(url, urlParams + "&" + ev + "&db=" + connect.Database, out response, out status);
	}

    protected IEnumerator sendEvent(string url, string param)
    {
        string response;
        string status;
        
        yield return connect.sendURL(url, param, out response, out status);
    }
}
