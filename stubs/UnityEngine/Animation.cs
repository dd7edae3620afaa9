// Stands in for the Unity engine: animation components keep state names and time; nothing moves.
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
		public bool legacy { get; set; } = true;
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) { }
		public void AddEvent(AnimationEvent evt) { }
	}

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public float floatParameter;
		public int intParameter;
		public string stringParameter = "";
		public Object objectReferenceParameter;
	}

	public sealed class AnimationState
	{
		internal Animation m_Owner;
		internal bool m_Playing;

		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public int layer { get; set; }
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
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	public sealed class Animation : Behaviour, IEnumerable, IEngineTick
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }

		public AnimationState this[string name]
		{
			get { return GetState(name); }
		}

		AnimationState GetState(string name)
		{
			foreach (AnimationState s in m_States)
			{
				if (s.name == name)
				{
					return s;
				}
			}
			if (clip != null && clip.name == name)
			{
				AddClip(clip, name);
				return GetState(name);
			}
			return null;
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = GetState(name);
			return s != null ? s.clip : null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			AnimationState s = new AnimationState();
			s.m_Owner = this;
			s.name = newName;
			s.clip = clip;
			s.wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
			m_States.Add(s);
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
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
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = GetState(animation);
			if (s == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState other in m_States)
			{
				if (other != s && (mode == PlayMode.StopAll || other.layer == s.layer))
				{
					other.m_Playing = false;
					other.enabled = false;
				}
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

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(animation, mode);
		}

		public AnimationState PlayQueued(string animation)
		{
			Play(animation);
			return GetState(animation);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue)
		{
			return PlayQueued(animation);
		}

		public void Blend(string animation)
		{
		}

		public void Blend(string animation, float targetWeight)
		{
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

		public void Rewind()
		{
			foreach (AnimationState s in m_States)
			{
				s.time = 0f;
			}
		}

		public void Rewind(string name)
		{
			AnimationState s = GetState(name);
			if (s != null)
			{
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
			foreach (AnimationState s in m_States)
			{
				if (!s.m_Playing)
				{
					continue;
				}
				s.time += deltaTime * s.speed;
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

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal int m_FullPath;
		internal int m_ShortName;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal float m_Speed;
		internal bool m_Loop;

		public int fullPathHash { get { return m_FullPath; } }
		public int shortNameHash { get { return m_ShortName; } }
		public int nameHash { get { return m_FullPath; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }
		public bool loop { get { return m_Loop; } }

		public bool IsName(string name)
		{
			int hash = Animator.StringToHash(name);
			return hash == m_FullPath || hash == m_ShortName;
		}
	}

	public sealed class Animator : Behaviour, IEngineTick
	{
		readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
		readonly Dictionary<int, bool> m_Triggers = new Dictionary<int, bool>();
		int m_State;
		float m_StateTime;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }
		public AnimatorUpdateMode updateMode { get; set; }
		public int layerCount { get { return 1; } }
		public bool isInitialized { get { return true; } }

		public static int StringToHash(string name)
		{
			// FNV-1a: stable across runs.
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

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			Play(StringToHash(stateName), layer, normalizedTime);
		}

		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }

		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_State = stateNameHash;
			m_StateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength;
		}

		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }
		public void CrossFade(int stateNameHash, float transitionDuration) { Play(stateNameHash); }
		public void CrossFadeInFixedTime(string stateName, float transitionDuration) { Play(stateName); }

		float StateLength
		{
			get
			{
				if (runtimeAnimatorController != null)
				{
					foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					{
						if (c != null && StringToHash(c.name) == m_State)
						{
							return c.length;
						}
					}
				}
				return 1f;
			}
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_FullPath = m_State;
			info.m_ShortName = m_State;
			info.m_Length = StateLength;
			info.m_NormalizedTime = info.m_Length > 0f ? m_StateTime / info.m_Length : 0f;
			info.m_Speed = speed;
			return info;
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo();
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public bool HasState(int layerIndex, int stateID)
		{
			return true;
		}

		T Get<T>(int id)
		{
			object v;
			return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
		}

		public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { m_Parameters[id] = value; }
		public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Parameters[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Parameters[id] = value; }
		public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetTrigger(string name) { m_Triggers[StringToHash(name)] = true; }
		public void SetTrigger(int id) { m_Triggers[id] = true; }
		public void ResetTrigger(string name) { m_Triggers.Remove(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Triggers.Remove(id); }
		public bool GetTrigger(string name) { return m_Triggers.ContainsKey(StringToHash(name)); }

		public void Rebind()
		{
			m_StateTime = 0f;
		}

		public void Update(float deltaTime)
		{
			m_StateTime += deltaTime * speed;
		}

		void IEngineTick.Tick(float deltaTime)
		{
			if (enabled && gameObject != null && gameObject.activeInHierarchy)
			{
				m_StateTime += deltaTime * speed;
			}
		}
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0,
		CullUpdateTransforms = 1,
		CullCompletely = 2
	}

	public enum AnimatorUpdateMode
	{
		Normal = 0,
		AnimatePhysics = 1,
		UnscaledTime = 2
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
			inTangent = 0f;
			outTangent = 0f;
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

		public WrapMode preWrapMode { get; set; }
		public WrapMode postWrapMode { get; set; }

		public AnimationCurve()
		{
		}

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
			return AddKey(new Keyframe(time, value));
		}

		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time)
			{
				i++;
			}
			if (i < m_Keys.Count && m_Keys[i].time == key.time)
			{
				return -1;
			}
			m_Keys.Insert(i, key);
			return i;
		}

		public int MoveKey(int index, Keyframe key)
		{
			m_Keys.RemoveAt(index);
			return AddKey(key);
		}

		public void RemoveKey(int index)
		{
			m_Keys.RemoveAt(index);
		}

		public void SmoothTangents(int index, float weight)
		{
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
		{
			return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
		}

		// Cubic Hermite between neighbouring keys (infinite tangents step), clamped outside the keys.
		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0)
			{
				return 0f;
			}
			Keyframe first = m_Keys[0];
			Keyframe last = m_Keys[n - 1];
			if (n == 1)
			{
				return first.value;
			}
			float span = last.time - first.time;
			if (span > 0f)
			{
				if (time > last.time && (postWrapMode == WrapMode.Loop || postWrapMode == WrapMode.PingPong))
				{
					time = Wrap(time, first.time, span, postWrapMode);
				}
				else if (time < first.time && (preWrapMode == WrapMode.Loop || preWrapMode == WrapMode.PingPong))
				{
					time = Wrap(time, first.time, span, preWrapMode);
				}
			}
			if (time <= first.time)
			{
				return first.value;
			}
			if (time >= last.time)
			{
				return last.value;
			}
			int i = 0;
			while (i < n - 2 && time > m_Keys[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = m_Keys[i];
			Keyframe k1 = m_Keys[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			float local = time - start;
			if (mode == WrapMode.PingPong)
			{
				return start + Mathf.PingPong(local, span);
			}
			return start + Mathf.Repeat(local, span);
		}
	}
}
