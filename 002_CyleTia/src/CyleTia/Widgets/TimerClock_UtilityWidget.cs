/*
 * Counts a clock down one second per tick and fires OnAlarmTrigger, stopping the timer, once the
 * time equals alarmTime, which defaults to 0:00:00.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle.Utilities;
using Castle.Layouts;
using Castle.Generics;
using CyleTia;

namespace CyleTia.Widgets {
[XmlType("TimerClock_UtilityWidget")]
public class TimerClock_UtilityWidget : Clock_UtilityWidget, iClockAlarm {
	
	private Clock24TimeStamp _alarmTime = new Clock24TimeStamp();
	[XmlIgnore]
	public Clock24TimeStamp alarmTime{ get{ return _alarmTime; } set { _alarmTime = value;} }
	private ObservableEvent onAlarmTrigger = new ObservableEvent();
	[XmlIgnore]
	public ObservableEvent OnAlarmTrigger{get{ return onAlarmTrigger;} set { onAlarmTrigger = value;} }
	
	public TimerClock_UtilityWidget (){}
	public override void start ()
	{
		base.start ();
	}
	protected override void IterateSecond(){
		// Subtracts in place of the base class's addition; the borrowing in the − operator handles
		// crossing minute and hour boundaries.
		currentTime -= secondItr;
		timer.start();
		if( currentTime == alarmTime ){
			OnAlarmTrigger.fire();
			// Stopping after the restart cancels the tick just scheduled, so the countdown ends on
			// the match.
			timer.stop();
		}
	}
	
	protected void startClock(){
		currentTime = startTime;
		timer.start();
	}
}
}
