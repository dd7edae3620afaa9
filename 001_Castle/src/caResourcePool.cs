using System;
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// What a window does with a pooled resource when it lets it go.
	/// </summary>
	public enum caResourcePoolSetting
	{
		SHARE_IN_POOL,
		DESTROY_WITH_WINDOW
	}

	/// <summary>
	/// Shares loaded assets by path. A path may be a Resources path ("Folder/name") or a path
	/// through a Resources folder with its extension ("Project/Resources/Folder/name.xml"); both
	/// name the same asset. Asset bundles given to AssetBundles are asked first.
	/// </summary>
	public static class caResourcePool
	{
		private class Entry
		{
			public UnityEngine.Object asset;
			public int count;
		}

		private static Dictionary<string, Entry> pool = new Dictionary<string, Entry>();

		public static AssetBundle[] AssetBundles { get; set; }

		/// <summary>
		/// The key under which Resources knows a path: after the last "Resources/", without
		/// the extension.
		/// </summary>
		public static string toResourcePath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return string.Empty;
			path = path.Replace('\\', '/');
			int resourcesStart = ("/" + path).LastIndexOf("/Resources/", StringComparison.Ordinal);
			if (resourcesStart >= 0)
				path = path.Substring(resourcesStart + "Resources/".Length);
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/'))
				path = path.Substring(0, dot);
			return path;
		}

		/// <summary>
		/// Gives the asset at path, loading it on first use; null when there is none.
		/// </summary>
		/// <param name="logMissing">log an error when the asset is not found</param>
		/// <param name="share">keep the asset in the pool for the next caller</param>
		public static T withdraw<T>(string path, bool logMissing = true, bool share = true) where T : UnityEngine.Object
		{
			return withdraw(path, typeof(T), logMissing, share) as T;
		}

		public static UnityEngine.Object withdraw(string path, Type type = null, bool logMissing = true, bool share = true)
		{
			if (type == null)
				type = typeof(UnityEngine.Object);
			string key = toResourcePath(path);
			if (key == string.Empty)
				return null;
			Entry entry;
			if (pool.TryGetValue(key, out entry) && entry.asset != null && type.IsInstanceOfType(entry.asset))
			{
				entry.count++;
				return entry.asset;
			}
			UnityEngine.Object asset = null;
			if (AssetBundles != null)
			{
				foreach (AssetBundle bundle in AssetBundles)
				{
					if (bundle != null && (asset = bundle.LoadAsset(System.IO.Path.GetFileName(key), type)) != null)
						break;
				}
			}
			if (asset == null)
				asset = Resources.Load(key, type);
			if (asset == null)
			{
				if (logMissing)
					Debug.LogError("caResourcePool: no resource at " + path);
				return null;
			}
			if (share)
				pool[key] = new Entry { asset = asset, count = 1 };
			return asset;
		}

		/// <summary>
		/// Hands an asset back: the caller's reference is cleared, and the pool forgets the
		/// asset when nobody holds it any more.
		/// </summary>
		public static void deposit<T>(ref T asset) where T : UnityEngine.Object
		{
			if (asset == null)
				return;
			foreach (KeyValuePair<string, Entry> pair in pool)
			{
				if (pair.Value.asset == asset)
				{
					if (--pair.Value.count <= 0)
						pool.Remove(pair.Key);
					break;
				}
			}
			asset = null;
		}

		/// <summary>
		/// Puts an asset that was made at run time into the pool under path.
		/// </summary>
		public static void contribute(string path, UnityEngine.Object asset)
		{
			string key = toResourcePath(path);
			Entry entry;
			if (pool.TryGetValue(key, out entry))
				entry.asset = asset;
			else
				pool[key] = new Entry { asset = asset, count = 0 };
		}

		public static void unloadUnused()
		{
			List<string> unused = new List<string>();
			foreach (KeyValuePair<string, Entry> pair in pool)
				if (pair.Value.count <= 0 || pair.Value.asset == null)
					unused.Add(pair.Key);
			foreach (string key in unused)
				pool.Remove(key);
			Resources.UnloadUnusedAssets();
		}
	}
}
