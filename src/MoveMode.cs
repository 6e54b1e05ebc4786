/// <summary>
/// VR displacement mode; the int value is stored in PlayerPrefs "MoveModeVR".
/// </summary>
public enum MoveMode
{
	Teleport,
	Flythrough,
	Walkthrough
}
