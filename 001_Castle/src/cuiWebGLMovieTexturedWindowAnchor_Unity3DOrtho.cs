/*
 * Plays a movie as the texture of an orthographic window anchor, using a WebGLMovieTextureMono
 * component that it adds to the window geometry with an unlit material. State changes from the
 * target window are not applied at once. Each PLAYING, STOPPED or PAUSED notice queues a handler
 * on the window manager's next-frame update, and a handler whose movie is not ready re-queues
 * itself and records a DELAY_ status. On each update of the target, updateState finds the end of
 * the movie to loop or stop, resyncs an attached sound, and refreshes the texture.
 */
using System;
using UnityEngine;
using Castle;
using Castle.Utilities;

namespace Castle
{
	public class cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho : cuiTexturedWindowAnchor_Unity3DOrtho
	{
		#region Mobile media delegates

		/// <summary>
		/// Signature of onStop handlers; they receive the movie component whose playback ended.
		/// </summary>
		public delegate void MobileMovieTextureDelegate (WebGLMovieTextureMono sender);

		/// <summary>
		/// Backing list for the onStop event; it is written only through the lock-free add and
		/// remove accessors below.
		/// </summary>
		private MobileMovieTextureDelegate stopHandler;
		
		#endregion

		#region Attributes

		/// <summary>
		/// Last texture path passed to setMobileMoviePath; it starts empty so the first non-empty
		/// path is loaded.
		/// </summary>
		private string oldPath = string.Empty;
		public WebGLMovieTextureMono webGLMovieTexture;
		private casSound audio;
		protected cuiAnchoredAnimatedTexturedWindow target;

		#endregion
		/// <summary>
		/// Moves the state and loop subscriptions from the previous window to the new one, so
		/// changes on a replaced window no longer reach this anchor. The base class also receives
		/// the new target.
		/// </summary>
		public cuiAnchoredAnimatedTexturedWindow Target {
			get { return target; }
			set 
			{
				if (target != null)
				{
					target.OnAnimationStateChange -= onAnimationStateChange;
					target.OnLoopStateChange -= onLoopStateChange;
				}
				
				base.Target = value;
				target = value;		
				
				if (target != null)
				{
					target.OnAnimationStateChange += onAnimationStateChange;
					target.OnLoopStateChange += onLoopStateChange;
				}
			}
		}
		
		/// <summary>
		/// Outcome of the last deferred state handler. updateState reads it so that an end-of-movie
		/// check does not stop a movie whose play request is still waiting for readiness.
		/// </summary>
		enum STATUS
		{
			INIT,
			DELAY_TO_PAUSE, 
			PAUSE,
			DELAY_TO_PLAY, 
			PLAY,
			DELAY_TO_STOP,
			STOP
		}
		
		STATUS status;
		
		/// <summary>
		/// The movie component and its material must exist before Target is set and before
		/// onChangeTexture loads a path into it. A path is loaded here only when the window already
		/// has a non-empty TexturePath; later changes arrive through onChangeTexture.
		/// </summary>
		public cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho (cuiAnchoredAnimatedTexturedWindow target) : base (target, true)
		{
			Material mat = new Material (Resources.Load ("CastleResources/Shaders/Unlit") as Shader);
			
			renderer.material = mat;
			webGLMovieTexture = (WebGLMovieTextureMono)this.windowGeometry.AddComponent (typeof(WebGLMovieTextureMono));
			webGLMovieTexture.Owner = this;
			webGLMovieTexture.MovieMaterial = new Material[]{renderer.material};
			
			webGLMovieTexture.onFinished += HandleonFinished;
			
			this.Target = target;
			if (target.TexturePath != string.Empty)
				onChangeTexture ();

			target.OnUpdateEvent += updateState;
		}

		protected virtual void _destroyAnchor() {
			base._destroyAnchor ();
		}
			
		
		/// <summary>
		/// Raises onStop only when LoopCount is 0, which onLoopStateChange sets for non-looping
		/// windows. A looping movie (LoopCount -1) finishes without notifying.
		/// </summary>
		private void HandleonFinished (WebGLMovieTexture sender)
		{

			if (webGLMovieTexture.LoopCount == 0)
			{
				if (stopHandler != null)
					stopHandler (webGLMovieTexture);
			}
		}
		
		/// <summary>
		/// Each accessor reads the current list, builds a combined or reduced copy and swaps it in
		/// with CompareExchange. If another thread replaced the list in between, the swap fails and
		/// the loop retries with the fresh value, so no concurrent add or remove is lost.
		/// </summary>
		public event MobileMovieTextureDelegate onStop {
			add {
				MobileMovieTextureDelegate oldHandler;
				MobileMovieTextureDelegate curHandler = stopHandler;
				do {
					oldHandler = curHandler;
					MobileMovieTextureDelegate newHandler = (MobileMovieTextureDelegate)Delegate.Combine (oldHandler, value);
					curHandler = System.Threading.Interlocked.CompareExchange<MobileMovieTextureDelegate> (ref stopHandler, newHandler, oldHandler);
				} while (curHandler != oldHandler);
			}
			remove {
				MobileMovieTextureDelegate oldHandler;
				MobileMovieTextureDelegate curHandler = stopHandler;
				do {
					oldHandler = curHandler;
					MobileMovieTextureDelegate newHandler = (MobileMovieTextureDelegate)Delegate.Remove (oldHandler, value);
					curHandler = System.Threading.Interlocked.CompareExchange<MobileMovieTextureDelegate> (ref stopHandler, newHandler, oldHandler);
				} while (curHandler != oldHandler);
			}
		}
		
		public casSound Audio {
			get { return audio; }
			set  { audio = value; }
		}
		

		/// <summary>
		/// Runs on every update event of the target window and does work only while the window is
		/// shown. The end check needs a positive, finite Duration, so a movie of unknown length is
		/// never treated as finished.
		/// </summary>
		protected void updateState ()
		{
			
			if (target.WindowShow) 
			{

				cuiAnimatedTexturedWindow.AnimationState state = this.target.State;

				// only after update can we check if we have reached the end!
				// otherwise we will stop at the end always!
				switch (state) {
				case cuiAnimatedTexturedWindow.AnimationState.PLAYING:
					
					if (webGLMovieTexture.Duration > 0 && webGLMovieTexture.Duration < Mathf.Infinity && webGLMovieTexture.PlayPosition >= webGLMovieTexture.Duration) 
					{
						// Looping reloads the movie and re-sends PLAYING, which queues delayToPlay
						// to restart it next frame.
						if (target.Loop) {
							webGLMovieTexture.Reload ();
							
							// trigger play again
							this.onAnimationStateChange ((AnimationController)target.getWindow (), target.TexturePath, cuiAnimatedTexturedWindow.AnimationState.PLAYING);
						} else if (status != STATUS.DELAY_TO_PLAY) {
							Debug.Log ("NO LOOP, just stop");
							webGLMovieTexture.Stop ();
							this.onAnimationStateChange ((AnimationController)target.getWindow (), target.TexturePath, cuiAnimatedTexturedWindow.AnimationState.STOPPED);
						} else {
							Debug.Log ("cuiWebGLMovieTextureMovieWindow.updateState: Delay to play - do not invoke STOP");
						}
					}
					// Resyncs the sound when it drifts 0.2 s or more. With sound at 3.0 and video
					// at 3.25 the gap is 0.25, so playback restarts from 3.25; a gap of 0.1 is
					// left alone.
					if (audio != null && Mathf.Abs(audio.time () - webGLMovieTexture.PlayPosition) >= 0.2f) {
						audio.playFrom (webGLMovieTexture.PlayPosition);
					}
					break;
				}
				webGLMovieTexture.UpdateWebGLTexture();
			}

		}
		
		public virtual float PlayPosition {
			get {
				if (webGLMovieTexture != null) {
					return (float)webGLMovieTexture.PlayPosition;
				} else {
					return 0;
				}
			}
			set {
				if (webGLMovieTexture != null) {
					webGLMovieTexture.PlayPosition = value;
				}
			}
		}
		
		
		/// <summary>
		/// Only queues the matching delay handler for the next frame. Each handler checks that the
		/// window is still in its state, so handlers for superseded states do nothing. Errors while
		/// queuing are logged, not thrown.
		/// </summary>
		public void onAnimationStateChange (AnimationController sender, string animationName, cuiAnimatedTexturedWindow.AnimationState state)
		{
			Debug.Log (this.target.Name + ".onAnimationStateChange: "+state);
			try {
				switch (state) {
				case cuiAnimatedTexturedWindow.AnimationState.PLAYING:
					cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToPlay;
					break;
				case cuiAnimatedTexturedWindow.AnimationState.STOPPED:
					cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToStop;
					break;
				case cuiAnimatedTexturedWindow.AnimationState.PAUSED:
					cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToPause;
					break;
				}
				

			} catch (Exception e) {
				Debug.LogError (this.target.Name + " mobileMovieTexture could not change state. Path:" + this.Target.TexturePath + " \n" + e.Message + " \n" + e.StackTrace);
			}
		}		
		
		/// <summary>
		/// Starts playback in the same call instead of on the next frame. It returns false without
		/// touching the movie when the movie is missing, not ready or not initialised. A movie at
		/// or past its end, or marked finished, is reloaded before Play.
		/// </summary>
		public bool try_loadFrameStart_Async ()
		{	
			if (webGLMovieTexture != null && webGLMovieTexture.isReady && this.isInitialized) {
				if (webGLMovieTexture.PlayPosition >= webGLMovieTexture.Duration || webGLMovieTexture.hasFinished)
				{
					webGLMovieTexture.Reload();
				}
				webGLMovieTexture.Play ();
				return true;
			} else {
				return false;
			}
		}
		
		/// <summary>
		/// Returns early if the window left PLAYING before this frame. When the movie is ready and
		/// initialised, a finished movie is reloaded and rewound to 0 with its sound stopped, and
		/// then video and sound start. Otherwise pending stop and pause retries are removed, and
		/// this handler is queued again with status DELAY_TO_PLAY.
		/// </summary>
		private void delayToPlay()
		{
			if (target.State != cuiAnimatedTexturedWindow.AnimationState.PLAYING)
				return;

			if (webGLMovieTexture.isReady && this.isInitialized && target.State == cuiAnimatedTexturedWindow.AnimationState.PLAYING)
			{
                Debug.Log(string.Format("delay to play. playPostion= {0}, duration= {1}, hasFinished= {2}", webGLMovieTexture.PlayPosition, webGLMovieTexture.Duration, webGLMovieTexture.hasFinished));
				if (webGLMovieTexture.PlayPosition >= webGLMovieTexture.Duration || webGLMovieTexture.hasFinished)
				{
					webGLMovieTexture.Reload();
				    webGLMovieTexture.PlayPosition = 0;
				   	if (audio != null) {
						audio.stop ();
					}
				}

				if (webGLMovieTexture.isReady)
				{
                    webGLMovieTexture.Play();
				}
				else
				{
					webGLMovieTexture.Play();
					Debug.Log ("delayToPlay() not ready yet. Trying again next frame");
					cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToPlay;
					status = STATUS.DELAY_TO_PLAY;
					return;
				}

				if (audio != null)
				{
					audio.play ();
				}
				status = STATUS.PLAY;			
				
			} else {
			
				cuiWindowManager_Unity.get ().OnNextFrameUpdate -= delayToStop;
				cuiWindowManager_Unity.get ().OnNextFrameUpdate -= delayToPause;
				cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToPlay;
				status = STATUS.DELAY_TO_PLAY;
			}
		}
		
		/// <summary>
		/// Acts only if the window is still STOPPED. A ready movie is stopped along with its sound.
		/// An unready one drops pending play and pause retries and tries again next frame.
		/// </summary>
		private void delayToStop()
		{
			if (this.target.State == cuiAnimatedTexturedWindow.AnimationState.STOPPED)
			{
				
				if (webGLMovieTexture.isReady
				    ) {
					webGLMovieTexture.Stop ();
					if (audio != null) {
						audio.stop ();
					}
					status = STATUS.STOP;
				} else {
					cuiWindowManager_Unity.get ().OnNextFrameUpdate -= delayToPlay;
					cuiWindowManager_Unity.get ().OnNextFrameUpdate -= delayToPause;
					cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToStop;
					status = STATUS.DELAY_TO_STOP;
				}
			}
		}
		
		/// <summary>
		/// Uses the same scheme as delayToStop for PAUSED: it pauses video and sound when the movie
		/// is ready, and otherwise retries next frame after removing the other retries.
		/// </summary>
		private void delayToPause()
		{
			if (this.target.State == cuiAnimatedTexturedWindow.AnimationState.PAUSED)
			{
				if (webGLMovieTexture.isReady) {
					webGLMovieTexture.Pause ();
					
					if (audio != null) {
						audio.pause ();
					}
					status = STATUS.PAUSE;
				} else {
					cuiWindowManager_Unity.get ().OnNextFrameUpdate -= delayToStop;
					cuiWindowManager_Unity.get ().OnNextFrameUpdate -= delayToPlay;
					cuiWindowManager_Unity.get ().OnNextFrameUpdate += delayToPause;
					status = STATUS.DELAY_TO_PAUSE;
				}
			}
		}
		
		private bool isInitialized {
			get { return webGLMovieTexture.isInitialized;}
		}
		
		/// <summary>
		/// A LoopCount of -1 loops without end and 0 plays once; HandleonFinished relies on the 0
		/// to raise onStop.
		/// </summary>
		protected void onLoopStateChange (cuiWindow sender, bool loop)
		{
			if (loop) {
				webGLMovieTexture.LoopCount = -1;
			} else {
				webGLMovieTexture.LoopCount = 0;
			}
		}		

		/// <summary>
		/// Switches the movie component and the renderer together, so hiding the anchor disables
		/// both the movie component and the drawing of the geometry.
		/// </summary>
		protected override void setAnchorActive (bool enabled)
		{
			if (webGLMovieTexture != null)
				webGLMovieTexture.enabled = enabled;
			if (windowGeometry != null)
				this.renderer.enabled =	enabled;
		}
		
		/// <summary>
		/// Active only when the movie component is enabled and the base anchor reports active;
		/// without a component, the base result stands.
		/// </summary>
		protected override bool isAnchorActive ()
		{
			if (webGLMovieTexture != null)
				return webGLMovieTexture.enabled && base.isAnchorActive ();
			else
				return base.isAnchorActive ();
		}
	    
		/// <summary>
		/// Ignores an empty path and a bare ".ogv". Backslashes become forward slashes, and an
		/// "Assets/StreamingAssets/" prefix is shortened, so "Assets/StreamingAssets/intro.ogv"
		/// becomes "StreamingAssets/intro.ogv". The movie is re-initialised only if that differs
		/// from its current Path.
		/// </summary>
		public void setMobileMoviePath (string path)
		{
			if (path == string.Empty || path == ".ogv")
				return;
			if (path.Replace ("Assets/StreamingAssets/", "StreamingAssets/") != webGLMovieTexture.Path) {
				if (path.Contains ("\\"))
					path = path.Replace ("\\", "/");
				if (webGLMovieTexture != null) {
					webGLMovieTexture.Path = path.Replace ("Assets/StreamingAssets/", "StreamingAssets/");
					webGLMovieTexture.Initialize ();
				}
			}
		}
		
		public bool AutoPlay {
			get { return webGLMovieTexture.PlayAutomatically;}
			set { this.webGLMovieTexture.PlayAutomatically = value; }
		}
		
		#region OVERRIDE ANCHOR
		/// <summary>
		/// Forwards a texture change only when TexturePath differs from the last applied one, so
		/// repeated notices for the same path do not re-initialise the movie.
		/// </summary>
		protected override void onChangeTexture ()
		{
			if (oldPath != this.target.TexturePath) {
				this.setMobileMoviePath (target.TexturePath);
				this.oldPath = target.TexturePath;
			}
		}
		#endregion

	}	
}
