// Stand-in for the SteamVR runtime (Valve.VR): SteamVR_Events (DeviceConnected) and the device watcher that raises it
// when the driver connects or disconnects the headset (devices 0 = headset, 1 = left hand, 2 = right hand).
using UnityEngine;
using UnityEngine.Events;

namespace Valve.VR
{
	public static class SteamVR_Events
	{
		public class Event<T0, T1>
		{
			UnityAction<T0, T1> _listeners;

			public void Listen(UnityAction<T0, T1> action)
			{
				_listeners += action;
			}

			public void Remove(UnityAction<T0, T1> action)
			{
				_listeners -= action;
			}

			public void Send(T0 arg0, T1 arg1)
			{
				_listeners?.Invoke(arg0, arg1);
			}
		}

		public static Event<int, bool> DeviceConnected = new Event<int, bool>();

		static SteamVR_Events()
		{
			SteamVR_Devices.Start();
		}
	}

	// Watches DriverState.VRConnected each frame and sends DeviceConnected for the headset and both hands when it changes.
	internal static class SteamVR_Devices
	{
		internal const int Headset = 0;
		internal const int LeftHand = 1;
		internal const int RightHand = 2;

		static bool _started;
		static bool _connected;

		internal static void Start()
		{
			if (_started) return;
			_started = true;
			SteamVR_Input.Initialize();
			PlayerLoop.BeforeUpdate += Poll;
		}

		static void Poll()
		{
			bool now = DriverState.VRConnected;
			if (now == _connected) return;
			_connected = now;
			SteamVR_Events.DeviceConnected.Send(Headset, now);
			SteamVR_Events.DeviceConnected.Send(LeftHand, now);
			SteamVR_Events.DeviceConnected.Send(RightHand, now);
		}
	}
}
