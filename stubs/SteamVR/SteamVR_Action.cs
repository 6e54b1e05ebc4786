// Stand-in for the SteamVR runtime (Valve.VR): actions (Boolean, Single, Vector2, Vector3, Pose, Skeleton, Vibration) reading the driver's VR state.
// Mapping of an action to the driver's button name (`vr <Left|Right> <button> [down|up]`): the action's short name lower-cased
// ("/actions/default/in/Teleport" -> "teleport"), and also these common names:
//   InteractUI, GrabPinch, Trigger, Squeeze, Throttle -> "trigger";  GrabGrip, Grip -> "grip";
//   Teleport, Touchpad -> "touchpad" or "thumbstick";  Menu -> "menu";  System -> "system".
// Single actions read 1 while their button is held, else 0. Every Vector2 action reads the hand's stick (`vraxis`).
// Source Any reads either hand; LeftHand/RightHand read that hand; other sources read nothing. Nothing is read until DriverState.VRConnected.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
	public interface ISteamVR_Action_In
	{
	}

	public interface ISteamVR_Action_Out
	{
	}

	public abstract class SteamVR_Action
	{
		protected string fullPath;
		string[] _buttonNames;

		public string GetShortName()
		{
			if (string.IsNullOrEmpty(fullPath)) return fullPath;
			int slash = fullPath.LastIndexOf('/');
			return slash < 0 ? fullPath : fullPath.Substring(slash + 1);
		}

		public static CreateType Create<CreateType>(string newActionPath) where CreateType : SteamVR_Action, new()
		{
			CreateType action = new CreateType();
			action.fullPath = newActionPath;
			return action;
		}

		// The stored action itself (no separate copy is needed by the stand-in).
		public CreateType GetCopy<CreateType>() where CreateType : SteamVR_Action
		{
			return (CreateType)this;
		}

		public override string ToString()
		{
			return fullPath;
		}

		#region Driver state

		internal string[] ButtonNames
		{
			get
			{
				if (_buttonNames == null)
				{
					string shortName = (GetShortName() ?? "").ToLowerInvariant();
					List<string> names = new List<string> { shortName };
					switch (shortName)
					{
						case "interactui":
						case "grabpinch":
						case "squeeze":
						case "throttle":
							names.Add("trigger");
							break;
						case "grabgrip":
							names.Add("grip");
							break;
						case "teleport":
						case "touchpad":
							names.Add("touchpad");
							names.Add("thumbstick");
							break;
					}
					_buttonNames = names.ToArray();
				}
				return _buttonNames;
			}
		}

		internal static string[] Hands(SteamVR_Input_Sources source)
		{
			if (!DriverState.VRConnected) return new string[0];
			switch (source)
			{
				case SteamVR_Input_Sources.Any: return new[] { "Left", "Right" };
				case SteamVR_Input_Sources.LeftHand: return new[] { "Left" };
				case SteamVR_Input_Sources.RightHand: return new[] { "Right" };
				default: return new string[0];
			}
		}

		internal bool ReadButton(SteamVR_Input_Sources source, Func<string, string, bool> read)
		{
			foreach (string hand in Hands(source))
			{
				foreach (string name in ButtonNames)
				{
					if (read(hand, name)) return true;
				}
			}
			return false;
		}

		#endregion
	}

	public abstract class SteamVR_Action_In : SteamVR_Action, ISteamVR_Action_In
	{
	}

	public class SteamVR_Action_Boolean : SteamVR_Action_In
	{
		public bool GetState(SteamVR_Input_Sources inputSource)
		{
			return ReadButton(inputSource, DriverState.GetVRButton);
		}

		public bool GetStateDown(SteamVR_Input_Sources inputSource)
		{
			return ReadButton(inputSource, DriverState.GetVRButtonDown);
		}

		public bool GetStateUp(SteamVR_Input_Sources inputSource)
		{
			return ReadButton(inputSource, DriverState.GetVRButtonUp);
		}
	}

	public class SteamVR_Action_Single : SteamVR_Action_In
	{
	}

	public class SteamVR_Action_Vector2 : SteamVR_Action_In
	{
		public Vector2 GetAxis(SteamVR_Input_Sources inputSource)
		{
			foreach (string hand in Hands(inputSource))
			{
				Vector2 v = DriverState.GetVRAxis(hand);
				if (v != Vector2.zero) return v;
			}
			return Vector2.zero;
		}
	}

	public class SteamVR_Action_Vector3 : SteamVR_Action_In
	{
	}

	// Poses do not move anything: the tracked objects keep the transforms they have.
	public class SteamVR_Action_Pose : SteamVR_Action_In
	{
	}

	public class SteamVR_Action_Skeleton : SteamVR_Action_Pose
	{
	}

	public class SteamVR_Action_Vibration : SteamVR_Action, ISteamVR_Action_Out
	{
	}
}
