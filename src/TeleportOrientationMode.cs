/// <summary>
/// How the teleport arrow is turned: by rolling the controller, by the stick, or both.
/// </summary>
public enum TeleportOrientationMode
{
	Gyroscope,
	Joystick,
	Both
}
