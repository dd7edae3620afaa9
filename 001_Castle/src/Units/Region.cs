/*
 * Generic rectangle that stores x, y, width and height of one type in read-write properties with
 * no validation. The float and int subclasses add containment tests and conversions.
 */
using Castle.Units;
using UnityEngine;

namespace Castle.Units
{
	public class Region<T> {
		protected T _x, _y, _w, _h;
		/// <summary>
		/// All four fields stay at default(T), which is 0 for numeric types.
		/// </summary>
		public Region() {
			
		}
		public Region(T x, T y, T width, T height) {
			_x = x;
			_y = y;
			_w = width;
			_h = height;
		}
		
		public T x {
			get {
				return _x;
			}
			set {
				_x = value;
			}
		}
		public T y {
			get {
				return _y;
			}
			set {
				_y = value;
			}
		}
		public T height {
			get {
				return _h;
			}
			set {
				_h = value;
			}
		}
		public T width {
			get {
				return _w;
			}
			set {
				_w = value;
			}
		}
		
		public string ToString() {
			return string.Format("[x:{0}, y:{1}, w:{2}, h:{3}]", _x.ToString(), _y.ToString(), _w.ToString(), _h.ToString());
		}
		
	}
}
