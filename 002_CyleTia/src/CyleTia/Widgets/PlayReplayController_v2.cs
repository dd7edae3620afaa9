/*
 * Connects a PlayReplayWidget_v2's play, replay, next, previous and reset buttons to
 * PlayerController_v2's clip-stepping methods, in addition to the condition bindings the base
 * constructor makes. Play and replay act as one toggle: play shows and replay is hidden at first,
 * pressing play swaps them, and reset swaps them back. Dispose removes the base bindings and every
 * button handler added here.
 */
using Castle;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Drives a PlayReplayWidget_v2's buttons: play plays the current clip and swaps itself for
	/// replay, replay plays the current clip again, next and previous step through the clips,
	/// reset goes back to the first clip and shows play again.
	/// </summary>
	public class PlayReplayController_v2 : PlayerController_v2
	{
		private PlayReplayWidget_v2 widget;

		public PlayReplayController_v2(PlayReplayWidget_v2 widget) : base(widget)
		{
			this.widget = widget;
			if (widget.PlayButton != null)
			{
				widget.PlayButton.Show = true;
				widget.PlayButton.onReleaseDelegate += onPlay;
			}
			if (widget.ReplayButton != null)
			{
				widget.ReplayButton.Show = false;
				widget.ReplayButton.onReleaseDelegate += onReplay;
			}
			if (widget.NextButton != null)
			{
				widget.NextButton.onReleaseDelegate += onNext;
			}
			if (widget.PrevButton != null)
			{
				widget.PrevButton.onReleaseDelegate += onPrev;
			}
			if (widget.ResetButton != null)
			{
				widget.ResetButton.onReleaseDelegate += onReset;
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			if (widget.PlayButton != null)
			{
				widget.PlayButton.onReleaseDelegate -= onPlay;
			}
			if (widget.ReplayButton != null)
			{
				widget.ReplayButton.onReleaseDelegate -= onReplay;
			}
			if (widget.NextButton != null)
			{
				widget.NextButton.onReleaseDelegate -= onNext;
			}
			if (widget.PrevButton != null)
			{
				widget.PrevButton.onReleaseDelegate -= onPrev;
			}
			if (widget.ResetButton != null)
			{
				widget.ResetButton.onReleaseDelegate -= onReset;
			}
		}

		private void onPlay(cuiWindow sender)
		{
			playCurrent();
			// The swap needs both buttons; without a replay button, play stays visible and replays
			// on each press.
			if (widget.PlayButton != null && widget.ReplayButton != null)
			{
				widget.PlayButton.Show = false;
				widget.ReplayButton.Show = true;
			}
		}

		private void onReplay(cuiWindow sender)
		{
			playCurrent();
		}

		private void onNext(cuiWindow sender)
		{
			next();
		}

		private void onPrev(cuiWindow sender)
		{
			prev();
		}

		private void onReset(cuiWindow sender)
		{
			// Reset only moves back to the first clip without playing it, so play is shown again.
			reset();
			if (widget.PlayButton != null && widget.ReplayButton != null)
			{
				widget.PlayButton.Show = true;
				widget.ReplayButton.Show = false;
			}
		}
	}
}
