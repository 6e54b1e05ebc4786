/*
 * Draws a world-space panel joined by a line to a point on a linked object, keeps the panel facing
 * the viewer and scales it with the viewer's distance. Init stores the objects, colours and text,
 * then a coroutine waits to the end of the frame and calls SetPositionAndLineRenderer. That call
 * places child anchor objects under the linked objects, sizes the canvas from the model bounds and
 * a screen measurement, and records the baseline distance. Only after that is _isInit set, and
 * from then on LateUpdate runs UpdateTransform, which refreshes pose, scale, line and attachment
 * only when the camera or an anchor has moved. Subclasses make the call to Init and may override
 * the virtual sizing, width and movement hooks.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractFacingFloatingPanelAndLine : MonoBehaviour
{
    #region Attribute

    [SerializeField]
    protected LineRenderer _lineRenderer;

    [SerializeField]
    protected Image _imageBackground;

    [SerializeField]
    protected Canvas _canvas;

    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private TextMeshProUGUI _message;

    [SerializeField]
    private Color _textDarkColor;

    [SerializeField]
    private Color _textBrightColor;

    [SerializeField]
    private Transform _middleLeftObject;
    [SerializeField]
    private Transform _middleRightObject;
    [SerializeField]
    private Transform _topMiddleObject;
    [SerializeField]
    private Transform _bottomMiddleObject;

    private Transform _mainCameraTransform;

    private RectTransform _rectTransformCanvas;

    [SerializeField]
    protected Transform _panelTransform;

    /// <summary>
    /// Local offset of the line start on the first linked object, kept from Init.
    /// </summary>
    protected Vector3 _startLineLocalPosition = Vector3.zero;
    /// <summary>
    /// Set through SetVisible; while false, UpdateTransform does nothing, so the panel stops
    /// following the camera.
    /// </summary>
    protected bool _isVisible = true;

    /// <summary>
    /// Clamp bounds for the canvas width in SetSizeCanvas; reaching the maximum also switches the
    /// message's ContentSizeFitter to unconstrained.
    /// </summary>
    private float _maximunWidth = 480f;
    private float _minimumWidth = 25f;

    /// <summary>
    /// Line block size per unit of camera distance: at 20 units the first size in UpdateTransform
    /// is 0.02, with 0.01 as the floor.
    /// </summary>
    private float _widthLineFactor = 0.001f;

    /// <summary>
    /// Target gap in screen pixels between the left and right middle markers when the panel is
    /// first placed.
    /// </summary>
    private float _initialSizeOnScreen = 480f;
    /// <summary>
    /// Model bounds diagonal that maps to a canvas base scale of 1; a diagonal of 10000 gives a
    /// base scale of 2.
    /// </summary>
    private float _referenceBoundsLimitsMagnitude = 5000f;

    /// <summary>
    /// Camera pose from the last refresh; UpdateTransform compares against it to skip frames where
    /// nothing moved.
    /// </summary>
    private Vector3 _lastPositionCamera = Vector3.zero;
    private Quaternion _lastRotationCamera = Quaternion.identity;

    private Vector3 _lastEndLinePosition = Vector3.zero;

    /// <summary>
    /// Panel position right after placement; distance scaling pushes the panel out from the line
    /// start relative to this point.
    /// </summary>
    private Vector3 _initialPosition;

    /// <summary>
    /// Empty anchor objects parented to the linked objects, so their world positions follow those
    /// objects as they move.
    /// </summary>
    protected Transform _childStartPositionTransform;

    protected Transform _childEndPositionTransform;

    #region VR

    /// <summary>
    /// Canvas-to-camera distance and screen-derived scale captured at placement; together they are
    /// the baseline for distance scaling.
    /// </summary>
    private float _initialDist;
    private float _initialScale;
    protected float _factorScaleVR = 1.5f; 

    #endregion

    /// <summary>
    /// Base canvas scale, replaced in SetPositionAndLineRenderer by a uniform scale taken from the
    /// model bounds.
    /// </summary>
    private Vector3 _scaleBaseCanvas = new Vector3(-1, 1, 1);

    public float CanvasGroupAlpha => _canvasGroup.alpha;

    public bool IsInit => _isInit;

    public bool IsVisible => _isVisible;

    #endregion

    #region Public Methods
    protected GameObject _firstObject, _secondObject;

    protected bool _isInit = false;

    protected bool _isInitializing = false;

    #endregion
    /// <summary>
    /// When true, the panel follows the end anchor on each refresh and the line is redrawn between
    /// both anchors.
    /// </summary>
    protected bool _moveLineLocalWithObjectTransform;

    /// <summary>
    /// Selects which pair of edge markers AttachedCanvasToLine aligns with the panel point; other
    /// values leave the canvas where it is.
    /// </summary>
    protected AttachPanelPoint _attachpoint;

    /// <summary>
    /// Must be called once. The panel is only usable after the coroutine started at the end sets
    /// _isInit, so IsInit stays false for at least one frame.
    /// </summary>
    protected void Init(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameobject, Vector3 endLinePosition, string textMessage, bool isTextId = false, Color? backgroundColor = null)
    {
        if (_isInitializing || _isInit)
        {
            Debug.LogError("Facing Floating Panel try to initialize twice! Should not happen");
            return;
        }

        _isInitializing = true;
        _firstObject = linkedGameObject;
        _secondObject = secondLinkedGameobject;

        _startLineLocalPosition = startLinePosition;

        _canvas.worldCamera = Camera.main;
        // Distances are measured from the VR fixed base, while screen projections below use
        // Camera.main.
        _mainCameraTransform = VRManager.Instance.FixedBase.transform;

        _rectTransformCanvas = _canvas.GetComponent<RectTransform>();

        // Gives this line its own material so the colour and alpha changes below reach only this
        // panel's line.
        _lineRenderer.material = new Material(_lineRenderer.material);

        // With a custom background, the line takes its RGB but starts at alpha 0; without one,
        // both are white and made fully opaque at once.
        if (backgroundColor != null)
        {
            _imageBackground.color = (Color)backgroundColor;
            _lineRenderer.material.color = new Color(_imageBackground.color.r, _imageBackground.color.g, _imageBackground.color.b, 0);
        }
        else
        {
            _imageBackground.color = Color.white;
            _lineRenderer.material.color = Color.white;
            SetCanvasAndLineAlpha(1);
        }

        SetTextMessage(textMessage, isTextId);

        SetTextColor();

        InitVR();

        StartCoroutine(ScaleAndAttachCanvasToLineCoroutine(linkedGameObject, startLinePosition, secondLinkedGameobject, endLinePosition));
    }

    /// <summary>
    /// The anchors live under the linked objects, not under this panel, so they are removed here or
    /// they would stay behind when the panel goes.
    /// </summary>
    private void OnDestroy()
    {
        if (_childStartPositionTransform != null)
            Destroy(_childStartPositionTransform.gameObject);
        if (_childEndPositionTransform != null)
            Destroy(_childEndPositionTransform.gameObject);
    }

    #region Private Methods

    private void LateUpdate()
    {
        UpdateTransform();
    }

    private IEnumerator ScaleAndAttachCanvasToLineCoroutine(GameObject LinkedObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition)
    {
        // Waiting to the end of the frame lets layout settle before the screen measurements in
        // SetPositionAndLineRenderer.
        yield return new WaitForEndOfFrame();

        SetPositionAndLineRenderer(LinkedObject, startLinePosition, secondLinkedGameObject, endLinePosition);

        SetSizeCanvas(0);

        _isInit = true;
        _isInitializing = false;

        CameraManager.Instance.UnFreezeCamRender();
    }

    protected void SetPositionAndLineRenderer(GameObject linkedGameObject, Vector3 startLinePosition, GameObject secondLinkedGameObject, Vector3 endLinePosition)
    {
        // Earlier anchors are destroyed first, so repeated placement leaves one start and one end
        // anchor.
        if (_childStartPositionTransform != null)
            Destroy(_childStartPositionTransform.gameObject);
        _childStartPositionTransform = CreateGameObjectAtLocalPositionWithName("StartLineTemp", startLinePosition, linkedGameObject.transform);

        if (_childEndPositionTransform != null)
            Destroy(_childEndPositionTransform.gameObject);
        _childEndPositionTransform = CreateGameObjectAtLocalPositionWithName("EndLineTemp", endLinePosition, secondLinkedGameObject.transform);

        transform.position = _childStartPositionTransform.position;
        _panelTransform.position = secondLinkedGameObject.transform.TransformPoint(endLinePosition);

        // The canvas base scale follows model size: the bounds diagonal divided by 5000.
        float scale = AbstractControler.AbstractInstance.GetCurrentModelLimits().GetBoundsLimits().size.magnitude / _referenceBoundsLimitsMagnitude;
        _scaleBaseCanvas = Vector3.one * scale;
        _canvas.transform.localScale = _scaleBaseCanvas;

        _canvas.transform.LookAt(_mainCameraTransform, _mainCameraTransform.up);


        // Keeps the panel above a third of the player height: with floor 0 and player size 1.8, a
        // panel below 0.6 is lifted to 0.9.
        if (_panelTransform.position.y < VRManager.Instance.YFloorPosition + VRManager.Instance.PlayerSize / 3)
        {
            _panelTransform.position = new Vector3(_panelTransform.position.x, VRManager.Instance.YFloorPosition + VRManager.Instance.PlayerSize / 2, _panelTransform.position.z);
        }

        

        _initialPosition = _panelTransform.position;

        // Both markers are projected to the screen and their horizontal gap sets the scale: a 240
        // px gap gives 480 / 240 = 2, times 1.5, for 3.
        Vector2 pointRightText = RectTransformUtility.WorldToScreenPoint(Camera.main, _middleLeftObject.transform.position);
        Vector2 pointLeftText = RectTransformUtility.WorldToScreenPoint(Camera.main, _middleRightObject.transform.position);
        var distanceX = Mathf.Abs(pointRightText.x - pointLeftText.x);
        _initialScale = _initialSizeOnScreen / distanceX;
        _initialScale *= _factorScaleVR;

        _canvas.transform.localScale = _scaleBaseCanvas * _initialScale;

        // Line points are given relative to this object's position, running from the start anchor
        // to the panel.
        _lineRenderer.SetPositions(new Vector3[2] { Vector3.zero, _panelTransform.position - transform.position });

        AttachedCanvasToLine();

        // Clearing the stored camera pose makes the next UpdateTransform treat the camera as moved
        // and run a full refresh.
        _lastPositionCamera = Vector3.zero;
        _lastRotationCamera = Quaternion.identity;
        _initialDist = Vector3.Distance(_canvas.transform.position, _mainCameraTransform.position);
    }



    /// <summary>
    /// Runs every LateUpdate, after the objects and camera have moved for the frame.
    /// </summary>
    private void UpdateTransform()
    {
        if (_isInit && _isVisible && _childStartPositionTransform != null)
        {
            if (_lastPositionCamera != _mainCameraTransform.position ||
            _lastRotationCamera != _mainCameraTransform.rotation ||
            transform.position != _childStartPositionTransform.position ||
            (_moveLineLocalWithObjectTransform && _childEndPositionTransform.position != _lastEndLinePosition))
            {
                // The hook for subclasses fires only when an anchor moved, not for a camera-only
                // change.
                bool objectHasMoved = (transform.position != _childStartPositionTransform.position || _childEndPositionTransform.position != _lastEndLinePosition);

                transform.position = _childStartPositionTransform.position;

                // This first size only sets the overlap added at both line ends in follow mode; it
                // is replaced further down before the width is set.
                float size = Mathf.Max(Mathf.Abs(Vector3.Distance(_mainCameraTransform.position, transform.position) * _widthLineFactor), 0.01f);
                if (objectHasMoved)
                    ObjectsPositionsHaveBeenUpdated();

                if (_moveLineLocalWithObjectTransform)
                {
                    _panelTransform.position = _childEndPositionTransform.position;
                    Vector3 lineBlocSize = (_panelTransform.position - transform.position).normalized * size;
                    _lineRenderer.SetPositions(new Vector3[2] { -lineBlocSize / 2, _panelTransform.position - transform.position + lineBlocSize / 2 });
                }


                // For top/bottom attachment, the panel point sits halfway between both anchors.
                if (_attachpoint == AttachPanelPoint.TopBottomMiddle)
                {
                    _panelTransform.position = (_childStartPositionTransform.position + _childEndPositionTransform.position) / 2;
                }


                // The width passed on is the z gap to the camera divided by 300, never less than
                // 10: a gap of 3300 gives 11, and any gap up to 3000 gives 10.
                size = Mathf.Max((_mainCameraTransform.position.z - transform.position.z) / 300, 10);

                // The canvas looks at a point half a player height above the camera.
                _canvas.transform.LookAt(_mainCameraTransform.position + new Vector3(0, VRManager.Instance.PlayerSize / 2, 0));

                if (_lastPositionCamera != _mainCameraTransform.position)
                {
                    float currentDist = Vector3.Distance(_canvas.transform.position, _mainCameraTransform.position);
                    // Scale only grows with distance: at twice the first distance the canvas is
                    // twice its first size, and closer than that it stays at its first size.
                    _canvas.transform.localScale = _scaleBaseCanvas * _initialScale * Mathf.Max(1, currentDist / _initialDist);

                    if(currentDist > _initialDist)
                    {
                        // The panel's first offset from the start point grows with the distance, so
                        // the panel moves along its line.
                        _panelTransform.position = transform.position + (_initialPosition - transform.position) * currentDist / _initialDist;
                        _lineRenderer.SetPositions(new Vector3[2] { Vector3.zero, _panelTransform.position - transform.position });
                    }
                }

                UpdateWidthLineRenderer(size);

                AttachedCanvasToLine();

                _lastPositionCamera = _mainCameraTransform.position;
                _lastRotationCamera = _mainCameraTransform.rotation;
                _lastEndLinePosition = _childEndPositionTransform.position;
            }
        }
    }

    /// <summary>
    /// Shifts the canvas by the gap between the panel point and one marker, so that marker lands on
    /// the panel point; the marker chosen is on the side facing the line start on screen.
    /// </summary>
    protected void AttachedCanvasToLine()
    {
        Vector3 firstObjectScreenPosition = Camera.main.WorldToScreenPoint(transform.position);
        Vector3 secondObjectScreenPosition = Camera.main.WorldToScreenPoint(_panelTransform.position);

        if (_attachpoint == AttachPanelPoint.LeftRight)
        {
            // With the line start to the right of the panel on screen, the right middle marker is
            // aligned, so the line meets the panel's right edge.
            if (firstObjectScreenPosition.x > secondObjectScreenPosition.x)
            {
                _rectTransformCanvas.position += (_panelTransform.transform.position - _middleRightObject.position);
            }
            else
            {
                _rectTransformCanvas.position += (_panelTransform.transform.position - _middleLeftObject.position);
            }
        }
        else if (_attachpoint == AttachPanelPoint.TopBottomMiddle)
        {
            if (firstObjectScreenPosition.y > secondObjectScreenPosition.y)
            {
                _rectTransformCanvas.position += (_panelTransform.transform.position - _topMiddleObject.position);
            }
            else
            {
                _rectTransformCanvas.position += (_panelTransform.transform.position - _bottomMiddleObject.position);
            }
        }
    }

    /// <summary>
    /// Width is the larger of customSize and the message width, clamped to 25..480, plus a margin
    /// of 10: a 600-wide message gives a 490-wide canvas.
    /// </summary>
    protected virtual void SetSizeCanvas(float customSize = 0)
    {

        float size = _message.GetComponent<RectTransform>().sizeDelta.x;

        float messageSize = Mathf.Max(Mathf.Min(Mathf.Max(customSize, size), _maximunWidth), _minimumWidth);
        if (messageSize == _maximunWidth)
        {
            _message.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        }


        _rectTransformCanvas.sizeDelta = new Vector2(messageSize + 10, _rectTransformCanvas.sizeDelta.y);
    }

    protected virtual void ObjectsPositionsHaveBeenUpdated()
    {

    }

    /// <summary>
    /// Both ends get the same width; subclasses may override this to shape the line differently.
    /// </summary>
    protected virtual void UpdateWidthLineRenderer(float size)
    {
        _lineRenderer.startWidth = size;
        _lineRenderer.endWidth = size;
    }

    public void SetVisible(bool isVisible)
    {
        _isVisible = isVisible;
    }

    /// <summary>
    /// For a text id, a LanguageText component is added and given the id only if the language
    /// manager returns a non-empty string for it; otherwise the text is written directly.
    /// </summary>
    public void SetTextMessage(string text, bool isTextId = false)
    {
        if (isTextId)
        {
            LanguageText languageText = _message.gameObject.AddComponent<LanguageText>();
            languageText._convertUrl = true;
            if (LangManager.Instance.GetString(text) != string.Empty)
            {
                languageText.ChangeLanguageText(text);
            }
        }
        else
        {
            _message.gameObject.GetComponent<TextMeshProUGUI>().text = text;
        }
    }

    private void SetTextColor()
    {
        _message.color = GetTextColorWithBackgroundLuminosity();
    }

    /// <summary>
    /// A background brightness above 0.5 picks the dark text colour; otherwise the bright one is
    /// used.
    /// </summary>
    public Color GetTextColorWithBackgroundLuminosity()
    {
        if (Utils.GetColorBrigthness(_imageBackground.color) > .5)
            return _textDarkColor;
        else
            return _textBrightColor;
    }

    public void SetCanvasAndLineAlpha(float alphaValue)
    {
        _canvasGroup.alpha = alphaValue;
        _lineRenderer.material.color = new Color(_lineRenderer.material.color.r, _lineRenderer.material.color.g, _lineRenderer.material.color.b, _imageBackground.color.a * alphaValue);
    }

    /// <summary>
    /// Resets the local transform before setting the position, so the anchor sits exactly at
    /// localPosition in the parent's space.
    /// </summary>
    protected Transform CreateGameObjectAtLocalPositionWithName(string name, Vector3 localPosition, Transform parent)
    {
        Transform child = new GameObject(name).transform;
        child.parent = parent;
        child.localPosition = Vector3.zero;
        child.localScale = Vector3.one;
        child.localRotation = Quaternion.identity;
        child.localPosition = localPosition;
        // The tag must exist in the project's tag list, as Unity throws when an undefined tag is
        // assigned.
        child.tag = "AnimationObject";
        return child;
    }

    /// <summary>
    /// Mirrors the canvas's first child on x; virtual so subclasses can change it.
    /// </summary>
    protected virtual void InitVR()
    {
        _canvas.transform.GetChild(0).transform.localScale = new Vector3(-1, 1, 1);
    }


    #endregion
}
