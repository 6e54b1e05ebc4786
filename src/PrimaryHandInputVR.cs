/*
 * Drives the primary VR hand: in the UI pointer state it shows the gaze pointer, in the mover
 * state it teleports, walks or flies the rig, and in the 3D elevator state it raises or lowers the
 * rig from the hand's tilt. Init must run first, because it copies the serialized defaults into
 * the current modes, creates the laser, arrow and pointer, and then enters the start state. In
 * teleport mode, Update turns the trigger and thumbstick into flags. FixedUpdate casts the laser,
 * places the arrow and records _lastImpactPos. A trigger release with a recorded target fades and
 * teleports. Walk and fly moves shift VRManager's transform and clamp the result inside the
 * environment bounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;

public class PrimaryHandInputVR : MonoBehaviour
{
    /// <summary>
    /// The serialized defaults are copied into the _current fields only inside Init, so editing
    /// them after Init has no effect.
    /// </summary>
    [SerializeField]
    HandState _startHandState = HandState.None;
    [SerializeField]
	MoveMode _defaultMoveMode;
    [SerializeField]
	TeleportCollisionMode _defaultCollisionModelMode = TeleportCollisionMode.Through;
    [SerializeField]
	LaserPointerMode _defaultPointerMode;
    [SerializeField]
	TeleportOrientationMode _defaultTeleportOrientationMode;
    [SerializeField]
	ElevatorControlMode _defaultElevatorMode = ElevatorControlMode.PositionWithAngle;
	/// <summary>
	/// Out color means no usable target or an environment-shell hit; machine color means a
	/// Through-mode target with Default geometry above it; POI color means a VRZonePoi hit.
	/// </summary>
	[SerializeField]
	Color _laserOutColor = Color.red;
	[SerializeField]
	Color _laserInMachineColor = new Color(1f, .5f, 0f);
	[SerializeField]
	Color _laserNormalTPColor = Color.blue;
    [SerializeField]
    Color _laserInPoiZoneColor = Color.yellow;
	[SerializeField]
    GameObject _arrowPrefab;
	[SerializeField]
    float _flyThroughVelocityFactor = 1f;
    /// <summary>
    /// Holds the per-renderer arrow materials gathered in InitArrow, so that ChangeColor tints the
    /// arrow together with the laser.
    /// </summary>
    List<Material> _arrowMaterials;
	bool _forwardInit;
	/// <summary>
	/// The walkthrough heading is captured while the stick is idle and stays frozen while the stick
	/// is deflected.
	/// </summary>
	Vector3 _walkThroughVectorForward = Vector3.zero;
    [SerializeField]
    float _walkThroughVelocityFactor = 1f;
    [SerializeField]
    float _walkThroughRotationVelocityFactor = 1f;

    [SerializeField]
    float _elevatorVelocityFactor = .35f;
    [SerializeField]
    float _maxAngleElevate = 90f;
    /// <summary>
    /// Maps the clamped pitch angle in degrees to a speed, and is used only in VelocityWithAngle
    /// mode.
    /// </summary>
    [SerializeField]
    AnimationCurve _velocityAngleCurve = new AnimationCurve();
	HandState _currentHandState = HandState.None;
	MoveMode _currentMoveMode;
	TeleportCollisionMode _currentCollisionModelMode = TeleportCollisionMode.Through;
    ElevatorControlMode _currentControlElevatorMode;
	LaserPointerMy3dPlayer _laserPointer;
	TeleportOrientationMode _currentTPOrientationMode;
	/// <summary>
	/// The teleport raycast runs only while this is true. A trigger press sets it true, and
	/// ResetTeleport or SwitchStateToNone set it false.
	/// </summary>
	bool _visible = true;
	bool _isIndexPressed;
    /// <summary>
    /// Vector3.zero means there is no valid teleport target; any other value is where a trigger
    /// release teleports to.
    /// </summary>
    Vector3 _lastImpactPos = Vector2.zero;
    Vector2 _lastThumbStickPos = Vector2.zero;
	bool _isZonePoi;
	/// <summary>
	/// While true, the thumbstick stops updating _lastThumbStickPos, which freezes the
	/// joystick-driven arrow yaw.
	/// </summary>
	bool _waitReleaseTP;
	GameObject _arrow;
	TeleporterUpShadow _shadow;
    public TeleportCollisionMode CurrentCollisionModelMode
	{
		get
		{
            return _currentCollisionModelMode;
		}
	}

	/// <summary>
	/// Holds the hand's local rotation when Mover or Elevator3D is entered. FixedUpdate measures
	/// the roll (z) and pitch (x) changes from it.
	/// </summary>
	Quaternion _startRotation;
    VREnvironment _environment;

	/// <summary>
	/// The order matters: SwitchToCurrentState goes through ResetTeleport, which uses _laserPointer
	/// and _arrow, and InitPointer calls ChangeRayCastMode on the laser, so both must exist before
	/// these calls.
	/// </summary>
	public void Init(VREnvironment environment)
	{
        _environment = environment;
        _currentHandState = _startHandState;
        _currentMoveMode = _defaultMoveMode;
        _currentControlElevatorMode = _defaultElevatorMode;
		_currentTPOrientationMode = _defaultTeleportOrientationMode;
		_currentCollisionModelMode = _defaultCollisionModelMode;
		InitLaser();
		InitArrow();
        InitPointer();
		SwitchToCurrentState();
    }

    void Update()
    {
		if (VRManager.Instance.VrController)
        {
			// Input is handled only in preview mode, or in sandbox VR preview while no ruler,
			// exploded view, laser selection or held object is active.
			if (AbstractControler.IsPreviewMode || 
				(AbstractControler.IsPreviewSandBoxVRMode && 
				(!ControlerPreview.Instance.IsRulerModuleActive() &&
				 !ControlerPreview.Instance.IsExplodedViewModuleActive() &&
				 !VRManager.Instance.HasPrimaryHandLaserSelectionActive() &&
				 !VRManager.Instance.HasPrimaryHandObjectInHandActive()))) {
				if (_currentHandState == HandState.Mover && 
				   _currentMoveMode == MoveMode.Teleport ) {
					UpdateLaserStatus ();
				}
			}
        }
    }

	void FixedUpdate()
    {
		// Only Mover uses the preview gating; Elevator3D runs whenever it is the current state.
		if (_currentHandState == HandState.Mover)
		{
			if (AbstractControler.IsPreviewMode ||
			   (AbstractControler.IsPreviewSandBoxVRMode &&
				   (!ControlerPreview.Instance.IsRulerModuleActive() &&
				   !ControlerPreview.Instance.IsExplodedViewModuleActive() &&
				   !VRManager.Instance.HasPrimaryHandLaserSelectionActive() &&
				   !VRManager.Instance.HasPrimaryHandObjectInHandActive()))) {
				switch (_currentMoveMode) {
				case MoveMode.Teleport:
					if (!_visible)
						return;

                    Quaternion localRotation = VRManager.Instance.VrController.GetPrimaryHand().transform.localRotation;
                    // DeltaAngle returns the signed shortest difference, e.g. a start roll of 350
                    // and a current roll of 20 give 30.
                    RaycastLaser(Mathf.DeltaAngle(_startRotation.eulerAngles.z, localRotation.eulerAngles.z));
					break;
                case MoveMode.Walkthrough:
					MoveWalkThrough();
					break;
                case MoveMode.Flythrough:
					MoveFlyThrough();
					break;
				}
			}
		}
		else if (_currentHandState == HandState.Elevator3D)
        {
			Quaternion localRotation = VRManager.Instance.VrController.GetPrimaryHand().transform.localRotation;
            // A pitch change from 10 to 340 gives -30, which is passed to Elevate.
            Elevate(Mathf.DeltaAngle(_startRotation.eulerAngles.x, localRotation.eulerAngles.x));
        }
    }

    void SwitchToCurrentState()
    {
        // The target is saved first because SwitchStateToNone overwrites _currentHandState with
        // None.
        HandState targetState = _currentHandState;
        SwitchStateToNone();
        switch ( targetState )
		{
			case HandState.PointerUI:
				SwitchToPointerUIState();
				break;
			case HandState.Mover:
				SwitchToLaserTeleporterState();
				break;
            case HandState.Elevator3D:
                SwitchToElevatorMode();
                break;
			case HandState.None:
				SwitchStateToNone();
				break;
		}
	}

    public void SwitchToLaserTeleporterState()
	{		
		SwitchStateToNone();
        // The hand's pose now becomes the zero reference for the gyroscope orientation. _visible
        // stays false until the trigger is pressed.
        _startRotation = VRManager.Instance.VrController.GetPrimaryHand().transform.localRotation;
		_currentHandState = HandState.Mover;
	}

	public void SwitchToPointerUIState()
	{
		SwitchStateToNone();
		VRGazePointer.instance.RequestShow();
		_currentHandState = HandState.PointerUI;
		_visible = true;
    }

    public void SwitchToElevatorMode()
    {
        SwitchStateToNone();
        _visible = true;
		_startRotation = VRManager.Instance.VrController.GetPrimaryHand().transform.localRotation;
        _currentHandState = HandState.Elevator3D;

    }

    /// <summary>
    /// Every Switch method calls this first, so the pointer is hidden and any pending teleport
    /// selection is cleared before the new state starts.
    /// </summary>
    public void SwitchStateToNone()
	{
		VRGazePointer.instance.RequestHide();
        _currentHandState = HandState.None;
        ResetTeleport();
        _visible = false;
	}
		
    public void ChangeMoveMode(MoveMode mode)
    {
        _currentMoveMode = mode;
    }

    /// <summary>
    /// Keeps x and z within 90% of the half-sizes, and y between the floor and the ceiling minus
    /// 1.8 times the rig's Y scale. For example, SizeX 20 gives x in [-9, 9], and CeilingY 5 with
    /// scale 1 gives a y max of 3.2.
    /// </summary>
    Vector3 ClampPositionInsideEnvironment(Vector3 position)
    {
        position.x = Mathf.Clamp(position.x, -_environment.SizeX / 2 * .9f, _environment.SizeX / 2 * .9f);
        position.y = Mathf.Clamp(position.y, _environment.FloorY, _environment.CeilingY - 1.8f * VRManager.Instance.transform.localScale.y);
        position.z = Mathf.Clamp(position.z, -_environment.SizeZ / 2 * .9f, _environment.SizeZ / 2 * .9f);
        return position;
	}

	public void ChangeRayCastMode(LaserPointerMode mode)
    {
        _laserPointer.ChangeLaserMode(mode);
    }

    public void ChangeTeleportOrientationMode(TeleportOrientationMode newMode)
    {
        _currentTPOrientationMode = newMode;
    }

    public void ChangeCollideWithModelOnTeleport(TeleportCollisionMode mode )
    {
        _currentCollisionModelMode = mode;
        ChangeColor(_laserNormalTPColor);
        _laserPointer.ChangeCollisionMode(mode);
        // The arrow's shadow is active only in Through mode.
        _shadow.ActiveShadow(_currentCollisionModelMode == TeleportCollisionMode.Through);
    }

    void ChangeColor(Color color)
    {
        _laserPointer.SetColor(color);
        foreach (Material mat in _arrowMaterials)
        {
            mat.color = color;
        }
    }

    void InitLaser()
	{
        // The laser is parented under the right controller object.
        GameObject laserPrefab = Instantiate(Resources.Load("Interface/Prefabs/VR/Laser"), VRManager.Instance.VrController.GetControllerRightHand().transform) as GameObject;
        _laserPointer = laserPrefab.GetComponent<LaserPointerMy3dPlayer>();
        _laserPointer.Init(AbstractVRController.HandType.PrimaryHand);
        _laserPointer.ChangeCollisionMode(_defaultCollisionModelMode);
	}

	/// <summary>
	/// The pressed state is read as held (Press) and as released this frame (PressUp). Showing the
	/// gaze pointer cancels any teleport in progress.
	/// </summary>
	void UpdateLaserStatus()
	{
        Vector2 axis = VRManager.Instance.VrController.GetAxis(AbstractVRController.HandType.PrimaryHand);
        bool inPress = VRManager.Instance.VrController.GetControllerButtonState(AbstractVRController.ButtonTypes.IndexTrigger, AbstractVRController.ButtonPressTypes.Press, AbstractVRController.HandType.PrimaryHand);
        bool overPress = VRManager.Instance.VrController.GetControllerButtonState(AbstractVRController.ButtonTypes.IndexTrigger, AbstractVRController.ButtonPressTypes.PressUp, AbstractVRController.HandType.PrimaryHand);

        if (VRGazePointer.instance.IsShown)
		{
			ResetTeleport();
			return;
		}

        // Both release branches require _isIndexPressed, so a release without an earlier press in
        // this mode does nothing.
        if (_isIndexPressed && overPress && _lastImpactPos == Vector3.zero)
        {
            _waitReleaseTP = false;
            ResetTeleport();
        }

        if (_isIndexPressed && overPress && _lastImpactPos != Vector3.zero)
        {
			Action action = null;
			if (_isZonePoi)
				action = ModelPreview.Instance.PlayAnimationIfNotAllreadyPlayed;

            VRManager.Instance.FadeAndDoAction(() =>
            {
                // The lambda reads _lastImpactPos and the arrow's angles when it runs, not when it
                // is created.
                VRManager.Instance.Teleport(_lastImpactPos, _arrow.transform.eulerAngles, _isZonePoi);
                ResetTeleport();
            }, action);
        }
        if (inPress)
        {
            if (!_isIndexPressed)
            {
                // On the first frame of a press, the line is shown, raycasting is enabled and the
                // stick is zeroed, so earlier stick input does not turn the arrow.
                _laserPointer.ShowHideLineRenderer(true);
                _lastThumbStickPos = Vector2.zero;
                _isIndexPressed = true;
                _visible = true;
            }
            if (!_waitReleaseTP)
            {
                _lastThumbStickPos = axis;
            }
        }
    }

    /// <summary>
    /// angleGyro is the signed roll change since the state was entered. The hit's layer decides the
    /// target: an environment shell is rejected, a POI zone is snapped to, and a teleport floor is
    /// accepted.
    /// </summary>
    void RaycastLaser(float angleGyro)
    {
        _laserPointer.UpdateLaserPointer();
		if (_laserPointer.PointHitTpZone)
        {
			float arrowRotationValue = 0;
			var hit = _laserPointer.LastHitPoint;
			_lastImpactPos = hit.point;
			_arrow.SetActive(true);
			_arrow.transform.position = _lastImpactPos;
			if (_laserPointer.LastHitPoint.transform.gameObject.layer == LayerMask.NameToLayer("VREnvironment"))
			{
				ChangeColor(_laserOutColor);
				// Assigning Vector2.zero converts to Vector3.zero, the no-target value. The
				// arrow's yaw is still written below with 0.
				_lastImpactPos = Vector2.zero;
				_arrow.SetActive(false);
			}
			else if(_laserPointer.LastHitPoint.transform.gameObject.layer == LayerMask.NameToLayer("VRZonePoi"))
			{
				arrowRotationValue = hit.transform.rotation.eulerAngles.y;
				// A POI target snaps to the zone's own position and takes the zone's yaw.
				_lastImpactPos = hit.transform.position;
				_arrow.transform.position = _lastImpactPos;
				_isZonePoi = true;
				ChangeColor(_laserInPoiZoneColor);
			}
			else if (_laserPointer.LastHitPoint.transform.gameObject.layer == LayerMask.NameToLayer("VRTP")
					 || (_currentCollisionModelMode == TeleportCollisionMode.Through && _laserPointer.LastHitPoint.transform.gameObject.layer == LayerMask.NameToLayer("Default")))
			{
				_isZonePoi = false;
				arrowRotationValue = VRManager.Instance.Base.transform.eulerAngles.y;

				// Gyroscope subtracts the doubled roll while Both adds it. For example, a base yaw
				// of 90 with a roll of 30 gives 30 in Gyroscope mode and 150 in Both mode, before
				// the stick is added.
				switch (_currentTPOrientationMode)
				{
					case TeleportOrientationMode.Gyroscope:
                        arrowRotationValue -= GetGyroForwardClampedAngle(angleGyro);
						break;
					case TeleportOrientationMode.Joystick:
                        arrowRotationValue += Utils.Angle(Vector2.up, _lastThumbStickPos);
						break;
					case TeleportOrientationMode.Both:
                        arrowRotationValue += GetGyroForwardClampedAngle(angleGyro);
                        arrowRotationValue += Utils.Angle(Vector2.up, _lastThumbStickPos);
						break;
				}

                int layerMask = LayerMask.GetMask("Default");
				RaycastHit hitAbove;
				// Default geometry straight above the hit point shows the target is inside a
				// model. With other collision modes the color stays as set earlier.
				if (Physics.Raycast(hit.point, Vector3.up, out hitAbove, 1000000f, layerMask))
				{
					if (_currentCollisionModelMode == TeleportCollisionMode.Through)
					{
						ChangeColor(_laserInMachineColor);
					}
				}
				else
				{
					ChangeColor(_laserNormalTPColor);
				}
			}
            // The arrow is a child of this transform (see InitArrow), so the yaw is applied in
            // local space.
            _arrow.transform.localEulerAngles = new Vector3(0, arrowRotationValue, 0);
			return;
        }
        ChangeColor(_laserOutColor);
		_lastImpactPos = Vector2.zero;
		_arrow.SetActive(false);
    }

    /// <summary>
    /// The angle is clamped to ±90 and doubled, giving ±180. For example, 60 gives 120 and 120
    /// gives 180.
    /// </summary>
    float GetGyroForwardClampedAngle(float angle)
    {
        return Mathf.Clamp(angle, -90, 90) * 2;
    }

    void ResetTeleport()
    {
        _isZonePoi = false;
        _waitReleaseTP = false;
        _isIndexPressed = false;
        _lastThumbStickPos = Vector2.zero;
        _laserPointer.ShowHideLineRenderer(false);
        _lastImpactPos = Vector3.zero;
		_arrow.SetActive(false);
        _visible = false;

    }

	/// <summary>
	/// While the stick is deflected, y moves along the captured flat heading and x yaws the rig
	/// about its up axis. Clearing _forwardInit makes the next idle step recapture the heading from
	/// the base's forward with y zeroed, which is not renormalized.
	/// </summary>
	void MoveWalkThrough()
    {
        Vector2 axis = VRManager.Instance.VrController.GetAxis(AbstractVRController.HandType.PrimaryHand);
		// With no heading captured yet, for example on a stick push before any idle step, nothing
		// moves.
		if (axis.sqrMagnitude != 0f && _walkThroughVectorForward != Vector3.zero)
		{
            // The step is the rig's Y scale times the factor times the fixed timestep times the
            // current POI's manual translate z speed.
            float speedFactor = VRManager.Instance.transform.localScale.y * _walkThroughVelocityFactor * Time.fixedDeltaTime * ModelPreview.Instance.Scene.CurrentPOI.m_sceneCameraModel.Speeds.m_manualTranslate.z;
		    VRManager.Instance.transform.position = ClampPositionInsideEnvironment(VRManager.Instance.transform.position + _walkThroughVectorForward * speedFactor * axis.y);
			VRManager.Instance.transform.Rotate(VRManager.Instance.transform.up * _walkThroughRotationVelocityFactor * Time.fixedDeltaTime * axis.x);
			_forwardInit = false;
			return;
        }

		if (!_forwardInit) {
			_forwardInit = true;
			_walkThroughVectorForward = VRManager.Instance.VrController.Base.transform.forward;
			_walkThroughVectorForward = new Vector3 (_walkThroughVectorForward.x, 0, _walkThroughVectorForward.z);
		}
    }

	/// <summary>
	/// The head's forward and right are not flattened, so looking up or down changes height, which
	/// ClampPositionInsideEnvironment then bounds.
	/// </summary>
	void MoveFlyThrough()
    {
        Vector2 axis = VRManager.Instance.VrController.GetAxis(AbstractVRController.HandType.PrimaryHand);
        if (axis.sqrMagnitude != 0)
        {
            Vector3 forward = VRManager.Instance.VrController.Head.transform.forward;
            Vector3 right = VRManager.Instance.VrController.Head.transform.right;
            float speedFactor = VRManager.Instance.transform.localScale.y * _flyThroughVelocityFactor * Time.fixedDeltaTime * ModelPreview.Instance.Scene.CurrentPOI.m_sceneCameraModel.Speeds.m_manualTranslate.z;
            VRManager.Instance.transform.position = ClampPositionInsideEnvironment(VRManager.Instance.transform.position + forward * speedFactor * axis.y + right * speedFactor * axis.x);
            return;
        }
    }

	/// <summary>
	/// Renderer.material returns a per-renderer instance, so tinting these materials does not alter
	/// the shared asset.
	/// </summary>
	void InitArrow()
    {
		_arrow = Instantiate(_arrowPrefab);
        _shadow = _arrow.GetComponent<TeleporterUpShadow>();
        _shadow.ActiveShadow(_currentCollisionModelMode == TeleportCollisionMode.Through);
		_arrow.transform.parent = transform;
		MeshRenderer[] arrowMeshes = _arrow.GetComponentsInChildren<MeshRenderer>();
		_arrowMaterials = new List<Material>();
		foreach (MeshRenderer mesh in arrowMeshes)
		{
			_arrowMaterials.Add(mesh.material);
		}
        _arrow.SetActive(false);
    }
    
    void InitPointer()
    {
        // The gaze pointer is moved under this object and aimed from the primary hand, and a
        // VRInputModule added to the object named EventSystem casts UI rays from that hand too.
        VRGazePointer.instance.gameObject.transform.parent = transform;

        VRGazePointer.instance.rayTransform = VRManager.Instance.VrController.GetPrimaryHand().transform;
        VRGazePointer.instance.RequestHide();


        GameObject.Find("EventSystem").AddComponent<VRInputModule>().rayTransform = VRManager.Instance.VrController.GetPrimaryHand().transform;

        ChangeRayCastMode(_defaultPointerMode);
    }

    /// <summary>
    /// Re-aims the gaze pointer, the input module and every VRRaycaster at whichever hand is now
    /// primary.
    /// </summary>
    public void ChangeHandPointer()
    {
		VRGazePointer.instance.rayTransform = VRManager.Instance.VrController.GetPrimaryHand().transform;
		GameObject.Find("EventSystem").GetComponent<VRInputModule>().rayTransform = VRManager.Instance.VrController.GetPrimaryHand().transform;
		var raycasters = GameObject.FindObjectsOfType<VRRaycaster>();
		foreach (var raycaster in raycasters )
		{
			raycaster.pointer = VRManager.Instance.VrController.GetPrimaryHand();
		}
    }

    public void ChangeElevatorControlMode(ElevatorControlMode mode)
    {
        _currentControlElevatorMode = mode;
    }

    void Elevate(float angle)
    {
        switch (_currentControlElevatorMode)
        {
            case ElevatorControlMode.VelocityWithAngle:
                // Clamping to ±_maxAngleElevate (90 by default) bounds the curve input.
                angle = Mathf.Clamp(angle, -_maxAngleElevate, _maxAngleElevate);
                float curveValue = _velocityAngleCurve.Evaluate(angle) * _elevatorVelocityFactor;
                VRManager.Instance.MoveAvatarAndEnvironmnentWithVelocityPosition(curveValue);
                break;

            case ElevatorControlMode.PositionWithAngle:
                // The ratio is not clamped, e.g. 45/90 gives 0.5 and 135/90 gives 1.5.
                VRManager.Instance.MoveAvatarAndEnvironmnentWithPlayerSize(angle / _maxAngleElevate);
                break;
        }
    }

}
