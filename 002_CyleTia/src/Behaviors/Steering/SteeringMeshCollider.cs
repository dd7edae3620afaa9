/*
 * Turns a mesh into world-space Triangle objects that steering spheres can test against, and keeps
 * them in step as the mesh changes. The constructor builds one Triangle per index triple, picks an
 * alternating subset as edge triangles, and registers the collider with ColliderRegionManager.
 * UpdateCollider re-reads vertex positions from a mesh, moves them to world space, computes
 * per-edge perpendiculars in 2D mode, and then rewrites the existing Triangle instances in place.
 * In 2D mode, Triangle caches per-edge normals and line coefficients from AdvancedMath so that
 * CheckCollision can test a sphere against its edges.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Behaviors.Steering
{
    public class SteeringMeshCollider : SteeringCollider
    {
        public bool is2D = false;

        private Mesh mesh;

        private Vector3[] _vertexPositions;

        public Vector3[] vertexPositions
        {
            get { return _vertexPositions; }
            set { _vertexPositions = value; }
        }

        /// <summary>
        /// Flat index list in groups of three, taken once from the constructor's mesh and reused by
        /// every UpdateCollider call.
        /// </summary>
        private int[] _triangleVerts;

        public int[] triangleVerts
        {
            get { return _triangleVerts; }
            set { _triangleVerts = value; }
        }

        private Vector3[] _triangleIndices;

        public Vector3[] triangleIndices
        {
            get { return _triangleIndices; }
            set { _triangleIndices = value; }
        }

        private Vector3[] _triNormals;

        public Vector3[] triNormals
        {
            get { return _triNormals;  }
        }

        private Triangle[] _triangles = new Triangle[0];

        public Triangle[] triangles
        {
            get { return _triangles; }
        }

        private Triangle[] _edgeTriangles = new Triangle[0];

        public Triangle[] edgeTriangles
        {
            get { return _edgeTriangles; }
        }

        private Transform transform;

        public SteeringMeshCollider(ref Mesh mesh, Transform transf, MonoBehaviour owner, string name, bool is2D)
            : base(name, owner)
        {
            this.mesh = mesh;
            transform = transf;
            vertexPositions = new Vector3[this.mesh.vertexCount];
            triangleVerts = mesh.triangles;
            triangleIndices = new Vector3[triangleVerts.Length / 3];
            this.is2D = is2D;
            verts = mesh.vertices;

            _triangles = new Triangle[mesh.triangles.Length / 3];
            // Enough slots for the alternating pick below, which can take one more than half when
            // the triangle count is odd; trimmed to the number picked afterwards.
            _edgeTriangles = new Triangle[(_triangles.Length + 1) / 2];

            int counter = 0;
            for (int i = 0; i < _triangles.Length; i++)
            {
                // Corners are moved to world space with the transform as it stands at
                // construction, and each Triangle uses Triangle's default 2D mode whatever this
                // collider's is2D says.
                _triangles[i] = new Triangle(transform.localToWorldMatrix.MultiplyPoint(verts[mesh.triangles[i * 3]]), transform.localToWorldMatrix.MultiplyPoint(verts[mesh.triangles[(i * 3) + 1]]), transform.localToWorldMatrix.MultiplyPoint(verts[mesh.triangles[(i * 3) + 2]]));
                // Picks odd indices in the first half and even indices in the second. With 6
                // triangles (half 3) that selects 1 and 4; with 5 (half 2) it selects 1, 2 and 4.
                // Each pick is drawn from its first to third corner in black for 100 seconds.
                if (((i >= _triangles.Length / 2) && (i % 2 == 0)) || ((i < _triangles.Length / 2) && (i % 2 == 1)))
                {
                    Debug.DrawLine(_triangles[i].Pts[0], _triangles[i].Pts[2], Color.black, 100f);
                    _edgeTriangles[counter] = _triangles[i];
                    counter += 1;
                }
            }
            System.Array.Resize(ref _edgeTriangles, counter);
            ColliderRegionManager.singelton.AddCollider(this);
        }

        /// <summary>
        /// The given mesh must have no more vertices than the construction mesh, since
        /// vertexPositions keeps its original length. Its triangle list is not read: the index
        /// triples from construction are applied to the new positions.
        /// </summary>
        public override void UpdateCollider(Mesh mesh)
        {
            this.mesh = mesh;
            verts = mesh.vertices;
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                vertexPositions[i] = transform.localToWorldMatrix.MultiplyPoint(verts[i]);
            }
            if (is2D)
            {
                _triNormals = new Vector3[triangleVerts.Length];
                for (int i = 0; i < triNormals.Length; i += 3)
                {
                    // Each edge gets the unnormalized perpendicular (-dy, dx) of its difference
                    // vector, with z zero; for a at (0,0) and b at (1,0), dx = -1 and dy = 0,
                    // giving (0, -1). The three slots per triangle follow the edges ab, ac and bc.
                    float dx = vertexPositions[triangleVerts[i]].x - vertexPositions[triangleVerts[i + 1]].x;
                    float dy = vertexPositions[triangleVerts[i]].y - vertexPositions[triangleVerts[i + 1]].y;
                    _triNormals[i] = new Vector3(-dy, dx);
                    dx = vertexPositions[triangleVerts[i]].x - vertexPositions[triangleVerts[i + 2]].x;
                    dy = vertexPositions[triangleVerts[i]].y - vertexPositions[triangleVerts[i + 2]].y;
                    _triNormals[i + 1] = new Vector3(-dy, dx);
                    dx = vertexPositions[triangleVerts[i + 1]].x - vertexPositions[triangleVerts[i + 2]].x;
                    dy = vertexPositions[triangleVerts[i + 1]].y - vertexPositions[triangleVerts[i + 2]].y;
                    _triNormals[i + 2] = new Vector3(-dy, dx);
                }
            }
            else
            {
                _triNormals = new Vector3[triangleVerts.Length / 3];
            }
            // Triangle is a class, so updating these instances in place means every list already
            // holding them sees the new corners.
            for (int i = 0; i < _triangles.Length; i++)
            {
                _triangles[i].Update(_vertexPositions[triangleVerts[i * 3]], _vertexPositions[triangleVerts[(i * 3) + 1]], _vertexPositions[triangleVerts[(i * 3) + 2]]);
            }
        }

        private float dx;
        private float dy;

        /// <summary>
        /// Linear scan with Unity's approximate Vector3 equality; returns the first matching vertex
        /// index, or -1 when none matches.
        /// </summary>
        int GetIndexOfVert(Vector3 point)
        {
            for (int i = 0; i < _vertexPositions.Length; i++)
            {
                if (_vertexPositions[i] == point)
                    return i;
            }
            return -1;
        }

        private Vector3[] verts;
        private int[] tempTris;

        private int index;

        /// <summary>
        /// Returns the index triples, stored as floats in Vector3 components, of every triangle
        /// with a corner equal to point. The shared list is cleared first and copied out with
        /// ToArray, so a result is unaffected by later calls.
        /// </summary>
        public Vector3[] GetNeighbors(Vector3 point, int index)
        {
            tris.Clear();
            for (int i = 0; i < triangleVerts.Length; i += 3)
            {
                if (vertexPositions[triangleVerts[i]] == point || vertexPositions[triangleVerts[i + 1]] == point || vertexPositions[triangleVerts[i + 2]] == point)
                {
                    tris.Add(new Vector3(triangleVerts[i], triangleVerts[i + 1], triangleVerts[i + 2]));
                }
            }
            return tris.ToArray();
        }

        private List<Vector3> tris = new List<Vector3>();
    }

    /// <summary>
    /// Per-edge data is indexed by edge: slot 0 is a-b, slot 1 is b-c and slot 2 is a-c, for both
    /// Normals and CoEffs.
    /// </summary>
    public class Triangle
    {
        private Vector3[] pts = new Vector3[3];

        public Vector3[] Pts
        {
            get { return pts; }
        }

        private Vector3[] normals = new Vector3[3];

        public Vector3[] Normals
        {
            get { return normals; }
        }

        private float[] angles = new float[3];

        public float[] Angles
        {
            get { return angles; }
        }

        private AdvancedMath.CoEffs[] coEffs = new AdvancedMath.CoEffs[3];

        public AdvancedMath.CoEffs[] CoEffs
        {
            get { return coEffs; }
        }

        private float dx;
        private float dy;

        private bool is2D;

        public Triangle(Vector3 a, Vector3 b, Vector3 c, bool is2D = true)
        {
            this.is2D = is2D;
            Update(a, b, c);
        }

        /// <summary>
        /// Treats the sphere as a diameter segment through its center along each edge's normal and
        /// tests it against that edge, in the order ab, ac, bc; the first hit draws that segment
        /// and returns true.
        /// </summary>
        public bool CheckCollision(SteeringSphereCollider ssc)
        {
            if (AdvancedMath.LineSegIntersect(pts[0], pts[1], ssc.center + (normals[0] * ssc.radius), ssc.center - (normals[0] * ssc.radius)))
            {
                Debug.DrawLine(ssc.center + (normals[0] * ssc.radius), ssc.center - (normals[0] * ssc.radius), Color.black);
                return true;
            }
            if (AdvancedMath.LineSegIntersect(pts[0], pts[2], ssc.center + (normals[2] * ssc.radius), ssc.center - (normals[2] * ssc.radius)))
            {
                Debug.DrawLine(ssc.center + (normals[2] * ssc.radius), ssc.center - (normals[2] * ssc.radius), Color.magenta);
                return true;
            }
            if (AdvancedMath.LineSegIntersect(pts[1], pts[2], ssc.center + (normals[1] * ssc.radius), ssc.center - (normals[1] * ssc.radius)))
            {
                Debug.DrawLine(ssc.center + (normals[1] * ssc.radius), ssc.center - (normals[1] * ssc.radius), Color.yellow);
                return true;
            }
            return false;
        }
        
        public void Update(Vector3 a, Vector3 b, Vector3 c)
        {
            pts[0] = a;
            pts[1] = b;
            pts[2] = c;
            if (is2D)
            {
                // The normal (dy, -dx) turns the edge direction a quarter turn clockwise, so the
                // edge from a (0,0) to b (1,0) gives (0, -1). SolvePolynomial receives the corners
                // as Vector2, so z is dropped.
                dx = b.x - a.x;
                dy = b.y - a.y;
                coEffs[0] = AdvancedMath.SolvePolynomial(new Vector2[] { a, b });
                normals[0] = new Vector3(dy, -dx).normalized;

                dx = c.x - b.x;
                dy = c.y - b.y;
                coEffs[1] = AdvancedMath.SolvePolynomial(new Vector2[] { b, c });
                normals[1] = new Vector3(dy, -dx).normalized;

                dx = c.x - a.x;
                dy = c.y - a.y;
                coEffs[2] = AdvancedMath.SolvePolynomial(new Vector2[] { a, c });
                normals[2] = new Vector3(dy, -dx).normalized;
            }
            else
            {
                Debug.Log("My 3D info needs to be filled in.");
            }
            // These are angles in degrees between the corner position vectors as seen from the
            // world origin.
            angles[0] = Vector3.Angle(b, c);
            angles[1] = Vector3.Angle(a, c);
            angles[2] = Vector3.Angle(a, b);
        }
    }
}
