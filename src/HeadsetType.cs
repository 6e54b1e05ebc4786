/// <summary>
/// Headset family reported by the VR controller in use.
/// </summary>
public enum HeadsetType
{
	Emulated,
	Vive,
	OculusRift,
	OculusRiftS
}
