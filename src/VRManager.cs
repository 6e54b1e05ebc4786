using System;
using System.Collections;
using UnityEngine;
using Valve.VR;

/// <summary>
/// The VR avatar: its rig (controller back end and head camera), the room it moves in, the floor
/// zone of the current point of interest, its scale relative to the model, and its moves
/// (teleport, elevator). Found in the scene or created on first use; ControlerPreview calls Init.
/// </summary>
public class VRManager : MonoBehaviour
{
	/// <summary> Height of the avatar at scale 1, in metres. </summary>
	private const float PLAYER_HEIGHT = 1.8f;
	/// <summary> Size the largest side of the model is given in VR, in metres. </summary>
	private const float MODEL_SIZE_IN_VR = 2f;
	/// <summary> Room side, in model sizes. </summary>
	private const float ENVIRONMENT_FACTOR = 4f;
	private const float FADE_DURATION = 0.15f;

	#region Singleton

	private static VRManager _instance;
	public static VRManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<VRManager>();
				if (_instance == null)
				{
					GameObject go = new GameObject("VRManager");
					_instance = go.AddComponent<VRManager>();
				}
			}
			return _instance;
		}
	}

	#endregion

	[SerializeField] private VREnvironment _environment;
	[SerializeField] private VRZonePoi _zonePoi;
	[SerializeField] private PrimaryHandInputVR _primaryHandInput;

	private AbstractVRController _vrController;
	private bool _isInit = false;
	private bool _isPrimaryHandInputInit = false;
	private bool _isAvatarOnPoiZone = false;
	private bool _forcedTeleportation = false;
	private float _elevatorReferenceY = 0f;

	#region Getters

	public bool IsInit => _isInit;
	public AbstractVRController VrController => _vrController;

	public HeadsetType CurrentHeadset
	{
		get { return _vrController != null ? _vrController.GetCurrentHeadsetType() : HeadsetType.Emulated; }
	}

	public GameObject Base => _vrController != null ? _vrController.Base : gameObject;
	public GameObject FixedBase => _vrController != null ? _vrController.FixedBase : gameObject;

	/// <summary> World height of the room floor. </summary>
	public float YFloorPosition => _environment != null ? _environment.FloorY : transform.position.y;

	/// <summary> World height of the avatar. </summary>
	public float PlayerSize => PLAYER_HEIGHT * transform.localScale.y;

	#endregion

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;
	}

	#region Init

	/// <summary>
	/// Builds the rig (a SteamVR or Oculus rig for the headset present, an emulated one otherwise, unless
	/// the scene already holds a controller), the room and the zone, and applies the stored VR
	/// options.
	/// </summary>
	public void Init(AbstractControler controler)
	{
		if (_vrController == null)
			_vrController = CreateController();
		_vrController.Init();

		InitHeadCamera();
		InitEnvironment();

		// The gaze pointer of the rig: the hand points at the interface through it.
		if (VRGazePointer.instance == null)
			new GameObject("VRGazePointer").AddComponent<VRGazePointer>();

		if (_primaryHandInput != null && VRGazePointer.instance != null)
		{
			_primaryHandInput.Init(_environment);
			_isPrimaryHandInputInit = true;
		}

		ApplyStoredOptions();

		_isInit = true;
	}

	private AbstractVRController CreateController()
	{
		AbstractVRController existing = FindObjectOfType<AbstractVRController>();
		if (existing != null)
			return existing;

		if (UnityEngine.XR.XRDevice.isPresent)
			return UnityEngine.XR.XRSettings.loadedDeviceName == "Oculus" ? CreateOculusRig() : CreateViveRig();

		GameObject rig = new GameObject("EmulatorRig");
		rig.transform.SetParent(transform, false);
		return rig.AddComponent<EmulatorController>();
	}

	/// <summary>
	/// SteamVR rig: the base first (the fixed base of the Vive back end), then the two tracked
	/// controllers with their model. The rig is activated once built, so the back end finds its
	/// controllers when it wakes.
	/// </summary>
	private AbstractVRController CreateViveRig()
	{
		GameObject rig = new GameObject("ViveRig");
		rig.SetActive(false);
		rig.transform.SetParent(transform, false);

		GameObject rigBase = new GameObject("Base");
		rigBase.transform.SetParent(rig.transform, false);

		CreateTrackedController(rigBase.transform, "Controller (left)", SteamVR_Input_Sources.LeftHand);
		CreateTrackedController(rigBase.transform, "Controller (right)", SteamVR_Input_Sources.RightHand);

		ViveController controller = rig.AddComponent<ViveController>();
		rig.SetActive(true);
		return controller;
	}

	/// <summary>
	/// Oculus rig: the avatar of the Oculus integration holds the two Touch controllers.
	/// </summary>
	private AbstractVRController CreateOculusRig()
	{
		GameObject rig = new GameObject("OculusRig");
		rig.transform.SetParent(transform, false);
		return rig.AddComponent<OculusController>();
	}

	private void CreateTrackedController(Transform parent, string name, SteamVR_Input_Sources source)
	{
		GameObject controller = new GameObject(name);
		controller.transform.SetParent(parent, false);
		SteamVR_Behaviour_Pose pose = controller.AddComponent<SteamVR_Behaviour_Pose>();
		pose.inputSource = source;

		GameObject model = new GameObject("Model");
		model.transform.SetParent(controller.transform, false);
		GameObject body = new GameObject("body");
		body.transform.SetParent(model.transform, false);
	}

	/// <summary>
	/// The head carries the main camera of the VR scene.
	/// </summary>
	private void InitHeadCamera()
	{
		GameObject head = _vrController.Head;
		if (head == null)
		{
			head = new GameObject("Head");
			head.transform.SetParent(_vrController.transform, false);
		}
		head.tag = "MainCamera";
		if (head.GetComponent<Camera>() == null)
			head.AddComponent<Camera>();
		head.transform.localPosition = new Vector3(0f, PLAYER_HEIGHT, 0f);
	}

	private void InitEnvironment()
	{
		if (_environment == null)
			return;
		// The floor is where the teleport laser lands.
		int layer = LayerMask.NameToLayer("VRTP");
		if (layer >= 0)
			_environment.gameObject.layer = layer;
		BoxCollider floor = _environment.GetComponent<BoxCollider>();
		if (floor == null)
			floor = _environment.gameObject.AddComponent<BoxCollider>();
		floor.size = new Vector3(1f, 0.001f, 1f);
		// The room and the zone stay where they are when the avatar moves; the zone is a target of the laser too.
		_environment.transform.SetParent(null, false);
		if (_zonePoi != null)
		{
			_zonePoi.gameObject.layer = LayerMask.NameToLayer("VRZonePoi");
			if (_zonePoi.GetComponent<BoxCollider>() == null)
				_zonePoi.gameObject.AddComponent<BoxCollider>();
			_zonePoi.transform.SetParent(null, false);
		}
		PlaceEnvironment();
	}

	/// <summary>
	/// The room is centred on the world origin, its floor at FloorY.
	/// </summary>
	private void PlaceEnvironment()
	{
		_environment.transform.position = new Vector3(0f, _environment.FloorY, 0f);
		_environment.transform.localScale = new Vector3(_environment.SizeX, 1f, _environment.SizeZ);
	}

	private void ApplyStoredOptions()
	{
		if (PlayerPrefs.HasKey("PrimaryHandVR"))
			OnChangePrimaryHand((AbstractVRController.ControllerHand)PlayerPrefs.GetInt("PrimaryHandVR"));
		if (PlayerPrefs.HasKey("ForceTeleportVR"))
			OnChangeForcedTeleportation(PlayerPrefs.GetInt("ForceTeleportVR") == 1);
		if (PlayerPrefs.HasKey("MoveModeVR"))
			OnChangeDisplacementMode((MoveMode)PlayerPrefs.GetInt("MoveModeVR"));
		if (PlayerPrefs.HasKey("LaserModeVR"))
			OnChangeRaycast((LaserPointerMode)PlayerPrefs.GetInt("LaserModeVR"));
		if (PlayerPrefs.HasKey("CollisionVR"))
			OnChangeCollision((TeleportCollisionMode)PlayerPrefs.GetInt("CollisionVR"));
	}

	/// <summary>
	/// Scales the avatar to the model (its largest side seen as MODEL_SIZE_IN_VR metres), sizes the
	/// room around the model, and puts the avatar on the floor under the 3D camera, facing the
	/// model.
	/// </summary>
	public void InitVRScaleAndPosition()
	{
		Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		ModelLimits limits = AbstractControler.AbstractInstance != null ? AbstractControler.AbstractInstance.GetCurrentModelLimits() : null;
		if (limits != null)
			bounds = limits.GetBoundsLimits();

		float modelSize = Mathf.Max(bounds.size.x, Mathf.Max(bounds.size.y, bounds.size.z));
		if (modelSize <= 0f)
			modelSize = 1f;
		float scale = modelSize / MODEL_SIZE_IN_VR;
		transform.localScale = Vector3.one * scale;

		if (_environment != null)
		{
			float halfExtent = Mathf.Max(Mathf.Max(Mathf.Abs(bounds.min.x), Mathf.Abs(bounds.max.x)), Mathf.Max(Mathf.Abs(bounds.min.z), Mathf.Abs(bounds.max.z)));
			// The room holds the place of the 3D camera too, where the avatar is put.
			Vector3 cameraPosition = CameraManager.Instance.GetCamPos();
			halfExtent = Mathf.Max(halfExtent, Mathf.Max(Mathf.Abs(cameraPosition.x), Mathf.Abs(cameraPosition.z)));
			float side = Mathf.Max(halfExtent * 2f, modelSize) * ENVIRONMENT_FACTOR;
			_environment.SizeX = side;
			_environment.SizeZ = side;
			_environment.FloorY = bounds.min.y;
			_environment.CeilingY = bounds.max.y + modelSize + PlayerSize;
			PlaceEnvironment();
		}

		Vector3 position = CameraManager.Instance.GetCamPos();
		position.y = YFloorPosition;
		transform.position = position;
		Vector3 toModel = bounds.center - position;
		toModel.y = 0f;
		if (toModel.sqrMagnitude > 0f)
			transform.rotation = Quaternion.LookRotation(toModel);
		_elevatorReferenceY = YFloorPosition;

		if (_zonePoi != null && _environment != null)
		{
			_zonePoi.InitZonePoi(transform.localScale, _environment.transform);
			_zonePoi.UpdatePositionWithCamera();
		}
	}

	#endregion

	#region Player state

	/// <summary>
	/// In a 3D scene the room and the zone show and the primary hand moves the avatar; in the menus
	/// and the loading screens they hide and the hand points at the interface.
	/// </summary>
	public void UpdateVRFromPlayer3DState()
	{
		bool is3D = AbstractControler.CurrentPlayerState == GlobalPlayerState.Scene3D;
		if (_environment != null)
			_environment.gameObject.SetActive(is3D);
		if (_zonePoi != null)
			_zonePoi.gameObject.SetActive(is3D && AbstractControler.IsPreviewMode);

		if (_isPrimaryHandInputInit)
		{
			if (is3D)
				_primaryHandInput.SwitchToLaserTeleporterState();
			else
				_primaryHandInput.SwitchToPointerUIState();
		}
	}

	/// <summary>
	/// The zone follows the 3D camera of the point of interest. In a slideshow (a recording too)
	/// nobody steps onto it: the avatar is put on it and the step plays.
	/// </summary>
	public void UpdatePoiZonePosition()
	{
		if (_zonePoi != null)
			_zonePoi.UpdatePositionWithCamera();
		_isAvatarOnPoiZone = false;
		if (ModelPreview.Instance.IsSlideshowing())
		{
			SetAvatarPositionOnPoiZone(true);
			ModelPreview.Instance.PlayAnimationIfNotAllreadyPlayed();
		}
	}

	/// <summary>
	/// Puts the avatar on the zone of the point of interest (true), or only notes that it left it
	/// (false, when the point of interest changes).
	/// </summary>
	public void SetAvatarPositionOnPoiZone(bool onZone)
	{
		_isAvatarOnPoiZone = onZone;
		if (onZone && _zonePoi != null)
		{
			Vector3 position = _zonePoi.transform.position;
			position.y = YFloorPosition;
			transform.position = position;
			_zonePoi.UpdateWhenTeleport(true);
		}
	}

	public void ResetFloorAndCeilingTransparency()
	{
		if (_environment == null)
			return;
		foreach (Renderer renderer in _environment.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in renderer.materials)
			{
				Color color = material.color;
				color.a = 1f;
				material.color = color;
			}
		}
	}

	#endregion

	#region Moves

	/// <summary>
	/// Fades the view out, runs the action, fades back in, then runs afterFade.
	/// </summary>
	public void FadeAndDoAction(Action action, Action afterFade = null)
	{
		StartCoroutine(FadeAndDoActionCoroutine(action, afterFade));
	}

	private IEnumerator FadeAndDoActionCoroutine(Action action, Action afterFade)
	{
		SpriteRenderer fade = _vrController != null ? _vrController.FadeSpriteRenderer : null;
		yield return Fade(fade, 0f, 1f);
		if (action != null)
			action();
		yield return Fade(fade, 1f, 0f);
		if (afterFade != null)
			afterFade();
	}

	private IEnumerator Fade(SpriteRenderer fade, float from, float to)
	{
		float time = 0f;
		while (time < FADE_DURATION)
		{
			time += Time.deltaTime;
			SetFadeAlpha(fade, Mathf.Lerp(from, to, Mathf.Clamp01(time / FADE_DURATION)));
			yield return null;
		}
		SetFadeAlpha(fade, to);
	}

	private static void SetFadeAlpha(SpriteRenderer fade, float alpha)
	{
		if (fade == null)
			return;
		Color color = fade.color;
		color.a = alpha;
		fade.color = color;
	}

	/// <summary>
	/// Moves the avatar to the position (kept on the floor) with the yaw of the arrow.
	/// </summary>
	public void Teleport(Vector3 position, Vector3 eulerAngles, bool isZonePoi)
	{
		position.y = YFloorPosition;
		transform.position = position;
		transform.rotation = Quaternion.Euler(0f, eulerAngles.y, 0f);
		_elevatorReferenceY = YFloorPosition;
		_isAvatarOnPoiZone = isZonePoi;
		if (_zonePoi != null)
			_zonePoi.UpdateWhenTeleport(isZonePoi);
	}

	/// <summary>
	/// Elevator by speed: the avatar and its floor go up (or down) by velocity avatar heights per
	/// second, inside the room.
	/// </summary>
	public void MoveAvatarAndEnvironmnentWithVelocityPosition(float velocity)
	{
		float delta = velocity * PlayerSize * Time.fixedDeltaTime;
		SetAvatarAndFloorHeight(YFloorPosition + delta);
	}

	/// <summary>
	/// Elevator by position: the avatar and its floor stand ratio avatar heights above (or below)
	/// the height they had when the avatar last landed.
	/// </summary>
	public void MoveAvatarAndEnvironmnentWithPlayerSize(float ratio)
	{
		SetAvatarAndFloorHeight(_elevatorReferenceY + ratio * PlayerSize);
	}

	private void SetAvatarAndFloorHeight(float y)
	{
		if (_environment != null)
		{
			y = Mathf.Min(y, _environment.CeilingY - PlayerSize);
			_environment.FloorY = y;
			PlaceEnvironment();
		}
		Vector3 position = transform.position;
		position.y = y;
		transform.position = position;
		if (_zonePoi != null)
			_zonePoi.UpdateYPosition();
	}

	public Vector2 GetAxis(AbstractVRController.HandType hand)
	{
		return _vrController != null ? _vrController.GetAxis(hand) : Vector2.zero;
	}

	#endregion

	#region Hands

	public bool HasPrimaryHandLaserSelectionActive()
	{
		return GetSelectionState(AbstractVRController.HandType.PrimaryHand) == ComponentSelectionPreviewVRModule.SelectionVRState.LaserSelection;
	}

	public bool HasPrimaryHandObjectInHandActive()
	{
		return GetSelectionState(AbstractVRController.HandType.PrimaryHand) == ComponentSelectionPreviewVRModule.SelectionVRState.ObjectInHand;
	}

	public bool HasSecondaryHandLaserSelectionActive()
	{
		return GetSelectionState(AbstractVRController.HandType.SecondaryHand) == ComponentSelectionPreviewVRModule.SelectionVRState.LaserSelection;
	}

	public bool HasSecondaryHandObjectInHandActive()
	{
		return GetSelectionState(AbstractVRController.HandType.SecondaryHand) == ComponentSelectionPreviewVRModule.SelectionVRState.ObjectInHand;
	}

	/// <summary>
	/// Hands select parts only in the sandbox.
	/// </summary>
	private ComponentSelectionPreviewVRModule.SelectionVRState GetSelectionState(AbstractVRController.HandType hand)
	{
		if (!AbstractControler.IsPreviewSandBoxVRMode || AbstractControler.AbstractInstance == null)
			return ComponentSelectionPreviewVRModule.SelectionVRState.None;
		return AbstractControler.AbstractInstance.GetSelectionVRStateForHand(hand);
	}

	#endregion

	#region Options

	public void OnChangeDisplacementMode(MoveMode mode)
	{
		if (_forcedTeleportation)
			mode = MoveMode.Teleport;
		if (_isPrimaryHandInputInit)
			_primaryHandInput.ChangeMoveMode(mode);
	}

	public void OnChangePrimaryHand(AbstractVRController.ControllerHand hand)
	{
		if (_vrController != null)
			_vrController.ChangePrimaryHand(hand);
		if (_isPrimaryHandInputInit)
			_primaryHandInput.ChangeHandPointer();
	}

	/// <summary>
	/// Forced teleportation keeps the avatar on teleport moves only.
	/// </summary>
	public void OnChangeForcedTeleportation(bool forced)
	{
		_forcedTeleportation = forced;
		if (forced && _isPrimaryHandInputInit)
			_primaryHandInput.ChangeMoveMode(MoveMode.Teleport);
	}

	public void OnChangeRaycast(LaserPointerMode mode)
	{
		if (_isPrimaryHandInputInit)
			_primaryHandInput.ChangeRayCastMode(mode);
	}

	public void OnChangeCollision(TeleportCollisionMode mode)
	{
		if (_isPrimaryHandInputInit)
			_primaryHandInput.ChangeCollideWithModelOnTeleport(mode);
	}

	#endregion
}
