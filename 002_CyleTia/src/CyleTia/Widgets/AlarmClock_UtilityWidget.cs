/*
 * Extends the stepping clock with an alarm: after each one-second step, it fires OnAlarmTrigger
 * when the time value equals alarmTime. Because the clock wraps at 24 hours, the match recurs once
 * per simulated day.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle.Utilities;
using Castle.Layouts;
using Castle.Generics;
using CyleTia;

namespace CyleTia.Widgets {
[XmlType("AlarmClock_UtilityWidget")]
public class AlarmClock_UtilityWidget : Clock_UtilityWidget, iClockAlarm {
	
	private Clock24TimeStamp _alarmTime = new Clock24TimeStamp();
	public Clock24TimeStamp alarmTime{ get{ return _alarmTime; } set { _alarmTime = value;} }
	private ObservableEvent onAlarmTrigger = new ObservableEvent();
	[XmlIgnore]
	public ObservableEvent OnAlarmTrigger{get{ return onAlarmTrigger;} set { onAlarmTrigger = value;} }
	
	public AlarmClock_UtilityWidget (){}
	public override void start ()
	{
		base.start ();
	}
	protected override void IterateSecond(){
		base.IterateSecond();
		// Uses the overloaded == operator, so hours, minutes and seconds are compared by value
		// rather than by reference.
		if( currentTime == alarmTime ){
			OnAlarmTrigger.fire();
		}
	}
}
}
