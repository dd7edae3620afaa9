/*
 * Window that hosts content as a dismissible modal layer, with an orthographic anchor created at
 * construction and destroyed after the base window's teardown. ShowWindow and HideWindow set Show
 * and the Open or Closed state together. While the window is not closed, a first-button press or a
 * touch-down outside its screen area is marked used and hides the window, which raises onDismiss.
 * The factories make sure names start with "modal.", and the second factory wraps an existing
 * window in a full-size hidden modal.
 */
using System;
using System.Linq;
using Castle.Units;

namespace Castle
{
    public class cuiModalWindow : cuiWindow, cuiAnchoredWindow
    {
        #region Enums
        public enum ModalWindowState { Closed, Open }
        #endregion //Enums
        #region Members
        private ModalWindowState state;
        protected cuiWindowAnchor_Unity3DOrtho anchor;
        #endregion //Members
        #region Events
        public event Defines.BasicWindowDelegate onDismiss;
        #endregion //Events
        #region Constructor
        /// <summary>
        /// Protected, so outside code builds instances through makeModalWindow.
        /// </summary>
        protected cuiModalWindow(cuiWindow parent, string name = "")
            : base(parent, name)
        {
            this.anchor = new cuiWindowAnchor_Unity3DOrtho(this);
        }
        #endregion //Constructor
        #region Properties
        /// <summary>
        /// The setter only stores the value and leaves Show unchanged; ShowWindow and HideWindow
        /// are the calls that keep both in step.
        /// </summary>
        public virtual ModalWindowState State
        {
            get { return this.state; }
            set { this.state = value; }
        }
        #endregion //Properties
        #region Methods
        public static cuiModalWindow makeModalWindow(cuiWindow parent, string name="")
        {
            cuiModalWindow to_return = null;

            // The prefix is added once: "menu" becomes "modal.menu", while "modal.menu" stays as
            // it is. The name must not be null, since StartsWith is called on it.
            if (!name.StartsWith("modal."))
            {
                name = "modal."+name;
            }

            to_return = new cuiModalWindow(parent, name);
            return (to_return);
        }

        public static cuiModalWindow makeModalWindow(cuiWindow window, cuiWindow parent, string name="")
        {
            cuiModalWindow to_return = null;

            if (!name.StartsWith("modal."))
            {
                name = "modal."+name;
            }

            to_return = new cuiModalWindow(parent, name);
            // Relative size of 1 by 1, and hidden until ShowWindow; the state keeps its default
            // value, Closed, the first enum member.
            to_return.RelativeSize = new Vector2f(1, 1);
            to_return.addSubWindow(window);
            to_return.Show = false;
            return (to_return);
        }

        public void ShowWindow()
        {
            this.Show = true;
            this.state = ModalWindowState.Open;
        }
        public void HideWindow()
        {
            this.Show = false;
            this.state = ModalWindowState.Closed;
            // Listeners receive null rather than this window.
            if (this.onDismiss != null) { this.onDismiss(null); }
        }

        protected override void drawThis() { }

        protected override void receiveMouseInput(cuiMouseEvent mouseEvent)
        {
            if (this.State != ModalWindowState.Closed)
            {
                // Only button 0 in the PRESS state counts, and only if no earlier handler used the
                // event; marking it used first lets later receivers see that it was consumed.
                if (!this.containsScreenPos(mouseEvent.Pos) && mouseEvent.button(0) == cuiMouseEvent.MouseState.PRESS && !mouseEvent.Used)
                {
                    mouseEvent.use();
                    this.HideWindow();
                }
            }
            // Base handling runs for every event, including the one that just closed the window.
            base.receiveMouseInput(mouseEvent);
        }

        protected override void receiveTouchInput(cuiTouchEvent touchEvent)
        {
            if (this.State != ModalWindowState.Closed)
            {
                if (!this.containsScreenPos(new Vector2i(touchEvent.Pos)) && touchEvent.touchDown() && !touchEvent.Used)
                {
                    touchEvent.use();
                    this.HideWindow();
                }
            }
            base.receiveTouchInput(touchEvent);
        }

        /// <summary>
        /// The method return the objects "template" data, which this object can be created from.
        /// </summary>
        /// <returns>
        /// Returns a template representing the minimum recipe of this object.
        /// </returns>
        public override cuiWindowDataType getWindowData()
        {
            // TrimStart with a character array strips any leading characters from the set C, a, s,
            // t, l, e and the dot, not the literal prefix; "Castle.cuiModalWindow" becomes
            // "cuiModalWindow" because lowercase c is not in the set.
            cuiWindowDataType to_return = new cuiWindowDataType(null, getUnityType().ToString().TrimStart(
            "Castle.".ToCharArray()), this.Name);
            to_return.attributes = getWindowDataAttributes();
            return to_return;
        }
        #endregion //methods
        #region cuiAnchoredWindow Implementation
        public cuiAnchoredWindow Parent
        {
            get
            {
                if (this.parent is cuiAnchoredWindow)
                {
                    // Returns null when the parent window is not itself anchored.
                    return (cuiAnchoredWindow)this.parent;
                }
                return (null);
            }
        }

        public cuiWindowAnchor Anchor
        {
            get
            {
                return (this.anchor);
            }
        }

        public cuiWindow getWindow()
        {
            return (this);
        }
        #endregion // Implementation

        #region Overrides
        protected override void destroyThis()
        {
            base.destroyThis();
            this.anchor.destroyAnchor();
        }
        #endregion //Overrides
    }
}
