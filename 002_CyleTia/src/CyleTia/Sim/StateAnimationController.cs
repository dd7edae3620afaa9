using System.Collections;
using UnityEngine;
using Castle;
using Castle.Generics;
using Castle.Utilities;
using AnimationState = Castle.cuiAnimatedTexturedWindow.AnimationState;

namespace CyleTia.Sim
{
	/// <summary>
	/// Plays one SimState's animation: the clip named StateAnimation of the scene's legacy
	/// Animation, from StartFrame to EndFrame (the whole clip when EndFrame is not after
	/// StartFrame) at AnimationSpeed. At the end it loops (Loop) or stops and reports
	/// OnAnimationComplete with the state's name.
	/// </summary>
	public class StateAnimationController
	{
		public delegate void AnimationCompleteDelegate(string animationStateName);

		/// <summary>The played animation ended (not fired on loops or on stop).</summary>
		public event AnimationCompleteDelegate OnAnimationComplete;

		/// <summary>Fired each time a looping animation starts over.</summary>
		public ObservableEvent onAnimationLoopDelegate = new ObservableEvent();

		/// <summary>Fired with the clip's name and the new state (the sender is left null).</summary>
		public ObservableEvent<AnimationController, string, AnimationState> OnAnimationStateChange = new ObservableEvent<AnimationController, string, AnimationState>();

		public bool AutoPlay;
		public bool PlayAll;
		public bool Loop;
		public bool playOnStart { get { return AutoPlay; } }
		public bool loopAnimation { get { return Loop; } }

		private SimState simState;
		private Animation animation;
		private string clipName;
		private float startTime;
		private float endTime;
		private float speed;
		private AnimationState state = AnimationState.STOPPED;
		private int run;  // bumped to end the watching coroutine of an earlier play

		public StateAnimationController(SimState simState, Animation animation)
		{
			this.simState = simState;
			this.animation = animation;
			clipName = simState.StateAnimation;
			Loop = simState.Loop;
			AutoPlay = simState.PlayOnStart;
			speed = simState.AnimationSpeed;
			UnityEngine.AnimationState s = animation[clipName];
			float frameRate = (s != null && s.clip != null && s.clip.frameRate > 0f) ? s.clip.frameRate : 30f;
			float length = s != null ? s.length : 0f;
			startTime = simState.StartFrame / frameRate;
			endTime = simState.EndFrame > simState.StartFrame ? simState.EndFrame / frameRate : length;
			if (simState.loadFirstFrame && s != null)
			{
				animation.Play(clipName);
				s.time = startTime;
				s.speed = 0f;
			}
			if (AutoPlay)
			{
				play();
			}
		}

		public AnimationState State
		{
			get { return state; }
		}

		/// <summary>Share of the played range done, 0 to 1.</summary>
		public float Progress
		{
			get
			{
				UnityEngine.AnimationState s = animation != null ? animation[clipName] : null;
				if (s == null || endTime <= startTime)
				{
					return 0f;
				}
				return Mathf.Clamp01((s.time - startTime) / (endTime - startTime));
			}
		}

		/// <summary>Plays from the start, or on from where pause left it.</summary>
		public void play()
		{
			UnityEngine.AnimationState s = animation != null ? animation[clipName] : null;
			if (s == null)
			{
				return;
			}
			float from = state == AnimationState.PAUSED ? s.time : startTime;
			animation.Play(clipName);
			s.time = from;
			s.speed = speed;
			setState(AnimationState.PLAYING);
			run++;
			CoroutineManager.get().startCoroutine(watch, run);
		}

		/// <summary>Holds the animation where it is.</summary>
		public void pause()
		{
			UnityEngine.AnimationState s = animation != null ? animation[clipName] : null;
			if (s != null)
			{
				s.speed = 0f;
			}
			run++;
			setState(AnimationState.PAUSED);
		}

		/// <summary>Goes back to the first frame and stops.</summary>
		public void stop()
		{
			UnityEngine.AnimationState s = animation != null ? animation[clipName] : null;
			if (s != null)
			{
				s.time = startTime;
				s.speed = 0f;
			}
			run++;
			setState(AnimationState.STOPPED);
		}

		/// <summary>Stops at once, without rewinding and without events.</summary>
		public void stopNow()
		{
			run++;
			if (animation != null)
			{
				animation.Stop();
			}
			state = AnimationState.STOPPED;
		}

		private void setState(AnimationState newState)
		{
			state = newState;
			OnAnimationStateChange.fire(null, clipName, newState);
		}

		private IEnumerator watch(CoroutineAgentInterface sender, object param)
		{
			int myRun = (int)param;
			while (myRun == run)
			{
				UnityEngine.AnimationState s = animation != null ? animation[clipName] : null;
				if (s == null)
				{
					yield break;
				}
				if (s.time >= endTime)
				{
					if (Loop)
					{
						s.time = startTime;
						onAnimationLoopDelegate.fire();
					}
					else
					{
						s.time = endTime;
						s.speed = 0f;
						run++;
						setState(AnimationState.STOPPED);
						if (OnAnimationComplete != null)
						{
							OnAnimationComplete(simState.Name);
						}
						yield break;
					}
				}
				yield return null;
			}
		}
	}
}
