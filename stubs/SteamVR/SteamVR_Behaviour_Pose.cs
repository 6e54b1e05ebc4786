// Stand-in for the SteamVR runtime (Valve.VR): SteamVR_Behaviour_Pose, a tracked hand; its transform is left as it is.
using UnityEngine;

namespace Valve.VR
{
	public class SteamVR_Behaviour_Pose : MonoBehaviour
	{
		public SteamVR_Input_Sources inputSource;

		protected virtual void Awake()
		{
			SteamVR_Devices.Start();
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
