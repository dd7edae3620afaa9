using UnityEngine;

/// <summary>
/// Gives the colour of each vertex of a line mesh, from the vertex's position and its place
/// along the line (t from 0 at the start to 1 at the end).
/// </summary>
public abstract class LineColorer
{
	public abstract Color getColor(Vector3 point, float t);
}

/// <summary>A gradient over world height: colours[i] at yPositions[i], blended between.</summary>
public class GlobalGradientLineColorer : LineColorer
{
	private Color[] colors;
	private float[] yPositions;

	private GlobalGradientLineColorer(Color[] colors, float[] yPositions)
	{
		this.colors = colors;
		this.yPositions = yPositions;
	}

	public static GlobalGradientLineColorer makeGlobalGradientLineColorer(Color[] colors, float[] yPositions)
	{
		return new GlobalGradientLineColorer(colors, yPositions);
	}

	public override Color getColor(Vector3 point, float t)
	{
		int n = Mathf.Min(colors.Length, yPositions.Length);
		if (point.y <= yPositions[0])
		{
			return colors[0];
		}
		for (int i = 1; i < n; i++)
		{
			if (point.y <= yPositions[i])
			{
				float span = yPositions[i] - yPositions[i - 1];
				return Color.Lerp(colors[i - 1], colors[i], span > 0f ? (point.y - yPositions[i - 1]) / span : 1f);
			}
		}
		return colors[n - 1];
	}
}

/// <summary>
/// A gradient along the line from colours[0] at both ends to the last colour at its middle, so
/// it reads the same whichever way the line points.
/// </summary>
public class FlippingLocalGradientLineColorer : LineColorer
{
	private Color[] colors;

	private FlippingLocalGradientLineColorer(Color[] colors)
	{
		this.colors = colors;
	}

	public static FlippingLocalGradientLineColorer makeFlippingLocalGradientColorer(Color[] colors)
	{
		return new FlippingLocalGradientLineColorer(colors);
	}

	public override Color getColor(Vector3 point, float t)
	{
		float s = 1f - Mathf.Abs(2f * t - 1f);  // 0 at the ends, 1 in the middle
		float f = s * (colors.Length - 1);
		int i = Mathf.Min((int)f, colors.Length - 2);
		if (i < 0)
		{
			return colors[0];
		}
		return Color.Lerp(colors[i], colors[i + 1], f - i);
	}
}

/// <summary>Another colourer's colours, darkened or lightened halfway while highlighted.</summary>
public class HighlightLineColorer : LineColorer
{
	public enum HighlightTypes
	{
		none,
		dark,
		light
	}

	private Color dark;
	private Color light;
	private LineColorer inner;

	public HighlightTypes Type = HighlightTypes.none;

	private HighlightLineColorer(Color dark, Color light, LineColorer inner)
	{
		this.dark = dark;
		this.light = light;
		this.inner = inner;
	}

	public static HighlightLineColorer makeHighlightLineColorer(Color dark, Color light, LineColorer inner)
	{
		return new HighlightLineColorer(dark, light, inner);
	}

	public override Color getColor(Vector3 point, float t)
	{
		Color c = inner.getColor(point, t);
		switch (Type)
		{
			case HighlightTypes.dark:
				return Color.Lerp(c, dark, 0.5f);
			case HighlightTypes.light:
				return Color.Lerp(c, light, 0.5f);
			default:
				return c;
		}
	}
}
