// Stands in for the Unity engine: only the members the project calls.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awakened;
		internal bool m_Started;
		internal bool m_OnEnableCalled;
		internal bool m_MessagesBound;
		internal Action m_Update;
		internal Action m_LateUpdate;
		internal Action m_FixedUpdate;
		internal Action m_OnGUI;

		public bool useGUILayout = true;

		internal override void OnCloned()
		{
			m_Awakened = false;
			m_Started = false;
			m_OnEnableCalled = false;
			m_MessagesBound = false;
			m_Update = null;
			m_LateUpdate = null;
			m_FixedUpdate = null;
			m_OnGUI = null;
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			return EngineHost.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = EngineHost.FindMessage(GetType(), methodName, value != null ? 1 : 0);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
			IEnumerator routine = method.Invoke(this, args) as IEnumerator;
			if (routine == null)
			{
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineHost.StopCoroutines(this, routine, null, null);
		}

		public void StopCoroutine(Coroutine routine)
		{
			EngineHost.StopCoroutines(this, null, routine, null);
		}

		public void StopCoroutine(string methodName)
		{
			EngineHost.StopCoroutines(this, null, null, methodName);
		}

		public void StopAllCoroutines()
		{
			EngineHost.StopCoroutines(this, null, null, null);
		}

		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineHost.CancelInvokes(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineHost.CancelInvokes(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineHost.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineHost.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
