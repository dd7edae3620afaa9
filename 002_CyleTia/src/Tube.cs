/*
 * Builds a Unity tube mesh from two identical circle meshes made by Circle.makeCircle, one shifted
 * forward and one back along z by half the depth, then stitched together with side triangles. The
 * private constructor is reached only through makeTube. It allocates fixed-size vertex and
 * triangle buffers, then MergeCircles fills them and assigns them to mesh. The stitching treats
 * even-numbered and odd-numbered circle vertices as two separate rings, joining each to its
 * partner ring on the other circle.
 */
using UnityEngine;

public class Tube
{
    protected Vector3[ ] verts;
    protected Color[] colors;
    protected int[] tris;
    public Mesh mesh;

    private Tube(float radius, float width, float depth, LineColorer color)
    {
        // The buffers have a fixed capacity of 4800 vertices and 28800 triangle indices, so both
        // circles together must fit within these.
        verts = new Vector3[ 4 * 1200];
        colors = new Color[verts.Length];
        tris = new int[3 * verts.Length * 2];
        mesh = new Mesh();

        this.MergeCircles(Circle.makeCircle(radius, width, color), Circle.makeCircle(radius, width, color), depth);
    }

    public static Tube makeTube(float radius, float width, float depth, LineColorer color)
    {
        return new Tube(radius, width, depth, color);
    }

    protected void MergeCircles(Circle a, Circle b, float depth)
    {
        // The front copy sits at +depth/2 and the back copy at -depth/2, so the tube is centred on
        // z = 0.
        Vector3 height = new Vector3(0f, 0f, depth/2f);
        Vector3[] firstVerts = a.mesh.vertices;

        for(int i = 0; i < firstVerts.Length; i++)
        {
            verts[i] = firstVerts[i] + height;
        }
        Vector3[] secondVerts = b.mesh.vertices;
        for(int i = 0; i < secondVerts.Length; i++)
        {
            verts[i + firstVerts.Length] = secondVerts[i] - height;
        }

        int[] firstTris = a.mesh.triangles;
        for(int i = 0; i < firstTris.Length; i++)
        {
            tris[i] = firstTris[i];
        }
        int[] secondTris = b.mesh.triangles;
        for(int i = 0; i < secondTris.Length; i++)
        {
            // The second circle's vertices are stored after the first's, so each of its indices is
            // shifted by the first circle's vertex count.
            tris[i + firstTris.Length] = secondTris[i] + firstVerts.Length;
        }
        
        int offset = 0;
        // Each even vertex i gets a triangle (i, i+n, i+n+2), where n is the circle's vertex
        // count. The last even vertex wraps to the second circle's vertex 0. For example, with n =
        // 8, i = 0 gives (0, 8, 10) and i = 6 gives (6, 14, 8).
        for(int i =0; i < firstVerts.Length; i+=2)
        {
            if(i < firstVerts.Length-2)
            {
                tris[i*3 + firstTris.Length + secondTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length] = i + firstVerts.Length + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length] = i + firstVerts.Length + 2 + offset;
            }
            else
            {
                tris[i*3 + firstTris.Length + secondTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length] = i + firstVerts.Length + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length] = firstVerts.Length + offset;
            }
        }

        // This pass writes the other half of each side quad, one band further on by the first
        // circle's triangle count. With n = 8, i = 0 gives (0, 2, 10) and i = 6 wraps to (6, 0,
        // 8).
        for(int i = 0; i < firstVerts.Length; i+=2)
        {
            if(i < firstVerts.Length-2)
            {
                tris[i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + 2 + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + firstVerts.Length + 2 + offset;
            }
            else
            {
                tris[i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = firstVerts.Length + offset;
            }
        }

        // Odd vertices use slots i*3, which fall between the even pass's slots. The last odd
        // vertex wraps to index 1, so with n = 8, i = 7 gives (7, 15, 9).
        for(int i = 1; i < firstVerts.Length; i+=2)
        {
            if(i < firstVerts.Length-2)
            {
                tris[i*3 + firstTris.Length + secondTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length] = i + firstVerts.Length + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length] = i + firstVerts.Length + 2 + offset;
            }
            else
            {
                tris[i*3 + firstTris.Length + secondTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length] = i + firstVerts.Length + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length] = 1 + firstVerts.Length + offset;
            }
        }

        for(int i = 1; i < firstVerts.Length; i+=2)
        {
            if(i < firstVerts.Length-2)
            {
                tris[i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + 2 + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + firstVerts.Length + 2 + offset;
            }
            else
            {
                tris[i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = i + offset;
                tris[1 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = 1 + offset;
                tris[2 + i*3 + firstTris.Length + secondTris.Length + firstTris.Length] = 1 + firstVerts.Length + offset;
            }
        }
        
        
        
        // The whole fixed-size buffer is assigned, including any entries beyond the circles'
        // vertices.
        mesh.vertices = verts;
        mesh.triangles = tris;
    }
}
