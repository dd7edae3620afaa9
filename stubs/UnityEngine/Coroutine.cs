// Stands in for the Unity engine: only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal object m_Wait;
		internal int m_WaitFrame;
		internal float m_ResumeTime;

		internal Coroutine()
		{
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float m_WaitUntil;

		public WaitForSecondsRealtime(float time)
		{
			m_WaitUntil = Time.realtimeSinceStartup + time;
		}

		public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_WaitUntil; } }
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		Func<bool> m_Predicate;

		public WaitUntil(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting { get { return !m_Predicate(); } }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		Func<bool> m_Predicate;

		public WaitWhile(Func<bool> predicate)
		{
			m_Predicate = predicate;
		}

		public override bool keepWaiting { get { return m_Predicate(); } }
	}

	public class AsyncOperation : YieldInstruction
	{
		volatile bool m_IsDone;
		float m_Progress;
		Action<AsyncOperation> m_Completed;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : m_Progress; } }
		/// <summary>
		/// In Unity, setting allowSceneActivation to false holds a scene load at progress 0.9 with
		/// isDone false until it is set back; this class only stores the flag and never reads it.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
		public int priority { get; set; }

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (m_IsDone)
				{
					value(this);
				}
				else
				{
					m_Completed += value;
				}
			}
			remove { m_Completed -= value; }
		}

		internal void SetProgress(float p)
		{
			m_Progress = p;
		}

		// Called on the main thread (EngineHost polls background operations each frame).
		internal void Complete()
		{
			if (m_IsDone)
			{
				return;
			}
			m_IsDone = true;
			Action<AsyncOperation> handler = m_Completed;
			m_Completed = null;
			if (handler != null)
			{
				handler(this);
			}
		}

		internal void MarkDoneFromWorker()
		{
			m_IsDone = true;
			EngineHost.QueueCompletion(this);
		}

		internal void FireCompletedOnMainThread()
		{
			Action<AsyncOperation> handler = m_Completed;
			m_Completed = null;
			if (handler != null)
			{
				handler(this);
			}
		}
	}
}
