// Stands in for the Unity engine: materials and shaders keep their properties; nothing draws them.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		public int maximumLOD = 600;

		Shader(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// Unity returns null when no shader has the name; this stub always makes a new shader with
		/// it.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader(name);
		}

		public static int PropertyToID(string name)
		{
			// Unity gives each property name its own id; here the id is the string's hash code.
			return name.GetHashCode();
		}

		public bool isSupported { get { return true; } }
		public int renderQueue { get { return 2000; } }
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
		int m_RenderQueue = -1;

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			name = source.name;
			m_RenderQueue = source.m_RenderQueue;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		/// <summary>
		/// The contents are ignored here, and the shader is always a new one named "Custom".
		/// </summary>
		public Material(string contents)
		{
			m_Shader = Shader.Find("Custom");
		}

		internal override void OnCloned()
		{
			m_Colors = new Dictionary<string, Color>(m_Colors);
			m_Floats = new Dictionary<string, float>(m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
			m_Textures = new Dictionary<string, Texture>(m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(m_Scales);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public int renderQueue
		{
			get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
			set { m_RenderQueue = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public bool HasProperty(string propertyName)
		{
			// "_Color" and "_MainTex" count as present for every material here, whereas in Unity
			// it depends on the shader.
			return m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName) || m_Vectors.ContainsKey(propertyName)
				|| m_Textures.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex";
		}

		public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}

		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return m_Floats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public void SetInt(string propertyName, int value) { m_Floats[propertyName] = value; }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
		public void SetVector(string propertyName, Vector4 value) { m_Vectors[propertyName] = value; }

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return m_Vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero;
		}

		public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_Textures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 value) { m_Offsets[propertyName] = value; }
		public void SetTextureScale(string propertyName, Vector2 value) { m_Scales[propertyName] = value; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			// Unity copies all properties; this stub leaves texture offsets and scales as they
			// were.
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
		}

		public void EnableKeyword(string keyword)
		{
		}

		public void DisableKeyword(string keyword)
		{
		}
	}
}
