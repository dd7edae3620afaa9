/*
 * Makes the cuiMeshButton_UnityMono behaviour create a cuiMeshRadioButton instead of a plain
 * button, keeping its state-driven renderer and collider handling.
 */
using UnityEngine;
using Castle;

using Castle.Units;

namespace Castle
{
    public class cuiMeshRadioButton_UnityMono : cuiMeshButton_UnityMono
    {
        private cuiRadioButton button;

        /// <summary>
        /// Same wiring as the base initWindow: handlers subscribed once, pose updated, message and
        /// initial state applied, then the renderers refreshed for that state.
        /// </summary>
        protected override iMeshWindow initWindow()
        {
            cuiMeshRadioButton button = cuiMeshRadioButton.makeMeshRadioButton(null, string.Empty, this.name, this);
            if (button != null)
            {
                button.onWindowShowEvent -= HandleOnWindowShowEvent;
                button.OnStateChange -= HandleOnStateChange;
            }
            if (button != null)
            {
                button.Pos = new Vector2i(0, 0);
                button.RelativePos = new Vector2f(1.0f, 1.0f);
                button.onWindowShowEvent -= HandleOnWindowShowEvent;
                button.onWindowShowEvent += HandleOnWindowShowEvent;
                updateWindowPose();
                button.MessageText.RawValue = MessageText;
                button.OnStateChange += HandleOnStateChange;
                button.State = InitialButtonState;
                HandleOnStateChange(button, button.State);
            }
            return button;
        }
    }

}
