/*
 * Builds one chevron for each colorer and merges them all into one shared Mesh. The merge runs
 * once on construction and again on every Update, after each chevron has updated itself. The types
 * array runs in step with the chevrons by index, and Highlight uses it to darken every chevron
 * except those of the requested particle type.
 */
using UnityEngine;

public class ChevronManager
{
    public Mesh mesh;
    public ParticleFactory.ParticleEnum[] types;

    Chevron[] chevs;

    private ChevronManager(Vector3 topPos, Vector3 botPos, float offset, float width, LineColorer[] colors, ParticleFactory.ParticleEnum[] particleTypes)
    {
        chevs = new Chevron[colors.Length];
        types = particleTypes;

        for (int i = 0; i < chevs.Length; i++)
        {
            // Chevron i is spread outward by offset times i: its top moves up and its bottom moves
            // down. All three points move toward +z by a tenth of that amount. With offset 0.5,
            // chevron 2 shifts its top 1 unit up, its bottom 1 unit down, and every point 0.1 in
            // z.
            chevs[i] = Chevron.makeChevron(topPos + new Vector3(0f, offset * i, offset * i * 0.1f), new Vector3(0f, 0f, offset * i * 0.1f), botPos + new Vector3(0f, -offset * i, offset*i*0.1f), width, colors[i]);
        }

        mesh = new Mesh();

        CombineChevrons(chevs);
    }

    public static ChevronManager makeChevronManager(Vector3 topPos, Vector3 botPos, float offset, float width, LineColorer[] colors, ParticleFactory.ParticleEnum[] particleTypes)
    {
        return new ChevronManager(topPos, botPos, offset, width, colors, particleTypes);
    }

    public Chevron[] Chevrons
    {
        get { return chevs; }
    }

    public void Update()
    {
        for (int i = 0; i < chevs.Length; i++)
        {
            chevs[i].Update();
        }
        CombineChevrons(chevs);
    }

	private void CombineChevrons(Chevron[] c)
	{
	    int vertLength = 0;
	    int triLength = 0;
	    for (int i = 0; i < chevs.Length; i++)
        {
            vertLength += chevs[i].verts.Length;
            triLength += chevs[i].tris.Length;
	    }

        Vector3[] newVerts = new Vector3[vertLength];
        Color[] newColors = new Color[vertLength];
        int[] triangles = new int[triLength];

		int vertCounter = 0;
		int triCounter = 0;

        for (int i = 0; i < c.Length; i++)
        {
            for (int vert = 0; vert < c[i].verts.Length; vert++)
            {
                newVerts[vertCounter + vert] = c[i].verts[vert];
                newColors[vertCounter + vert] = c[i].colors[vert];
            }
            for (int tri = 0; tri < c[i].tris.Length; tri++)
            {
                // Indices are shifted past the vertices of earlier chevrons. With 4 vertices per
                // chevron, local index 1 of chevron 2 becomes 9.
                triangles[triCounter + tri] = c[i].tris[tri] + i * c[i].verts.Length;
            }
            vertCounter += c[i].verts.Length;
            triCounter += c[i].tris.Length;
        }

        // The vertices are assigned before the triangles, so the new indices refer to the new
        // vertex array.
        mesh.vertices = newVerts;
        mesh.colors = newColors;
        mesh.triangles = triangles;
	}

    public void Highlight(ParticleFactory.ParticleEnum type)
    {
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i] != type)
            {
                LineColorer innerColor = chevs[i].colorer;
                // Only colorers whose exact type is HighlightLineColorer are changed; subclasses
                // and other colorers are left as they are. The Type is written only when it
                // differs from the target.
                if(innerColor.GetType() == typeof(HighlightLineColorer))
                {
                    HighlightLineColorer hColor = (HighlightLineColorer)innerColor;
                    if (hColor.Type != HighlightLineColorer.HighlightTypes.dark)	
                    {
                        hColor.Type = HighlightLineColorer.HighlightTypes.dark;
                    }
                }
            }
            else
            {
                LineColorer innerColor = chevs[i].colorer;
                if (innerColor.GetType() == typeof(HighlightLineColorer))
                {
                    HighlightLineColorer hColor = (HighlightLineColorer)innerColor;
                    if (hColor.Type != HighlightLineColorer.HighlightTypes.none)
                    {
                        hColor.Type = HighlightLineColorer.HighlightTypes.none;
                    }
                }
            }
        }
    }
}
