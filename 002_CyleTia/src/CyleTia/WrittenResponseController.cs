/*
 * Drives a free-text response widget: typing toggles the submit button and sends the text as a
 * metric about every twenty changes when the connection queue is short, and submitting records a
 * revision and sends the metric, ending the widget only in single-submit mode. The v2 widget gets
 * extra handling, storing revisions in its module data and taking the metric from there. Dispose
 * detaches both handlers.
 */
using System;
using Castle;
using CyleTia.Widgets;

namespace CyleTia
{
	public class WrittenResponseController: IDisposable
	{
		iWrittenResponseWidget widget;
		int changeCount = 0;
		
		public WrittenResponseController(iWrittenResponseWidget widget)
		{
			this.widget = widget;
			this.widget.OnSubmit += HandleOnSubmit;
			this.widget.OnText += HandleOnText;
		}
		
		public void Dispose()
		{
			widget.OnSubmit -= HandleOnSubmit;
			widget.OnText -= HandleOnText;
		}
		
		private void HandleOnSubmit(iWrittenResponseWidget sender)
		{
			if(widget is CyleTia.Widgets.WrittenResponseWidget_v2)
			{
				if((widget as CyleTia.Widgets.WrittenResponseWidget_v2).moduleData != null)
				{
					CyleTia.Widgets.WrittenResponseWidget_v2 wrWidget = widget as CyleTia.Widgets.WrittenResponseWidget_v2;
					// The index is taken before the add, so it points at the revision being
					// appended.
					wrWidget.ModuleDataRevisionIndex = wrWidget.moduleData.Revisions.Count;
					wrWidget.moduleData.Revisions.Add(widget.data.MetricValue);
				}
			}
			
			if(sender.mode == WrittenResponseWidget.Mode.SingleSubmit)
			{
				sender.LockAnswer = true;
				sender.ShowSubmitButton = false;
				sendMetricEvent();
				sender.setDone();
			}
			else if(sender.mode == WrittenResponseWidget.Mode.SubmitAndRevise)
			{
				// Submit-and-revise keeps the answer editable and does not call setDone, so each
				// submit adds a revision and sends a metric.
				sender.LockAnswer = false;
				sendMetricEvent();
			}
			
		}
		private void HandleOnText(iWrittenResponseWidget sender)
		{
			// Six or more characters enable submit; the exact type test skips subclasses of the v2
			// widget, and OnAnswered fires only on the change that first shows the button.
			if (widget.textArea.Text.Value.Length > 5 && !widget.LockAnswer)
			{
				if(widget.GetType() == typeof(Widgets.WrittenResponseWidget_v2) && !widget.ShowSubmitButton)
				{
					((Widgets.WrittenResponseWidget_v2)widget).OnAnswered.fire((Widgets.WrittenResponseWidget_v2)widget);
				}
				
				widget.ShowSubmitButton = true;
			}
			else
			{
				widget.ShowSubmitButton = false;
			}
			
			changeCount++;
			
			// After 21 changes, and only while fewer than two packets are queued, the text is sent
			// and the count restarts; otherwise counting goes on and the next change tries again.
			if (changeCount > 20 && CyviNia.inst != null && CyviNia.inst.sable != null && CyviNia.inst.sable.castleConnection != null && CyviNia.inst.sable.castleConnection.PacketQueueLength < 2)
			{
				changeCount = 0;
				sendMetricEvent();
			}
		}
		
		protected void sendMetricEvent()
		{
			// A v2 widget with module data sends moduleData.sendMetricValue(); every other case
			// sends data.MetricValue.
			if(widget is CyleTia.Widgets.WrittenResponseWidget_v2)
			{
				if(((widget as CyleTia.Widgets.WrittenResponseWidget_v2).moduleData != null))
				{
					cmManager.get().addEvent(widget.data.RubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, widget.Name, (widget as CyleTia.Widgets.WrittenResponseWidget_v2).moduleData.sendMetricValue());
				}
				else
				{
					cmManager.get().addEvent(widget.data.RubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, widget.Name, widget.data.MetricValue);
				}
			}
			else
			{
				cmManager.get().addEvent(widget.data.RubricID, cmEvent.EventClass.USER_ACTION, cmEvent.EventPriority.HIGH, cmEvent.EventInstance.INSTANCE, widget.Name, widget.data.MetricValue);
			}
		}
	}
}
