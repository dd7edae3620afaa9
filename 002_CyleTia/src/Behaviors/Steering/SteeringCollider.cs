/*
 * Base type for steering colliders, holding the owner, an optional steering behaviour, the world
 * center and the previous center, and handing every new instance to the ColliderRegionManager
 * singleton. Subclasses override the UpdateCollider overload that fits their Unity collider, plus
 * Process, InBounds, GetNormal and the typed Collide overloads. Collide(SteeringCollider) gives
 * double dispatch: the argument's runtime type selects the overload, and the virtual call selects
 * this object's override.
 */
using UnityEngine;

namespace Behaviors.Steering
{
    public class SteeringCollider
    {
        public MonoBehaviour owner;
        public SteeringBehaviors sBehavior;
        public Transform transform;
        public Vector3 center;
        public Vector3 prevCenter;
        public string name;

        /// <summary>
        /// Grid cell coordinates read by ColliderRegionManager.OverlapSphere, which casts each
        /// component to an int.
        /// </summary>
        private Vector3 _managerIndex;

        public SteeringCollider(string name, MonoBehaviour owner)
        {
            this.name = name;
            this.owner = owner;
            transform = owner.transform;
            center = transform.position;

            ColliderRegionManager.singelton.AddCollider(this);
        }

        /// <summary>
        /// Also stores the behaviour, whose position then drives center in the parameterless
        /// UpdateCollider.
        /// </summary>
        public SteeringCollider(string name, MonoBehaviour owner, SteeringBehaviors sBehavior)
        {
            this.name = name;
            this.owner = owner;
            this.sBehavior = sBehavior;
            transform = owner.transform;
            center = transform.position;

            ColliderRegionManager.singelton.AddCollider(this);
        }

        public Vector3 managerIndex
        {
            get
            {
                return _managerIndex;
            }
            set
            {
                _managerIndex = value;
            }
        }

        /// <summary>
        /// Saves the old center before moving it, so after each call of this overload prevCenter
        /// holds the center from before it; the behaviour's position is used over the Transform
        /// when a behaviour is set.
        /// </summary>
        public virtual void UpdateCollider()
        {
            prevCenter = center;
            if (sBehavior != null)
            {
                center = sBehavior.position;
            }
            else
            {
                center = transform.position;
            }

            Process();
        }

        public virtual void UpdateCollider(Mesh mesh)
        {
            Process();
        }

        public virtual void UpdateCollider(Matrix4x4 localMatrix, Vector3 localPos, Vector3 localScale)
        {

        }

        public virtual void UpdateCollider(Transform trans, Collider col)
        {
            Process();
        }

        public virtual void UpdateCollider(Transform trans, BoxCollider bCollider)
        {
            Process();
        }

        public virtual void UpdateCollider(SphereCollider sCollider)
        {
            Process();
        }

        public virtual void UpdateCollider(CapsuleCollider cCollider)
        {
            Process();
        }

        public virtual void UpdateCollider(Vector3 _center, float _radius, float _height, Vector3 eulerOrientation)
        {
            Process();
        }

        /// <summary>
        /// Compares exact runtime types, so subclasses of these two are not matched and capsule,
        /// cylinder or other colliders lead to no call. The cast argument selects the matching
        /// virtual overload, which runs this object's own override.
        /// </summary>
        public void Collide(SteeringCollider sc)
        {
            if (sc.GetType () == typeof ( SteeringSphereCollider ) )
            {
                Collide ( sc as SteeringSphereCollider );
            }
            else if (sc.GetType () == typeof (SteeringBoxCollider) )
            {
                Collide ( sc as SteeringBoxCollider );
            }
        }

        public virtual void Collide(SteeringBoxCollider sbc)
        {

        }

        public virtual void Collide(SteeringCapsuleCollider scc)
        {

        }

        public virtual void Collide(SteeringCylinderCollider scc)
        {

        }

        public virtual void Collide(SteeringSphereCollider ssc)
        {

        }

        public virtual void Process()
        {

        }

        /// <summary>
        /// By default a collider contains no point and reports a zero normal.
        /// </summary>
        public virtual bool InBounds(Vector3 pointToCheck)
        {
            return false;
        }

        public virtual Vector3 GetNormal(Vector3 pointToCheck)
        {
            return Vector3.zero;
        }
    }
}
