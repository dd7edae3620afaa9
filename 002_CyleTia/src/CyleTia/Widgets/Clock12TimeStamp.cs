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
		return string.Format("[Clock12TimeStamp: Hour={2} : Minute={1} : Second={0} meridiem={3}]"	, Second, Minute, Hour, meridiem);
	}
	public override bool Equals(System.Object obj){
		// A PM value is compared against the Clock24 hour less 12; an AM value is compared directly.
		if( obj == null ){
			return false;
		}
		if( obj.GetType() == typeof(Clock24TimeStamp) ){
			Clock24TimeStamp that = obj as Clock24TimeStamp;
			if( this.meridiem == Meridiem.PM ){
				if( that.Hour - 12 == this.hour && that.Minute == this.minute && that.Second == this.second ){
					return true;
				}
				return false;
			}else{
				if( that.Hour == this.hour && that.Minute == this.minute && that.Second == this.second ){
					return true;
				}
			}
		}else if( obj.GetType() == typeof(Clock12TimeStamp) ){
			Clock12TimeStamp that = obj as Clock12TimeStamp;
			// Two Clock12 values are equal only when the meridiem also matches.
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
	public static bool operator ==(Clock12TimeStamp a, Clock24TimeStamp b){
		return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
	}
	public static bool operator !=(Clock12TimeStamp a, Clock24TimeStamp b){
		return !(a == b);
	}
	
	public Clock24TimeStamp ToClock24TimeStamp(){
		// Adds 12 for any PM value, so 12 PM gives hour 24, which Clock24 does not wrap.
		if( _meridiem == Meridiem.PM ){
			return new Clock24TimeStamp(hour + 12, minute, second);
		}else{
			return new Clock24TimeStamp(hour, minute, second);
		}
	}
}
}
