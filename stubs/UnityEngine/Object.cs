// Stands in for the Unity engine: only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID = 1;

		int m_InstanceID;
		string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_DontDestroyOnLoad;

		public HideFlags hideFlags;

		public Object()
		{
			m_InstanceID = s_NextInstanceID++;
		}

		public string name
		{
			get { return GetObjectName(); }
			set { SetObjectName(value); }
		}

		internal virtual string GetObjectName()
		{
			return m_Name;
		}

		internal virtual void SetObjectName(string value)
		{
			m_Name = value ?? "";
		}

		public int GetInstanceID()
		{
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return m_InstanceID;
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		internal static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = IsAlive(x);
			bool yAlive = IsAlive(y);
			if (!xAlive && !yAlive)
			{
				return (object)x == null || (object)y == null || ReferenceEquals(x, y);
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		internal Object ShallowCopy()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = s_NextInstanceID++;
			copy.m_Destroyed = false;
			copy.m_DontDestroyOnLoad = false;
			return copy;
		}

		internal virtual void OnCloned()
		{
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Transform parent)
		{
			return Instantiate(original, parent, false);
		}

		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
		{
			Object clone = Clone(original, null, false, Vector3.zero, Quaternion.identity);
			Transform t = TransformOf(clone);
			if (t != null && parent != null)
			{
				t.SetParent(parent, instantiateInWorldSpace);
			}
			return clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, null, true, position, rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Clone(original, parent, true, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, parent, false);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation, parent);
		}

		static Transform TransformOf(Object o)
		{
			GameObject go = o as GameObject;
			if (go != null)
			{
				return go.transform;
			}
			Component c = o as Component;
			return c != null ? c.transform : null;
		}

		static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
		{
			if (!IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null)
			{
				sourceGo = sourceComponent.gameObject;
			}
			if (sourceGo == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				copy.OnCloned();
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> created = new List<GameObject>();
			GameObject root = CloneGameObject(sourceGo, map, created);
			root.name = sourceGo.name + "(Clone)";
			foreach (Object clone in map.Values)
			{
				Component c = clone as Component;
				if (c != null && !(c is Transform))
				{
					RemapFields(c, map);
				}
			}
			if (parent != null)
			{
				root.transform.SetParent(parent, false);
			}
			if (placed)
			{
				root.transform.position = position;
				root.transform.rotation = rotation;
			}
			else if (parent == null)
			{
				root.transform.localPosition = sourceGo.transform.position;
				root.transform.localRotation = sourceGo.transform.rotation;
			}
			root.m_ActiveSelf = sourceGo.m_ActiveSelf;
			if (root.activeInHierarchy)
			{
				EngineHost.ActivateHierarchy(root);
			}
			if (sourceComponent != null)
			{
				return map[sourceComponent];
			}
			return root;
		}

		static GameObject CloneGameObject(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
		{
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = false;
			go.tag = source.tag;
			go.layer = source.layer;
			created.Add(go);
			map[source] = go;
			Transform st = source.transform;
			Transform dt = go.transform;
			map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in source.m_Components.ToArray())
			{
				if (c is Transform || !IsAlive(c))
				{
					continue;
				}
				// ShallowCopy copies every field, including private and non-serialized ones.
				// Reference fields such as a List of ints end up shared with the original. Unity's
				// Instantiate copies only serialized data, so unserialized fields keep their
				// initial values and serialized collections get their own copies.
				Component copy = (Component)c.ShallowCopy();
				copy.OnCloned();
				map[c] = copy;
				EngineHost.AttachComponent(go, copy, false);
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject childSource = st.GetChild(i).gameObject;
				GameObject child = CloneGameObject(childSource, map, created);
				child.transform.SetParent(dt, false);
				child.m_ActiveSelf = childSource.m_ActiveSelf;
			}
			return go;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					Object o = value as Object;
					Object mapped;
					if (o != null && map.TryGetValue(o, out mapped))
					{
						f.SetValue(c, mapped);
						continue;
					}
					Array array = value as Array;
					if (array != null && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array copy = (Array)array.Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							Object e = copy.GetValue(i) as Object;
							if (e != null && map.TryGetValue(e, out mapped))
							{
								copy.SetValue(mapped, i);
							}
						}
						f.SetValue(c, copy);
						continue;
					}
					IList list = value as IList;
					if (list != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
						&& typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
					{
						IList copy = (IList)Activator.CreateInstance(f.FieldType);
						foreach (object item in list)
						{
							Object e = item as Object;
							copy.Add(e != null && map.TryGetValue(e, out mapped) ? mapped : item);
						}
						f.SetValue(c, copy);
					}
				}
			}
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			// The allowDestroyingAssets flag is ignored here. In Unity, destroying an asset
			// without this flag is refused with an error.
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (!IsAlive(target))
			{
				return;
			}
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null)
			{
				go = c.gameObject;
			}
			if (go != null)
			{
				// For a child object, this stub marks the root of its hierarchy. Unity applies
				// DontDestroyOnLoad only to root GameObjects and warns about any others.
				go.transform.root.gameObject.m_DontDestroyOnLoad = true;
			}
			target.m_DontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.FindObjects(type, false).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = EngineHost.FindObjects(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}
	}
}
