/*
 * A mesh window with its Unity component, a parent window, a screen-point hit test and destroy.
 */
using Castle.Units;
using Castle;
using UnityEngine;

namespace Castle {
	public interface iMeshWindow
	{
		cuiMeshWindow_UnityMono    MeshMono { get; }
		bool                        containsScreenPos( Vector2i point );
		cuiWindow                   Parent { get; set; }
		void                        destroy();
	}


}
