// Stand-in for the Unity engine: resets the static rendering and XR state of the stand-in (for tests).
namespace UnityEngine
{
	internal static class RenderState
	{
		internal static void Reset()
		{
			Shader.Reset();
			RenderSettings.Reset();
			QualitySettings.Reset();
			RenderTexture.Reset();
			XR.XRSettings.Reset();
		}
	}
}
