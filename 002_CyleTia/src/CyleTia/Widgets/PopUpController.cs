/*
 * Shows and hides a pop-up widget in answer to observable events resolved from its paths when the
 * controller is made; paths that resolve to null are skipped. Show and hide events are gathered
 * into sets until the widget's fire type is met, the dismiss event hides directly, and one
 * observed event toggles the pop-up. Showing and hiding go through timers, each of which restarts
 * on a new request.
 */
using System;
using System.Collections.Generic;
using Castle.Generics;
using Castle.Utilities;

namespace CyleTia.Widgets
{
	/// <summary>
	/// Shows and hides a PopUpWidget from the events its paths name: the show events (all of
	/// them, or any one, by ShowEventFireType) show it after Timer_BlockForSec; the hide events
	/// and the dismiss event hide it after Hide_BlockForSec (the dismiss event only while it shows
	/// when DismissOnlyIfVisible). Dispose detaches it.
	/// </summary>
	public class PopUpController : IDisposable
	{
		private PopUpWidget widget;
		private List<ObservableEventBase> showEvents = new List<ObservableEventBase>();
		private List<ObservableEventBase> hideEvents = new List<ObservableEventBase>();
		/// <summary>
		/// These are sets, so an event that fires twice before the others counts once toward an AND
		/// condition.
		/// </summary>
		private HashSet<ObservableEventBase> firedShowEvents = new HashSet<ObservableEventBase>();
		private HashSet<ObservableEventBase> firedHideEvents = new HashSet<ObservableEventBase>();
		private ObservableEventBase dismissEvent;
		private ObservableEventBase observedEvent;
		private SimpleMainThreadTimer showTimer;
		private SimpleMainThreadTimer hideTimer;

		public PopUpController(PopUpWidget widget)
		{
			this.widget = widget;
			for (int i = 0; i < widget.ShowEventPaths.Count; i++)
			{
				ObservableEventBase ev = widget.ShowEventPaths[i].resolve(widget.ObservableEventPathResolverDel);
				if (ev != null)
				{
					ev.onFire += onShowEvent;
					showEvents.Add(ev);
				}
			}
			for (int i = 0; i < widget.HideEventPaths.Count; i++)
			{
				ObservableEventBase ev = widget.HideEventPaths[i].resolve(widget.ObservableEventPathResolverDel);
				if (ev != null)
				{
					ev.onFire += onHideEvent;
					hideEvents.Add(ev);
				}
			}
			if (widget.DismissEventPath != null)
			{
				dismissEvent = widget.DismissEventPath.resolve(widget.ObservableEventPathResolverDel);
				if (dismissEvent != null)
				{
					dismissEvent.onFire += onDismissEvent;
				}
			}
			if (!string.IsNullOrEmpty(widget.ObservedEventPath))
			{
				observedEvent = widget.ObservableEventPathResolverDel(widget.ObservedEventPath);
				if (observedEvent != null)
				{
					observedEvent.onFire += onObservedEvent;
				}
			}
		}

		public void Dispose()
		{
			foreach (ObservableEventBase ev in showEvents)
			{
				ev.onFire -= onShowEvent;
			}
			foreach (ObservableEventBase ev in hideEvents)
			{
				ev.onFire -= onHideEvent;
			}
			if (dismissEvent != null)
			{
				dismissEvent.onFire -= onDismissEvent;
			}
			if (observedEvent != null)
			{
				observedEvent.onFire -= onObservedEvent;
			}
			// Pending timers are stopped so a disposed controller can't show or hide the widget
			// later.
			stopTimer(ref showTimer);
			stopTimer(ref hideTimer);
		}

		private static bool conditionMet(PopUpWidget.EventFireType type, HashSet<ObservableEventBase> fired, List<ObservableEventBase> all)
		{
			// OR is met by any one fired event; otherwise every event must have fired. For
			// example, with AND and three show events A, B and C, firing A, A, B leaves two in the
			// set and nothing happens; firing C then makes three and the pop-up shows.
			return type == PopUpWidget.EventFireType.OR ? fired.Count > 0 : fired.Count >= all.Count;
		}

		private void onShowEvent(ObservableEventBase sender)
		{
			firedShowEvents.Add(sender);
			if (conditionMet(widget.ShowEventFireType, firedShowEvents, showEvents))
			{
				// Cleared on success so the next show needs a fresh round of events.
				firedShowEvents.Clear();
				show();
			}
		}

		private void onHideEvent(ObservableEventBase sender)
		{
			firedHideEvents.Add(sender);
			if (conditionMet(widget.HideEventFireType, firedHideEvents, hideEvents))
			{
				firedHideEvents.Clear();
				hide();
			}
		}

		private void onDismissEvent(ObservableEventBase sender)
		{
			if (widget.DismissOnlyIfVisible && !widget.isShowing)
			{
				return;
			}
			hide();
		}

		/// <summary>
		/// The single observed event toggles the pop-up.
		/// </summary>
		private void onObservedEvent(ObservableEventBase sender)
		{
			if (widget.isShowing)
			{
				hide();
			}
			else
			{
				show();
			}
		}

		private void show()
		{
			// A pending show timer is stopped first, so a second request before the delay ends
			// starts the delay over from that request instead of adding another timer.
			stopTimer(ref showTimer);
			if (widget.Timer_BlockForSec > 0)
			{
				showTimer = new SimpleMainThreadTimer(widget.Timer_BlockForSec, widget.Show);
				showTimer.start();
			}
			else
			{
				widget.Show();
			}
		}

		private void hide()
		{
			stopTimer(ref hideTimer);
			if (widget.Hide_BlockForSec > 0)
			{
				hideTimer = new SimpleMainThreadTimer(widget.Hide_BlockForSec, widget.Hide);
				hideTimer.start();
			}
			else
			{
				widget.Hide();
			}
		}

		/// <summary>
		/// Passed by ref so the caller's field is set to null along with stopping the timer.
		/// </summary>
		private static void stopTimer(ref SimpleMainThreadTimer timer)
		{
			if (timer != null)
			{
				timer.stop();
				timer = null;
			}
		}
	}
}
