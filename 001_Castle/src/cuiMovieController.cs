/*
 * Wraps a platform movie window together with a first-frame image and a play button, and forwards
 * every animation control (play, pause, stop, reset, loop, speed) to that inner movie window. Both
 * constructors build the three sub-windows through initSubWindows. On each draw the play button
 * and first frame are shown or hidden according to the movie's state. A left press inside the
 * window toggles between playing and paused. State changes raised by the movie window are copied
 * into this controller's own state and sent on to its listeners. The FirstFrameResourcePath and
 * ShowPlayButton attributes round-trip through layout data, and the factory registration lets
 * layouts create this type by its name.
 */
using System;
using System.Collections.Generic;
using Castle.Units;

namespace Castle
{
	public class cuiMovieController : cuiAnimatedTexturedWindow, cuiAnchoredWindow
	{
		/// <summary>
		/// Created in both constructors by initSubWindows. Most members dereference it without a
		/// null check, so it has to exist before draw, State, Loop or input are used.
		/// </summary>
		protected  cuiMovieTexturedWindow   movieWindow;
		protected  cuiTexturedWindow        playButton;
		protected  cuiTexturedWindow        firstFrame;

		/// <summary>
		/// Backing field for FirstFrameResourcePath. It stays null until the property or the
		/// attribute sets it.
		/// </summary>
		protected string                    firstFrameResourcePath;

		/// <summary>
		/// The attributes are not applied here; makeMovieController applies them after
		/// construction. The movie starts with an empty path.
		/// </summary>
		protected cuiMovieController(cuiWindow parent, string name, List<cuiAttributePair> attributes)
			: base (parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
			initSubWindows(name, string.Empty);
		}

		protected cuiMovieController(cuiWindow parent, string path, string name)
			: base (parent, name)
		{
			anchor = new cuiWindowAnchor_Unity3DOrtho(this);
			initSubWindows(name, path);
		}

		/// <summary>
		/// Cached so that repeated registration reuses a single delegate instance.
		/// </summary>
		private static cuiFactory.MakeWindowType makeMovieControllerFunc = null;
		
		public static void registerFactoryMethod()
		{
			// Registered with cuiFactory under the class name as the type key.
			string typeString = new string("cuiMovieController".ToCharArray());
			if (makeMovieControllerFunc == null)
				makeMovieControllerFunc = new cuiFactory.MakeWindowType(
					                             cuiMovieController.makeMovieController);
			cuiFactory.addMakeTypeFunction(typeString, makeMovieControllerFunc);
		}

		/// <summary>
		/// Signature matches cuiFactory.MakeWindowType. Children are ignored, because the
		/// constructor builds the sub-windows itself.
		/// </summary>
		public static cuiMovieController makeMovieController
			(string                   name = ""
			 , List<cuiAttributePair> attributes = null
			 , List<cuiWindowDataType> children = null
			 , cuiWindow              parent = null)
		{
			cuiMovieController window = new cuiMovieController(parent, name, attributes);
			// A null list is passed on as empty, because the override walks attributes.Count.
			window.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
			
			return window;
		}

		/// <summary>
		/// Path-based form. No attributes are applied, so ShowPlayButton keeps its default of true
		/// and FirstFrameResourcePath stays null.
		/// </summary>
		public static cuiMovieController makeMovieController(cuiWindow parent, string path, string name = "")
		{
			cuiMovieController window = null;
			window = new cuiMovieController(parent, path, name);

			return window;
		}

		/// <summary>
		/// ShowPlayButton is written with bool.ToString as "True" or "False", which bool.Parse in
		/// setWindowDataAttributes accepts.
		/// </summary>
		public override List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> attributes = base.getWindowDataAttributes ();

			attributes.Add(new cuiAttributePair("FirstFrameResourcePath", firstFrameResourcePath));
			attributes.Add(new cuiAttributePair("ShowPlayButton", ShowPlayButton.ToString()));

			return attributes;
		}

		public override cuiWindowDataType getWindowData()
		{
			return base.getWindowData(new cuiWindow[] { movieWindow, playButton, firstFrame });
		}

		/// <summary>
		/// Visibility is recomputed before base.draw on every frame. When STOPPED, the play button
		/// follows ShowPlayButton and the first frame appears if its path is not the empty string.
		/// When PAUSED, only the button follows the setting. In any other state, both are hidden.
		/// </summary>
		public override void draw()
		{
			if (movieWindow.State == cuiMovieTexturedWindow.MovieState.STOPPED)
			{
				playButton.Show = ShowPlayButton;
				if (firstFrame != null)
				{
					firstFrame.Show = true && (FirstFrameResourcePath != string.Empty);
				}
			}
			else if (movieWindow.State == cuiMovieTexturedWindow.MovieState.PAUSED)
			{
				playButton.Show = ShowPlayButton;
			}
			else
			{
				playButton.Show = false;
				if (firstFrame != null)
					firstFrame.Show = false;
			}

			base.draw();
		}

		public override AnimationState State
		{
			// An enum cast converts by numeric value, so the MovieState and AnimationState members
			// must line up number for number.
			get { return (AnimationState)movieWindow.State;  }
		}

		public override bool Loop
		{
			get { return movieWindow.Loop; }
			set { movieWindow.Loop = value; }
		}

		public Vector2i getMovieSize()
		{
			return movieWindow.getMovieSize();
		}

		/// <summary>
		/// The value is also pushed to the firstFrame sub-window, which initSubWindows creates.
		/// </summary>
		public string FirstFrameResourcePath
		{
			get{ return firstFrameResourcePath; }
			set 
			{
				firstFrameResourcePath = value;

				if (firstFrame != null)
				{
					firstFrame.ResourcePath = firstFrameResourcePath;
				}
			}
		}

		bool showPlayButton = true;
		/// <summary>
		/// The setter can only hide a button that is currently shown. For example, setting true
		/// while playing leaves the button hidden until draw sees STOPPED or PAUSED.
		/// </summary>
		public bool ShowPlayButton
		{
			get{ return showPlayButton; }
			set 
			{ 
				showPlayButton = value;
				if( playButton != null && playButton.Show)
				{
					playButton.Show = showPlayButton;
				}
			}
		}

		/// <summary>
		/// Base attributes are applied first, and keys that are not recognised are ignored.
		/// bool.Parse accepts "true" or "false" in any case and throws FormatException on anything
		/// else.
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
					case "FirstFrameResourcePath":
					{
						FirstFrameResourcePath = attr.Value;
						break;
					}
					case "ShowPlayButton":
					{
						ShowPlayButton = bool.Parse(attr.Value);
						break;
					}
					default:
						break;
				}
			}
		}

		// interface: cuiAnchoredWindow
		public cuiAnchoredWindow Parent
		{
			// Returns null when the parent does not implement cuiAnchoredWindow.
			get { if (parent is cuiAnchoredWindow) { return (cuiAnchoredWindow)parent; } return null; }
		}

		protected cuiWindowAnchor_Unity3DOrtho anchor = null;

		public cuiWindowAnchor Anchor
		{
			get { return anchor ; }
		}

		public cuiWindow getWindow() { return this; }

		/// <summary>
		/// Sub-window names come from the Name property and fixed strings. The movie fills the
		/// whole window at relative position 0,0 and size 1,1.
		/// </summary>
		private void initSubWindows(string name, string path)
		{
			movieWindow = cuiMovieTexturedWindow.makeMovieTexturedWindow(this, path, Name + "_Movie");
			movieWindow.RelativePos  = new Vector2f(0.0f, 0.0f);
			movieWindow.RelativeSize = new Vector2f(1.0f, 1.0f);

			// Routes the movie's events through this controller, so listeners see the controller
			// change state.
			movieWindow.OnAnimationStateChange += this.propogateAnimationState;
			movieWindow.OnMovieEnd += this.handleMoveEnd;

			firstFrame = cuiTexturedWindow.makeTexturedWindow(this, string.Empty, "FirstFrame");
			firstFrame.UseRelativePos = true;
			firstFrame.RelativeSize = new Vector2f(1.0f, 1.0f);
			firstFrame.RelativePos  = new Vector2f(0.0f, 0.0f);

			// The play button is given a fixed 64 by 64 pixel size.
			playButton = cuiTexturedWindow.makeTexturedWindow(this, "CastleResources/Textures/Play", "PlayButton");
			playButton.Size = new Vector2i(64, 64);


			// This local shadows the anchor field. It is a styler that targets the play button
			// with center and middle alignment, not the window anchor.
			cuiStylerAnchor anchor = new cuiStylerAnchor();
			anchor.Target = playButton;
			anchor.Horizontal = Defines.AlignmentHorizontal.CENTER;
			anchor.Vertical = Defines.AlignmentVertical.MIDDLE;
		}

		/// <summary>
		/// Reaching the end forces STOPPED and notifies listeners, so the next draw shows the play
		/// button and first frame again.
		/// </summary>
		private void handleMoveEnd(cuiWindow sender = null)
		{
			state = cuiAnimatedTexturedWindow.AnimationState.STOPPED;
			send_OnAnimationStateChange();
		}

		/// <summary>
		/// The parameter shadows the field, which is why the assignment uses this.state.
		/// </summary>
		private void propogateAnimationState(AnimationController sender, string animationName, AnimationState state)
		{
			this.state = state;
			send_OnAnimationStateChange();
		}

		protected override void destroyThis() 
		{
			base.destroyThis();

			anchor.destroyAnchor();
		}

		/// <summary>
		/// The guard covers calls made while movieWindow is still null, before initSubWindows has
		/// run in the constructor body.
		/// </summary>
		protected override void applyResourcePath (string path)
		{
			if (movieWindow != null)
				movieWindow.setResourcePath(path);
		}

		// overrides cuiWindowResource
		public override object Resource
		{
			get
			{
				return movieWindow.Resource;
			}
		}

		// overrides cuiWindow
		public override System.Type getUnityType(){ return typeof(cuiMovieController); }

		public bool getFlipHorizontal() { return false; }
		public bool getFlipVertical() { return false; }
		
		// members: AnimationController
		protected override void applyPlay()
		{
			movieWindow.play();
		}
		protected override void applyPause()
		{
			movieWindow.pause();
		}
		protected override void applyStop()
		{
			movieWindow.stop();
		}

		protected override void applyReset()
		{
			movieWindow.reset();
		}

		protected override void applyLoop(bool loop) 
		{
			movieWindow.Loop = loop;
		}

		protected override void applyPlaySpeed ()
		{
			movieWindow.Playspeed = Playspeed;
		}

		/// <summary>
		/// Calls applyPlay and applyPause directly on the movie; the controller's state is then
		/// updated by the propagated state event. Only an unused press of button 0 inside the
		/// window counts. The event is not marked used, so base handling still sees it.
		/// </summary>
		protected override void receiveMouseInput(cuiMouseEvent mouseEvent) 
		{
			if (!mouseEvent.Used && containsScreenPos(mouseEvent.Pos) && mouseEvent.isButton(0, cuiMouseEvent.MouseState.PRESS))
			{
				if (movieWindow.State == cuiMovieTexturedWindow.MovieState.STOPPED)
				{
					applyPlay();
				}
				else if (movieWindow.State == cuiMovieTexturedWindow.MovieState.PLAYING)
				{
					applyPause();
				}
				else if (movieWindow.State == cuiMovieTexturedWindow.MovieState.PAUSED)
				{
					applyPlay();
				}
			}

			base.receiveMouseInput(mouseEvent);
		}
	}
}
