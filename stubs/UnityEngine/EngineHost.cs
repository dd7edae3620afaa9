// Stands in for the Unity engine: the frame loop that the start program and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal interface IEngineTick
	{
		void Tick(float deltaTime);
	}

	public static class EngineHost
	{
		public static float FrameStep = 1f / 30f;

		static bool s_QuitRequested;
		internal static bool s_CancelQuit;
		static string s_DataPath;
		static string s_PersistentDataPath;
		static long s_StepIndex;

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<IEngineTick> s_Ticking = new List<IEngineTick>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Queue<AsyncOperation> s_Completions = new Queue<AsyncOperation>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();
		static bool s_GameObjectsDirty;
		static bool s_BehavioursDirty;
		static GameObject s_MouseDownTarget;
		static readonly System.Diagnostics.Stopwatch s_FrameClock = System.Diagnostics.Stopwatch.StartNew();

		sealed class InvokeEntry
		{
			public MonoBehaviour target;
			public string method;
			public float time;
			public float repeat;
		}

		public static bool QuitRequested { get { return s_QuitRequested; } }

		/// <summary>
		/// The editor outside play mode: Application.isPlaying is false (for the editor-only paths).
		/// </summary>
		public static bool EditMode;

		/// <summary>
		/// The project's Script Execution Order: a script type's order (0 when not named); each
		/// event function runs on the lower orders first, then in the order the scripts were added.
		/// </summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		/// <summary>
		/// The addresses Application.OpenURL was asked to open, in order.
		/// </summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>
		/// Unity fixes Application.dataPath itself and gives no setter. Here the UNITY_DATA_PATH
		/// environment variable wins when set. Otherwise the path is an Assets folder under the
		/// current directory, and the setter can replace it.
		/// </summary>
		public static string DataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
					if (!string.IsNullOrEmpty(env))
					{
						s_DataPath = env;
					}
					else
					{
						string candidate = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "002_CyleTia"), "Assets");
						s_DataPath = Directory.Exists(candidate) ? candidate : Path.Combine(Directory.GetCurrentDirectory(), "Assets");
					}
				}
				return s_DataPath;
			}
			set { s_DataPath = value; }
		}

		/// <summary>
		/// Unity derives Application.persistentDataPath from the platform and the company and
		/// product names. Here it is one fixed folder under the system temp path, the same for
		/// every run unless set.
		/// </summary>
		public static string PersistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
				}
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; }
		}

		/// <summary>
		/// The controls the behaviours' OnGUI drew in the last frame, in order.
		/// </summary>
		public static readonly List<GUIControl> GUIControls = new List<GUIControl>();

		public static void SetScreenSize(int width, int height)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
		}

		// ---- input fed by the start program and the tests ----

		public static void SetMousePosition(float x, float y)
		{
			Input.s_MousePosition = new Vector3(x, y, 0f);
		}

		public static void SetMouseButton(int button, bool down)
		{
			Input.SetMouseButton(button, down);
		}

		public static void PressKey(KeyCode key)
		{
			Input.PressKey(key);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		public static void TypeText(string text)
		{
			Input.s_InputString += text;
		}

		// ---- the frame ----

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		public static void Step()
		{
			// A player's frame takes real time, and code that times itself by the clock
			// (DateTime.Now) sees it pass: a frame lasts at least FrameStep.
			int wait = (int)(FrameStep * 1000f) - (int)s_FrameClock.ElapsedMilliseconds;
			if (wait > 0)
			{
				System.Threading.Thread.Sleep(wait);
			}
			s_FrameClock.Reset();
			s_FrameClock.Start();
			s_StepIndex++;
			DrainCompletions();
			MonoBehaviour[] behaviours = s_Behaviours.ToArray();
			if (ExecutionOrder.Count > 0)
			{
				behaviours = behaviours.OrderBy(mb => { int order; return ExecutionOrder.TryGetValue(mb.GetType(), out order) ? order : 0; }).ToArray();
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (IsRunnable(mb) && !mb.m_Started)
				{
					mb.m_Started = true;
					CallMessage(mb, "Start", null, true);
				}
			}
			// FixedUpdate runs exactly once per Step here, whereas Unity runs it zero or more
			// times a frame, as many fixed timesteps as fit into the elapsed time.
			foreach (MonoBehaviour mb in behaviours)
			{
				if (IsRunnable(mb) && mb.m_Started && mb.m_FixedUpdate != null)
				{
					Run(mb.m_FixedUpdate);
				}
			}
			RunCoroutines(2);
			MouseMessages();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (IsRunnable(mb) && mb.m_Started && mb.m_Update != null)
				{
					Run(mb.m_Update);
				}
			}
			RunInvokes();
			RunCoroutines(0);
			foreach (MonoBehaviour mb in behaviours)
			{
				if (IsRunnable(mb) && mb.m_Started && mb.m_LateUpdate != null)
				{
					Run(mb.m_LateUpdate);
				}
			}
			foreach (IEngineTick tick in s_Ticking.ToArray())
			{
				tick.Tick(Time.deltaTime);
			}
			GUIState.BeginFrame();
			// Each behaviour's OnGUI runs once per Step here, whereas Unity calls it several times
			// a frame: for the layout and repaint events and for each input event.
			foreach (MonoBehaviour mb in behaviours)
			{
				if (IsRunnable(mb) && mb.m_Started && mb.m_OnGUI != null)
				{
					GUIState.BeginCall();
					Run(mb.m_OnGUI);
				}
			}
			GUIState.EndFrame();
			RunCoroutines(1);
			ProcessDestroys();
			SceneManagement.SceneManager.ProcessPendingLoad();
			Time.Advance();
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
			{
				if (Object.IsAlive(go) && go.transform.parent == null)
				{
					DestroyNow(go);
				}
			}
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			ExecutionOrder.Clear();
			s_Ticking.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			lock (s_Completions)
			{
				s_Completions.Clear();
			}
			s_MouseDownTarget = null;
			s_QuitRequested = false;
			s_CancelQuit = false;
			EditMode = false;
			OpenedURLs.Clear();
			Time.ResetClock();
			Input.ResetState();
			PlayerPrefs.ClearCache();
			Resources.ClearCache();
			GUIControls.Clear();
			SceneManagement.SceneManager.ResetState();
		}

		internal static void RequestQuit()
		{
			s_CancelQuit = false;
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (Object.IsAlive(mb))
				{
					CallMessage(mb, "OnApplicationQuit", null, false);
				}
			}
			if (!s_CancelQuit)
			{
				s_QuitRequested = true;
			}
		}

		static bool IsRunnable(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_OnEnableCalled;
		}

		static void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// ---- objects and components ----

		internal static void RegisterGameObject(GameObject go)
		{
			s_GameObjects.Add(go);
		}

		internal static void UnregisterGameObject(GameObject go)
		{
			s_GameObjects.Remove(go);
		}

		internal static List<GameObject> LiveGameObjects()
		{
			if (s_GameObjectsDirty)
			{
				s_GameObjects.RemoveAll(g => g.m_Destroyed);
				s_GameObjectsDirty = false;
			}
			return new List<GameObject>(s_GameObjects);
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in LiveGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
					continue;
				}
				foreach (Component c in go.m_Components)
				{
					if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					{
						result.Add(c);
					}
				}
			}
			return result;
		}

		internal static Type FindTypeByName(string name)
		{
			Type found;
			if (s_TypesByName.TryGetValue(name, out found))
			{
				return found;
			}
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try
				{
					types = assembly.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				foreach (Type t in types)
				{
					if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null)
				{
					break;
				}
			}
			s_TypesByName[name] = found;
			return found;
		}

		internal static void AttachComponent(GameObject go, Component c, bool activate)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			IEngineTick tick = c as IEngineTick;
			if (tick != null)
			{
				s_Ticking.Add(tick);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				s_Behaviours.Add(mb);
				if (activate && go.activeInHierarchy)
				{
					Activate(mb);
				}
			}
		}

		static void Activate(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy)
			{
				return;
			}
			if (!mb.m_Awakened)
			{
				mb.m_Awakened = true;
				BindMessages(mb);
				CallMessage(mb, "Awake", null, false);
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_OnEnableCalled = true;
				CallMessage(mb, "OnEnable", null, false);
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.m_OnEnableCalled)
			{
				mb.m_OnEnableCalled = false;
				CallMessage(mb, "OnDisable", null, false);
			}
		}

		static void CollectSubtree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.m_Children.ToArray())
			{
				CollectSubtree(child.gameObject, into);
			}
		}

		internal static void ActivateHierarchy(GameObject root)
		{
			HierarchyActiveChanged(root, true);
		}

		internal static void HierarchyActiveChanged(GameObject root, bool active)
		{
			List<GameObject> all = new List<GameObject>();
			CollectSubtree(root, all);
			foreach (GameObject go in all)
			{
				if (active && !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed)
					{
						continue;
					}
					if (active)
					{
						Activate(mb);
					}
					else
					{
						Deactivate(mb);
						StopCoroutines(mb, null, null, null);
					}
				}
			}
		}

		internal static void BehaviourEnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.gameObject == null)
			{
				return;
			}
			if (mb.m_Enabled)
			{
				Activate(mb);
			}
			else
			{
				Deactivate(mb);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void ProcessDestroys()
		{
			if (s_PendingDestroy.Count == 0)
			{
				return;
			}
			KeyValuePair<Object, float>[] pending = s_PendingDestroy.ToArray();
			s_PendingDestroy.Clear();
			foreach (KeyValuePair<Object, float> entry in pending)
			{
				if (entry.Value <= Time.time + FrameStep * 0.5f)
				{
					DestroyNow(entry.Key);
				}
				else
				{
					s_PendingDestroy.Add(entry);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.IsAlive(obj))
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null)
				{
					Deactivate(mb);
					if (mb.m_Awakened)
					{
						CallMessage(mb, "OnDestroy", null, false);
					}
				}
				if (c.gameObject != null)
				{
					c.gameObject.m_Components.Remove(c);
				}
				ReleaseComponent(c);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			CollectSubtree(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed)
					{
						Deactivate(mb);
					}
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.m_Destroyed && mb.m_Awakened)
					{
						CallMessage(mb, "OnDestroy", null, false);
					}
				}
			}
			go.transform.DetachFromParentForDestroy();
			foreach (GameObject g in all)
			{
				foreach (Component c in g.m_Components)
				{
					ReleaseComponent(c);
				}
				g.m_Destroyed = true;
			}
			s_GameObjectsDirty = true;
		}

		static void ReleaseComponent(Component c)
		{
			c.m_Destroyed = true;
			IEngineTick tick = c as IEngineTick;
			if (tick != null)
			{
				s_Ticking.Remove(tick);
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				StopCoroutines(mb, null, null, null);
				CancelInvokes(mb, null);
				s_BehavioursDirty = true;
			}
			if (s_BehavioursDirty && s_Behaviours.Count > 0)
			{
				s_Behaviours.RemoveAll(b => b.m_Destroyed);
				s_BehavioursDirty = false;
			}
		}

		// ---- messages ----

		internal static MethodInfo FindMessage(Type type, string name, int parameterCount)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Messages.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_Messages[type] = byName;
			}
			string key = name + "/" + parameterCount;
			MethodInfo found;
			if (byName.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && found == null; t = t.BaseType)
			{
				MethodInfo fallback = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					int count = m.GetParameters().Length;
					if (count == parameterCount)
					{
						found = m;
						break;
					}
					if (count <= 1 && fallback == null)
					{
						fallback = m;
					}
				}
				if (found == null)
				{
					found = fallback;
				}
			}
			byName[key] = found;
			return found;
		}

		static void BindMessages(MonoBehaviour mb)
		{
			if (mb.m_MessagesBound)
			{
				return;
			}
			mb.m_MessagesBound = true;
			mb.m_Update = MakeAction(mb, "Update");
			mb.m_LateUpdate = MakeAction(mb, "LateUpdate");
			mb.m_FixedUpdate = MakeAction(mb, "FixedUpdate");
			mb.m_OnGUI = MakeAction(mb, "OnGUI");
		}

		static Action MakeAction(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0)
			{
				return null;
			}
			if (m.ReturnType == typeof(void))
			{
				return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
			}
			return delegate
			{
				try
				{
					m.Invoke(mb, null);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			};
		}

		// Calls a message on one behaviour; returns false when it has no such method.
		internal static bool CallMessage(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, hasValue ? 1 : 0);
			if (m == null)
			{
				return false;
			}
			ParameterInfo[] parameters = m.GetParameters();
			object[] args = null;
			if (parameters.Length == 1)
			{
				args = new object[] { hasValue ? value : (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) };
			}
			try
			{
				object result = m.Invoke(mb, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null && mb.gameObject != null && mb.gameObject.activeInHierarchy)
				{
					StartCoroutine(mb, routine, name);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static bool SendMessageTo(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed)
				{
					received |= CallMessage(mb, name, value, value != null);
				}
			}
			return received;
		}

		static void MouseMessages()
		{
			// Only the left button is watched, and only OnMouseDown, OnMouseUp and
			// OnMouseUpAsButton are sent, after a 3D raycast from Camera.main. Unity also sends
			// OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDrag, and also hits 2D colliders.
			bool down = Input.GetMouseButtonDown(0);
			bool up = Input.GetMouseButtonUp(0);
			if (!down && !up)
			{
				return;
			}
			Camera cam = Camera.main;
			GameObject hit = null;
			if (cam != null)
			{
				RaycastHit info;
				if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out info))
				{
					hit = info.collider.gameObject;
				}
			}
			if (down)
			{
				s_MouseDownTarget = hit;
				if (hit != null)
				{
					hit.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
				}
			}
			if (up && Object.IsAlive(s_MouseDownTarget))
			{
				GameObject target = s_MouseDownTarget;
				s_MouseDownTarget = null;
				target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				if (hit == target)
				{
					target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy || owner.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				if (c.m_Stack.Count == 0)
				{
					Finish(c);
					return;
				}
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.m_Done)
				{
					return;
				}
				if (!moved)
				{
					c.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction))
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				c.m_WaitFrame = (int)s_StepIndex;
				WaitForSeconds seconds = y as WaitForSeconds;
				if (seconds != null)
				{
					c.m_ResumeTime = Time.time + seconds.m_Seconds;
				}
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		// phase 0: after Update, 1: end of frame, 2: fixed update
		static void RunCoroutines(int phase)
		{
			if (s_Coroutines.Count == 0)
			{
				return;
			}
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (!c.m_Done && IsReady(c, phase))
				{
					Advance(c);
				}
			}
		}

		static bool IsReady(Coroutine c, int phase)
		{
			object y = c.m_Wait;
			if (y is WaitForEndOfFrame)
			{
				return phase == 1;
			}
			if (y is WaitForFixedUpdate)
			{
				return phase == 2 && s_StepIndex > c.m_WaitFrame;
			}
			if (phase != 0)
			{
				return false;
			}
			Coroutine child = y as Coroutine;
			if (child != null)
			{
				return child.m_Done;
			}
			if (s_StepIndex <= c.m_WaitFrame)
			{
				return false;
			}
			if (y is WaitForSeconds)
			{
				return Time.time >= c.m_ResumeTime - 1E-05f;
			}
			CustomYieldInstruction custom = y as CustomYieldInstruction;
			if (custom != null)
			{
				try
				{
					return !custom.keepWaiting;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					return true;
				}
			}
			AsyncOperation op = y as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			return true;
		}

		internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine, Coroutine coroutine, string methodName)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Owner != (object)owner)
				{
					continue;
				}
				if ((routine != null && c.m_Routine != routine) || (coroutine != null && c != coroutine) || (methodName != null && c.m_MethodName != methodName))
				{
					continue;
				}
				Finish(c);
			}
		}

		internal static void QueueCompletion(AsyncOperation op)
		{
			lock (s_Completions)
			{
				s_Completions.Enqueue(op);
			}
		}

		static void DrainCompletions()
		{
			while (true)
			{
				AsyncOperation op;
				lock (s_Completions)
				{
					if (s_Completions.Count == 0)
					{
						return;
					}
					op = s_Completions.Dequeue();
				}
				try
				{
					op.FireCompletedOnMainThread();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
		{
			InvokeEntry e = new InvokeEntry();
			e.target = target;
			e.method = method;
			e.time = Time.time + delay;
			e.repeat = repeat;
			s_Invokes.Add(e);
		}

		internal static void CancelInvokes(MonoBehaviour target, string method)
		{
			s_Invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return s_Invokes.Exists(e => e.target == (object)target && (method == null || e.method == method));
		}

		static void RunInvokes()
		{
			if (s_Invokes.Count == 0)
			{
				return;
			}
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (!s_Invokes.Contains(e))
				{
					continue;
				}
				if (e.target.m_Destroyed)
				{
					s_Invokes.Remove(e);
					continue;
				}
				if (Time.time + 1E-05f < e.time)
				{
					continue;
				}
				if (e.repeat > 0f)
				{
					e.time += e.repeat;
				}
				else
				{
					s_Invokes.Remove(e);
				}
				if (!CallMessage(e.target, e.method, null, false))
				{
					Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
				}
			}
		}
	}
}
