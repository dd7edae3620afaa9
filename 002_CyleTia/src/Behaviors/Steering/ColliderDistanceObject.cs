/*
 * Stores one pair of steering colliders together with the distance between their centers. The
 * distance is computed when the pair is created and again on each Update call; A and B expose the
 * two members for pairwise processing.
 */
using UnityEngine;

namespace Behaviors.Steering
{
    public class ColliderDistanceObject
    {
        SteeringCollider a;
        SteeringCollider b;
        float distance;

        public ColliderDistanceObject(SteeringCollider first, SteeringCollider second)
        {
            a = first;
            b = second;
            distance = Vector3.Distance(a.center, b.center);
        }

        public void Update()
        {
            distance = Vector3.Distance(a.center, b.center);
        }

        /// <summary>
        /// Matches when the collider is either member of the pair, compared with ==. The manager
        /// uses this to find every pair that involves a given collider.
        /// </summary>
        public bool Contains(SteeringCollider collider)
        {
            if (a == collider ||
                b == collider)
            {
                return true;
            }
            return false;
        }

        public SteeringCollider A
        {
            get { return a; }
        }

        public SteeringCollider B
        {
            get { return b; }
        }
    }
}
