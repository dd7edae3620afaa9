using UnityEngine;

/// <summary>
/// A curve (quadratic Bezier) from the first to the last of three points, its middle point
/// pushed by X along x, drawn with meshSize points.
/// </summary>
public class Arch : LineMesh
{
	private Vector3[] points;
	private int meshSize;

	private Arch(Vector3[] points, float width, LineColorer colorer, int meshSize) : base(width, colorer)
	{
		this.points = points;
		this.meshSize = Mathf.Max(meshSize, 2);
		Update();
	}

	public static Arch makeArch(Vector3[] points, float width, LineColorer colorer, int meshSize)
	{
		return new Arch(points, width, colorer, meshSize);
	}

	protected override Vector3[] path()
	{
		Vector3 a = points[0];
		Vector3 c = points[points.Length - 1];
		Vector3 b = (points.Length > 2 ? points[1] : (a + c) / 2f) + new Vector3(X, 0f, 0f);
		Vector3[] pts = new Vector3[meshSize];
		for (int i = 0; i < meshSize; i++)
		{
			float t = (float)i / (meshSize - 1);
			float u = 1f - t;
			pts[i] = u * u * a + 2f * u * t * b + t * t * c;
		}
		return pts;
	}
}
