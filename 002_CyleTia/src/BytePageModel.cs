/*
 * Tracks which page is open through a uid shared by every instance, and tells the other pages when
 * a different one opens. Each constructed instance subscribes to a static event, and the event
 * fires when the open uid changes. Any active instance whose uid differs then gets
 * OnShow(TopWindow, false). start returns at once, but the real startup waits, polling once per
 * frame, until three singletons exist. Only then does it mark the page open and active and call
 * OnShow(TopWindow, true). Setting Completed to true fires onComplete, and the button handlers
 * forward to public events.
 */
using UnityEngine;

using Castle;
using Castle.Utilities;
using Castle.Generics;



/// <summary>
/// The 1st simple version of the page model for the browsing behavior.
/// </summary>
public class BytePageModel : PageUIModel
{
    /// <summary>
    /// Empty means no page has been opened yet, so the first assignment fires no event.
    /// </summary>
    static string _openUID = string.Empty;
    static ObservableEvent<string> openNewPageEvent = new ObservableEvent<string>();
    protected bool active = false;
    protected static string openUID
    {
        get
        {
            return _openUID;
        }
        set
        {
            UnityEngine.Debug.Log(string.Format("openUID was {0} and is now {1}", _openUID, value));
            // Fires only when some page was already open and the uid actually changes; assigning
            // the same uid again only logs.
            if (_openUID != string.Empty && _openUID != value) // close open page
            {
                openNewPageEvent.fire(value);
            }
            _openUID = value;
        }
    }

    public BytePageModel() : base()
    {
        // The event is static, so this handler is called for every page change anywhere, not only
        // for this page.
        openNewPageEvent += openNewPage;
    }

    /// <summary>
    /// resourcePath is not used; this does the same as the parameterless constructor.
    /// </summary>
    public BytePageModel(string resourcePath) : base()
    {
        openNewPageEvent += openNewPage;
    }

    private void openNewPage(string newID)
    {

        // Skips the page being opened and any page that has not finished starting or has ended, so
        // only previously active pages are hidden.
        if (newID != uid && active)
        {
            UnityEngine.Debug.Log(string.Format("{0} [{1}] TransportSimPage.openNewPage: {2}", Name, uid, newID));
            OnShow(TopWindow, false);
        }
    }

    #region LIFECYCLE
    /// <summary>
    /// Wait until Gameworld is ready to start App.
    /// </summary>
    public override void start()
    {
        // start returns before the deferred startup runs, so code after base.start() in subclasses
        // may run before OnShow(TopWindow, true).
        WaitUntilReady();
    }

    private void WaitUntilReady()
	{
		// Until all three singletons are non-null, this re-registers itself for the next frame and
		// exits, which gives polling once per frame.
		if (SimulationManager.singleton == null || CaseEnvironmentController.otherSingleton == null || CameraController.singleton == null) {
			cuiWindowManager_Unity.get().OnNextFrameUpdate += WaitUntilReady;
            return;
		}
        // Set before active becomes true. The other active pages are hidden, and this page ignores
        // its own event in any case because newID equals uid.
        openUID = uid;
        active = true;
		OnShow(TopWindow, true);
	}


    public override void end()
    {
        UnityEngine.Debug.Log(string.Format("{0} [{1}] end()", Name, uid));
        // Cleared so later openNewPage events no longer hide this page.
        active = false;
        base.end();

    }

    bool completed = false;
    protected bool Completed
    {
        get
        {
            return completed;
        }
        set
        {
            completed = value;
            // onComplete fires on every assignment of true, even if the page was already complete.
            // Assigning false only stores the value.
            if (completed)
            {
                onComplete.fire();
            }
            UnityEngine.Debug.Log(TopWindow.Name + ", completed: " + completed);
        }
    }
    public ObservableEvent onComplete = new ObservableEvent();

    #endregion //LIFECYCLE



    #region WINDOW

    /// <summary>
    /// Has no base behaviour. Subclasses react here both to their own start and to being hidden
    /// when another page opens.
    /// </summary>
    protected virtual void OnShow( cuiWindow sender, bool show )
    {
        //always override!!
    }
    #endregion //WINDOW

    #region BUTTONS

    /// <summary>
    /// Each OnX method below invokes its event only when a handler is subscribed.
    /// </summary>
    public event Castle.Defines.OnButtonEvent onPause;
    protected virtual void OnUIReset( cuiButton sender )
    {
        if( onUIReset != null )
            onUIReset( sender );
    }
    public event Castle.Defines.OnButtonEvent onUIReset;
    protected virtual void OnPause( cuiButton sender )
    {
        if( onPause != null )
            onPause( sender );
    }
    public event Castle.Defines.OnButtonEvent onTest;
    protected virtual void OnTest( cuiButton sender )
    {
        if( onTest != null )
            onTest( sender );
    }
    #endregion //BUTTONS
}
