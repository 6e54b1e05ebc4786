// Stand-in for the Unity engine: Material (colour, textures and property values are kept; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_Shader;
		private Dictionary<string, object> m_Properties = new Dictionary<string, object>();
		private HashSet<string> m_Keywords = new HashSet<string>();
		private Dictionary<string, string> m_Tags = new Dictionary<string, string>();
		private int m_RenderQueue = -1;
		private int m_OwnerId;

		// the renderer whose .material made this instance
		internal int m_InstanceOwnerId;

		internal Material()
		{
			m_OwnerId = GetInstanceID();
			m_Shader = Shader.Find("Standard");
			m_Properties["_Color"] = (Vector4)Color.white;
		}

		public Material(Shader shader)
		{
			m_OwnerId = GetInstanceID();
			m_Shader = shader;
			m_Properties["_Color"] = (Vector4)Color.white;
		}

		public Material(Material source)
		{
			if (ReferenceEquals(source, null)) throw new ArgumentNullException(nameof(source));
			m_OwnerId = GetInstanceID();
			name = source.name;
			m_Shader = source.m_Shader;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
			m_Keywords = new HashSet<string>(source.m_Keywords);
			m_Tags = new Dictionary<string, string>(source.m_Tags);
			m_RenderQueue = source.m_RenderQueue;
		}

		internal static Material CreateDefault()
		{
			Material m = new Material(Shader.Find("Standard"));
			m.name = "Default-Material";
			return m;
		}

		// an Instantiate copy shares the containers of its original until it changes one
		private void EnsureOwn()
		{
			if (m_OwnerId == GetInstanceID()) return;
			m_Properties = new Dictionary<string, object>(m_Properties);
			m_Keywords = new HashSet<string>(m_Keywords);
			m_Tags = new Dictionary<string, string>(m_Tags);
			m_OwnerId = GetInstanceID();
		}

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		public Vector2 mainTextureScale
		{
			get => GetTextureScale("_MainTex");
			set => SetTextureScale("_MainTex", value);
		}


		#region Properties

		private void Set(string name, object value)
		{
			EnsureOwn();
			m_Properties[name ?? ""] = value;
		}

		/// <summary>
		/// A property that was never set reads as the fallback (0, a zero colour, no texture),
		/// whatever the shader declares; Unity gives the shader's default value instead.
		/// </summary>
		private T Get<T>(string name, T fallback)
		{
			return m_Properties.TryGetValue(name ?? "", out object v) && v is T t ? t : fallback;
		}

		public void SetFloat(string name, float value) => Set(name, value);
		public float GetFloat(string name) => Get(name, 0f);

		public void SetInt(string name, int value) => Set(name, (float)value);

		public void SetColor(string name, Color value) => Set(name, (Vector4)value);
		public Color GetColor(string name) => Get(name, Vector4.zero);

		public void SetVector(string name, Vector4 value) => Set(name, value);

		public void SetTexture(string name, Texture value) => Set(name, new TextureSlot { texture = value });
		public Texture GetTexture(string name)
		{
			TextureSlot slot = Get<TextureSlot>(name, null);
			return slot?.texture;
		}

		public void SetTextureScale(string name, Vector2 value)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			Set(name + "_ST", new Vector4(value.x, value.y, st.z, st.w));
		}
		public Vector2 GetTextureScale(string name)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.x, st.y);
		}

		private sealed class TextureSlot
		{
			public Texture texture;
		}

		#endregion
	}
}
