// Stands in for the Unity engine: a gradient evaluated between its keys.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	public enum GradientMode
	{
		Blend = 0,
		Fixed = 1
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientMode mode { get; set; }

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set
			{
				m_ColorKeys = (GradientColorKey[])value.Clone();
				Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set
			{
				m_AlphaKeys = (GradientAlphaKey[])value.Clone();
				Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		/// <summary>
		/// Any number of keys is stored here, while Unity gradients hold at most eight color keys
		/// and eight alpha keys.
		/// </summary>
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		public Color Evaluate(float time)
		{
			Color c = EvaluateColor(time);
			c.a = EvaluateAlpha(time);
			return c;
		}

		Color EvaluateColor(float time)
		{
			if (m_ColorKeys.Length == 0)
			{
				return Color.white;
			}
			if (time <= m_ColorKeys[0].time)
			{
				return m_ColorKeys[0].color;
			}
			for (int i = 1; i < m_ColorKeys.Length; i++)
			{
				GradientColorKey a = m_ColorKeys[i - 1];
				GradientColorKey b = m_ColorKeys[i];
				if (time <= b.time)
				{
					if (mode == GradientMode.Fixed)
					{
						return b.color;
					}
					float span = b.time - a.time;
					return Color.Lerp(a.color, b.color, span > 0f ? (time - a.time) / span : 1f);
				}
			}
			return m_ColorKeys[m_ColorKeys.Length - 1].color;
		}

		float EvaluateAlpha(float time)
		{
			if (m_AlphaKeys.Length == 0)
			{
				return 1f;
			}
			if (time <= m_AlphaKeys[0].time)
			{
				return m_AlphaKeys[0].alpha;
			}
			for (int i = 1; i < m_AlphaKeys.Length; i++)
			{
				GradientAlphaKey a = m_AlphaKeys[i - 1];
				GradientAlphaKey b = m_AlphaKeys[i];
				if (time <= b.time)
				{
					if (mode == GradientMode.Fixed)
					{
						return b.alpha;
					}
					float span = b.time - a.time;
					return Mathf.Lerp(a.alpha, b.alpha, span > 0f ? (time - a.time) / span : 1f);
				}
			}
			return m_AlphaKeys[m_AlphaKeys.Length - 1].alpha;
		}
	}
}
