using UnityEngine;

/// <summary>
/// A ring of a given radius and width in the xy plane, centred on the origin: inner and outer
/// vertices alternate (even indices inner).
/// </summary>
public class Circle : LineMesh
{
	public const int Segments = 100;

	private float radius;

	private Circle(float radius, float width, LineColorer colorer) : base(width, colorer)
	{
		this.radius = radius;
		Update();
	}

	public static Circle makeCircle(float radius, float width, LineColorer colorer)
	{
		return new Circle(radius, width, colorer);
	}

	protected override Vector3[] path()
	{
		Vector3[] pts = new Vector3[Segments];
		for (int i = 0; i < Segments; i++)
		{
			// clockwise, so the left side of the path is the inside of the ring
			float a = -2f * Mathf.PI * i / Segments;
			pts[i] = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f) * radius;
		}
		return pts;
	}

	public override void Update()
	{
		build(path(), true);
	}
}
