// Stand-in for the Unity engine: Material (shader, colour, textures, property values and keywords are kept; nothing is drawn).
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

		public Shader shader
		{
			get => m_Shader;
			set => m_Shader = value;
		}

		public int renderQueue
		{
			get => m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000);
			set => m_RenderQueue = value;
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

		public Vector2 mainTextureOffset
		{
			get => GetTextureOffset("_MainTex");
			set => SetTextureOffset("_MainTex", value);
		}

		public Vector2 mainTextureScale
		{
			get => GetTextureScale("_MainTex");
			set => SetTextureScale("_MainTex", value);
		}


		public string[] shaderKeywords
		{
			get
			{
				string[] res = new string[m_Keywords.Count];
				m_Keywords.CopyTo(res);
				return res;
			}
			set
			{
				EnsureOwn();
				m_Keywords.Clear();
				if (value != null)
				{
					foreach (string k in value) m_Keywords.Add(k);
				}
			}
		}

		#region Properties

		private void Set(string name, object value)
		{
			EnsureOwn();
			m_Properties[name ?? ""] = value;
		}

		private T Get<T>(string name, T fallback)
		{
			return m_Properties.TryGetValue(name ?? "", out object v) && v is T t ? t : fallback;
		}

		public bool HasProperty(string name) => m_Properties.ContainsKey(name ?? "") || IsCommonProperty(name);
		public bool HasProperty(int nameID) => HasProperty(Shader.IdToName(nameID));

		// properties that the project's shaders (Standard-like) declare
		private static bool IsCommonProperty(string name)
		{
			switch (name)
			{
				case "_Color":
				case "_MainTex":
				case "_Mode":
				case "_Glossiness":
				case "_Metallic":
				case "_BumpMap":
				case "_EmissionColor":
				case "_SrcBlend":
				case "_DstBlend":
				case "_ZWrite":
				case "_Cutoff":
					return true;
				default:
					return false;
			}
		}

		public void SetFloat(string name, float value) => Set(name, value);
		public void SetFloat(int nameID, float value) => Set(Shader.IdToName(nameID), value);
		public float GetFloat(string name) => Get(name, 0f);
		public float GetFloat(int nameID) => Get(Shader.IdToName(nameID), 0f);

		public void SetInt(string name, int value) => Set(name, (float)value);
		public void SetInt(int nameID, int value) => Set(Shader.IdToName(nameID), (float)value);
		public int GetInt(string name) => (int)Get(name, 0f);
		public int GetInt(int nameID) => (int)Get(Shader.IdToName(nameID), 0f);

		public void SetColor(string name, Color value) => Set(name, (Vector4)value);
		public void SetColor(int nameID, Color value) => Set(Shader.IdToName(nameID), (Vector4)value);
		public Color GetColor(string name) => Get(name, Vector4.zero);
		public Color GetColor(int nameID) => Get(Shader.IdToName(nameID), Vector4.zero);

		public void SetVector(string name, Vector4 value) => Set(name, value);
		public void SetVector(int nameID, Vector4 value) => Set(Shader.IdToName(nameID), value);
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
		public Vector4 GetVector(int nameID) => Get(Shader.IdToName(nameID), Vector4.zero);

		public void SetMatrix(string name, Matrix4x4 value) => Set(name, value);
		public void SetMatrix(int nameID, Matrix4x4 value) => Set(Shader.IdToName(nameID), value);
		public Matrix4x4 GetMatrix(string name) => Get(name, Matrix4x4.identity);
		public Matrix4x4 GetMatrix(int nameID) => Get(Shader.IdToName(nameID), Matrix4x4.identity);

		public void SetTexture(string name, Texture value) => Set(name, new TextureSlot { texture = value });
		public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IdToName(nameID), value);
		public Texture GetTexture(string name)
		{
			TextureSlot slot = Get<TextureSlot>(name, null);
			return slot?.texture;
		}
		public Texture GetTexture(int nameID) => GetTexture(Shader.IdToName(nameID));

		public void SetTextureOffset(string name, Vector2 value)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			Set(name + "_ST", new Vector4(st.x, st.y, value.x, value.y));
		}
		public Vector2 GetTextureOffset(string name)
		{
			Vector4 st = Get(name + "_ST", new Vector4(1f, 1f, 0f, 0f));
			return new Vector2(st.z, st.w);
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

		#region Keywords and tags

		public void EnableKeyword(string keyword)
		{
			EnsureOwn();
			m_Keywords.Add(keyword);
		}

		public void DisableKeyword(string keyword)
		{
			EnsureOwn();
			m_Keywords.Remove(keyword);
		}

		public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

		public void SetOverrideTag(string tag, string val)
		{
			EnsureOwn();
			if (string.IsNullOrEmpty(val)) m_Tags.Remove(tag);
			else m_Tags[tag] = val;
		}

		public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
		public string GetTag(string tag, bool searchFallbacks, string defaultValue)
		{
			return m_Tags.TryGetValue(tag, out string v) ? v : defaultValue;
		}

		#endregion

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (ReferenceEquals(mat, null)) throw new ArgumentNullException(nameof(mat));
			m_Properties = new Dictionary<string, object>(mat.m_Properties);
			m_Keywords = new HashSet<string>(mat.m_Keywords);
			m_Tags = new Dictionary<string, string>(mat.m_Tags);
			m_OwnerId = GetInstanceID();
		}
	}
}
