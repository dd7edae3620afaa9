/*
 * Radio-button counterpart of cuiMeshButton: a cuiRadioButton tied to its
 * cuiMeshRadioButton_UnityMono and built through makeMeshRadioButton. Hit tests go to that
 * component, and it reports no window data.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{
    public class cuiMeshRadioButton : cuiRadioButton, iMeshWindow
    {
        private cuiMeshRadioButton_UnityMono meshMono;

        protected cuiMeshRadioButton(cuiWindow parent,
            string dtTextValue,
            string name,
            cuiMeshRadioButton_UnityMono mono) : base(parent, dtTextValue, name)
        {


            meshMono = mono;
        }

        public static cuiMeshRadioButton makeMeshRadioButton(cuiWindow parent,
            string dtTextValue,
            string name,
            cuiMeshRadioButton_UnityMono mono)
        {
            cuiMeshRadioButton req = new cuiMeshRadioButton(parent, dtTextValue, name, mono);
            return req;
        }

        /// <summary>
        /// the attachment corrdinates of the *screen button_UnityMono* in object-space.
        /// </summary>
        /// <param name="point">screen space point</param>
        /// <returns></returns>
        public override bool containsScreenPos(Vector2i point)
        {
            // Unlike cuiMeshButton, Parent is not checked here, so the mesh component is used even
            // when Parent is null.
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
