/*
 * Keeps a grid of collider regions and a flat list of registered steering colliders, and answers
 * neighbourhood queries over them. One instance is created lazily through singelton;
 * makeColliderRegions must run first to size the grid and build the base ColliderRegion, because
 * AddCollider drops colliders while no base region exists. Detect runs the region tree's Update,
 * OverlapSphere scans grid cells around a collider's managerIndex, and Raycast finds the nearest
 * triangle edge crossed by a short segment. Query methods reuse instance fields and a shared
 * result list between calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Behaviors.Steering;

public class ColliderRegionManager
{
    private static ColliderRegionManager Singelton;
    private ColliderRegion _baseColliderRegion;
    /// <summary>
    /// Leaf regions indexed [x, y, z]; the third dimension has length 1 when the grid is not a
    /// cube.
    /// </summary>
    private ColliderRegion[,,] _terminalColliderRegions;
    private bool isCube;
    private int size;

    private ColliderRegionManager()
    {
        Debug.Log("=================new ColliderRegion Manager");

    }

    public static ColliderRegionManager singelton
    {
        get
        {
            //main singelton
            if (Singelton == null)
            {
                Singelton = new ColliderRegionManager();
            }
            return Singelton;
        }
    }

    private ColliderRegion baseColliderRegion
    {
        get
        {
            return _baseColliderRegion;

        }
        set
        {
            Debug.Log("----------------- setting new baseColliderRegion");
            _baseColliderRegion = value;
        }
    }

    public ColliderRegion[,,] terminalColliderRegions
    {
        get
        {
            return _terminalColliderRegions;
        }
        set
        {
            _terminalColliderRegions = value;
        }
    }

    /// <summary>
    /// Sizes the grid size by size by size, or size by size by 1 without isCube, and replaces any
    /// earlier base region built from smallestCorner. Example: size 8 without isCube gives an 8 x 8
    /// x 1 grid.
    /// </summary>
    public static void makeColliderRegions(int size, bool isCube, Vector3 smallestCorner)
    {
        singelton.size = size;
        singelton.isCube = isCube;

        singelton._terminalColliderRegions = new ColliderRegion[size, size, isCube ? size : 1];

        singelton.baseColliderRegion = new ColliderRegion(size, isCube, smallestCorner, Vector3.zero);
    }

    public void Detect()
    {
        if (baseColliderRegion != null)
        {
            baseColliderRegion.Update();
        }
    }

    /// <summary>
    /// The collider is added to the flat list and inserted into the region tree; before
    /// makeColliderRegions it is only logged.
    /// </summary>
    public void AddCollider(SteeringCollider collider)
    {
        if (baseColliderRegion != null)
        {
            colliders.Add(collider);
            baseColliderRegion.AddCollider(collider);
        }
        else
        {
            Debug.Log("baseColliderRegion is null, not adding collider to list");
        }
    }

    /// <summary>
    /// Mesh colliders enter the tree triangle by triangle, each passed with its index in
    /// edgeTriangles.
    /// </summary>
    public void AddCollider(SteeringMeshCollider collider)
    {
        if (baseColliderRegion != null)
        {
            colliders.Add(collider);
            for (int iCnt = 0; iCnt < collider.edgeTriangles.Length; iCnt++)
            {

                baseColliderRegion.AddTriangle(collider, collider.edgeTriangles[iCnt], iCnt);
            }
        }
    }

    /// <summary>
    /// Removes from the flat list only; the region tree is not touched here.
    /// </summary>
    public void RemoveCollider(SteeringCollider collider)
    {
        if (baseColliderRegion != null)
        {
            colliders.Remove(collider);
        }
    }

    public void RemoveCollider(SteeringMeshCollider collider)
    {
        if (baseColliderRegion != null)
        {
            colliders.Remove(collider);
        }
    }

    /// <summary>
    /// Removing first keeps the list from holding this collider twice, since List.Remove drops the
    /// first match. Assumes makeColliderRegions has already run.
    /// </summary>
    public void ReIndexCollider(SteeringCollider collider)
    {
        RemoveCollider(collider);
        colliders.Add(collider);
        baseColliderRegion.AddCollider(collider);
    }

    public void ReIndexTriangle(SteeringMeshCollider collider, Triangle tri, int index)
    {
        baseColliderRegion.AddTriangle(collider, tri, index);
    }

    private List<SteeringCollider> colliders = new List<SteeringCollider>();
    /// <summary>
    /// Result buffer reused by every OverlapSphere call and cleared at its start, so a caller that
    /// keeps the result must copy it before the next call.
    /// </summary>
    private List<SteeringCollider> overlapColliders = new List<SteeringCollider>(100);
    public List<SteeringCollider> OverlapSphere(SteeringCollider collider, float radius)
    {
        if (collider == null)
        {
            Debug.LogError("Incoming collider is null, cannot overlap sphere. Returning empty list");
            overlapColliders.Clear();
            return overlapColliders;
        }

        // rad is the radius rounded up and used as a cell count, and the cell range is clamped to
        // the grid. Example: index (2,3,0), radius 1.5, size 10 and no isCube give rad 2, x 0 to
        // 4, y 1 to 5 and z 0 to 0.
        rad = Mathf.CeilToInt(radius);
        index = collider.managerIndex;
        overlapColliders.Clear();

        xStart = index.x - rad >= 0 ? (int)index.x - rad : 0;
        xEnd = index.x + rad < size ? (int)index.x + rad : _terminalColliderRegions.GetLength(0) - 1;

        yStart = index.y - rad >= 0 ? (int)index.y - rad : 0;
        yEnd = index.y + rad < size ? (int)index.y + rad : _terminalColliderRegions.GetLength(1) - 1;

        zStart = index.z - rad >= 0 ? (int)index.z - rad : 0;
        zEnd = index.z + rad < (isCube ? size : 1) ? (int)index.z + rad : _terminalColliderRegions.GetLength(2) - 1;

        for (int xCnt = xStart; xCnt <= xEnd; xCnt++)
        {
            for (int yCnt = yStart; yCnt <= yEnd; yCnt++)
            {
                for (int zCnt = zStart; zCnt <= zEnd; zCnt++)
                {
                    // Within those cells every other collider whose center lies within radius is
                    // added; the query collider itself is skipped.
                    for (int cCnt = 0; cCnt < _terminalColliderRegions[xCnt, yCnt, zCnt].colliders.Count; cCnt++)
                    {
                        if (collider != _terminalColliderRegions[xCnt, yCnt, zCnt].colliders[cCnt])
                        {
                            //overlap sphere function
                            if (Vector3.Distance(_terminalColliderRegions[xCnt, yCnt, zCnt].colliders[cCnt].center, collider.center) <= radius)
                            {
                                overlapColliders.Add(_terminalColliderRegions[xCnt, yCnt, zCnt].colliders[cCnt]);
                            }
                        }
                    }
                }
            }
        }

        return overlapColliders;
    }

    /// <summary>
    /// Scratch state for OverlapSphere kept as fields and overwritten on each call.
    /// </summary>
    private int rad;
    private Vector3 index;
    private int xStart, xEnd, yStart, yEnd, zStart, zEnd;
    private SteeringSphereCollider scollider;
    /// <summary>
    /// Casts a segment of length radius from the collider's center along dir and returns the
    /// triangle, with its mesh collider, whose edge is crossed closest to that center, giving the
    /// crossing point as penetration. With no crossing it returns a default pair with a null Key
    /// and penetration stays Vector3.zero.
    /// </summary>
    public KeyValuePair<Triangle, SteeringMeshCollider> Raycast(SteeringCollider collider, List<KeyValuePair<Triangle, SteeringMeshCollider>> tris, Vector3 dir, float radius, out Vector3 penetration)
    {
        KeyValuePair<Triangle, SteeringMeshCollider> truePair = new KeyValuePair<Triangle, SteeringMeshCollider>();
        Vector3 pen;
        float smallestDist = float.PositiveInfinity;
        float dist;
        penetration = Vector3.zero;

        Vector3 localTarget = dir.normalized;
        Debug.DrawLine(collider.center, collider.center + (localTarget * radius), Color.cyan, 0.1f);

        for (int tCnt = 0; tCnt < tris.Count; tCnt++)
        {
            // The three edges are tested in turn; edge 0-1 uses coefficient set 0, edge 1-2 set 1
            // and edge 0-2 set 2.
            if (AdvancedMath.LineSegIntersect(collider.center, collider.center + (localTarget * radius), tris[tCnt].Key.Pts[0], tris[tCnt].Key.Pts[1]))
            {


                // The segment ends are passed as Vector2, so Unity's implicit conversion drops
                // their z components before SolvePolynomial.
                pen = AdvancedMath.GetIntersection(AdvancedMath.SolvePolynomial(new Vector2[] { collider.center, collider.center + (localTarget * radius) }), tris[tCnt].Key.CoEffs[0]);

                dist = Vector3.Distance(pen, collider.center);

                // The first crossing is taken unconditionally; later ones replace it only when
                // strictly closer, so equal distances keep the earlier triangle.
                if (truePair.Key == null)
                {
                    truePair = tris[tCnt];
                    smallestDist = dist;
                    penetration = pen;
                }

                if (dist < smallestDist)
                {
                    truePair = tris[tCnt];
                    smallestDist = dist;
                    penetration = pen;
                }

            }
            if (AdvancedMath.LineSegIntersect(collider.center, collider.center + (localTarget * radius), tris[tCnt].Key.Pts[1], tris[tCnt].Key.Pts[2]))
            {
                pen = AdvancedMath.GetIntersection(AdvancedMath.SolvePolynomial(new Vector2[] { collider.center, collider.center + (localTarget * radius) }), tris[tCnt].Key.CoEffs[1]);

                dist = Vector3.Distance(pen, collider.center);

                if (truePair.Key == null)
                {
                    truePair = tris[tCnt];
                    smallestDist = dist;
                    penetration = pen;
                }

                if (dist < smallestDist)
                {
                    truePair = tris[tCnt];
                    smallestDist = dist;
                    penetration = pen;
                }
            }
            if (AdvancedMath.LineSegIntersect(collider.center, collider.center + (localTarget * radius), tris[tCnt].Key.Pts[0], tris[tCnt].Key.Pts[2]))
            {
                pen = AdvancedMath.GetIntersection(AdvancedMath.SolvePolynomial(new Vector2[] { collider.center, collider.center + (localTarget * radius) }), tris[tCnt].Key.CoEffs[2]);

                dist = Vector3.Distance(pen, collider.center);

                if (truePair.Key == null)
                {
                    truePair = tris[tCnt];
                    smallestDist = dist;
                    penetration = pen;
                }

                if (dist < smallestDist)
                {
                    truePair = tris[tCnt];
                    smallestDist = dist;
                    penetration = pen;
                }
            }

        }

        return truePair;
    }

}
