/*
 * Extends the resource anchor for windows that scroll and clip their contents. Two more pooled
 * children sit under the window object: a mask object with its own mesh and a clear material, and
 * a "SubWindows" object. Non-background sub-anchors are parented under the SubWindows object,
 * while background ones sit beside the window object. The mask mesh is a frame around the target
 * window's rectangle, rebuilt on every move, resize or manager change. Depth updates push a render
 * queue override down through every sub-anchor tree, so child content is queued relative to this
 * window's depth.
 */
using System.Collections.Generic;
using UnityEngine;

using Castle.Units;

namespace Castle
{
    public class cuiScrollingWindowAnchor_Unity3DOrtho : cuiResourceWindowAnchor_Unity3DOrtho
    {
        protected MeshRenderer maskRenderer;

        protected GameObject windowMask;
        protected GameObject windowScroll;

        protected cuiAnchoredScrollingWindow target;

        private bool first_updateGameObjectDepth;

        /// <summary>
        /// Each instance owns one mesh, rebuilt in place by updateMask.
        /// </summary>
        Mesh maskMesh = new Mesh();
        /// <summary>
        /// Twelve points: four corners of the view, plus eight points where the window's edges meet
        /// the view's edges.
        /// </summary>
        Vector3[] verts = new Vector3[12];
        /// <summary>
        /// Shared by all instances and built on the first updateMask call, because the index layout
        /// never changes.
        /// </summary>
        static int[] triangles = null;
        /// <summary>
        /// All twelve normals face +z, matching the flat mask lying in the xy plane.
        /// </summary>
        static Vector3[] normals = new Vector3[] 
        { 
            new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1),
            new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1),
            new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1), new Vector3(0, 0, 1)
        };

        SetRenderQueue renderQueueSelf;

        public cuiScrollingWindowAnchor_Unity3DOrtho(cuiAnchoredScrollingWindow target)
            : base(target)
        {
            windowMask = cauGameObjectPool.Withdraw(target.Name + ".MASK");
            windowMask.transform.parent = windowObject.transform;
            windowMask.transform.localEulerAngles = new Vector3(0, 0, 0);
            // Create mask geo
            windowMask.AddComponent(typeof(MeshFilter));

            ((MeshFilter)windowMask.GetComponent(typeof(MeshFilter))).mesh = maskMesh;

            maskRenderer = windowMask.AddComponent<MeshRenderer>();
            // Follows the same start-up rule as the geometry renderer: visible only when shown and
            // parented.
            maskRenderer.enabled = target.WindowShow && target.Parent != null;

            // The mask gets its own copy of the pooled mask material, so the clear colour and its
            // render queue apply to this mask only.
            maskRenderer.sharedMaterial = new Material(caMaterialPool.loadMask());
            maskRenderer.sharedMaterial.color = Color.clear;

            windowScroll = cauGameObjectPool.Withdraw(target.Name + ".SubWindows");
            windowScroll.transform.parent = windowObject.transform;
            windowScroll.transform.localEulerAngles = new Vector3(0, 0, 0);

            // Set last, after the mask and scroll objects exist, because the Target setter
            // rebuilds the mask.
            Target = target;
        }
        public override void setParentTransform(Transform transform)
        {
            if (windowObject != null)
            {
                applyWindowManagerCameraLayer();
                // Unlike the base version, this runs even when transform is null and then falls
                // back to the camera or the manager's GuiHome.
                if (transform != null) { ParentTransform = transform; }
                else if (WindowManagerCamera != null) { ParentTransform = WindowManagerCamera.guiCamera.transform; }
                else if (WindowManager != null) { ParentTransform = WindowManager.GuiHome.transform; }
                windowObject.transform.parent = ParentTransform;
                if (transform != null) { windowObject.transform.position = transform.position; }
                windowObject.transform.localScale = new Vector3(1, 1, 1);
                windowObject.transform.localEulerAngles = new Vector3(0, 0, 0);

                // Update sub windows to the new parent too
                for (LinkedListNode<cuiWindowAnchor> v = subAnchor.First; v != null; v = v.Next)
                {
                    // Move non background windows to the top of the mask draw order
                    if (target.isBackground(v.Value.Target.getWindow()))
                    {
                        v.Value.setParentTransform(ParentTransform);
                    }
                    else
                    { v.Value.setParentTransform(windowScroll.transform); }
                }
            }
        }

        public cuiAnchoredScrollingWindow Target
        {
            get
            {
                return target;
            }

            set
            {
                target = value;
                // Both the typed field here and the base target are set, so base code and this
                // class see the same window.
                base.Target = target;
                updateMask();
            }
        }

        public override void addSubAnchor(cuiWindowAnchor anchor)
        {
            if (anchor != null)
            {
                anchor.removeFromParentAnchor();

                // Move non background windows to the mask draw order
                if (!target.isBackground(anchor.Target.getWindow()))
                {
                    anchor.setParentTransform(windowScroll.transform);
                }
                else
                { anchor.setParentTransform(ParentTransform); }

                subAnchor.AddLast(anchor);
                // A newly added sub-anchor gets the queue override at once, rather than waiting
                // for the next depth update.
                applyQueueOverride(anchor);
            }
        }
        public override void removeSubAnchor(cuiWindowAnchor anchor)
        {
            if (anchor != null)
            {
                // The override is removed from the whole subtree before the base removal, which
                // applies its own parent check.
                disableQueueOverride(anchor);
            }
            base.removeSubAnchor(anchor);
        }

        /// <summary>
        /// Position changes only rebuild the mask and reset depth; the geometry placement in the
        /// base version is not used here.
        /// </summary>
        protected override void updatePosition3D()
        {
            updateMask();
            updateGameObjectDepth();
        }
        protected override void updateSize()
        {
            updateMask();
        }
        protected override void onWindowManagerChange(cuiManagedObject sender)
        {
            base.onWindowManagerChange(sender);

            updateMask();
        }

        /// <summary>
        /// Covers the view's extent with four overlapping strips and leaves the target window's
        /// rectangle uncovered. If no window manager exists, the upper-right corner stays at (1, 1)
        /// as given, not passed through PointTo3D.
        /// </summary>
        protected virtual void updateMask()
        {
            maskMesh.Clear();
            Vector2f leftLower = PointTo3D(new Vector2f(0, 0));
            Vector2f RightUpper = new Vector2f(1, 1);
            if (cuiWindowManager_Unity.get() != null)
            {
                RightUpper = PointTo3D(new Vector2f(cuiWindowManager_Unity.get().getViewport().Resolution));
            }
            Vector2f motherLeftLower = new Vector2f();
            Vector2f motherRightUpper = new Vector2f();
            if (Target != null)
            {
                // The target's rectangle runs from its screen position to that position plus its
                // size, and both corners go through the same PointTo3D mapping.
                motherLeftLower = PointTo3D(new Vector2f(Target.getScreenPos()));
                motherRightUpper = PointTo3D(new Vector2f(Target.getScreenPos() + Target.Size));
            }

            float left = motherLeftLower.x;
            float lower = motherLeftLower.y;
            float right = motherRightUpper.x;
            float upper = motherRightUpper.y;

            // The order is critical
            verts[0] = new Vector3(leftLower.x, leftLower.y, 0);
            verts[1] = new Vector3(left, leftLower.y, 0);
            verts[2] = new Vector3(right, leftLower.y, 0);
            verts[3] = new Vector3(RightUpper.x, leftLower.y, 0);
            verts[4] = new Vector3(RightUpper.x, lower, 0);
            verts[5] = new Vector3(RightUpper.x, upper, 0);
            verts[6] = new Vector3(RightUpper.x, RightUpper.y, 0);
            verts[7] = new Vector3(right, RightUpper.y, 0);
            verts[8] = new Vector3(left, RightUpper.y, 0);
            verts[9] = new Vector3(leftLower.x, RightUpper.y, 0);
            verts[10] = new Vector3(leftLower.x, upper, 0);
            verts[11] = new Vector3(leftLower.x, lower, 0);

            maskMesh.vertices = verts;
            if (triangles == null)
            {
                // must be anti-clock hand order of the ongl vertex order
                triangles = new int[]
                {
                    0, 1, 8, 
                    0, 8, 9, 
                    10, 5, 9,
                    9, 5, 6,
                    7, 2, 6,
                    6, 2, 3,
                    4, 11, 3,
                    3, 11, 0
                };
            }
            maskMesh.triangles = triangles;
            maskMesh.normals = normals;
        }

        protected override void updateGameObjectDepth()
        {
            if (first_updateGameObjectDepth)
            {
                if (Target != null && Target.WindowManager != null)
                {
                    Target.WindowManager.notifyWindowOrderChange();
                    first_updateGameObjectDepth = false;
                }
            }
            // If we have a render mask make sure it is behind the geometry
            if (windowMask != null)
            {
                Vector3 mPos = windowMask.transform.localPosition;
                // The mask sits 0.005 below the geometry's z.
                mPos.z = GeoLocalZ - 0.005f;
                windowMask.transform.localPosition = mPos;
            }
            if (windowScroll != null && windowScroll.transform != null)
            {
                // The scroll container takes the same z as the geometry, so scrolled children
                // share the window's depth plane.
                windowScroll.transform.localPosition = new Vector3(windowScroll.transform.localPosition.x, windowScroll.transform.localPosition.y, GeoLocalZ);
            }
            if (renderQueueSelf != null)
            {
                // Negates the depth; for example, Depth 7 gives -7.
                renderQueueSelf.HideQueueDepth = -1 * (int)Depth;
            }
            for (LinkedListNode<cuiWindowAnchor> v = subAnchor.First; v != null; v = v.Next)
            {
                // The override is reapplied to each subtree on every depth update, because this
                // window's Depth feeds the override value.
                applyQueueOverride(v.Value);
                // More recursively because Queue depths are used for masks in some cases, so scrolling windows need to be notified of both the masking layers as well as background updates
                runChildUpdateDepth(v.Value);
            }
        }
        protected override void setLocalToCastleLayer(int layer)
        {
            if (windowObject != null)
            {
                // Every branch is set, each recursively except the outer object, so scrolled
                // children move to the new layer with the window.
                CastleLayer = layer;
                windowObject.layer = layer;
                setToCastleLayer(windowGeometry, layer);
                setToCastleLayer(windowMask, layer);
                setToCastleLayer(windowScroll, layer);
            }
        }

        protected override void setAnchorActive(bool enabled)
        {
            // Update renderer based on window show
            if (windowMask != null)
            {
                // Only the mask renderer is switched here; the geometry renderer is not touched.
                maskRenderer.enabled = enabled;
            }
        }

        protected override bool isAnchorActive()
        {
            return windowMask != null && maskRenderer.enabled;
        }

        /// <summary>
        /// Unlike the base, this applies on every call without checking previousQueueDepth. The
        /// mask and the geometry always get the same queue value.
        /// </summary>
        public override void applyRenderQueue()
        {
            if (useRenderQueueOverride)
            {
                cuiResourceWindowAnchor_Unity3DOrtho.setRenderQueue(windowMask, renderQueueOverride);
                cuiResourceWindowAnchor_Unity3DOrtho.setRenderQueue(windowGeometry, renderQueueOverride);
            }
            else
            {
                cuiResourceWindowAnchor_Unity3DOrtho.setRenderQueue(windowMask, queueDepth);
                cuiResourceWindowAnchor_Unity3DOrtho.setRenderQueue(windowGeometry, queueDepth);
            }

            for (LinkedListNode<cuiWindowAnchor> a = subAnchor.First; a != null; a = a.Next)
            {
                a.Value.applyRenderQueue();
            }
        }

        protected void applyQueueOverride(cuiWindowAnchor applyTo)
        {
            // Windows up here are farther away, so they go in the background, 3,000 - Depth
            applyTo.setRenderQueueOverride(true, (int)(3000f - Depth) + 1);
            for (LinkedListNode<cuiWindowAnchor> a = applyTo.getSubAnchor().First; a != null; a = a.Next)
            { applyQueueOverride(a.Value); }
        }
        /// <summary>
        /// Gives each anchor in the subtree its own Depth as a plain queue value again, with the
        /// override turned off.
        /// </summary>
        protected void disableQueueOverride(cuiWindowAnchor applyTo)
        {
            applyTo.setRenderQueueOverride(false, (int)applyTo.Depth);
            for (LinkedListNode<cuiWindowAnchor> a = applyTo.getSubAnchor().First; a != null; a = a.Next)
            { disableQueueOverride(a.Value); }
        }

        protected override void refreshRenderQueue()
        {
            if (Target != null && maskRenderer.sharedMaterial != null)
            { maskRenderer.sharedMaterial.renderQueue = 3000 + Target.getWindow().WindowOrder; }
        }
        protected void runChildUpdateDepth(cuiWindowAnchor anchor)
        {
            // The value does not change; assigning it only makes the Depth setter run again for
            // this anchor, and then for each descendant in turn.
            anchor.Depth = anchor.Depth;
            for (LinkedListNode<cuiWindowAnchor> v = anchor.getSubAnchor().First; v != null; v = v.Next)
            { runChildUpdateDepth(v.Value); }
        }
    }
}
