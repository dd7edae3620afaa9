/*
 * Models a box for the steering collision system by keeping eight world-space corners and six face
 * normals, which answer point-containment and nearest-face queries and steer colliding spheres
 * through their behaviour. Corners come either straight from a center and size or from a Unity
 * BoxCollider run through its Transform, and UpdateCollider rebuilds corners and normals from the
 * live collider. Normals are derived from the corners, so corners must be set first. InBounds and
 * GetNormal then read minPt, maxPt and normals as shared state, and each instance is handed to the
 * ColliderRegionManager singleton on construction.
 */
using UnityEngine;

namespace Behaviors.Steering
{
    public partial class SteeringBoxCollider : SteeringCollider
    {
        public Vector3 size;
        /// <summary>
        /// Half of each edge length; all corner building offsets the center by this.
        /// </summary>
        private Vector3 half;

        /// <summary>
        /// Corners 0 and 7 of pts; InBounds tests the first three normals against minPt and the
        /// last three against maxPt.
        /// </summary>
        private Vector3 minPt, maxPt;
        /// <summary>
        /// Corner order: 0 is the minimum corner, 1 to 3 step from it along x, y and z, 4 to 6 step
        /// back from the maximum along x, y and z, and 7 is the maximum; DefineNormals depends on
        /// this order.
        /// </summary>
        private Vector3[] pts;
        private Vector3[] normals;

        /// <summary>
        /// Cached from the Transform by DefinePoints, so only the second constructor and
        /// UpdateCollider set them.
        /// </summary>
        private Matrix4x4 localToWorld, worldToLocal;

        /// <summary>
        /// Builds an axis-aligned box from a center and size with no transform, replacing the
        /// center the base constructor took from the owner's position. Example: center (0,0,0) and
        /// size (2,4,2) give half (1,2,1), minPt (-1,-2,-1) and maxPt (1,2,1).
        /// </summary>
        public SteeringBoxCollider(string name, MonoBehaviour owner, Vector3 _center, Vector3 _size) : base(name, owner)
        {
            center = _center;
            size = _size;
            half = size / 2;
            minPt = new Vector3(center.x - half.x, center.y - half.y, center.z - half.z);
            maxPt = new Vector3(center.x + half.x, center.y + half.y, center.z + half.z);
            pts = new Vector3[8];
            pts[0] = minPt;
            pts[1] = new Vector3(maxPt.x, minPt.y, minPt.z);
            pts[2] = new Vector3(minPt.x, maxPt.y, minPt.z);
            pts[3] = new Vector3(minPt.x, minPt.y, maxPt.z);
            pts[4] = new Vector3(minPt.x, maxPt.y, maxPt.z);
            pts[5] = new Vector3(maxPt.x, minPt.y, maxPt.z);
            pts[6] = new Vector3(maxPt.x, maxPt.y, minPt.z);
            pts[7] = maxPt;
            normals = new Vector3[6];
            DefineNormals();

            ColliderRegionManager.singelton.AddCollider(this);
        }
        /// <summary>
        /// Builds the box from a Unity BoxCollider: its local center is moved to world space here,
        /// and DefinePoints then applies the full transform, including rotation and scale, to the
        /// corners.
        /// </summary>
        public SteeringBoxCollider(string name, Transform transf, MonoBehaviour owner, BoxCollider bCollider) : base(name, owner)
        {
            Matrix4x4 localMatrix = transf.localToWorldMatrix;

            center = localMatrix.MultiplyPoint(bCollider.center);
            size = bCollider.size;
            half = this.size / 2;
            pts = new Vector3[8];
            DefinePoints(transf);
            normals = new Vector3[6];
            DefineNormals();

            ColliderRegionManager.singelton.AddCollider(this);
        }

        /// <summary>
        /// Refreshes the box from the live BoxCollider; DefinePoints must run before DefineNormals
        /// because the normals are computed from pts, minPt and maxPt. The base call only runs
        /// Process, and this overload leaves prevCenter unchanged.
        /// </summary>
        public override void UpdateCollider(Transform transf, BoxCollider bCollider)
        {
            center = transf.localToWorldMatrix.MultiplyPoint(bCollider.center);
            size = bCollider.size;
            half = size / 2;
            DefinePoints(transf);
            DefineNormals();
            base.UpdateCollider(transf, bCollider);
        }

        /// <summary>
        /// Takes the world center back to local space, offsets it by half along each axis to get
        /// the eight local corners, moves each to world space, then restores the world center. With
        /// an identity transform this yields the same corners as the first constructor.
        /// </summary>
        private void DefinePoints(Transform transf)
        {
            worldToLocal = transf.worldToLocalMatrix;

            localToWorld = transf.localToWorldMatrix;

            center = worldToLocal.MultiplyPoint(center);


            pts[0] = localToWorld.MultiplyPoint(new Vector3(center.x - half.x, center.y - half.y, center.z - half.z));
            pts[1] = localToWorld.MultiplyPoint(new Vector3(center.x + half.x, center.y - half.y, center.z - half.z));
            pts[2] = localToWorld.MultiplyPoint(new Vector3(center.x - half.x, center.y + half.y, center.z - half.z));
            pts[3] = localToWorld.MultiplyPoint(new Vector3(center.x - half.x, center.y - half.y, center.z + half.z));
            pts[4] = localToWorld.MultiplyPoint(new Vector3(center.x - half.x, center.y + half.y, center.z + half.z));
            pts[5] = localToWorld.MultiplyPoint(new Vector3(center.x + half.x, center.y - half.y, center.z + half.z));
            pts[6] = localToWorld.MultiplyPoint(new Vector3(center.x + half.x, center.y + half.y, center.z - half.z));
            pts[7] = localToWorld.MultiplyPoint(new Vector3(center.x + half.x, center.y + half.y, center.z + half.z));

            minPt = pts[0];
            maxPt = pts[7];

            center = localToWorld.MultiplyPoint(center);
        }

        private void DefineNormals()
        {
            // Each normal is the cross product of two edges leaving a shared corner, minPt for the
            // first three and maxPt for the last three. Example for half (1,1,1): minPt - pts[2] =
            // (0,-2,0) and minPt - pts[1] = (-2,0,0) cross to (0,0,-4), normalized to (0,0,-1),
            // the face at minimum z.
            normals[0] = Vector3.Cross(minPt - pts[2], minPt - pts[1]).normalized;
            normals[1] = Vector3.Cross(minPt - pts[3], minPt - pts[2]).normalized;
            normals[2] = Vector3.Cross(minPt - pts[1], minPt - pts[3]).normalized;
            normals[3] = Vector3.Cross(maxPt - pts[4], maxPt - pts[5]).normalized;
            normals[4] = Vector3.Cross(maxPt - pts[5], maxPt - pts[6]).normalized;
            normals[5] = Vector3.Cross(maxPt - pts[6], maxPt - pts[4]).normalized;
        }

        public override void Process()
        {

        }

        /// <summary>
        /// Treats the box as six planes, each through minPt or maxPt with its normal; a point on
        /// the positive side of any plane is outside. Points lying exactly on a face count as
        /// inside because the test is strictly greater than zero.
        /// </summary>
        public override bool InBounds(Vector3 pointToCheck)
        {
            for (int nCnt = 0; nCnt < normals.Length; nCnt++)
            {
                float d;
                if (nCnt < 3)
                {
                    d = -Vector3.Dot(normals[nCnt], minPt);
                    if (Vector3.Dot(normals[nCnt], pointToCheck) + d > 0)
                    {
                        return false;
                    }
                }
                else
                {
                    d = -Vector3.Dot(normals[nCnt], maxPt);
                    if (Vector3.Dot(normals[nCnt], pointToCheck) + d > 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override Vector3 GetNormal(Vector3 pointToCheck)
        {
            for (int nCnt = 0; nCnt < normals.Length; nCnt++)
            {
            }
            // Picks the world axis direction of the face whose coordinate is nearest the point,
            // comparing one axis per face. Example with minPt (-1,-1,-1), maxPt (1,1,1) and point
            // (0.9,0,0): dR = 0.1 is smallest, so the result is Vector3.right. On ties the face
            // checked first wins, since each test is strictly less.
            Vector3 returnVec = Vector3.zero;
            float smallest = float.PositiveInfinity;
            float dL = Mathf.Abs(pointToCheck.x - minPt.x);
            float dR = Mathf.Abs(pointToCheck.x - maxPt.x);
            float dU = Mathf.Abs(pointToCheck.y - minPt.y);
            float dD = Mathf.Abs(pointToCheck.y - maxPt.y);
            float dF = Mathf.Abs(pointToCheck.z - minPt.z);
            float dN = Mathf.Abs(pointToCheck.z - maxPt.z);

            if (dL < smallest)
            {
                smallest = dL;
                returnVec = Vector3.left;
            }
            if (dR < smallest)
            {
                smallest = dR;
                returnVec = Vector3.right;
            }
            if (dU < smallest)
            {
                smallest = dU;
                returnVec = Vector3.down;
            }
            if (dD < smallest)
            {
                smallest = dD;
                returnVec = Vector3.up;
            }
            if (dF < smallest)
            {
                smallest = dF;
                returnVec = Vector3.back;
            }
            if (dN < smallest)
            {
                smallest = dN;
                returnVec = Vector3.forward;
            }
            return returnVec;
        }

        public override void Collide(SteeringSphereCollider ssc)
        {
            base.Collide(ssc);

            // Only spheres driven by a steering behaviour are corrected; others get nothing beyond
            // the base call.
            if (ssc.sBehavior != null)
            {
                // Builds a probe point one sphere radius from the sphere center along the
                // box-to-sphere direction, then shifts it by the sphere's velocity. Example: box
                // center (0,0,0), sphere center (4,0,0) and radius 1 give scale 0.25, offset
                // (1,0,0) and probe (5,0,0) plus velocity.
                Vector3 overlapDelta = ssc.center - center;

                float overlap = Vector3.Distance(ssc.center, center);
                overlap = ssc.radius / overlap;
                overlapDelta *= overlap;
                overlapDelta += ssc.center;
                overlapDelta += ssc.sBehavior.velocity;

                Vector3 normal;
                Vector3 penetration;

                // The normal and penetration found for the probe are passed to the sphere's
                // behaviour through CorrectCollision.
                GetNormalAndPenetration(overlapDelta, out normal, out penetration);

                ssc.sBehavior.CorrectCollision(normal, penetration);
            }
        }
    }
}
