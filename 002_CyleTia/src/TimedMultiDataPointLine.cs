using UnityEngine;

/// <summary>
/// A line through data points that change over time: each Update the drawn points move part of
/// the way towards dataPts, and the line is drawn with meshSize points (straight pieces, or a
/// Catmull-Rom spline when useSpline is set).
/// </summary>
public class TimedMultiDataPointLine : LineMesh
{
	/// <summary>Share of the remaining distance the drawn points move per second.</summary>
	public float speed = 5f;

	private Vector3[] data;
	private Vector3[] shown;
	private int meshSize;
	private bool useSpline;

	private TimedMultiDataPointLine(Vector3[] points, float width, LineColorer colorer, int meshSize, bool useSpline) : base(width, colorer)
	{
		this.meshSize = Mathf.Max(meshSize, 2);
		this.useSpline = useSpline;
		data = (Vector3[])points.Clone();
		shown = (Vector3[])points.Clone();
		build(path(), false);
	}

	public static TimedMultiDataPointLine makeTimedMultiDataPointLine(Vector3[] points, float width, LineColorer colorer, int meshSize, bool useSpline)
	{
		return new TimedMultiDataPointLine(points, width, colorer, meshSize, useSpline);
	}

	/// <summary>The points the line is heading for.</summary>
	public Vector3[] dataPts
	{
		get { return data; }
		set
		{
			data = (Vector3[])value.Clone();
			if (shown.Length != data.Length)
			{
				shown = (Vector3[])data.Clone();
			}
		}
	}

	public override void Update()
	{
		float f = Mathf.Clamp01(speed * Time.deltaTime);
		for (int i = 0; i < shown.Length; i++)
		{
			shown[i] = Vector3.Lerp(shown[i], data[i], f);
		}
		base.Update();
	}

	protected override Vector3[] path()
	{
		int n = shown.Length;
		if (n < 2)
		{
			return (Vector3[])shown.Clone();
		}
		Vector3[] pts = new Vector3[meshSize];
		for (int i = 0; i < meshSize; i++)
		{
			float f = (float)i / (meshSize - 1) * (n - 1);
			int k = Mathf.Min((int)f, n - 2);
			float t = f - k;
			if (useSpline)
			{
				Vector3 p0 = shown[Mathf.Max(k - 1, 0)];
				Vector3 p1 = shown[k];
				Vector3 p2 = shown[k + 1];
				Vector3 p3 = shown[Mathf.Min(k + 2, n - 1)];
				pts[i] = 0.5f * ((2f * p1) + (-p0 + p2) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (-p0 + 3f * p1 - 3f * p2 + p3) * t * t * t);
			}
			else
			{
				pts[i] = Vector3.Lerp(shown[k], shown[k + 1], t);
			}
		}
		return pts;
	}
}
