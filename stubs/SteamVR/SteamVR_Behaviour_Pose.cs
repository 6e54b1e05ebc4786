// Stand-in for the SteamVR runtime (Valve.VR): SteamVR_Behaviour_Pose, a tracked hand; it is tracked where a standing user holds it
// (a metre up, beside the body, pointing 30 degrees down), then left as it is.
using UnityEngine;

namespace Valve.VR
{
	public class SteamVR_Behaviour_Pose : MonoBehaviour
	{
		public SteamVR_Input_Sources inputSource;

		protected virtual void Awake()
		{
			SteamVR_Devices.Start();
			transform.localPosition = new Vector3(inputSource == SteamVR_Input_Sources.LeftHand ? -0.2f : 0.2f, 1f, 0.3f);
			transform.localRotation = Quaternion.Euler(30f, 0f, 0f);
			DriverState.TrackHand(inputSource == SteamVR_Input_Sources.LeftHand ? "Left" : "Right", transform);
		}

		// 1 for the left hand, 2 for the right hand while the headset is connected; -1 otherwise.
		public int GetDeviceIndex()
		{
			if (!DriverState.VRConnected) return -1;
			switch (inputSource)
			{
				case SteamVR_Input_Sources.LeftHand: return SteamVR_Devices.LeftHand;
				case SteamVR_Input_Sources.RightHand: return SteamVR_Devices.RightHand;
				default: return -1;
			}
		}
	}
}
