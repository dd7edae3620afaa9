using UnityEngine;

/// <summary>
/// Marks a slot on a membrane where a transporter can sit; insideNormal points into the cell.
/// </summary>
public class MagnetGizmo : MonoBehaviour
{
	public Vector3 insideNormal;
	/// <summary>The membrane voltage at this slot (drawn by HudLines).</summary>
	public float localVoltage;

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(transform.position, transform.position + insideNormal);
	}
}
