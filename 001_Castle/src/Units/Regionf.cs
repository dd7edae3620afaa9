/*
 * Float rectangle that can be built from another Regionf or from a Regioni. It can return its
 * bounds as a Unity Rect or as Vector2f position and size.
 */
using Castle.Units;
using UnityEngine;

namespace Castle.Units
{
	public class Regionf : Region<float> {
		
		public Regionf(float x, float y, float width, float height):base(x,y,width,height){}
		public Regionf(Regionf copy):base(copy.x,copy.y,copy.width,copy.height){}
		public Regionf(Regioni copy):base(copy.x,copy.y,copy.width,copy.height){}
		
		
		public bool contains(Vector2i pos) {
			// Converts the integer point to floats, then uses the float test.
			return contains(new Vector2f(pos));
		}
		
		public bool contains(Vector2f pos) {
			// The comparisons are strict, so edges are excluded: with x=0 and width=10, pos.x of 0
			// or 10 is outside and 5 is inside.
			return (x < pos.x && pos.x < x + width && y < pos.y && pos.y < y + height);
		}
		
		public Rect Rect {
			get {
				return new Rect(x,y,width,height);
			}
		}
		
		public Vector2f Position {
			get {
				return new Vector2f(x,y);
			}
		}
		
		public Vector2f Size {
			get {
				return new Vector2f(width,height);
			}
		}
		
	}
}
