/*
 * Loads the asset bundles named in a platform's path list and publishes them as
 * caResourcePool.AssetBundles, with a window that shows a label and progress. open shows the
 * window and calls LoadAllAssetBundles, which loads every path from disk synchronously.
 * SendBundles then copies the collected bundles into the pool and sets BundlesAreLoaded. A
 * coroutine variant loads the same paths through web requests, reports per-file progress and ends
 * in SendBundles too. Owners can poll BundlesAreLoaded to know when loading has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Castle;
using Castle.Utilities;
using UnityEngine.Networking;


namespace CyleTia
{
    public class AssetBundleController : IDisposable
    {
        public delegate void AssetBundleControllerEvent(AssetBundleController sender);

        public event AssetBundleControllerEvent RequestClose;

        public AssetBundleContollerView view;

        public AssetBundleControllerEvent RequestOpen;

        protected List<string> bundlePaths;
        /// <summary>
        /// Becomes true once loading has run, or right away when no paths exist. It does not mean
        /// that any bundle actually loaded.
        /// </summary>
        public bool BundlesAreLoaded = false;


        // used instead of the static SableAssetBundles.AssetBundles, because we may not be
        // able to use a Coroutine agent that depends on an inactive game object. 
        private List<UnityEngine.AssetBundle> bundles = new List<UnityEngine.AssetBundle>();

        /// <summary>
        /// With a null pAB, bundlePaths stays null and loading takes the no-paths branch.
        /// </summary>
        public AssetBundleController(Project.PlatformAssetBundle pAB)
        {
            if (pAB != null)
            {
                this.bundlePaths = pAB.AllPaths;
            }
            view = new AssetBundleContollerView();
            view.SetProgress(0);
        }

        public void Dispose()
        {
            if (view != null)
                view.Dispose();
        }

        public void LoadAllAssetBundles()
        {


            // With no paths, only the flag is set and caResourcePool.AssetBundles keeps its
            // previous value.
            if (bundlePaths == null || bundlePaths.Count == 0)
            {
                UnityEngine.Debug.Log("Cannot LoadAllAssetBundles(), no paths are defined!");
                this.BundlesAreLoaded = true;
            }
            else
            {
                // Before Deserializing, lets cache all of the prefabs we might need.
                LoadAllAssetBundlesFromFile(); 
            }
        }


        /// <summary>
        /// Each path is turned into a URL: a leading "Assets/" is removed and "StreamingAssets" is
        /// replaced by the player's streaming assets path. For example,
        /// "Assets/StreamingAssets/ui.bundle" becomes streamingAssetsPath + "/ui.bundle".
        /// </summary>
        private IEnumerator LoadAllAssetBundlesFromWeb(CoroutineAgentInterface sender, object param)
        {
            for (int i = 0; i < bundlePaths.Count; i++)
            {
                string url = bundlePaths[i];

                if (url.StartsWith("Assets/"))
                {
                    url = url.Remove(0, "Assets/".Length);
                }

                url = url.Replace("StreamingAssets", UnityEngine.Application.streamingAssetsPath);


                UnityEngine.Networking.UnityWebRequest bundleRequest = UnityEngine.Networking.UnityWebRequest.GetAssetBundle(url);

                UnityEngine.Debug.Log(url + " sending WebRequest.");

                this.view.SetLabel("Loading :" + Path.GetFileName(url));
                // Overall progress counts finished files plus the current file's fraction. It is
                // read before Send, so with 4 paths the second file shows (1 + 0) / 4 = 0.25.
                this.view.SetProgress((i + bundleRequest.downloadProgress) / bundlePaths.Count);

                // Yielding the send operation suspends the coroutine until the request completes.
                yield return bundleRequest.Send();

                if (bundleRequest.isError)
                {
                    UnityEngine.Debug.LogError("ERROR WITH WEBREQUEST: " + bundleRequest.error);
                }
                else
                {
                    // A bundle is kept only for a 200 response with a non-null bundle. Other
                    // outcomes are logged and the loop moves on to the next path.
                    if (bundleRequest.responseCode == 200)
                    {

                        UnityEngine.Debug.Log(url + " received.");
                        UnityEngine.AssetBundle bundle = (bundleRequest.downloadHandler as DownloadHandlerAssetBundle).assetBundle;
                        if (bundle != null)
                        {
                            this.bundles.Add(bundle);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError("AssetBundle WEBREQUEST returned with status: " + bundleRequest.responseCode
                            + " Bundle Not loaded, because bundle returned as NULL");
                        }

                    }
                    else
                    {
                        UnityEngine.Debug.LogError("AssetBundle WEBREQUEST returned with status: " + bundleRequest.responseCode
                            + " Bundle Not loaded");

                    }
                }

                // Disposes the request once it has been handled. A bundle already taken from it
                // stays in the bundles list.
                bundleRequest.Dispose();


            }

            SendBundles();
        }

        private void LoadAllAssetBundlesFromFile()
        {

            for (int i = 0; i < bundlePaths.Count; i++)
            {
                // The stripped path is written back into bundlePaths, so the list itself changes.
                // LoadFromFile returns null for a file it cannot load, and that path is skipped
                // without a log.
                if (bundlePaths[i].StartsWith("Assets/"))
                {
                    bundlePaths[i] = bundlePaths[i].Remove(0, "Assets/".Length);
                }

                UnityEngine.AssetBundle bundle = UnityEngine.AssetBundle.LoadFromFile(bundlePaths[i]);
                if (bundle != null)
                {
                    this.bundles.Add(bundle);
                }
            }

            SendBundles();
        }

        private void SendBundles()
        {
            UnityEngine.Debug.Log("Loaded Asset bundles. Count= " + bundles.Count);
            // Replaces the pool's whole array with this controller's bundles.
            caResourcePool.AssetBundles = this.bundles.ToArray();

            this.BundlesAreLoaded = true;
        }

        public void open()
        {
            // The window is shown first. The file load that follows runs to completion inside this
            // call.
            this.view.TopWindow.Show = true;

            // Start loading bundles
            this.LoadAllAssetBundles();

        }

        public void close()
        {
            this.view.TopWindow.Show = false;
        }
    }
}
