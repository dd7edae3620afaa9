using System;
using System.Collections.Generic;

#if _NO_UNITY // When not using UNITY define _NO_UNITY
#else
using UnityEngine;
using Castle;
using Castle.Units;
using Debug = UnityEngine.Debug;
using BasicDelegate = Castle.Defines.BasicDelegate;
using BasicWindowDelegate = Castle.Defines.BasicWindowDelegate;
using OnWindowUpdate = Castle.Defines.OnWindowUpdate;
using MouseEventDelegate = Castle.Defines.MouseEventDelegate;
using KeyEventDelegate = Castle.Defines.KeyEventDelegate;
using TouchGroupEventDelegate = Castle.Defines.TouchGroupEventDelegate;

public class cuiWindowManager_Unity : MonoBehaviour, Castle.cuiWindowManager {

    public static GameObject HoldingWindow
    {
        get { 
            if(holdingWindow == null)
            {
                holdingWindow = GameObject.Find("Castle.Holding");
                if(holdingWindow == null)
                {
                    holdingWindow = cauGameObjectPool.Withdraw("Castle.Holding");
                    holdingWindow.transform.position = new Vector3(holdingWindow.transform.position.x,
							                                       holdingWindow.transform.position.y,
                                                                   -1000);
                }
            }
            if(holdingWindow.name != "Castle.Holding")
            {
                holdingWindow.name = "Castle.Holding";
            }
			return holdingWindow;
		}
    }
    private static GameObject holdingWindow = null;

    public string _name = "CastleTopWindow";
    protected float _fontSizeScaleFactor = 1.0f;

    public virtual string Name
    {
        get { return _name; }
        set
        {
            _name = value;
            gameObject.name = value;
        }
    }

    public float fontSizeScaleFactor = 1.0f;

    private BasicDelegate onFontSizeScaleFactorChange;
    public event BasicDelegate OnFontSizeScaleFactorChange
    {
        add{onFontSizeScaleFactorChange =(BasicDelegate)Delegate.Combine(onFontSizeScaleFactorChange,value);}
        remove{onFontSizeScaleFactorChange =(BasicDelegate)Delegate.Remove(onFontSizeScaleFactorChange,value);}
    }

    public bool VisibleInHiearchy = true;
	public float FontSizeScaleFactor
	{
		get{return _fontSizeScaleFactor;}
        set
        {
            if (_fontSizeScaleFactor != value)
            {
                _fontSizeScaleFactor = value;
                fontSizeScaleFactor = _fontSizeScaleFactor;
                if (onFontSizeScaleFactorChange != null) onFontSizeScaleFactorChange(this);
            }
        }
	}

	//0 Singleton 
	protected static List<cuiWindowManager_Unity> instances = new List<cuiWindowManager_Unity>();
	public static cuiWindowManager_Unity get()
	{
		if(instances.Count > 0) return instances[0];
		return null;
	}
	public static List<cuiWindowManager_Unity> getAll()
	{
		return instances;
	}
    //1 Top Window
	public virtual float CastleDepthIncrement
	{ get { return 0; } }

    public virtual float CastleCameraDepth { get { return 0; } set { } }
    public virtual int CASTLE_LAYER { get { return 0; } }
    public virtual GameObject GuiHome { get { return this.gameObject; } }
    public Camera camera { get { return this.GUICamera; } }
    public virtual Camera GUICamera
	{ get {
            try
            {
                return GetComponent<Camera>();
            }catch(Exception exp)
            {
                return null;
			}
        } }

    public bool DebugWindows { get { return debugWindows; } set { debugWindows = value; } }
    public bool debugWindows = false;

    public bool AutoDPI = false;
    public bool EnableMultitouch = false;

    //2 entry points
    public static cuiWindowManager make()
	{
		GameObject newObj = new GameObject("Castle.Instance");
		return newObj.AddComponent<cuiWindowManager_Unity>();
	}

	//3 Basic attributes: camera etc..
	public virtual Ray createRayCast(Vector2i screenPt)
	{
		return camera.ScreenPointToRay( 
		new Vector3((float)screenPt.x, 
		            (float)screenPt.y, 
		0)); 
	}

    public bool autoResizeViewportToWindowSize = true;
    public bool AutoResizeViewportToWindowSize
    {
        get { return autoResizeViewportToWindowSize; }
        set { autoResizeViewportToWindowSize = value; }
    }
    private bool started = false;
    public void Start() 
	{
        updateThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (started)
        {
            Debug.Log("WindowManager already started"); return;
        }
		Name = _name;
		transform.position = new Vector3(0,0,0);
        onGUI_OffscreenRect = new Rect(Screen.width * .95f, -(Screen.width * .05f), 1, 1);
        started = true;
        _Start();
	}

    protected virtual void _Start()
    {
        instances.Add(this);
        SessionLogManager sessionLogManager = SessionLogManager.get();
        Defines.UseCastleImpl = Defines.CastleImplementation.UNITY_GUI;
        if (Viewport == null) // Set Up the Viewport 
        {
            Viewport = new cuiViewport_Unity(this);
            if (this.AutoResizeViewportToWindowSize)
            {
                Viewport.Resolution = new Vector2i(Screen.width, Screen.height);

                Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
                Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
                Viewport.CastleSpaceCenter = (Viewport.ScreenSize) / 2f;
            }
            Viewport.UseUnityDPI = AutoDPI;
            Viewport.update();
            if (topWindow != null) topWindow.updateWindowPose(true);
        }

        if (InputCollector == null) InputCollector = new cuiInputCollector_Unity();
    }

	//4 Viewports
	public virtual void setViewport(cuiViewport viewport)
	{
		this.viewport = viewport;
	}
	public Castle.cuiViewport getViewport()
	{
		return viewport;
	}

    public Castle.cuiViewport Viewport { get { return viewport; } set { viewport = value; } }

	//5 topWin
	protected cuiWindow topWindow = null;

	public virtual void setTopWindow(cuiWindow window)
	{
		topWindow = window;
        if (window != null) topWindow.WindowManager = this;

        if (onSetTopWindow != null) onSetTopWindow(window);

        notifyWindowOrderChange();
	}
	public Castle.cuiWindow getTopWindow()
	{
		return topWindow;
	}

    private BasicWindowDelegate onSetTopWindow;
    public event BasicWindowDelegate OnSetTopWindow
    {
        add { onSetTopWindow = (BasicWindowDelegate)Delegate.Combine(onSetTopWindow, value); }
        remove { onSetTopWindow = (BasicWindowDelegate)Delegate.Remove(onSetTopWindow, value); }
    }
    private static BasicWindowDelegate onFocusWindow_Global;
    private BasicWindowDelegate onFocusWindow;
    public event BasicWindowDelegate OnFocusWindow
    {
        add { onFocusWindow = (BasicWindowDelegate)Delegate.Combine(onFocusWindow, value); }
        remove { onFocusWindow = (BasicWindowDelegate)Delegate.Remove(onFocusWindow, value); }
    }
    public static event BasicWindowDelegate OnFocusWindow_Global
    {
        add { onFocusWindow_Global = (BasicWindowDelegate)Delegate.Combine(onFocusWindow_Global, value); }
        remove { onFocusWindow_Global = (BasicWindowDelegate)Delegate.Remove(onFocusWindow_Global, value); }
    }
    private OnWindowUpdate onUpdate;
    public event OnWindowUpdate OnUpdate
    {
        add { onUpdate = (OnWindowUpdate)Delegate.Combine(onUpdate, value); }
        remove { onUpdate = (OnWindowUpdate)Delegate.Remove(onUpdate, value); }
    }

    private OnWindowUpdate onUpdateOnce;
    private event OnWindowUpdate _onUpdateOnce
    {
        add { onUpdateOnce = (OnWindowUpdate)Delegate.Combine(onUpdateOnce, value); }
        remove { onUpdateOnce = (OnWindowUpdate)Delegate.Remove(onUpdateOnce, value); }
    }
    public event OnWindowUpdate OnUpdateOnce
    {
        add
        {
            if(onUpdateOnce == null || Array.IndexOf(onUpdateOnce.GetInvocationList(),value) < 0)
            {
                _onUpdateOnce += value;
            }
        }
        remove
        {
            _onUpdateOnce -= value;
        }
    }
    private OnWindowUpdate onNextFrameUpdate;
    private event OnWindowUpdate _onNextFrameUpdate
    {
        add { onNextFrameUpdate = (OnWindowUpdate)Delegate.Combine(onNextFrameUpdate, value); }
        remove { onNextFrameUpdate = (OnWindowUpdate)Delegate.Remove(onNextFrameUpdate, value); }
    }
    public event OnWindowUpdate OnNextFrameUpdate
    {
        add
        {
            if(onNextFrameUpdate == null || Array.IndexOf(onNextFrameUpdate.GetInvocationList(),value) < 0)
            {
                _onNextFrameUpdate += value;
            }
        }
        remove
        {
            _onNextFrameUpdate -= value;
        }
    }
    private MouseEventDelegate onMouseEvent;
    public event MouseEventDelegate OnMouseEvent
    {
        add { onMouseEvent = (MouseEventDelegate)Delegate.Combine(onMouseEvent, value); }
        remove { onMouseEvent = (MouseEventDelegate)Delegate.Remove(onMouseEvent, value); }
    }
    private KeyEventDelegate onKeyEvent;
    public event KeyEventDelegate OnKeyEvent
    {
        add { onKeyEvent = (KeyEventDelegate)Delegate.Combine(onKeyEvent, value); }
        remove { onKeyEvent = (KeyEventDelegate)Delegate.Remove(onKeyEvent, value); }
    }
    private TouchGroupEventDelegate onTouchEvent;
    public event TouchGroupEventDelegate OnTouchEvent
    {
        add { onTouchEvent = (TouchGroupEventDelegate)Delegate.Combine(onTouchEvent, value); }
        remove { onTouchEvent = (TouchGroupEventDelegate)Delegate.Remove(onTouchEvent, value); }
    }
    public virtual bool isTopWindow(cuiWindow window)
	{
		return (window == topWindow);
	}

    //6 destroy
    public virtual void destroy()
	{
		destroyAllWindows();
		instances.Remove(this);
        cauGameObjectPool.DestroyThis(gameObject);
	}
	public virtual void destroyAllWindows()
	{
		if(topWindow != null)
		{
			topWindow.destroy();
		}
		setTopWindow(null);
	}

    //7 drawing
    public virtual void draw()
	{
		if(viewport != null)
		{
			viewport.preDraw();
		}
		else Debug.LogError("cuiWindowManager.draw Error - No Viewport Assigned");

		if(topWindow != null)
		{
			topWindow.draw();
		}
	}

    //9 Input
    public void input()
	{
        if (inputEvents == null)
		{
            if (EnableMultitouch)
            {
                inputEvents = new List<cuiInputEvent>(3);
                inputEvents.Add(null); // touchEvents
                inputEvents.Add(null); // mouseEvents
                inputEvents.Add(null); // keyEvents
            }
            else
            {
                inputEvents = new List<cuiInputEvent>(2);
                inputEvents.Add(null); // mouseEvents
                inputEvents.Add(null); // keyEvents

            }
		}
		try
		{
            InputCollector.collect();

            cuiTouchGroupEvent touchGroupEvent = null;
            if(EnableMultitouch)
            {
                touchGroupEvent = InputCollector.getTouchEvents();
            }
            cuiMouseEvent mouseEvents = new cuiMouseEvent(InputCollector.getMouseEvents(),InputCollector.getMousePos(viewport));
            cuiKeyEvent keyEvents = new cuiKeyEvent(InputCollector.getKeyEvents(), InputCollector.getRawKeyStroke());

            if(EnableMultitouch)
            {
                inputEvents[0] = touchGroupEvent;
                inputEvents[1] = mouseEvents;
                inputEvents[2] = keyEvents;
            }
            else
            {
                inputEvents[0] = mouseEvents;
                inputEvents[1] = keyEvents;
            }
                this.distributeInput(inputEvents);
        }
		catch( Exception exp)
		{
			Debug.LogException(exp);
		}
    }

    public void distributeInput(List<cuiInputEvent> inputEvents)
    {
        distributeInput(inputEvents, orderList);
        for (int i = 0; i < inputEvents.Count; i++)
        {
            ev = inputEvents[i];
            if (ev is cuiTouchGroupEvent && onTouchEvent != null)
            {
                onTouchEvent((cuiTouchGroupEvent)ev);
            }
            else if (ev is cuiMouseEvent && onMouseEvent != null)
            {
                onMouseEvent((cuiMouseEvent)ev);
            }
            else if (ev is cuiKeyEvent && onKeyEvent != null)
            {
                onKeyEvent((cuiKeyEvent)ev);
            }
        }
    }
    public static void distributeInput(List<cuiInputEvent> inputEvents,LinkedList<cuiWindow> toList)
    {
        for (LinkedListNode<cuiWindow> i = toList.Last; i != null; i = i.Previous)
        {
            i.Value.handleInput(inputEvents);
        }
    }

    public virtual void OnGUI()
    {
        draw();

        GUILayout.BeginArea(this.onGUI_OffscreenRect);
        if (GUILayout.Button("Refresh UVs"))
        {
        }
        GUILayout.EndArea();
    }

    public virtual void Update()
    {
        updateThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
        if (AutoResizeViewportToWindowSize)
        {
            Viewport.Resolution = new Vector2i(Screen.width, Screen.height);

            Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
            Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
            Viewport.CastleSpaceCenter = (Viewport.ScreenSize) / 2f;
        }
        Viewport.update();
        if (FontSizeScaleFactor != fontSizeScaleFactor)
        {
            FontSizeScaleFactor = fontSizeScaleFactor;
        }
        DateTime now = DateTime.Now;
        TimeSpan diff = last == default(DateTime) ? TimeSpan.Zero : now.Subtract(last);
        elapsedTime = (float)diff.TotalSeconds;

        if (onNextFrameUpdate != null)
        {
            Delegate[] delegateList = onNextFrameUpdate.GetInvocationList();
            onNextFrameUpdate = null;
            for (int i = 0; i < delegateList.Length; ++i)
            {
                delegateList[i].DynamicInvoke();
            }
        }

        if (topWindow != null)
        {
            topWindow.update();
        }

        if (onUpdate != null)
        {
            onUpdate();
        }
        if (onUpdateOnce != null)
        {
            Delegate[] delegateList = onUpdateOnce.GetInvocationList();
            onUpdateOnce = null;
            for (int i = 0; i < delegateList.Length;++i )
            {
                delegateList[i].DynamicInvoke();
            }
        }

        input();
        last = now;
    }

    public virtual void LateUpdate()
    {
        if (windowOrderChanged)
        {
            calculateWindowOrder();
            updateCameraDistanceToWindowStack();
            windowOrderChanged = false;
        }
        if (firstUpdate && topWindow != null)
        {
            firstUpdate = false;
            topWindow.updateWindowPose(true);
        }
    }

    public virtual void handleViewportEvent_Resize(Vector2i size)
    {
        if (topWindow != null) topWindow.updateWindowPose(true);
        UpdateRequest();
    }

    protected void onViewportEvent_Resize(Regioni size)
    {
        if (topWindow != null) topWindow.updateWindowPose(true);
        UpdateRequest();
    }
   
    public virtual void OnDestroy()
    {
        instances.Remove(this);
        if (topWindow != null) topWindow.destroy();
    }

    public static bool InUpdateLoop { get { return updateThreadID == System.Threading.Thread.CurrentThread.ManagedThreadId; } }

    public bool isInUpdateLoop()
    {
        return InUpdateLoop;
    }


    //11 Depth
    protected int totalDepth;

    public int TotalWindowDepth
    {
        get { return totalDepth; }
    }
    protected virtual void calculateWindowOrder()
    {
        orderList.Clear();
        if (topWindow != null)
        {
            topWindow.calculateWindowOrder(0,out totalDepth,orderList);
        }
    }

    protected virtual void updateCameraDistanceToWindowStack()
    {
    }

    /////
	public float getElapsedTime()
	{
		return elapsedTime;
	}

    private cuiWindow focusedWindow = null;
    public void setWindowFocus(cuiWindow focusedWindow)
    {
        FocusedWindow = focusedWindow;
    }

    public cuiWindow FocusedWindow
    {
        get { return focusedWindow; }
        set 
        { 
            if (value != focusedWindow)
            {
                cuiWindow oldFocus = focusedWindow;
                this.focusedWindow = value;

                if (oldFocus != null) oldFocus.distribute_onWindowFocus();
                if (value != null) value.distribute_onWindowFocus();

                if (onFocusWindow != null) onFocusWindow(focusedWindow); // Class Local
                if (onFocusWindow_Global != null) onFocusWindow_Global(focusedWindow); // Global
            }
        }
    }

    //12
	public void notifyWindowOrderChange()
	{
		windowOrderChanged = true;
	}
	private bool firstUpdate = true;
	protected bool updateRequest = true;
	protected bool windowOrderChanged = true;

    public virtual void UpdateRequest()
	{
		updateRequest = true;
	}

    private cuiViewport viewport;

    // 15 cuiInputCollector
    private cuiInputCollector inputCollector;

    public cuiInputCollector InputCollector
    {
        get { return inputCollector; }
        set { inputCollector = value; }
    }

    private static int updateThreadID = -1;
    private List<Castle.cuiInputEvent> inputEvents;
    private Castle.cuiInputEvent ev;
    private Rect onGUI_OffscreenRect;

    protected System.DateTime last;
    protected float elapsedTime;
    protected LinkedList<cuiWindow> orderList = new LinkedList<cuiWindow>();
}
#endif
