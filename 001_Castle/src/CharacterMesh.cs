/*
 * Builds one dynamic Unity mesh of textured quads from a list of letters, with one submesh per
 * font. updateMesh first groups the letters by their style's font. It then adds four vertices per
 * glyph, plus four for an underline, to shared vertex, UV, normal and colour queues, collecting
 * each font's triangle indices separately. SubMeshFonts is filled in submesh order, so entry i
 * names the font of submesh i. After Dispose destroys the mesh, updateMesh does nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Castle
{
	public class CharacterMesh : IDisposable
	{
		#region Members
		protected Mesh mesh;
		public List<KeyValuePair<Font, dtFontInterface>> SubMeshFonts = new List<KeyValuePair<Font, dtFontInterface>>();
		#endregion

		#region Constructors
		public CharacterMesh()
		{
			this.mesh = new Mesh();
			this.mesh.MarkDynamic();
		}

		public void Dispose()
		{
			if(Application.isPlaying)
			{
				// Destroy is used in play mode and DestroyImmediate in edit mode, where deferred
				// destruction is not available.
				GameObject.Destroy(this.mesh);
			}
			else
			{
				GameObject.DestroyImmediate(this.mesh);
			}

			mesh = null;
			SubMeshFonts.Clear();
		}
		#endregion

		#region Methods
		public void updateMesh(List<LetterMesh> Letters)
		{
			if(this.mesh == null) return;

			Dictionary <Font,List <LetterMesh>> lmByFont = new Dictionary< Font, List< LetterMesh > >();

			for(int i = 0; i < Letters.Count; i++)
			{
				LetterMesh lm = Letters[i];
				// A letter whose font lookup throws, such as one whose style has no font, is
				// logged and left out of the mesh.
				try{
					if(!lmByFont.ContainsKey(lm.preferredStyle.font))
					{
						lmByFont[ lm.preferredStyle.font ] = new List<LetterMesh>();
					}
					lmByFont[lm.preferredStyle.font].Add(lm);
				}
				catch(System.Exception e)
				{
					Debug.LogError("CharacerMesh could not add LetterMesh. Missing Font: " + lm.dtFont.getUID() + " " + lm.dtFont.FontPath + " \n" + e.Message);
				}
			}

			this.SubMeshFonts.Clear();
			// Clearing first drops the old triangles, so a new and possibly shorter vertex array
			// can be assigned.
			if(this.mesh != null) this.mesh.Clear();

			Queue<int[]> trisList = new Queue<int[]>();
			Queue<Vector3> vertList = new Queue<Vector3>();
			Queue<Vector2> uvList = new Queue<Vector2>();
			Queue<Vector3> normList = new Queue<Vector3>();
			Queue<Color32> colorList = new Queue<Color32>();
			// This is a running index into the shared vertex arrays. It is not reset per font,
			// because every submesh indexes the same arrays.
			int vertPtr = 0;
			int currTotalTri = 0;
			Vector3 meshNormal = new Vector3(0f, 0f, 1f);
			foreach(KeyValuePair<Font, List<LetterMesh>> kvpFontMesh in lmByFont)
			{
				this.SubMeshFonts.Add( new KeyValuePair<Font, dtFontInterface>(kvpFontMesh.Key, kvpFontMesh.Value[0].dtFont));
				Queue<int> triQ = new Queue<int>();
				currTotalTri = 0;
				for(int lmIdx = 0; lmIdx < kvpFontMesh.Value.Count; lmIdx++)
				{
					LetterMesh lm = kvpFontMesh.Value[lmIdx];

					triQ.Enqueue(vertPtr); triQ.Enqueue(vertPtr+1); triQ.Enqueue(vertPtr+2);
					// Each quad is two triangles. For a first letter with an underline, the glyph
					// uses vertices 0-3 and the underline uses 4-7, and vertPtr then advances to
					// 8.
					triQ.Enqueue(vertPtr+2); triQ.Enqueue(vertPtr+1); triQ.Enqueue(vertPtr+3);
					if(lm.underline)
					{
						triQ.Enqueue(vertPtr + 4); triQ.Enqueue(vertPtr+1+4); triQ.Enqueue(vertPtr+2+4);
						triQ.Enqueue(vertPtr+2+4); triQ.Enqueue(vertPtr+1+4); triQ.Enqueue(vertPtr+3+4);
					}
					Color32 color = dtFactory.makeColor32(lm.color);
					lm.meshVert = vertPtr;
					for(int vert = 0; vert < 4; vert ++)
					{
						normList.Enqueue(meshNormal);
						uvList.Enqueue(lm.uv[vert]);
						if(lm.ch == 'z' && lm.preferredStyle.name == "TextArea.Input")
						{
							Debug.Log(lm.nodePosition + " uv.Enqueue: " + lm.uv[vert]);
						}
						vertList.Enqueue(lm.Vert(vert));
						colorList.Enqueue(color);
					}
					// Underline vertices are queued after the glyph's four, so they land at
					// vertPtr+4 to vertPtr+7 and match the triangle indices above.
					for(int vert = 0; vert < 4; vert ++)
					{
						if(lm.underline)
						{
							normList.Enqueue(meshNormal);
							uvList.Enqueue(lm.underlineuv[vert]);
							vertList.Enqueue( lm.UnderlineVert(vert) );
							colorList.Enqueue(color);
						}
					}
					vertPtr += 4;
					currTotalTri += 6;
					if(lm.underline)
					{
						vertPtr += 4;
						currTotalTri += 6;
					}
				}
				trisList.Enqueue(triQ.ToArray());
			}

			this.mesh.vertices = vertList.ToArray();
			this.mesh.normals = normList.ToArray();
			this.mesh.uv = uvList.ToArray();
			this.mesh.colors32 = colorList.ToArray();
			// Vertices are assigned before triangles, and the submesh count is set before
			// SetTriangles. The submesh index ret follows the same dictionary order as
			// SubMeshFonts.
			this.mesh.subMeshCount = this.SubMeshFonts.Count;
			int ret = 0;
			while(trisList.Count > 0)
			{
				int[] killme = trisList.Dequeue();
				mesh.SetTriangles(killme, ret);
				ret++;
			}
		}
		#endregion
		#region Accessors / Mutators
		#region "properties"
		public Mesh Mesh
		{
			get{return mesh;}
		}
		#endregion
		#endregion
	}
}
