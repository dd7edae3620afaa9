using UnityEngine;

/// <summary>Looks up scene objects once and keeps them in the caller's field.</summary>
public static class Find
{
	/// <summary>
	/// When field is null, sets it to the T component of the active GameObject named name (left
	/// null when there is none); returns the field.
	/// </summary>
	public static T ComponentIfNull<T>(ref T field, string name) where T : Component
	{
		if (field == null)
		{
			GameObject go = GameObject.Find(name);
			if (go != null)
			{
				field = go.GetComponent<T>();
			}
		}
		return field;
	}
}
