/*
 * Holds a 12-hour time of day plus an AM/PM flag. It can be compared by value with itself or with
 * Clock24TimeStamp and converted to 24-hour form. Fields are stored exactly as given, without
 * range checks.
 */
using UnityEngine;
using System.Xml.Serialization;
 
namespace CyleTia.Widgets {
[XmlType("Clock12TimeStamp")]
public class Clock12TimeStamp {
	
	public enum Meridiem{
		AM,
		PM
	}
	
	protected static int maxSecond = 60;
	protected static int maxMinute = 60;
	protected static int maxHour = 24;
	private static int meridiemHour = 12;
	
	protected int second = 0;
	protected int minute = 0;
	protected int hour = 0;
	Meridiem _meridiem;
	
	public Clock12TimeStamp(){
		hour = minute = second = 0;
		_meridiem = Meridiem.AM;
	}
	public Clock12TimeStamp(int hour, int minute, int second, Meridiem meridiem){
		this.hour = hour;
		this.minute = minute;
		this.second = second;
		_meridiem = meridiem;
	}
	
	public Clock12TimeStamp(Clock12TimeStamp copy){
		hour = copy.hour;
		minute = copy.minute;
		second = copy.second;
		_meridiem = copy._meridiem;
	}
	
	public int Second{get{return second;} set{second = value;} }
	public int Minute{get{return minute;} set{minute = value;} }
	public int Hour{get{return hour;} set{hour = value;} }
	
	public Meridiem meridiem { get { return _meridiem; } set { _meridiem = value; } }
	
	public override string ToString(){
		// The placeholders count down the argument list, so the text reads hour, minute, second,
		// then meridiem.
		return string.Format("[Clock12TimeStamp: Hour={2} : Minute={1} : Second={0} meridiem={3}]"	, Second, Minute, Hour, meridiem);
	}
	public override bool Equals(System.Object obj){
		// Compared as its 24-hour value, in which 12 AM is hour 0 and 12 PM is hour 12.
		if( obj == null ){
			return false;
		}
		// GetType must match exactly, so instances of derived types never compare equal here.
		if( obj.GetType() == typeof(Clock24TimeStamp) ){
			Clock24TimeStamp that = obj as Clock24TimeStamp;
			if( this.meridiem == Meridiem.PM ){
				if( that.Hour == this.hour % 12 + 12 && that.Minute == this.minute && that.Second == this.second ){
					return true;
				}
				return false;
			}else{
				// An AM value that fails this test falls through to the final return false.
				if( that.Hour == this.hour % 12 && that.Minute == this.minute && that.Second == this.second ){
					return true;
				}
			}
		}else if( obj.GetType() == typeof(Clock12TimeStamp) ){
			Clock12TimeStamp that = obj as Clock12TimeStamp;
			// Two 12-hour values match only when the meridiem is equal as well, so 12 AM and 12 PM
			// differ.
			if( that.Hour == this.hour && that.Minute == this.minute && that.Second == this.second && that.meridiem == this.meridiem ){
				return true;
			}
			return false;
		}
		return false;
	}
	
	/// <summary>
	/// Forwards to Equals on a; a null left operand equals only null.
	/// </summary>
	public static bool operator ==(Clock12TimeStamp a, Clock12TimeStamp b){
		return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
	}
	public static bool operator !=(Clock12TimeStamp a, Clock12TimeStamp b){
		return !(a == b);
	}
	/// <summary>
	/// Goes through this type's Equals, whose Clock24TimeStamp branch does the hour conversion.
	/// </summary>
	public static bool operator ==(Clock12TimeStamp a, Clock24TimeStamp b){
		return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
	}
	public static bool operator !=(Clock12TimeStamp a, Clock24TimeStamp b){
		return !(a == b);
	}
	
	public Clock24TimeStamp ToClock24TimeStamp(){
		// 12 AM is hour 0 and 12 PM is hour 12.
		if( _meridiem == Meridiem.PM ){
			// 7 PM gives 7 % 12 + 12 = 19, and 12 PM gives 0 + 12 = 12.
			return new Clock24TimeStamp(hour % 12 + 12, minute, second);
		}else{
			return new Clock24TimeStamp(hour % 12, minute, second);
		}
	}
}
}
