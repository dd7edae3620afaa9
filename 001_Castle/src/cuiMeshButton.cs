/*
 * Wraps a cuiButton as a mesh window. It keeps the cuiMeshButton_UnityMono it was made for, sends
 * hit tests to that component, and lets callers swap the renderer shown for each button state.
 * Outside callers create instances through makeMeshButton, because the constructor is protected.
 */
using UnityEngine;
using Castle.Units;

namespace Castle
{
    public class cuiMeshButton : cuiButton, iMeshWindow
    {
        private cuiMeshButton_UnityMono meshMono;

        protected cuiMeshButton(cuiWindow parent,
            string dtTextValue,
            string name,
            cuiMeshButton_UnityMono mono) : base(parent, dtTextValue, name)
        {


            meshMono = mono;
        }

        public static cuiMeshButton makeMeshButton(cuiWindow parent,
            string dtTextValue,
            string name,
            cuiMeshButton_UnityMono mono)
        {
            cuiMeshButton req = new cuiMeshButton(parent, dtTextValue, name, mono);
            return req;
        }

        /// <summary>
        /// the attachment corrdinates of the *screen button* in object-space.
        /// </summary>
        /// <param name="point">screen space point</param>
        /// <returns></returns>
        public override bool containsScreenPos(Vector2i point)
        {
            // Hit testing goes to the mesh component only when both the component and a Parent
            // exist; otherwise the inherited rectangle test applies.
            if (MeshMono != null && Parent != null)
            {
                return MeshMono.containsScreenPos(point, Parent);
            }
            else
            {
                return base.containsScreenPos(point);
            }
        }

        /// <summary>
        /// Mesh buttons carry no window data; this override always returns null.
        /// </summary>
        public override cuiWindowDataType getWindowData()
        {
            return null;
        }
        public cuiMeshWindow_UnityMono MeshMono
        {
            get { return meshMono; }
        }
        /// <summary>
        /// Same reference as MeshMono, typed as the button component so that the state renderers
        /// can be reached.
        /// </summary>
        public cuiMeshButton_UnityMono MeshButtonMono
        {
            get { return meshMono; }
        }
        /// <summary>
        /// Stores the renderer in the slot for the given state; a state with no case leaves every
        /// slot unchanged. ForceStateRendererUpdate then reapplies visibility, so a new renderer
        /// for the current state shows at once.
        /// </summary>
        public void SetMeshGraphic(cuiButton.ButtonState state, MeshRenderer renderer)
        {
            switch (state)
            {
                case cuiButton.ButtonState.Normal:
                    meshMono.WindowMesh = renderer;
                    break;
                case cuiButton.ButtonState.Hover:
                    meshMono.HoverMesh = renderer;
                    break;
                case cuiButton.ButtonState.Depressed:
                    meshMono.DepressedMesh = renderer;
                    break;
                case cuiButton.ButtonState.Focused:
                    meshMono.FocusedMesh = renderer;
                    break;
                case cuiButton.ButtonState.Disabled:
                    meshMono.DisabledMesh = renderer;
                    break;
            }
            meshMono.ForceStateRendererUpdate();
        }
    }
}
