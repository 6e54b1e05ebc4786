// Stand-in for the Oculus integration: OVRInput (buttons and thumbsticks of the Touch controllers) reading the driver's VR state.
// Mapping to the driver's `vr <Left|Right> <button>` names (combined Touch controller, as Controller.Active/Touch/All):
//   One -> Right "a", Two -> Right "b", Three -> Left "x", Four -> Left "y", Start -> "menu" on either hand,
//   PrimaryIndexTrigger/PrimaryHandTrigger/PrimaryThumbstick -> Left "trigger"/"grip"/"thumbstick",
//   SecondaryIndexTrigger/SecondaryHandTrigger/SecondaryThumbstick -> Right "trigger"/"grip"/"thumbstick".
// LTouch/RTouch read only that hand; None reads nothing. RawAxis2D.LThumbstick/RThumbstick read the hand's `vraxis`.
// Nothing is read until DriverState.VRConnected.
using System;
using UnityEngine;

public static class OVRInput
{
	public enum Button
	{
		None,
		One,
		Two,
		Three,
		Four,
		Start,
		PrimaryIndexTrigger,
		PrimaryHandTrigger,
		PrimaryThumbstick,
		SecondaryIndexTrigger,
		SecondaryHandTrigger,
		SecondaryThumbstick,
		Any
	}

	public enum RawAxis2D
	{
		None,
		LThumbstick,
		RThumbstick,
		Any
	}

	public enum Controller
	{
		None,
		LTouch,
		RTouch,
		Touch,
		Active,
		All
	}

	static readonly Button[] _allButtons = (Button[])Enum.GetValues(typeof(Button));

	static bool Read(Button button, Controller controller, Func<string, string, bool> read)
	{
		if (!DriverState.VRConnected || controller == Controller.None) return false;
		if (button == Button.Any)
		{
			foreach (Button b in _allButtons)
			{
				if (b != Button.Any && b != Button.None && Read(b, controller, read)) return true;
			}
			return false;
		}
		string hand;
		string name;
		switch (button)
		{
			case Button.One: hand = "Right"; name = "a"; break;
			case Button.Two: hand = "Right"; name = "b"; break;
			case Button.Three: hand = "Left"; name = "x"; break;
			case Button.Four: hand = "Left"; name = "y"; break;
			case Button.Start: hand = null; name = "menu"; break;
			case Button.PrimaryIndexTrigger: hand = "Left"; name = "trigger"; break;
			case Button.PrimaryHandTrigger: hand = "Left"; name = "grip"; break;
			case Button.PrimaryThumbstick: hand = "Left"; name = "thumbstick"; break;
			case Button.SecondaryIndexTrigger: hand = "Right"; name = "trigger"; break;
			case Button.SecondaryHandTrigger: hand = "Right"; name = "grip"; break;
			case Button.SecondaryThumbstick: hand = "Right"; name = "thumbstick"; break;
			default: return false;
		}
		bool left = (hand == null || hand == "Left") && controller != Controller.RTouch;
		bool right = (hand == null || hand == "Right") && controller != Controller.LTouch;
		return (left && read("Left", name)) || (right && read("Right", name));
	}

	public static bool Get(Button virtualMask, Controller controllerMask = Controller.Active)
	{
		return Read(virtualMask, controllerMask, DriverState.GetVRButton);
	}

	public static bool GetDown(Button virtualMask, Controller controllerMask = Controller.Active)
	{
		return Read(virtualMask, controllerMask, DriverState.GetVRButtonDown);
	}

	public static bool GetUp(Button virtualMask, Controller controllerMask = Controller.Active)
	{
		return Read(virtualMask, controllerMask, DriverState.GetVRButtonUp);
	}

	public static Vector2 Get(RawAxis2D rawMask, Controller controllerMask = Controller.Active)
	{
		if (!DriverState.VRConnected || controllerMask == Controller.None) return Vector2.zero;
		switch (rawMask)
		{
			case RawAxis2D.LThumbstick: return controllerMask == Controller.RTouch ? Vector2.zero : DriverState.GetVRAxis("Left");
			case RawAxis2D.RThumbstick: return controllerMask == Controller.LTouch ? Vector2.zero : DriverState.GetVRAxis("Right");
			default: return Vector2.zero;
		}
	}
}
