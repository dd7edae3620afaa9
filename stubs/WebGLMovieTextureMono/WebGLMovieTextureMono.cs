// Stands in for the outside WebGL movie texture plugin (WebGLMovieTexture and its component
// WebGLMovieTextureMono): only the members the project calls. There is no video element or
// decoder: it keeps the play state, position and loop count, and advances the position by
// Time.deltaTime while playing. The movie is "ready" once Initialize has been called with a path.
using UnityEngine;

public class WebGLMovieTexture : MonoBehaviour
{
	public delegate void OnFinished(WebGLMovieTexture sender);

	public event OnFinished onFinished;

	private string path = string.Empty;
	private bool playing = false;
	private bool initialized = false;

	public Material[] MovieMaterial;
	public bool PlayAutomatically = false;
	/// <summary>
	/// -1 loops for ever, 0 plays once.
	/// </summary>
	public int LoopCount = 0;
	public float PlayPosition = 0f;
	/// <summary>
	/// Length in seconds; 0 while unknown (nothing decodes the stream).
	/// </summary>
	public float Duration = 0f;
	public int Width = 0;
	public int Height = 0;
	public bool hasFinished = false;

	public string Path
	{
		get { return path; }
		set { path = value == null ? string.Empty : value; }
	}

	public bool isInitialized
	{
		get { return initialized; }
	}

	public bool isReady
	{
		get { return initialized && path != string.Empty; }
	}

	public void Initialize()
	{
		initialized = true;
		PlayPosition = 0f;
		hasFinished = false;
		playing = PlayAutomatically;
	}

	public void Reload()
	{
		PlayPosition = 0f;
		hasFinished = false;
	}

	public void Play()
	{
		playing = true;
	}

	public void Pause()
	{
		playing = false;
	}

	public void Stop()
	{
		playing = false;
		PlayPosition = 0f;
	}

	/// <summary>
	/// Would copy the current video frame into the texture; there is no frame to copy.
	/// </summary>
	public void UpdateWebGLTexture()
	{
	}

	public void Update()
	{
		if (!playing) return;
		PlayPosition += Time.deltaTime;
		if (Duration > 0f && PlayPosition >= Duration)
		{
			if (LoopCount != 0)
			{
				PlayPosition = 0f;
			}
			else
			{
				PlayPosition = Duration;
				playing = false;
				hasFinished = true;
			}
			if (onFinished != null) onFinished(this);
		}
	}
}

public class WebGLMovieTextureMono : WebGLMovieTexture
{
	/// <summary>
	/// The anchor that shows this movie.
	/// </summary>
	public object Owner;
}
