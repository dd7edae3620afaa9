/*
 * Turns a player widget's play, pause and stop conditions into calls on its animation controller
 * for the widget's AnimationName, then raises the matching widget event. The constructor
 * subscribes and Dispose unsubscribes, each only for conditions that are not null, so a controller
 * should be disposed before another is made for the same widget.
 */
using System;
using Castle;
using Castle.Generics;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Binds a player widget's play, pause and stop conditions to its animation controller and
	/// fires the widget's OnPlay, OnPause and OnStop. Dispose detaches it.
	/// </summary>
	public class PlayerController : IDisposable
	{
		private iPlayerWidget_v1 playerWidget;

		public PlayerController(iPlayerWidget_v1 widget)
		{
			playerWidget = widget;
			if (playerWidget.PlayCondition != null)
			{
				playerWidget.PlayCondition.Event += onPlayCondition;
			}
			if (playerWidget.PauseCondition != null)
			{
				playerWidget.PauseCondition.Event += onPauseCondition;
			}
			if (playerWidget.StopCondition != null)
			{
				playerWidget.StopCondition.Event += onStopCondition;
			}
		}

		public virtual void Dispose()
		{
			if (playerWidget.PlayCondition != null)
			{
				playerWidget.PlayCondition.Event -= onPlayCondition;
			}
			if (playerWidget.PauseCondition != null)
			{
				playerWidget.PauseCondition.Event -= onPauseCondition;
			}
			if (playerWidget.StopCondition != null)
			{
				playerWidget.StopCondition.Event -= onStopCondition;
			}
		}

		private void onPlayCondition(ConditionalEvent sender)
		{
			// The widget event still fires when there is no animation controller, so listeners
			// hear of play even without an animation; pause and stop below follow the same rule.
			if (playerWidget.AnimatedController != null)
			{
				playerWidget.AnimatedController.play(playerWidget.AnimationName);
			}
			playerWidget.OnPlay.fire(playerWidget);
		}

		private void onPauseCondition(ConditionalEvent sender)
		{
			if (playerWidget.AnimatedController != null)
			{
				playerWidget.AnimatedController.pause(playerWidget.AnimationName);
			}
			playerWidget.OnPause.fire(playerWidget);
		}

		private void onStopCondition(ConditionalEvent sender)
		{
			if (playerWidget.AnimatedController != null)
			{
				playerWidget.AnimatedController.stop(playerWidget.AnimationName);
			}
			playerWidget.OnStop.fire(playerWidget);
		}
	}
}
