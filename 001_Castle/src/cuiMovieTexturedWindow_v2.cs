/*
 * Trimmed movie window base on cuiAnimatedTexturedWindow_v2. It uses the same platform selection
 * as cuiMovieTexturedWindow: Defines.UseCastleImpl, and for UNITY3D the mobile plugin flag. It
 * adds a factory registration so layouts can create it by name. Unlike cuiMovieTexturedWindow, its
 * constructors hook no load handlers, it has no first-frame window or frame countdown, and
 * AudioPath is only stored and serialized. A resource path change only raises the texture-change
 * event.
 */
#define USE_UNITY_RENDERTEXTURE

using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle
{
	public abstract class cuiMovieTexturedWindow_v2 : cuiAnimatedTexturedWindow_v2
	{
		public enum MovieState { PLAYING = 0, PAUSED, STOPPED };

		public event Defines.BasicWindowDelegate OnMovieEnd;

		/// <summary>
		/// No event handlers are attached here, unlike in cuiMovieTexturedWindow.
		/// </summary>
		protected cuiMovieTexturedWindow_v2(cuiWindow parent, string name) : base(parent, name)
		{
		}
		
		protected cuiMovieTexturedWindow_v2(
			cuiWindow parent
			, string path
			, string name) 
			
			: base(parent, name)
		{
			ResourcePath = path;
		}

		/// <summary>
		/// Cached so that repeated registration reuses a single delegate instance.
		/// </summary>
		private static cuiFactory.MakeWindowType makeMovieTexturedWindowFunc = null;
		/// <summary>
		/// Registered with cuiFactory under the class name as the type key.
		/// </summary>
		public static void registerFactoryMethod()
		{
			string typeString = new string("cuiMovieTexturedWindow_v2".ToCharArray());
			if (makeMovieTexturedWindowFunc == null)
				makeMovieTexturedWindowFunc = new cuiFactory.MakeWindowType(
				                             cuiMovieTexturedWindow_v2.makeMovieTexturedWindow);
			cuiFactory.addMakeTypeFunction(typeString, makeMovieTexturedWindowFunc);
		}
		
		/// <summary>
		/// Children are ignored. If the platform factory returns null because neither
		/// implementation matches, the setWindowDataAttributes call throws NullReferenceException.
		/// </summary>
		public static cuiMovieTexturedWindow_v2 makeMovieTexturedWindow
				(string                   name = ""
				 , List<cuiAttributePair> attributes = null
				 , List<cuiWindowDataType> children = null
				 , cuiWindow              parent = null)
		{
			// The path comes from the attributes; a null attributes list is passed on as empty.
			cuiMovieTexturedWindow_v2 window = makeMovieTexturedWindow(parent, string.Empty, name);
			window.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
			
			return window;
		}

		/// <summary>
		/// Returns null when UseCastleImpl is neither UNITY_GUI nor UNITY3D.
		/// </summary>
		public static cuiMovieTexturedWindow_v2 makeMovieTexturedWindow(cuiWindow parent)
		{
			cuiMovieTexturedWindow_v2 window = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY_GUI)
			{
				window = cuiMovieTexturedWindow_v2_Unity.makeMovieTexturedWindow_Unity(parent);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{    
				if (Configuration.EnableMobileMoviePlugin)
				{
					window = cuiMovieTexturedWindow_v2_Theora.makeMovieTexturedWindow_Theora(parent);
				}
				else
				{
					window = cuiMovieTexturedWindow_v2_Unity3D.makeMovieTexturedWindow_Unity3D(parent);
				}
			}
			return window;
		}
		public static cuiMovieTexturedWindow_v2 makeMovieTexturedWindow(cuiWindow parent, string movieTexture, string name = "")
		{
			cuiMovieTexturedWindow_v2 window = null;
			if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY_GUI)
			{
				window = cuiMovieTexturedWindow_v2_Unity.makeMovieTexturedWindow_Unity(parent, movieTexture, name);
			}
			else if (Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D)
			{
				if (Configuration.EnableMobileMoviePlugin)
				{
					window = cuiMovieTexturedWindow_v2_Theora.makeMovieTexturedWindow_Theora(parent, movieTexture, name);
				}
				else
				{
					window = cuiMovieTexturedWindow_v2_Unity3D.makeMovieTexturedWindow_Unity3D(parent, movieTexture, name);
				}
			}
			return window;
		}

		/// <summary>
		/// Only raises the texture-change event; no load is started from this class.
		/// </summary>
		protected override void applyResourcePath (string path)
		{
			distributeOnChangeTexture();
		}

		public MovieState State
		{
			get { return (MovieState)state; }
		}

		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes ();
			{
				attributes.Add(new cuiAttributePair("AudioPath"                  , AudioPath));
			}

			return attributes;
		}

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
		/// The path is only stored and written to layout data; nothing reloads when it changes.
		/// </summary>
		string audioPath = string.Empty;
		public string AudioPath
		{
			get {	return audioPath; }
			set {
					audioPath = value;
				} 
		}

		/// <summary>
		/// Base attributes are applied first, and then AudioPath is read.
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
				case "AudioPath":
				{
					AudioPath = attr.Value;
					break;
				}
				default:
					break;
				}
			}
			
		}
	}
}
