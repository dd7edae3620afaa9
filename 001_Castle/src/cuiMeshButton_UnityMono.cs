/*
 * Unity component behind a mesh button: it creates the cuiMeshButton, listens to its state and
 * show events, and turns per-state renderers and the collider on or off to match. Each state has a
 * primary renderer and an optional secondary array. At most one state's set is visible at a time,
 * and none is visible while the button is hidden.
 */
using UnityEngine;
using Castle;

using Castle.Units;
using System.Linq;



namespace Castle
{
    public class cuiMeshButton_UnityMono : cuiMeshWindow_UnityMono
    {
        public MeshRenderer DepressedMesh = null;
        public MeshRenderer HoverMesh = null;
        public MeshRenderer DisabledMesh = null;
        public MeshRenderer FocusedMesh = null;
        public MeshRenderer[] DepressedMesh_Secondary = null;
        public MeshRenderer[] HoverMesh_Secondary = null;
        public MeshRenderer[] DisabledMesh_Secondary = null;
        public MeshRenderer[] FocusedMesh_Secondary = null;

        public cuiButton.ButtonState InitialButtonState = cuiButton.ButtonState.Normal;

        /// <summary>
        /// Copied into the button's MessageText when initWindow creates it.
        /// </summary>
        public string MessageText = string.Empty;

        /// <summary>
        /// Show and hide reuse the state handler, because each renderer's visibility depends on
        /// both the state and WindowShow.
        /// </summary>
        protected override void HandleOnWindowShowEvent(Castle.cuiWindow sender, bool show)
        {
            HandleOnStateChange((sender as cuiButton), (sender as cuiButton).State);
        }

		protected override iMeshWindow initWindow()
		{
            // Created with no parent and empty text, and named after this GameObject.
            cuiMeshButton button = cuiMeshButton.makeMeshButton(null, string.Empty, this.name, this);
            if (button != null)
            {
                button.onWindowShowEvent -= HandleOnWindowShowEvent;
                button.OnStateChange -= HandleOnStateChange;
            }
			if(button != null) {
				button.Pos = new Vector2i(0,0);
				button.RelativePos = new Vector2f(1.0f, 1.0f);
				// Handlers are removed before being added so that repeated initialisation never
				// leaves them subscribed twice.
				button.onWindowShowEvent -= HandleOnWindowShowEvent;
				button.onWindowShowEvent += HandleOnWindowShowEvent;
				updateWindowPose();
                button.MessageText.RawValue = MessageText; 
                button.OnStateChange += HandleOnStateChange;
                // The initial state is set and the handler is then called directly, so the
                // renderers reflect that state right away.
                button.State = InitialButtonState;
                HandleOnStateChange(button, button.State);
			}
			return button;
		}
        

        protected void HandleOnStateChange(cuiButton sender, cuiButton.ButtonState state)
        {
            // Windows whose path to Owner comes back as an empty string leave the renderers and
            // collider untouched.
            if (sender.getPathToParent(Owner) == string.Empty)
            {
                return;
            }
            // Example: with State Hover and WindowShow true, HoverMesh and HoverMesh_Secondary are
            // enabled and the other eight are disabled; with WindowShow false all ten are off.
            toggleRenderer(WindowMesh,              (sender.State == cuiButton.ButtonState.Normal) && sender.WindowShow);
            toggleRenderer(DepressedMesh,           ((sender.State == cuiButton.ButtonState.Depressed) && sender.WindowShow));
            toggleRenderer(HoverMesh,               ((sender.State == cuiButton.ButtonState.Hover) && sender.WindowShow));
            toggleRenderer(DisabledMesh,            ((sender.State == cuiButton.ButtonState.Disabled) && sender.WindowShow));
            toggleRenderer(FocusedMesh,             ((sender.State == cuiButton.ButtonState.Focused) && sender.WindowShow));
            toggleRenderer(WindowMesh_Secondary,    ((sender.State == cuiButton.ButtonState.Normal) && sender.WindowShow));
            toggleRenderer(DepressedMesh_Secondary, ((sender.State == cuiButton.ButtonState.Depressed) && sender.WindowShow));
            toggleRenderer(HoverMesh_Secondary,     ((sender.State == cuiButton.ButtonState.Hover) && sender.WindowShow));
            toggleRenderer(DisabledMesh_Secondary,  ((sender.State == cuiButton.ButtonState.Disabled) && sender.WindowShow));
            toggleRenderer(FocusedMesh_Secondary,   ((sender.State == cuiButton.ButtonState.Focused) && sender.WindowShow));
            // The collider follows visibility only, whatever the state.
            toggleCollider(sender.WindowShow);
        }

        /// <summary>
        /// Runs the handler for every window this component holds in Windows, then sets the
        /// collider from Owner's WindowShow. That last call overrides whatever collider state the
        /// per-window calls left.
        /// </summary>
        public void ForceStateRendererUpdate()
        {
            var windows = Windows.Values.ToList();
            cuiButton button = null;
            for (int i = 0; i < windows.Count; ++i)
            {
                button = windows[i] as cuiButton;
                HandleOnStateChange(button, button.State);
            }
            if (Owner != null)
            {
                toggleCollider(Owner.WindowShow);
            }
        }
    }

}
