using UnityEngine;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// The UNITY_GUI movie window: it draws the movie texture named by its resource path with
	/// GUI.DrawTexture. Play state is kept by the base; there is no decoder behind it, so the
	/// apply* steps have nothing to drive.
	/// </summary>
	public class cuiMovieTexturedWindow_Unity : cuiMovieTexturedWindow
	{
		protected Texture movieTexture;
		protected string loadedPath = string.Empty;

		protected cuiMovieTexturedWindow_Unity(cuiWindow parent, string path, string name)
			: base(parent, path, name)
		{
		}

		public static cuiMovieTexturedWindow_Unity makeMovieTexturedWindow_Unity(cuiWindow parent)
		{
			return new cuiMovieTexturedWindow_Unity(parent, string.Empty, string.Empty);
		}

		public static cuiMovieTexturedWindow_Unity makeMovieTexturedWindow_Unity(cuiWindow parent, string movieTexture, string name = "")
		{
			return new cuiMovieTexturedWindow_Unity(parent, movieTexture, name);
		}

		/// <summary>
		/// Loads the movie texture when the resource path has changed since the last load.
		/// </summary>
		protected void drawCheckResourceState()
		{
			string path = ResourcePath;
			if (path == loadedPath) return;
			if (movieTexture != null) caResourcePool.deposit<Texture>(ref movieTexture);
			movieTexture = null;
			loadedPath = path;
			if (path != string.Empty)
			{
				movieTexture = caResourcePool.withdraw<Texture>(path, false, true);
			}
		}

		protected override void drawThis()
		{
			drawCheckResourceState();
			if (movieTexture != null)
			{
				Vector2i pos = getScreenPos();
				GUI.DrawTexture(new Rect(pos.x, pos.y, Size.x, Size.y), movieTexture);
			}
		}

		public override object Resource
		{
			get { return movieTexture; }
		}

		public override Vector2i getMovieSize()
		{
			if (movieTexture != null) return new Vector2i(movieTexture.width, movieTexture.height);
			return base.getMovieSize();
		}

		/// <summary>
		/// Nothing to wait for: the stored loop and play state are applied at once.
		/// </summary>
		protected override void loadFrameStart_Async()
		{
			waitXFrame_loadFrameDONE_Async = 0;
			loadFrameDONE_Async();
		}

		/// <summary>
		/// A Unity movie carries its own sound, so a separate sound is not loaded.
		/// </summary>
		protected override void loadSoundFromResource(string soundPath)
		{
		}

		protected override void applyPlay()
		{
		}

		protected override void applyPause()
		{
		}

		protected override void applyStop()
		{
		}

		protected override void applyReset()
		{
		}

		protected override void applyPlaySpeed()
		{
		}

		protected override void applyLoop(bool loop)
		{
		}

		protected override void destroyThis()
		{
			if (movieTexture != null) caResourcePool.deposit<Texture>(ref movieTexture);
			movieTexture = null;
			base.destroyThis();
		}
	}
}
