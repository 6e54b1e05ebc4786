/*
 * Shows a flat marker for a POI and swaps its meshes between two material sets, "front" and
 * "behind", while DOTween blinks the outer circle. UpdatePositionWithCamera places the marker
 * inside the environment's bounds, switches it to front and starts the blink. UpdateWhenTeleport
 * then stops the blink and switches to behind once the teleporter reaches the zone. _isBehindMat
 * records which set is assigned, and the two blinking flags track a running tween on each
 * outer-circle material.
 */
using DG.Tweening;
using UnityEngine;

public class VRZonePoi : MonoBehaviour
{
    [SerializeField] Color _colorCylinderCenter;
    [SerializeField] Color _colorOuterCircle1;
    [SerializeField] Color _colorOuterCircle2;

    [SerializeField] float _colorBlinkDuration = 0.5f;
    [SerializeField] float _sizeZoneFactor = 2f;

    [SerializeField] MeshRenderer _cylinderMesh;
    [SerializeField] MeshRenderer _outerCircleMesh;

    [SerializeField] Material _materialCylinderFront;
    [SerializeField] Material _materialCylinderBehind;
    [SerializeField] Material _materialOuterCircleFront;
    [SerializeField] Material _materialOuterCircleBehind;

    bool _alreadyInZone = false;
    bool _isBehindMat = false;
        
    bool _isBlinkingBehind = false;
    bool _isBlinkingFront = false;

    Transform _environmentTransform;


    private void Awake()
    {
        // Both variants start with the same colors, so swapping materials changes how the mesh is
        // drawn, not its color.
        _materialCylinderFront.color = _colorCylinderCenter;
        _materialCylinderBehind.color = _colorCylinderCenter;
        _materialOuterCircleFront.color = _colorOuterCircle1;
        _materialOuterCircleBehind.color = _colorOuterCircle1;
    }

    /// <summary>
    /// Make the zone blink
    /// </summary>
    public void StartBlink()
    {
        if (_isBehindMat && !_isBlinkingBehind)
        {
            _isBlinkingBehind = true;
            _materialOuterCircleBehind.color = _colorOuterCircle1;
            // Loops of -1 with Yoyo cycle endlessly between the two outer colors, taking
            // _colorBlinkDuration each way.
            _materialOuterCircleBehind.DOColor(_colorOuterCircle2, _colorBlinkDuration).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }
        else if (!_isBehindMat && !_isBlinkingFront)
        {
            _isBlinkingFront = true;
            _materialOuterCircleFront.color = _colorOuterCircle1;
            _materialOuterCircleFront.DOColor(_colorOuterCircle2, _colorBlinkDuration).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Stop blinking
    /// </summary>
    public void StopBlink()
    {
        // Stops only the tween on the material currently assigned; a tween on the other variant
        // keeps running.
        if (_isBehindMat && _isBlinkingBehind)
        {
            _isBlinkingBehind = false;
            _materialOuterCircleBehind.DOKill();
            // Ends on the second color rather than restoring the first.
            _materialOuterCircleBehind.color = _colorOuterCircle2;
        }
        else if (!_isBehindMat && _isBlinkingFront)
        {
            _isBlinkingFront = false;
            _materialOuterCircleFront.DOKill();
            _materialOuterCircleFront.color = _colorOuterCircle2;
        }
    }


    /// <summary>
    /// Set the visible mode in front of all
    /// </summary>
    public void SetMaterialRenderQueueInFrontOfAll()
    {
        if (_isBehindMat)
        {
            _cylinderMesh.material = _materialCylinderFront;
            _outerCircleMesh.material = _materialOuterCircleFront;
        }
        _isBehindMat = false;
    }

    /// <summary>
    /// Set the visible mode behind all
    /// </summary>
    public void SetMaterialRenderQueueBehindAll()
    {
        if (!_isBehindMat)
        {
            _cylinderMesh.material = _materialCylinderBehind;
            _outerCircleMesh.material = _materialOuterCircleBehind;
        }
        _isBehindMat = true;
    }


    /// <summary>
    /// Init the POI zone for Visual and teleportation
    /// </summary>
    /// <param name="scale"></param>
    /// <param name="environmentTransform"></param>
    public void InitZonePoi(Vector3 scale, Transform environmentTransform)
    {
        // Flattened to 0.01 in y; a scale of (3, y, 3) with the default factor 2 gives (6, 0.01,
        // 6).
        transform.localScale = new Vector3(scale.x * _sizeZoneFactor, 0.01f, scale.z * _sizeZoneFactor);
        _environmentTransform = environmentTransform;
    }

    public void UpdatePositionWithCamera()
    {
        if (_environmentTransform != null)
        {
            Vector3 camPos = CameraManager.Instance.GetCamPos();
            // Lifted above the floor by a thousandth of the rig's y scale.
            camPos.y = VRManager.Instance.YFloorPosition + VRManager.Instance.transform.localScale.y * 0.001f;

            // localScale already includes _sizeZoneFactor, so the radius is half of it: a
            // scale of 1 with factor 2 gives localScale 2 and radius 1.
            float zoneRadius = transform.localScale.x / 2;
            // Treats the environment's position as its center and its localScale as its size. For
            // an environment at x=0 with scale 10 and a zone radius of 1, x is limited to -4..4.
            camPos.x = Mathf.Clamp(camPos.x, _environmentTransform.position.x - _environmentTransform.localScale.x / 2f + zoneRadius, _environmentTransform.position.x + _environmentTransform.localScale.x / 2f - zoneRadius);
            camPos.z = Mathf.Clamp(camPos.z, _environmentTransform.position.z - _environmentTransform.localScale.z / 2f + zoneRadius, _environmentTransform.position.z + _environmentTransform.localScale.z / 2f - zoneRadius);

            transform.position = camPos;
            transform.localEulerAngles = new Vector3(0, CameraManager.Instance.GetMainCamera().transform.rotation.eulerAngles.y, 0);

            // Cleared so the next teleport onto the zone switches materials again.
            _alreadyInZone = false;
            SetMaterialRenderQueueInFrontOfAll();
            StartBlink();
        }
    }

    public void UpdateYPosition()
    {
        transform.position = new Vector3(transform.position.x, VRManager.Instance.YFloorPosition + VRManager.Instance.transform.localScale.y * 0.001f, transform.position.z);
    }


    /// <summary>
    /// Update the material of the POI zone when teleporter homming in it
    /// </summary>
    /// <param name="tpOnZone"></param>
    public void UpdateWhenTeleport(bool tpOnZone)
    {
        if (tpOnZone)
        {
            if (!_alreadyInZone)
            {
                _alreadyInZone = true;
                // StopBlink runs before the switch to behind, so it still sees the front material
                // and kills that tween.
                StopBlink();
                SetMaterialRenderQueueBehindAll();
            }
            else return;
        }
        else
        {
            // _alreadyInZone is not cleared here, so leaving the zone keeps the behind state; only
            // UpdatePositionWithCamera resets it.
            if (_alreadyInZone)
            {
                StopBlink();
                SetMaterialRenderQueueBehindAll();
            }
        }
    }
}
