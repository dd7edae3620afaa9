namespace Castle
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    /// <summary>
    /// Movie window that plays through a mobile movie anchor and an optional separate sound. The
    /// anchor field is the same object as mobileAnchor once a resource path is applied, so every
    /// window change below reaches the movie's scene object.
    /// </summary>
    public class cuiMovieTexturedWindow_Theora : cuiMovieTexturedWindow, cuiAnchoredAnimatedTexturedWindow, cuiAnchoredTexturedWindow, cuiAnchoredWindow
    {
        protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;
        protected cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho mobileAnchor;
        protected Castle.Utilities.casSound audio;

        protected cuiMovieTexturedWindow_Theora(cuiWindow parent, string path, string name) : base(parent, path, name)
        {
        }

        public static cuiMovieTexturedWindow_Theora makeMovieTexturedWindow_Theora(cuiWindow parent)
        {
            return new cuiMovieTexturedWindow_Theora(parent, string.Empty, string.Empty);
        }

        public static cuiMovieTexturedWindow_Theora makeMovieTexturedWindow_Theora(cuiWindow parent, string name)
        {
            return new cuiMovieTexturedWindow_Theora(parent, string.Empty, name);
        }

        public static cuiMovieTexturedWindow_Theora makeMovieTexturedWindow_Theora(cuiWindow parent, string movieTexture, string name)
        {
            return new cuiMovieTexturedWindow_Theora(parent, movieTexture, name);
        }

        /// <summary>
        /// Takes a sender so it can match a window event signature. It does nothing until a window
        /// manager is attached, because the movie path is resolved only then.
        /// </summary>
        private void loadWindowPath(cuiManagedObject sender)
        {
            if (this.WindowManager != null)
            {
                this.mobileAnchor.setMobileMoviePath(this.TexturePath);
            }
        }

        /// <summary>
        /// Re-subscribes itself each update until both the anchor and the window manager exist.
        /// Removing before adding keeps the handler from being registered twice.
        /// </summary>
        protected override void loadFrameStart_Async()
        {
            if ((this.mobileAnchor == null) || (this.windowManager == null))
            {
                this.OnUpdateEvent -= new Defines.OnWindowUpdate(this.loadFrameStart_Async);
                this.OnUpdateEvent += new Defines.OnWindowUpdate(this.loadFrameStart_Async);
            }
            else
            {
                // Once ready, it stops polling, starts playback without looping and hands over to
                // the per-frame check that confirms playback.
                this.OnUpdateEvent -= new Defines.OnWindowUpdate(this.loadFrameStart_Async);
                this.mobileAnchor.play(false);
                this.windowManager.OnNextFrameUpdate += new Defines.OnWindowUpdate(this.loadFrameDONE_Async);
                this.waitXFrame_loadFrameDONE_Async = 5;
            }
        }

        /// <summary>
        /// Runs once per frame by re-subscribing to the next frame update. It counts down from 5,
        /// and once the count reaches zero it applies the stored loop and play state and stops
        /// re-subscribing.
        /// </summary>
        protected override void loadFrameDONE_Async()
        {
            int index = 0;
            if (this.mobileAnchor != null)
            {
                this.waitXFrame_loadFrameDONE_Async--;
                if (this.waitXFrame_loadFrameDONE_Async <= index)
                {
                    Debug.Log("<color=red> loadFrameDONE_Async: waitCount movietexture.isPlaying: " + this.mobileAnchor.IsPlaying + "</color>" + this.Name);
                    this.waitXFrame_loadFrameDONE_Async = 5;
                    this.mobileAnchor.applyLoop();
                    this.mobileAnchor.applyState();
                }
                else
                {
                    // If the texture is disabled or not yet playing, the count is bumped back up
                    // so this frame does not count. The countdown therefore finishes only after
                    // playback has actually run for the waiting frames.
                    if (!this.mobileAnchor.mobileMovieTexture.enabled || !this.mobileAnchor.IsPlaying)
                    {
                        this.waitXFrame_loadFrameDONE_Async++;
                        this.mobileAnchor.mobileMovieTexture.enabled = true;
                        this.mobileAnchor.play(false);
                    }
                    this.windowManager.OnNextFrameUpdate += new Defines.OnWindowUpdate(this.loadFrameDONE_Async);
                }
            }
        }

        /// <summary>
        /// Called by the movie anchor when playback ends. It marks the state as stopped first so
        /// that listeners to the state change see STOPPED.
        /// </summary>
        private void HandleonStop(MMT.MobileMovieTexture sender)
        {
            Debug.LogWarning(" HandleonStop() not playing " + this.Name);
            this.applyStop();
            base.send_OnAnimationStateChange();
        }

        /// <summary>
        /// Appends ".ogv" only when the path has no such text anywhere; for example "intro" is
        /// checked as "intro.ogv". The path is looked up inside the packaged application assets.
        /// </summary>
        public static bool validPath(string path)
        {
            if (!path.Contains(".ogv"))
            {
                path = path + ".ogv";
            }
#if UNITY_ANDROID && !UNITY_EDITOR
            try
            {
                using (AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject assets = activity.Call<AndroidJavaObject>("getAssets"))
                using (AndroidJavaObject stream = assets.Call<AndroidJavaObject>("open", path))
                {
                    stream.Call("close");
                    return true;
                }
            }
            catch (AndroidJavaException)
            {
                return false;
            }
#else
            return System.IO.File.Exists(System.IO.Path.Combine(Application.streamingAssetsPath, path));
#endif
        }

        /// <summary>
        /// Requires a movie anchor. Before a resource path is applied, mobileAnchor is null and
        /// this throws.
        /// </summary>
        public override Castle.Units.Vector2i getMovieSize()
        {
            return new Castle.Units.Vector2i(this.mobileAnchor.mobileMovieTexture.Width, this.mobileAnchor.mobileMovieTexture.Height);
        }

        protected override void drawThis()
        {
        }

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

        /// <summary>
        /// Forwards only real changes, so the anchor is never told about a visibility it already
        /// has.
        /// </summary>
        public override bool Show
        {
            get => 
                base.Show;
            set
            {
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
        /// Returns null because the movie draws through its anchor rather than through a plain
        /// texture.
        /// </summary>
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
            base.state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
            if (this.audio != null)
            {
                this.audio.play();
            }
        }

        protected override void applyPause()
        {
            base.state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
            if (this.audio != null)
            {
                this.audio.pause();
            }
        }

        /// <summary>
        /// Rewinds the movie, then restarts the sound from its beginning so picture and sound start
        /// together.
        /// </summary>
        protected override void applyReset()
        {
            if (this.mobileAnchor != null)
            {
                this.mobileAnchor.PlayPosition = 0f;
            }
            if (this.audio != null)
            {
                this.audio.stop();
                this.audio.play();
            }
        }

        protected override void applyStop()
        {
            base.state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
        }

        protected override void applyLoop(bool loop)
        {
            if (this.audio != null)
            {
                this.audio.Loop = loop;
            }
        }

        protected override void applyPlaySpeed()
        {
            if (this.mobileAnchor != null)
            {
                this.mobileAnchor.Playspeed = this.Playspeed;
            }
        }

        public cuiWindowAnchor Anchor =>
            this.anchor;

        public override float Progress
        {
            get
            {
                if (this.mobileAnchor != null)
                {
                    return this.mobileAnchor.Progress;
                }
                return base.Progress;
            }
        }

        public cuiWindow getWindow() => 
            this;

        public override Type getUnityType() => 
            typeof(cuiMovieTexturedWindow);

        /// <summary>
        /// Any earlier sound is stopped and disposed before it is replaced. A null or empty path
        /// leaves the window with no sound at all.
        /// </summary>
        protected override void loadSoundFromResource(string soundPath)
        {
            if (this.audio != null)
            {
                this.audio.stop();
                this.audio.Dispose();
                this.audio = null;
            }
            if ((soundPath != null) && !soundPath.Equals(string.Empty))
            {
                this.audio = Castle.Utilities.casSound.makeSound(casSoundManager_Unity.getSoundManager(), base.UID + "_Sound", soundPath, "SFX");
                this.audio.Loop = this.Loop;
            }
        }

        /// <summary>
        /// In SHARE_IN_POOL mode the anchor is taken from the pool and returned to it whenever the
        /// path changes. The stop handler must be detached before the anchor is deposited so that a
        /// later user of the pooled anchor does not call back into this window. An empty path
        /// leaves no anchor.
        /// </summary>
        protected override void applyResourcePath(string path)
        {
            Debug.Log("cuiMovieTexturedWindow_Theora.applyResourcePath: " + path);
            if (this.ResourcePoolSetting == caResourcePoolSetting.SHARE_IN_POOL)
            {
                if (this.mobileAnchor == null)
                {
                    if (path != string.Empty)
                    {
                        this.mobileAnchor = caMobileMovieTextureAnchorPool.Withdraw(this, path);
                        this.mobileAnchor.onStop += new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
                    }
                }
                else if (this.mobileAnchor.MoviePath != path)
                {
                    this.mobileAnchor.onStop -= new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
                    caMobileMovieTextureAnchorPool.Deposit(ref this.mobileAnchor);
                    if (path != string.Empty)
                    {
                        this.mobileAnchor = caMobileMovieTextureAnchorPool.Withdraw(this, path);
                        this.mobileAnchor.onStop += new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
                    }
                }
                // Re-points anchor at the current movie anchor, or at null, so that later window
                // changes go to the right scene object.
                this.anchor = this.mobileAnchor;
                this.distributeOnChangeTexture();
            }
            else if (this.ResourcePoolSetting == caResourcePoolSetting.DESTROY_WITH_WINDOW)
            {
                if (this.mobileAnchor != null)
                {
                    this.mobileAnchor.setMobileMoviePath(path);
                }
                else if (path != string.Empty)
                {
                    this.mobileAnchor = caMobileMovieTextureAnchorPool.Withdraw(this, path);
                    this.mobileAnchor.onStop += new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
                }
                this.anchor = this.mobileAnchor;
                this.distributeOnChangeTexture();
            }
        }

        public override object Resource =>
            this.mobileAnchor?.mobileMovieTexture;

        /// <summary>
        /// The teardown has to match the pool mode: a shared anchor is detached and deposited back
        /// to the pool, while an owned anchor is destroyed.
        /// </summary>
        protected override void destroyThis()
        {
            base.destroyThis();
            Debug.Log(string.Format("<color=brown>cuiMovieTexturedWindow_Theora.destroyThis {0}</color>", this.ResourcePoolSetting));
            if (this.ResourcePoolSetting == caResourcePoolSetting.SHARE_IN_POOL)
            {
                if (this.mobileAnchor != null)
                {
                    this.mobileAnchor.onStop -= new cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
                    caMobileMovieTextureAnchorPool.Deposit(ref this.mobileAnchor);
                }
            }
            else if (this.ResourcePoolSetting == caResourcePoolSetting.DESTROY_WITH_WINDOW)
            {
                Debug.Log("<color=brown>cuiMovieTexturedWindow_Theora.destroyThis DESTROY_WITH_WINDOW</color>");
                if (this.mobileAnchor != null)
                {
                    this.mobileAnchor.destroyAnchor();
                }
                this.mobileAnchor = null;
            }
            this.anchor = null;
            if (this.audio != null)
            {
                this.audio.Dispose();
                this.audio = null;
            }
        }
    }
}
