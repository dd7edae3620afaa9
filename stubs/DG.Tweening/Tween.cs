// Stands in for the outside tweening library DOTween (DG.Tweening): only the members the project calls.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	namespace Core
	{
		public delegate T DOGetter<out T>();
		public delegate void DOSetter<in T>(T pNewValue);
	}

	/// <summary>
	/// One running tween: each engine frame it moves its value from the start towards the end
	/// over the duration (linear), then calls its OnComplete callback once.
	/// </summary>
	public class Tween
	{
		internal object target;
		internal float duration;
		internal float elapsed;
		internal bool started;
		internal bool killed;
		internal TweenCallback onComplete;
		internal Action<float> apply;   // set the value at t in [0,1]
		internal Action begin;          // read the start value on the first frame

		public bool IsActive() { return !killed; }

		/// <summary>Advances by dt seconds; returns false once done or killed.</summary>
		internal bool step(float dt)
		{
			if (killed)
			{
				return false;
			}
			if (!started)
			{
				started = true;
				if (begin != null)
				{
					begin();
				}
			}
			elapsed += dt;
			float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
			apply(t);
			if (t >= 1f)
			{
				killed = true;
				if (onComplete != null)
				{
					onComplete();
				}
				return false;
			}
			return true;
		}
	}

	public class Tweener : Tween
	{
	}
}
