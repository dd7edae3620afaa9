// Stands in for the Unity engine: a mesh keeps its data; nothing draws it.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Vector2[] m_UV = new Vector2[0];
		Vector2[] m_UV2 = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		Bounds m_Bounds;

		public Mesh()
		{
		}

		internal override void OnCloned()
		{
			m_Vertices = (Vector3[])m_Vertices.Clone();
			m_Normals = (Vector3[])m_Normals.Clone();
			m_Tangents = (Vector4[])m_Tangents.Clone();
			m_UV = (Vector2[])m_UV.Clone();
			m_UV2 = (Vector2[])m_UV2.Clone();
			m_Colors = (Color[])m_Colors.Clone();
			m_SubMeshes = new List<int[]>(m_SubMeshes);
		}

		public int vertexCount { get { return m_Vertices.Length; } }

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_UV.Clone(); }
			set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
		}

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[m_Colors.Length];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = m_Colors[i];
				}
				return result;
			}
			set
			{
				m_Colors = new Color[value == null ? 0 : value.Length];
				for (int i = 0; i < m_Colors.Length; i++)
				{
					m_Colors[i] = value[i];
				}
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] sub in m_SubMeshes)
				{
					all.AddRange(sub);
				}
				return all.ToArray();
			}
			set
			{
				// The indices are stored without checking them against vertexCount, and bounds are
				// left unchanged until RecalculateBounds is called. Unity rejects out-of-range
				// indices with an error, and it recalculates bounds when triangles are assigned.
				m_SubMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() };
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new int[0]);
				}
				while (m_SubMeshes.Count > value && m_SubMeshes.Count > 1)
				{
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				}
			}
		}

		public Bounds bounds
		{
			get { return m_Bounds; }
			set { m_Bounds = value; }
		}

		public void SetTriangles(int[] triangles, int submesh)
		{
			// An index past the last submesh grows subMeshCount here. Unity instead logs an error
			// for a submesh index that is out of bounds and leaves the mesh unchanged.
			subMeshCount = System.Math.Max(subMeshCount, submesh + 1);
			m_SubMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
		}

		public void SetTriangles(List<int> triangles, int submesh)
		{
			SetTriangles(triangles.ToArray(), submesh);
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_UV = new Vector2[0];
			m_UV2 = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes = new List<int[]> { new int[0] };
			m_Bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = new Bounds();
				return;
			}
			Vector3 min = m_Vertices[0];
			Vector3 max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			m_Bounds = new Bounds();
			m_Bounds.SetMinMax(min, max);
		}

		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[m_Vertices.Length];
			int[] tris = triangles;
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				int a = tris[i];
				int b = tris[i + 1];
				int c = tris[i + 2];
				if (a >= normals.Length || b >= normals.Length || c >= normals.Length)
				{
					continue;
				}
				Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				normals[a] += n;
				normals[b] += n;
				normals[c] += n;
			}
			for (int i = 0; i < normals.Length; i++)
			{
				normals[i] = normals[i].normalized;
			}
			m_Normals = normals;
		}

		public void MarkDynamic()
		{
		}
	}
}
