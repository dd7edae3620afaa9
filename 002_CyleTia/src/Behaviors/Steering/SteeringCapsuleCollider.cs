/*
 * Models a capsule as a segment between two end-cap sphere centers, top and bottom, plus a radius,
 * built from a Unity CapsuleCollider. The axis comes from the collider's direction value, and the
 * cap centers are placed along it in local space and then moved to world space with the stored
 * Transform, both at construction and in UpdateCollider. InBounds tests a point against the
 * cylindrical middle and against both cap spheres.
 */
using UnityEngine;

namespace Behaviors.Steering
{
    public class SteeringCapsuleCollider : SteeringCollider
    {
        public float radius;
        private float height;
        /// <summary>
        /// Local unit axis: right for direction 0, up for 1, forward for any other value.
        /// </summary>
        private Vector3 orientation;
        private Vector3 top, bottom;
        /// <summary>
        /// Kept so UpdateCollider can reuse the Transform given at construction; it hides the base
        /// class field of the same name.
        /// </summary>
        private Transform transform;

        public SteeringCapsuleCollider(string name, Transform transf, MonoBehaviour owner, CapsuleCollider cCollider) : base(name, owner)
        {
            transform = transf;
            // center stays in the collider's local space, while top and bottom become world
            // points.
            center = cCollider.center;
            radius = cCollider.radius;
            height = cCollider.height;

            if (cCollider.direction == 0)
            {
                orientation = Vector3.right;
            }
            else if (cCollider.direction == 1)
            {
                orientation = Vector3.up;
            }
            else
            {
                orientation = Vector3.forward;
            }

            // Each cap center sits height / 2 - radius from the center along the axis. Example:
            // height 2 and radius 0.5 place them 0.5 either side of the center before the
            // transform.
            top = transf.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) + orientation * (height / 2 - radius));
            bottom = transf.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) - orientation * (height / 2 - radius));

            ColliderRegionManager.singelton.AddCollider(this);
        }

        /// <summary>
        /// Repeats the constructor's math with the live collider values and the stored Transform,
        /// then lets the base run Process.
        /// </summary>
        public override void UpdateCollider(CapsuleCollider cCollider)
        {
            center = cCollider.center;
            radius = cCollider.radius;
            height = cCollider.height;
            if (cCollider.direction == 0)
            {
                orientation = Vector3.right;
            }
            else if (cCollider.direction == 1)
            {
                orientation = Vector3.up;
            }
            else
            {
                orientation = Vector3.forward;
            }

            top = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) + orientation * (height / 2 - radius));
            bottom = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) - orientation * (height / 2 - radius));

            base.UpdateCollider(cCollider);
        }

        public override void Process()
        {

        }

        public override bool InBounds(Vector3 pointToCheck)
        {
            // Splits the offset from top into a part across the axis (distMid) and a signed part
            // along it (distInnerMid), and projects the offset from bottom onto the axis as
            // lowerDist.
            Vector3 diffInner = pointToCheck - top;
            float distPoint = diffInner.magnitude;
            float wow = Vector3.Angle(diffInner, orientation);

            float distMid = distPoint * Mathf.Sin(wow * Mathf.Deg2Rad);
            float distInnerMid = distPoint * Mathf.Cos(wow * Mathf.Deg2Rad);

            Vector3 diffLower = pointToCheck - bottom;
            float lowerAngle = Vector3.Angle(diffLower, orientation);
            float lowerDist = diffLower.magnitude * Mathf.Cos(lowerAngle * Mathf.Deg2Rad);

            // Inside means within radius of the axis and between the caps, or within radius of
            // either cap center. Example with an identity transform, axis up, bottom (0,0,0) and
            // top (0,1,0): point (0.2,0.3,0) gives distMid 0.2, lowerDist 0.3 and distInnerMid
            // -0.7, and -0.4 <= 1, so it is inside when radius is at least 0.2.
            if ((distMid <= radius && lowerDist >= 0 && lowerDist + distInnerMid <= Vector3.Distance(top, bottom)) || (Vector3.Distance(top, pointToCheck) <= radius || Vector3.Distance(bottom, pointToCheck) <= radius))
            {
                return true;
            }
            return false;
        }

        public override Vector3 GetNormal(Vector3 pointToCheck)
        {
            Vector3 diff = pointToCheck - center;
            float angle = Vector3.Angle(diff, orientation);
            float dist = diff.magnitude * Mathf.Sin(angle * Mathf.Deg2Rad);

            if (dist <= radius)
            {

            }
            return Vector3.zero;
        }
    }
}
