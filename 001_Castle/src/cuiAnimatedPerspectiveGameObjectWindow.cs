/*
 * Shows a Unity GameObject inside a UI window by giving it its own perspective camera and
 * directional light, and hands that camera to a child camera window sized to the whole window.
 * Assigning an object through setGameObject builds the camera and light. The camera either copies
 * a camera found in the object or is placed to fit the object's bounds. The object is then
 * parented under the camera, and the camera is shifted by a static offset that sums each
 * instance's depth. A layer borrowed from cuiLayerManager is requested on first use, set on the
 * camera, light and object while shown, and returned on hide or destroy. ClearFlag, BGColor and
 * SkyboxMaterial reach the camera whenever one exists, and the attribute methods carry them,
 * together with AlphaBlend and EnableAlpha, through serialization.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Castle;
using Castle.Units;

namespace Castle
{
        public class cuiAnimatedPerspectiveGameObjectWindow : cuiPosableGameObjectWindow, cuiAnchoredWindow, cuiCameraWindowInteface
        {
            /// <summary>
            /// currentGameObject is set after the base constructor runs, and setGameObject compares
            /// against it to decide whether camera and light must be rebuilt. The clear-flags
            /// handler is wired here, before anything can change ClearFlag. The child camera window
            /// gets relative size 1 by 1, so it covers this window.
            /// </summary>
            protected cuiAnimatedPerspectiveGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "") : base(parent, gameObject, name)
            {
                currentGameObject = gameObject;
                OnClearFlagsChange += handleOnClearFlagsChange;
                anchor = new cuiWindowAnchor_Unity3DOrtho(this);
                cameraWindow = cuiCameraWindow.makeCameraWindow(this, "[ReadyOnly]Camera." + Name);
                cameraWindow.RelativeSize = new Vector2f(1.0f, 1.0f);
            }
            /// <summary>
            /// Runs after the base teardown. It destroys the camera and light objects at once,
            /// returns the borrowed layer, destroys the anchor, takes this instance's depth back
            /// out of the shared offset and lowers the global instance count.
            /// </summary>
            protected override void destroyThis()
            {
                base.destroyThis();
                if (camera != null)
                {
                    UnityEngine.Object.DestroyImmediate(cameraGO);
                }
                if (light != null)
                {
                    UnityEngine.Object.DestroyImmediate(lightGO);
                }
                if (perspectiveLayer != null)
                {
                    cuiLayerManager.DepositCastleLayer(perspectiveLayer);
                    perspectiveLayer = null;
                }
                anchor.destroyAnchor();
                // offset is static and shared by every instance, so each window removes only the
                // depth it added in setGameObject.
                offset -= depth;
                Configuration.PERSPECTIVE_WINDOW_INSTANCE_COUNT--;
            }

            /// <summary>
            /// Requests a layer on first read. If RequestCastleLayer returns false, the reserve GO
            /// layer is used instead.
            /// </summary>
            protected int PerspectiveLayer
            {
                get
                {
                    if (perspectiveLayer == null) { getPerspectiveLayer(); }
                    return perspectiveLayer.Layer;
                }
            }
            /// <summary>
            /// Acquires the layer the same way as PerspectiveLayer. Camera and light are limited to
            /// the layers in this mask.
            /// </summary>
            protected int PerspectiveCullingMask
            {
                get
                {
                    if (perspectiveLayer == null) { getPerspectiveLayer(); }
                    return perspectiveLayer.LayerCullingMask;
                }
            }


            /// <summary>
            /// Builds the window with a null GameObject and records the prefab resource path on it.
            /// </summary>
            public static cuiAnimatedPerspectiveGameObjectWindow makeAnimatedGameObjectWindow(cuiWindow parent, string prefabResource, string name = "")
            {
                cuiAnimatedPerspectiveGameObjectWindow ib = null;
                GameObject gameObject = null;
                ib = new cuiAnimatedPerspectiveGameObjectWindow(parent, gameObject, name);
                ib.PrefabPath = prefabResource;
                return ib;
            }
            public static cuiAnimatedPerspectiveGameObjectWindow makeAnimatedGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "")
            {
                cuiAnimatedPerspectiveGameObjectWindow ib = null;
                ib = new cuiAnimatedPerspectiveGameObjectWindow(parent, gameObject, name);
                return ib;
            }

            /// <summary>
            /// Copies ClearFlag onto the camera and does nothing before a camera exists;
            /// setGameObject calls it right after creating one. Depth also removes any skybox
            /// component. A Skybox component is added only for Skybox with a non-empty material
            /// name.
            /// </summary>
            private void handleOnClearFlagsChange(cuiWindow sender = null)
            {
                if (camera != null)
                {
                    if (ClearFlag == cuiCameraClearFlags.Depth)
                    {
                        camera.clearFlags = CameraClearFlags.Depth;
                        if (skybox != null)
                        {
                            UnityEngine.Object.Destroy(skybox);
                            skybox = null;
                        }
                    }
                    else
                    {
                        // Converts by name, so each cuiCameraClearFlags name must match a
                        // CameraClearFlags name or Enum.Parse throws; for example SolidColor
                        // becomes CameraClearFlags.SolidColor.
                        camera.clearFlags = (CameraClearFlags)Enum.Parse(typeof(CameraClearFlags), ClearFlag.ToString());
                        if (ClearFlag == cuiCameraClearFlags.Skybox && SkyboxMaterial != string.Empty)
                        {
                            skybox = camera.gameObject.AddComponent<Skybox>();
                            skybox.material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
                        }
                    }
                }
            }

            public override bool isBackground(cuiWindow window)
            {
                // The child camera window counts as background, in addition to whatever the base
                // treats as background.
                return System.Object.ReferenceEquals(cameraWindow, window) || base.isBackground(window);
            }

            public override bool WindowShow
            {
                get
                {
                    return base.WindowShow;
                }
                set
                {
                    // Only a real change goes on, so camera, light and layer are not toggled or
                    // re-requested when the value is unchanged.
                    if (value != base.WindowShow)
                    {
                        base.WindowShow = value;
                        handleWindowShow(base.WindowShow);
                    }
                }
            }
            /// <summary>
            /// Matches the camera object, camera and light to visibility. Hiding hands the layer
            /// back to the manager. Showing reapplies a layer, and reading PerspectiveLayer during
            /// that requests a new layer when none is held.
            /// </summary>
            protected void handleWindowShow(bool show)
            {
                if (cameraGO != null)
                {
                    cameraGO.SetActive(WindowShow);
                }
                if (camera != null)
                {
                    camera.enabled = WindowShow;
                    light.enabled = WindowShow;
                }
                if (show == false)
                {
                    if (perspectiveLayer != null)
                    {
                        cuiLayerManager.DepositCastleLayer(perspectiveLayer);
                        perspectiveLayer = null;
                    }
                }
                else
                {
                    applyPerspectiveLayer();
                }
            }
            protected void getPerspectiveLayer()
            {
                // RequestCastleLayer takes receivePerspectiveLayer as the callback that delivers
                // the layer. Nothing happens while a layer is already held.
                if (perspectiveLayer == null && !cuiLayerManager.RequestCastleLayer(receivePerspectiveLayer))
                {
                    perspectiveLayer = cuiLayerManager.ReserveGOLayer;
                }
            }
            /// <summary>
            /// Manager callback: storing and applying the layer at once means a layer granted while
            /// shown takes effect on camera, light and object immediately.
            /// </summary>
            protected void receivePerspectiveLayer(cuiLayerManager lm, cuiWindowLayer newLayer)
            {
                perspectiveLayer = newLayer;
                applyPerspectiveLayer();
            }
            /// <summary>
            /// Acts only while shown. It sets the camera and light culling masks and the layer of
            /// every object under the camera object. Because the target object and the light are
            /// parented there, they get the layer too.
            /// </summary>
            protected void applyPerspectiveLayer()
            {
                if (WindowShow)
                {
                    if (camera != null)
                    {
                        camera.cullingMask = PerspectiveCullingMask;
                    }
                    if (light != null)
                    {
                        light.cullingMask = PerspectiveCullingMask;
                    }

                    if (cameraGO != null)
                    {
                        SetLayerRecursively(cameraGO, PerspectiveLayer);
                    }
                }
            }

            /// <summary>
            /// Kept as a string and turned into a Color by dtFactory.makeColor; the default is
            /// "FFFFFF". It is applied now only if a camera exists, and otherwise when
            /// setGameObject creates the camera.
            /// </summary>
            public string BGColor
            {
                get { return bgColor; }
                set
                {
                    bgColor = value;
                    if (camera != null)
                    {
                        camera.backgroundColor = dtFactory.makeColor(BGColor);
                    }
                }
            }

            public string SkyboxMaterial
            {
                get { return skyboxMaterial; }
                // Only updates the material of an existing skybox component and never adds one;
                // handleOnClearFlagsChange and setGameObject add it.
                set
                {
                    skyboxMaterial = value;
                    if (skybox != null && SkyboxMaterial != string.Empty)
                        skybox.material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
                }
            }

            /// <summary>
            /// Runs only when the object actually changes. A null object destroys the camera and
            /// light objects and stops. An object different from currentGameObject gets a new
            /// pooled camera and, if needed, a light. Then the layer is applied, the object is
            /// shown, the camera goes to the camera window and is shifted by offset, rotation is
            /// re-sent, and onCameraChange fires for a new camera.
            /// </summary>
            protected override void setGameObject(GameObject gameObject)
            {
                if (unityGameObject != gameObject)
                {
                    base.setGameObject(gameObject);
                    // Skips everything when both the new and the previously built object are null.
                    if (gameObject != null || currentGameObject != null)
                    {
                        // currentGameObject is the object the camera and light were last built
                        // for, so a match means nothing needs rebuilding.
                        if (UnityGameObject == currentGameObject) { return; }
                        bool isNew = false;
                        // The object was removed: camera and light objects are destroyed at once,
                        // and currentGameObject follows the null.
                        if (UnityGameObject == null)
                        {
                            if (camera != null)
                            {
                                UnityEngine.Object.DestroyImmediate(camera.gameObject);
                            }

                            if (lightGO != null)
                            {
                                UnityEngine.Object.DestroyImmediate(lightGO);
                            }
                            currentGameObject = UnityGameObject;
                            return;
                        }

                        if (camera == null || currentGameObject != UnityGameObject)
                        {
                            isNew = true;

                            if (camera != null)
                            {
                                UnityEngine.Object.DestroyImmediate(camera.gameObject);
                            }

                            // The camera gets its own pooled GameObject, named after the target
                            // object.
                            cameraGO = cauGameObjectPool.Withdraw("[ReadyOnly]" + UnityGameObject.name + ".PerspectiveCamera");
                            camera = cameraGO.AddComponent<Camera>();

                            // The camera starts enabled only if the window is shown. It renders
                            // before cameras with higher depth because of depth -1, uses forward
                            // rendering and has a very near clip plane. Clear flags come from
                            // handleOnClearFlagsChange, which now finds a camera.
                            camera.enabled = WindowShow;
                            camera.orthographic = false;
                            camera.backgroundColor = dtFactory.makeColor(BGColor);
                            handleOnClearFlagsChange();
                            camera.depth = -1;
                            camera.renderingPath = RenderingPath.Forward;
                            camera.nearClipPlane = 0.001f;
                            Renderer[] renderers = gameObject.GetComponents<Renderer>();
                            // Takes the previous depth out of the shared offset, recomputes depth
                            // from renderers on the object itself (not its children), and adds the
                            // result back. Comparisons start from the old depth. For example, from
                            // depth 0 with bounds max (1, 4, 0.5): x gives 3, y gives 4 > 3 and so
                            // 12, and z 0.5 < 12 leaves 12, so offset grows by 12.
                            offset -= depth;
                            for (int i = 0; i < renderers.Length; ++i)
                            {
                                if (renderers[i].bounds.max.x > depth)
                                {
                                    depth = renderers[i].bounds.max.x * 3;
                                }
                                if (renderers[i].bounds.max.y > depth)
                                {
                                    depth = renderers[i].bounds.max.y * 3;
                                }
                                if (renderers[i].bounds.max.z > depth)
                                {
                                    depth = renderers[i].bounds.max.z * 3;
                                }
                            }
                            offset += depth;
                            // Every camera inside the object is disabled. The first one found then
                            // gives its position, rotation, field of view, clip planes and
                            // projection to the new camera before its GameObject is destroyed.
                            foreach (Camera c in UnityGameObject.GetComponentsInChildren<Camera>())
                            {
                                c.enabled = false;
                            }
                            Camera gameobjectcam = UnityGameObject.GetComponentInChildren<Camera>();
                            if (gameobjectcam != null)
                            {
                                camera.transform.position = gameobjectcam.transform.position;
                                camera.transform.rotation = gameobjectcam.transform.rotation;
                                camera.transform.localScale = Vector3.one;
                                camera.fieldOfView = gameobjectcam.fieldOfView;

                                // An orthographic source camera makes this camera orthographic
                                // with the same size and turns Turnable off.
                                if (gameobjectcam.orthographic == true)
                                {
                                    Turnable = false;
                                    camera.orthographic = true;
                                    camera.orthographicSize = gameobjectcam.orthographicSize;
                                }
                                camera.nearClipPlane = gameobjectcam.nearClipPlane;
                                camera.farClipPlane = gameobjectcam.farClipPlane;

                                GameObject.DestroyImmediate(gameobjectcam.gameObject);
                            }
                            else
                            {
                                // With no source camera, renderer bounds below the root are
                                // merged. The camera is placed on the minus-z side at half the
                                // largest size divided by tan(half the FOV), plus the near plane,
                                // times 1.25. Ties prefer y, then z. For example, size 2 at 60°:
                                // 1/0.577 ≈ 1.732, plus 0.001, times 1.25 ≈ 2.17 back. With no
                                // renderers the bounds stay zero-sized and the distance is
                                // 0.00125.
                                bool hasBounds = false;
                                Bounds mesh = new Bounds(Vector3.zero, Vector3.zero);

                                RecursiveCheckBounds(UnityGameObject, ref mesh, ref hasBounds);

                                float distance = 5;
                                if (mesh.size.y >= mesh.size.z && mesh.size.y >= mesh.size.x)
                                {
                                    distance = (mesh.size.y * 0.5f) / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) + camera.nearClipPlane;
                                }
                                else if (mesh.size.z >= mesh.size.y && mesh.size.z >= mesh.size.x)
                                {
                                    distance = (mesh.size.z * 0.5f) / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) + camera.nearClipPlane;
                                }
                                else
                                {
                                    distance = (mesh.size.x * 0.5f) / Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) + camera.nearClipPlane;
                                }
                                distance *= 1.25f;
                                camera.transform.position = new Vector3(UnityGameObject.transform.position.x, UnityGameObject.transform.position.y, UnityGameObject.transform.position.z - distance);
                            }
                            // Parenting the object to the camera makes the later offset
                            // translation move the object along with the camera.
                            UnityGameObject.transform.parent = camera.transform;
                            // Unsubscribing first prevents a second subscription across rebuilds.
                            // The handler runs once on the next update and removes itself.
                            OnUpdateEvent -= HandleOnUpdateEvent;
                            OnUpdateEvent += HandleOnUpdateEvent;
                        }
                        else
                        {
                            camera.backgroundColor = dtFactory.makeColor(BGColor);
                            if (SkyboxMaterial != string.Empty)
                            {
                                if (camera.GetComponent<Skybox>() != null)
                                {
                                    camera.gameObject.GetComponent<Skybox>().material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
                                }
                                else
                                {
                                    camera.gameObject.AddComponent<Skybox>().material = caResourcePool.withdraw<Material>(SkyboxMaterial, true, true);
                                }
                            }
                            else if (camera.GetComponent<Skybox>() != null)
                            {
                                UnityEngine.Object.DestroyImmediate(camera.GetComponent<Skybox>());
                            }
                        }

                        if (light == null || gameObject != UnityGameObject)
                        {
                            if (lightGO != null)
                            {
                                UnityEngine.Object.DestroyImmediate(lightGO);
                            }

                            // The light is a pooled directional object parented to the camera and
                            // aimed at the object. Its culling mask starts at 0, so it affects no
                            // layer until applyPerspectiveLayer runs while shown.
                            lightGO = cauGameObjectPool.Withdraw("Castle.DirectionalLight");
                            lightGO.transform.parent = camera.transform;
                            lightGO.transform.LookAt(UnityGameObject.transform.position);

                            light = lightGO.AddComponent<Light>();
                            light.type = LightType.Directional;
                            light.intensity = 0.5f;
                            light.cullingMask = 0;
                            light.enabled = WindowShow;

                            // A light found inside the object gives its transform and, if
                            // directional, its intensity; otherwise 0.5 stays. Its GameObject is
                            // then destroyed.
                            Light l = UnityGameObject.GetComponentInChildren<Light>();
                            if (l != null)
                            {
                                lightGO.transform.position = l.transform.position;
                                lightGO.transform.rotation = l.transform.rotation;
                                lightGO.transform.localScale = l.transform.localScale;
                                if (l.type == LightType.Directional)
                                {
                                    light.intensity = l.intensity;
                                }

                                UnityEngine.Object.DestroyImmediate(l.gameObject);
                            }
                        }

                        // The layer is applied after camera and light exist, so both get the mask
                        // and the layer reaches every object under the camera.
                        applyPerspectiveLayer();

                        currentGameObject = UnityGameObject;
                        showGameObject(true);

                        if (cameraWindow != null)
                        {
                            cameraWindow.Camera = camera;
                        }

                        // Translate works in the camera's local space, and the object and light
                        // move with it; an offset of 12 moves the camera by (12, 12, 12).
                        cameraGO.transform.Translate(new Vector3(offset, offset, offset));
                        // A non-zero rotation is re-sent so the camera window gets Rot after the
                        // camera changes.
                        if (rot != 0)
                        {
                            onRotChange(this);
                        }

                        // onCameraChange fires only when a new camera was created.
                        if (isNew)
                        {
                            if (onCameraChange != null) { onCameraChange(this); }
                        }
                    }
                }
            }

            protected override bool setRotation(float newRot)
            {
                // The anchor is told only when the base reports a visible rotation change.
                bool visualChange = base.setRotation(newRot);
                if (visualChange && anchor != null)
                {
                    anchor.RotChange(this);
                }
                return visualChange;
            }
            protected void onRotChange(cuiWindow sender)
            {
                // Copies this window's rotation onto the child camera window.
                cameraWindow.Rot = Rot;
            }

            private void SetLayerRecursively(GameObject go, int layerNumber)
            {
                // GetComponentsInChildren(true) includes the root and inactive children.
                foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
                {
                    trans.gameObject.layer = layerNumber;
                }
            }


            /// <summary>
            /// Merges renderer bounds depth-first below go; go's own renderer is left out.
            /// hasBounds makes the first renderer replace the zero-sized starting box instead of
            /// being merged with it, because merging would stretch the box to the origin.
            /// </summary>
            private void RecursiveCheckBounds(GameObject go, ref Bounds bounds, ref bool hasBounds)
            {
                for (int i = 0; i < go.transform.childCount; ++i)
                {
                    Transform trans = go.transform.GetChild(i);
                    Renderer rend = trans.GetComponent<Renderer>();
                    if (rend != null)
                    {
                        if (hasBounds)
                        {
                            bounds.Encapsulate(rend.bounds);
                        }
                        else
                        {
                            bounds = rend.bounds;
                            hasBounds = true;
                        }
                    }
                    RecursiveCheckBounds(trans.gameObject, ref bounds, ref hasBounds);
                }
            }


            /// <summary>
            /// Re-syncs camera and light with visibility once after a rebuild, then unsubscribes.
            /// </summary>
            private void HandleOnUpdateEvent()
            {
                camera.enabled = WindowShow;
                light.enabled = WindowShow;

                OnUpdateEvent -= HandleOnUpdateEvent;
            }

            /// <summary>
            /// Returns null when the parent is not an anchored window.
            /// </summary>
            public cuiAnchoredWindow Parent
            {
                get
                {
                    if (parent is cuiAnchoredWindow)
                        return (cuiAnchoredWindow)parent;
                    return null;
                }
            }
            /// <summary>
            /// Any value below 1 also sets enableAlpha directly, without a separate event.
            /// OnAlphaBlend fires once per actual change. Going back to 1 leaves enableAlpha as it
            /// was.
            /// </summary>
            public float AlphaBlend
            {
                get { return alphaBlend; }
                set
                {
                    if (alphaBlend != value)
                    {
                        alphaBlend = value;
                        if (alphaBlend < 1.0f) { enableAlpha = true; }
                        if (OnAlphaBlend != null) { OnAlphaBlend(this); }
                    }
                }
            }
            public event Defines.BasicWindowDelegate OnAlphaBlend;
            /// <summary>
            /// Raises the same OnAlphaBlend event as AlphaBlend, so listeners re-read both values.
            /// </summary>
            public bool EnableAlpha
            {
                get { return enableAlpha; }
                set
                {
                    if (enableAlpha != value)
                    {
                        enableAlpha = value;
                        if (OnAlphaBlend != null) { OnAlphaBlend(this); }
                    }
                }
            }
            /// <summary>
            /// Only a real change raises OnClearFlagsChange, which the constructor wired to
            /// handleOnClearFlagsChange.
            /// </summary>
            public cuiCameraClearFlags ClearFlag
            {
                get { return clearFlags; }
                set
                {
                    if (clearFlags != value)
                    {
                        clearFlags = value;
                        if (OnClearFlagsChange != null) { OnClearFlagsChange(this); }
                    }
                }
            }
            public event Defines.BasicWindowDelegate OnClearFlagsChange;

            /// <summary>
            /// Typed as object to match the interface; it is null until setGameObject builds a
            /// camera.
            /// </summary>
            public object Camera { get { return camera; } }
            public event Defines.BasicWindowDelegate onCameraChange;

            public cuiWindowAnchor Anchor { get { return anchor; } }


            #region Implementation of some cuiCameraWindowInterface
            /// <summary>
            /// The window is its own camera-window source and flips in neither direction.
            /// </summary>
            public cuiWindow getWindow() { return this; }
            public Texture getTexture() { return texture; }
            public bool getFlipHorizontal() { return false; }
            public bool getFlipVertical() { return false; }

            /// <summary>
            /// TexturePath is an alias for the base ResourcePath.
            /// </summary>
            public string TexturePath
            {
                get { return ResourcePath; }
                set { ResourcePath = value; }
            }
            #endregion

            #region Castle.DTO Overrides
            public override Type getUnityType()
            {
                return typeof(cuiAnimatedPerspectiveGameObjectWindow);
            }

            /// <summary>
            /// BackgroundColor is written only when ClearFlag is SolidColor. SkyboxMaterial is
            /// always written, even when empty.
            /// </summary>
            public override List<cuiAttributePair> getWindowDataAttributes()
            {
                List<cuiAttributePair> lb = base.getWindowDataAttributes();
                lb.Add(cuiFactory.makeAttr("AlphaBlend", AlphaBlend.ToString()));
                lb.Add(cuiFactory.makeAttr("EnableAlpha", EnableAlpha.ToString()));
                lb.Add(cuiFactory.makeAttr("ClearFlag", ClearFlag.ToString()));
                if (ClearFlag == cuiCameraClearFlags.SolidColor)
                    lb.Add(cuiFactory.makeAttr("BackgroundColor", BGColor));
                lb.Add(cuiFactory.makeAttr("SkyboxMaterial", SkyboxMaterial));
                return lb;
            }

            /// <summary>
            /// Reads attributes in list order, then overrides ClearFlag. A BackgroundColor other
            /// than "FFFFFF" selects SolidColor, and a non-empty SkyboxMaterial selects Skybox.
            /// Skybox wins when both are present because it is set last. For example,
            /// ClearFlag=Depth with BackgroundColor=000000 ends as SolidColor. Malformed numbers,
            /// booleans or flag names make Parse throw.
            /// </summary>
            public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
            {
                base.setWindowDataAttributes(attributes);
                cuiAttributePair attributePair = null;
                bool hasBGColor = false;
                bool hasSkybox = false;
                for (int i = 0; i < attributes.Count; ++i)
                {
                    attributePair = attributes[i];
                    switch (attributePair.Key)
                    {
                        case "AlphaBlend":
                            AlphaBlend = float.Parse(attributePair.Value);
                            break;
                        case "EnableAlpha":
                            EnableAlpha = bool.Parse(attributePair.Value);
                            break;
                        case "ClearFlag":
                            ClearFlag = (cuiCameraClearFlags)Enum.Parse(typeof(cuiCameraClearFlags), attributePair.Value);
                            break;
                        case "BackgroundColor":
                            BGColor = attributePair.value;
                            hasBGColor = (attributePair.Value != "FFFFFF");
                            break;
                        case "SkyboxMaterial":
                            SkyboxMaterial = attributePair.value;
                            hasSkybox = (SkyboxMaterial != string.Empty);
                            break;
                    }
                }
                if (hasBGColor)
                {
                    ClearFlag = cuiCameraClearFlags.SolidColor;
                }
                if (hasSkybox)
                {
                    ClearFlag = cuiCameraClearFlags.Skybox;
                }
            }
            #endregion



            #region Old Unused
            public event Defines.OnWindowUpdate OnChangeTexture;
            private float desiredFOV = 60.0f;
            private float desiredAspectRatio = (16.0f / 9);

            #endregion

            #region Fields
            /// <summary>
            /// Layer borrowed from cuiLayerManager; null before the first request and after hide or
            /// destroy.
            /// </summary>
            private cuiWindowLayer perspectiveLayer = null;
            private cuiCameraWindow cameraWindow = null;

            /// <summary>
            /// Object the current camera and light were built for.
            /// </summary>
            private GameObject currentGameObject = null;

            /// <summary>
            /// Each instance adds its depth here when it builds a camera and subtracts it on
            /// destroy. New cameras are translated by the running total.
            /// </summary>
            protected static float offset = 0;
            /// <summary>
            /// Three times a renderer bounds maximum, recomputed in setGameObject.
            /// </summary>
            float depth = 0;

            private string bgColor = "FFFFFF";

            protected Light light = null;
            protected GameObject lightGO = null;
            protected Camera camera = null;
            protected Skybox skybox = null;

            /// <summary>
            /// Pooled GameObject carrying the camera, the reparented target object and the light.
            /// </summary>
            protected GameObject cameraGO = null;
            private string skyboxMaterial = string.Empty;

            private float alphaBlend = 1.0f;
            private bool enableAlpha = true;
            /// <summary>
            /// Depth by default, so no skybox is added until ClearFlag changes.
            /// </summary>
            private cuiCameraClearFlags clearFlags = cuiCameraClearFlags.Depth;

            protected cuiWindowAnchor_Unity3DOrtho anchor = null;
            protected Texture texture = null;
            #endregion
        }
}
