/*
 * Three small contracts: a clock alarm with a time and a trigger event, a button-release submit
 * handler, and a controller started on a widget.
 */
using UnityEngine;
using Generics = Castle.Generics;
using Castle.Serialization;
using Castle.Layouts;
using Castle;

namespace CyleTia.Widgets
{
    public interface iClockAlarm
    {
        Clock24TimeStamp alarmTime { get; set; }
		Generics.ObservableEvent OnAlarmTrigger { get; set; }
    }
	
	public interface ISubmitableWidget
	{
		void HandleonReleaseDelegate(cuiButton sender);
	}
	
	public interface iWidgetController
	{
		void start(Widget widget);
	}
}
