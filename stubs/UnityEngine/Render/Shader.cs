// Stand-in for the Unity engine: Shader (found by name, global keywords and values; nothing is compiled).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		private static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();
		private static readonly Dictionary<string, object> s_GlobalValues = new Dictionary<string, object>();

		internal Shader() { }

		public int renderQueue { get; internal set; } = 2000;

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
					// Unity takes the queue from the shader's own Queue tag, but this stub guesses
					// it from the name: 3000 if the name contains "Transparent" or "Fade",
					// otherwise 1000 if it contains "Skybox", otherwise the default 2000.
					if (name.Contains("Transparent") || name.Contains("Fade")) shader.renderQueue = 3000;
					else if (name.Contains("Skybox")) shader.renderQueue = 1000;
					s_Shaders[name] = shader;
				}
				return shader;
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
		public static void SetGlobalVector(string name, Vector4 value) => SetGlobal(name, value);
		public static void SetGlobalColor(string name, Color value) => SetGlobal(name, (Vector4)value);

		public static Vector4 GetGlobalVector(string name) => GetGlobal(name, Vector4.zero);

		#endregion
	}
}
