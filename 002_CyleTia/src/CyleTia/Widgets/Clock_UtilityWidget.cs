/*
 * Runs a Clock24TimeStamp forward one second per timer tick, with each tick lasting
 * 1/timeMultiplier seconds. Ticking begins only when StartConditions raises its event after being
 * resolved in start. Subclasses override IterateSecond to count differently or to react to each
 * step.
 */
using UnityEngine;
using System.Xml.Serialization;

using Castle.Utilities;
using Castle.Layouts;
using Castle.Generics;
using CyleTia;

namespace CyleTia.Widgets {
[XmlType("Clock_UtilityWidget")]
public class Clock_UtilityWidget : UtilityWidget {
	
	protected Clock24TimeStamp currentTime;
	public float timeMultiplier = 1;
	public Clock24TimeStamp startTime = new Clock24TimeStamp();
	protected Clock24TimeStamp secondItr = new Clock24TimeStamp(0,0,1);
	protected Castle.Utilities.SimpleMainThreadTimer timer;
	
	ConditionalEvent startConditions = new ConditionalEvent(false);
	
	public Clock_UtilityWidget(){ }
	
	public override void start ()
	{
		base.start ();
		// Sharing startTime's instance is harmless here, because + returns a new object and
		// currentTime is simply reassigned.
		currentTime = startTime;
		// A multiplier of 2 gives 1/2 = 0.5 s per clock second.
		timer = new Castle.Utilities.SimpleMainThreadTimer(1/timeMultiplier, IterateSecond);
		if( StartConditions != null ){
			StartConditions.resolve(ObservableEventPathResolverDel);
			// Removing the handler first keeps a repeated start from attaching startClock twice.
			StartConditions.Event -= startClock;
			StartConditions.Event += startClock;
		}
	}
	
	protected void startClock(ConditionalEvent sender){
		timer.start();
	}
	
	protected virtual void IterateSecond(){
		currentTime += secondItr;
		// Restarting after each step schedules the next one a full interval later.
		timer.start();
	}
	public ConditionalEvent StartConditions{ get{ return startConditions; } set{ startConditions = value; } }
}
}
