// Stand-in for the Unity engine: Light and ReflectionProbe (settings are kept; nothing is lit or rendered).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2,
		Area = 3,
		Rectangle = 3,
		Disc = 4
	}

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = new Color(1f, 0.95686275f, 0.8392157f, 1f);
		public float intensity { get; set; } = 1f;
		public float shadowStrength { get; set; } = 1f;
	}

	public sealed class ReflectionProbe : Behaviour
	{
		private int m_RenderId;

		public ReflectionProbeMode mode { get; set; } = ReflectionProbeMode.Baked;
		public ReflectionProbeRefreshMode refreshMode { get; set; } = ReflectionProbeRefreshMode.OnAwake;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public bool boxProjection { get; set; }
		public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
		public int resolution { get; set; } = 128;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		// rendering finishes at once: nothing is drawn
		public int RenderProbe() => RenderProbe(null);
		/// <summary>
		/// The targetTexture argument is ignored in this stub, which only counts renders, unlike
		/// Unity, where a given texture is what the probe renders into.
		/// </summary>
		public int RenderProbe(RenderTexture targetTexture) => ++m_RenderId;
	}
}
