/*
 * Draws a pointer line from a VR controller, either as a straight ray or as a sampled parabola,
 * and records what it hits. Init must run first: it adds the LineRenderer, creates the point list
 * and picks the start transform. A caller then sets the mode and the layer mask and calls
 * UpdateLaserPointer each frame. That call refills the shared point list, updates PointHitTpZone
 * and LastHitPoint, and redraws the line.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LaserPointerMy3dPlayer : MonoBehaviour
{
    /// <summary>
    /// Launch velocity in local space; its magnitude also fixes the speed after the 45-degree
    /// clamp.
    /// </summary>
    [SerializeField] Vector3 _initialVelocity = Vector3.forward * 100f;
    [SerializeField] Vector3 _acceleration = Vector3.up * -1f;
    [SerializeField] int _pointCount = 10;
    [SerializeField] float _pointSpacing = 0.5f;
    [SerializeField] float _LineThickness = 0.2f;

    [SerializeField] LayerMask _layerMaskIncludeThrough;
    [SerializeField] LayerMask _layerMaskIncludeCollide;
    [SerializeField] LayerMask _layerMaskObject3DOnly;

    [SerializeField] Material _material;
    [SerializeField] LaserPointerMode _defaultLaserMode;

    RaycastHit _lastHitPoint;
    bool _pointHitTpZone = false;
    /// <summary>
    /// Shared by both modes: the parabola refills it in place, while the ray mode replaces it with
    /// a two-point list.
    /// </summary>
    List<Vector3> _parabolaPoints;

    LineRenderer _lineRenderer;

    LaserPointerMode _currentLaserMode;
    /// <summary>
    /// Set only by ChangeCollisionMode or Collide3DObjectOnly, and every raycast here filters with
    /// it.
    /// </summary>
    LayerMask _currentLayerMask;

    Transform _transformStartLaser;



    public bool PointHitTpZone => _pointHitTpZone;
    public RaycastHit LastHitPoint => _lastHitPoint;




    /// <summary>
    /// Initialize the lazer pointer
    /// </summary>
    /// <param name="hand"></param>
    public void Init(AbstractVRController.HandType hand = AbstractVRController.HandType.PrimaryHand)
    {
        _currentLaserMode = _defaultLaserMode;
        _parabolaPoints = new List<Vector3>(_pointCount);

    
        _lineRenderer = gameObject.AddComponent<LineRenderer>();
        _lineRenderer.material = _material;
        _lineRenderer.widthMultiplier = _LineThickness;
        _lineRenderer.positionCount = 0;

        _transformStartLaser = VRManager.Instance.VrController.GetControllerByHandType(hand).transform;
    }


    /// <summary>
    /// Change the laser mode on the LaserPointer
    /// </summary>
    /// <param name="newMode"></param>
    public void ChangeLaserMode(LaserPointerMode newMode)
    {
        _currentLaserMode = newMode;
    }

    /// <summary>
    /// Change the layer conflict
    /// </summary>
    /// <param name="collisionMode"></param>
    public void ChangeCollisionMode(TeleportCollisionMode collisionMode)
    {
        // Collision modes other than Through and Collide leave the current mask unchanged.
        if (collisionMode == TeleportCollisionMode.Through)
        {
            _currentLayerMask = _layerMaskIncludeThrough;
            return;
        }
        if (collisionMode == TeleportCollisionMode.Collide)
        {
            _currentLayerMask = _layerMaskIncludeCollide;
            return;
        }
    }


    /// <summary>
    /// Change the layer that the pointer can collide with
    /// </summary>
    public void Collide3DObjectOnly()
    {
        _currentLayerMask = _layerMaskObject3DOnly;
    }


    /// <summary>
    /// Update the laser pointer
    /// </summary>
    public void UpdateLaserPointer()
    {
        if (_currentLaserMode == LaserPointerMode.Parabolic)
        {
            // The field stays in local space and only this copy is turned into world space each
            // frame.
            Vector3 worldVelocity = transform.TransformDirection(_initialVelocity);
            worldVelocity = ClampInitialVelocity(worldVelocity);

            // The parabola starts at this object's own position, whereas the ray starts at the
            // controller transform chosen in Init.
            _pointHitTpZone = CalculateParabolicCurve(transform.position, worldVelocity);
        }
        else if (_currentLaserMode == LaserPointerMode.Ray)
        {
            Vector3 p1 = _transformStartLaser.position;
            Vector3 p2 = _transformStartLaser.TransformDirection(Vector3.forward);

            // When nothing is hit, the point list keeps its previous contents, so the last drawn
            // line stays. The 1e9 distance is effectively unbounded.
            _pointHitTpZone = Physics.Raycast(p1, p2, out RaycastHit hit, 1e9f, _currentLayerMask);
            if (_pointHitTpZone)
            {
                _lastHitPoint = hit;
                _parabolaPoints = new List<Vector3>() { p1, hit.point };
            }
        }

        UpdateLineRenderer(_parabolaPoints);
    }

    /// <summary>
    /// Draws a straight segment to the given point without raycasting, leaving PointHitTpZone and
    /// LastHitPoint untouched.
    /// </summary>
    public void UpdateLaserEndpositionOnly(Vector3 EndPosition)
    {
        List<Vector3> _Points = new List<Vector3>() { _transformStartLaser.position, EndPosition };
        UpdateLineRenderer(_Points);
    }


    private Vector3 ClampInitialVelocity(Vector3 velocity)
    {
        Vector3 projOnFloor = Utils.ProjectVectorOntoPlane(Vector3.up, velocity);  // On prend la projection sur le plan de la velocity
        float angle = Vector3.Angle(projOnFloor, velocity);                        // On prend l'angle entre la proj et la velocity

        // Vector3.Angle is unsigned, so this test negates the angle for velocities below the
        // horizontal, leaving positive angles for upward aims. For a forward projection (0,0,1),
        // adding up gives a dot of -1 and the sign stays; adding down gives +1 and it flips.
        if (Vector3.Dot(Vector3.Cross(Vector3.up, projOnFloor), Vector3.Cross(projOnFloor, velocity)) > 0)
            angle *= -1;

        if (angle > 45)
        {
            // Only upward aims steeper than 45 degrees are reduced. At 60 degrees t is 0.75, and
            // slerping three quarters of the way from the horizontal gives 45 degrees. Slerp also
            // blends lengths, so the result is renormalized and rescaled to the configured launch
            // speed.
            velocity = Vector3.Slerp(projOnFloor, velocity, (45f / angle));
            velocity /= velocity.magnitude;
            velocity *= this._initialVelocity.magnitude;
            angle = 45;
        }

        return velocity;
    }


    private bool CalculateParabolicCurve(Vector3 p0, Vector3 v0)
    {
        _parabolaPoints.Clear();

        // Start the parabola from the camera
        _parabolaPoints.Add(p0);
        Vector3 lastPoint = p0;
        float time = 0f;

        for (int i = 0; i < _pointCount; i++)
        {
            // The time step is _pointSpacing divided by the derivative's magnitude at the current
            // time, so faster stretches of the curve get shorter steps.
            time += _pointSpacing / Utils.ParabolicCurveDeriv(v0, _acceleration, time).magnitude;
            Vector3 newPoint = Utils.ParabolicCurve(p0, v0, _acceleration, time);

            // Each segment between samples is raycast, and the first hit ends the list at the hit
            // point; a hit exactly at the origin still returns false. With no hit, the list holds
            // _pointCount + 1 points and the method returns false.
            if (Linecast(lastPoint, newPoint, out Vector3 hitPoint))
            {
                _parabolaPoints.Add(hitPoint);
                return hitPoint != Vector3.zero;
            }

            _parabolaPoints.Add(newPoint);
            lastPoint = newPoint;
        }

        return false;
    }


    private bool Linecast(Vector3 p1, Vector3 p2, out Vector3 hitPoint)
    {
        RaycastHit hit;
        Vector3 dir = p2 - p1;
        float distance = dir.magnitude;
        dir = dir / distance;

        if (Physics.Raycast(p1, dir, out hit, distance, _currentLayerMask))
        {
            // Also stores the hit for LastHitPoint as a side effect.
            _lastHitPoint = hit;
            hitPoint = hit.point;
            return true;
        }

        hitPoint = Vector3.zero;
        return false;
    }


    public void SetColor(Color color)
    {
        _lineRenderer.startColor = color;
        _lineRenderer.endColor = color;
    }

    public void ShowHideLineRenderer(bool show)
    {
        _lineRenderer.enabled = show;
    }

    private void UpdateLineRenderer(List<Vector3> points)
    {
        // The count is set first so every SetPosition index below it is valid.
        _lineRenderer.positionCount = points.Count;

        for (int i = 0; i < points.Count; i++)
            _lineRenderer.SetPosition(i, points[i]);
    }
}
