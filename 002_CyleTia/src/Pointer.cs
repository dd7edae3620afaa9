using UnityEngine;

/// <summary>
/// An arrow across the membrane: a line between two points whose middle is pushed by X along x,
/// so it points the way and as far as X (the net force) says.
/// </summary>
public class Pointer : LineMesh
{
	private Vector3[] ends;

	private Pointer(Vector3[] ends, float[] widths, LineColorer colorer) : base(widths != null && widths.Length > 0 ? widths[0] : 1f, colorer)
	{
		this.ends = ends;
		Update();
	}

	public static Pointer makePointer(Vector3[] ends, float[] widths, LineColorer colorer)
	{
		return new Pointer(ends, widths, colorer);
	}

	protected override Vector3[] path()
	{
		Vector3 mid = (ends[0] + ends[ends.Length - 1]) / 2f + new Vector3(X, 0f, 0f);
		return new Vector3[] { ends[0], mid, ends[ends.Length - 1] };
	}
}
