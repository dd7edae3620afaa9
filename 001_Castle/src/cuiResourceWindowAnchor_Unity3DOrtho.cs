/*
 * Backs an anchored window with two pooled Unity GameObjects: an outer object that follows the
 * parent transform, and a child geometry object that carries a MeshRenderer, position, rotation,
 * scale and depth. Window events from the base anchor reach the overrides here, which map screen
 * position and size into the orthographic space and keep names, layers and renderer visibility in
 * step. Sub-anchors are kept in a linked list and are placed under this anchor's parent transform.
 * Render queue depth is pushed down through the geometry hierarchy, with each object's renderer
 * cached in a static map.
 */
using Castle.Units;
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
    public class cuiResourceWindowAnchor_Unity3DOrtho : cuiWindowAnchor_Unity3DOrtho
    {
        /// <summary>
        /// The renderer is added to windowGeometry rather than windowObject, so visibility and
        /// render queue changes act on the geometry branch.
        /// </summary>
        protected MeshRenderer renderer;

        protected GameObject windowObject;
        protected GameObject windowGeometry;

        public cuiResourceWindowAnchor_Unity3DOrtho(cuiAnchoredWindow target)
            : base(target)
        {
            // Both objects come from the pool and are named after the window. onNameChange keeps
            // these names in step, including the ".GEO" suffix.
            windowObject = cauGameObjectPool.Withdraw(target.Name);
            windowObject.transform.localPosition = new Vector3(0, 0, 0);
            windowObject.transform.localEulerAngles = new Vector3(0, 0, 0);

            windowGeometry = cauGameObjectPool.Withdraw(target.Name + ".GEO");
            // The geometry is a child of the window object, so moving the outer object carries the
            // geometry, and the geometry's local offsets hold the window position.
            windowGeometry.transform.parent = windowObject.transform;
            windowGeometry.transform.localEulerAngles = new Vector3(0, 0, 0);

            createRenderer();

            UpdateShow = true;
            nullParent();
        }

        /// <summary>
        /// Any existing renderer is destroyed before a new one is added, so windowGeometry never
        /// carries two renderers from this method.
        /// </summary>
        protected void createRenderer()
        {
            if (renderer != null) { GameObject.Destroy(renderer); }
            renderer = windowGeometry.AddComponent<MeshRenderer>();
            // Starts visible only when the window is shown and already has an anchored parent; a
            // top-level window with no anchored parent starts hidden.
            renderer.enabled = anchoredWindow.WindowShow && anchoredWindow.Parent != null;
        }

        public Renderer Renderer { get { return renderer; } }

        public override void setParentTransform(Transform transform)
        {
            // Does nothing unless both the window object and the new transform exist, so a null
            // transform leaves the current parent in place.
            if (windowObject != null && transform != null)
            {
                applyWindowManagerCameraLayer();
                if (transform != null) { ParentTransform = transform; }
                else if (WindowManagerCamera != null && WindowManagerCamera.guiCamera != null) { ParentTransform = WindowManagerCamera.guiCamera.transform; }
                else if (WindowManager != null && WindowManager.GuiHome != null) { ParentTransform = WindowManager.GuiHome.transform; }
                if (windowObject != null)
                {
                    windowObject.transform.parent = ParentTransform;
                    // Snaps to the parent's world position, then resets local scale to 1 and
                    // rotation to 0, so the parent's placement is the only offset left.
                    if (transform != null) { windowObject.transform.position = transform.position; }
                    windowObject.transform.localScale = new Vector3(1, 1, 1);
                    windowObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
                // Update sub windows to the new parent too
                for (LinkedListNode<cuiWindowAnchor> v = subAnchor.First; v != null; v = v.Next) { v.Value.setParentTransform(ParentTransform); }

            }
        }
        public override void addSubAnchor(cuiWindowAnchor anchor)
        {
            if (anchor != null)
            {
                // The anchor is detached from its old parent first, so it sits in only one
                // subAnchor list at a time.
                anchor.removeFromParentAnchor();
                anchor.setParentTransform(ParentTransform);
                subAnchor.AddLast(anchor);
            }
        }
        public override void removeSubAnchor(cuiWindowAnchor anchor)
        {
            // Ignores anchors whose parent is some other anchor, so a stray call cannot pull a
            // window out of a list it is not in.
            if (anchor != null && anchor.Parent == this)
            {
                // Move back to main window
                anchor.setParentTransform(ParentTransform);
                subAnchor.Remove(anchor);
            }
        }

        public override void removeFromParentAnchor()
        {
            if (Parent != null) { Parent.removeSubAnchor(this); }
            // A detached window object is parked under the manager's holding window rather than
            // left at the scene root.
            if (windowObject != null) { windowObject.transform.parent = cuiWindowManager_Unity.HoldingWindow.transform; }
            parent = null;
        }

        protected override void _destroyAnchor()
        {
            // Only windowObject is returned to the pool; windowGeometry goes with it as its child.
            cauGameObjectPool.Deposit(ref windowObject);
        }
        protected override void setAnchorActive(bool enabled)
        {
            // Update renderer based on window show
            if (windowGeometry != null && renderer != null)
            {
                // Visibility is switched on the renderer alone, so the GameObjects stay active
                // while hidden.
                renderer.enabled = enabled;
            }
        }

        protected override bool isAnchorActive()
        {
            return windowGeometry != null && renderer != null && renderer.enabled;
        }

        protected override void updatePosition3D()
        {
            if (anchoredWindow.WindowManager != null)
            {
                // Converts the window's screen position into the orthographic space, then writes x
                // and y into the geometry's local position, with z taken from GeoLocalZ.
                Vector2f point = PointTo3D(new Vector2f(anchoredWindow.getScreenPos()));
                if (windowGeometry != null)
                {
                    windowGeometry.transform.localPosition = new Vector3(point.x, point.y, GeoLocalZ);
                    // The rotation is set in world space, so the window's Rot is the final z angle
                    // whatever the parent's rotation.
                    windowGeometry.transform.eulerAngles = new Vector3(0, 0, anchoredWindow.getWindow().Rot);
                }
            }
        }
        protected override void updateSize()
        {
            if (windowGeometry != null && anchoredWindow.WindowManager != null)
            {
                cuiViewport viewport = anchoredWindow.WindowManager.getViewport();
                // Width is a fraction of screen width, scaled by the aspect ratio. For example,
                // Size.x 200 on an 800-wide screen at 1600x900 gives 0.25 * 1.778 ≈ 0.444. Height
                // uses the viewport region instead: Size.y 300 over a region 900 high gives 0.333.
                float wVal = ((float)anchoredWindow.Size.x / (float)viewport.ScreenSize.x) * ((float)viewport.Resolution.x / (float)viewport.Resolution.y);
                float hVal = (float)anchoredWindow.Size.y / (float)viewport.ViewportRegion.Size.y;
                windowGeometry.transform.localScale = new Vector3(wVal, hVal, 1);
            }
        }
        protected override void onNameChange(cuiManagedObject sender)
        {
            if (windowObject != null && windowGeometry != null && sender != null)
            {
                windowObject.name = sender.Name;
                windowGeometry.name = sender.Name + ".GEO";
            }
        }
        public override GameObject WindowObject { get { return windowObject; } }

        protected override cuiWindowManager WindowManager
        {
            get
            {
                return anchoredWindow.WindowManager;
            }

            set
            {
                // Detaches from the old manager's scene before the cache changes, then attaches
                // under the new manager's GuiHome. Each step runs only when that manager has a
                // viewport.
                if (cache_windowManager != null && cache_windowManager.getViewport() != null && windowObject != null) { windowObject.transform.parent = null; }
                cache_windowManager = value;
                if (cache_windowManager != null && cache_windowManager.getViewport() != null && windowObject != null) { windowObject.transform.parent = WindowManager.GuiHome.transform; }
            }
        }

        protected override void setLocalToCastleLayer(int layer)
        {
            if (WindowManager != null)
            {
                // Outside the manager's update loop, the layer change is queued on OnUpdateOnce,
                // so it is applied during the next update rather than immediately.
                if (WindowManager.isInUpdateLoop())
                {
                    CastleLayer = layer;
                    // The outer object is set non-recursively, so child anchors parented beneath
                    // it keep their own layers; the geometry branch is set recursively.
                    setToCastleLayer(windowObject, layer, false);
                    setToCastleLayer(windowGeometry, layer);
                }
                else { WindowManager.OnUpdateOnce += delegate { CastleLayer = layer; setToCastleLayer(windowObject, layer, false); setToCastleLayer(windowGeometry, layer); }; }
            }
            else
            {
                CastleLayer = layer;
                setToCastleLayer(windowObject, layer, false);
                setToCastleLayer(windowGeometry, layer);
            }
        }
        /// <summary>
        /// Recursion is on by default, so every descendant of go gets the layer.
        /// </summary>
        protected void setToCastleLayer(GameObject go, int layer, bool recursive = true)
        {
            if (go != null)
            {
                go.layer = layer;
                if (recursive)
                {
                    for (int i = 0; i < go.transform.childCount; ++i) { setToCastleLayer(go.transform.GetChild(i).gameObject, layer); }
                }
            }
        }

        /// <summary>
        /// Shared by all anchors and keyed by GameObject. A null lookup result is cached too, so
        /// objects without a renderer are not queried again.
        /// </summary>
        private static Dictionary<GameObject, Renderer> RendererCache = new Dictionary<GameObject, Renderer>();
        /// <summary>
        /// Starts at -1, so the first call to applyRenderQueue always applies any real depth.
        /// </summary>
        private int previousQueueDepth = -1;

        public override void applyRenderQueue()
        {
            // When the override is on, its value wins over queueDepth. Both are compared against
            // the same last applied value, so switching modes with equal numbers skips the
            // reapply.
            if (useRenderQueueOverride)
            {
                // Dont re-check if nothing changed
                if (renderQueueOverride != previousQueueDepth)
                {
                    previousQueueDepth = renderQueueOverride;
                    setRenderQueue(windowGeometry, renderQueueOverride);
                }
            }
            else
            {
                // Dont re-check if nothing changed
                if (queueDepth != previousQueueDepth)
                {
                    previousQueueDepth = queueDepth;
                    setRenderQueue(windowGeometry, queueDepth);
                }
            }
            // Sub-anchors are visited every time, even when this anchor's own depth was unchanged.
            for (LinkedListNode<cuiWindowAnchor> a = subAnchor.First; a != null; a = a.Next)
            {
                a.Value.applyRenderQueue();
            }
        }

        protected static void setRenderQueue(GameObject applyTo, int depth)
        {
            if (applyTo == null) { return; }

            // Set the render queue on this object if it has a renderer
            Renderer passRender = null;
            if (!RendererCache.TryGetValue(applyTo, out passRender))
            {
                passRender = applyTo.GetComponent<Renderer>();
                RendererCache[applyTo] = passRender;
            }
            if (passRender != null)
            {
                // At runtime, shared materials are swapped for pooled ones keyed by texture,
                // source material and depth, so renderers with the same texture and depth can
                // share a material. In the editor, each material is copied instead.
                if (Application.isPlaying)
                {
                    Material[] sharedMaterials = passRender.sharedMaterials;

                    // Quick pre-check to see if we should even attempt to reassign sharedMaterials
                    bool shouldReassign = false;
                    // Stops at the first slot that has a main texture; if no slot has one, the
                    // renderer's materials are left untouched.
                    for (int i = 0; i < sharedMaterials.Length && !shouldReassign; ++i)
                    {
                        if (sharedMaterials[i] != null && sharedMaterials[i].HasProperty("_MainTex") && sharedMaterials[i].mainTexture != null)
                        {
                            shouldReassign = true;
                        }
                    }

                    if (shouldReassign)
                    {
                        Material[] newMaterials = new Material[sharedMaterials.Length];
                        for (int i = 0; i < sharedMaterials.Length; ++i)
                        {
                            if (sharedMaterials[i] != null && sharedMaterials[i].HasProperty("_MainTex") && sharedMaterials[i].mainTexture != null)
                            {
                                newMaterials[i] = caMaterialPool.getSharedMaterial(sharedMaterials[i].mainTexture, sharedMaterials[i], depth);
                            }
                            else
                            {
                                // Slots without a main texture keep their original material in
                                // place.
                                newMaterials[i] = sharedMaterials[i];
                            }
                        }
                        passRender.sharedMaterials = newMaterials;
                    }
                }
                else
                {
                    Material[] newMaterials = new Material[passRender.sharedMaterials.Length];
                    for (int i = 0; i < passRender.sharedMaterials.Length; ++i)
                    {
                        // Null slots stay null in the new array; every non-null slot gets its own
                        // copy, set to the depth.
                        if (passRender.sharedMaterials[i] != null)
                        {
                            // Replace the material with the copy
                            newMaterials[i] = new Material(passRender.sharedMaterials[i]);
                            newMaterials[i].renderQueue = depth;
                        }
                    }
                    // Assigning renderer.materials gives this renderer its own material instances
                    // rather than changing the shared assets.
                    passRender.materials = newMaterials;
                }
            }
            // Continue through each child recursively
            for (int i = 0; i < applyTo.transform.childCount; ++i)
            {
                // Recursion covers the whole subtree, whether or not this object has a renderer.
                setRenderQueue(applyTo.transform.GetChild(i).gameObject, depth);
            }
        }
        protected override void updateGameObjectDepth()
        {
            if (windowGeometry == null) { return; }
            // Only z changes, so calling this after a depth change leaves x and y where
            // updatePosition3D put them.
            windowGeometry.transform.localPosition = new Vector3(windowGeometry.transform.localPosition.x, windowGeometry.transform.localPosition.y, GeoLocalZ);
        }

        /// <summary>
        /// z is Depth times the manager's depth increment, minus the outer object's world z. For
        /// example, Depth 4, increment 0.1 and outer z 2 give 0.4 - 2 = -1.6.
        /// </summary>
        protected override float GeoLocalZ
        {
            get
            {
                float parentPos = 0;
                if (windowObject != null && windowObject.transform != null)
                {
                    parentPos = windowObject.transform.position.z;
                }

                if (WindowManager != null)
                {
                    return Depth * WindowManager.CastleDepthIncrement - parentPos;
                }
                else if (cuiWindowManager_Unity.get() == null) { return parentPos; }
                else
                {
                    return Depth * cuiWindowManager_Unity.get().CastleDepthIncrement - parentPos;
                }
            }
        }
    }
}
