using UnityEngine;

/// <summary>
/// The VR room the avatar moves in: its floor size (centred on the origin) and its floor and
/// ceiling heights.
/// </summary>
public class VREnvironment : MonoBehaviour
{
	public float SizeX = 100f;
	public float SizeZ = 100f;
	public float FloorY = 0f;
	public float CeilingY = 30f;
}
