// Stand-in for the VR devices: controller state set by the driver commands `vr` and `vraxis`, read by the SteamVR/Oculus/Vive stand-ins;
// the head and hands put in place by `vrpose`.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class DriverState
	{
		// no headset is connected until the driver says so
		public static bool VRConnected;

		// the headset plugged in before the start (`--headset Vive|Oculus`), null when none
		public static string Headset { get; private set; }

		public static void ConnectHeadset(string headset)
		{
			Headset = headset;
			VRConnected = headset != null;
		}

		static readonly ButtonStates<string> s_buttons = new ButtonStates<string>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Vector2> s_axes = new Dictionary<string, Vector2>(StringComparer.OrdinalIgnoreCase);

		static string Key(string hand, string button) => (hand ?? "") + "/" + (button ?? "");

		public static bool GetVRButton(string hand, string button) => s_buttons.Get(Key(hand, button));

		public static bool GetVRButtonDown(string hand, string button) => s_buttons.GetDown(Key(hand, button));

		public static bool GetVRButtonUp(string hand, string button) => s_buttons.GetUp(Key(hand, button));

		public static Vector2 GetVRAxis(string hand) => hand != null && s_axes.TryGetValue(hand, out Vector2 v) ? v : Vector2.zero;

		// `vr <hand> <button> [down|up]`: without a state, pressed for one frame and released the next
		internal static void DriverButton(string hand, string button, string state)
		{
			VRConnected = true;
			string k = Key(hand, button);
			if (string.Equals(state, "down", StringComparison.OrdinalIgnoreCase))
				s_buttons.Press(k);
			else if (string.Equals(state, "up", StringComparison.OrdinalIgnoreCase))
				s_buttons.Release(k);
			else
				s_buttons.Click(k);
		}

		internal static void DriverAxis(string hand, Vector2 value)
		{
			VRConnected = true;
			s_axes[hand] = value;
		}

		// the tracked hands that `vrpose` moves, as the rigs' stand-ins make them ("Left", "Right")
		static readonly Dictionary<string, Transform> s_hands = new Dictionary<string, Transform>(StringComparer.OrdinalIgnoreCase);

		internal static void TrackHand(string hand, Transform transform) => s_hands[hand] = transform;

		// `vrpose <Head|Left|Right> <x> <y> <z> [<yaw> <pitch> [<roll>]]`: the headset (the main camera) or a
		// controller held at that place of the world, turned by those degrees (pitch down, roll to the left)
		internal static bool DriverPose(string device, Vector3 position, Vector3? angles)
		{
			Transform t = string.Equals(device, "Head", StringComparison.OrdinalIgnoreCase) ? Camera.main?.transform : s_hands.GetValueOrDefault(device);
			if (t == null)
				return false;
			t.position = position;
			if (angles.HasValue)
				t.rotation = Quaternion.Euler(angles.Value);
			return true;
		}

		internal static void BeginFrame() => s_buttons.BeginFrame();

		internal static void Reset()
		{
			VRConnected = false;
			Headset = null;
			s_buttons.Clear();
			s_axes.Clear();
			s_hands.Clear();
		}
	}
}
