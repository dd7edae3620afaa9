// Stands in for the outside Mobile Movie Texture plugin (MMT.MobileMovieTexture): only the
// members the project calls. There is no decoder: it keeps the movie's play state, position and
// loop count, advances the position by Time.deltaTime while playing, and reads the picture size
// from the Theora header of the .ogv file when it can find the file.
using System;
using System.IO;
using UnityEngine;

namespace MMT
{
	public class MobileMovieTexture : MonoBehaviour
	{
		public delegate void OnFinished(MobileMovieTexture sender);

		public event OnFinished onFinished;

		private string path = string.Empty;
		private bool playing = false;
		private bool pause = false;
		private int width = 0;
		private int height = 0;

		public Material[] MovieMaterial;
		public bool SeekKeyFrame = false;
		public bool PlayAutomatically = true;
		/// <summary>
		/// -1 loops for ever, 0 plays once.
		/// </summary>
		public int LoopCount = -1;
		public float PlaySpeed = 1f;
		public double PlayPosition = 0;
		/// <summary>
		/// Length in seconds; 0 while unknown (nothing decodes the stream).
		/// </summary>
		public double Duration = 0;

		public string Path
		{
			get { return path; }
			set { path = value == null ? string.Empty : value; }
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		public bool IsPlaying
		{
			get { return playing && !pause; }
		}

		public bool Pause
		{
			get { return pause; }
			set { pause = value; }
		}

		/// <summary>
		/// Opens the movie at Path: reads its size and starts it when PlayAutomatically is set.
		/// </summary>
		public void Start()
		{
			PlayPosition = 0;
			readSize();
			if (PlayAutomatically && path != string.Empty) Play();
		}

		public void Play()
		{
			playing = true;
			pause = false;
		}

		public void Stop()
		{
			playing = false;
			pause = false;
			PlayPosition = 0;
		}

		public void Update()
		{
			if (!IsPlaying) return;
			PlayPosition += Time.deltaTime * PlaySpeed;
			if (Duration > 0 && PlayPosition >= Duration)
			{
				if (LoopCount != 0)
				{
					if (LoopCount > 0) LoopCount--;
					PlayPosition = 0;
				}
				else
				{
					PlayPosition = Duration;
					playing = false;
				}
				if (onFinished != null) onFinished(this);
			}
		}

		/// <summary>
		/// The Theora identification header ("\x80theora", 3 version bytes, two 16-bit frame sizes
		/// in macroblocks, then the 24-bit picture width and height) sits in the first Ogg page.
		/// </summary>
		private void readSize()
		{
			width = height = 0;
			string file = findFile(path);
			if (file == null) return;
			byte[] head = new byte[4096];
			int count;
			using (FileStream fs = File.OpenRead(file)) count = fs.Read(head, 0, head.Length);
			for (int i = 0; i + 20 < count; ++i)
			{
				if (head[i] == 0x80 && head[i + 1] == (byte)'t' && head[i + 2] == (byte)'h' && head[i + 3] == (byte)'e'
					&& head[i + 4] == (byte)'o' && head[i + 5] == (byte)'r' && head[i + 6] == (byte)'a')
				{
					int p = i + 14;
					width = (head[p] << 16) | (head[p + 1] << 8) | head[p + 2];
					height = (head[p + 3] << 16) | (head[p + 4] << 8) | head[p + 5];
					return;
				}
			}
		}

		private static string findFile(string moviePath)
		{
			if (moviePath == string.Empty) return null;
			string[] tries = { moviePath, System.IO.Path.Combine(Application.dataPath, moviePath), System.IO.Path.Combine(System.IO.Path.Combine(Application.dataPath, "StreamingAssets"), moviePath) };
			for (int i = 0; i < tries.Length; ++i)
			{
				try
				{
					if (File.Exists(tries[i])) return tries[i];
				}
				catch (Exception)
				{
				}
			}
			return null;
		}
	}
}
