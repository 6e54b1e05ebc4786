/*
 * Measures distances in VR with a laser attached to the right-hand controller. StartNewRuler
 * creates the laser in ray mode with collision and a visible line, and Stop destroys it. Each
 * frame while the first or second point is being picked, Update aims the laser, records the hit as
 * an edge entity, shows a temporary cross and takes the point on trigger release. In the
 * ruler-placement phase, UpdateRulerShift offsets the ruler along the hand's pointing direction
 * until a trigger release calls EndRuler. Line width and cross size grow with distance from the
 * camera.
 */
using UnityEngine;

/// <summary>
///     Use to measure distance in a virtual environment application. Linked to RulerVR.prefab.
/// </summary>
public class RulerVRModule : RulerModule
{
    /// <summary>
    ///     Reference to customize white linerenderer Prefab.
    /// </summary>
    private LaserPointerMy3dPlayer _laserPointer;

    private Color _laserOn3DObjectColor = Color.green;
    private Color _laserOutColor = Color.red;

    /// <summary>
    ///     Call at the activation of the 3D Ruler mode. Create two instances : LineRender and CrossDotted.
    /// </summary>
    public override void StartNewRuler()
    {
        base.StartNewRuler();

        // Unity's overloaded null check treats a destroyed object as null, so a laser destroyed in
        // Stop is created again here on the next ruler.
        if (_laserPointer == null)
        {
            _laserPointer = (Instantiate(Resources.Load("Interface/Prefabs/VR/Laser"), VRManager.Instance.VrController.GetControllerRightHand().transform) as GameObject).
                GetComponent<LaserPointerMy3dPlayer>();
            _laserPointer.Init(AbstractVRController.HandType.PrimaryHand);

            _laserPointer.ChangeLaserMode(LaserPointerMode.Ray);
            _laserPointer.ChangeCollisionMode(TeleportCollisionMode.Collide);

            _laserPointer.ShowHideLineRenderer(true);
        }
    }

    public override void Stop()
    {
        base.Stop();
        if (_laserPointer != null)
            Destroy(_laserPointer.gameObject);
    }

    /// <summary>
    ///     This method is call every frame because of the update method int the AbstractController.
    /// </summary>
    protected override void Update()
    {
        if (_isSelectingFirstPoint || _isSelectingSecondPoint)
        {
            _laserPointer.UpdateLaserPointer();
            // Only hits on the "Default" layer count; any other layer, or no hit, turns the laser
            // red and removes the cross.
            if (_laserPointer.LastHitPoint.transform != null && _laserPointer.LastHitPoint.transform.gameObject.layer == LayerMask.NameToLayer("Default"))
            {
                var hit = _laserPointer.LastHitPoint;

                // When EdgeOnPositionOver returns false, the raw hit is stored as a Point entity,
                // with its normal rounded by Utils.RoundVector3 at 0.00001.
                if (!AbstractControler.AbstractInstance.EdgeOnPositionOver(_laserPointer.transform.position, hit.point, hit.collider.gameObject, true))
                    AbstractControler.AbstractInstance.SetEdgeEntityParameter(hit.collider.gameObject, hit.point, Utils.RoundVector3(hit.normal,0.00001f), EntityType.Point);

                _laserPointer.SetColor(_laserOn3DObjectColor);
                // PressUp means a point is taken when the index trigger is released, not when it
                // is pressed.
                var vrInput = VRManager.Instance.VrController.GetControllerButtonState(AbstractVRController.ButtonTypes.IndexTrigger,
                    AbstractVRController.ButtonPressTypes.PressUp, AbstractVRController.HandType.PrimaryHand);

                if (_isSelectingSecondPoint)
                    SetLineRendererBetweenPoints(hit.point);

                if (vrInput)
                {
                    // The else-if keeps a single release from setting both points in one frame.
                    if (_isSelectingFirstPoint)
                    {
                        SetFirstPoint(hit);
                        DestroyCrossDotted();
                    }
                    else if (_isSelectingSecondPoint)
                    {
                        SetSecondPoint(hit);
                        DestroyCrossDotted();
                    }
                }
                else
                {
                    // The cross uses the stored edge-entity position and orientation rather than
                    // the raw hit point.
                    CreateTemporyDynamicCrossDotted(hit.collider.gameObject, GetEdgeEntityParameter().position, GetEdgeEntityParameter().orientation);
                }
            }
            else
            {
                _laserPointer.SetColor(_laserOutColor);
                DestroyCrossDotted();
            }
        }
        else if (_isSettingRulerPoint)
        {
            _laserPointer.UpdateLaserPointer();
            _laserPointer.SetColor(_laserOn3DObjectColor);
            UpdateRulerShift();
            if (VRManager.Instance.VrController.GetControllerButtonState(AbstractVRController.ButtonTypes.IndexTrigger,
                AbstractVRController.ButtonPressTypes.PressUp, AbstractVRController.HandType.PrimaryHand))
            {
                EndRuler();
            }
        }
    }

    // Shift the idle position of the ruler into the dynamic position of the ruler
    protected override void UpdateRulerShift()
    {
        var hPosOriginGlobal = VRManager.Instance.VrController.GetPrimaryHand().transform.position;
        var handForward = VRManager.Instance.VrController.GetPrimaryHand().transform.TransformDirection(Vector3.forward);
        // Example: with the first point 2 units from the laser origin, currentPos lies 2 units
        // straight ahead of the primary hand.
        float dist = Vector3.Distance(_firstPointGlobalPosition, _laserPointer.transform.position);

        var currentPos = hPosOriginGlobal + dist * handForward;
        Vector3 projectPosition = Vector3.zero;

        if (_rulerType == RulerPreview.RulerType.BetweenPoints)
        {
            // For point-to-point rulers, currentPos is projected onto the line through the first
            // point along FixedBase up, or along FixedBase −right when
            // IsVerticalBiggerBetweenPoints is false; the shift is that projection minus the first
            // point.
            bool upDirection = Utils.IsVerticalBiggerBetweenPoints(_firstPointGlobalPosition, _secondPointGlobalPosition);
            Vector3 projectFirstPointPosition = GetProjectionPointOnCameraUpFromLaserPosition(_firstPointGlobalPosition, currentPos, upDirection);
            projectPosition = projectFirstPointPosition - _firstPointGlobalPosition;
        }
        else if (_rulerType == RulerPreview.RulerType.LineEdge)
        {
            // Edge rulers project onto the line along OrientationNormalWorld, anchored at the
            // midpoint for a straight edge and at the second point for a curve.
            Vector3 middlePoint = (_firstPointGlobalPosition + _secondPointGlobalPosition) / 2;
            projectPosition = GetProjectionPointOnOrientationFromLaserPosition(middlePoint, OrientationNormalWorld, currentPos) - middlePoint;
        }
        else if (_rulerType == RulerPreview.RulerType.CurveEdge)
        {
            Vector3 middlePoint = _secondPointGlobalPosition;
            projectPosition = GetProjectionPointOnOrientationFromLaserPosition(middlePoint, OrientationNormalWorld, currentPos) - middlePoint;
        }

        // If the ruler type matches none of the three cases, the shift passed here stays
        // Vector3.zero.
        SetShiftAndUpdatePositionsRuler(projectPosition);
    }

    private Vector3 GetProjectionPointOnCameraUpFromLaserPosition(Vector3 positionFirstPoint, Vector3 position, bool upDirection = true)
    {
        return Utils.ProjectPointOnSegment(position, positionFirstPoint, positionFirstPoint + (upDirection ?
                   VRManager.Instance.FixedBase.transform.up : -VRManager.Instance.FixedBase.transform.right));
    }

    private Vector3 GetProjectionPointOnOrientationFromLaserPosition(Vector3 positionFirstPoint, Vector3 orientation, Vector3 position)
    {
        return Utils.ProjectPointOnSegment(position, positionFirstPoint, positionFirstPoint + orientation);
    }

    protected override float GetSizeLineRenderer(Vector3 position)
    {
        // Example: a point 10 units from the camera gives a line width of 0.05.
        return Utils.GetDistanceFromCamera(position)/200f;
    }

    protected override float GetSizeCrossDotted()
    {
        // Example: an edge point 7.5 units from the camera gives a cross size of 0.1.
        return Utils.GetDistanceFromCamera(GetEdgeEntityParameter().position) / 75f;
    }
}
