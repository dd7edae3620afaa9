/*
 * Shows a GameObject inside a window and lets the user spin it by dragging with mouse button 0.
 * The spin continues after release with decaying momentum, and a double click restores the
 * rotation the object had when it was assigned. setGameObject records that starting rotation and
 * receiveMouseInput reads it. The fields startDrag, lastDrag, velocity and lastMouseEvent carry
 * drag state from one mouse event to the next. The Turnable, Scalable and two ignore flags are
 * written to and read back from window attributes.
 */
using System.Collections.Generic;
using UnityEngine;
using Castle.Generics;
using Castle.Units;

namespace Castle
{
	public class cuiPosableGameObjectWindow : cuiAnimatedGameObjectWindow
	{
        /// <summary>
        /// Off by default for the constructor, but both factories switch it on.
        /// </summary>
        private bool turnable = false;
        private bool scalable = false;
        /// <summary>
        /// Euler angles of the current GameObject at the moment it was assigned; the double-click
        /// reset writes them back.
        /// </summary>
        private Vector3 origRotation;
        public ObservableEvent<cuiWindow> TurntableRotationChange = new ObservableEvent<cuiWindow>();
        /// <summary>
        /// The last in-bounds press of button 0, kept so the next press can be tested as a double
        /// click; cleared whenever an event is used or falls outside the window.
        /// </summary>
        private cuiMouseEvent lastMouseEvent = null;
        /// <summary>
        /// Per-event rotation in degrees left over after release; it shrinks by a factor of 0.9 on
        /// each later mouse event.
        /// </summary>
        private Vector2f velocity = Vector2f.zero;
        /// <summary>
        /// Screen position of the previous drag step; each step rotates by the difference from it
        /// and then replaces it.
        /// </summary>
        private Vector2i lastDrag;
        /// <summary>
        /// True from a button-0 press inside the window until its release, so a drag keeps working
        /// after the pointer leaves the window.
        /// </summary>
        private bool startDrag = false;
        private bool ignoreHorizontalTurn = false;
        private bool ignoreVerticalTurn = false;

		//ctor
		protected cuiPosableGameObjectWindow (cuiWindow parent,GameObject gameObject, string name = "") : base(parent, gameObject, name)
		{
		}

        #region Properties
        public bool Turnable
        {
            get { return turnable; }
            set
            {
                turnable = value;
            }
        }
        public bool Scalable
        {
            get { return scalable; }
            set { scalable = value; }
        }
        public bool IgnoreHorizontalTurn
        {
            get { return ignoreHorizontalTurn; }
            set { ignoreHorizontalTurn = value; }
        }
        public bool IgnoreVerticalTurn
        {
            get { return ignoreVerticalTurn; }
            set { ignoreVerticalTurn = value; }
        }
        #endregion
        #region Factories
        /// <summary>
        /// Windows built here start with turning enabled, unlike a window made through the
        /// constructor.
        /// </summary>
        public static cuiPosableGameObjectWindow makePosableGameObjectWindow(cuiWindow parent, string prefabResource, string name = "")
        {
            cuiPosableGameObjectWindow posableGameObjectWindow = null;

            posableGameObjectWindow = cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, prefabResource, name);
            posableGameObjectWindow.turnable = true;

            return posableGameObjectWindow;
        }

        /// <param name="gameObject">
        /// A <see cref="GameObject"/>
        /// </param>
        /// <returns>
        /// A <see cref="cuiPosableGameObjectWindow"/>
        /// </returns>
        public static cuiPosableGameObjectWindow makePosableGameObjectWindow(cuiWindow parent, GameObject gameObject, string name = "")
        {
            cuiPosableGameObjectWindow posableGameObjectWindow = null;

            posableGameObjectWindow = cuiAnimatedPerspectiveGameObjectWindow.makeAnimatedGameObjectWindow(parent, gameObject, name);
            posableGameObjectWindow.turnable = true;

            return posableGameObjectWindow;
        }
        #endregion

        /// <summary>
        /// Only acts when the object really changes. A null object keeps the previously recorded
        /// rotation, and a new non-null object replaces it with its own current angles.
        /// </summary>
        protected override void setGameObject(GameObject newGameObject)
        {
            if (unityGameObject != newGameObject)
            {
                base.setGameObject(newGameObject);
                if (newGameObject != null)
                {
                    origRotation = newGameObject.transform.eulerAngles;
                }
            }
        }

        #region CXML
        /// <summary>
        /// Appends four keys to the base list, and setWindowDataAttributes reads the same keys
        /// back.
        /// </summary>
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> attributes = base.getWindowDataAttributes();

            attributes.Add(cuiFactory.makeTurnableAttr(Turnable));
            attributes.Add(cuiFactory.makeScalableAttr(Scalable));
            attributes.Add(cuiFactory.makeAttr("IgnoreHorizontalTurn", IgnoreHorizontalTurn));
            attributes.Add(cuiFactory.makeAttr("IgnoreVerticalTurn", IgnoreVerticalTurn));

            return attributes;
        }
        /// <summary>
        /// Unknown keys are left to the base class. If a key appears twice, the later value wins
        /// because the list is read in order.
        /// </summary>
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair attr = null;
            for (int i = 0; i < attributes.Count; ++i)
            {
                attr = attributes[i];

                switch (attr.Key)
                {
                    case "Turnable":
                        {
                            Turnable = cuiFactory.parseBool(attr.Value);
                        }
                        break;
                    case "Scalable":
                        {
                            Scalable = cuiFactory.parseBool(attr.Value);
                        }
                        break;
                    case "IgnoreHorizontalTurn":
                        {
                            IgnoreHorizontalTurn = cuiFactory.parseBool(attr.value);
                        }
                        break;
                    case "IgnoreVerticalTurn":
                        {
                            IgnoreVerticalTurn = cuiFactory.parseBool(attr.value);
                        }
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// With no GameObject, the event goes straight to the base class.
        /// </summary>
        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            if (UnityGameObject == null)
            {
                base.receiveMouseInput(mouseEvent);
                return;
            }
            if (Turnable)
            {
                if (!mouseEvent.Used && containsScreenPos(mouseEvent.Pos))
                {
                    // A double click resets the rotation and returns early, so the event stays
                    // unused and the base class never sees it.
                    if (lastMouseEvent != null && mouseEvent.isDoubleClick(0, lastMouseEvent))
                    {
                        UnityGameObject.transform.eulerAngles = origRotation;
                        return;
                    }

                    if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.PRESS))
                    {
                        lastMouseEvent = mouseEvent;
                    }
                }
                else
                {
                    lastMouseEvent = null;
                }

                if (!mouseEvent.Used)
                {
                    // Runs while the pointer is inside the window or a drag is in progress. Every
                    // event reaching this point is marked used.
                    if (containsScreenPos(mouseEvent.Pos) || startDrag)
                    {
                        if (startDrag)
                        {
                            if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.DOWN))
                            {
                                // A worked case: dragging 50 pixels left over a 200-pixel-wide
                                // window gives diff.x = 50, so the object turns 50 / 200 * 360 =
                                // 90 degrees about its parent's up axis.
                                Vector2i diff = lastDrag - mouseEvent.Pos;

                                if (!IgnoreVerticalTurn)
                                {
                                    // The axes come from the parent transform, so the object turns
                                    // in its parent's frame rather than its own.
                                    UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.right, (float)diff.y / (float)Size.y * 360f);
                                }
                                if (!IgnoreHorizontalTurn)
                                {
                                    UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.up, (float)diff.x / (float)Size.x * 360f);
                                }


                                lastDrag = mouseEvent.Pos;
                            }
                        }

                        // Checked after the drag step, so a press only arms the drag. It also
                        // clears any leftover momentum and fires TurntableRotationChange.
                        if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.PRESS))
                        {
                            lastDrag = mouseEvent.Pos;
                            velocity = Vector2f.zero;
                            startDrag = true;

                            if (TurntableRotationChange != null)
                            {
                                TurntableRotationChange.fire(this);
                            }
                        }

                        if (startDrag)
                        {
                            if (mouseEvent.isButton(0, cuiMouseEvent.MouseState.RELEASE))
                            {
                                // The release takes the last pixel step as its speed, and that
                                // value is later applied directly as degrees with no scaling by
                                // Size. For example, a final step of 4 pixels spins 4, 3.6, 3.24
                                // degrees on the next events.
                                velocity = new Vector2f(lastDrag - mouseEvent.Pos);
                                startDrag = false;
                            }
                        }

                        mouseEvent.use();
                    }
                }

                // Momentum only advances when a mouse event arrives, so the spin pauses whenever
                // input stops.
                if (velocity != Vector2f.zero)
                {
                    if (!IgnoreVerticalTurn)
                    {
                        UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.right, velocity.y);
                    }
                    if (!IgnoreHorizontalTurn)
                    {
                        UnityGameObject.transform.RotateAround(UnityGameObject.transform.position, UnityGameObject.transform.parent.up, velocity.x);
                    }
                    velocity *= .9f;
                }
            }
            base.receiveMouseInput(mouseEvent);
        }
        /// <summary>
        /// Touch input is passed on unchanged, so touch never turns the object.
        /// </summary>
        protected override void receiveTouchInput(cuiTouchEvent touchEvent)
        {
            base.receiveTouchInput(touchEvent);
        }
    }
}
