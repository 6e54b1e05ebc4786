// Stand-in for the Unity engine: UnityEngine.XR (XRSettings, XRDevice, InputTracking, XRNode). No headset is
// present until the driver connects one (DriverState.VRConnected).
using System;

namespace UnityEngine.XR
{
	public enum XRNode
	{
		LeftEye = 0,
		RightEye = 1,
		CenterEye = 2,
		Head = 3,
		LeftHand = 4,
		RightHand = 5,
		GameController = 6,
		TrackingReference = 7,
		HardwareTracker = 8
	}

	public static class XRSettings
	{
		private static bool s_Enabled = true;

		public static bool enabled
		{
			get => s_Enabled && DriverState.VRConnected;
			set => s_Enabled = value;
		}

		internal static void Reset()
		{
			s_Enabled = true;
			renderViewportScale = 1f;
		}

		public static bool isDeviceActive => DriverState.VRConnected;
		public static string loadedDeviceName => DriverState.VRConnected ? "OpenVR" : "";
		public static float renderViewportScale { get; set; } = 1f;

		public static void LoadDeviceByName(string deviceName) { }
		public static void LoadDeviceByName(string[] prioritizedDeviceNameList) { }
	}

	public static class XRDevice
	{
		public static bool isPresent => DriverState.VRConnected;
		public static float refreshRate => DriverState.VRConnected ? 90f : 0f;
		public static string model => DriverState.VRConnected ? "Headset" : "";
	}

	public static class InputTracking
	{
		public static bool disablePositionalTracking { get; set; }

		// the tracked poses stay at the origin: the driver sets buttons and axes only
		public static Vector3 GetLocalPosition(XRNode node) => Vector3.zero;
		public static Quaternion GetLocalRotation(XRNode node) => Quaternion.identity;
		public static void Recenter() { }
	}
}
