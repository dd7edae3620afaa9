// Stands in for the Unity engine: assets read from every Resources folder under Application.dataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static string s_IndexedRoot;
		static Dictionary<string, List<string>> s_Index;
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".conf" };
		static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" };
		static readonly string[] s_AudioExtensions = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		static readonly string[] s_FontExtensions = { ".ttf", ".otf", ".fontsettings" };

		// Relative path without extension (lower case, '/' separated) -> files, over every Resources folder.
		static Dictionary<string, List<string>> Index
		{
			get
			{
				string root = Application.dataPath;
				if (s_Index == null || s_IndexedRoot != root)
				{
					s_IndexedRoot = root;
					s_Index = new Dictionary<string, List<string>>();
					s_Cache.Clear();
					if (Directory.Exists(root))
					{
						foreach (string dir in Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories))
						{
							foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
							{
								if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
								{
									continue;
								}
								string rel = file.Substring(dir.Length + 1).Replace('\\', '/');
								string ext = Path.GetExtension(rel);
								string key = rel.Substring(0, rel.Length - ext.Length).ToLowerInvariant();
								List<string> list;
								if (!s_Index.TryGetValue(key, out list))
								{
									list = new List<string>();
									s_Index[key] = list;
								}
								list.Add(file);
							}
						}
					}
				}
				return s_Index;
			}
		}

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant();
		}

		static bool HasExtension(string file, string[] extensions)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			return Array.IndexOf(extensions, ext) >= 0;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			List<string> files;
			if (!Index.TryGetValue(Normalize(path), out files))
			{
				return null;
			}
			foreach (string file in files)
			{
				Object asset = LoadFile(file, systemTypeInstance);
				if (asset != null)
				{
					return asset;
				}
			}
			return null;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				result[i] = (T)all[i];
			}
			return result;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string prefix = Normalize(path);
			List<Object> result = new List<Object>();
			foreach (KeyValuePair<string, List<string>> entry in Index)
			{
				if (prefix.Length > 0 && entry.Key != prefix && !entry.Key.StartsWith(prefix + "/"))
				{
					continue;
				}
				foreach (string file in entry.Value)
				{
					Object asset = LoadFile(file, systemTypeInstance);
					if (asset != null)
					{
						result.Add(asset);
					}
				}
			}
			return result.ToArray();
		}

		static Object LoadFile(string file, Type type)
		{
			string cacheKey = file + "|" + type.FullName;
			Object cached;
			if (s_Cache.TryGetValue(cacheKey, out cached) && Object.IsAlive(cached))
			{
				return cached;
			}
			Object asset = CreateAsset(file, type);
			if (asset != null)
			{
				asset.name = Path.GetFileNameWithoutExtension(file);
				s_Cache[cacheKey] = asset;
			}
			return asset;
		}

		static Object CreateAsset(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (HasExtension(file, s_TextExtensions) && type.IsAssignableFrom(typeof(TextAsset)))
			{
				return new TextAsset(File.ReadAllBytes(file));
			}
			if (HasExtension(file, s_ImageExtensions))
			{
				if (type.IsAssignableFrom(typeof(Texture2D)))
				{
					Texture2D texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					return texture;
				}
				if (type == typeof(Sprite))
				{
					Texture2D texture = new Texture2D(2, 2);
					texture.LoadImage(File.ReadAllBytes(file));
					return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				}
			}
			if (HasExtension(file, s_AudioExtensions) && type.IsAssignableFrom(typeof(AudioClip)))
			{
				return new AudioClip();
			}
			if (HasExtension(file, s_FontExtensions) && type.IsAssignableFrom(typeof(Font)))
			{
				return new Font(Path.GetFileNameWithoutExtension(file));
			}
			if (ext == ".prefab" && type.IsAssignableFrom(typeof(GameObject)))
			{
				// A prefab is an asset, not an object of the scene; Instantiate puts its copies there.
				GameObject prefab = new GameObject(Path.GetFileNameWithoutExtension(file));
				EngineHost.UnregisterGameObject(prefab);
				// A placeholder prefab may name the legacy Animation clips it carries, one a line:
				// "Animation CLIPNAME LENGTHSECONDS", and a line "Animator" gives it an Animator.
				foreach (string line in File.ReadAllLines(file))
				{
					string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
					if (words.Length == 1 && words[0] == "Animator" && prefab.GetComponent<Animator>() == null)
					{
						prefab.AddComponent<Animator>();
					}
					if (words.Length == 3 && words[0] == "Animation")
					{
						Animation animation = prefab.GetComponent<Animation>() ?? prefab.AddComponent<Animation>();
						AnimationClip clip = new AnimationClip();
						clip.name = words[1];
						clip.length = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
						animation.AddClip(clip, clip.name);
					}
				}
				return prefab;
			}
			if (ext == ".mat" && type.IsAssignableFrom(typeof(Material)))
			{
				return new Material(Shader.Find("Standard"));
			}
			if (ext == ".shader" && type.IsAssignableFrom(typeof(Shader)))
			{
				return Shader.Find(Path.GetFileNameWithoutExtension(file));
			}
			return null;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			if ((object)assetToUnload == null)
			{
				return;
			}
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> entry in s_Cache)
			{
				if (ReferenceEquals(entry.Value, assetToUnload))
				{
					keys.Add(entry.Key);
				}
			}
			foreach (string key in keys)
			{
				s_Cache.Remove(key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> result = EngineHost.FindObjects(type, true);
			foreach (Object asset in s_Cache.Values)
			{
				if (type.IsInstanceOfType(asset) && !result.Contains(asset))
				{
					result.Add(asset);
				}
			}
			return result.ToArray();
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			Object[] all = FindObjectsOfTypeAll(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++)
			{
				result[i] = (T)all[i];
			}
			return result;
		}

		internal static void ClearCache()
		{
			s_Cache.Clear();
			s_Index = null;
			s_IndexedRoot = null;
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text
		{
			get
			{
				int offset = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, offset, m_Bytes.Length - offset);
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
