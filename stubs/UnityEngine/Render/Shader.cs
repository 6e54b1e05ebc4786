// Stand-in for the Unity engine: Shader (found by name, property ids, global keywords and values; nothing is compiled).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();
		private static readonly List<string> s_PropertyNames = new List<string>();
		private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();
		private static readonly Dictionary<string, object> s_GlobalValues = new Dictionary<string, object>();

		internal Shader() { }

		public bool isSupported => true;
		public int renderQueue { get; internal set; } = 2000;
		public int maximumLOD { get; set; } = -1;

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		// every name stands for a shader of that name: the project's shaders are assets that are not in the repository
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_Shaders)
			{
				if (!s_Shaders.TryGetValue(name, out Shader shader) || shader == null)
				{
					shader = new Shader();
					shader.name = name;
					if (name.Contains("Transparent") || name.Contains("Fade")) shader.renderQueue = 3000;
					else if (name.Contains("Skybox")) shader.renderQueue = 1000;
					s_Shaders[name] = shader;
				}
				return shader;
			}
		}

		public static int PropertyToID(string name)
		{
			if (name == null) name = "";
			lock (s_PropertyIds)
			{
				if (!s_PropertyIds.TryGetValue(name, out int id))
				{
					id = s_PropertyNames.Count;
					s_PropertyNames.Add(name);
					s_PropertyIds[name] = id;
				}
				return id;
			}
		}

		internal static string IdToName(int nameID)
		{
			lock (s_PropertyIds)
			{
				return nameID >= 0 && nameID < s_PropertyNames.Count ? s_PropertyNames[nameID] : "";
			}
		}

		internal static void Reset()
		{
			lock (s_GlobalKeywords) s_GlobalKeywords.Clear();
			lock (s_GlobalValues) s_GlobalValues.Clear();
			globalMaximumLOD = int.MaxValue;
		}

		#region Global keywords

		public static void EnableKeyword(string keyword)
		{
			lock (s_GlobalKeywords) s_GlobalKeywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			lock (s_GlobalKeywords) s_GlobalKeywords.Remove(keyword);
		}

		public static bool IsKeywordEnabled(string keyword)
		{
			lock (s_GlobalKeywords) return s_GlobalKeywords.Contains(keyword);
		}

		#endregion

		#region Global values

		private static void SetGlobal(string name, object value)
		{
			lock (s_GlobalValues) s_GlobalValues[name] = value;
		}

		private static T GetGlobal<T>(string name, T fallback)
		{
			lock (s_GlobalValues)
			{
				return s_GlobalValues.TryGetValue(name, out object v) && v is T t ? t : fallback;
			}
		}

		public static void SetGlobalFloat(string name, float value) => SetGlobal(name, value);
		public static void SetGlobalFloat(int nameID, float value) => SetGlobal(IdToName(nameID), value);
		public static void SetGlobalInt(string name, int value) => SetGlobal(name, (float)value);
		public static void SetGlobalInt(int nameID, int value) => SetGlobal(IdToName(nameID), (float)value);
		public static void SetGlobalVector(string name, Vector4 value) => SetGlobal(name, value);
		public static void SetGlobalVector(int nameID, Vector4 value) => SetGlobal(IdToName(nameID), value);
		public static void SetGlobalColor(string name, Color value) => SetGlobal(name, (Vector4)value);
		public static void SetGlobalColor(int nameID, Color value) => SetGlobal(IdToName(nameID), (Vector4)value);
		public static void SetGlobalMatrix(string name, Matrix4x4 value) => SetGlobal(name, value);
		public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => SetGlobal(IdToName(nameID), value);
		public static void SetGlobalTexture(string name, Texture value) => SetGlobal(name, value);
		public static void SetGlobalTexture(int nameID, Texture value) => SetGlobal(IdToName(nameID), value);

		public static float GetGlobalFloat(string name) => GetGlobal(name, 0f);
		public static float GetGlobalFloat(int nameID) => GetGlobal(IdToName(nameID), 0f);
		public static int GetGlobalInt(string name) => (int)GetGlobal(name, 0f);
		public static int GetGlobalInt(int nameID) => (int)GetGlobal(IdToName(nameID), 0f);
		public static Vector4 GetGlobalVector(string name) => GetGlobal(name, Vector4.zero);
		public static Vector4 GetGlobalVector(int nameID) => GetGlobal(IdToName(nameID), Vector4.zero);
		public static Color GetGlobalColor(string name) => GetGlobal(name, Vector4.zero);
		public static Color GetGlobalColor(int nameID) => GetGlobal(IdToName(nameID), Vector4.zero);
		public static Matrix4x4 GetGlobalMatrix(string name) => GetGlobal(name, Matrix4x4.identity);
		public static Matrix4x4 GetGlobalMatrix(int nameID) => GetGlobal(IdToName(nameID), Matrix4x4.identity);
		public static Texture GetGlobalTexture(string name) => GetGlobal<Texture>(name, null);
		public static Texture GetGlobalTexture(int nameID) => GetGlobal<Texture>(IdToName(nameID), null);

		#endregion
	}
}
