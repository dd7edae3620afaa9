// Stands in for the Unity engine: simple sphere and box geometry over the colliders that exist; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; }
		}

		// Local box (center, size) that the collider occupies.
		internal virtual Bounds LocalBox()
		{
			return new Bounds(Vector3.zero, Vector3.one);
		}

		public Bounds bounds
		{
			get { return Renderer.WorldBounds(transform, LocalBox()); }
		}

		internal bool IsLive
		{
			get { return enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; }
		}

		// Ray against the collider's shape; distance along the world ray.
		internal virtual bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			return IntersectLocalBox(ray, LocalBox(), out distance, out normal);
		}

		internal bool IntersectLocalBox(Ray ray, Bounds box, out float distance, out Vector3 normal)
		{
			Transform t = transform;
			Vector3 origin = t.InverseTransformPoint(ray.origin);
			Vector3 far = t.InverseTransformPoint(ray.origin + ray.direction);
			Vector3 dir = far - origin;
			normal = Vector3.zero;
			distance = 0f;
			if (dir.sqrMagnitude < 1E-20f)
			{
				return false;
			}
			float localDistance;
			if (!box.IntersectRay(new Ray(origin, dir), out localDistance))
			{
				return false;
			}
			Vector3 localHit = origin + dir.normalized * localDistance;
			Vector3 worldHit = t.TransformPoint(localHit);
			distance = Vector3.Distance(ray.origin, worldHit);
			Vector3 rel = localHit - box.center;
			Vector3 e = box.extents;
			Vector3 n = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float gap = Math.Abs(Math.Abs(rel[i]) - e[i]);
				if (gap < best)
				{
					best = gap;
					n = Vector3.zero;
					n[i] = rel[i] >= 0f ? 1f : -1f;
				}
			}
			normal = t.TransformDirection(n).normalized;
			return true;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			Vector3 normal;
			if (!IsLive || !IntersectRay(ray, out distance, out normal) || distance > maxDistance)
			{
				return false;
			}
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), normal, distance);
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBox()
		{
			return new Bounds(center, size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override Bounds LocalBox()
		{
			return new Bounds(center, Vector3.one * radius * 2f);
		}

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool IntersectRay(Ray ray, out float distance, out Vector3 normal)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction);
			float q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			distance = 0f;
			normal = Vector3.zero;
			if (disc < 0f)
			{
				return false;
			}
			float root = (float)Math.Sqrt(disc);
			float t = -b - root;
			if (t < 0f)
			{
				t = -b + root;
			}
			if (t < 0f)
			{
				return false;
			}
			// A ray that starts inside or on the sphere (q at most zero) reports a hit at distance
			// zero, with the normal taken from the center to the ray origin. Unity's raycasts do
			// not detect a collider that contains the ray origin.
			distance = q <= 0f ? 0f : t;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int direction { get; set; } = 1;

		/// <summary>
		/// Rays go through the base box test against this box. The long side runs along the clamped
		/// direction axis. Rays that pass beside the rounded ends still hit, unlike Unity, which
		/// uses the true capsule shape.
		/// </summary>
		internal override Bounds LocalBox()
		{
			Vector3 size = Vector3.one * radius * 2f;
			size[Mathf.Clamp(direction, 0, 2)] = Math.Max(height, radius * 2f);
			return new Bounds(center, size);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		/// <summary>
		/// Rays and queries test this bounding box, not the mesh triangles as Unity does.
		/// </summary>
		internal override Bounds LocalBox()
		{
			return sharedMesh != null ? sharedMesh.bounds : new Bounds();
		}
	}

	public struct RaycastHit
	{
		Collider m_Collider;
		Vector3 m_Point;
		Vector3 m_Normal;
		float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Vector3 point { get { return m_Point; } set { m_Point = value; } }
		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
	}

	public enum QueryTriggerInteraction
	{
		UseGlobal = 0,
		Ignore = 1,
		Collide = 2
	}

	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public sealed class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		public RigidbodyConstraints constraints { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

		/// <summary>
		/// Velocity changes at once, unlike Unity, which applies forces during the next physics
		/// step. Force and Acceleration are scaled by fixedDeltaTime, and mass is floored at 1E-06
		/// before dividing.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force:
					velocity += force / Math.Max(mass, 1E-06f) * Time.fixedDeltaTime;
					break;
				case ForceMode.Acceleration:
					velocity += force * Time.fixedDeltaTime;
					break;
				case ForceMode.Impulse:
					velocity += force / Math.Max(mass, 1E-06f);
					break;
				default:
					velocity += force;
					break;
			}
		}

		/// <summary>
		/// Both moves set the transform immediately, whereas Unity carries out MovePosition and
		/// MoveRotation during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static bool queriesHitTriggers { get; set; } = true;

		static List<Collider> Colliders(int layerMask, QueryTriggerInteraction triggers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Object o in EngineHost.FindObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				if (c.isTrigger && (triggers == QueryTriggerInteraction.Ignore || (triggers == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers)))
				{
					continue;
				}
				result.Add(c);
			}
			return result;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask, queryTriggerInteraction))
			{
				float distance;
				Vector3 normal;
				if (c.IntersectRay(ray, out distance, out normal) && distance <= maxDistance)
				{
					hits.Add(new RaycastHit(c, ray.GetPoint(distance), normal, distance));
				}
			}
			// Hits come back sorted nearest first, while Unity leaves the order of RaycastAll
			// results undefined. Raycast relies on this sort to take hits[0] as the closest hit.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Colliders(layerMask, queryTriggerInteraction))
			{
				if (c.bounds.SqrDistance(position) <= radius * radius)
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		// The sphere is swept as a ray against boxes grown by the radius.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Colliders(layerMask, queryTriggerInteraction))
			{
				Bounds grown = c.bounds;
				grown.Expand(radius * 2f);
				float distance;
				if (grown.IntersectRay(ray, out distance) && distance <= maxDistance)
				{
					Vector3 point = ray.GetPoint(distance);
					// The normal points from the bounds center toward the swept ray point, not
					// along a surface normal as in Unity. Rays that pass the corners of the grown
					// box count as hits where a true sphere sweep would miss.
					hits.Add(new RaycastHit(c, c.bounds.ClosestPoint(point), (point - c.bounds.center).normalized, distance));
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask, queryTriggerInteraction);
		}
	}
}
