/*
 * Collects the cuiMeshWindow_UnityMono components under one GameObject, gives them a camera, and
 * ties each one to a cuiWindow parent when asked. Each constructor runs discover, which empties
 * the list and refills it. It takes either the windows named by cuiMeshWindowParent_UnityMono
 * components on the object or, when there are none, every mesh window component beneath it.
 * createMeshWindowsFor then builds the Castle windows for a parent, nesting each under its nearest
 * mesh ancestor. setOwner, destroyMeshWindowsFor and Dispose all act on that same list. Only
 * windows passed to captureMeshWindow are listed and started; their nested children only receive
 * the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Castle
{

    /// <summary>
    /// Dispose detaches the listed windows from parentWindow and empties the list; the components
    /// themselves are left in place.
    /// </summary>
    public class MeshWindowManager : IDisposable
    {

        /// <summary>
        /// Set by the three-argument constructor or by createMeshWindowsFor; removeFromParent does
        /// nothing while it is null.
        /// </summary>
        private cuiWindow parentWindow;
        private Camera camera;

        private GameObject gameObject;

        /// <summary>
        /// Holds windows registered through captureMeshWindow, with no duplicates; every method
        /// that works on the windows walks this list.
        /// </summary>
        private List<cuiMeshWindow_UnityMono> meshWindows = new List<cuiMeshWindow_UnityMono>();

        /// <summary>
        /// Leaves parentWindow null, so until createMeshWindowsFor runs, Dispose only clears the
        /// list.
        /// </summary>
        public MeshWindowManager(GameObject gameObject, Camera camera)
        {
            this.gameObject = gameObject;
            this.camera = camera;
            discover();
        }

        public MeshWindowManager(cuiWindow parentWindow, Camera camera, GameObject gameObject)
        {
            this.parentWindow = parentWindow;
            this.camera = camera;
            this.gameObject = gameObject;
            discover();
        }

        public void discover()
        {
            // Runs first so a repeated discover starts from an empty list and the old windows are
            // detached from parentWindow.
            Dispose();
            // Just auto discover a flat window structure
            if (gameObject != null)
            {
                cuiMeshWindowParent_UnityMono[] obj = gameObject.GetComponents<cuiMeshWindowParent_UnityMono>();
                if (obj != null && obj.Length > 0)
                {
                    for (int parentsIdx = 0; parentsIdx < obj.Length; ++parentsIdx)
                    {
                        if (obj[parentsIdx].MeshWindows != null)
                        {
                            for (int i = 0; i < obj[parentsIdx].MeshWindows.Length; ++i)
                            {
                                // A failure in one window is logged and the loop moves on to the
                                // next entry.
                                try
                                {
                                    captureMeshWindow(obj[parentsIdx].MeshWindows[i]);
                                    // Re-captures every mesh window below the parent component on
                                    // each pass; entries already listed are skipped by
                                    // captureMeshWindow, so the repeats add nothing.
                                    captureMeshWindows(obj[parentsIdx].GetComponentsInChildren<cuiMeshWindow_UnityMono>().ToArray());
                                }
                                catch (Exception ex)
                                {
                                    Debug.LogError(ex.Message + " : " + ex.StackTrace);
                                }
                            }
                        }
                    }
                }
                else
                {
                    try
                    {
                        // GetComponentsInChildren also returns components on gameObject itself.
                        captureMeshWindows(gameObject.GetComponentsInChildren<cuiMeshWindow_UnityMono>());
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        protected void captureMeshWindow(cuiMeshWindow_UnityMono window)
        {
            // Null and already-listed windows are ignored, so AddWindow and repeated discovery
            // never list a window twice.
            if (window == null || meshWindows.Contains(window))
            {
                return;
            }
            // Children are visited before the window is added; they get the camera but are not
            // listed or started here.
            for (int i = 0; i < window.children.Count; ++i)
            {
                captureChildMeshWindow(window.children[i]);
            }
            meshWindows.Add(window);
            window.Start();
            window.Camera = camera;
        }

        /// <summary>
        /// Walks a window's descendants depth-first and only assigns the camera; it neither lists
        /// nor starts them.
        /// </summary>
        protected void captureChildMeshWindow(cuiMeshWindow_UnityMono window)
        {
            if (window == null || meshWindows.Contains(window))
            {
                return;
            }
            for (int i = 0; i < window.children.Count; ++i)
            {
                captureChildMeshWindow(window.children[i]);
            }
            window.Camera = camera;
        }

        protected void captureMeshWindows(cuiMeshWindow_UnityMono[] windows)
        {
            if (windows != null)
            {
                for (int i = 0; i < windows.Length; ++i)
                {
                    captureMeshWindow(windows[i]);
                }
            }
            else
            {
                Debug.Log("No captureMeshWindows");
            }
        }

        protected void removeFromParent()
        {
            if (meshWindows != null && parentWindow != null)
            {
                for (int i = 0; i < meshWindows.Count; ++i)
                {
                    // Looks up the Castle window this mesh window holds for parentWindow and
                    // clears its Parent, detaching it from that parent.
                    iMeshWindow meshJr = meshWindows[i].getWindowForParent(parentWindow);
                    if (meshJr != null)
                    {
                        meshJr.Parent = null;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every listed window the new owner, then refreshes its pose and visibility against
        /// that owner.
        /// </summary>
        public void setOwner(cuiWindow owner)
        {
            if (meshWindows != null)
            {
                for (int i = 0; i < meshWindows.Count; ++i)
                {
                    meshWindows[i].Owner = owner;
                    meshWindows[i].updateWindowPose();
                    meshWindows[i].updateWindowShow();
                }
            }
        }

        /// <summary>
        /// Use when starting GUIManager (i.e. Start(), or some other init method)
        /// </summary>
        public void createMeshWindowsFor(cuiWindow parentWindow)
        {
            if (parentWindow != null)
            {
                this.parentWindow = parentWindow;
                if (meshWindows != null)
                {
                    for (int i = 0; i < meshWindows.Count; ++i)
                    {
                        meshWindows[i].Start();
                        // Searches within gameObject for an enclosing mesh window; a null result
                        // marks a root window.
                        cuiMeshWindow_UnityMono meshParent = meshWindows[i].findParentMeshWindow_UnityMono(gameObject);
                        // For a child, the ancestor's window for parentWindow is fetched first and
                        // used as the parent, so the nesting follows the mesh hierarchy.
                        if (meshParent == null)
                        {
                            // Root windows
                            meshWindows[i].getWindowForParent(parentWindow);
                        }
                        else
                        {
                            // Child window
                            meshWindows[i].getWindowForParent(meshParent.getWindowForParent(parentWindow) as cuiWindow);
                        }
                        // Pose and visibility are refreshed only after the window has its parent.
                        meshWindows[i].updateWindowPose();
                        meshWindows[i].updateWindowShow();
                    }
                }
                else
                {
                    Debug.Log(parentWindow.Name + " has null meshWindows");
                }
            }
            else
            {
                Debug.Log("cannot setOwner when Parent is null");
            }
        }

        /// <summary>
        /// Asks each listed window to drop its window for that parent; unlike Dispose, the list
        /// itself is kept.
        /// </summary>
        public void destroyMeshWindowsFor(cuiWindow parentWindow)
        {
            if (parentWindow != null && meshWindows != null)
            {
                for (int i = 0; i < meshWindows.Count; ++i)
                {
                    meshWindows[i].removeWindowForParent(parentWindow);
                }
            }
        }

        public void Dispose()
        {
            removeFromParent();
            meshWindows.Clear();
        }

        /// <summary>
        /// Goes through captureMeshWindow, so a null or already-listed window is ignored and a new
        /// one is started and given the camera.
        /// </summary>
        public void AddWindow(cuiMeshWindow_UnityMono newWin)
        {
            captureMeshWindow(newWin);
        }
    }

}
