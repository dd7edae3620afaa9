/*
 * Lets a sphere-shaped steering agent find and respond to nearby colliders each time Process runs.
 * Process gathers sphere colliders from the agent's own cell of ColliderRegionManager's grid, and
 * mesh triangles from that cell and its x-y neighbours. It tests sphere overlap and triangle edge
 * hits, then raycasts along the behavior's velocity and feeds any hit into CorrectCollision on the
 * SteeringBehaviors. The scratch lists filled at the start of Process are emptied at its end.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Behaviors.Steering
{
    public class SteeringSphereCollider : SteeringCollider
    {
        public float radius;

        private Collider[] hits;

        private Vector3[] neighbors;

        private Vector3 normal;

        /// <summary>
        /// Together with the triangle list, a scratch list with room for 2000 entries reserved up
        /// front. Both are cleared only at the end of Process, so if Process stops early through an
        /// exception, the stale entries remain for the next call.
        /// </summary>
        private List<SteeringCollider> colliders = new List<SteeringCollider>(2000);

        public SteeringSphereCollider(string name, MonoBehaviour owner, Matrix4x4 localMatrix, Vector3 localPos, Vector3 localScale)
            : base(name, owner)
        {
            center = localMatrix.MultiplyPoint(localPos);
            radius = radius * localScale.x;
        }

        public SteeringSphereCollider(string name, Transform transf, MonoBehaviour owner, SphereCollider sCollider)
            : base(name, owner)
        {
            transform = transf;
            // The center is the SphereCollider's local center in world space, the radius is scaled
            // by the x scale alone, and the stored name becomes the transform's name.
            center = transf.localToWorldMatrix.MultiplyPoint(sCollider.center);
            radius = sCollider.radius * transf.localScale.x;
            this.name = transf.name;
        }

        public SteeringSphereCollider(string name, SteeringBehaviors sBehavior, Transform transf, MonoBehaviour owner, SphereCollider sCollider)
            : base(name, owner, sBehavior)
        {
            transform = transf;
            // With a SteeringBehaviors attached, the center comes from the behavior's position
            // rather than from the transform.
            center = sBehavior.position;
            radius = sCollider.radius * transf.localScale.x;
            this.name = transf.name;
        }

        public SteeringSphereCollider(string name, SteeringBehaviors sBehavior, Transform transf, MonoBehaviour owner, float radius)
            : base(name, owner, sBehavior)
        {
            transform = transf;
            center = sBehavior.position;
            this.radius = radius * transf.localScale.x;
            this.name = transf.name;
        }

        public override void UpdateCollider(Matrix4x4 localMatrix, Vector3 localPos, Vector3 localScale)
        {
            center = localMatrix.MultiplyPoint(localPos);
            radius = radius * localScale.x;
            base.UpdateCollider(localMatrix, localPos, localScale);
        }

        public override void UpdateCollider(SphereCollider sCollider)
        {
            // The behavior's position wins when there is one; otherwise the local center's x and
            // y, scaled by the matching local scale and with z set to 0, are moved to world space.
            if (sBehavior != null)
            {
                center = sBehavior.position;
            }
            else
            {
                center = transform.localToWorldMatrix.MultiplyPoint(new Vector3(sCollider.center.x * transform.localScale.x, sCollider.center.y * transform.localScale.y, 0f));
            }
            radius = sCollider.radius * transform.localScale.x;
            base.UpdateCollider(sCollider);
        }

        public override void UpdateCollider()
        {
            base.UpdateCollider();
        }

        List<KeyValuePair<Triangle, SteeringMeshCollider>> triangles = new List<KeyValuePair<Triangle, SteeringMeshCollider>>(2000);

        public override void Process()
        {
            // managerIndex holds this sphere's grid cell as float components cast to ints. Spheres
            // come from this cell alone, while triangles come from the cell and each of its up to
            // eight neighbours in x and y at the same z, bounds-checked per axis; a sphere in cell
            // (0, 0, z) gathers triangles from (0,0), (0,1), (1,0) and (1,1).
            colliders.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x, (int)managerIndex.y, (int)managerIndex.z].colliders);
            triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x, (int)managerIndex.y, (int)managerIndex.z].triangles);
            if ((int)managerIndex.y - 1 >= 0)
            {
                triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x, (int)managerIndex.y - 1, (int)managerIndex.z].triangles);
            }
            if ((int)managerIndex.y + 1 < ColliderRegionManager.singelton.terminalColliderRegions.GetLength(1))
            {
                triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x, (int)managerIndex.y + 1, (int)managerIndex.z].triangles);
            }
            if ((int)managerIndex.x - 1 >= 0)
            {
                triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x - 1, (int)managerIndex.y, (int)managerIndex.z].triangles);
            }
            if ((int)managerIndex.x - 1 >= 0)
            {
                if ((int)managerIndex.y - 1 >= 0)
                {
                    triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x - 1, (int)managerIndex.y - 1, (int)managerIndex.z].triangles);
                }
            }
            if ((int)managerIndex.x - 1 >= 0)
            {
                if ((int)managerIndex.y + 1 < ColliderRegionManager.singelton.terminalColliderRegions.GetLength(1))
                {
                    triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x - 1, (int)managerIndex.y + 1, (int)managerIndex.z].triangles);
                }
            }
            if ((int)managerIndex.x + 1 < ColliderRegionManager.singelton.terminalColliderRegions.GetLength(0))
            {
                triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x + 1, (int)managerIndex.y, (int)managerIndex.z].triangles);
            }
            if ((int)managerIndex.x + 1 < ColliderRegionManager.singelton.terminalColliderRegions.GetLength(0))
            {
                if ((int)managerIndex.y - 1 >= 0)
                {
                    triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x + 1, (int)managerIndex.y - 1, (int)managerIndex.z].triangles);
                }
            }
            if ((int)managerIndex.x + 1 < ColliderRegionManager.singelton.terminalColliderRegions.GetLength(0))
            {
                if ((int)managerIndex.y + 1 < ColliderRegionManager.singelton.terminalColliderRegions.GetLength(1))
                {
                    triangles.AddRange(ColliderRegionManager.singelton.terminalColliderRegions[(int)managerIndex.x + 1, (int)managerIndex.y + 1, (int)managerIndex.z].triangles);
                }
            }
            for (int i = 0; i < colliders.Count; i++)
            {
                // The exact-type check skips subclasses of SteeringSphereCollider. The other
                // sphere's Collide receives this sphere and corrects this sphere's behavior: with
                // this center at (0,0,0) and the other at (2,0,0), the normal is (1,0,0) and the
                // offset (0.5,0,0).
                if (this != colliders[i] && colliders[i].GetType() == typeof(SteeringSphereCollider) && InBounds((SteeringSphereCollider)colliders[i]))
                {
                    colliders[i].Collide(this);
                }
            }
            for (int i = 0; i < triangles.Count; i++)
            {
                // A triangle whose edge meets this sphere is outlined in blue and passed on to the
                // velocity-based check against its a-c edge.
                if (triangles[i].Key.CheckCollision(this))
                {
                    Debug.DrawLine(triangles[i].Key.Pts[0], triangles[i].Key.Pts[1], Color.blue);
                    Debug.DrawLine(triangles[i].Key.Pts[0], triangles[i].Key.Pts[2], Color.blue);
                    Debug.DrawLine(triangles[i].Key.Pts[1], triangles[i].Key.Pts[2], Color.blue);
                    InBounds(triangles[i].Key, triangles[i].Value, i);
                }
            }

            Vector3 ss = Vector3.zero;
            // Casts along the velocity direction for the speed plus the radius, with ss receiving
            // the hit point. sBehavior is read without a null check, so Process needs a sphere
            // built with a SteeringBehaviors.
            KeyValuePair<Triangle, SteeringMeshCollider> col = ColliderRegionManager.singelton.Raycast(this, triangles, sBehavior.velocity.normalized, (sBehavior.velocity.magnitude + radius), out ss);
            if (col.Key != null)
            {
                if (col.Value.sBehavior != null)
                {
                    // Uses the hit triangle's a-c normal. The offset reduces to the predicted
                    // center minus the hit point, plus the velocity direction times (radius +
                    // deltaTime): center (0,0), velocity (2,0), radius 0.5, hit (1.5,0) and
                    // deltaTime 0.02 give (1.02, 0). A mesh with a behavior also passes its own
                    // velocity.
                    sBehavior.CorrectCollision(col.Key.Normals[2], ((center + sBehavior.velocity) - ss - ((-sBehavior.velocity.normalized) * radius) - ((-sBehavior.velocity.normalized) * Time.deltaTime)), col.Value.sBehavior.velocity);
                }
                else
                {
                    Debug.DrawLine(ss, ss - Vector3.Project(ss - center + sBehavior.velocity, col.Key.Normals[2]), Color.green, .1f);
                    sBehavior.CorrectCollision(col.Key.Normals[2], ((center + sBehavior.velocity) - ss - ((-sBehavior.velocity.normalized) * radius) - ((-sBehavior.velocity.normalized) * Time.deltaTime)));
                }
            }

            colliders.Clear();
            triangles.Clear();
        }

        private UnityEngine.Vector2 intersection;

        /// <summary>
        /// A point exactly radius away counts as inside; only a strictly larger distance is
        /// outside.
        /// </summary>
        public override bool InBounds(Vector3 pointToCheck)
        {
            if (UnityEngine.Vector3.Distance(center, pointToCheck) > radius)
            {
                return false;
            }
            return true;
        }

        private float distance;

        private float angle;

        /// <summary>
        /// Tests the segment from the center to one radius past the predicted next center against
        /// the triangle's a-c edge alone. On a hit, the two lines' coefficients give a 2D
        /// intersection, widened with z 0, and the correction is the predicted center's offset from
        /// it projected on the inverted a-c normal. For a (0,0) and c (2,0) the normal is (0,-1),
        /// so predicted center (1,0.3) and intersection (1,0) give (0,0.3).
        /// </summary>
        public bool InBounds(Triangle triToCheck, SteeringMeshCollider collider, int index)
        {
            Debug.DrawLine(center, center + (-triToCheck.Normals[2] * radius), Color.red);
            Debug.DrawLine(center, center + sBehavior.velocity + (sBehavior.velocity.normalized * radius), Color.blue);
            if (AdvancedMath.LineSegIntersect(center, center + sBehavior.velocity + (sBehavior.velocity.normalized * radius), triToCheck.Pts[0], triToCheck.Pts[2]))
            {
                AdvancedMath.CoEffs temp1 = AdvancedMath.SolvePolynomial(new UnityEngine.Vector2[] { center, center + sBehavior.velocity + (sBehavior.velocity.normalized * radius) });
                intersection = AdvancedMath.GetIntersection(temp1, triToCheck.CoEffs[2]);
                distance = Vector3.Distance(intersection, center + sBehavior.velocity);
                if (collider.sBehavior != null)
                {
                    sBehavior.CorrectCollision(triToCheck.Normals[2], Vector3.Project(((center + sBehavior.velocity) - (Vector3)intersection), -triToCheck.Normals[2]), collider.sBehavior.velocity);
                    Debug.Log(Vector3.Project(((center + sBehavior.velocity) - (Vector3)intersection), -triToCheck.Normals[2]));
                }
                else
                {
                    sBehavior.CorrectCollision(triToCheck.Normals[2], Vector3.Project(((center + sBehavior.velocity) - (Vector3)intersection), -triToCheck.Normals[2]));
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Touching counts as overlap: centers 3 apart with radii 1 and 2 collide.
        /// </summary>
        public bool InBounds(SteeringSphereCollider collider)
        {
            if (UnityEngine.Vector3.Distance(center, collider.center) > (radius + collider.radius))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Unit vector from the given point toward the center, e.g. (0,-1,0) for a point at (0,2,0)
        /// with the center at the origin; Unity gives zero when the point sits on the center.
        /// </summary>
        public override Vector3 GetNormal(Vector3 pointToCheck)
        {
            UnityEngine.Vector3 temp = center - pointToCheck;
            return temp.normalized;
        }

        public override void Collide(SteeringBoxCollider sbc)
        {
            base.Collide(sbc);
        }

        /// <summary>
        /// The correction goes to the other sphere: its behavior receives the direction from its
        /// center toward this center and a quarter of the vector between the centers. Nothing
        /// happens when the other sphere has no behavior.
        /// </summary>
        public override void Collide(SteeringSphereCollider ssc)
        {
            base.Collide(ssc);
            if (ssc.sBehavior != null)
            {
                ssc.sBehavior.CorrectCollision(GetNormal(ssc.center), (center - ssc.center) / 4.0f);
            }
        }
    }
}
