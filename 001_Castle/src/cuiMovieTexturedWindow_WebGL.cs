/*
 * Plays a movie in a WebGL build through a WebGL movie anchor. The constructor creates that
 * anchor, subscribes to its stop event and stores it in both anchor fields, so every window change
 * forwarded below reaches the same object. The movie path is pushed to the anchor when the window
 * manager changes, and an optional sound is attached to the anchor as its audio. Play, pause and
 * stop here only record the animation state and log it. Teardown destroys the anchor and disposes
 * the sound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Castle
{
	public class cuiMovieTexturedWindow_WebGL : cuiMovieTexturedWindow, cuiAnchoredAnimatedTexturedWindow, cuiAnchoredTexturedWindow, cuiAnchoredWindow
	{
		protected cuiMovieTexturedWindow_WebGL(cuiWindow parent, string path, string name) : base(parent, path, name)
		{
			this.mobileAnchor = new cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho(this);
			this.mobileAnchor.onStop += new cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho.MobileMovieTextureDelegate(this.HandleonStop);
			// Copies the window's current auto-play setting into the anchor. From then on AutoPlay
			// reads and writes the anchor directly, so the anchor holds the value.
			this.mobileAnchor.AutoPlay = this.autoPlay;
			this.anchor = this.mobileAnchor;
		}

		public static cuiMovieTexturedWindow_WebGL makeMovieTexturedWindow_WebGL(cuiWindow parent)
		{
			return new cuiMovieTexturedWindow_WebGL(parent, string.Empty, string.Empty);
		}

		public static cuiMovieTexturedWindow_WebGL makeMovieTexturedWindow_WebGL(cuiWindow parent, string name)
		{
			return new cuiMovieTexturedWindow_WebGL(parent, string.Empty, name);
		}

		public static cuiMovieTexturedWindow_WebGL makeMovieTexturedWindow_WebGL(cuiWindow parent, string movieTexture, string name)
		{
			return new cuiMovieTexturedWindow_WebGL(parent, movieTexture, name);
		}

		/// <summary>
		/// Empty, so this window starts no frame polling; the movie path reaches the anchor from
		/// the window manager change instead.
		/// </summary>
		protected override void loadFrameStart_Async()
		{
		}

		protected override void loadFrameDONE_Async()
		{
		}

		protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager)
		{
			base.handle_OnWindowManagerChange(windowManager);
			// Pushes the movie path before the anchor hears of the new manager. With no manager
			// attached, loadWindowPath does nothing.
			this.loadWindowPath(this);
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
			get
			{
				return base.Name;
			}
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
			get
			{
				return base.Show;
			}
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
			if (flag && this.anchor != null)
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

		private void loadWindowPath(cuiManagedObject sender)
		{
			if (this.WindowManager != null)
			{
				this.mobileAnchor.setMobileMoviePath(this.TexturePath);
			}
		}

		/// <summary>
		/// Sets STOPPED before notifying, so listeners to the state change see the stopped state.
		/// </summary>
		private void HandleonStop(WebGLMovieTextureMono sender)
		{
			this.applyStop();
			base.send_OnAnimationStateChange();
		}

		/// <summary>
		/// Appends ".ogv" only when that text appears nowhere in the path: "intro" is checked as
		/// "intro.ogv", and "a.ogv.txt" is checked unchanged. It then looks for the file under the
		/// streaming assets folder.
		/// </summary>
		public static bool validPath(string path)
		{
			if (!path.Contains(".ogv"))
			{
				path += ".ogv";
			}
			return File.Exists(Path.Combine(Application.streamingAssetsPath, path));
		}

		public override Castle.Units.Vector2i getMovieSize()
		{
			return new Castle.Units.Vector2i(this.mobileAnchor.webGLMovieTexture.Width, this.mobileAnchor.webGLMovieTexture.Height);
		}

		protected override void drawThis()
		{
		}

		public Texture getTexture()
		{
			return null;
		}

		public bool getFlipHorizontal()
		{
			return false;
		}

		public bool getFlipVertical()
		{
			return false;
		}

		public cuiAnchoredWindow Parent
		{
			get
			{
				if (this.parent is cuiAnchoredWindow)
				{
					return (cuiAnchoredWindow)this.parent;
				}
				return null;
			}
		}

		protected override void applyPlay()
		{
			Debug.Log("cuiMovieTexturedWindow_WebGL apply Play");
			base.state = cuiAnimatedTexturedWindow.AnimationState.PLAYING;
		}

		protected override void applyPause()
		{
			Debug.Log("cuiMovieTexturedWindow_WebGL apply Pause");
			base.state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
		}

		protected override void applyReset()
		{
			Debug.Log("cuiMovieTexturedWindow_WebGL apply reset");
			this.mobileAnchor.PlayPosition = 0f;
		}

		protected override void applyStop()
		{
			// Skips the four innermost stack frames, so the logged trace starts closer to the code
			// that asked for the stop.
			System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(4, true);
			Debug.Log("cuiMovieTexturedWindow_WebGL apply Stop \n" + stackTrace.ToString());
			base.state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
		}

		protected override void applyLoop(bool loop)
		{
		}

		protected override void applyPlaySpeed()
		{
		}

		public override bool AutoPlay
		{
			get
			{
				return this.mobileAnchor.AutoPlay;
			}
			set
			{
				this.mobileAnchor.AutoPlay = value;
			}
		}

		public cuiWindowAnchor Anchor
		{
			get
			{
				return this.anchor;
			}
		}

		public cuiWindow getWindow()
		{
			return this;
		}

		public override Type getUnityType()
		{
			return typeof(cuiMovieTexturedWindow);
		}

		/// <summary>
		/// Only notifies texture listeners. The anchor's movie path comes from TexturePath when the
		/// window manager changes, not from here.
		/// </summary>
		protected override void applyResourcePath(string path)
		{
			this.distributeOnChangeTexture();
		}

		protected override void loadSoundFromResource(string soundPath)
		{
			if (this.audio != null)
			{
				// The anchor is detached from the old sound before that sound is stopped and
				// disposed, so the anchor never holds a disposed sound.
				this.mobileAnchor.Audio = null;
				this.audio.stop();
				this.audio.Dispose();
				this.audio = null;
			}
			if (soundPath != null && !soundPath.Equals(string.Empty))
			{
				this.audio = Castle.Utilities.casSound.makeSound(casSoundManager_Unity.getSoundManager(), base.UID + "_Sound", soundPath, "SFX");
				this.audio.Loop = this.Loop;
				// The new sound, created with the window's current Loop setting, is handed to the
				// anchor when one exists.
				if (this.mobileAnchor != null)
				{
					this.mobileAnchor.Audio = this.audio;
				}
			}
		}

		protected override void destroyThis()
		{
			base.destroyThis();
			this.anchor.destroyAnchor();
			if (this.audio != null)
			{
				this.audio.Dispose();
				this.audio = null;
			}
		}

		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			for (int i = 0; i < attributes.Count; i++)
			{
				cuiAttributePair cuiAttributePair = attributes[i];
				string key;
				// Only the "AudioPath" key is handled here, before the base processes the whole
				// list. If the key appears more than once, the last value wins.
				if ((key = cuiAttributePair.Key) != null && key == "AudioPath")
				{
					this.AudioPath = cuiAttributePair.Value;
				}
			}
			base.setWindowDataAttributes(attributes);
		}

		protected cuiTexturedWindowAnchor_Unity3DOrtho anchor;

		protected cuiWebGLMovieTexturedWindowAnchor_Unity3DOrtho mobileAnchor;

		protected Castle.Utilities.casSound audio;
	}
}
