// Stands in for the Unity engine: scenes are code that the start program registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_Name;
		internal int m_BuildIndex;

		public string name { get { return m_Name ?? ""; } }
		public int buildIndex { get { return m_BuildIndex; } }
		public bool isLoaded { get { return m_Name != null; } }
		public bool IsValid() { return m_Name != null; }
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public static class SceneManager
	{
		// A load or an unload asked for, done at the end of the frame in the order asked.
		class Pending
		{
			public Scene scene;
			public LoadSceneMode mode;
			public bool unload;
			public AsyncOperation operation;
		}

		// An additive scene and the root objects its builder made.
		class Loaded
		{
			public Scene scene;
			public List<GameObject> roots;
		}

		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		static Scene s_Active;
		static readonly List<Pending> s_Pending = new List<Pending>();
		static readonly List<Loaded> s_Additive = new List<Loaded>();

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		public static int sceneCount { get { return (s_Active.isLoaded ? 1 : 0) + s_Additive.Count; } }

		public static void RegisterScene(string name, Action build)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
			{
				if (s_Scenes[i].Key == name)
				{
					s_Scenes[i] = new KeyValuePair<string, Action>(name, build);
					return;
				}
			}
			s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		/// <summary>
		/// A loaded scene (the active one or an additive one) by name; not valid when none is.
		/// </summary>
		public static Scene GetSceneByName(string name)
		{
			if (s_Active.isLoaded && s_Active.name == name)
			{
				return s_Active;
			}
			Loaded loaded = s_Additive.Find(l => l.scene.name == name);
			return loaded != null ? loaded.scene : new Scene();
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Scenes.Count)
			{
				Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered");
				return;
			}
			LoadScene(s_Scenes[sceneBuildIndex].Key, mode);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Queue(sceneName, mode);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Pending pending = Queue(sceneName, mode);
			if (pending == null)
			{
				return null;
			}
			pending.operation = new AsyncOperation();
			return pending.operation;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Scenes.Count)
			{
				return null;
			}
			return LoadSceneAsync(s_Scenes[sceneBuildIndex].Key);
		}

		/// <summary>
		/// Unloads an additive scene at the end of the frame: its objects are destroyed and
		/// sceneUnloaded fires. Null when no scene of that name is loaded or loading.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			if (!s_Additive.Exists(l => l.scene.name == sceneName) && !s_Pending.Exists(p => !p.unload && p.scene.name == sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be unloaded because it is not loaded");
				return null;
			}
			Pending pending = new Pending();
			pending.scene.m_Name = sceneName;
			pending.unload = true;
			pending.operation = new AsyncOperation();
			s_Pending.Add(pending);
			return pending.operation;
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			return UnloadSceneAsync(scene.name);
		}

		static int IndexOf(string name)
		{
			for (int i = 0; i < s_Scenes.Count; i++)
			{
				if (s_Scenes[i].Key == name)
				{
					return i;
				}
			}
			return -1;
		}

		static Pending Queue(string sceneName, LoadSceneMode mode)
		{
			int index = IndexOf(sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered (SceneManager.RegisterScene)");
				return null;
			}
			Pending pending = new Pending();
			pending.scene.m_Name = sceneName;
			pending.scene.m_BuildIndex = index;
			pending.mode = mode;
			s_Pending.Add(pending);
			return pending;
		}

		// Called by EngineHost at the end of a frame: every load and unload asked for, in turn.
		internal static void ProcessPendingLoad()
		{
			while (s_Pending.Count > 0)
			{
				Pending pending = s_Pending[0];
				s_Pending.RemoveAt(0);
				if (pending.unload)
				{
					Unload(pending.scene.name);
				}
				else
				{
					Load(pending.scene, pending.mode);
				}
				if (pending.operation != null)
				{
					pending.operation.Complete();
				}
			}
		}

		static void Load(Scene scene, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				Scene old = s_Active;
				List<Loaded> additive = new List<Loaded>(s_Additive);
				s_Additive.Clear();
				foreach (GameObject go in EngineHost.LiveGameObjects())
				{
					if (Object.IsAlive(go) && go.transform.parent == null && !go.m_DontDestroyOnLoad)
					{
						Object.DestroyImmediate(go);
					}
				}
				if (old.isLoaded && sceneUnloaded != null)
				{
					sceneUnloaded(old);
				}
				foreach (Loaded loaded in additive)
				{
					if (sceneUnloaded != null)
					{
						sceneUnloaded(loaded.scene);
					}
				}
				s_Active = scene;
				Time.s_LevelLoadTime = Time.s_Time;
				s_Scenes[scene.buildIndex].Value();
			}
			else
			{
				HashSet<GameObject> before = new HashSet<GameObject>(EngineHost.LiveGameObjects());
				s_Scenes[scene.buildIndex].Value();
				Loaded loaded = new Loaded();
				loaded.scene = scene;
				loaded.roots = EngineHost.LiveGameObjects().FindAll(go => !before.Contains(go) && go.transform.parent == null);
				s_Additive.Add(loaded);
			}
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, mode);
			}
		}

		static void Unload(string sceneName)
		{
			Loaded loaded = s_Additive.Find(l => l.scene.name == sceneName);
			if (loaded == null)
			{
				return;
			}
			s_Additive.Remove(loaded);
			foreach (GameObject go in loaded.roots)
			{
				if (Object.IsAlive(go))
				{
					Object.DestroyImmediate(go);
				}
			}
			if (sceneUnloaded != null)
			{
				sceneUnloaded(loaded.scene);
			}
		}

		internal static void ResetState()
		{
			s_Active = new Scene();
			s_Pending.Clear();
			s_Additive.Clear();
		}
	}
}
