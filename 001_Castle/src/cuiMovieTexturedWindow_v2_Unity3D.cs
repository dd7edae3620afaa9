/*
 * Links a version-2 Unity movie window to an orthographic textured anchor, which the constructor
 * builds empty. Each window change that the base class reports as real is forwarded to the anchor
 * after the base has applied it. Adding or removing a sub-window tells the anchor that the parent
 * relation changed. Drawing is reduced to a resource state check.
 */
namespace Castle
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class cuiMovieTexturedWindow_v2_Unity3D : cuiMovieTexturedWindow_v2_Unity, cuiAnchoredAnimatedTexturedWindow, cuiAnchoredTexturedWindow, cuiAnchoredWindow
    {
        protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

        protected cuiMovieTexturedWindow_v2_Unity3D(cuiWindow parent, string path, string name) : base(parent, path, name)
        {
            // The anchor is created here with its texture set to null, matching getTexture, which
            // also returns null.
            this.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(this, false);
            this.anchor.setTexture(null);
        }

        public static cuiMovieTexturedWindow_v2_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent)
        {
            return new cuiMovieTexturedWindow_v2_Unity3D(parent, string.Empty, string.Empty);
        }

        public static cuiMovieTexturedWindow_v2_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent, string name)
        {
            return new cuiMovieTexturedWindow_v2_Unity3D(parent, string.Empty, name);
        }

        public static cuiMovieTexturedWindow_v2_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent, string movieTexture, string name)
        {
            return new cuiMovieTexturedWindow_v2_Unity3D(parent, movieTexture, name);
        }

        public Texture getTexture() => 
            null;

        public bool getFlipHorizontal() => 
            false;

        public bool getFlipVertical() => 
            false;

        /// <summary>
        /// Overrides draw without calling the base, so the only work per draw is the resource state
        /// check.
        /// </summary>
        public override void draw()
        {
            this.drawCheckResourceState();
        }

        /// <summary>
        /// Returns the parent only when it is itself an anchored window, otherwise null.
        /// </summary>
        public cuiAnchoredWindow Parent
        {
            get
            {
                if (base.parent is cuiAnchoredWindow)
                {
                    return (cuiAnchoredWindow) base.parent;
                }
                return null;
            }
        }

        public cuiWindowAnchor Anchor =>
            this.anchor;

        public cuiWindow getWindow() => 
            this;

        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            if (this.anchor != null)
            {
                this.anchor.WindowManagerChange(this);
            }
        }

        protected override void sendOnWindowOrderChange()
        {
            base.sendOnWindowOrderChange();
            if (this.anchor != null)
            {
                this.anchor.DepthChange(this);
            }
        }

        public override string Name
        {
            get => 
                base.Name;
            set
            {
                base.Name = value;
                if (this.anchor != null)
                {
                    this.anchor.NameChange(this);
                }
            }
        }

        public override bool Show
        {
            get => 
                base.Show;
            set
            {
                // Setting the current value does nothing. A real change is applied by the base
                // first, then the anchor receives the stored value.
                bool flag = this.show != value;
                if (flag)
                {
                    base.Show = value;
                    if (this.anchor != null)
                    {
                        this.anchor.ShowChange(this, this.show);
                    }
                }
            }
        }

        protected override bool setRotation(float newRot)
        {
            bool flag = base.setRotation(newRot);
            if (flag && (this.anchor != null))
            {
                this.anchor.RotChange(this);
            }
            return flag;
        }

        /// <summary>
        /// Forwards to the anchor only when the base reports a real move, and returns that result
        /// unchanged.
        /// </summary>
        protected override bool updateWindowPos()
        {
            if (base.updateWindowPos())
            {
                if (this.anchor != null)
                {
                    this.anchor.PosChange(this);
                }
                return true;
            }
            return false;
        }

        protected override bool updateWindowSize()
        {
            if (base.updateWindowSize())
            {
                if (this.anchor != null)
                {
                    this.anchor.SizeChange(this);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The anchor is told even when the base returns false, but not for a null window or for
        /// this window itself. The base result is returned in every case. ParentChange receives
        /// this window, not the added child.
        /// </summary>
        public override bool addSubWindow(cuiWindow window)
        {
            bool flag = base.addSubWindow(window);
            if ((window != null) && (this != window))
            {
                if (this.anchor != null)
                {
                    this.anchor.ParentChange(this);
                }
                return flag;
            }
            return flag;
        }

        /// <summary>
        /// Mirrors addSubWindow: any non-null window other than this one triggers
        /// ParentChange(this), whatever the base returned.
        /// </summary>
        public override bool removeSubWindow(cuiWindow window)
        {
            bool flag = base.removeSubWindow(window);
            if ((window != null) && (this != window))
            {
                if (this.anchor != null)
                {
                    this.anchor.ParentChange(this);
                }
                return flag;
            }
            return flag;
        }
    }
}
