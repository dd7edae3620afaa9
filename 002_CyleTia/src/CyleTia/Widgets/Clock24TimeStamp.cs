/*
 * Holds a 24-hour time of day with carrying addition and borrowing subtraction. It compares by
 * value with itself or with Clock12TimeStamp and converts to 12-hour form. The clock widgets use
 * it to step their time one second at a time.
 */
using UnityEngine;
using System.Xml.Serialization;

namespace CyleTia.Widgets {
[XmlType("Clock24TimeStamp")]
public class Clock24TimeStamp {
	
	protected static int maxSecond = 60;
	protected static int maxMinute = 60;
	protected static int maxHour = 24;
	
	protected int second = 0;
	protected int minute = 0;
	protected int hour = 0;
	
	public Clock24TimeStamp(){
		hour = minute = second = 0;
	}
	public Clock24TimeStamp(int hour, int minute, int second){
		this.hour = hour;
		this.minute = minute;
		this.second = second;
	}
	
	public Clock24TimeStamp(Clock24TimeStamp copy){
		hour = copy.hour;
		minute = copy.minute;
		second = copy.second;
	}
	
	public int Second{get{return second;} set{second = value;} }
	public int Minute{get{return minute;} set{minute = value;} }
	public int Hour{get{return hour;} set{hour = value;} }
	
	/// <summary>
	/// Returns a new instance and carries at most once per field, so inputs are expected to be
	/// within range. Example: 23:59:30 + 0:00:45 gives seconds 75 → 15 with a minute carried,
	/// minutes 60 → 0 with an hour carried, and hours 24 → 0, so the result is 0:00:15.
	/// </summary>
	public static Clock24TimeStamp operator +(Clock24TimeStamp a, Clock24TimeStamp b) 
	{
		Clock24TimeStamp c = new Clock24TimeStamp(0,0,0);
		
		c.second = a.second+b.second;
		if( c.second >= maxSecond )
		{
			c.minute += 1;
			c.second -= maxSecond;
		}
		
		c.minute += a.minute+b.minute;
		if( c.minute >= maxMinute )
		{
			c.hour += 1;
			c.minute -= maxMinute;
		}
		
		c.hour += a.hour+b.hour;
		if( c.hour >= maxHour ){
			c.hour -= maxHour;
		}
		return c;
	}
	
	/// <summary>
	/// Copies a and borrows at most one minute and one hour. Example: 10:00:00 − 0:00:01 gives
	/// seconds −1 → 59 and a minute borrowed, minutes −1 → 59 and an hour borrowed, so the result
	/// is 9:59:59.
	/// </summary>
	public static Clock24TimeStamp operator -(Clock24TimeStamp a, Clock24TimeStamp b) 
	{
		Clock24TimeStamp c = new Clock24TimeStamp(a);
		c.second = c.second - b.second;
		if( c.second < 0 )
		{
			c.second = maxSecond + c.second; //add partial
			c.minute -= 1;
		}
		
		c.minute = c.minute - b.minute;
		if( c.minute < 0 )
		{
			c.minute = maxMinute + c.minute; //add partial
			c.hour -= 1;
		}
		
		c.hour = c.hour - b.hour;
		if( c.hour < 0 ){
		}
		return c;
	}
	
	public override string ToString(){
		// The placeholder order is reversed against the argument list, so the text reads hour,
		// minute, second.
		return string.Format("[Clock24TimeStamp: Hour={2} : Minute={1} : Second={0}]"	, Second, Minute, Hour);
	}
	/// <summary>
	/// Returns false for null. A Clock12 PM value is matched
	/// only when this hour is 12 or above, so 13:00 equals 1 PM, 12:00 equals 12 PM and 0:00 equals 12 AM.
	/// </summary>
	public override bool Equals(System.Object obj){
		if( obj == null ){
			return false;
		}
		// Uses an exact type match, so values of derived types never compare equal.
		if( obj.GetType() == typeof(Clock24TimeStamp) ){
			Clock24TimeStamp that = obj as Clock24TimeStamp;
			if( that.hour == hour && that.minute == minute && that.second == second ){
				return true;
			}
			return false;
		}
		else if( obj.GetType() == typeof(Clock12TimeStamp) ){
			Clock12TimeStamp that = obj as Clock12TimeStamp;
			// Hours below 12 never match a PM value, because they drop to the AM test in the else
			// branch.
			if( that.meridiem == Clock12TimeStamp.Meridiem.PM && this.hour >= 12 ){
				if( that.Hour % 12 == this.hour - 12 && that.Minute == this.minute && that.Second == this.second ){
					return true;
				}
				return false;
			}else{
				if( that.meridiem == Clock12TimeStamp.Meridiem.AM && that.Hour % 12 == this.hour && that.Minute == this.minute && that.Second == this.second ){
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Forwards to Equals on a; a null left operand equals only null.
	/// </summary>
	public static bool operator ==(Clock24TimeStamp a, Clock24TimeStamp b){
		return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
	}
	public static bool operator !=(Clock24TimeStamp a, Clock24TimeStamp b){
		return !(a == b);
	}
	
	public static bool operator ==(Clock24TimeStamp a, Clock12TimeStamp b){
		return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
	}
	public static bool operator !=(Clock24TimeStamp a, Clock12TimeStamp b){
		return !(a == b);
	}
	
	public Clock12TimeStamp ToClock12TimeStamp(){
		// Hour 12 is 12 PM and hour 0 is 12 AM.
		if( hour >= 12 ){
			// (hour + 11) % 12 + 1 maps 13 to 24 % 12 + 1 = 1 and 0 to 11 % 12 + 1 = 12, keeping
			// every result in 1..12.
			return new Clock12TimeStamp((hour + 11) % 12 + 1, minute, second, Clock12TimeStamp.Meridiem.PM);
		}else{
			return new Clock12TimeStamp((hour + 11) % 12 + 1, minute, second, Clock12TimeStamp.Meridiem.AM);
		}
	}
}
}
