/*
 * Keeps one shared registry of steering colliders and one distance object for every unordered pair
 * of them. The only instance comes from the lazily created singelton property. Adding a collider
 * pairs it with each collider already registered, and removing it drops every pair that contains
 * it. UpdateColliders refreshes and processes all pairs, while UpdateCollider processes only the
 * pairs of one collider.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Behaviors.Steering
{
    public class ColliderManager
    {
        List<SteeringCollider> colliders;
        List<Dictionary<SteeringCollider, float>> others;
        List<ColliderDistanceObject> colliderDistanceObjects;

        static ColliderManager Singelton;

        private ColliderManager()
        {
            colliders = new List<SteeringCollider>();
            others = new List<Dictionary<SteeringCollider, float>>();
            colliderDistanceObjects = new List<ColliderDistanceObject>();
        }

        public static ColliderManager singelton
        {
            get
            {
                if (Singelton == null)
                {
                    Singelton = new ColliderManager();
                }
                return Singelton;
            }
        }

        /// <summary>
        /// Duplicates are ignored. Each new collider is paired with every earlier one, so n
        /// colliders give n(n-1)/2 pairs: the first three give 3 pairs, and a fourth adds 3 more
        /// for 6.
        /// </summary>
        public void AddCollider(SteeringCollider sc)
        {
            if (!colliders.Contains(sc))
            {
                for (int i = 0; i < colliders.Count; i++)
                {
                    colliderDistanceObjects.Add(new ColliderDistanceObject(colliders[i], sc));
                }
                colliders.Add(sc);
            }
        }
        public void RemoveCollider(SteeringCollider sc)
        {
            if (colliders.Contains(sc))
            {
                for (int i = 0; i < colliderDistanceObjects.Count; i++)
                {
                    if (colliderDistanceObjects[i].Contains(sc))
                    {
                        colliderDistanceObjects.RemoveAt(i);
                        // Steps back after RemoveAt so the element shifted into slot i is still
                        // checked.
                        i--;
                    }
                }
                colliders.Remove(sc);
            }
        }

        public void UpdateColliders()
        {
            for (int i = 0; i < colliderDistanceObjects.Count; i++)
            {
                colliderDistanceObjects[i].Update();
                // Collide is called once per pair, on A with B as the argument, after the pair's
                // distance has been recomputed.
                colliderDistanceObjects[i].A.Collide(colliderDistanceObjects[i].B);
            }
        }

        public void UpdateCollider(SteeringCollider sc)
        {
            for (int i = 0; i < colliderDistanceObjects.Count; i++)
            {
                if (colliderDistanceObjects[i].Contains(sc))
                {
                    colliderDistanceObjects[i].Update();
                    colliderDistanceObjects[i].A.Collide(colliderDistanceObjects[i].B);
                }
            }
        }
    }
}
