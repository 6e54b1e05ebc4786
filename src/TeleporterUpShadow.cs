/*
 * Each frame, while enabled through ActiveShadow and while the VR rig is more than half its y
 * scale below zero, raycasts straight up and shows the shadow on the first surface hit.
 */
using UnityEngine;

public class TeleporterUpShadow : MonoBehaviour
{
    [SerializeField] GameObject _shadow;
    [SerializeField] LayerMask _layerInclude;

    bool _isVisible = false;
    bool _isActive = false;


    private void Start()
    {
        _shadow.SetActive(false);
    }

    public void ActiveShadow(bool active)
    {
        _isActive = active;
    }

    private void Update()
    {
        bool _hitFloor = false;

        // The ray starts above this object by the current POI's manual translate speed. _isVisible
        // limits SetActive calls to changes of state.
        if (_isActive && VRManager.Instance.transform.position.y < -0.5f * VRManager.Instance.transform.localScale.y)
        {
            Vector3 up = Vector3.up * ModelPreview.Instance.Scene.CurrentPOI.m_sceneCameraModel.Speeds.m_manualTranslate.y;
            if (Physics.Raycast(transform.position + up, Vector3.up, out RaycastHit hit, 1e6f, _layerInclude))
            {
                _hitFloor = true;
                _shadow.transform.position = hit.point;
            }
        }

        if (!_hitFloor && _isVisible)
        {
            _shadow.SetActive(false);
            _isVisible = false;
        }

        if (_hitFloor && !_isVisible)
        {
            _shadow.SetActive(true);
            _isVisible = true;
        }
    }
}
