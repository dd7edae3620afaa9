/*
 * Plays a movie through an MMT.MobileMovieTexture component added to the anchor's geometry, driven
 * by the state of an animated textured window. The constructor gives the renderer a material from
 * the CastleResources/Shaders/YCrCbtoRGB shader, adds the movie component, sets the target, loads
 * a movie if the target has a texture path, and hooks the target's update event. The texture path
 * becomes a movie path relative to StreamingAssets; the target's animation and loop state become
 * pause, play, stop and a loop count. Playing is deferred to the next frame through the window
 * manager, and onStop fires when a non-looping movie finishes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using Castle.Units;
using Castle;

namespace Castle {
    public class cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho :
        cuiTexturedWindowAnchor_Unity3DOrtho {

        /// <summary>
        /// Set again when a movie finishes; the next updateState call clears it and reapplies the
        /// target's animation state once.
        /// </summary>
        private bool first = true;
        /// <summary>
        /// Holds the last path accepted by setMobileMoviePath, with extension and forward slashes
        /// but before the StreamingAssets prefix is removed.
        /// </summary>
        private string moviePath = string.Empty;

        public delegate void MobileMovieTextureDelegate(MMT.MobileMovieTexture sender);

        private MobileMovieTextureDelegate fs;
        public event MobileMovieTextureDelegate onStop
        {
            // Lock-free subscription: combine with a snapshot of the delegate and retry if another
            // thread replaced it before CompareExchange stored the result.
            add
            {
                MobileMovieTextureDelegate oldfs;
                MobileMovieTextureDelegate newfs;
                do
                {
                    oldfs = fs;
                    newfs = (MobileMovieTextureDelegate)Delegate.Combine(oldfs, value);
                } while (System.Threading.Interlocked.CompareExchange(ref fs, newfs, oldfs) != oldfs);
            }
            remove
            {
                MobileMovieTextureDelegate oldfs;
                MobileMovieTextureDelegate newfs;
                do
                {
                    oldfs = fs;
                    newfs = (MobileMovieTextureDelegate)Delegate.Remove(oldfs, value);
                } while (System.Threading.Interlocked.CompareExchange(ref fs, newfs, oldfs) != oldfs);
            }
        }

        public MMT.MobileMovieTexture mobileMovieTexture;
        protected cuiAnchoredAnimatedTexturedWindow target;

        public cuiMobileMovieTexturedWindowAnchor_Unity3DOrtho(cuiAnchoredAnimatedTexturedWindow target)
            : base(target, true) {
            Shader s= Resources.Load("CastleResources/Shaders/YCrCbtoRGB") as Shader;
            ((Renderer)renderer).material = new Material(s);

            mobileMovieTexture = (MMT.MobileMovieTexture)
                windowGeometry.AddComponent(typeof(MMT.MobileMovieTexture));
            mobileMovieTexture.MovieMaterial = new Material[]{((Renderer)renderer).material};
            mobileMovieTexture.onFinished +=HandleonFinished;
            mobileMovieTexture.SeekKeyFrame=true;
            // Set after the movie component exists, because the Target setter applies loop and
            // state to that component.
            this.Target = target;

            if(target.TexturePath != String.Empty)
            {
                this.onChangeTexture();
            }

            target.OnUpdateEvent += updateState;
        }

        protected override void _destroyAnchor()
        {
            Debug.Log("_destroyAnchor");
            // The movie component is destroyed before the base anchor teardown.
            UnityEngine.Object.Destroy(mobileMovieTexture);
            base._destroyAnchor();
        }

        private void HandleonFinished(MMT.MobileMovieTexture sender)
        {
            Debug.Log("HandleonFinished");
            // A loop count of 0 is what onLoopStateChange sets for a non-looping target, so onStop
            // is raised only when looping is off.
            if (mobileMovieTexture.LoopCount == 0)
            {
                if(fs != null)
                    fs(mobileMovieTexture);
            }
            // Rearms updateState so the target's state is reapplied after the finish.
            this.first = true;
        }

        public cuiAnchoredAnimatedTexturedWindow Target {
            get { return target; }
            set {
                // Unhooks the previous target's animation and loop events before switching.
                if (target != null) {
                    target.OnAnimationStateChange -= onAnimationStateChange;
                    target.OnLoopStateChange -= onLoopStateChange;
                }

                base.Target = value;

                target = value;
 

                if (target != null) {
                    // Removing before adding keeps onChangeTexture from being subscribed twice
                    // when the same target is set again.
                    target.OnChangeTexture -= onChangeTexture;
                    target.OnChangeTexture += onChangeTexture;
                    target.OnAnimationStateChange += onAnimationStateChange;
                    target.OnLoopStateChange += onLoopStateChange;

                    this.applyLoop();
                    this.applyState();
                }
            }
        }


        protected void updateState()
        {
            if(first && target != null)
            {
                first=false;
                onAnimationStateChange((AnimationController)target.getWindow(),target.TexturePath,target.State);
            }
        }

        #region movie texture wrapper
        public virtual float Playspeed
        {
            get
            {
                if (mobileMovieTexture != null)
                    return (float)mobileMovieTexture.PlaySpeed;

                // Without a movie component the speed reads as 1 and the position as 0.
                return 1f;
            }
            set
            {
                if (mobileMovieTexture != null)
                    mobileMovieTexture.PlaySpeed = (float)value;
            }
        }

        public virtual float PlayPosition
        {
            get
            {
                if (mobileMovieTexture != null)
                    return (float)mobileMovieTexture.PlayPosition;

                return 0f;
            }
            set
            {
                if (mobileMovieTexture != null)
                    mobileMovieTexture.PlayPosition = value;
            }
        }

        public bool AutoPlay
        {
            get { return mobileMovieTexture.PlayAutomatically; }
            set { mobileMovieTexture.PlayAutomatically = value; }
        }

        public void play(bool includeAudio = true)
        {
            // Unpauses now but starts playback in delayToPlay on the next frame update.
            mobileMovieTexture.Pause = false;
            
            cuiWindowManager_Unity.get().OnNextFrameUpdate += delayToPlay;
        }

        protected void onAnimationStateChange(AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
        {
            this.applyState();
        }

        public void applyState()
        {
            try {
                cuiAnimatedTexturedWindow.AnimationState state = target.State;

                // PAUSED pauses, PLAYING plays and STOPPED stops; any other state leaves the movie
                // as is.
                if (state == cuiAnimatedTexturedWindow.AnimationState.PAUSED) {
                    mobileMovieTexture.Pause = true;
                } else if (state == cuiAnimatedTexturedWindow.AnimationState.PLAYING) {
                    play();
                } else if (state == cuiAnimatedTexturedWindow.AnimationState.STOPPED) {
                    mobileMovieTexture.Stop();
                }
            } catch (Exception e) {
                // A failure is logged with the window name, path and stack trace and not rethrown.
                Debug.LogError(target.Name + " mobileMovieTexture could not change state. Path:" + Target.TexturePath + " \n" + e.Message + " \n"+ e.StackTrace);
            }
        }

        public void applyLoop()
        {
            onLoopStateChange(target.getWindow(), target.Loop);
        }

        public void delayToPlay()
        {
            if (mobileMovieTexture != null) {
                mobileMovieTexture.Play();
            }
        }

        public bool IsPlaying
        {
            get
            {
                return mobileMovieTexture != null && mobileMovieTexture.IsPlaying;
            }
        }

        public float Progress
        {
            get
            {
                if (mobileMovieTexture != null) {
                    // A positive play speed measures progress from the start, anything else from
                    // the end: with Duration 10 and PlayPosition 2.5 this gives 0.25 forward and
                    // 0.75 backward.
                    if (this.Playspeed > 0f) {
                        return ((float)mobileMovieTexture.PlayPosition) / ((float)mobileMovieTexture.Duration);
                    } else {
                        return ((float)(mobileMovieTexture.Duration - mobileMovieTexture.PlayPosition)) / ((float)mobileMovieTexture.Duration);
                    }
                }

                return 0f;
            }
        }
        #endregion movie texture wrapper

        protected void onLoopStateChange(cuiWindow sender, bool loop)
        {
            // Looping maps to -1 and no looping to 0, the value HandleonFinished checks.
            mobileMovieTexture.LoopCount = (loop == false) ? 0 : -1;
        }

        protected override void setAnchorActive(bool enabled)
        {
            if (mobileMovieTexture != null)
            {
                mobileMovieTexture.enabled = enabled;
            }
            if(windowGeometry!=null)
            {
                ((Renderer)renderer).enabled = enabled;
            }
        }

        protected override bool isAnchorActive()
        {
            if (mobileMovieTexture != null)
            {
                // With a movie component, the anchor counts as active only if both the component
                // and the base report active.
                return mobileMovieTexture.enabled && base.isAnchorActive();
            }

            return base.isAnchorActive();
        }

        public void setMobileMoviePath(string path)
        {
            // Empty input or a bare extension is ignored.
            if(path==String.Empty||path==".ogv"){
                return;
            }
            // Adds the extension if .ogv appears nowhere in the path, converts backslashes, then
            // strips the StreamingAssets prefix: Assets\StreamingAssets\Movies\intro becomes
            // Movies/intro.ogv.
            if(path.Contains(".ogv")==false){
                path+=".ogv";
            }
            if(path.Contains("\\"))
            {
                path = path.Replace("\\","/");
            }
            string mpath = path.Replace("Assets/StreamingAssets/", String.Empty);
            
            // Reloads only when the converted path differs from the component's current one: sets
            // the loop count and path, starts the component, seeks to 0.1 and reapplies the
            // target's state.
            if (mpath != mobileMovieTexture.Path)
            {
                mobileMovieTexture.LoopCount = (target.Loop == false) ? 0 : -1;
                mobileMovieTexture.Path = mpath;
                this.moviePath = path;
                Debug.Log("mobileMovieTexture.Path: " + mobileMovieTexture.Path);
                mobileMovieTexture.Start();
                mobileMovieTexture.PlayPosition = 0.1f;
                this.onAnimationStateChange((AnimationController)target.getWindow(), path, target.State);
            }
        }

        /// <summary>
        /// Applies the same conversion as setMobileMoviePath without the empty-path checks or any
        /// loading.
        /// </summary>
        public static string convertToMoviePath(string path)
        {
            if (path.Contains(".ogv") == false)
            {
                path += ".ogv";
            }
            if(path.Contains("\\"))
            {
                path = path.Replace("\\","/");
            }
            return path.Replace("Assets/StreamingAssets/", String.Empty);
        }   

        public string MoviePath
        {
            get
            {
                return mobileMovieTexture.Path;
            }
        }

        protected override void onChangeTexture() {
            // A texture change on the target is treated as a new movie path.
            this.setMobileMoviePath(target.TexturePath);
            
        }
    }
}
