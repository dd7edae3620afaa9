/*
 * Integer rectangle with the same containment test as Regionf. Position and size come out as
 * Vector2i.
 */
using Castle.Units;
using UnityEngine;

namespace Castle.Units
{
	public class Regioni : Region<int> {
		
		public Regioni() {}
		public Regioni(int x, int y, int width, int height):base(x,y,width,height){}
		/// <summary>
		/// The casts truncate toward zero, so 2.9 becomes 2 and -1.5 becomes -1.
		/// </summary>
		public Regioni(Regionf copy):base((int)copy.x,(int)copy.y,(int)copy.width,(int)copy.height){}
		public Regioni(Regioni copy):base(copy.x,copy.y,copy.width,copy.height){}
		
		
		public bool contains(Vector2i pos) {
			return contains(new Vector2f(pos));
		}
		
		public bool contains(Vector2f pos) {
			// Compares float coordinates against integer bounds and excludes edges, so a point
			// exactly at x or x+width is outside.
			return (x < pos.x && pos.x < x + width && y < pos.y && pos.y < y + height);
		}
		
		public Rect Rect {
			get {
				return new Rect(x,y,width,height);
			}
		}
		
		public Vector2i Position {
			get {
				return new Vector2i(x,y);
			}
		}
		
		public Vector2i Size {
			get {
				return new Vector2i(width,height);
			}
		}
		
	}
}
