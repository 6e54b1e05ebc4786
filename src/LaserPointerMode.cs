/// <summary>
/// Shape of the VR laser; the int value is stored in PlayerPrefs "LaserModeVR".
/// </summary>
public enum LaserPointerMode
{
	Parabolic,
	Ray
}
