/*
 * Creates one two-point Pointer for each colorer and merges their meshes into one Mesh. The merge
 * runs once on construction and again after every Update. topPos and botPos are indexed per
 * pointer, while the widths array is passed whole to every pointer. The types array is stored
 * alongside the pointers by index.
 */
using UnityEngine;

public class NetForceManager
{
    public Mesh mesh;
    public Pointer[] nets;
    public ParticleFactory.ParticleEnum[] types;

    private NetForceManager(Vector3[] topPos, Vector3[] botPos, float offset, float[] widths, LineColorer[] colors, ParticleFactory.ParticleEnum[] particleTypes)
    {
        nets = new Pointer[colors.Length];

        for (int i = 0; i < nets.Length; i++)
        {
            // Both ends of pointer i move toward +z by a tenth of offset times i. With offset 0.5,
            // pointer 3 moves by 0.15, which layers the pointers in depth.
            nets[i] = Pointer.makePointer(new Vector3[2] { topPos[i] + new Vector3(0f, 0f, offset * i * 0.1f), botPos[i] + new Vector3(0f, 0f, offset * i * 0.1f) }, widths, colors[i]);
        }

        types = particleTypes;

        mesh = new Mesh();

        CombineNets(nets);
    }

    public static NetForceManager makeNetForceManager(Vector3[] topPos, Vector3[] botPos, float offset, float[] widths, LineColorer[] colors, ParticleFactory.ParticleEnum[] particleTypes)
    {
        return new NetForceManager(topPos, botPos, offset, widths, colors, particleTypes);
    }

    public void Update()
    {
        for (int i = 0; i < nets.Length; i++)
        {
            nets[i].Update();
        }
        CombineNets(nets);
    }

    private void CombineNets(Pointer[] n)
    {
        int vertLength = 0;
        int triLength = 0;

        for (int i = 0; i < nets.Length; i++)
        {
            vertLength += nets[i].mesh.vertexCount;
            triLength += nets[i].mesh.triangles.Length;
        }

        Vector3[] newVerts = new Vector3[vertLength];
        Color[] newColors = new Color[vertLength];
        int[] triangles = new int[triLength];

        int vertCounter = 0;
        int triCounter = 0;

        for (int i = 0; i < n.Length; i++)
        {
            for (int vert = 0; vert < n[i].mesh.vertexCount; vert++)
            {
                newVerts[vertCounter + vert] = n[i].mesh.vertices[vert];
                newColors[vertCounter + vert] = n[i].mesh.colors[vert];
            }
            for (int tri = 0; tri < n[i].mesh.triangles.Length; tri++)
            {
                // Indices are shifted by i times this pointer's vertex count. With 4 vertices
                // each, local index 2 of pointer 1 becomes 6.
                triangles[triCounter + tri] = n[i].mesh.triangles[tri] + i * n[i].mesh.vertexCount;
            }
            vertCounter += n[i].mesh.vertexCount;
            triCounter += n[i].mesh.triangles.Length;
        }

        mesh.vertices = newVerts;
        mesh.colors = newColors;
        mesh.triangles = triangles;
    }
}
