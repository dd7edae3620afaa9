using UnityEngine;

/// <summary>
/// A flat strip of a given width along a path of points, coloured by a LineColorer. Vertices come
/// in pairs (left edge at even indices, right edge at odd ones), two triangles per segment.
/// Update rebuilds the path (shapes move it by X) and the mesh.
/// </summary>
public abstract class LineMesh
{
	public Vector3[] verts;
	public Color[] colors;
	public int[] tris;
	public Mesh mesh = new Mesh();
	public LineColorer colorer;
	public float width;

	/// <summary>How far the shape's moving point is pushed along x.</summary>
	public float X;

	protected LineMesh(float width, LineColorer colorer)
	{
		this.width = width;
		this.colorer = colorer;
	}

	/// <summary>The path of the strip, in order.</summary>
	protected abstract Vector3[] path();

	public virtual void Update()
	{
		build(path(), false);
	}

	protected void build(Vector3[] pts, bool closed)
	{
		int n = pts.Length;
		verts = new Vector3[n * 2];
		colors = new Color[n * 2];
		int segments = closed ? n : n - 1;
		tris = new int[Mathf.Max(segments, 0) * 6];
		for (int i = 0; i < n; i++)
		{
			Vector3 prev = pts[i == 0 ? (closed ? n - 1 : 0) : i - 1];
			Vector3 next = pts[i == n - 1 ? (closed ? 0 : n - 1) : i + 1];
			Vector3 dir = next - prev;
			Vector3 side = new Vector3(-dir.y, dir.x, 0f).normalized * (width / 2f);
			float t = n > 1 ? (float)i / (n - 1) : 0f;
			verts[2 * i] = pts[i] + side;
			verts[2 * i + 1] = pts[i] - side;
			colors[2 * i] = colorer != null ? colorer.getColor(verts[2 * i], t) : Color.white;
			colors[2 * i + 1] = colorer != null ? colorer.getColor(verts[2 * i + 1], t) : Color.white;
		}
		for (int s = 0; s < segments; s++)
		{
			int a = 2 * s;
			int b = 2 * ((s + 1) % n);
			tris[6 * s] = a;
			tris[6 * s + 1] = b;
			tris[6 * s + 2] = a + 1;
			tris[6 * s + 3] = a + 1;
			tris[6 * s + 4] = b;
			tris[6 * s + 5] = b + 1;
		}
		mesh.Clear();
		mesh.vertices = verts;
		mesh.colors = colors;
		mesh.triangles = tris;
	}
}
