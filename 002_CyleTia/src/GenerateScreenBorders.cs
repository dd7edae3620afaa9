using UnityEngine;

/// <summary>
/// Walls the camera's view in with four box colliders just outside its edges, and keeps the
/// view's corners (on the z = 0 plane).
/// </summary>
public static class GenerateScreenBorders
{
	public static Vector3 topLeft;
	public static Vector3 topRight;
	public static Vector3 bottomLeft;
	public static Vector3 bottomRight;

	private static GameObject borders;

	/// <summary>
	/// Makes (or remakes) the object named name, under parent, holding the four walls, each
	/// borderSize thick.
	/// </summary>
	public static GameObject calcScreenBorders(string name, Transform parent, Camera cam, float borderSize)
	{
		if (cam == null)
		{
			return null;
		}
		float depth = -cam.transform.position.z;
		topLeft = onPlane(cam.ViewportToWorldPoint(new Vector3(0f, 1f, depth)));
		topRight = onPlane(cam.ViewportToWorldPoint(new Vector3(1f, 1f, depth)));
		bottomLeft = onPlane(cam.ViewportToWorldPoint(new Vector3(0f, 0f, depth)));
		bottomRight = onPlane(cam.ViewportToWorldPoint(new Vector3(1f, 0f, depth)));

		if (borders != null)
		{
			Object.Destroy(borders);
		}
		borders = new GameObject(name);
		if (parent != null)
		{
			borders.transform.parent = parent;
		}
		float width = topRight.x - topLeft.x;
		float height = topLeft.y - bottomLeft.y;
		Vector3 centre = (topLeft + bottomRight) / 2f;
		wall("Top", centre + new Vector3(0f, (height + borderSize) / 2f, 0f), new Vector3(width + 2f * borderSize, borderSize, borderSize));
		wall("Bottom", centre - new Vector3(0f, (height + borderSize) / 2f, 0f), new Vector3(width + 2f * borderSize, borderSize, borderSize));
		wall("Left", centre - new Vector3((width + borderSize) / 2f, 0f, 0f), new Vector3(borderSize, height, borderSize));
		wall("Right", centre + new Vector3((width + borderSize) / 2f, 0f, 0f), new Vector3(borderSize, height, borderSize));
		return borders;
	}

	private static Vector3 onPlane(Vector3 p)
	{
		return new Vector3(p.x, p.y, 0f);
	}

	private static void wall(string name, Vector3 position, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = borders.transform;
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
	}
}
