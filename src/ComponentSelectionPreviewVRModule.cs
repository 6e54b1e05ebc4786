using UnityEngine;

/// <summary>
/// Part selection of one hand in the VR sandbox. Holding the index trigger casts a laser from the
/// hand; releasing it on a part selects that part (in the void: clears the selection). Pressing
/// the grip takes the selected part in the hand: it follows the hand until the grip is released.
/// The hand does nothing while a ruler, an exploded view or a cross section is in use.
/// </summary>
public class ComponentSelectionPreviewVRModule : AbstractComponentSelectionModule
{
	public enum SelectionVRState
	{
		None,
		LaserSelection,
		ObjectInHand
	}

	private const float LASER_LENGTH = 1000000f;

	private AbstractVRController.HandType _hand = AbstractVRController.HandType.PrimaryHand;
	private SelectionVRState _currentState = SelectionVRState.None;
	private LineRenderer _laser;
	private GameObject _hoveredObject;
	private GameObject _objectInHand;
	private Vector3 _localPositionInHand;
	private Quaternion _localRotationInHand;

	public SelectionVRState CurrentState => _currentState;

	public void InitHand(AbstractVRController.HandType hand)
	{
		_hand = hand;
	}

	public override void Init()
	{
		base.Init();
		CreateVirtualSelectedObject();
	}

	public override void CreateVirtualSelectedObject()
	{
		if (_virtualSelectedObject == null)
			_virtualSelectedObject = new Object3DElementPreview();
		_virtualSelectedObject.m_selection = _selectionList;
		if (_selectionList.Count == 0)
			_virtualSelectedObject.SetGameObject(null, false);
		base.CreateVirtualSelectedObject();
	}

	public override void HideShowObjectSelected(bool forceHideIfAtLeastOneIsShow = false, bool updateXml = false)
	{
		if (_virtualSelectedObject == null)
			CreateVirtualSelectedObject();
		base.HideShowObjectSelected(forceHideIfAtLeastOneIsShow, updateXml);
	}

	public override void ChangeSelection(Object3DElement.ObjectParam param)
	{
		if (_virtualSelectedObject == null)
			CreateVirtualSelectedObject();
		base.ChangeSelection(param);
	}

	#region Hand input

	/// <summary>
	/// Replaces the mouse selection of the base class: the hand drives the selection.
	/// </summary>
	public override void Update()
	{
		AbstractVRController controller = VRManager.Instance.VrController;
		if (!AbstractControler.IsPreviewSandBoxVRMode || controller == null || IsSandboxToolActive())
		{
			StopHand();
			return;
		}

		GameObject hand = controller.GetControllerByHandType(_hand);
		if (hand == null)
			return;

		switch (_currentState)
		{
			case SelectionVRState.None:
				if (controller.GetControllerButtonState(AbstractVRController.ButtonTypes.IndexTrigger, AbstractVRController.ButtonPressTypes.Press, _hand))
				{
					_currentState = SelectionVRState.LaserSelection;
				}
				else if (controller.GetControllerButtonState(AbstractVRController.ButtonTypes.MediusTrigger, AbstractVRController.ButtonPressTypes.PressDown, _hand))
				{
					TakeSelectedObject(hand.transform);
				}
				break;

			case SelectionVRState.LaserSelection:
				UpdateLaser(hand.transform);
				if (!controller.GetControllerButtonState(AbstractVRController.ButtonTypes.IndexTrigger, AbstractVRController.ButtonPressTypes.Press, _hand))
				{
					OnLeftClickOnObject(_hoveredObject);
					StopHand();
				}
				break;

			case SelectionVRState.ObjectInHand:
				if (_objectInHand == null || controller.GetControllerButtonState(AbstractVRController.ButtonTypes.MediusTrigger, AbstractVRController.ButtonPressTypes.PressUp, _hand))
				{
					StopHand();
				}
				else
				{
					_objectInHand.transform.position = hand.transform.TransformPoint(_localPositionInHand);
					_objectInHand.transform.rotation = hand.transform.rotation * _localRotationInHand;
				}
				break;
		}
	}

	private static bool IsSandboxToolActive()
	{
		ControlerPreview controler = ControlerPreview.Instance;
		return controler != null && (controler.IsRulerModuleActive() || controler.IsExplodedViewModuleActive() || controler.IsCrossSectionModuleActive());
	}

	private void UpdateLaser(Transform hand)
	{
		if (_laser == null)
		{
			Material material = Resources.Load<Material>("Materials/Common/GUIOverlay");
			_laser = Utils.CreateLineRenderer(hand, material, "SelectionLaser", Color.cyan, LineAlignment.View);
		}
		_laser.gameObject.SetActive(true);

		Ray ray = new Ray(hand.position, hand.forward);
		int mask = ~LayerMask.GetMask("VREnvironment", "VRZonePoi", "VRTP");
		Vector3 end = ray.origin + ray.direction * LASER_LENGTH;
		_hoveredObject = null;
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, LASER_LENGTH, mask) && !hit.collider.gameObject.CompareTag("Edge"))
		{
			_hoveredObject = hit.collider.gameObject;
			end = hit.point;
		}
		_laser.SetPositions(new Vector3[] { ray.origin, end });
	}

	/// <summary>
	/// The first selected part is taken in the hand; its place is saved first, so the sandbox reset
	/// puts it back.
	/// </summary>
	private void TakeSelectedObject(Transform hand)
	{
		if (_selectionList.Count == 0 || _selectionList[0] == null || _selectionList[0].GetGameObject() == null)
			return;
		_objectInHand = _selectionList[0].GetGameObject();
		if (ControlerPreview.Instance != null)
			ControlerPreview.Instance.SaveAssemblyTransformForGameObjectChildren(_objectInHand);
		_localPositionInHand = hand.InverseTransformPoint(_objectInHand.transform.position);
		_localRotationInHand = Quaternion.Inverse(hand.rotation) * _objectInHand.transform.rotation;
		_currentState = SelectionVRState.ObjectInHand;
	}

	private void StopHand()
	{
		_currentState = SelectionVRState.None;
		_hoveredObject = null;
		_objectInHand = null;
		if (_laser != null)
			_laser.gameObject.SetActive(false);
	}

	#endregion

	#region Clicks

	/// <summary>
	/// The laser released on a part selects it alone; released in the void, it clears the
	/// selection of this hand.
	/// </summary>
	protected override void OnLeftClickOnObject(GameObject gameObject)
	{
		Object3DElement element = gameObject != null ? AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject) : null;
		Deselect();
		if (element != null)
			SetSelected(element);
		ReloadVirtualSelectedObject();
	}

	protected override void OnRightClickOnObject(GameObject gameObject)
	{
	}

	#endregion
}
