using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The DG.Tweening stand-in moves its targets over the engine's frames.</summary>
	public class TweeningStandInTests
	{
		public TweeningStandInTests()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void DOMoveReachesTheEndAfterItsDuration()
		{
			Transform t = new GameObject("camera").transform;
			t.position = Vector3.zero;
			ShortcutExtensions.DOMove(t, new Vector3(10f, 0f, 0f), 1f);

			EngineHost.Step(2);
			Assert.True(t.position.x > 0f && t.position.x < 10f);

			EngineHost.Step((int)(2f / Time.deltaTime));
			Assert.Equal(10f, t.position.x, 3);
		}

		[Fact]
		public void ToCallsOnCompleteOnceAndKillStopsATween()
		{
			float value = 0f;
			int done = 0;
			TweenSettingsExtensions.OnComplete(DOTween.To(() => value, x => value = x, 4f, 0.5f), () => done++);
			EngineHost.Step((int)(1f / Time.deltaTime));
			Assert.Equal(4f, value, 3);
			Assert.Equal(1, done);

			Transform t = new GameObject("other").transform;
			ShortcutExtensions.DOMove(t, new Vector3(5f, 0f, 0f), 1f);
			EngineHost.Step(1);
			DOTween.Kill(t);
			Vector3 stopped = t.position;
			EngineHost.Step(10);
			Assert.Equal(stopped, t.position);
		}
	}
}
