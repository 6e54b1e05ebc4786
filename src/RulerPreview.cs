/*
 * Measures distances or angles on scene objects and displays them with three LineRenderers, which
 * are re-parented under the measured objects, and with floating text panels instantiated from a
 * resources prefab. SetRulerAnimation (or SetRulerBasePositions directly) stores the ruler type
 * and objects, computes _distance, places the lines for that type and initialises the main panel.
 * For non-circle types a coroutine then waits for the panel to report IsInit and applies an offset
 * through SetShiftAndUpdatePositions. Labels are rebuilt by ComputeText from _rulerType and
 * _distance. A static counter of enabled rulers drives the measure-unit UI.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class RulerPreview : MonoBehaviour
{
    /// <summary>
    /// The circle types differ in label prefix ("R" for CircleEdge, "D" for CircleDiameterEdge) and
    /// in which point the label leader starts from.
    /// </summary>
    public enum RulerType
    {
        None = 0,

        BetweenPoints = 1,
        LineEdge = 2,

        CircleEdge = 3,
        CircleDiameterEdge = 4,

        CurveEdge = 5,
        AngleEdge = 6,
        BetweenPoints3Axis = 7
    }

    [SerializeField]
    private LineRenderer _firstLine;

    [SerializeField]
    private LineRenderer _secondLine;

    [SerializeField]
    private LineRenderer _thirdLine;

    /// <summary>
    /// Stays -1 until a type sets it. It holds a length in scene units for the distance types and
    /// degrees for AngleEdge.
    /// </summary>
    private float _distance = -1;

    private RulerType _rulerType = RulerType.BetweenPoints;
    private RulerFacingFloatingPanel _floatingPanel;
    private RulerFacingFloatingPanel _xAxisFloatingPanel;
    private RulerFacingFloatingPanel _yAxisFloatingPanel;
    private RulerFacingFloatingPanel _zAxisFloatingPanel;

    private GameObject _firstObject;
    private GameObject _secondObject;

    /// <summary>
    /// Offset that moves the drawn dimension away from the measured points. For AngleEdge the value
    /// passed in is used as the second angle point instead.
    /// </summary>
    private Vector3 _shiftWorldLine;

    /// <summary>
    /// Axis in the first object's local space. It is used in cross products to orient arrowheads
    /// and as a rotation axis.
    /// </summary>
    private Vector3 _normalLocalDirection;

    private Vector3 _centerCircleLocal;
    public Vector3 CenterCircleLocal { get { return _centerCircleLocal; } set { _centerCircleLocal = value; } }

    private Vector3 _pointCircleLocal;
    public Vector3 PointCircleLocal { get { return _pointCircleLocal; } set { _pointCircleLocal = value; } }

    /// <summary>
    /// Reads the floating panel, so it needs SetRulerBasePositions to have created the panel first.
    /// </summary>
    public float AlphaValue { get { return _floatingPanel.CanvasGroupAlpha; } }

    /// <summary>
    /// Shared by all rulers: incremented in OnEnable and decremented in OnDestroy.
    /// </summary>
    private static int _nbRuler = 0;
    public static int NbRuler { get { return _nbRuler; } }

    void OnEnable()
    {
        _nbRuler++;
        // Only the first enabled ruler shows the unit UI, in whichever viewer mode is active.
        if (AbstractControler.IsPreviewMode && _nbRuler == 1)
        {
            ViewPreview.Instance.ShowHideUnitMesure(true);
        }
        else if (AbstractControler.IsExternalViewerMode && _nbRuler == 1)
        {
            ViewExternalViewer.Instance.ShowHideUnitMesure(true);
        }

        // Re-renders the label whenever the measure unit changes.
        Messenger.AddListener("_UPDATE_MEASURE_UNIT_", UpdateText);
    }


    public void OnDestroy()
    {
        _nbRuler--;
        if (AbstractControler.IsPreviewMode && _nbRuler == 0)
        {
            ViewPreview.Instance.ShowHideUnitMesure(false);
        }
        else if (AbstractControler.IsExternalViewerMode)
        {
            // In external viewer mode the footer ruler count is refreshed on every destroy, not
            // just the last one.
            ViewExternalViewer.Instance.UpdateFooterRulerNbTexts();
            if (_nbRuler == 0)
            {
                ViewExternalViewer.Instance.ShowHideUnitMesure(false);
            }
        }

        Messenger.RemoveListener("_UPDATE_MEASURE_UNIT_", UpdateText);
        // The lines are destroyed explicitly because SetLineAsChildAtPosition parents them under
        // the measured objects, so they are no longer children of this ruler. Only _firstLine is
        // checked; the other two are assumed to exist with it.
        if (_firstLine != null)
        {
            Destroy(_firstLine.gameObject);
            Destroy(_secondLine.gameObject);
            Destroy(_thirdLine.gameObject);
        }
        if (_floatingPanel != null)
        {
            Destroy(_floatingPanel);
        }
        if (_xAxisFloatingPanel != null)
        {
            Destroy(_xAxisFloatingPanel);
        }
        if (_yAxisFloatingPanel != null)
        {
            Destroy(_yAxisFloatingPanel);
        }
        if (_zAxisFloatingPanel != null)
        {
            Destroy(_zAxisFloatingPanel);
        }
    }
    //not using global position, using local of object + shift
    public void SetRulerAnimation(GameObject firstObject, Vector3 firstObjectLocalPosition, GameObject secondObject, Vector3 secondObjectLocalPosition,
                                    Vector3 shift, Vector3? orientation = null, RulerType rulerType = RulerType.BetweenPoints, float distance = -1, List<Vector3> curvePointsLocalPosition = null)
    {
        // Camera rendering is frozen here and unfrozen by the coroutine once the shift is applied.
        // Circle types skip both steps, so the freeze and unfreeze stay paired.
        if (AbstractControler.IsPreviewMode || AbstractControler.IsExternalViewerMode)
        {
            if (rulerType != RulerType.CircleDiameterEdge && rulerType != RulerType.CircleEdge)
            {
                CameraManager.Instance.FreezeCamRender();
            }
        }
        SetRulerBasePositions(firstObject, firstObjectLocalPosition, secondObject, secondObjectLocalPosition, orientation, rulerType, distance, curvePointsLocalPosition);

        if (rulerType != RulerType.CircleDiameterEdge && rulerType != RulerType.CircleEdge)
        {
            // The shift needs a fully initialised panel, which may take frames, so it is deferred
            // to a coroutine.
            StartCoroutine(WaitForCanvasInitAndSetShift(shift));
        }
    }

    private IEnumerator WaitForCanvasInitAndSetShift(Vector3 shift)
    {
        // Polls once per frame end until the panel is initialised.
        while (_floatingPanel.IsInit == false)
        {
            yield return new WaitForEndOfFrame();
        }
        SetShiftAndUpdatePositions(shift);
        if (AbstractControler.IsPreviewMode || AbstractControler.IsExternalViewerMode)
        {
            CameraManager.Instance.UnFreezeCamRender();
        }
    }

    //use local position
    public void SetRulerBasePositions(GameObject firstObject, Vector3 firstObjectLocalPosition, GameObject secondObject, Vector3 secondObjectLocalPosition,
                                        Vector3? orientationLocal = null, RulerType rulerType = RulerType.BetweenPoints, float distance = -1, List<Vector3> curvePointsLocalPosition = null)
    {
        // Type and objects are stored first because every placement method and ComputeText read
        // them.
        _rulerType = rulerType;

        _firstObject = firstObject;
        _secondObject = secondObject;

        switch (_rulerType)
        {
            case RulerType.BetweenPoints:
            case RulerType.LineEdge:
                // When both points are on the same object the distance is taken in that object's
                // local space, so the object's scale is ignored. For example, two local points 1
                // apart on an object scaled by 2 give 1 here, while different objects would give
                // the world distance.
                if (firstObject == secondObject)
                {
                    _distance = Vector3.Distance(firstObjectLocalPosition, secondObjectLocalPosition);
                }
                else
                {
                    _distance = Vector3.Distance(firstObject.transform.TransformPoint(firstObjectLocalPosition), secondObject.transform.TransformPoint(secondObjectLocalPosition));
                }
                SetClassicPointsPosition(firstObjectLocalPosition, secondObjectLocalPosition);
                break;
            case RulerType.BetweenPoints3Axis:
                if (firstObject == secondObject)
                {
                    _distance = Vector3.Distance(firstObjectLocalPosition, secondObjectLocalPosition);
                }
                else
                {
                    _distance = Vector3.Distance(firstObject.transform.TransformPoint(firstObjectLocalPosition), secondObject.transform.TransformPoint(secondObjectLocalPosition));
                }
                SetBetweenPoints3AxisPosition(firstObjectLocalPosition, secondObjectLocalPosition);
                break;
            case RulerType.CurveEdge:
                // Curve and circle lengths cannot be derived from two points, so the caller
                // supplies them; the default is -1.
                _distance = distance;
                SetCurvePointsPosition(firstObjectLocalPosition, secondObjectLocalPosition, curvePointsLocalPosition);
                break;
            case RulerType.CircleEdge:
            case RulerType.CircleDiameterEdge:
                _distance = distance;
                // Circle and angle rulers require orientationLocal; reading Value on a null
                // Nullable throws InvalidOperationException.
                SetRulerCircle(firstObjectLocalPosition, secondObjectLocalPosition, orientationLocal.Value);
                break;
            case RulerType.AngleEdge:
                // AngleEdge leaves _distance to UpdateAngle, which stores the angle in degrees.
                SetRulerAngle(firstObjectLocalPosition, secondObjectLocalPosition, orientationLocal.Value);
                break;
            default:
                break;
        }

        // Lets the panel drive the width of all three lines.
        _floatingPanel.SubscribeUpdateWidthCallback(UpdateLineRendererWidth);
    }

    /// <summary>
    /// Only LineEdge, BetweenPoints, CurveEdge and AngleEdge react. BetweenPoints3Axis and the
    /// circle types keep the stored shift but redraw nothing. For AngleEdge the argument is treated
    /// as the second angle point in the first object's local space, not as an offset.
    /// </summary>
    public void SetShiftAndUpdatePositions(Vector3 shift)
    {
        _shiftWorldLine = shift;
        if (_rulerType == RulerType.LineEdge || _rulerType == RulerType.BetweenPoints)
        {
            UpdateLineAndBetweenpointsRuler();
        }
        else if (_rulerType == RulerType.CurveEdge)
        {
            UpdateCurveRuler();
        }
        else if (_rulerType == RulerType.AngleEdge)
        {
            UpdateAngle(shift);
        }
    }

    /// <summary>
    /// Creates the main panel lazily, once, as a child of this ruler; later Init calls reuse it.
    /// </summary>
    private void CheckFloatingPanelInstantiate()
    {
        if (_floatingPanel == null)
        {
            _floatingPanel = ((GameObject)Instantiate(Resources.Load("Interface/Prefabs/Common/RulerFoatingLineCanvas"), transform)).GetComponent<RulerFacingFloatingPanel>();
        }
    }

    private void InitFacingFloatingPanelCurveAndCircle(GameObject objectLinked, Vector3 startLineLocal, Vector3 endlineLocal)
    {
        CheckFloatingPanelInstantiate();
        // Curve and circle panels anchor to a single object, with both ends in that object's local
        // space.
        _floatingPanel.Init(objectLinked, startLineLocal, endlineLocal, ComputeText(), AttachPanelPoint.LeftRightMiddle);
    }

    private void UpdateFacingFloatingPanelPositions(Vector3 startLineLocal, Vector3 endlineLocal)
    {
        _floatingPanel.UpdateWithNewPositions(startLineLocal, endlineLocal, ComputeText());
    }

    private void UpdateFacingFloatingPanelSecondPosition(Vector3 endlineLocal)
    {
        _floatingPanel.UpdateWithNewSecondPosition(endlineLocal, ComputeText());
    }

    /// <summary>
    /// Each line's pivot sits on its measured point, so its positions start at local zero.
    /// </summary>
    private void SetClassicPointsPosition(Vector3 firstObjectlocalPosition, Vector3 secondObjectLocalPosition)
    {
        SetLineAsChildAtPosition(_firstLine, _firstObject, firstObjectlocalPosition);
        SetLineAsChildAtPosition(_secondLine, _secondObject, secondObjectLocalPosition);
        InitFacingFloatingPanelLineAndPoints(_firstObject, _secondObject, firstObjectlocalPosition, secondObjectLocalPosition);
    }

    private void InitFacingFloatingPanelLineAndPoints(GameObject objectLinked, GameObject secondObjectLinked, Vector3 startLineLocal, Vector3 endlineLocal)
    {
        CheckFloatingPanelInstantiate();
        _floatingPanel.Init(objectLinked, startLineLocal, secondObjectLinked, endlineLocal, ComputeText(), AttachPanelPoint.TopBottomMiddle);
        // Only BetweenPoints keeps its distance live when the panel reports moved objects;
        // LineEdge keeps the distance computed at setup.
        if (_rulerType == RulerType.BetweenPoints)
        {
            _floatingPanel.SubscribeObjectsPositionsUpdatedCallback(UpdateDistanceTextBetweenPoints);
        }
    }

    private void UpdateDistanceTextBetweenPoints()
    {
        // Uses the line pivots, which stay on the measured points, as the current point positions.
        _distance = (_firstObject == _secondObject) ? Vector3.Distance(_firstLine.transform.localPosition, _secondLine.transform.localPosition) : Vector3.Distance(_firstLine.transform.position, _secondLine.transform.position);
        UpdateText();
    }



    private void UpdateLineAndBetweenpointsRuler()
    {
        Vector3 oldFirstPointWorldPosition = _firstObject.transform.TransformPoint(_firstLine.transform.localPosition);
        Vector3 oldSecondPointWorldPosition = _secondObject.transform.TransformPoint(_secondLine.transform.localPosition);
        Vector3 newFirstPointWorldPosition = oldFirstPointWorldPosition + _shiftWorldLine;
        Vector3 newSecondPointWorldPosition = oldSecondPointWorldPosition + _shiftWorldLine;

        Vector3 firstLineEndLocalPointShifted = _firstLine.transform.InverseTransformPoint(newFirstPointWorldPosition);
        Vector3 secondLineEndLocaPointShifted = _secondLine.transform.InverseTransformPoint(newSecondPointWorldPosition);
        _firstLine.SetPositions(new Vector3[] { Vector3.zero, firstLineEndLocalPointShifted });
        _secondLine.SetPositions(new Vector3[] { Vector3.zero, secondLineEndLocaPointShifted });

        Vector3 startPointLocalPosition = _firstLine.transform.localPosition + firstLineEndLocalPointShifted;
        Vector3 endPointLocalPosition = _secondLine.transform.localPosition + secondLineEndLocaPointShifted;

        UpdateFacingFloatingPanelPositions(startPointLocalPosition, endPointLocalPosition);
    }

    /// <summary>
    /// The 3-axis ruler hides both lines; only the four panels draw.
    /// </summary>
    private void SetBetweenPoints3AxisPosition(Vector3 firstObjectlocalPosition, Vector3 secondObjectLocalPosition)
    {
        SetLineAsChildAtPosition(_firstLine, _firstObject, firstObjectlocalPosition);
        SetLineAsChildAtPosition(_secondLine, _secondObject, secondObjectLocalPosition);
        _firstLine.enabled = false;
        _secondLine.enabled = false;
        InitFacingFloatingPanels3AxisBetweenPoints(_firstObject, _secondObject, firstObjectlocalPosition, secondObjectLocalPosition);
    }

    /// <summary>
    /// Splits the world vector A→B into a staircase of legs: Z first, then Y, then X. For example,
    /// with A=(0,0,0) and B=(3,4,5) in world space, the Z leg runs to (0,0,5) labelled 5, the Y leg
    /// to (0,4,5) labelled 4, and the X leg to (3,4,5) labelled 3, while the main panel shows about
    /// 7.07. Each leg's start is expressed in the first object's space and its end in the second's.
    /// Labels use absolute values, so negative components show unsigned.
    /// </summary>
    private void InitFacingFloatingPanels3AxisBetweenPoints(GameObject objectLinked, GameObject secondObjectLinked, Vector3 startLineLocal, Vector3 endlineLocal)
    {
        CheckFloatingPanelInstantiate();
        _floatingPanel.Init(objectLinked, startLineLocal, secondObjectLinked, endlineLocal, ComputeText(), AttachPanelPoint.TopBottomMiddle);
        // Keeps the three legs in step when the measured objects move.
        _floatingPanel.SubscribeObjectsPositionsUpdatedCallback(UpdateBetweenPoint3AxisPositionPanels);

        if (_zAxisFloatingPanel == null)
        {
            _zAxisFloatingPanel = ((GameObject)Instantiate(Resources.Load("Interface/Prefabs/Common/RulerFoatingLineCanvas"), transform)).GetComponent<RulerFacingFloatingPanel>();
        }
        var vectorAB = secondObjectLinked.transform.TransformPoint(endlineLocal) - objectLinked.transform.TransformPoint(startLineLocal);
        Vector3 endPointWorldAxisZ = objectLinked.transform.TransformPoint(startLineLocal) + new Vector3(0, 0, vectorAB.z);
        Vector3 endPointLocalAxisZ = secondObjectLinked.transform.InverseTransformPoint(endPointWorldAxisZ);
        float distanceAxisZ = vectorAB.z;
        _zAxisFloatingPanel.Init(objectLinked, startLineLocal, secondObjectLinked, endPointLocalAxisZ, ComputeDistanceWithUnitMeasureAndDecimalNumber(distanceAxisZ), AttachPanelPoint.TopBottomMiddle, Color.blue);

        if (_yAxisFloatingPanel == null)
        {
            _yAxisFloatingPanel = ((GameObject)Instantiate(Resources.Load("Interface/Prefabs/Common/RulerFoatingLineCanvas"), transform)).GetComponent<RulerFacingFloatingPanel>();
        }
        Vector3 startPointLocalAxisY = _firstObject.transform.InverseTransformPoint(endPointWorldAxisZ);
        Vector3 endPointWorldAxisY = endPointWorldAxisZ + new Vector3(0, vectorAB.y, 0);
        Vector3 endPointLocalAxisY = secondObjectLinked.transform.InverseTransformPoint(endPointWorldAxisY);
        float distanceAxisY = vectorAB.y;
        _yAxisFloatingPanel.Init(objectLinked, startPointLocalAxisY, secondObjectLinked, endPointLocalAxisY, ComputeDistanceWithUnitMeasureAndDecimalNumber(distanceAxisY), AttachPanelPoint.TopBottomMiddle, Color.green);

        if (_xAxisFloatingPanel == null)
        {
            _xAxisFloatingPanel = ((GameObject)Instantiate(Resources.Load("Interface/Prefabs/Common/RulerFoatingLineCanvas"), transform)).GetComponent<RulerFacingFloatingPanel>();
        }
        Vector3 startPointLocalAxisX = _firstObject.transform.InverseTransformPoint(endPointWorldAxisY);
        Vector3 endPointWorldAxisX = endPointWorldAxisY + new Vector3(vectorAB.x, 0, 0); ;
        Vector3 endPointLocalAxisX = secondObjectLinked.transform.InverseTransformPoint(endPointWorldAxisX);
        float distanceAxisX = vectorAB.x;
        _xAxisFloatingPanel.Init(objectLinked, startPointLocalAxisX, secondObjectLinked, endPointLocalAxisX, ComputeDistanceWithUnitMeasureAndDecimalNumber(distanceAxisX), AttachPanelPoint.TopBottomMiddle, Color.red);
    }

    /// <summary>
    /// Repeats the staircase decomposition from InitFacingFloatingPanels3AxisBetweenPoints using
    /// the current line pivots, then updates the main distance and all four panels.
    /// </summary>
    private void UpdateBetweenPoint3AxisPositionPanels()
    {
        Vector3 localFirstPoint = _firstLine.transform.localPosition;
        Vector3 localSecondPoint = _secondLine.transform.localPosition;

        if (_firstObject == _secondObject)
        {
            _distance = Vector3.Distance(localFirstPoint, localSecondPoint);
        }
        else
        {
            _distance = Vector3.Distance(_firstObject.transform.TransformPoint(localFirstPoint), _secondObject.transform.TransformPoint(localSecondPoint));
        }

        _floatingPanel.UpdateWithNewPositions(localFirstPoint, localSecondPoint, ComputeText());

        var vectorAB = _secondObject.transform.TransformPoint(localSecondPoint) - _firstObject.transform.TransformPoint(localFirstPoint);
        Vector3 endPointWorldAxisZ = _firstObject.transform.TransformPoint(localFirstPoint) + new Vector3(0, 0, vectorAB.z);
        Vector3 endPointLocalAxisZ = _secondObject.transform.InverseTransformPoint(endPointWorldAxisZ);
        float distanceAxisZ = vectorAB.z;
        _zAxisFloatingPanel.UpdateWithNewPositions(localFirstPoint, endPointLocalAxisZ, ComputeDistanceWithUnitMeasureAndDecimalNumber(distanceAxisZ));

        Vector3 startPointLocalAxisY = _firstObject.transform.InverseTransformPoint(endPointWorldAxisZ);
        Vector3 endPointWorldAxisY = endPointWorldAxisZ + new Vector3(0, vectorAB.y, 0);
        Vector3 endPointLocalAxisY = _secondObject.transform.InverseTransformPoint(endPointWorldAxisY);
        float distanceAxisY = vectorAB.y;
        _yAxisFloatingPanel.UpdateWithNewPositions(startPointLocalAxisY, endPointLocalAxisY, ComputeDistanceWithUnitMeasureAndDecimalNumber(distanceAxisY));

        Vector3 startPointLocalAxisX = _firstObject.transform.InverseTransformPoint(endPointWorldAxisY);
        Vector3 endPointWorldAxisX = endPointWorldAxisY + new Vector3(vectorAB.x, 0, 0); ;
        Vector3 endPointLocalAxisX = _secondObject.transform.InverseTransformPoint(endPointWorldAxisX);
        float distanceAxisX = vectorAB.x;
        _xAxisFloatingPanel.UpdateWithNewPositions(startPointLocalAxisX, endPointLocalAxisX, ComputeDistanceWithUnitMeasureAndDecimalNumber(distanceAxisX));
    }

    /// <summary>
    /// Rebases the curve so its first point is the line pivot. For example, (1,0,0),(2,1,0) becomes
    /// (0,0,0),(1,1,0). The caller's list is modified in place. A null list becomes a single zero
    /// point.
    /// </summary>
    private void SetCurvePointsPosition(Vector3 firstObjectlocalPosition, Vector3 secondObjectLocalPosition, List<Vector3> curvePointsLocal)
    {
        SetLineAsChildAtPosition(_firstLine, _firstObject, firstObjectlocalPosition);
        if (curvePointsLocal == null)
        {
            curvePointsLocal = new List<Vector3>();
            curvePointsLocal.Add(Vector3.zero);
        }

        for (var i = 1; i < curvePointsLocal.Count; i++)
        {
            curvePointsLocal[i] = curvePointsLocal[i] - curvePointsLocal[0];
        }
        curvePointsLocal[0] = Vector3.zero;

        _firstLine.positionCount = curvePointsLocal.Count;
        _firstLine.SetPositions(curvePointsLocal.ToArray());
        // The second line is collapsed and hidden; it only serves as the anchor for the label.
        SetLineAsChildAtPosition(_secondLine, _secondObject, secondObjectLocalPosition);
        _secondLine.SetPosition(0, Vector3.zero);
        _secondLine.SetPosition(1, Vector3.zero);
        _secondLine.enabled = false;

        InitFacingFloatingPanelCurveAndCircle(_firstObject, _secondLine.transform.localPosition, _secondLine.transform.localPosition);
    }

    private void UpdateCurveRuler()
    {
        // The label leader runs from the second point along the shift, which is converted to a
        // vector in the first object's local space.
        UpdateFacingFloatingPanelPositions(_secondLine.transform.localPosition, _secondLine.transform.localPosition + _firstObject.transform.InverseTransformVector(_shiftWorldLine));
    }

    /// <summary>
    /// Places arrowheads on the circle and a label leader past the radius point. Sizes scale with
    /// camera distance / 175 to keep them a similar size on screen. For example, at 35 units away,
    /// the tick is 0.2 and the leader extends 2 beyond the point.
    /// </summary>
    private void SetRulerCircle(Vector3 centerLocalPosition, Vector3 pointLocalPosition, Vector3 orientation)
    {
        _normalLocalDirection = orientation;

        _centerCircleLocal = centerLocalPosition;
        _pointCircleLocal = pointLocalPosition;

        Vector3 localVectorFromCenterToRadiusPoint = Vector3.Normalize(_pointCircleLocal - _centerCircleLocal);
        // The point diametrically opposite the radius point: center minus the unit direction times
        // the radius.
        Vector3 localSecondPointPosition = (_centerCircleLocal - localVectorFromCenterToRadiusPoint * Vector3.Distance(_pointCircleLocal, _centerCircleLocal));

        float distanceToCam = Utils.GetDistanceFromCamera(_firstObject.transform.TransformPoint(_centerCircleLocal)) / 175f;
        float distanceFromRadiusPoint = 10 * distanceToCam;
        float distanceFromTick = distanceToCam;

        Vector3 endPointLineLocal = _pointCircleLocal + distanceFromRadiusPoint * localVectorFromCenterToRadiusPoint;
        // A radius label starts at the center; a diameter label starts at the opposite point.
        InitFacingFloatingPanelCurveAndCircle(_firstObject, (_rulerType == RulerType.CircleEdge) ? _centerCircleLocal : localSecondPointPosition, endPointLineLocal);

        SetLineAsChildAtPosition(_firstLine, _firstObject, _pointCircleLocal);
        // The cross product is perpendicular to the radius; it lies in the circle's plane when
        // orientation is the circle normal.
        Vector3 normal = Vector3.Cross(localVectorFromCenterToRadiusPoint, _normalLocalDirection).normalized;
        Vector3 rightLinePoint = distanceFromTick * localVectorFromCenterToRadiusPoint + normal * distanceFromTick;
        Vector3 leftLinePoint = distanceFromTick * localVectorFromCenterToRadiusPoint - normal * distanceFromTick;
        _firstLine.positionCount = 3;
        // The tip sits on the circle and both arms point outward along the radius, forming a
        // chevron.
        _firstLine.SetPositions(new Vector3[] { rightLinePoint, Vector3.zero, leftLinePoint });
        if (_rulerType == RulerType.CircleEdge)
        {
            _secondLine.enabled = false;
        }
        else if (_rulerType == RulerType.CircleDiameterEdge)
        {
            SetLineAsChildAtPosition(_secondLine, _firstObject, localSecondPointPosition);
            rightLinePoint = distanceFromTick * -localVectorFromCenterToRadiusPoint + normal * distanceFromTick;
            // Mirrored chevron at the opposite point, with arms pointing away from the center.
            leftLinePoint = -distanceFromTick * localVectorFromCenterToRadiusPoint - normal * distanceFromTick;
            _secondLine.positionCount = 3;
            _secondLine.SetPositions(new Vector3[] { rightLinePoint, Vector3.zero, leftLinePoint });
        }
    }

    /// <summary>
    /// Draws a fixed arm from the center to the given point, then an initial moving arm and arc.
    /// Calling UpdateAngle with the same point gives 0 degrees at first.
    /// </summary>
    private void SetRulerAngle(Vector3 centerLocalPosition, Vector3 pointLocalPosition, Vector3 orientation)
    {
        _normalLocalDirection = orientation;

        _centerCircleLocal = centerLocalPosition;
        _pointCircleLocal = pointLocalPosition;

        Vector3 localVectorFromCenterToRadiusPoint = Vector3.Normalize(_pointCircleLocal - _centerCircleLocal);

        float distanceToCam = Utils.GetDistanceFromCamera(_firstObject.transform.TransformPoint(_centerCircleLocal)) / 175f;

        SetLineAsChildAtPosition(_firstLine, _firstObject, centerLocalPosition);
        Vector3 normal = Vector3.Cross(localVectorFromCenterToRadiusPoint, _normalLocalDirection).normalized;
        var oppositePointLocal = pointLocalPosition - centerLocalPosition;
        Vector3 oppositeRightLinePoint = oppositePointLocal + distanceToCam * localVectorFromCenterToRadiusPoint + normal * distanceToCam;
        Vector3 oppositeLeftLinePoint = oppositePointLocal + distanceToCam * localVectorFromCenterToRadiusPoint - normal * distanceToCam;
        _firstLine.positionCount = 5;
        // The five points trace arm, tip, center, tip, other arm, so one polyline draws both the
        // shaft and the arrowhead.
        _firstLine.SetPositions(new Vector3[] { oppositeRightLinePoint, oppositePointLocal, Vector3.zero, oppositePointLocal, oppositeLeftLinePoint });

        SetLineAsChildAtPosition(_secondLine, _firstObject, _centerCircleLocal);
        _thirdLine.enabled = true;
        _thirdLine.gameObject.SetActive(true);
        // The arc line is pivoted at the object origin, so its positions are plain local
        // coordinates of the first object.
        SetLineAsChildAtPosition(_thirdLine, _firstObject, Vector3.zero);

        InitFacingFloatingPanelAngle(_firstObject, pointLocalPosition);

        UpdateAngle(pointLocalPosition);
    }

    private void InitFacingFloatingPanelAngle(GameObject objectLinked, Vector3 canvasPositionLocal)
    {
        CheckFloatingPanelInstantiate();
        _floatingPanel.Init(objectLinked, canvasPositionLocal, canvasPositionLocal, ComputeText(), AttachPanelPoint.TopBottomMiddle);
    }

    /// <summary>
    /// Vector3.Angle gives an unsigned angle from 0 to 180 degrees between the fixed arm and the
    /// cursor direction. The moving arm's arrowhead scales with camera distance / 100.
    /// </summary>
    private void UpdateAngle(Vector3 angleSecondPoint)
    {
        var vectorToObject = _pointCircleLocal - _centerCircleLocal;
        var vectorToCursor = angleSecondPoint - _centerCircleLocal;
        _distance = Vector3.Angle(vectorToObject, vectorToCursor);
        Vector3 localVectorFromCenterToRadiusPoint = Vector3.Normalize(angleSecondPoint - _centerCircleLocal);

        float distanceToCam = Utils.GetDistanceFromCamera(_firstObject.transform.TransformPoint(_centerCircleLocal)) / 100f;

        Vector3 normal = Vector3.Cross(localVectorFromCenterToRadiusPoint, _normalLocalDirection).normalized;
        Vector3 oppositeRightLinePoint = vectorToCursor + distanceToCam * localVectorFromCenterToRadiusPoint + normal * distanceToCam;
        Vector3 oppositeLeftLinePoint = vectorToCursor + distanceToCam * localVectorFromCenterToRadiusPoint - normal * distanceToCam;
        _secondLine.positionCount = 5;
        _secondLine.SetPositions(new Vector3[] { oppositeRightLinePoint, vectorToCursor, Vector3.zero, vectorToCursor, oppositeLeftLinePoint });

        // Index 1 is the arrow tip. Adding the pivot gives the end of each arm in the first
        // object's local space.
        Vector3 firstLineActualEndPoint = _firstLine.GetPosition(1) + _firstLine.transform.localPosition;
        Vector3 secondLineActualEndPoint = _secondLine.GetPosition(1) + _secondLine.transform.localPosition;
        List<Vector3> curvePoints = BezierCurve(firstLineActualEndPoint, secondLineActualEndPoint, _centerCircleLocal);
        _thirdLine.positionCount = curvePoints.Count;
        _thirdLine.SetPositions(curvePoints.ToArray());

        // The label goes at the middle sample of the arc. Mathf.RoundToInt keeps the index in
        // range; for example, 50 samples give 25.
        int middleIndex = Mathf.RoundToInt(curvePoints.Count / 2f);
        // The arc point is converted to world space and back into the first object's space, so the
        // panel gets coordinates in that object's frame.
        UpdateFacingFloatingPanelSecondPosition(_firstObject.transform.InverseTransformPoint(_thirdLine.transform.TransformPoint(curvePoints[middleIndex])));
    }

    /// <summary>
    /// Rotates pointA about _normalLocalDirection (through the local origin) in steps of about 2
    /// degrees until it reaches the signed angle to pointB. The step is 2 plus the fractional part
    /// of the span divided by the span. For example, a span of 45.5 gives about 2.011. Returns just
    /// pointA if no step is taken.
    /// </summary>
    private List<Vector3> GeneratePointsForCircleBetweenPoints(Vector3 pointA, Vector3 pointB, Vector3 centerCircle)
    {
        List<Vector3> vertexList = new List<Vector3>();

        float deltaShift = 2;
        float distanceOfPoints = Vector3.Distance(pointA, centerCircle) / 2;
        float angleDirectionBetweenA_B = Vector3.SignedAngle(pointA - centerCircle, pointB - centerCircle, _normalLocalDirection);

        float startAngle = Utils.SignedAngleBetweenVector3(_firstObject.transform.up, pointA - centerCircle, _normalLocalDirection);
        float endAngle = Utils.SignedAngleBetweenVector3(_firstObject.transform.up, pointB - centerCircle, _normalLocalDirection);

        if (angleDirectionBetweenA_B < 0)
        {
            float temp = startAngle;
            startAngle = endAngle;
            endAngle = temp;
        }

        float nb360 = Mathf.Abs(endAngle - startAngle);
        float shift = deltaShift + ((nb360 - (int)nb360) / nb360);

        if (angleDirectionBetweenA_B < 0)
        {
            for (float sign = 0; sign > angleDirectionBetweenA_B; sign -= shift)
            {
                vertexList.Add(GeneratePointFromAngleAndStartPoint(sign, pointA));
            }
        }
        else
        {
            for (float sign = 0; sign < angleDirectionBetweenA_B; sign += shift)
            {
                vertexList.Add(GeneratePointFromAngleAndStartPoint(sign, pointA));
            }
        }

        if (vertexList.Count == 0)
        {
            vertexList.Add(pointA);
        }

        return vertexList;
    }

    /// <summary>
    /// Quadratic Bezier built by de Casteljau. It runs from the midpoint of start and common to the
    /// midpoint of end and common, with the start/end midpoint as control. For example, with common
    /// at the origin, A=(2,0,0) and B=(0,2,0), it goes from (1,0,0) to (0,1,0) and passes
    /// (0.75,0.75,0) at t=0.5. Float accumulation of t decides whether t=1 itself is sampled.
    /// </summary>
    private List<Vector3> BezierCurve(Vector3 startPos, Vector3 endPos, Vector3 commonPoint, int smoothMinCurveVertex = 50)
    {
        Vector3 middlePointStartEnd = (startPos + endPos) / 2;
        List<Vector3> listPoints = new List<Vector3>();

        for (float t = 0; t <= 1; t += 1.0f / smoothMinCurveVertex)
        {
            Vector3 pointFirstSegment = Vector3.Lerp((startPos + commonPoint) / 2, middlePointStartEnd, t);
            Vector3 pointSecondSegment = Vector3.Lerp(middlePointStartEnd, (endPos + commonPoint) / 2, t);
            Vector3 interpolatedPoint = Vector3.Lerp(pointFirstSegment, pointSecondSegment, t);
            listPoints.Add(interpolatedPoint);
        }
        return listPoints;
    }

    private Vector3 GeneratePointFromAngleAndStartPoint(float angle, Vector3 startingPoint)
    {
        // The rotation axis passes through the local origin, not through a circle center.
        return Quaternion.AngleAxis(angle, _normalLocalDirection) * (startingPoint);
    }

    private void UpdateText()
    {
        // Also serves as the unit-change message listener.
        _floatingPanel.SetTextMessage(ComputeText());
    }

    /// <summary>
    /// Distance types share the unit formatting; curve, radius and diameter add a prefix. Angles
    /// are rounded in degrees without unit conversion. Any other type yields "-1".
    /// </summary>
    private string ComputeText()
    {
        switch (_rulerType)
        {
            case RulerType.BetweenPoints:
            case RulerType.LineEdge:
            case RulerType.BetweenPoints3Axis:
                return ComputeDistanceWithUnitMeasureAndDecimalNumber(_distance);
            case RulerType.CurveEdge:
                return "≈ " + ComputeDistanceWithUnitMeasureAndDecimalNumber(_distance);
            case RulerType.CircleEdge:
                return "R " + ComputeDistanceWithUnitMeasureAndDecimalNumber(_distance);
            case RulerType.CircleDiameterEdge:
                return "D " + ComputeDistanceWithUnitMeasureAndDecimalNumber(_distance);
            case RulerType.AngleEdge:
                return Math.Round(_distance, My3DplayerManager.Instance.RulerDecimalNumber) + "°";
            default:
                return "-1";
        }
    }

    private string ComputeDistanceWithUnitMeasureAndDecimalNumber(float distance)
    {
        // Takes the absolute value, divides by the current unit factor, and rounds to the
        // configured number of decimals. For example, -1.5 with a factor of 0.01 and one decimal
        // gives "150".
        return Math.Round(Mathf.Abs(distance) / AbstractControler.AbstractInstance.GetFactorCurrentUnitMeasure(), My3DplayerManager.Instance.RulerDecimalNumber).ToString();
    }

    public void SetAlphaValue(float alphaValue)
    {
        // Alpha is applied to the first and second lines and passed on to the panel.
        Utils.UpdateLineRendererAlphaColor(_firstLine, alphaValue);
        Utils.UpdateLineRendererAlphaColor(_secondLine, alphaValue);
        _floatingPanel.SetCanvasAndLineAlpha(alphaValue);
    }

    /// <summary>
    /// Registered with the panel in SetRulerBasePositions; all three lines get the same start and
    /// end width.
    /// </summary>
    private void UpdateLineRendererWidth(float size)
    {
        _firstLine.startWidth = size;
        _firstLine.endWidth = size;
        _secondLine.startWidth = size;
        _secondLine.endWidth = size;
        _thirdLine.startWidth = size;
        _thirdLine.endWidth = size;
    }

    /// <summary>
    /// Resetting scale and rotation makes the line's local coordinates equal its parent's local
    /// coordinates offset by the pivot. The panel and angle maths rely on this when they add line
    /// positions to localPosition.
    /// </summary>
    private void SetLineAsChildAtPosition(LineRenderer line, GameObject Object, Vector3 localPosition)
    {
        line.transform.parent = Object.transform;
        line.transform.localScale = Vector3.one;
        line.transform.localRotation = Quaternion.identity;
        line.transform.localPosition = localPosition;
    }
}
