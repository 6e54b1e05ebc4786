using UnityEngine;

/// <summary>
/// Exploded view in the VR sandbox: while the module is on, the stick of the primary hand pushes
/// the explosion up or down.
/// </summary>
public class ExplodedViewVRModule : ExplodedViewModule
{
	/// <summary> Change of the factor per second at full stick. </summary>
	[SerializeField] private float _speed = 0.5f;

	private void Update()
	{
		if (!_isModuleActive || VRManager.Instance.VrController == null)
			return;
		Vector2 axis = VRManager.Instance.VrController.GetAxis(AbstractVRController.HandType.PrimaryHand);
		if (axis.y != 0f)
			SetFactor(_factor + axis.y * _speed * Time.deltaTime);
	}
}
