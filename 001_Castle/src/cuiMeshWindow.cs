/*
 * Plain cuiWindow counterpart for mesh components. It remembers its cuiMeshWindow_UnityMono, sends
 * screen-point hit tests to it when one is present, and reports no window data.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{
    public class cuiMeshWindow : cuiWindow, iMeshWindow
    {
        private cuiMeshWindow_UnityMono meshMono;

        protected cuiMeshWindow(cuiWindow parent,
            string name,
            cuiMeshWindow_UnityMono mono) : base(parent, name)
        {


            meshMono = mono;
            // Starts at 1 by 1 rather than at zero size.
            Size = new Vector2i(1, 1);
        }

        public static cuiMeshWindow makeMeshWindow(cuiWindow parent,
            string name,
            cuiMeshWindow_UnityMono mono)
        {
            cuiMeshWindow req = new cuiMeshWindow(parent, name, mono);
            return req;
        }

        /// <summary>
        /// the attachment corrdinates of the *screen button* in object-space.
        /// </summary>
        /// <param name="point">screen space point</param>
        /// <returns></returns>
        public override bool containsScreenPos(Vector2i point)
        {
            // Without a mesh component, the inherited rectangle test decides.
            if (MeshMono != null)
            {
                return MeshMono.containsScreenPos(point, Parent);
            }
            else
            {
                return base.containsScreenPos(point);
            }
        }

        public override cuiWindowDataType getWindowData()
        {
            return null;
        }
        public cuiMeshWindow_UnityMono MeshMono
        {
            get { return meshMono; }
        }
    }
}
