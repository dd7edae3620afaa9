using System;
using Castle.Generics;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Binds a PlayerWidget_v2's next, previous and reset conditions to its clip list: next and
	/// previous step CurrentAnimation and play that clip, reset goes back to the first clip.
	/// (Play is bound by the widget itself.) Dispose detaches it.
	/// </summary>
	public class PlayerController_v2 : IDisposable
	{
		protected PlayerWidget_v2 playerWidget;

		public PlayerController_v2(PlayerWidget_v2 widget)
		{
			playerWidget = widget;
			if (playerWidget.NextCondition != null)
			{
				playerWidget.NextCondition.Event += onNextCondition;
			}
			if (playerWidget.PrevCondition != null)
			{
				playerWidget.PrevCondition.Event += onPrevCondition;
			}
			if (playerWidget.ResetCondition != null)
			{
				playerWidget.ResetCondition.Event += onResetCondition;
			}
		}

		public virtual void Dispose()
		{
			if (playerWidget.NextCondition != null)
			{
				playerWidget.NextCondition.Event -= onNextCondition;
			}
			if (playerWidget.PrevCondition != null)
			{
				playerWidget.PrevCondition.Event -= onPrevCondition;
			}
			if (playerWidget.ResetCondition != null)
			{
				playerWidget.ResetCondition.Event -= onResetCondition;
			}
		}

		/// <summary>
		/// Plays the current clip from its start.
		/// </summary>
		protected void playCurrent()
		{
			if (playerWidget.AnimatedController != null)
			{
				playerWidget.AnimatedController.play(playerWidget.CurrentAnimationName ?? string.Empty);
			}
		}

		/// <summary>
		/// Moves to the next clip (when there is one) and plays it.
		/// </summary>
		protected void next()
		{
			if (playerWidget.CurrentAnimation + 1 < playerWidget.AnimationNames.Count)
			{
				playerWidget.CurrentAnimation = playerWidget.CurrentAnimation + 1;
				playCurrent();
			}
		}

		protected void prev()
		{
			if (playerWidget.CurrentAnimation > 0)
			{
				playerWidget.CurrentAnimation = playerWidget.CurrentAnimation - 1;
				playCurrent();
			}
		}

		protected void reset()
		{
			playerWidget.CurrentAnimation = 0;
		}

		private void onNextCondition(ConditionalEvent sender)
		{
			next();
		}

		private void onPrevCondition(ConditionalEvent sender)
		{
			prev();
		}

		private void onResetCondition(ConditionalEvent sender)
		{
			reset();
		}
	}
}
