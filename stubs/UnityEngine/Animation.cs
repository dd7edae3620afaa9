// Stands in for the Unity engine: animation components keep state names and time and call their clips' events; nothing moves.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public WrapMode wrapMode { get; set; }

		List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set { m_Events = new List<AnimationEvent>(value); }
		}

		public void AddEvent(AnimationEvent evt)
		{
			m_Events.Add(evt);
		}
	}

	/// <summary>
	/// A clip's call, by name, to the components of the animated object when the clip's time
	/// passes its time (with the string or int parameter when the method takes one).
	/// </summary>
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
		public string stringParameter { get; set; }

		internal void Fire(GameObject go)
		{
			if (!EngineHost.SendMessageTo(go, functionName, null))
			{
				EngineHost.SendMessageTo(go, functionName, stringParameter != null ? (object)stringParameter : intParameter);
			}
		}
	}

	public sealed class AnimationState
	{
		internal bool m_Playing;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public sealed class Animation : Behaviour, IEnumerable, IEngineTick
	{
		List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		// A copy made by Instantiate keeps states of its own.
		internal override void OnCloned()
		{
			List<AnimationState> states = m_States;
			m_States = new List<AnimationState>();
			foreach (AnimationState s in states)
			{
				AddClip(s.clip, s.name);
			}
		}

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		AnimationState GetState(string name)
		{
			AnimationState found = m_States.Find(s => s.name == name);
			if (found == null && clip != null && clip.name == name)
			{
				AddClip(clip, name);
				found = m_States.Find(s => s.name == name);
			}
			return found;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = GetState(name);
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.name == newName);
			AnimationState state = new AnimationState();
			state.name = newName;
			state.clip = clip;
			state.wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
			m_States.Add(state);
		}

		public bool isPlaying
		{
			get { return m_States.Exists(s => s.m_Playing); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = GetState(name);
			return s != null && s.m_Playing;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = GetState(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState other in m_States)
			{
				other.m_Playing = false;
				other.enabled = false;
			}
			s.time = 0f;
			s.m_Playing = true;
			s.enabled = true;
			return true;
		}

		public void CrossFade(string animation)
		{
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(animation);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.m_Playing = false;
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = GetState(name);
			if (s != null)
			{
				s.m_Playing = false;
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Sample()
		{
		}

		public IEnumerator GetEnumerator()
		{
			if (clip != null)
			{
				GetState(clip.name);
			}
			return m_States.ToArray().GetEnumerator();
		}

		void IEngineTick.Tick(float deltaTime)
		{
			if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Playing)
				{
					continue;
				}
				float before = s.time;
				s.time += deltaTime * s.speed;
				if (s.clip != null)
				{
					foreach (AnimationEvent e in s.clip.events)
					{
						if (e.time >= before && (e.time < s.time || s.time >= s.length && e.time <= s.length))
						{
							e.Fire(gameObject);
						}
					}
				}
				WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				if (s.time >= s.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
				{
					s.time = s.length;
					s.m_Playing = false;
					s.enabled = false;
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_NormalizedTime;

		public int fullPathHash { get { return m_Hash; } }
		public int nameHash { get { return m_Hash; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return 1f; } }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == m_Hash;
		}
	}

	// State lengths are taken as one second: normalizedTime is the time in the state.
	public sealed class Animator : Behaviour, IEngineTick
	{
		readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		int m_State;
		float m_StateTime;

		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			unchecked
			{
				int hash = (int)2166136261;
				foreach (char c in name ?? "")
				{
					hash = (hash ^ c) * 16777619;
				}
				return hash;
			}
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_State = stateNameHash;
			m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
		}

		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Hash = m_State;
			info.m_NormalizedTime = m_StateTime;
			return info;
		}

		T Get<T>(int id)
		{
			object v;
			return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public void SetTrigger(string name) { m_Triggers.Add(StringToHash(name)); }
		public void ResetTrigger(string name) { m_Triggers.Remove(StringToHash(name)); }

		void IEngineTick.Tick(float deltaTime)
		{
			if (enabled && gameObject != null && gameObject.activeInHierarchy)
			{
				m_StateTime += deltaTime * speed;
			}
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_Keys.Count; } }

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value)
		{
			int i = m_Keys.FindIndex(k => k.time >= time);
			if (i >= 0 && m_Keys[i].time == time)
			{
				return -1;
			}
			i = i < 0 ? m_Keys.Count : i;
			m_Keys.Insert(i, new Keyframe(time, value));
			return i;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		// Cubic Hermite between neighbouring keys (an infinite tangent steps), clamped outside the keys.
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0)
			{
				return 0f;
			}
			if (time <= m_Keys[0].time)
			{
				return m_Keys[0].value;
			}
			if (time >= m_Keys[n - 1].time)
			{
				return m_Keys[n - 1].value;
			}
			int i = 0;
			while (i < n - 2 && time > m_Keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return dt <= 0f ? k1.value : k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * dt * k0.outTangent
				+ (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
		}
	}
}
