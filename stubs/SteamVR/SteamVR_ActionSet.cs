// Stand-in for the SteamVR runtime (Valve.VR): SteamVR_ActionSet, the base of the generated action set classes, and SteamVR_Input_Sources.
namespace Valve.VR
{
	public enum SteamVR_Input_Sources
	{
		Any,
		LeftHand,
		RightHand,
		LeftFoot,
		RightFoot,
		LeftShoulder,
		RightShoulder,
		Waist,
		Chest,
		Head,
		Gamepad,
		Camera,
		Keyboard,
		Treadmill
	}

	public class SteamVR_ActionSet
	{
		protected string fullPath;

		public static CreateType Create<CreateType>(string newSetPath) where CreateType : SteamVR_ActionSet, new()
		{
			CreateType set = new CreateType();
			set.fullPath = newSetPath;
			return set;
		}

		// The stored set itself (no separate copy is needed by the stand-in).
		public CreateType GetCopy<CreateType>() where CreateType : SteamVR_ActionSet
		{
			return (CreateType)this;
		}

		public override string ToString()
		{
			return fullPath;
		}
	}
}
