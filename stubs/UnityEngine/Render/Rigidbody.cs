// Stand-in for the Unity engine: Rigidbody (no state; no simulation runs).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
	}
}
