using System;
using UnityEngine;

namespace Castle.Units
{
	/// <summary>
	/// Integer 2D vector in pixels: window positions and sizes.
	/// </summary>
	[Serializable]
	public struct Vector2i
	{
		public int x;
		public int y;

		public static readonly Vector2i ZERO = new Vector2i(0, 0);
		public static Vector2i zero { get { return ZERO; } }

		public Vector2i(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Floats are truncated toward zero.
		/// </summary>
		public Vector2i(float x, float y)
		{
			this.x = (int)x;
			this.y = (int)y;
		}

		public Vector2i(Vector2i copy)
		{
			x = copy.x;
			y = copy.y;
		}

		public Vector2i(Vector2f copy)
		{
			x = (int)copy.x;
			y = (int)copy.y;
		}

		public static float Distance(Vector2i a, Vector2i b)
		{
			float dx = a.x - b.x, dy = a.y - b.y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		public static Vector2i operator +(Vector2i a, Vector2i b) { return new Vector2i(a.x + b.x, a.y + b.y); }
		public static Vector2i operator -(Vector2i a, Vector2i b) { return new Vector2i(a.x - b.x, a.y - b.y); }
		public static Vector2i operator -(Vector2i a) { return new Vector2i(-a.x, -a.y); }
		public static Vector2i operator *(int s, Vector2i a) { return new Vector2i(s * a.x, s * a.y); }
		public static Vector2i operator *(Vector2i a, int s) { return new Vector2i(s * a.x, s * a.y); }
		public static Vector2i operator *(Vector2i a, Vector2f s) { return new Vector2i(a.x * s.x, a.y * s.y); }
		public static Vector2i operator /(Vector2i a, int s) { return new Vector2i(a.x / s, a.y / s); }
		public static Vector2i operator /(Vector2i a, float s) { return new Vector2i(a.x / s, a.y / s); }
		public static bool operator ==(Vector2i a, Vector2i b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2i a, Vector2i b) { return !(a == b); }

		public static implicit operator Vector2(Vector2i v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object obj) { return obj is Vector2i && this == (Vector2i)obj; }
		public override int GetHashCode() { return x * 73856093 ^ y * 19349663; }
		public override string ToString() { return x + "," + y; }
	}

	/// <summary>
	/// Float 2D vector: relative positions and sizes, where 1 is the whole parent or screen.
	/// </summary>
	[Serializable]
	public struct Vector2f
	{
		public float x;
		public float y;

		public static readonly Vector2f ZERO = new Vector2f(0f, 0f);
		public static Vector2f zero { get { return ZERO; } }

		public Vector2f(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public Vector2f(double x, double y)
		{
			this.x = (float)x;
			this.y = (float)y;
		}

		public Vector2f(Vector2i copy)
		{
			x = copy.x;
			y = copy.y;
		}

		public Vector2f(Vector2f copy)
		{
			x = copy.x;
			y = copy.y;
		}

		public static Vector2f operator +(Vector2f a, Vector2f b) { return new Vector2f(a.x + b.x, a.y + b.y); }
		public static Vector2f operator -(Vector2f a, Vector2f b) { return new Vector2f(a.x - b.x, a.y - b.y); }
		public static Vector2f operator *(float s, Vector2f a) { return new Vector2f(s * a.x, s * a.y); }
		public static Vector2f operator *(Vector2f a, float s) { return new Vector2f(s * a.x, s * a.y); }
		public static Vector2f operator *(int s, Vector2f a) { return new Vector2f(s * a.x, s * a.y); }
		public static Vector2f operator /(Vector2f a, float s) { return new Vector2f(a.x / s, a.y / s); }
		public static bool operator ==(Vector2f a, Vector2f b) { return a.x == b.x && a.y == b.y; }
		public static bool operator !=(Vector2f a, Vector2f b) { return !(a == b); }

		public static implicit operator Vector2(Vector2f v) { return new Vector2(v.x, v.y); }

		public override bool Equals(object obj) { return obj is Vector2f && this == (Vector2f)obj; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString() { return x.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + y.ToString(System.Globalization.CultureInfo.InvariantCulture); }
	}
}
