/*
 * Drives an interactive measuring tool that turns mouse clicks on scene meshes into RulerPreview
 * objects. Update runs a three-phase state machine (first point, second point, offset drag),
 * raycasting from the cursor each frame and committing a phase on left-button release.
 * SetFirstPoint reads the edge entity under the cursor and picks the ruler type. A point or face
 * waits for a second point, a radius or diameter ends at once, and a line, curve or angle creates
 * the ruler immediately. SelectPointNumber sets a phase flag and reports the phase number to one
 * subscribed callback. Points are stored in each linked object's local space; the last entry of
 * _rulers is the ruler under construction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Linq;

public class RulerModule : AbstractLineSelectionModule
{
    #region Fields
    // Ruler Selection
    protected bool _isSelectingFirstPoint = false;
    protected bool _isSelectingSecondPoint = false;
    protected bool _isSettingRulerPoint = false;
    /// <summary>
    /// Set while a circle edge is hovered, so that the circle's center (kept in the next field, in
    /// world space) is used as the point instead of the raw hit point.
    /// </summary>
    private bool _isCenterInBetweenPoints = false;
    private Vector3 _isCenterInBetweenPointsTempVector = Vector3.zero;
    
    /// <summary>
    /// Created on the first AddNewRulerAndSetBasePositions and destroyed by DeleteAllRulers; once
    /// Unity reports the destroyed object as null, the next add creates a new one.
    /// </summary>
    private Transform _rulersContainer;
    /// <summary>
    /// Set from outside through SetToolMode; it decides which hovered edges can be clicked and
    /// which ruler type a click produces.
    /// </summary>
    protected RulerToolMode _currentToolMode = RulerToolMode.Default;
    /// <summary>
    /// Only has an effect when the tool mode is BetweenPoints, where it selects BetweenPoints3Axis.
    /// </summary>
    private bool _3AxisOptionEnable = false;
    protected RulerPreview.RulerType _rulerType = RulerPreview.RulerType.BetweenPoints;
    /// <summary>
    /// Each end of the ruler keeps the object it was picked on plus its position in that object's
    /// local space and in world space. RulerPreview and the animation receive the local values; the
    /// offset drag works from the world values.
    /// </summary>
    protected GameObject _firstGameObjectLinked = null;
    protected Vector3 _firstPointLocalPosition = Vector3.zero;
    protected Vector3 _firstPointGlobalPosition = Vector3.zero;
    protected GameObject _secondGameObjectLinked = null;
    protected Vector3 _secondPointLocalPosition = Vector3.zero;
    protected Vector3 _secondPointGlobalPosition = Vector3.zero;
    /// <summary>
    /// Holds the last value passed to the newest ruler: a world-space offset for dragged rulers,
    /// but the local snapped circle point for angle rulers.
    /// </summary>
    protected Vector3 _shiftGlobalPosition = Vector3.zero;
    /// <summary>
    /// Null for point-to-point rulers. It holds the circle's local normal for circle and angle
    /// rulers, and the local drag direction perpendicular to the segment for line and curve rulers.
    /// </summary>
    protected Vector3? _orientationNormalLocal = null;
    /// <summary>
    /// The edge rulers' drag direction, kept in the first object's space, turned into world space.
    /// </summary>
    protected Vector3 OrientationNormalWorld => _firstGameObjectLinked.transform.TransformDirection(_orientationNormalLocal.Value);
    /// <summary>
    /// -1 means no distance was supplied. AddNewRulerAndSetBasePositions only overwrites it when it
    /// is given one, and Stop resets it.
    /// </summary>
    protected float _distance = -1;
    /// <summary>
    /// The edge's sample points in the linked object's local space, kept for angle rulers
    /// (snapping) and curve rulers.
    /// </summary>
    private List<Vector3> _pointsLocalList = null;
    /// <summary>
    /// The world-space circle normal for angle rulers; Update uses it as the plane normal when the
    /// cursor misses every collider.
    /// </summary>
    private Vector3 _orientationNormalGlobal = Vector3.zero;
    protected List<RulerPreview> _rulers = new List<RulerPreview>();

    /// <summary>
    /// Only one subscriber: SubscribeClickCallback replaces any earlier one.
    /// </summary>
    private Callback<int, RulerPreview.RulerType> _clickCallback = null;
    #endregion
    #region Mono
    /// <summary>
    /// Per-frame driver of the selection phases. Nothing happens while the pointer is over a
    /// window, a popup is visible or the camera is being rotated by hand.
    /// </summary>
    protected virtual void Update()
    {
        if (_isSelectingFirstPoint || _isSelectingSecondPoint || _isSettingRulerPoint)
        {
            if (!AbstractView.AbstractInstance.IsInsideAnyWindow() && !AbstractView.AbstractInstance.IsPopupVisible() && !CameraManager.Instance.IsCameraManualyRotating())
            {
                // CancelRuler ends in Stop, which clears every phase flag, so none of the branches
                // below runs in this frame.
                if (AbstractControler.IsExternalViewerMode && Input.GetKeyDown(KeyCode.Escape))
                {
                    CancelRuler();
                    ViewExternalViewer.Instance.ForceToggleRulerToFalse();
                }

                if (_isSelectingFirstPoint)
                {

                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000000f, Camera.main.cullingMask))
                    {
                        // In BetweenPoints mode, or when EdgeOnMouseOver finds no edge of the
                        // mode's selection type, the hover target becomes a point entity. A
                        // hovered circle edge gives its center; otherwise the hit point is used
                        // with hit.normal passed through RoundVector3.
                        if (GetEdgeSelectionTypeForCurrentToolMode() == EdgeSelectionType.BetweenPoints || !AbstractControler.AbstractInstance.EdgeOnMouseOver(hit.collider.gameObject, true, GetEdgeSelectionTypeForCurrentToolMode()))
                        {                            
                            if (AbstractControler.AbstractInstance.EdgeOnMouseOver(hit.collider.gameObject, true, EdgeSelectionType.Circle))
                            {
                                _isCenterInBetweenPoints = true;
                                CreateTemporyDynamicCrossDotted(hit.collider.gameObject, GetEdgeEntityParameter().position, GetEdgeEntityParameter().orientation);
                                _isCenterInBetweenPointsTempVector = GetEdgeEntityParameter().position;

                                // Releasing over a circle commits its center: the point entity is
                                // written first, because SetFirstPoint reads the edge entity
                                // parameter to choose the ruler type.
                                if (Input.GetMouseButtonUp(0))
                                {
                                    AbstractControler.AbstractInstance.SetEdgeEntityParameter(hit.collider.gameObject, _isCenterInBetweenPointsTempVector, GetEdgeEntityParameter().orientation, EntityType.Point);
                                    SetFirstPoint(hit);
                                    DestroyCrossDotted();
                                }
                            }
                            else
                            {
                                AbstractControler.AbstractInstance.SetEdgeEntityParameter(hit.collider.gameObject, hit.point, hit.normal.RoundVector3(), EntityType.Point);
                            }
                        }

                        // A click is accepted only when the current edge entity type suits the
                        // tool mode; for example, Angle mode needs a Circle entity. Until then the
                        // dotted cross keeps following the hover target.
                        if (Input.GetMouseButtonUp(0) && IsCurrentEdgeTypeComputingWithCurrentToolMode())
                        {
                            SetFirstPoint(hit);
                            DestroyCrossDotted();
                        }
                        else
                        {
                            _isCenterInBetweenPoints = false;
                            CreateTemporyDynamicCrossDotted(hit.collider.gameObject, GetEdgeEntityParameter().position, GetEdgeEntityParameter().orientation);
                        }
                    }
                }
                else if (_isSelectingSecondPoint)
                {
                    // For between-point rulers, the preview line follows the cursor, unprojected
                    // at a depth equal to the distance from the camera to
                    // _firstPointLocalPosition.
                    if (_rulerType == RulerPreview.RulerType.BetweenPoints || _rulerType == RulerPreview.RulerType.BetweenPoints3Axis)
                    {
                        float distance = Vector3.Distance(_firstPointLocalPosition, Camera.main.transform.position);
                        Vector3 lineRendererPosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, distance));
                        SetLineRendererBetweenPoints(lineRendererPosition);

                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000000f, Camera.main.cullingMask))
                        {
                            if (AbstractControler.AbstractInstance.EdgeOnMouseOver(hit.collider.gameObject, true, EdgeSelectionType.Circle))
                            {
                                _isCenterInBetweenPoints = true;
                                CreateTemporyDynamicCrossDotted(hit.collider.gameObject, GetEdgeEntityParameter().position, GetEdgeEntityParameter().orientation);
                                _isCenterInBetweenPointsTempVector = GetEdgeEntityParameter().position;

                                if (Input.GetMouseButtonUp(0))
                                {
                                    AbstractControler.AbstractInstance.SetEdgeEntityParameter(hit.collider.gameObject, _isCenterInBetweenPointsTempVector, GetEdgeEntityParameter().orientation, EntityType.Point);
                                    SetSecondPoint(hit);
                                    DestroyCrossDotted();
                                }
                            }
                            else
                            {
                                AbstractControler.AbstractInstance.SetEdgeEntityParameter(hit.collider.gameObject, hit.point, hit.normal.RoundVector3(), EntityType.Point);
                            }

                            // A release over a circle is handled above with the circle's center,
                            // so here only releases elsewhere commit the raw hit point.
                            if (Input.GetMouseButtonUp(0) && !AbstractControler.AbstractInstance.EdgeOnMouseOver(hit.collider.gameObject, true, EdgeSelectionType.Circle))
                            {
                                SetSecondPoint(hit);
                                DestroyCrossDotted();
                            }
                            else
                            {
                                _isCenterInBetweenPoints = false;
                                CreateTemporyDynamicCrossDotted(hit.collider.gameObject, GetEdgeEntityParameter().position, GetEdgeEntityParameter().orientation);
                            }
                                
                        }
                    }
                    else if (_rulerType == RulerPreview.RulerType.AngleEdge)
                    {
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000000f, Camera.main.cullingMask))
                        {
                            UpdateAngleSecondPoint(hit.point);

                            if (Input.GetMouseButtonUp(0))
                            {
                                EndRuler();
                                DestroyCrossDotted();
                            }
                        }
                        else // Use plane ref when the mouse is out of mesh collider bounds
                        {
                            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                            // The plane passes through the circle's center with the circle's
                            // normal, both in world space. Plane.Raycast returns false when the
                            // ray is parallel to it or meets it behind the camera, and then
                            // nothing is updated.
                            Plane plane = new Plane(_orientationNormalGlobal, _firstPointGlobalPosition);

                            if (plane.Raycast(ray, out float distance))
                            {
                                Vector3 hitPoint = ray.GetPoint(distance);
                                UpdateAngleSecondPoint(hitPoint);
                                if (Input.GetMouseButtonUp(0))
                                {
                                    EndRuler();
                                    DestroyCrossDotted();
                                }
                            }
                        }
                    }
                }
                else if (_isSettingRulerPoint)
                {
                    // The offset follows the mouse each frame until the button is released.
                    UpdateRulerShift();

                    if (Input.GetMouseButtonUp(0))
                    {
                        EndRuler();
                    }
                }
            }
        }
    }
    #endregion

    public bool HasRulers => _rulers.Count > 0;
    /// <summary>
    /// True while any of the three selection phases is in progress.
    /// </summary>
    public bool IsActive => _isSelectingFirstPoint || _isSelectingSecondPoint || _isSettingRulerPoint;

    /// <summary>
    /// Enters the first-point phase and reports phase 1 to the callback.
    /// </summary>
    public virtual void StartNewRuler()
    {
        SelectPointNumber(1);
    }

    /// <summary>
    /// While the offset is being dragged, or the angle's second point is being chosen, the ruler
    /// has already been added, so cancelling removes that last unfinished ruler before the state
    /// is reset.
    /// </summary>
    public void CancelRuler()
    {
        // The Count check keeps an empty list from being indexed when cancel is called without any
        // ruler.
        if ((_isSettingRulerPoint || (_isSelectingSecondPoint && _rulerType == RulerPreview.RulerType.AngleEdge)) && _rulers.Count > 0)
        {
            UnityEngine.Object.Destroy(_rulers[_rulers.Count - 1].gameObject);
            _rulers.RemoveAt(_rulers.Count - 1);
        }

        Stop();
    }

    /// <summary>
    /// Resets only the in-progress selection state. The finished rulers, linked objects, stored
    /// positions, _pointsLocalList, tool mode and 3-axis option are kept, and the callback is not
    /// notified.
    /// </summary>
    public virtual void Stop()
    {
        _isSelectingFirstPoint = false;
        _isSelectingSecondPoint = false;
        _isSettingRulerPoint = false;
        _orientationNormalLocal = null;
        _distance = -1;
        DestroyLineRenderer();
        DestroyCrossDotted();
        _rulerType = RulerPreview.RulerType.BetweenPoints;
        AbstractControler.AbstractInstance.DestroyEdgeHighlight();
    }

    /// <summary>
    /// Finishes the current ruler. In VR preview sandbox mode it only switches the UI toggle off,
    /// and the ruler stays. In external viewer mode the measurement is handed to the animation
    /// manager and all preview rulers are removed.
    /// </summary>
    protected void EndRuler()
    {
        if (AbstractControler.IsPreviewSandBoxVRMode)
        {
            ViewPreview.Instance.ForceToggleRulerToFalse();
        }
        else if (AbstractControler.IsExternalViewerMode)
        {
            // Angle rulers pass the ruler's own CenterCircleLocal and PointCircleLocal instead of
            // the stored first and second local points. _rulerType is still valid here because
            // Stop runs later.
            if (_rulerType == RulerPreview.RulerType.AngleEdge)
            {
                ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayRulerAnimation(
                    _firstGameObjectLinked, _rulers[_rulers.Count - 1].CenterCircleLocal,
                    _secondGameObjectLinked, _rulers[_rulers.Count - 1].PointCircleLocal,
                    _orientationNormalLocal, _rulerType, _distance, _shiftGlobalPosition, _pointsLocalList);
            }
            else
            {
                ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayRulerAnimation(
                    _firstGameObjectLinked, _firstPointLocalPosition,
                    _secondGameObjectLinked, _secondPointLocalPosition,
                    _orientationNormalLocal, _rulerType, _distance, _shiftGlobalPosition, _pointsLocalList);
            }

            // Once the animation has been generated from these values, the preview rulers and
            // their container are destroyed.
            DeleteAllRulers();
            ViewExternalViewer.Instance.ForceToggleRulerToFalse();
            ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
        }
        // Stop resets _rulerType before SelectPointNumber(-1), so the callback always receives
        // BetweenPoints together with -1.
        Stop();
        SelectPointNumber(-1);
    }

    /// <summary>
    /// Destroys every ruler and the shared container; the list is cleared right away, while Unity
    /// removes the objects at the end of the frame.
    /// </summary>
    public void DeleteAllRulers()
    {
        foreach (var r in _rulers)
        {
            UnityEngine.Object.Destroy(r.gameObject);
        }
        _rulers.Clear();
        if (_rulersContainer != null)
        {
            UnityEngine.Object.Destroy(_rulersContainer.gameObject);
        }
    }

    /// <summary>
    /// Instantiates a new ruler from the first and second points, the orientation, the type and the
    /// point list. The default of -1 means no distance: _distance keeps its value and -1 is passed
    /// on to the ruler. For example, a diameter ruler on a circle of radius 0.5 passes 1, which is
    /// also stored in _distance.
    /// </summary>
    protected void AddNewRulerAndSetBasePositions(float distance = -1)
    {
        if (_rulersContainer == null)
        {
            _rulersContainer = new GameObject("RulersContainer").transform;
        }

        if (distance != -1)
        {
            _distance = distance;
        }

        CameraManager.Instance.FreezeCamRender();

        // The prefab is loaded from Resources on each call and parented under the container; the
        // cast expects the root to be a GameObject with a RulerPreview component.
        var rulerPreview = (UnityEngine.Object.Instantiate(Resources.Load("Interface/Prefabs/Common/Ruler"), _rulersContainer) as GameObject).GetComponent<RulerPreview>();
        rulerPreview.SetRulerBasePositions(_firstGameObjectLinked, _firstPointLocalPosition, _secondGameObjectLinked, _secondPointLocalPosition, _orientationNormalLocal, _rulerType, distance, _pointsLocalList);

        _rulers.Add(rulerPreview);
    }

    /// <summary>
    /// Always applies to the newest ruler, so a ruler must already have been added; with an empty
    /// list the index -1 throws.
    /// </summary>
    protected void SetShiftAndUpdatePositionsRuler(Vector3 shiftGlobalPosition)
    {
        _shiftGlobalPosition = shiftGlobalPosition;
        _rulers[_rulers.Count - 1].SetShiftAndUpdatePositions(shiftGlobalPosition);
    }

    public void SubscribeClickCallback(Callback<int, RulerPreview.RulerType> callback)
    {
        _clickCallback = callback;
    }

    public void ClearSubscribeClickCallback()
    {
        _clickCallback = null;
    }
    public void SetToolMode(RulerToolMode toolMode)
    {
        _currentToolMode = toolMode;
    }

    /// <summary>
    /// A change during second-point selection in BetweenPoints mode switches the type immediately;
    /// SetSecondPoint then ends a 3-axis ruler at once instead of starting the offset drag.
    /// </summary>
    public void SetRuler3AxisOption(bool enable)
    {
        _3AxisOptionEnable = enable;
        if (_isSelectingSecondPoint && _currentToolMode == RulerToolMode.BetweenPoints)
        {
            _rulerType = _3AxisOptionEnable ? RulerPreview.RulerType.BetweenPoints3Axis : RulerPreview.RulerType.BetweenPoints;
        }
    }

    /// <summary>
    /// Maps the tool mode to the entity type a click must land on. Radius, Diameter and Angle need
    /// a Circle, Line needs a Line, BetweenPoints needs a Point, Curve needs a Curve, None rejects
    /// everything, and Default or any unlisted mode accepts anything.
    /// </summary>
    bool IsCurrentEdgeTypeComputingWithCurrentToolMode()
    {
        EntityType edgeEntityType = GetEdgeEntityParameter().type;
        switch (_currentToolMode)
        {
            case RulerToolMode.Default:
                return true;
            case RulerToolMode.Radius:
            case RulerToolMode.Diameter:
            case RulerToolMode.Angle:
                return edgeEntityType == EntityType.Circle;
            case RulerToolMode.Line:
                return edgeEntityType == EntityType.Line;
            case RulerToolMode.BetweenPoints:
                return edgeEntityType == EntityType.Point;
            case RulerToolMode.Curve:
                return edgeEntityType == EntityType.Curve;
            case RulerToolMode.None:
                return false;
            default:
                return true;
        }
    }

    /// <summary>
    /// Gives the edge type that hovering looks for; Radius, Diameter and Angle share Circle, and
    /// any unlisted mode falls back to Default.
    /// </summary>
    EdgeSelectionType GetEdgeSelectionTypeForCurrentToolMode()
    {
        switch (_currentToolMode)
        {
            case RulerToolMode.Default:
                return EdgeSelectionType.Default;
            case RulerToolMode.Radius:
            case RulerToolMode.Diameter:
            case RulerToolMode.Angle:
                return EdgeSelectionType.Circle;
            case RulerToolMode.Line:
                return EdgeSelectionType.StraightLine;
            case RulerToolMode.BetweenPoints:
                return EdgeSelectionType.BetweenPoints;
            case RulerToolMode.Curve:
                return EdgeSelectionType.NonStraightLine;
            default:
                return EdgeSelectionType.Default;
        }
    }

    /// <summary>
    /// 1, 2 and 3 set the matching phase flag without clearing the others; any other number
    /// (EndRuler uses -1) sets nothing and only notifies. The callback receives the current
    /// _rulerType, so callers set the type before calling.
    /// </summary>
    private void SelectPointNumber(int number = -1)
    {
        if (number == 1)
        {
            _isSelectingFirstPoint = true;
        }
        else if (number == 2)
        {
            _isSelectingSecondPoint = true;
        }
        else if (number == 3)
        {
            _isSettingRulerPoint = true;
        }

        if (_clickCallback != null)
        {
            _clickCallback(number, _rulerType);
        }
    }

    /// <summary>
    /// Branches on the entity type under the cursor, which the hover code in Update has just set,
    /// and either waits for a second point, ends the ruler or creates it and starts the offset
    /// drag.
    /// </summary>
    protected void SetFirstPoint(RaycastHit hit)
    {
        _isSelectingFirstPoint = false;
        _firstGameObjectLinked = hit.collider.gameObject;

        // Point and Face start a between-point ruler. It becomes BetweenPoints3Axis only when the
        // mode is BetweenPoints and the 3-axis option is on; phase 2 is reported before the first
        // position is stored.
        if (GetEdgeEntityParameter().type == EntityType.Point || GetEdgeEntityParameter().type == EntityType.Face)
        {
            _rulerType = (_currentToolMode == RulerToolMode.BetweenPoints) ? (_3AxisOptionEnable ? RulerPreview.RulerType.BetweenPoints3Axis : RulerPreview.RulerType.BetweenPoints) : RulerPreview.RulerType.BetweenPoints;

            SelectPointNumber(2);

            _firstPointGlobalPosition = _isCenterInBetweenPoints ? _isCenterInBetweenPointsTempVector : hit.point;
            _firstPointLocalPosition = _firstGameObjectLinked.transform.InverseTransformPoint(_isCenterInBetweenPoints ? _isCenterInBetweenPointsTempVector : hit.point);
            CreateLineRenderer(hit.collider.gameObject, _isCenterInBetweenPoints ? _isCenterInBetweenPointsTempVector : hit.point);
        }
        else if (GetEdgeEntityParameter().type == EntityType.Circle)
        {
            // A circle ruler has both ends on the same object, and the circle's center becomes the
            // first point.
            _secondGameObjectLinked = _firstGameObjectLinked;
            _firstPointLocalPosition = _firstGameObjectLinked.transform.InverseTransformPoint(GetEdgeEntityParameter().position);
            _orientationNormalLocal = _firstGameObjectLinked.transform.InverseTransformDirection(GetEdgeEntityParameter().orientation.normalized);
            
            // Angle rulers are created right away, with the circle point nearest the click as the
            // second point; they stay in phase 2 so that Update can keep moving that point.
            if (_currentToolMode == RulerToolMode.Angle)
            {
                _rulerType = RulerPreview.RulerType.AngleEdge;

                _pointsLocalList = GetEdgeEntityParameter().points;
                _orientationNormalGlobal = GetEdgeEntityParameter().orientation.normalized;
                Vector3 closestPoint = GetClosestPointOnCircleLine(_firstGameObjectLinked.transform.InverseTransformPoint(hit.point), GetEdgeEntityParameter().points);
                _secondPointLocalPosition = closestPoint;
                _firstPointGlobalPosition = GetEdgeEntityParameter().position;
                AddNewRulerAndSetBasePositions();
                AbstractControler.AbstractInstance.DestroyEdgeHighlight();
                SelectPointNumber(2);
            }
            else
            {
                // Radius and diameter rulers need one click: the sample point nearest the click is
                // the second end, and the radius is doubled in Diameter mode. For example, a
                // radius of 0.25 gives 0.5. The ruler is then finished immediately.
                _rulerType = _currentToolMode == RulerToolMode.Diameter ? RulerPreview.RulerType.CircleDiameterEdge : RulerPreview.RulerType.CircleEdge;
                Vector3 closestPoint = Utils.ClosestPoints(_firstGameObjectLinked.transform.InverseTransformPoint(hit.point), GetEdgeEntityParameter().points);
                _secondPointLocalPosition = closestPoint;
                float distance = GetEdgeEntityParameter().GetRadius();
                distance *= _currentToolMode == RulerToolMode.Diameter ? 2 : 1;
                AddNewRulerAndSetBasePositions(distance);
                EndRuler();
            }
        }
        else if (GetEdgeEntityParameter().type == EntityType.Line)
        {
            // The segment's two endpoints, which are in local space, become the ruler ends. After
            // the perpendicular drag direction is computed, the ruler is created and the offset
            // drag (phase 3) begins.
            _rulerType = RulerPreview.RulerType.LineEdge;
            _secondGameObjectLinked = _firstGameObjectLinked;
            _firstPointLocalPosition = GetEdgeEntityParameter().points[0];
            _firstPointGlobalPosition = _firstGameObjectLinked.transform.TransformPoint(GetEdgeEntityParameter().points[0]);
            _secondPointLocalPosition = GetEdgeEntityParameter().points[1];
            _secondPointGlobalPosition = _firstGameObjectLinked.transform.TransformPoint(GetEdgeEntityParameter().points[1]);
            _orientationNormalLocal = _firstGameObjectLinked.transform.InverseTransformDirection(GetEdgeEntityParameter().orientation.normalized);
            // The offset direction lies along the edge's normal and across the segment, so the
            // ruler is dragged at a right angle to the edge; the cross product is taken in the
            // object's local space.
            _orientationNormalLocal = Vector3.Cross(_firstPointLocalPosition - _secondPointLocalPosition, _orientationNormalLocal.Value).normalized;
            AddNewRulerAndSetBasePositions();
            SelectPointNumber(3);
        }
        else if (GetEdgeEntityParameter().type == EntityType.Curve)
        {
            // Runs from the curve's first sample to the sample nearest the click. The stored
            // distance comes from GetApproximateCurveDistance, and the drag direction is the cross
            // product of the chord and the edge's normal, as for lines.
            _rulerType = RulerPreview.RulerType.CurveEdge;
            _secondGameObjectLinked = _firstGameObjectLinked;
            _firstPointLocalPosition = GetEdgeEntityParameter().points[0];
            _firstPointGlobalPosition = _firstGameObjectLinked.transform.TransformPoint(_firstPointLocalPosition);
            Vector3 closestPoint = Utils.ClosestPoints(_secondGameObjectLinked.transform.InverseTransformPoint(hit.point), GetEdgeEntityParameter().points);
            _secondPointLocalPosition = closestPoint;
            _secondPointGlobalPosition = _firstGameObjectLinked.transform.TransformPoint(_secondPointLocalPosition);
            _orientationNormalLocal = _firstGameObjectLinked.transform.InverseTransformDirection(GetEdgeEntityParameter().orientation.normalized);
            _orientationNormalLocal = Vector3.Cross(_firstPointLocalPosition - _secondPointLocalPosition, _orientationNormalLocal.Value).normalized;
            _pointsLocalList = GetEdgeEntityParameter().points;
            float distance = GetEdgeEntityParameter().GetApproximateCurveDistance();
            AddNewRulerAndSetBasePositions(distance);
            SelectPointNumber(3);
        }
    }

    /// <summary>
    /// Snaps the cursor onto the circle outline in local space and updates the ruler only when the
    /// snapped point has changed. The local point is passed as the ruler's "shift".
    /// </summary>
    private void UpdateAngleSecondPoint(Vector3 point)
    {
        Vector3 closestPoint = GetClosestPointOnCircleLine(_firstGameObjectLinked.transform.InverseTransformPoint(point), _pointsLocalList);
        
        if (_secondPointLocalPosition != closestPoint)
        {
            _secondPointLocalPosition = closestPoint;
            SetShiftAndUpdatePositionsRuler(closestPoint);
        }
    }

    /// <summary>
    /// Except for 3-axis rulers, phase 3 is reported before the ruler exists; the ruler is added
    /// afterward, and 3-axis rulers are finished without an offset drag.
    /// </summary>
    protected void SetSecondPoint(RaycastHit hit)
    {
        _isSelectingSecondPoint = false;
        
        if (_rulerType != RulerPreview.RulerType.BetweenPoints3Axis)
        {
            SelectPointNumber(3);
        }

        _secondGameObjectLinked = hit.collider.gameObject;
        _secondPointLocalPosition = _secondGameObjectLinked.transform.InverseTransformPoint(_isCenterInBetweenPoints ? _isCenterInBetweenPointsTempVector : hit.point);
        _secondPointGlobalPosition = (_isCenterInBetweenPoints ? _isCenterInBetweenPointsTempVector : hit.point);

        DestroyLineRenderer();
        AddNewRulerAndSetBasePositions();
        AbstractControler.AbstractInstance.DestroyEdgeHighlight();

        if (_rulerType == RulerPreview.RulerType.BetweenPoints3Axis)
        {
            EndRuler();
        }
    }

    /// <summary>
    /// The offset is the cursor's projection onto an axis through an anchor, minus that anchor. For
    /// example, with a midpoint of (0,1,0) and a projection of (0.3,1,0), the shift is (0.3,0,0).
    /// Any other ruler type leaves both vectors at zero, which gives a zero shift.
    /// </summary>
    protected virtual void UpdateRulerShift()
    {
        Vector3 projectionPoint = Vector3.zero;
        Vector3 pointCenterBetweenPoints = Vector3.zero;
        Vector3 shiftGlobalPosition;

        if (_rulerType == RulerPreview.RulerType.BetweenPoints)
        {
            pointCenterBetweenPoints = (_firstPointGlobalPosition + _secondPointGlobalPosition) / 2;
            bool isVerticalBigger = Utils.IsVerticalBiggerBetweenPoints(_firstPointGlobalPosition, _secondPointGlobalPosition);
            // The axis is the camera's up vector or its left vector, chosen by
            // Utils.IsVerticalBiggerBetweenPoints on the two world points.
            projectionPoint = Utils.GetProjectionPointOnOrientationFromMousePosition(pointCenterBetweenPoints, isVerticalBigger ? Camera.main.transform.up : -Camera.main.transform.right);
        }
        else if (_rulerType == RulerPreview.RulerType.LineEdge)
        {
            pointCenterBetweenPoints = (_firstPointGlobalPosition + _secondPointGlobalPosition) / 2;
            projectionPoint = Utils.GetProjectionPointOnOrientationFromMousePosition(pointCenterBetweenPoints, OrientationNormalWorld);
        }
        else if (_rulerType == RulerPreview.RulerType.CurveEdge)
        {
            // Curve rulers anchor the drag at the second (nearest) point instead of the segment
            // midpoint.
            pointCenterBetweenPoints = _secondPointGlobalPosition;
            bool isVerticalBigger = Utils.IsVerticalBiggerBetweenPoints(_firstPointGlobalPosition, _secondPointGlobalPosition);
            projectionPoint = Utils.GetProjectionPointOnOrientationFromMousePosition(pointCenterBetweenPoints, isVerticalBigger ? Camera.main.transform.up : -Camera.main.transform.right);
        }

        shiftGlobalPosition = projectionPoint - pointCenterBetweenPoints;
        SetShiftAndUpdatePositionsRuler(shiftGlobalPosition);
    }

    /// <summary>
    /// The line width grows with camera distance: at 10 units it is 0.02.
    /// </summary>
    protected override float GetSizeLineRenderer(Vector3 position)
    {
        return Utils.GetDistanceFromCamera(position) / 500f;
    }

    /// <summary>
    /// The cross size is scaled from the hovered entity's distance to the camera: at 10 units it is
    /// 0.05.
    /// </summary>
    protected override float GetSizeCrossDotted()
    {
        return Utils.GetDistanceFromCamera(GetEdgeEntityParameter().position) / 200f;
    }

    /// <summary>
    /// Treats the points as a closed polygon. It finds the nearest distinct vertex, projects the
    /// point onto the two segments touching it and returns the closer projection; a tie goes to the
    /// segment toward the next vertex. With fewer than three distinct points, or no nearest index,
    /// the input point is returned unchanged.
    /// </summary>
    private Vector3 GetClosestPointOnCircleLine(Vector3 point, List<Vector3> pointsCircle)
    {
        Vector3 returnPoint = point;
        // Removing repeated vertices keeps a closing point equal to the first one from producing a
        // zero-length neighbouring segment.
        List<Vector3> distinctPointsCircle = pointsCircle.Distinct().ToList();
        int indexClosestPointCircle = Utils.ClosestPointsIndex(point, distinctPointsCircle);

        if (indexClosestPointCircle > -1 && distinctPointsCircle.Count > 2)
        {
            // The indices wrap around: with 4 points and nearest index 3, the next index is 0 and
            // the previous is 2.
            int indexNextPoint = indexClosestPointCircle + 1 > distinctPointsCircle.Count - 1 ? 0 : indexClosestPointCircle + 1;
            int indexPreviousPoint = indexClosestPointCircle - 1 < 0 ? distinctPointsCircle.Count - 1 : indexClosestPointCircle - 1;
            Vector3 projectionPointPositive = Utils.ProjectPointOnLineSegment(distinctPointsCircle[indexClosestPointCircle], distinctPointsCircle[indexNextPoint], point);
            Vector3 projectionPointNegative = Utils.ProjectPointOnLineSegment(distinctPointsCircle[indexPreviousPoint], distinctPointsCircle[indexClosestPointCircle], point);

            if (Vector3.Distance(point, projectionPointPositive) > Vector3.Distance(point, projectionPointNegative))
            {
                returnPoint = projectionPointNegative;
            }
            else
            {
                returnPoint = projectionPointPositive;
            }
        }
        return returnPoint;
    }
}
