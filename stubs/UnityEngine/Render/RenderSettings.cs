// Stand-in for the Unity engine: RenderSettings, QualitySettings and DynamicGI (scene and quality settings are kept).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public sealed class RenderSettings : Object
	{
		private RenderSettings() { }

		internal static void Reset()
		{
			skybox = null;
			ambientMode = AmbientMode.Skybox;
			ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
			ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
			ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
			ambientIntensity = 1f;
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogMode = FogMode.ExponentialSquared;
			defaultReflectionMode = DefaultReflectionMode.Skybox;
			reflectionIntensity = 1f;
			customReflection = null;
			sun = null;
		}

		public static Material skybox { get; set; }
		public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
		public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
		public static Color ambientEquatorColor { get; set; } = new Color(0.114f, 0.125f, 0.133f, 1f);
		public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
		public static float ambientIntensity { get; set; } = 1f;
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Cubemap customReflection { get; set; }
		public static DefaultReflectionMode defaultReflectionMode { get; set; } = DefaultReflectionMode.Skybox;
		public static float reflectionIntensity { get; set; } = 1f;
		public static Light sun { get; set; }
	}

	public static class DynamicGI
	{
		/// <summary>
		/// Empty in this stub, while Unity's call updates the ambient lighting and reflections from
		/// the current environment settings; here nothing changes.
		/// </summary>
		public static void UpdateEnvironment() { }
	}

	public enum ShadowQuality
	{
		Disable = 0,
		HardOnly = 1,
		All = 2
	}

	public sealed class QualitySettings : Object
	{
		// the project's quality levels, as its project settings (not in the repository) name them for the scripts
		private static readonly string[] s_Names = { "Performance", "Good", "Good Webgl" };

		private QualitySettings() { }

		internal static void Reset()
		{
			antiAliasing = 2;
			vSyncCount = 1;
			shadows = ShadowQuality.All;
			shadowDistance = 150f;
		}

		public static string[] names => (string[])s_Names.Clone();

		// nothing is rendered, so no level needs keeping
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}

		public static int antiAliasing { get; set; } = 2;
		public static int vSyncCount { get; set; } = 1;
		public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
		public static float shadowDistance { get; set; } = 150f;
	}
}
