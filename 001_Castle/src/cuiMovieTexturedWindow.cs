/*
 * Abstract base for movie windows. The static factories pick the platform subclass from
 * Defines.UseCastleImpl and, for UNITY3D, from Configuration.EnableMobileMoviePlugin. A resource
 * path change raises the texture-change event. A texture change while shown, or the window being
 * shown, starts the subclass's loadFrameStart_Async. Completion runs loadFrameDONE_Async, which
 * waits a few frame updates and then re-applies loop and the current state. An optional read-only
 * first-frame window is created on demand and hidden once playback starts. ResourcePoolSetting is
 * applied before the base attributes, and AudioPath and FirstFrameTextureResourcePath after them.
 */
#define USE_UNITY_RENDERTEXTURE

using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	public abstract class cuiMovieTexturedWindow : cuiAnimatedTexturedWindow
	{
		/// <summary>
		/// PLAYING is 0, PAUSED is 1 and STOPPED is 2. State casts the inherited state field by
		/// these numbers.
		/// </summary>
		public enum MovieState { PLAYING = 0, PAUSED, STOPPED };

		public event Defines.BasicWindowDelegate OnMovieEnd;

		/// <summary>
		/// Both constructors attach the same three handlers. In the path form, ResourcePath is
		/// assigned before they are attached, so any texture-change event raised during that
		/// assignment happens before OnChangeTexture_LoadFrame is listening.
		/// </summary>
		protected cuiMovieTexturedWindow(cuiWindow parent, string name) : base(parent, name)
		{
			this.onWindowShowEvent += OnWindowShow_LoadFrame;
			this.OnChangeTexture += OnChangeTexture_LoadFrame;
			this.OnAnimationStateChange += OnAnimationStateChange_HideFirstFrame;
		}
		
		protected cuiMovieTexturedWindow(
			cuiWindow parent
			, string path
			, string name) 
			
			: base(parent, name)
		{
			ResourcePath = path;

			this.onWindowShowEvent += OnWindowShow_LoadFrame;
			this.OnChangeTexture += OnChangeTexture_LoadFrame;
			this.OnAnimationStateChange += OnAnimationStateChange_HideFirstFrame;
		}

		/// <summary>
		/// Returns null when UseCastleImpl is neither UNITY_GUI nor UNITY3D.
		/// </summary>
		public static cuiMovieTexturedWindow makeMovieTexturedWindow(cuiWindow parent)
		{
			cuiMovieTexturedWindow window = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY_GUI)
			{
				window = cuiMovieTexturedWindow_Unity.makeMovieTexturedWindow_Unity(parent);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{    
				if (Configuration.EnableMobileMoviePlugin)
				{
					window = cuiMovieTexturedWindow_Theora.makeMovieTexturedWindow_Theora(parent);
				}
				else
				{
					window = cuiMovieTexturedWindow_Unity3D.makeMovieTexturedWindow_Unity3D(parent);
				}
			}
			return window;
		}
		public static cuiMovieTexturedWindow makeMovieTexturedWindow(cuiWindow parent, string movieTexture, string name = "")
		{
			cuiMovieTexturedWindow window = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY_GUI)
			{
				window = cuiMovieTexturedWindow_Unity.makeMovieTexturedWindow_Unity(parent, movieTexture, name);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				if (Configuration.EnableMobileMoviePlugin)
				{
					MonoBehaviour.print(string.Format("THEORA: cuiMovieTexturedWindow.makeMovieTexturedWindow({0}, {1}, {2})", parent.Name, movieTexture, name));
					window = cuiMovieTexturedWindow_Theora.makeMovieTexturedWindow_Theora(parent, movieTexture, name);
				}
				else
				{
					window = cuiMovieTexturedWindow_Unity3D.makeMovieTexturedWindow_Unity3D(parent, movieTexture, name);
				}
			}
			return window;
		}

		/// <summary>
		/// A hidden window does not load here; OnWindowShow_LoadFrame starts the load when it is
		/// shown.
		/// </summary>
		protected void OnChangeTexture_LoadFrame()
		{
			if (WindowShow == true)
			{
				loadFrameStart_Async();
			}
		}

		protected void OnWindowShow_LoadFrame(cuiWindow w, bool show)
		{
			if (show)
			{
				loadFrameStart_Async();
			}
		}

		/// <summary>
		/// Countdown of frame updates for loadFrameDONE_Async; it is reset to 3 after each
		/// completed apply.
		/// </summary>
		protected int waitXFrame_loadFrameDONE_Async = 3;

		/// <summary>
		/// Each call made while the counter is above zero decrements it and re-registers for the
		/// next frame update. Starting from 3, the calls see 3, 2 and 1, and the fourth call
		/// applies loop and state.
		/// </summary>
		protected virtual void loadFrameDONE_Async()
		{
			if (waitXFrame_loadFrameDONE_Async == 0)
            {
				waitXFrame_loadFrameDONE_Async = 3;

				// Loop is applied before the state, so a resumed play uses the current loop
				// setting.
				applyLoop (loop);
	            
				if (State == MovieState.PLAYING)
	            {
		            applyPlay();
	            }
	
		        if (State == MovieState.STOPPED)
		        {
			        applyStop();
		        }
	
		        if (State == MovieState.PAUSED)
		        {
			        applyPause();
		        }
            }
            else 
            {
	            --waitXFrame_loadFrameDONE_Async;
	            windowManager.OnNextFrameUpdate += loadFrameDONE_Async;
            }
		}

		protected abstract void loadFrameStart_Async();
		
		/// <summary>
		/// A path change does not load directly. It goes through the texture-change event, which
		/// loads only while the window is shown.
		/// </summary>
		protected override void applyResourcePath (string path)
		{
			distributeOnChangeTexture();
		}

		public MovieState State
		{
			get { return (MovieState)state; }
		}

		/// <summary>
		/// Returns a fixed 200 by 200 unless a subclass overrides it.
		/// </summary>
		public virtual Vector2i getMovieSize()
		{
			return new Vector2i(200, 200);
		}
		

		/// <summary>
		/// stop runs before the event is raised, so OnMovieEnd handlers are called after the window
		/// has been told to stop.
		/// </summary>
		protected void applyMovieEnd()
		{
			stop();
			if (OnMovieEnd != null)
				OnMovieEnd(this);
		}


		/// <summary>
		/// The setter reloads sound only when the value differs. Assigning the current path,
		/// including the initial empty string, does nothing.
		/// </summary>
		string audioPath = string.Empty;
		public string AudioPath
		{
			get {	return audioPath; }
			set {
					if (audioPath != value)
					{
						audioPath = value;
						loadSoundFromResource(audioPath);
					}
				} 
		}
		protected abstract void loadSoundFromResource(string soundPath);

		private caResourcePoolSetting _ResourcePoolSetting = caResourcePoolSetting.SHARE_IN_POOL;
		public caResourcePoolSetting ResourcePoolSetting
		{
			get{ return _ResourcePoolSetting; }
			set{ _ResourcePoolSetting = value; }
		}

		/// <summary>
		/// Remembers the requested visibility, so it can be applied when the first-frame window is
		/// created later.
		/// </summary>
		private bool show_FirstFrameTexture = true;
		protected bool Show_FirstFrameTexture
		{ 
			// Once the window exists, the getter reports its actual Show flag instead of the
			// stored value.
			get { return (firstFrame == null) ? show_FirstFrameTexture: firstFrame.Show; }
			set
			{
				if (firstFrame != null)
				{
					firstFrame.Show = value;
				}
				show_FirstFrameTexture = value;
			}
		}

		private string firstFrameTextureResourcePath = string.Empty;
		private cuiTexturedWindow firstFrame = null;

		/// <summary>
		/// The first non-empty path creates the first-frame window; an empty path never creates it.
		/// For example, setting "a" creates it with the remembered visibility, and later setting
		/// the empty string hides it.
		/// </summary>
		public string FirstFrameTextureResourcePath
		{
			get { return firstFrameTextureResourcePath; }
			set 
			{
				firstFrameTextureResourcePath = value;
				if( firstFrame == null  && value != string.Empty)
				{
					firstFrame = cuiTexturedWindow.makeTexturedWindow(
							this
							, string.Empty
							, Name + "[FirstFrame-ReadOnly]"
						); 

					// relative to parent
					firstFrame.sizeRelativeToParent(1.0f, 1.0f);
					firstFrame.Show = show_FirstFrameTexture;
				}

				if (firstFrame != null)
				{
					firstFrame.ResourcePath = firstFrameTextureResourcePath;
					if (firstFrameTextureResourcePath == string.Empty)
					{
						firstFrame.Show = false;
					}
				}
			}
		}

		/// <summary>
		/// Only PLAYING hides the first frame. Pausing or stopping does not show it again.
		/// </summary>
		void OnAnimationStateChange_HideFirstFrame(AnimationController sender, string resource, AnimationState state)
		{
			if (AnimationState.PLAYING == state)
			{
				Show_FirstFrameTexture = false;
			}
		}

		/// <summary>
		/// Adds the internal first-frame window to whatever the base already treats as background.
		/// </summary>
		public override bool isBackground (cuiWindow window)
		{
			return (window == this.firstFrame) || base.isBackground(window);
		}

		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes ();
			{
				attributes.Add(new cuiAttributePair("AudioPath"                  , AudioPath));
				attributes.Add(new cuiAttributePair("ResourcePoolSetting"          , ResourcePoolSetting.ToString()));
				attributes.Add(new cuiAttributePair("FirstFrameTextureResourcePath", FirstFrameTextureResourcePath.ToString()));
			}

			return attributes;
		}
		/// <summary>
		/// Enum.Parse is case-sensitive and throws ArgumentException on a name that is not a
		/// member.
		/// </summary>
		public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			// $HACK$ ResourcePoolSetting should be settet before ResourcePath
			cuiAttributePair attr = null;
			for (int i = 0; i < attributes.Count; ++i)
			{
				attr = attributes[i];
				
				switch (attr.Key)
				{
					case "ResourcePoolSetting":
					{
						ResourcePoolSetting = (caResourcePoolSetting)Enum.Parse(typeof(caResourcePoolSetting), attr.Value);
						break;
					}
					default:
						break;
				}
			}

			base.setWindowDataAttributes(attributes);

			// This second pass runs after the base attributes have been applied.
			for (int i = 0; i < attributes.Count; ++i)
			{
				attr = attributes[i];
				
				switch (attr.Key)
				{
					case "AudioPath":
					{
						AudioPath = attr.Value;
						break;
					}
					case "FirstFrameTextureResourcePath":
					{
						FirstFrameTextureResourcePath = attr.Value;
						break;
					}
					default:
						break;
				}
			}

		}

	}
}
