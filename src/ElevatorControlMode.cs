/// <summary>
/// How the controller pitch moves the VR elevator: as a speed or as a height.
/// </summary>
public enum ElevatorControlMode
{
	VelocityWithAngle,
	PositionWithAngle
}
