/*
 * Builds a fixed spatial tree of square or cubic cells, each with half its parent's edge, and
 * files steering colliders and mesh triangles into its smallest cells. The constructor creates the
 * whole tree at once, recursively, and registers every cell of edge 1 in the manager's terminal
 * grid under its integer index. AddCollider and AddTriangle go down one child per level, add that
 * level's offset to the item's stored index, and store the item in the leaf they reach. Update
 * walks the tree; each leaf checks whether its items still lie inside it and hands back to the
 * manager any item that has left, or whose collider has no owner.
 */
using System.Collections.Generic;
using UnityEngine;
using Behaviors.Steering;

public class ColliderRegion
{
    /// <summary>
    /// Children of this region: 2x2x2 when cubic and 2x2x1 when flat; null when the region is too
    /// small to split.
    /// </summary>
    private ColliderRegion[,,] colliderRegions;
    public Vector3 smallestCorner;
    public int size;
    private bool isCube;
    /// <summary>
    /// Position of this region in the manager's terminal grid, counted in unit cells from the root;
    /// each child adds its offset to its parent's value.
    /// </summary>
    private Vector3 index;
    public List<SteeringCollider> colliders = new List<SteeringCollider>(100);
    public List<KeyValuePair<Vector3, SteeringMeshCollider>> vertexPositions = new List<KeyValuePair<Vector3, SteeringMeshCollider>>(100);
    public List<KeyValuePair<Triangle, SteeringMeshCollider>> triangles = new List<KeyValuePair<Triangle, SteeringMeshCollider>>(100);
    private int minimumRegionSize = 1;
    /// <summary>
    /// Scratch values reused by later calls rather than returned; x, y and z hold the child picked
    /// by the last Add call.
    /// </summary>
    private Vector3 colliderPos;
    private int x, y, z;

    public ColliderRegion(int size, bool isCube, Vector3 smallestCorner, Vector3 index)
    {
        this.smallestCorner = smallestCorner;
        this.size = size;
        this.isCube = isCube;
        this.index = index;

        // Only the local copy is halved, so this.size keeps the full edge while the children get
        // half of it; integer division gives an edge of 3 children of edge 1.
        size /= 2;

        //only divide region if it is greater than minimum specified region size
		if (size >= minimumRegionSize )
        {
            if (isCube)
            {
                colliderRegions = new ColliderRegion[2, 2, 2];
            }
            else
            {
                colliderRegions = new ColliderRegion[2, 2, 1];
            }
            for (int xCnt = 0; xCnt < colliderRegions.GetLength(0); xCnt++)
            {
                for (int yCnt = 0; yCnt < colliderRegions.GetLength(1); yCnt++)
                {
                    for (int zCnt = 0; zCnt < colliderRegions.GetLength(2); zCnt++)
                    {
                        // Example: a root of size 4 at index 0 makes children of size 2 at offsets
                        // 0 or 2 on each axis; the child at (2,2,2) then makes unit cells such as
                        // (3,2,2).
                        Vector3 newIndex = index + new Vector3(xCnt * size, yCnt * size, zCnt * size);
                        colliderRegions[xCnt, yCnt, zCnt] = new ColliderRegion(size, isCube, smallestCorner + new Vector3(xCnt * size, yCnt * size, zCnt * size), newIndex);

                        // Only cells of edge 1 go into the manager's grid, so a root of size 1
                        // makes no children and is not registered itself.
                        if (size == minimumRegionSize)
                        {
                            ColliderRegionManager.singelton.terminalColliderRegions[(int)newIndex.x, (int)newIndex.y, (int)newIndex.z] = colliderRegions[xCnt, yCnt, zCnt];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// A collider with no owner is removed at any level. A leaf keeps the collider while its center
    /// lies in the half-open box [corner, corner+size) on x and y, and on z only for cubes;
    /// otherwise the leaf hands it to the manager. Larger regions do nothing here.
    /// </summary>
    public void Detect (SteeringCollider collider)
    {
        if (collider.owner != null)
        {
            colliderPos = collider.center;

            if (size > minimumRegionSize)
            {
            }
            else
            {
                if (colliderPos.x >= smallestCorner.x && colliderPos.x < smallestCorner.x + size &&
                                colliderPos.y >= smallestCorner.y && colliderPos.y < smallestCorner.y + size &&
                               (!isCube || (colliderPos.z >= smallestCorner.z && colliderPos.z < smallestCorner.z + size)))
                {
                }
                else
                {
                    ReIndexCollider(collider);
                }
            }
        }
        else
        {
            RemoveCollider(collider);
        }
    }

    /// <summary>
    /// Checks every edge triangle of the mesh collider. A triangle stays while at least one of its
    /// points is inside this leaf's half-open box; otherwise it is re-indexed by its position in
    /// edgeTriangles.
    /// </summary>
    public void Detect(SteeringMeshCollider collider)
    {
        if (size > minimumRegionSize)
        {
        }
        else
        {
            for (int tCnt = 0; tCnt < collider.edgeTriangles.Length; tCnt++)
            {
                bool containsPoint = false;
                for (int pCnt = 0; pCnt < collider.edgeTriangles[tCnt].Pts.Length; pCnt++)
                {
                    if (collider.edgeTriangles[tCnt].Pts[pCnt].x >= smallestCorner.x && collider.edgeTriangles[tCnt].Pts[pCnt].x < smallestCorner.x + size &&
                        collider.edgeTriangles[tCnt].Pts[pCnt].y >= smallestCorner.y && collider.edgeTriangles[tCnt].Pts[pCnt].y < smallestCorner.y + size &&
                       (!isCube || (collider.edgeTriangles[tCnt].Pts[pCnt].z >= smallestCorner.z && collider.edgeTriangles[tCnt].Pts[pCnt].z < smallestCorner.z + size)))
                    {
                        containsPoint = true;
                        break;
                    }
                }
                if (!containsPoint)
                {
                    RemoveTriangle(collider, collider.edgeTriangles[tCnt], tCnt);
                }
            }
        }
    }

    /// <summary>
    /// Single-triangle form of the same test; Update passes the triangle's place in this region's
    /// list as index, and this check does not use it.
    /// </summary>
    public void Detect(SteeringMeshCollider collider, Triangle tri, int index)
    {
        if (size > minimumRegionSize)
        {
        }
        else
        {
            bool containsPoint = false;
            for (int pCnt = 0; pCnt < tri.Pts.Length; pCnt++)
            {
                if (tri.Pts[pCnt].x >= smallestCorner.x && tri.Pts[pCnt].x < smallestCorner.x + size &&
                    tri.Pts[pCnt].y >= smallestCorner.y && tri.Pts[pCnt].y < smallestCorner.y + size &&
                   (!isCube || (tri.Pts[pCnt].z >= smallestCorner.z && tri.Pts[pCnt].z < smallestCorner.z + size)))
                {
                    containsPoint = true;
                    break;
                }
            }
            if (!containsPoint)
            {
                // RemoveTriangle takes the collider's index of the triangle, not its place here.
                RemoveTriangle(collider, tri, System.Array.IndexOf(collider.edgeTriangles, tri));
            }
        }
    }

    private void RemoveCollider(SteeringCollider collider)
    {
        // Clearing managerIndex lets a later AddCollider descent rebuild it from zero, because
        // each level adds its offset with +=.
        collider.managerIndex = Vector3.zero;
        colliders.Remove(collider);
        ColliderRegionManager.singelton.RemoveCollider(collider);
    }

    private void ReIndexCollider(SteeringCollider collider)
    {
        // Reset for the same reason as in RemoveCollider, before the manager files the collider
        // again.
        collider.managerIndex = Vector3.zero;
        colliders.Remove(collider);
        ColliderRegionManager.singelton.ReIndexCollider(collider);
    }

    private void RemoveVertex(SteeringMeshCollider collider, Vector3 vertex, int index)
    {
        // Matches the vertex position by key equality and removes the first matching pair.
        vertexPositions.Remove(vertexPositions.Find(v => v.Key == vertex));
    }

    private void RemoveTriangle(SteeringMeshCollider collider, Triangle tri, int index)
    {
        // Reset so the triangle's index can be summed again from zero when it is inserted again.
        collider.triangleIndices[index] = Vector3.zero;
        // Pairs are matched by their triangle key only; the owning collider is not compared.
        triangles.Remove(triangles.Find(t => t.Key == tri));
        ColliderRegionManager.singelton.ReIndexTriangle(collider, tri, index);
    }

    public void AddCollider(SteeringCollider collider)
    {
        colliderPos = collider.center;
        //if size > 1, subdivide and check if in collider's region
        if (size > minimumRegionSize)
        {
            // Each axis takes the lower child when the coordinate is at or below corner + size/2,
            // so a point exactly on the midpoint goes low. Example: with corner (0,0,0) and size
            // 4, the center (2, 3.5, 0) gives x=0 and y=1. Flat regions always use z=0.
            if (colliderPos.x <= smallestCorner.x + (size / 2))
            {
                x = 0;
            }
            else
            {
                x = 1;
            }
            if (colliderPos.y <= smallestCorner.y + (size / 2))
            {
                y = 0;
            }
            else
            {
                y = 1;
            }
            if (!isCube || (colliderPos.z <= smallestCorner.z + (size / 2)))
            {
                z = 0;
            }
            else
            {
                z = 1;
            }

            // Adds the offset of the chosen child, such as (0,2,0) in the example above; summed
            // over every level, this gives the leaf's index in the terminal grid.
            collider.managerIndex += new Vector3(x * size / 2, y * size / 2, z * size / 2);
            colliderRegions[x, y, z].AddCollider(collider);
        }
        else if (size == minimumRegionSize)
        {
            // Regions of edge 1 are the leaves; a region smaller than the minimum stores nothing.
            colliders.Add(collider);
        }
    }

    public void AddTriangle(SteeringMeshCollider collider, Triangle tri, int index)
    {
        if (size > minimumRegionSize)
        {
            // The triangle is placed by the average of its three points, so it sits in one leaf
            // even if it spans several; for example (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
            Vector3 centroid = tri.Pts[0] + tri.Pts[1] + tri.Pts[2];
            centroid /= 3;

            if (centroid.x <= smallestCorner.x + (size / 2))
            {
                x = 0;
            }
            else
            {
                x = 1;
            }
            if (centroid.y <= smallestCorner.y + (size / 2))
            {
                y = 0;
            }
            else
            {
                y = 1;
            }
            if (!isCube || (centroid.z <= smallestCorner.z + (size / 2)))
            {
                z = 0;
            }
            else
            {
                z = 1;
            }

            // The same offset sum as managerIndex, kept for each triangle in the collider's
            // triangleIndices slot.
            collider.triangleIndices[index] += new Vector3(x * size / 2, y * size / 2, z * size / 2);
            colliderRegions[x, y, z].AddTriangle(collider, tri, index);
        }
        else if (size == minimumRegionSize)
        {
            triangles.Add(new KeyValuePair<Triangle, SteeringMeshCollider>(tri, collider));
        }
    }

    public void Update()
    {
        if (size > minimumRegionSize)
        {
            bool cube = isCube;
            for (int xCnt = 0; xCnt < colliderRegions.GetLength(0); xCnt++)
            {
                for (int yCnt = 0; yCnt < colliderRegions.GetLength(1); yCnt++)
                {
                    int zCnt = 0;
                    // A flat region has a z depth of 1 either way, so both branches limit the loop
                    // to one layer for it.
                    while (zCnt < (cube ? colliderRegions.GetLength(2) : 1))
                    {
                        colliderRegions[xCnt, yCnt, zCnt].Update();
                        ++zCnt;
                    }
                }
            }
        }
        else
        {
            // Leaves test each stored collider and then each triangle; the loops read Count on
            // each pass because Detect can remove entries from these lists.
            for (int cCnt = 0; cCnt < colliders.Count; cCnt++)
            {

                Detect(colliders[cCnt]);
            }
            for (int tCnt = 0; tCnt < triangles.Count; tCnt++)
            {
                Detect(triangles[tCnt].Value, triangles[tCnt].Key, tCnt);
            }
        }
    }
}
