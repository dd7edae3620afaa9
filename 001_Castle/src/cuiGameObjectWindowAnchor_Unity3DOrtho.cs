/*
 * Attaches a window's Unity GameObject under the anchor's geometry transform and keeps it in step
 * with the window. The Target setter drives onObjectChange, which reparents the object, picks
 * which of its renderers this anchor will toggle and reorder, applies size, layer and render
 * queue, and then restores the object's own local scale. Alignment changes only raise
 * runAlignmentChange, and update() turns that flag into a local position on the next pass.
 * SyncTransform and SyncTransformChildren snapshot local transform values so they can be written
 * back after Unity changes them during reparenting.
 */
using System.Collections.Generic;
using Vector2f = Castle.Units.Vector2f;
using Vector2i = Castle.Units.Vector2i;
using UnityEngine;

namespace Castle {
    public class cuiGameObjectWindowAnchor_Unity3DOrtho : cuiResourceWindowAnchor_Unity3DOrtho {
        /// <summary>
        /// Snapshots only the direct children of a transform, not the transform itself. Each child
        /// becomes a recursive SyncTransform, and sync writes their saved values back.
        /// </summary>
        private class SyncTransformChildren {
            protected Transform mine;
            protected bool syncScale;
            protected bool syncOri;
            protected bool syncPosition;

            protected List<SyncTransform> children = new List<SyncTransform>();

            public SyncTransformChildren(Transform transform, bool syncScale, bool syncOri, bool syncPosition) {
                mine = transform;

                this.syncOri = syncOri;
                this.syncPosition = syncPosition;
                this.syncScale = syncScale;

                // Called here so a usable snapshot exists as soon as the object is built; calling
                // preserve again replaces it.
                preserve();
            }

            public void preserve() {
                children.Clear();
                for (int ch = 0; ch < mine.childCount; ++ch) {
                    children.Add(new SyncTransform(mine.GetChild(ch), syncScale, syncOri, syncPosition));
                }
            }

            public void sync() {
                for (int a = 0; a < children.Count; ++a) {
                    children[a].sync();
                }
            }
        }

        /// <summary>
        /// Records the selected local components of a transform and of its whole subtree. The three
        /// flags are passed down unchanged, so every node in the subtree restores the same
        /// components.
        /// </summary>
        private class SyncTransform {
            protected Transform mine;

            protected Vector3 scale;
            protected Quaternion ori;
            protected Vector3 pos;
            protected bool syncScale;
            protected bool syncOri;
            protected bool syncPosition;

            protected List<SyncTransform> children = new List<SyncTransform>();

            public SyncTransform(Transform transform, bool syncScale, bool syncOri, bool syncPosition) {
                mine = transform;

                this.syncOri = syncOri;
                this.syncPosition = syncPosition;
                this.syncScale = syncScale;

                preserve();
            }

            /// <summary>
            /// Components whose flag is false are never read here and never written by sync. The
            /// child list is cleared before rebuilding so that repeated calls do not add duplicate
            /// entries. Children added to the hierarchy later are not covered until preserve runs
            /// again.
            /// </summary>
            public void preserve() {
                if (syncScale) { scale = mine.localScale; }
                if (syncOri) { ori = mine.localRotation; }
                if (syncPosition) { pos = mine.localPosition; }

                children.Clear();
                for (int ch = 0; ch < mine.childCount; ++ch) {
                    children.Add(new SyncTransform(mine.GetChild(ch), syncScale, syncOri, syncPosition));
                }
            }

            /// <summary>
            /// Each node restores itself before recursing, so parents are set before their
            /// children.
            /// </summary>
            public void sync() {
                if (syncOri) { mine.localRotation = ori; }
                if (syncScale) { mine.localScale = scale; }
                if (syncPosition) { mine.localPosition = pos; }

                for (int a = 0; a < children.Count; ++a) {
                    children[a].sync();
                }
            }
        }

        protected cuiAnchoredGameObjectWindow target;
        protected GameObject currentGameObject;
        /// <summary>
        /// Descendant renderers with those owned by mesh windows and mesh buttons removed. Only
        /// these, plus the root renderer, are switched by setAnchorActive and reordered by
        /// refreshRenderQueue.
        /// </summary>
        protected Renderer[] renderers;
        protected Renderer currentGameObjectRenderer;
        /// <summary>
        /// Starts true so the first update() positions the object even if no alignment change was
        /// ever sent.
        /// </summary>
        private bool runAlignmentChange = true;

        public cuiGameObjectWindowAnchor_Unity3DOrtho(cuiAnchoredGameObjectWindow target)
            : base(target) {
            // Going through the property, not the field, makes construction attach the window's
            // current game object at once.
            Target = target;
        }

        /**
         * An event that occurs when the graphics uses changes via set,
         */
        public void ObjectChange(cuiWindow sender, GameObject gameObject) {
            onObjectChange(sender, gameObject);
        }

        /**
         * Handler method to modify the graphic asset being displayed by the window.
         */
        protected void onObjectChange(cuiWindow sender, GameObject gameObject) {
            // With a null argument only the old object is detached. The renderer fields keep their
            // old values, but setAnchorActive and isAnchorActive ignore them while
            // currentGameObject is null.
            if (currentGameObject != gameObject) {
                // Reset the parent of the old asset if required.
                if (currentGameObject != null
                && currentGameObject.transform.parent == windowGeometry.transform) {
                    // The old object is detached only if it still hangs under this anchor's
                    // geometry. An object that was moved elsewhere is left where it is.
                    currentGameObject.transform.parent = null;
                }

                // Do not use accessor!  It will re-enter us for all subs!
                currentGameObject = gameObject;

                if (currentGameObject != null) {
                    currentGameObjectRenderer = currentGameObject.GetComponent<Renderer>();
                    // Passing true includes inactive children. The result also contains the root's
                    // own renderer, if it has one.
                    renderers = currentGameObject.GetComponentsInChildren<Renderer>(true);

                    // Ensure we don't deactivate the mesh windows.
                    List<Renderer> meshRenderers = new List<Renderer>(renderers);
                    // Removing these renderers from the list means this anchor's enable and
                    // render-queue passes leave them alone for their owning components to manage.
                    cuiMeshWindow_UnityMono[] meshWindows = currentGameObject.GetComponentsInChildren<cuiMeshWindow_UnityMono>();
                    for (int s = 0; s < meshWindows.Length; ++s) {
                        if (meshRenderers.Contains(meshWindows[s].WindowMesh)) {
                            meshRenderers.Remove(meshWindows[s].WindowMesh);
                        }
                    }
                    cuiMeshWindowParent_UnityMono[] meshWindowParents = currentGameObject.GetComponentsInChildren<cuiMeshWindowParent_UnityMono>();
                    for (int s = 0; s < meshWindowParents.Length; ++s) {
                        for (int sb = 0; sb < meshWindowParents[s].MeshWindows.Length; ++sb) {
                            if (meshRenderers.Contains(meshWindowParents[s].MeshWindows[sb].WindowMesh)) {
                                meshRenderers.Remove(meshWindowParents[s].MeshWindows[sb].WindowMesh);
                            }
                        }
                    }

                    cuiMeshButton_UnityMono[] meshButtons = currentGameObject.GetComponentsInChildren<cuiMeshButton_UnityMono>();
                    // The radio array can be held as cuiMeshButton_UnityMono[] because the radio
                    // button type derives from it. So a radio may also be found by the first
                    // search. Seeing it twice is harmless, since each removal is guarded by
                    // Contains.
                    cuiMeshButton_UnityMono[] meshButtonRadios = currentGameObject.GetComponentsInChildren<cuiMeshRadioButton_UnityMono>();
                    // Radio buttons are appended after the plain buttons in the grown array.
                    System.Array.Resize<cuiMeshButton_UnityMono>(ref meshButtons, (meshButtons.Length + meshButtonRadios.Length));
                    // Example: 3 buttons and 2 radios grow the array to 5, and the radios are
                    // copied into indexes 3 and 4.
                    System.Array.Copy(meshButtonRadios, 0, meshButtons, meshButtons.Length - meshButtonRadios.Length, meshButtonRadios.Length);
                    for (int s = 0; s < meshButtons.Length; ++s) {
                        if (meshButtons[s].WindowMesh != null && meshRenderers.Contains(meshButtons[s].WindowMesh)) {
                            meshRenderers.Remove(meshButtons[s].WindowMesh);
                        }
                        if (meshButtons[s].HoverMesh != null && meshRenderers.Contains(meshButtons[s].HoverMesh)) {
                            meshRenderers.Remove(meshButtons[s].HoverMesh);
                        }
                        if (meshButtons[s].FocusedMesh != null && meshRenderers.Contains(meshButtons[s].FocusedMesh)) {
                            meshRenderers.Remove(meshButtons[s].FocusedMesh);
                        }
                        if (meshButtons[s].DepressedMesh != null && meshRenderers.Contains(meshButtons[s].DepressedMesh)) {
                            meshRenderers.Remove(meshButtons[s].DepressedMesh);
                        }
                        if (meshButtons[s].DisabledMesh != null && meshRenderers.Contains(meshButtons[s].DisabledMesh)) {
                            meshRenderers.Remove(meshButtons[s].DisabledMesh);
                        }

                        // The secondary meshes are arrays; the helper skips a null array and null
                        // entries.
                        removeIfContains(meshRenderers, meshButtons[s].WindowMesh_Secondary);
                        removeIfContains(meshRenderers, meshButtons[s].HoverMesh_Secondary);
                        removeIfContains(meshRenderers, meshButtons[s].FocusedMesh_Secondary);
                        removeIfContains(meshRenderers, meshButtons[s].DepressedMesh_Secondary);
                        removeIfContains(meshRenderers, meshButtons[s].DisabledMesh_Secondary);
                    }
                    // currentGameObjectRenderer keeps its own reference even if it was filtered
                    // out here. setAnchorActive switches it separately.
                    renderers = meshRenderers.ToArray();

                    // Note some prefabs have transforms set on the prefab itself, which we need to sync,
                    // because windowGeometry applies transform parenting as well.  Store the transform
                    // and then reset it after placing gameobject as a child to the draw geometry.
                    SyncTransform syncTransform = new SyncTransform(currentGameObject.transform, true, false, false);

                    // Setting transform.parent keeps the object's world transform, so Unity
                    // rewrites its localScale under the scaled geometry. The snapshot above is
                    // what puts the original scale back.
                    currentGameObject.transform.parent = windowGeometry.transform;

                    setAnchorActive(renderer.enabled);
                    applyWindowManagerCameraLayer();

                    // The scale restore comes after sizing, alignment, layer and render-queue
                    // work, so the prefab's own scale is the final value.
                    updateSize();
                    onAlignmentChange(target.AlignHorz, target.AlignVert);
                    setToCastleLayer(windowGeometry, CastleLayer, true);
                    refreshRenderQueue();

                    syncTransform.sync();
                }
            }
        }

        /// <summary>
        /// Each non-null entry that is present is removed once. List.Remove takes only the first
        /// match.
        /// </summary>
        protected void removeIfContains(List<Renderer> searchRenderers, Renderer[] removeRenderers) {
            if (removeRenderers != null) {
                for (int s = 0; s < removeRenderers.Length; ++s) {
                    if (removeRenderers[s] != null && searchRenderers.Contains(removeRenderers[s])) {
                        searchRenderers.Remove(removeRenderers[s]);
                    }
                }
            }
        }

        protected override void refreshRenderQueue() {
            // Do not refresh each frame, as each frame can break prefabs
            // which may have outstanding effect rendering complete.
            if (!Application.isPlaying) {
                if (renderers != null && renderers.Length > 0) {
                    for (int a = 0; a < renderers.Length; ++a) {
                        // The queue is 3000 plus the window order; for example, order 5 gives
                        // 3005. Because of the isPlaying check this runs only outside play mode.
                        setRenderQueue(renderers[a].gameObject, 3000 + Target.getWindow().WindowOrder);
                    }
                }
            }
        }

        protected override void _destroyAnchor() {
            base._destroyAnchor();

            // Only the reference is dropped, after the base teardown has run.
            currentGameObject = null;
        }

        public void AlignmentChange(Defines.AlignmentHorizontal horz, Defines.AlignmentVertical vert) {
            onAlignmentChange(horz, vert);
        }

        /// <summary>
        /// The arguments are not used. update() reads the alignment from target later, so several
        /// changes before one update cause one reposition.
        /// </summary>
        protected void onAlignmentChange(Defines.AlignmentHorizontal horz, Defines.AlignmentVertical vert) {
            runAlignmentChange = true;

            sendUpdateRequest();
        }

        public void CompressZChange(cuiWindow sender) {
            onCompressZChange(sender);
        }

        protected void onCompressZChange(cuiWindow sender) {
            // Changes from other windows are ignored.
            if (sender == Target) {
                sendUpdateRequest();
            }
        }

        /**
         * Handler method to set the size of the rendered mesh.  Typically responds to a resolution
         * change in the mesh itself, or other state changes which would occur on the mesh itself.
         */
        protected override void updateSize() {
            if (target != null && target.WindowManager != null) {
                cuiViewport viewport = target.WindowManager.getViewport();
                Vector2f c3dMin = PointTo3D(new Vector2f(0f, 0f));
                // Width comes from projecting the window's corners into 3D space. Height is the
                // window's share of the viewport height: a size.y of 100 in an 800-high viewport
                // gives 0.125. Depth defaults to the same factor.
                Vector2f c3dMax = PointTo3D(new Vector2f(target.Size));

                float sx = (c3dMax.x - c3dMin.x);
                // The float cast keeps this from being an integer division that would drop to 0
                // for any window shorter than the viewport.
                float sy = (float)target.Size.y / viewport.ViewportRegion.Size.y;
                float sz = sy;

                // When compressed, we had to deduce the depth which is the largest depth
                // distance.
                if (Target.CompressZAxis && currentGameObject != null) {
                    if (currentGameObjectRenderer != null) {
                        Bounds bounds = currentGameObjectRenderer.bounds;
                        // Expand bounds which encompases all descendent meshes + this renderer.
                        if (renderers != null) {
                            for (int a = 0; a < renderers.Length; ++a) {
                                if (currentGameObjectRenderer != renderers[a]) {
                                    bounds.Encapsulate(renderers[a].bounds);
                                }
                            }
                        }

                        // The size itself though should be + or - castle depth incrment if exceeding.
                        float approxSize = Mathf.Abs(bounds.max.z);
                        // Renderer bounds are world-space boxes, so approxSize is the furthest z
                        // extent of the combined meshes. Example: an increment of 10 with max.z of
                        // 40 gives sz = 0.25, squeezing the depth into one increment. Depth at or
                        // below the increment keeps sz = sy.
                        if (approxSize > target.WindowManager.CastleDepthIncrement) {
                            sz = target.WindowManager.CastleDepthIncrement / approxSize;
                        }
                    }
                }

                if (windowGeometry != null) {
                    // Apply the scaling.
                    windowGeometry.transform.localScale = new Vector3(sx, sy, sz);
                }
            }
        }

        /**
         * Handler method for modify the per-frame object.
         **/
        public override void update() {
            base.update();

            // The flag is cleared first, so a change requested while this runs sets it again for
            // the next update.
            if (runAlignmentChange) {
                runAlignmentChange = false;

                if (currentGameObject != null) {
                    Vector3 objectPivot = new Vector3(0f, 0f, 0f);

                    // x maps left, center and right to 0, 0.5 and 1. y maps top, middle and bottom
                    // to 0, -0.5 and -1, so vertical offsets run negative from the top edge.
                    if (target.AlignHorz == Defines.AlignmentHorizontal.LEFT) { objectPivot.x = 0f; }
                    if (target.AlignHorz == Defines.AlignmentHorizontal.CENTER) { objectPivot.x = 0.5f; }
                    if (target.AlignHorz == Defines.AlignmentHorizontal.RIGHT) { objectPivot.x = 1f; }

                    if (target.AlignVert == Defines.AlignmentVertical.TOP) { objectPivot.y = 0f; }
                    if (target.AlignVert == Defines.AlignmentVertical.MIDDLE) { objectPivot.y = -0.5f; }
                    if (target.AlignVert == Defines.AlignmentVertical.BOTTOM) { objectPivot.y = -1f; }

                    // This overwrites any local position the prefab carried. Assigning
                    // EnablePrefabTransform to itself on the next line reruns its setter
                    // afterward.
                    currentGameObject.transform.localPosition = objectPivot;

                    // Only refresh pose if youre enabled, otherwise refrain.
                    target.EnablePrefabTransform = target.EnablePrefabTransform;
                }
            }
        }

        protected void rotate(float x, float y, float z) {
        }

        protected void scale(float x, float y, float z) {
        }

        protected void setIdentityPose() {
            // Identity orientation will cause undesirable results for the GUI
            // system, since we need it as is.
        }

        /**
         * Set the anchor active or not.
         */
        protected override void setAnchorActive(bool enabled) {
            // The root renderer and the filtered renderers are switched before the base state is
            // updated. Null entries, such as renderers destroyed since they were collected, are
            // skipped.
            if (currentGameObject != null) {
                if (currentGameObjectRenderer != null) {
                    currentGameObjectRenderer.enabled = enabled;
                }

                if (renderers != null) {
                    for (int a = 0; a < renderers.Length; ++a) {
                        if (renderers[a] != null) {
                            renderers[a].enabled = enabled;
                        }
                    }
                }
            }

            base.setAnchorActive(enabled);
        }

        /**
         * Determine if the anchor is active or not.
         */
        protected override bool isAnchorActive() {
            // Returns false whenever there is no object or the root has no renderer, whatever the
            // base state is.
            if (currentGameObject != null && currentGameObjectRenderer != null) {
                return (currentGameObjectRenderer.enabled) && base.isAnchorActive();
            }

            return false;
        }

        /**
         * Identifies the game object used to display.
         */
        public cuiAnchoredGameObjectWindow Target {
            get { return target; }
            set {
                target = value;
                // The base anchor is given the same window, so both typed references stay in
                // agreement.
                base.Target = value;

                // Also configure the parent if defined.
                if (target != null) {
                    if (target.Parent != null) {
                        // Links this anchor under the parent window's anchor when the parent
                        // exists.
                        Parent = target.Parent.Anchor;
                    }
                }

                // Every assignment re-runs the attach logic. Assigning the same window again does
                // nothing in onObjectChange, because the game object has not changed.
                onObjectChange(target.getWindow(), target.UnityGameObject);
            }
        }
    }
}
