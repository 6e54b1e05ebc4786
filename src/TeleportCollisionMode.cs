/// <summary>
/// Whether the teleport laser goes through the model or stops on it.
/// </summary>
public enum TeleportCollisionMode
{
	Through,
	Collide
}
