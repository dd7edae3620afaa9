using UnityEngine;

/// <summary>
/// Curves and segments in the xy plane for the membrane simulation. A curve is a polynomial,
/// y = f(x) when CoEffs.xDirection is set and x = f(y) otherwise; along it, v is the free
/// coordinate (x or y) and f(v) the other one.
/// </summary>
public static class AdvancedMath
{
	/// <summary>A polynomial's coefficients, lowest power first, and the coordinate it is a function of.</summary>
	public class CoEffs
	{
		public bool xDirection;
		public float[] coEffs;

		public CoEffs() { }

		public CoEffs(float[] coEffs, bool xDirection)
		{
			this.coEffs = coEffs;
			this.xDirection = xDirection;
		}
	}

	/// <summary>f(v) = sum of coEffs[i] * v^i.</summary>
	public static float GetPolynomialValue(float v, CoEffs c)
	{
		double sum = 0;
		double p = 1;
		for (int i = 0; i < c.coEffs.Length; i++)
		{
			sum += c.coEffs[i] * p;
			p *= v;
		}
		return (float)sum;
	}

	/// <summary>The derivative f'(v), in the same direction.</summary>
	public static CoEffs GetDeriviative(CoEffs c)
	{
		int n = Mathf.Max(c.coEffs.Length - 1, 1);
		float[] d = new float[n];
		for (int i = 1; i < c.coEffs.Length; i++)
		{
			d[i - 1] = c.coEffs[i] * i;
		}
		return new CoEffs(d, c.xDirection);
	}

	/// <summary>
	/// The polynomial of lowest degree through the points: y = f(x) when the points spread at
	/// least as far in x as in y, else x = f(y). Points sharing the free coordinate give
	/// infinite or NaN coefficients.
	/// </summary>
	public static CoEffs SolvePolynomial(Vector2[] pts)
	{
		int n = pts.Length;
		float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
		for (int i = 0; i < n; i++)
		{
			minX = Mathf.Min(minX, pts[i].x);
			maxX = Mathf.Max(maxX, pts[i].x);
			minY = Mathf.Min(minY, pts[i].y);
			maxY = Mathf.Max(maxY, pts[i].y);
		}
		bool xDirection = (maxX - minX) >= (maxY - minY);
		// Vandermonde system a * c = b, solved by Gaussian elimination with partial pivoting
		double[,] a = new double[n, n];
		double[] b = new double[n];
		for (int r = 0; r < n; r++)
		{
			double v = xDirection ? pts[r].x : pts[r].y;
			double p = 1;
			for (int k = 0; k < n; k++)
			{
				a[r, k] = p;
				p *= v;
			}
			b[r] = xDirection ? pts[r].y : pts[r].x;
		}
		for (int col = 0; col < n; col++)
		{
			int pivot = col;
			for (int r = col + 1; r < n; r++)
			{
				if (System.Math.Abs(a[r, col]) > System.Math.Abs(a[pivot, col]))
				{
					pivot = r;
				}
			}
			for (int k = 0; k < n; k++)
			{
				double t = a[col, k];
				a[col, k] = a[pivot, k];
				a[pivot, k] = t;
			}
			double tb = b[col];
			b[col] = b[pivot];
			b[pivot] = tb;
			for (int r = col + 1; r < n; r++)
			{
				double f = a[r, col] / a[col, col];
				for (int k = col; k < n; k++)
				{
					a[r, k] -= f * a[col, k];
				}
				b[r] -= f * b[col];
			}
		}
		float[] c = new float[n];
		for (int r = n - 1; r >= 0; r--)
		{
			double s = b[r];
			for (int k = r + 1; k < n; k++)
			{
				s -= a[r, k] * c[k];
			}
			c[r] = (float)(s / a[r, r]);
		}
		return new CoEffs(c, xDirection);
	}

	private static float free(Vector2 p, CoEffs c)
	{
		return c.xDirection ? p.x : p.y;
	}

	private static Vector2 pointAt(float v, CoEffs c)
	{
		float w = GetPolynomialValue(v, c);
		return c.xDirection ? new Vector2(v, w) : new Vector2(w, v);
	}

	/// <summary>
	/// Arc length of the curve between the first and last point (by their free coordinates),
	/// summing sqrt(1 + f'(v)^2) over steps of the given size.
	/// </summary>
	public static float GetLineLengthDirvAprox(Vector2[] pts, CoEffs c, float step)
	{
		CoEffs d = GetDeriviative(c);
		float from = free(pts[0], c);
		float to = free(pts[pts.Length - 1], c);
		if (from > to)
		{
			float t = from;
			from = to;
			to = t;
		}
		float h = Mathf.Abs(step);
		if (h <= 0f)
		{
			h = 0.01f;
		}
		double length = 0;
		for (float v = from; v < to; v += h)
		{
			float dv = Mathf.Min(h, to - v);
			float slope = GetPolynomialValue(v + dv / 2f, d);
			length += System.Math.Sqrt(1.0 + slope * slope) * dv;
		}
		return (float)length;
	}

	/// <summary>
	/// The point on the curve an arc length away from start, walking the free coordinate in
	/// steps of step (a negative step walks backwards).
	/// </summary>
	public static Vector2 GetPosOnLineFromLength(Vector2 start, CoEffs c, float length, double step)
	{
		if (step == 0)
		{
			step = 0.01;
		}
		CoEffs d = GetDeriviative(c);
		double v = free(start, c);
		double walked = 0;
		for (int i = 0; i < 10000000 && walked < length; i++)
		{
			float slope = GetPolynomialValue((float)(v + step / 2), d);
			walked += System.Math.Sqrt(1.0 + slope * slope) * System.Math.Abs(step);
			v += step;
		}
		return pointAt((float)v, c);
	}

	/// <summary>Angle in radians between two directions: positive, or negative when clockwise is set.</summary>
	public static float Angle(Vector2 from, Vector2 to, bool clockwise)
	{
		float angle = Vector2.Angle(from, to) * Mathf.Deg2Rad;
		return clockwise ? -angle : angle;
	}

	/// <summary>1 when the point lies above the curve (its dependent coordinate is greater), -1 below, 0 on it.</summary>
	public static int isPointOnAboveBelowLine(Vector2 p, CoEffs c)
	{
		float onCurve = GetPolynomialValue(free(p, c), c);
		float actual = c.xDirection ? p.y : p.x;
		if (actual > onCurve)
		{
			return 1;
		}
		if (actual < onCurve)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>True when segment a1-a2 crosses (or touches) segment b1-b2.</summary>
	public static bool LineSegIntersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
	{
		float d1 = cross(b2 - b1, a1 - b1);
		float d2 = cross(b2 - b1, a2 - b1);
		float d3 = cross(a2 - a1, b1 - a1);
		float d4 = cross(a2 - a1, b2 - a1);
		if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
		{
			return true;
		}
		return (d1 == 0 && onSegment(b1, b2, a1)) || (d2 == 0 && onSegment(b1, b2, a2))
			|| (d3 == 0 && onSegment(a1, a2, b1)) || (d4 == 0 && onSegment(a1, a2, b2));
	}

	private static float cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}

	private static bool onSegment(Vector2 s1, Vector2 s2, Vector2 p)
	{
		return p.x >= Mathf.Min(s1.x, s2.x) && p.x <= Mathf.Max(s1.x, s2.x)
			&& p.y >= Mathf.Min(s1.y, s2.y) && p.y <= Mathf.Max(s1.y, s2.y);
	}

	/// <summary>
	/// Where two straight lines (first-degree CoEffs) meet; (NaN, NaN) for parallel lines.
	/// </summary>
	public static Vector2 GetIntersection(CoEffs a, CoEffs b)
	{
		// each line as p * x + q * y = r
		float p1, q1, r1, p2, q2, r2;
		toGeneral(a, out p1, out q1, out r1);
		toGeneral(b, out p2, out q2, out r2);
		float det = p1 * q2 - p2 * q1;
		if (det == 0f)
		{
			return new Vector2(float.NaN, float.NaN);
		}
		return new Vector2((r1 * q2 - r2 * q1) / det, (p1 * r2 - p2 * r1) / det);
	}

	private static void toGeneral(CoEffs c, out float p, out float q, out float r)
	{
		float c0 = c.coEffs.Length > 0 ? c.coEffs[0] : 0f;
		float c1 = c.coEffs.Length > 1 ? c.coEffs[1] : 0f;
		if (c.xDirection)
		{
			// y = c0 + c1 x
			p = -c1;
			q = 1f;
		}
		else
		{
			// x = c0 + c1 y
			p = 1f;
			q = -c1;
		}
		r = c0;
	}
}
