/*
 * Unity window manager that hosts the Castle GUI under pooled GameObjects and renders it through
 * one or more cuiWindowManagerCamera objects. _Start claims a Castle layer, builds the home and
 * top objects, replaces the scene's AudioListeners, and creates the first camera and the viewport.
 * It also hooks viewport events to camera repositioning. An anchored top window is attached under
 * the top object, and its anchor is refreshed from Update and LateUpdate after UpdateRequest sets
 * a flag. calculateWindowOrder splits the ordered windows into runs at each cuiCameraWindow and
 * gives each run a camera, reusing existing cameras before claiming new layers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Units;

public class cuiWindowManager_Unity3DOrtho : cuiWindowManager_Unity
{
    /// <summary>
    /// Replaced in _Start by a layer withdrawn from cuiLayerManager; until then the default layer's
    /// values are reported.
    /// </summary>
    protected Castle.cuiWindowLayer castle_layer = Castle.cuiLayerManager.DefaultLayer;
    protected int CullingMask
    { get { return castle_layer.LayerCullingMask; } }
    public Castle.cuiWindowLayer CastleLayer { get { return castle_layer; } }
    public override int CASTLE_LAYER
    { get { return castle_layer.Layer; } }

    public float CASTLE_DEPTH_INCREMENT = 0.005f;
    public override float CastleDepthIncrement { get { return CASTLE_DEPTH_INCREMENT; } }

    private GameObject guiHome;
    private GameObject guiTop;

    public int InitCastleGameObjectPool = 100;

    private UnityEngine.Vector3 upperLeft = new UnityEngine.Vector3(0, 0, 0);

    /// <summary>
    /// Reading GuiHome before guiHome is set triggers Start() first.
    /// </summary>
    public override GameObject GuiHome
    {
        get
        {
            if (guiHome == null)
            {
                Start();
            }
            return guiHome;
        }
    }
    /// <summary>
    /// Calls Start() when no camera exists yet, then returns the Camera of the first entry in
    /// CastleCameras; any exception on the way yields null.
    /// </summary>
    public override Camera GUICamera
    {
        get
        {
            try
            {
                if (CastleCameras.Count == 0)
                    Start();
                return CastleCameras[0].guiCamera.GetComponent<Camera>();
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
    /// <summary>
    /// Static, so one reference is shared by every manager instance; _Start clears it when the
    /// listener it names is destroyed.
    /// </summary>
    protected static AudioListener audioListener;
    protected Castle.cuiAnchoredWindow topAnchor;
    public bool inLayoutEditorMode = false;
    private const int DefaultCameraDepth = 100;

    /// <summary>
    /// Creates a new instance of cuiWindowManager_Unity3DOrtho attached to a new
    /// game object.
    /// </summary>
    public static void make()
    {
        GameObject go = new GameObject("Castle.Instance");
        go.AddComponent<cuiWindowManager_Unity3DOrtho>();
    }
    /// <summary>
    /// Provides a ray cast for the current GUI Camera
    /// </summary>
    /// <param name="screenPt">mouse screen space location.</param>
    /// <returns>a valid ray cast</returns>
    public override Ray createRayCast(Castle.Units.Vector2i screenPt)
    {
        // Requires GUICamera to be non-null.
        return GUICamera.ScreenPointToRay(new UnityEngine.Vector2((float)screenPt.x,
            (float)screenPt.y));
    }

    protected override void _Start()
    {
        cuiWindowManager_Unity.instances.Add(this);
        castle_layer = Castle.cuiLayerManager.WithdrawCastleLayer();
        // Calls cauGameObjectPool.Reserve with InitCastleGameObjectPool before the home and top
        // objects are withdrawn from the same pool.
        cauGameObjectPool.Reserve(InitCastleGameObjectPool);

        if (InputCollector == null)
        {
            InputCollector = new Castle.cuiInputCollector_Unity();
        }

        // The home object is named after the claimed layer and is placed at this manager's
        // position as its child.
        guiHome = cauGameObjectPool.Withdraw("Castle.Home.Layer" + CASTLE_LAYER);

        guiHome.layer = CASTLE_LAYER;
        guiHome.transform.position = transform.position;
        guiHome.transform.parent = gameObject.transform;

        // Find other AudioListeners
        AudioListener[] audioListeners = GameObject.FindObjectsOfType<AudioListener>();
        // Every AudioListener found is destroyed, including one this class added earlier; its
        // static reference is then cleared so that a replacement is added to guiHome below. Layout
        // editor mode skips the replacement.
        if (audioListeners.Length > 0)
        {
            foreach (AudioListener al in audioListeners)
            {
                if (al == audioListener)
                {
                    audioListener = null;
                }
                GameObject.DestroyImmediate(al);
            }
        }
        if (audioListener == null && !inLayoutEditorMode)
        {
            audioListener = guiHome.AddComponent<AudioListener>();
        }

        //make the gui camera.
        CastleCameras.Add(new Castle.cuiWindowManagerCamera(guiHome, this,
            castle_layer));

        // The gui top that we will hook the top window to.
        guiTop = cauGameObjectPool.Withdraw("Castle.GUITop");
        // guiTop sits at guiHome's origin with no rotation and on the same layer; setTopWindow
        // parents the anchor's transform to it.
        guiTop.transform.parent = guiHome.transform;
        guiTop.transform.localEulerAngles = new UnityEngine.Vector3(0, 0, 0);
        guiTop.transform.localPosition = UnityEngine.Vector3.zero;
        guiTop.layer = CASTLE_LAYER;

        // A Viewport assigned before _Start is kept as it is; only a new one is sized to the
        // screen, and only when AutoResizeViewportToWindowSize is set. Example: a 1920 by 1080
        // screen gives a CastleSpaceCenter of 960, 540.
        if (Viewport == null)
        {
            Viewport = new Castle.cuiViewport_Unity(this);
            if (AutoResizeViewportToWindowSize)
            {
                Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
                Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
                Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
                Viewport.CastleSpaceCenter = Viewport.ScreenSize / 2.0f;
            }
        }
        Viewport.UseUnityDPI = AutoDPI;
        Viewport.update();

        // Zoom and centre changes reposition all cameras; the direct call after these
        // subscriptions positions them once at startup.
        Viewport.onViewportZoomFactorEvent += updateCameraPosition;
        Viewport.onCastleSpaceCenterEvent += updateCameraPosition;

        // Init Cameras
        updateCameraPosition(Viewport);
        Castle.Defines.UseCastleImpl = Castle.Defines.CastleImplementation.UNITY3D;
    }

    // Update is called once per frame
    public override void Update()
    {
        base.Update();
        // Clearing the flag means each request updates the anchor once here.
        if (topAnchor != null && updateRequest_Ortho3D)
        {
            updateRequest_Ortho3D = false;
            topAnchor.Anchor.update();
        }
    }

    /// <summary>
    /// True at creation, so the first Update with an anchored top window updates its anchor.
    /// </summary>
    private bool updateRequest_Ortho3D = true;
    public override void LateUpdate()
    {
        base.LateUpdate();
        try
        {
            // The flag is still set here only when UpdateRequest came after this frame's Update.
            // The anchor is then updated now and again in the next Update, which clears the flag.
            // Exceptions from the update are discarded.
            if (topAnchor != null && updateRequest_Ortho3D)
            {
                topAnchor.Anchor.update();
            }
        }
        catch (Exception)
        {
        }
    }
    public override void draw()
    {
        base.draw();
    }

    public override void OnDestroy()
    {

        Debug.Log("cuiWindowManager_Unity3DOrtho.OnDestroy()");
        // Cameras are disposed from the front until none remain, then guiTop and guiHome go back
        // to the pool, child before parent.
        cuiWindowManager_Unity.instances.Remove(this);
        destroyAllWindows();

        while (CastleCameras.Count > 0)
        {
            CastleCameras[0].Dispose();
            CastleCameras.RemoveAt(0);
        }
        cauGameObjectPool.DestroyThis(guiTop);
        cauGameObjectPool.DestroyThis(guiHome);
    }

    protected void updateCameraPosition(Castle.cuiViewport sender)
    {
        for (int i = 0; i < CastleCameras.Count; ++i)
        {
            CastleCameras[i].updateCameraPosition(sender);
        }
    }
    public override void UpdateRequest()
    {
        base.UpdateRequest();
        updateRequest_Ortho3D = true;
    }
    public override void handleViewportEvent_Resize(Castle.Units.Vector2i size)
    {
        // Forces a pose update of the top window and flags the anchor for update; the anchor is
        // given Viewport.ScreenSize.
        if (topWindow != null)
            topWindow.updateWindowPose(true);
        UpdateRequest();

        if (topAnchor != null)
        {
            topAnchor.Anchor.handleResolutionChange(Viewport.ScreenSize);
        }
    }
    protected override void updateCameraDistanceToWindowStack()
    {
        updateCameraPosition(Viewport);
    }

    public override void setTopWindow(Castle.cuiWindow window)
    {
        // The cast gives the argument the static type cuiAnchoredWindow, so the anchored overload
        // is chosen instead of this method calling itself.
        if (window is Castle.cuiAnchoredWindow)
            setTopWindow(window as Castle.cuiAnchoredWindow);
        else
            base.setTopWindow(window);
    }

    public virtual void setTopWindow(Castle.cuiAnchoredWindow window)
    {
        // The anchor itself is stored, but the base class receives the anchor's inner window as
        // top window; null clears both.
        topAnchor = window;
        if (window != null)
        {
            topAnchor.WindowManager = this;
            topAnchor.Anchor.setParentTransform(guiTop.transform);
            // The anchor is not it's own entity in the window hierarchy
            // we directly update the parent
            base.setTopWindow(window.getWindow());
        }
        else
        {
            base.setTopWindow(null);
        }
    }

    protected override void calculateWindowOrder()
    {
        // Does nothing before _Start has created guiHome.
        if (guiHome == null)
        {
            return;
        }
        orderList.Clear();
        if (topWindow != null)
            topWindow.calculateWindowOrder(0, out totalDepth, orderList);

        //compare our current cameras with the cameras we really want...
        int WindowThreshold = 0;
        LinkedList<Castle.cuiWindow> CameraWindowList = new LinkedList<Castle.cuiWindow>();
        // The current cameras are queued for reuse, and CastleCameras is rebuilt in render order.
        Queue<Castle.cuiWindowManagerCamera> qAllCameras =
            new Queue<Castle.cuiWindowManagerCamera>(
            CastleCameras.GetRange(0, CastleCameras.Count));
        CastleCameras.Clear();

        for (LinkedListNode<Castle.cuiWindow> orderNode = orderList.First; orderNode != null; orderNode = orderNode.Next)
        {
            //handle the camera
            if (Application.isPlaying && orderNode.Value is Castle.cuiCameraWindow)
            {
                //We are done with one camera, delegate the alloted windows to that camera.
                Castle.cuiCameraWindow cw = orderNode.Value as Castle.cuiCameraWindow;
                // A cuiCameraWindow ends the current run. Example: for the order A, B, C1, C with
                // C1 a camera window, A and B go to a camera at depth 100, C1's Unity camera gets
                // 101, and after the loop C gets a camera at depth 102. Outside play mode, camera
                // windows go into runs like any other window.
                if (CameraWindowList.Count > 0)
                {
                    if (qAllCameras.Count > 0)
                    {
                        CastleCameras.Add(qAllCameras.Dequeue());
                    }
                    else
                    {
                        // When no queued camera is left, a new one is made on a newly withdrawn
                        // Castle layer.
                        CastleCameras.Add(new Castle.cuiWindowManagerCamera(guiHome, this,
                            Castle.cuiLayerManager.WithdrawCastleLayer()));
                    }

                    CastleCameras[CastleCameras.Count - 1].Enable = true;
                    CastleCameras[CastleCameras.Count - 1].Depth = DefaultCameraDepth + WindowThreshold * 2;
                    // Construct the ContainerWindows and set the windows.
                    CastleCameras[CastleCameras.Count - 1].setOrdererWindowList(CameraWindowList);
                }
                // Only a cuiCameraWindow whose Camera is a UnityEngine Camera gets a depth, one
                // above the run before it and one below the run after it.
                if (cw.Camera is Camera)
                {
                    ((Camera)cw.Camera).depth = DefaultCameraDepth + WindowThreshold * 2 + 1;
                }
                // Counted even when the run before it was empty, so depths follow the number of
                // camera windows passed.
                WindowThreshold++;

                //create a new list of windows to render with the following camera!
                CameraWindowList = new LinkedList<Castle.cuiWindow>();
            }
            else
            {
                CameraWindowList.AddLast(orderNode.Value);
            }

        }
        // Decide if we need to use the main camera or if we done dequeed all the cameras.
        if (CameraWindowList.Count > 0)
        {
            if (qAllCameras.Count > 0)
            {
                CastleCameras.Add(qAllCameras.Dequeue());
            }
            else
            {
                CastleCameras.Add(new Castle.cuiWindowManagerCamera(guiHome, this,
                    Castle.cuiLayerManager.WithdrawCastleLayer()));
            }
            CastleCameras[CastleCameras.Count - 1].Enable = true;
            CastleCameras[CastleCameras.Count - 1].Depth = DefaultCameraDepth + WindowThreshold * 2;
            // Construct the ContainerWindows and set the windows.
            CastleCameras[CastleCameras.Count - 1].setOrdererWindowList(CameraWindowList);
        }
        WindowThreshold++;

        // Dispose of reserved cameras that are no longer used
        while (qAllCameras.Count > 0)
        {
            // Cameras left over from the previous pass are disabled and disposed; with no ordered
            // windows, CastleCameras ends up empty.
            Castle.cuiWindowManagerCamera wmc = qAllCameras.Dequeue();
            wmc.Enable = false;
            wmc.Dispose();
        }

    }
    /// <summary>
    /// Requires topWindow to be set, since it is dereferenced. Every window in the previous order
    /// gets WindowOrder -1 before calculateWindowOrder runs again.
    /// </summary>
    public void refreshWindowOrder()
    {
        int newTotalDepth = 0;
        LinkedList<Castle.cuiWindow> newOrderList = new LinkedList<Castle.cuiWindow>();
        topWindow.calculateWindowOrder(0, out newTotalDepth, newOrderList);

        // Reset the order of the current windows
        for (LinkedListNode<Castle.cuiWindow> orderNode = orderList.First; orderNode != null; orderNode = orderNode.Next)
        {
            orderNode.Value.WindowOrder = -1;
        }
        calculateWindowOrder();
    }
    static cuiWindowManager_Unity3DOrtho()
    {
    }

    /// <summary>
    /// After calculateWindowOrder, its order matches the render runs; GUICamera reads entry 0.
    /// </summary>
    public List<Castle.cuiWindowManagerCamera> CastleCameras = new List<Castle.cuiWindowManagerCamera>();
}
