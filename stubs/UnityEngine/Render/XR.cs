// Stand-in for the Unity engine: UnityEngine.XR (XRSettings, XRDevice). No headset is present until the driver
// connects one (DriverState.VRConnected).
namespace UnityEngine.XR
{
	public static class XRSettings
	{
		internal static void Reset()
		{
			renderViewportScale = 1f;
		}

		public static float renderViewportScale { get; set; } = 1f;

		// the plug-in of the connected headset: "Oculus" for an Oculus headset, "OpenVR" for any other
		public static string loadedDeviceName => !DriverState.VRConnected ? "" : string.Equals(DriverState.Headset, "Oculus", System.StringComparison.OrdinalIgnoreCase) ? "Oculus" : "OpenVR";
	}

	public static class XRDevice
	{
		public static bool isPresent => DriverState.VRConnected;
		public static float refreshRate => DriverState.VRConnected ? 90f : 0f;
	}
}
