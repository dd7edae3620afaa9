// Stands in for the outside tweening library DOTween (DG.Tweening): only the members the project calls.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		private static DOTweenComponent runner;

		/// <summary>Tweens a float from the getter's value to endValue over duration seconds.</summary>
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			Tweener t = new Tweener();
			float from = 0f;
			t.duration = duration;
			t.begin = () => { from = getter(); };
			t.apply = (p) => { setter(Mathf.LerpUnclamped(from, endValue, p)); };
			add(t);
			return t;
		}

		/// <summary>Kills every tween of the target (callbacks are not called); returns how many.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			for (int i = tweens.Count - 1; i >= 0; i--)
			{
				Tween t = tweens[i];
				if (t.target != null && t.target.Equals(targetOrId) && !t.killed)
				{
					if (complete)
					{
						t.step(float.MaxValue);
					}
					t.killed = true;
					tweens.RemoveAt(i);
					count++;
				}
			}
			return count;
		}

		internal static void add(Tween t)
		{
			tweens.Add(t);
			if (runner == null)
			{
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenComponent>();
			}
		}

		/// <summary>Steps all tweens by dt seconds (called each engine frame).</summary>
		internal static void update(float dt)
		{
			Tween[] running = tweens.ToArray();
			for (int i = 0; i < running.Length; i++)
			{
				if (!running[i].step(dt))
				{
					tweens.Remove(running[i]);
				}
			}
		}
	}

	/// <summary>The hidden object whose Update moves the tweens over the engine frames.</summary>
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.update(Time.deltaTime);
		}
	}
}
