// Stands in for the Unity engine: audio keeps play state and time; no sound is made.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
		public int channels { get; set; } = 2;
		public int frequency { get; set; } = 44100;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}

	public sealed class AudioSource : Behaviour, IEngineTick
	{
		bool m_Playing;
		bool m_Paused;
		float m_Time;
		float m_OneShotRemaining;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public float panStereo { get; set; }
		public float spread { get; set; }

		public bool isPlaying { get { return m_Playing && !m_Paused || m_OneShotRemaining > 0f; } }

		public float time
		{
			get { return m_Time; }
			set { m_Time = value < 0f ? 0f : value; }
		}

		public void Play()
		{
			if (clip == null)
			{
				return;
			}
			if (!m_Paused)
			{
				m_Time = 0f;
			}
			m_Playing = true;
			m_Paused = false;
		}

		/// <summary>
		/// The delay is ignored and playback starts at once, whereas Unity waits that many samples
		/// first.
		/// </summary>
		public void Play(ulong delay)
		{
			Play();
		}

		public void Pause()
		{
			if (m_Playing)
			{
				m_Paused = true;
			}
		}

		public void UnPause()
		{
			m_Paused = false;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
			m_OneShotRemaining = 0f;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>
		/// volumeScale is ignored here; only the clip's length counts, and it keeps isPlaying true
		/// until that length has run down in Tick.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip != null)
			{
				m_OneShotRemaining = System.Math.Max(m_OneShotRemaining, clip.length);
			}
		}

		void IEngineTick.Tick(float deltaTime)
		{
			if (m_OneShotRemaining > 0f)
			{
				m_OneShotRemaining -= deltaTime;
			}
			if (!m_Playing || m_Paused || clip == null || !enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			m_Time += deltaTime * pitch;
			if (m_Time >= clip.length)
			{
				if (loop && clip.length > 0f)
				{
					m_Time %= clip.length;
				}
				else
				{
					m_Playing = false;
					m_Time = 0f;
				}
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
