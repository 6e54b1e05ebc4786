/// <summary>
/// Headset names the canvas placement compares VRManager.CurrentHeadset with.
/// </summary>
public static class VRHeadsetType
{
	public const HeadsetType OCULUS = HeadsetType.OculusRift;
}
