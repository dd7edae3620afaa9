using UnityEngine;

namespace Behaviors.Steering
{
	public partial class SteeringBoxCollider
	{
		/// <summary>
		/// The outward normal of the face nearest the point (as GetNormal), and how far the point
		/// has gone in past that face, as a vector pointing into the box (zero when outside).
		/// </summary>
		public void GetNormalAndPenetration(Vector3 point, out Vector3 normal, out Vector3 penetration)
		{
			normal = GetNormal(point);
			Vector3 face = Vector3.Dot(normal, Vector3.one) > 0 ? maxPt : minPt;
			float depth = Vector3.Dot(face - point, normal);
			penetration = depth > 0f ? -normal * depth : Vector3.zero;
		}
	}
}
