using UnityEngine;

/// <summary>A "&lt;" or "&gt;" from top to bottom whose tip (mid) is pushed by X along x.</summary>
public class Chevron : LineMesh
{
	private Vector3 top;
	private Vector3 mid;
	private Vector3 bot;

	private Chevron(Vector3 top, Vector3 mid, Vector3 bot, float width, LineColorer colorer) : base(width, colorer)
	{
		this.top = top;
		this.mid = mid;
		this.bot = bot;
		Update();
	}

	public static Chevron makeChevron(Vector3 top, Vector3 mid, Vector3 bot, float width, LineColorer colorer)
	{
		return new Chevron(top, mid, bot, width, colorer);
	}

	protected override Vector3[] path()
	{
		return new Vector3[] { top, mid + new Vector3(X, 0f, 0f), bot };
	}
}
