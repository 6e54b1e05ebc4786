using UnityEngine;

/// <summary>
/// Cross section in the VR sandbox: turned on, it cuts the model on the current axis; while it is
/// on, the stick of the primary hand moves the cut (only the shader clips while the stick moves,
/// the mesh is cut when it is released).
/// </summary>
public class CrossSectionVRModule : CrossSectionModule
{
	/// <summary> Slider change per second at full stick. </summary>
	[SerializeField] private float _speed = 0.25f;

	private bool _isMoving = false;

	public override void SetActive(bool active)
	{
		base.SetActive(active);
		if (active && !_isCrossSectionEnable)
			UpdateCrossSection(true);
	}

	private void Update()
	{
		if (!_isModuleActive || VRManager.Instance.VrController == null)
			return;
		Vector2 axis = VRManager.Instance.VrController.GetAxis(AbstractVRController.HandType.PrimaryHand);
		if (axis.y != 0f)
		{
			_isMoving = true;
			ChangeCrossSectionSliderValue(Mathf.Clamp01(_sliderPosition + axis.y * _speed * Time.deltaTime), false);
		}
		else if (_isMoving)
		{
			_isMoving = false;
			ChangeCrossSectionSliderValue(_sliderPosition, true);
		}
	}
}
