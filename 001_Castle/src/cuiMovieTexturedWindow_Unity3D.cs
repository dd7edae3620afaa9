/*
 * Links a Unity movie window to an orthographic textured anchor, which the constructor builds
 * empty. Each window change that the base class reports as real is forwarded to the anchor after
 * the base has applied it: position, size, rotation, visibility, name, depth and window manager.
 * Playback stays in the base Unity movie window. This class adds only the anchor link and the flat
 * texture interface.
 */
namespace Castle
{
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class cuiMovieTexturedWindow_Unity3D : cuiMovieTexturedWindow_Unity, cuiAnchoredAnimatedTexturedWindow, cuiAnchoredTexturedWindow, cuiAnchoredWindow
    {
        protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

        protected cuiMovieTexturedWindow_Unity3D(cuiWindow parent, string path, string name) : base(parent, path, name)
        {
            // The anchor is created here with its texture set to null, matching getTexture below,
            // which also returns null. This class never reassigns the field, so the null checks in
            // the forwarding members guard only against code outside this class.
            this.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(this, false);
            this.anchor.setTexture(null);
        }

        public static cuiMovieTexturedWindow_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent)
        {
            return new cuiMovieTexturedWindow_Unity3D(parent, string.Empty, string.Empty);
        }

        public static cuiMovieTexturedWindow_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent, string name)
        {
            return new cuiMovieTexturedWindow_Unity3D(parent, string.Empty, name);
        }

        public static cuiMovieTexturedWindow_Unity3D makeMovieTexturedWindow_Unity3D(cuiWindow parent, string movieTexture, string name)
        {
            return new cuiMovieTexturedWindow_Unity3D(parent, movieTexture, name);
        }

        /// <summary>
        /// Returns null because the window reaches the screen through its anchor, not through a
        /// texture handed out here.
        /// </summary>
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
                // Compares with the stored field first, so setting the same value does nothing.
                // The anchor is told only about real changes, and it receives the value the base
                // setter stored.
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
        /// The anchor is updated only when the base reports that the position really changed. The
        /// result is passed through so callers still learn whether anything moved.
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
    }
}
