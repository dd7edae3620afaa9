// Stands in for the Unity engine: renderers keep their materials and state; nothing draws.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_MaterialsInstanced;

		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }

		internal override void OnCloned()
		{
			m_Materials = (Material[])m_Materials.Clone();
			m_MaterialsInstanced = false;
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
				{
					m_Materials = new Material[1];
				}
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_MaterialsInstanced = false;
			}
		}

		// Like Unity: the first use of material(s) gives this renderer its own copies.
		public Material material
		{
			get
			{
				InstanceMaterials();
				return m_Materials.Length > 0 ? m_Materials[0] : null;
			}
			set
			{
				sharedMaterial = value;
				m_MaterialsInstanced = true;
			}
		}

		public Material[] materials
		{
			get
			{
				InstanceMaterials();
				return (Material[])m_Materials.Clone();
			}
			set
			{
				m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
				m_MaterialsInstanced = true;
			}
		}

		void InstanceMaterials()
		{
			if (m_MaterialsInstanced)
			{
				return;
			}
			m_MaterialsInstanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				if (m_Materials[i] != null)
				{
					Material copy = new Material(m_Materials[i]);
					copy.name = m_Materials[i].name + " (Instance)";
					m_Materials[i] = copy;
				}
			}
		}

		internal virtual Bounds LocalBounds()
		{
			MeshFilter filter = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
			if (filter != null && filter.sharedMesh != null)
			{
				return filter.sharedMesh.bounds;
			}
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		public Bounds bounds
		{
			get { return WorldBounds(transform, LocalBounds()); }
		}

		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 c = local.center;
			Vector3 e = local.extents;
			Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
				world.Encapsulate(t.TransformPoint(corner));
			}
			return world;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Instanced;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set
			{
				m_Mesh = value;
				m_Instanced = false;
			}
		}

		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
				{
					m_Mesh = new Mesh();
					m_Instanced = true;
				}
				else if (!m_Instanced)
				{
					m_Mesh = Object.Instantiate(m_Mesh);
					m_Instanced = true;
				}
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_Instanced = true;
			}
		}
	}

	public sealed class LineRenderer : Renderer
	{
		List<Vector3> m_Positions = new List<Vector3>();

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public bool useWorldSpace { get; set; } = true;
		public bool loop { get; set; }

		internal override void OnCloned()
		{
			base.OnCloned();
			m_Positions = new List<Vector3>(m_Positions);
		}

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				while (m_Positions.Count < value)
				{
					m_Positions.Add(Vector3.zero);
				}
				if (m_Positions.Count > value)
				{
					m_Positions.RemoveRange(value, m_Positions.Count - value);
				}
			}
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return m_Positions[index];
		}

		public void SetPositions(Vector3[] positions)
		{
			m_Positions = new List<Vector3>(positions);
		}

		public void SetWidth(float start, float end)
		{
			startWidth = start;
			endWidth = end;
		}

		public void SetColors(Color start, Color end)
		{
			startColor = start;
			endColor = end;
		}

		internal override Bounds LocalBounds()
		{
			Bounds b = new Bounds(m_Positions.Count > 0 ? m_Positions[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 p in m_Positions)
			{
				b.Encapsulate(p);
			}
			return b;
		}
	}
}
