/*
 * Drives a version-2 movie window through a mobile movie anchor created in the constructor, which
 * also serves as its generic anchor. When a window manager is attached, the window's texture path
 * is pushed to the anchor. Play, pause and stop only record the animation state, while reset and
 * play speed act on the anchor directly. A stop raised by the anchor sets STOPPED and then
 * notifies state listeners. Destroying the window destroys the anchor.
 */
namespace Castle
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class cuiMovieTexturedWindow_v2_Theora : cuiMovieTexturedWindow_v2, cuiAnchoredAnimatedTexturedWindow, cuiAnchoredTexturedWindow, cuiAnchoredWindow
    {
        protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;
        protected cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho mobileAnchor;

        protected cuiMovieTexturedWindow_v2_Theora(cuiWindow parent, string path, string name) : base(parent, path, name)
        {
            this.mobileAnchor = new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho(this);
            // The same object is also stored as anchor, so destroyThis, which goes through anchor,
            // tears down this movie anchor.
            this.mobileAnchor.onStop += new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
            this.anchor = this.mobileAnchor;
        }

        public static cuiMovieTexturedWindow_v2_Theora makeMovieTexturedWindow_Theora(cuiWindow parent)
        {
            return new cuiMovieTexturedWindow_v2_Theora(parent, string.Empty, string.Empty);
        }

        public static cuiMovieTexturedWindow_v2_Theora makeMovieTexturedWindow_Theora(cuiWindow parent, string name)
        {
            return new cuiMovieTexturedWindow_v2_Theora(parent, string.Empty, name);
        }

        public static cuiMovieTexturedWindow_v2_Theora makeMovieTexturedWindow_Theora(cuiWindow parent, string movieTexture, string name)
        {
            return new cuiMovieTexturedWindow_v2_Theora(parent, movieTexture, name);
        }

        protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
        {
            base.handle_OnWindowManagerChange(windowManager);
            // Runs after the base handler, so the new manager is already in place. loadWindowPath
            // then pushes TexturePath, and does nothing while no manager is attached.
            this.loadWindowPath(this);
        }

        private void loadWindowPath(cuiManagedObject sender)
        {
            if (this.WindowManager != null)
            {
                this.mobileAnchor.setMobileMoviePath(this.TexturePath);
            }
        }

        private void HandleonStop(MMT.MobileMovieTexture sender)
        {
            this.applyStop();
            base.send_OnAnimationStateChange();
        }

        /// <summary>
        /// The same check as cuiMovieTexturedWindow_Theora: ".ogv" is appended if the path does
        /// not contain it, then the file is looked up inside the packaged application assets.
        /// </summary>
        public static bool validPath(string path)
        {
            // Delegating keeps both Theora window classes on one path rule, so a change to the
            // check there applies here as well.
            return cuiMovieTexturedWindow_Theora.validPath(path);
        }

        public override Castle.Units.Vector2i getMovieSize()
        {
            return new Castle.Units.Vector2i(this.mobileAnchor.mobileMovieTexture.Width, this.mobileAnchor.mobileMovieTexture.Height);
        }

        /// <summary>
        /// The null-conditional access yields null instead of throwing when there is no anchor.
        /// </summary>
        public override object Resource =>
            this.mobileAnchor?.mobileMovieTexture;

        protected override void drawThis()
        {
        }

        public Texture getTexture() => 
            null;

        public bool getFlipHorizontal() => 
            false;

        public bool getFlipVertical() => 
            false;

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

        protected override void applyPlay()
        {
            Debug.Log("applyPlay");
            base.state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
        }

        protected override void applyPause()
        {
            base.state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
        }

        protected override void applyReset()
        {
            // Rewinds the anchor to position zero and leaves the animation state unchanged.
            this.mobileAnchor.PlayPosition = 0f;
        }

        protected override void applyStop()
        {
            base.state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
        }

        protected override void applyLoop(bool loop)
        {
        }

        protected override void applyPlaySpeed()
        {
            // Copies the window's Playspeed to the anchor each time this is applied.
            this.mobileAnchor.Playspeed = this.Playspeed;
        }

        public cuiWindowAnchor Anchor =>
            this.anchor;

        public cuiWindow getWindow() => 
            this;

        /// <summary>
        /// Reports the v2 base movie type, not this platform class.
        /// </summary>
        public override Type getUnityType() => 
            typeof(cuiMovieTexturedWindow_v2);

        protected override void applyResourcePath(string path)
        {
            // Only notifies texture listeners. The path reaches the anchor through the window
            // manager change.
            this.distributeOnChangeTexture();
        }

        protected override void destroyThis()
        {
            base.destroyThis();
            this.anchor.destroyAnchor();
        }
    }
}
