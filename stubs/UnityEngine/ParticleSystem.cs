// Stands in for the Unity engine: a particle system keeps play state and the particles it is given.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		Particle[] m_Particles = new Particle[0];
		bool m_Playing;
		bool m_Paused;

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float rotation { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
		}

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }
		public int particleCount { get { return m_Particles.Length; } }
		public float time { get; set; }
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public float duration { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;

		public void Play() { Play(true); }

		/// <summary>
		/// withChildren is ignored here; Unity also plays child particle systems when it is true.
		/// </summary>
		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_Paused = false;
		}

		public void Pause() { Pause(true); }

		public void Pause(bool withChildren)
		{
			m_Paused = m_Playing;
		}

		public void Stop() { Stop(true); }

		public void Stop(bool withChildren)
		{
			m_Playing = false;
			m_Paused = false;
		}

		public void Clear() { Clear(true); }

		public void Clear(bool withChildren)
		{
			m_Particles = new Particle[0];
		}

		public bool IsAlive() { return IsAlive(true); }

		public bool IsAlive(bool withChildren)
		{
			return m_Playing || m_Particles.Length > 0;
		}

		/// <summary>
		/// Emitted particles get no velocity, and nothing here moves or ages them, unlike Unity,
		/// which simulates them.
		/// </summary>
		public void Emit(int count)
		{
			int start = m_Particles.Length;
			int n = System.Math.Min(maxParticles, start + count);
			System.Array.Resize(ref m_Particles, n);
			for (int i = start; i < n; i++)
			{
				Particle p = new Particle();
				p.position = transform != null ? transform.position : Vector3.zero;
				p.startSize = startSize;
				p.startColor = startColor;
				p.startLifetime = startLifetime;
				p.remainingLifetime = startLifetime;
				m_Particles[i] = p;
			}
		}

		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, m_Particles.Length);
			System.Array.Copy(m_Particles, particles, n);
			return n;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			m_Particles = new Particle[System.Math.Max(0, System.Math.Min(size, particles.Length))];
			System.Array.Copy(particles, m_Particles, m_Particles.Length);
		}
	}
}
