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
		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		static Scene s_Active;
		static Scene? s_Pending;
		static LoadSceneMode s_PendingMode;
		static AsyncOperation s_PendingOperation;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;

		public static int sceneCount { get { return s_Active.isLoaded ? 1 : 0; } }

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
			if (!Queue(sceneName, mode))
			{
				return null;
			}
			s_PendingOperation = new AsyncOperation();
			return s_PendingOperation;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= s_Scenes.Count)
			{
				return null;
			}
			return LoadSceneAsync(s_Scenes[sceneBuildIndex].Key);
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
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

		static bool Queue(string sceneName, LoadSceneMode mode)
		{
			int index = IndexOf(sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered (SceneManager.RegisterScene)");
				return false;
			}
			Scene scene = new Scene();
			scene.m_Name = sceneName;
			scene.m_BuildIndex = index;
			s_Pending = scene;
			s_PendingMode = mode;
			return true;
		}

		// Called by EngineHost at the end of a frame.
		internal static void ProcessPendingLoad()
		{
			if (s_Pending == null)
			{
				return;
			}
			Scene scene = s_Pending.Value;
			LoadSceneMode mode = s_PendingMode;
			AsyncOperation op = s_PendingOperation;
			s_Pending = null;
			s_PendingOperation = null;
			if (mode == LoadSceneMode.Single)
			{
				Scene old = s_Active;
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
				s_Active = scene;
				Time.s_LevelLoadTime = Time.s_Time;
			}
			s_Scenes[scene.buildIndex].Value();
			if (sceneLoaded != null)
			{
				sceneLoaded(scene, mode);
			}
			if (op != null)
			{
				op.Complete();
			}
		}

		internal static void ResetState()
		{
			s_Active = new Scene();
			s_Pending = null;
			s_PendingOperation = null;
		}
	}
}
