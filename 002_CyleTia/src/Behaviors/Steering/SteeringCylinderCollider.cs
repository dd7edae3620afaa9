/*
 * Models a steering cylinder as a world-space axis segment from bottom to top plus a radius, for
 * point containment tests. Both constructors and both UpdateCollider overloads fill the local
 * center, radius, height and axis. They then cache the two endpoints by pushing local points
 * through the transform's local-to-world matrix, and the constructors register the instance with
 * ColliderRegionManager. InBounds reads only the cached endpoints, the radius and the axis, so
 * after the transform moves the endpoints stay put until an UpdateCollider overload runs.
 */
using UnityEngine;

namespace Behaviors.Steering
{
    public class SteeringCylinderCollider : SteeringCollider
    {
        private Vector3 center;

        private float radius;

        private float height;

        /// <summary>
        /// Axis direction in local terms; InBounds measures angles against it as given, without
        /// passing it through the transform.
        /// </summary>
        private Vector3 orientation;

        private Transform transform;

        private Vector3 top;

        private Vector3 bottom;

        public SteeringCylinderCollider(string name, Transform transf, MonoBehaviour owner, Vector3 _center, float _radius, float _height, Vector3 eulerOrientation)
            : base(name, owner)
        {
            transform = transf;
            center = _center;
            radius = _radius;
            height = _height;
            orientation = eulerOrientation;
            // This constructor offsets top and bottom along local y by half the height whatever
            // eulerOrientation holds; the stored orientation is read later by InBounds.
            top = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y + (height / 2), center.z));
            bottom = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y - (height / 2), center.z));
            ColliderRegionManager.singelton.AddCollider(this);
        }

        public SteeringCylinderCollider(string name, Transform transf, MonoBehaviour owner, CapsuleCollider cCollider)
            : base(name, owner)
        {
            transform = transf;
            center = cCollider.center;
            radius = cCollider.radius;
            height = cCollider.height;
            // CapsuleCollider.direction 0, 1 and 2 pick the local x, y and z axes; any other value
            // also falls to z.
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
            top = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) + (orientation * (height / 2)));
            bottom = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) - (orientation * (height / 2)));
            ColliderRegionManager.singelton.AddCollider(this);
        }

        /// <summary>
        /// The endpoints lie half the height times the length of the given axis vector on each side
        /// of the center, so a unit-length axis keeps them exactly height apart in local space.
        /// </summary>
        public override void UpdateCollider(Vector3 _center, float _radius, float _height, Vector3 eulerOrientation)
        {
            // Here the stored center stays a local point, and the top and bottom lines below
            // move it to world space.
            center = _center;
            radius = _radius;
            height = _height;
            orientation = eulerOrientation;
            top = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) + (orientation * (height / 2)));
            bottom = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) - (orientation * (height / 2)));
        }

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
            // Orientation is a bare axis vector, so top and bottom sit symmetrically about the
            // center along that axis.
            top = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) + (orientation * (height / 2)));
            bottom = transform.localToWorldMatrix.MultiplyPoint(new Vector3(center.x, center.y, center.z) - (orientation * (height / 2)));
        }

        public override void Process()
        {
            
        }

        /// <summary>
        /// a is the point's distance from the axis line through top, and b and c are the signed
        /// lengths of its offsets from top and from bottom along the axis. c &gt;= 0 keeps the
        /// point at or beyond bottom, and c + b &lt;= the endpoint distance keeps it at or before
        /// top. With an identity transform, center at the origin, height 2, up axis and radius 1:
        /// (0.5, 0, 0) gives a = 0.5, b = -1, c = 1, sum 0 &lt;= 2, so it is inside; (0, 1.5, 0)
        /// gives b = 0.5, c = 2.5, sum 3 &gt; 2, so it is outside.
        /// </summary>
        public override bool InBounds(Vector3 pointToCheck)
        {
            Vector3 difference = pointToCheck - top;
            float distance = difference.magnitude;
            float topAngle = Vector3.Angle(difference, orientation);
            float a = distance * Mathf.Sin(topAngle * Mathf.Deg2Rad);
            float b = distance * Mathf.Cos(topAngle * Mathf.Deg2Rad);
            difference = pointToCheck - bottom;
            float bottomAngle = Vector3.Angle(difference, orientation);
            float c = difference.magnitude * Mathf.Cos(bottomAngle * Mathf.Deg2Rad);
            if (a <= radius && c >= 0 && c + b <= Vector3.Distance(top, bottom))
            {
                return true;
            }
            return false;
        }

        public override Vector3 GetNormal(Vector3 pointToCheck)
        {
            Vector3 difference = pointToCheck - center;
            float angle = Vector3.Angle(difference, orientation);
            float a = difference.magnitude * Mathf.Sin(angle * Mathf.Deg2Rad);
            
            if (a <= radius)
            {

            }
            return Vector3.zero;
        }
    }
}
