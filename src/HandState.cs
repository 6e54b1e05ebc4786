/// <summary>
/// What the VR primary hand is doing.
/// </summary>
public enum HandState
{
	None,
	PointerUI,
	Mover,
	Elevator3D
}
