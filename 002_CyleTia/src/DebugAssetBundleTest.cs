/*
 * On Start, loads each path in AssetBundlePaths from disk as given and installs the bundles that
 * loaded as caResourcePool.AssetBundles, replacing the previous array. Paths that fail to load are
 * dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle;

public class DebugAssetBundleTest : MonoBehaviour {

    public List<string> AssetBundlePaths = new List<string>();



	// Use this for initialization
	void Start () {
        List<AssetBundle> bundles = new List<AssetBundle>();
        for (int i = 0; i < AssetBundlePaths.Count; ++i)
        {
            AssetBundle ab = AssetBundle.LoadFromFile(AssetBundlePaths[i]);
            if (ab != null)
                bundles.Add(ab);
        }
        Debug.Log("Loaded Asset bundles. Count= " + bundles.Count);

        caResourcePool.AssetBundles = bundles.ToArray();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
