// Stands in for the outside tweening library DOTween (DG.Tweening): only the members the project calls.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>Moves the transform's position to endValue over duration seconds.</summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Tweener t = new Tweener();
			Vector3 from = Vector3.zero;
			t.target = target;
			t.duration = duration;
			t.begin = () => { from = target.position; };
			t.apply = (p) =>
			{
				if (target != null)
				{
					target.position = Vector3.LerpUnclamped(from, endValue, p);
				}
			};
			DOTween.add(t);
			return t;
		}

		/// <summary>Turns the transform to the euler angles endValue over duration seconds.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
		{
			Tweener t = new Tweener();
			Quaternion from = Quaternion.identity;
			Quaternion to = Quaternion.Euler(endValue);
			t.target = target;
			t.duration = duration;
			t.begin = () => { from = target.rotation; };
			t.apply = (p) =>
			{
				if (target != null)
				{
					target.rotation = Quaternion.Slerp(from, to, p);
				}
			};
			DOTween.add(t);
			return t;
		}
	}
}
