/*
 * Drives keyframes from the window update loop. The constructor re-arms each keyframe and hooks
 * the top window's update, each keyframe's end and the animation's stop, and Dispose undoes each
 * hook.
 */
using System;
using Castle;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Runs a keyframed player's keyframes: each frame update while the animation plays, a
	/// keyframe whose ProgressValue it has reached starts once; a Freeze keyframe pauses the
	/// animation until the keyframe ends. Stopping the animation re-arms every keyframe.
	/// </summary>
	public class PlayerFramesController : IDisposable
	{
		private iPlayerWidgetWithKeyframes widget;
		/// <summary>
		/// Kept so Dispose detaches from the same window it attached to, even if the widget's
		/// TopWindow changes later.
		/// </summary>
		private cuiWindow updateWindow;

		public PlayerFramesController(iPlayerWidgetWithKeyframes widget)
		{
			this.widget = widget;
			for (int i = 0; i < widget.KeyFrames.Count; i++)
			{
				// Reset before subscribing so flags left by an earlier controller don't stop
				// keyframes from firing.
				widget.KeyFrames[i].reset();
				widget.KeyFrames[i].OnEnd += onKeyFrameEnd;
			}
			if (widget.AnimatedController != null)
			{
				widget.AnimatedController.OnStop += onAnimationStop;
			}
			updateWindow = widget.TopWindow;
			if (updateWindow != null)
			{
				updateWindow.OnUpdateEvent += onUpdate;
			}
		}

		public void Dispose()
		{
			for (int i = 0; i < widget.KeyFrames.Count; i++)
			{
				widget.KeyFrames[i].OnEnd -= onKeyFrameEnd;
				widget.KeyFrames[i].reset();
			}
			if (widget.AnimatedController != null)
			{
				widget.AnimatedController.OnStop -= onAnimationStop;
			}
			if (updateWindow != null)
			{
				updateWindow.OnUpdateEvent -= onUpdate;
				updateWindow = null;
			}
		}

		private void onUpdate()
		{
			AnimationController animation = widget.AnimatedController;
			if (animation == null || animation.State != cuiAnimatedTexturedWindow.AnimationState.PLAYING)
			{
				return;
			}
			for (int i = 0; i < widget.KeyFrames.Count; i++)
			{
				PlayerKeyFrame frame = widget.KeyFrames[i];
				// Every unfired keyframe at or behind the current progress starts, so several can
				// start in one update. For example, with frames at 0.2 and 0.3 and progress
				// jumping from 0.1 to 0.35, both start together.
				if (!frame.Fired && animation.Progress >= frame.ProgressValue)
				{
					if (frame.Action == PlayerKeyFrame.PlayerKeyFrameAction.Freeze)
					{
						// Paused before the keyframe starts so it runs on a frozen animation;
						// onKeyFrameEnd plays the animation again.
						animation.pause(widget.AnimationName);
					}
					frame.start();
				}
			}
		}

		private void onKeyFrameEnd(PlayerKeyFrame frame)
		{
			if (frame.Action == PlayerKeyFrame.PlayerKeyFrameAction.Freeze && widget.AnimatedController != null)
			{
				widget.AnimatedController.play(widget.AnimationName);
			}
		}

		private void onAnimationStop(AnimationController sender, string animationName)
		{
			for (int i = 0; i < widget.KeyFrames.Count; i++)
			{
				widget.KeyFrames[i].reset();
			}
		}
	}
}
