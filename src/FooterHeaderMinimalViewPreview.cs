/*
 * Drives a compact header-and-footer overlay for the 3D player that reacts to where the mouse
 * pointer is. Awake turns inspector sizes into screen-space rectangles once and sets up the
 * recording look. Update then tests Input.mousePosition against those rectangles every frame,
 * flips the animator's Fade and ProgressBarOpen bools, and stops the record knob tween once
 * recording has ended. Init and UpdateFooterWithCurrentPoi add a segmented progress bar to the
 * base footer: one clickable step button and one separator per poi, reused across sequences, with
 * separators coloured by how far the current step has got.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FooterHeaderMinimalViewPreview : AbstractFooterViewPreview
{
    #region inspector parameters

    //minimal animator
    [SerializeField] private Animator _titleMinimalAnimator;
    //minimal title text
    [SerializeField] private LanguageText _titleMinimalLanguageText;

    //minimal text next title
    [SerializeField] private LanguageText _nextTitleMinimalLanguageText;

    //minimal play button
    [SerializeField] private GameObject _PlayMinimalButton;
    
    //minimal pause button
    [SerializeField] private GameObject _PauseMinimalButton;
    
    //minimal replay button
    [SerializeField] private GameObject _ReplayMinimalButton;

    //minimal more info image which request you to show or hide a panel containing a description of the current station pois
    [SerializeField] private Image _moreInfoMinimalImage;
    
    

    [SerializeField] private GameObject _optionsButton;
    [SerializeField] private GameObject _popupOptions;

    
    
    /// <summary>
    /// Index 0 of each list is the template set in the inspector and the rest are its clones. The
    /// lists live across Init calls, so a later sequence reuses existing objects and only clones
    /// more when it has more steps.
    /// </summary>
    private List<Image> _separators = new List<Image>();
    private List<Button> _steps = new List<Button>();
    [SerializeField] private Color pastStepColor = Color.white;
    [SerializeField] private Color nextStepColor = Color.black;

    [SerializeField]
    private RectTransform _footerRectTransform;

    [SerializeField]
    private float _footerFadeZoneHeight;

    [SerializeField]
    private float _footerProgressBarHeight;

    [SerializeField]
    private GameObject _footerInfo;

    [SerializeField]
    private Vector2 _headerFadeZone;

    #region Progress Bar

    [SerializeField]
    private Image _progressBar;

    [SerializeField]
    private Image _separatorProgressBar;
    [SerializeField]
    private Transform _separatorContainer;

    [SerializeField]
    private Button _stepProgressBar;
    [SerializeField]
    private Transform _stepsContainer;
	
    #endregion

    #region Notification record

    [SerializeField]
    private CanvasGroup _container;
    [SerializeField]
    private GameObject _notificationRecord;
    [SerializeField]
    private GameObject _antiClic;
    [SerializeField]
    private Image _knobRecord;
    private Tweener _knobTweenRecord;
	#endregion
    #endregion

    #region Areas

    /// <summary>
    /// Screen-pixel rectangles with a bottom-left origin, matching Input.mousePosition. They are
    /// computed once in Awake from the Screen size and the view's scale at that moment.
    /// </summary>
    private Rect _footerFadeScreenRect;
    private Rect _footerOpenProgressBarScreenRect;
    private Rect _footerCloseProgressBarScreenRect;
    private Rect _headerFadeScreenRect;

    /// <summary>
    /// These mirror the animator bools so that Update calls SetBool only when a value actually
    /// changes.
    /// </summary>
    private bool _isFade;
    private bool _isProgressBarExpand;

    #endregion

    #region header's properties

    protected override Animator _titleAnimator
    {
        get { return _titleMinimalAnimator; }
    }
    
    protected override LanguageText _titleLanguageText
    {
        get { return _titleMinimalLanguageText; }
    }

    protected override LanguageText _nextTitleLanguageText
    {
        get { return _nextTitleMinimalLanguageText; }
    }

    /// <summary>
    /// Get concerned buttons
    /// </summary>
    protected override GameObject _PlayButton
    {
        get { return _PlayMinimalButton; }
    }
    
    protected override GameObject _PauseButton
    {
        get { return _PauseMinimalButton; }
    }
    
    protected override GameObject _ReplayButton
    {
        get { return _ReplayMinimalButton; }
    }

    protected override Image _moreInfoImage
    {
        get { return _moreInfoMinimalImage; }
    }
    #endregion

    private void Awake()
    {
        RectTransform _viewRectTransform = GetComponent<RectTransform>();

        // Inspector heights are in canvas units and are multiplied by the view's y scale to get
        // pixels. For example, a fade zone of 80 at a scale of 1.5 covers the bottom 120 pixels
        // across the full screen width.
        _footerFadeScreenRect = new Rect(0, 0, Screen.width, _footerFadeZoneHeight * _viewRectTransform.localScale.y);
        // The collapsed hover strip starts just above the title bar and the expanded one just
        // above the whole footer, so each strip follows the edge that is visible in its
        // description state.
        _footerCloseProgressBarScreenRect = new Rect(0, _TitleBarRectTransform.sizeDelta.y * _viewRectTransform.localScale.y, Screen.width, _footerProgressBarHeight * _viewRectTransform.localScale.y);
        _footerOpenProgressBarScreenRect = new Rect(0, _footerRectTransform.sizeDelta.y * _viewRectTransform.localScale.y, Screen.width, _footerProgressBarHeight * _viewRectTransform.localScale.y);
        Vector2 headerScale = new Vector2(_headerFadeZone.x * _viewRectTransform.localScale.x, _headerFadeZone.y * _viewRectTransform.localScale.y);
        // The header zone sits in the top-right corner: its origin is the screen size minus the
        // scaled zone size.
        _headerFadeScreenRect = new Rect(Screen.width - headerScale.x, Screen.height - headerScale.y, headerScale.x, headerScale.y);

        InitNotificationRecorder();
    }

    public override void Init(List<ModelScenePOI> pois)
    {
        base.Init(pois);

        // The base Init runs first, so the step count and description state are set before the
        // segmented bar is built from the same poi list.
        InitProgressBar(pois);
    }

    private void Update()
    {
        Vector2 mousePosition = Input.mousePosition;

        // The hover zones that apply depend on the description panel. When it is closed, the fade
        // zones and the collapsed strip are used. When it is open, only the expanded strip is used
        // and fading is never turned on.
        if (!_isOpenDescriptionFooter)
        {
            //FOOTER FADE
            if (_footerFadeScreenRect.Contains(mousePosition) || _headerFadeScreenRect.Contains(mousePosition))
            {
                if (_isFade)
                {
                    _isFade = false;
                    _footerAnimator.SetBool("Fade", _isFade);
                }
            }
            else if (!_isInsideWindow && !_isFade)
            {
                // The footer fades only when the pointer is outside both fade zones and not over
                // the window; _isInsideWindow is inherited.
                _isFade = true;
                _footerAnimator.SetBool("Fade", _isFade);
            }

            //PROGRESS BAR
            if (_footerCloseProgressBarScreenRect.Contains(mousePosition))
            {
                if (!_isProgressBarExpand)
                {
                    _isProgressBarExpand = true;
                    _footerAnimator.SetBool("ProgressBarOpen", _isProgressBarExpand);
                }
            }
            else
            {
                if (_isProgressBarExpand)
                {
                    _isProgressBarExpand = false;
                    _footerAnimator.SetBool("ProgressBarOpen", _isProgressBarExpand);
                }
            }
        }
        else
        {
            //PROGRESS BAR
            if (_footerOpenProgressBarScreenRect.Contains(mousePosition))
            {
                if (!_isProgressBarExpand)
                {
                    _isProgressBarExpand = true;
                    _footerAnimator.SetBool("ProgressBarOpen", _isProgressBarExpand);
                }
            }
            else
            {
                if (_isProgressBarExpand)
                {
                    _isProgressBarExpand = false;
                    _footerAnimator.SetBool("ProgressBarOpen", _isProgressBarExpand);
                }
            }
        }

        //FADE
        if (_isInsideWindow && _isFade)
        {
            // Hovering the window cancels a fade in either description state.
            _isFade = false;
            _footerAnimator.SetBool("Fade", _isFade);
        }

        // This runs every frame so the knob's looping tween stops as soon as recording mode is
        // off.
        KillAnimKnob();
    }

    /// <summary>
    /// Change Footer3D state, UI and text display based on the current poi and current 3D player state
    /// </summary>
    /// <param name="poi"></param>
    /// <param name="indexPoi"></param>
    /// <param name="isPaused"></param>
    public override void UpdateFooterWithCurrentPoi(ModelScenePOI poi, int indexPoi, bool isPaused, bool isDone)
    {
        base.UpdateFooterWithCurrentPoi(poi, indexPoi, isPaused, isDone);

        UpdateProgressBarSeparator(indexPoi);
    }

    public override void OnClickOnOpenCloseButton()
    {
        base.OnClickOnOpenCloseButton();
    }

    #region PROGRESS BAR

    private void InitProgressBar(List<ModelScenePOI> pois)
    {
        int numberOfStep = pois.Count;

        // Each list is seeded with its inspector template only the first time.
        if (_steps.Count == 0)
        {
            _steps.Add(_stepProgressBar);
        }
        if (_separators.Count == 0)
        {
            _separators.Add(_separatorProgressBar);
        }
        // The first separator is always transparent, so with n steps only separators 1 to n-1 are
        // visible; for 4 pois that is 3 dividers.
        _separators[0].color = new Color(0, 0, 0, 0);

        // Clones are added only up to numberOfStep entries. A shorter sequence keeps its surplus
        // objects and disables or hides them below. With an empty poi list, only the templates
        // remain and every step button is hidden.
        if (numberOfStep + 1 > _separators.Count)
        {
            for (int i = _separators.Count; i < numberOfStep; i++)
            {
                _separators.Add(Instantiate(_separators[0], _separatorContainer));
            }
        }
        for (int i = 1; i < _separators.Count; i++)
        {
            _separators[i].color = nextStepColor;
            if (i < numberOfStep)
            {
                _separators[i].enabled = true;
            }
            else
            {
                _separators[i].enabled = false;
            }
        }

        if (numberOfStep + 1 > _steps.Count)
        {
            for (int i = _steps.Count; i < numberOfStep; i++)
            {
                // One clickable step button per poi; spare buttons from a longer earlier sequence
                // are hidden below.
                _steps.Add(Instantiate(_steps[0], _stepsContainer));
            }
        }
        for (int i = 0; i < _steps.Count; i++)
        {
            _steps[i].gameObject.SetActive(i < numberOfStep);
            if (i >= numberOfStep)
            {
                continue;
            }
            // The id is copied into a variable declared inside the loop, so each lambda captures
            // its own poi id.
            string id = pois[i].m_id;
            // Earlier listeners are removed so a reused button only calls its current id.
            _steps[i].onClick.RemoveAllListeners();
            _steps[i].onClick.AddListener(() => OnClickOnStep(id));
        }
    }

    private void UpdateProgressBarSeparator(int currentStep)
    {
        // Separator i takes the past colour once currentStep is at least i. At step 2 of 4,
        // separators 1 and 2 are past and 3 is next.
        for (int i = 1; i < _separators.Count; i++)
        {
            if (i < currentStep + 1)
            {
                _separators[i].color = pastStepColor;
            }
            else
            {
                _separators[i].color = nextStepColor;
            }
        }
    }

    /// <summary>
    /// Sets the progress bar value
    /// </summary>
    /// <param name="value"></param>
    public override void SetProgressBarValue(float value)
    {
        // The fill is the completed steps plus the fraction of the current one, both divided by
        // the step count. With 4 steps, index 1 and value 0.5, the fill is 0.25 + 0.125 = 0.375.
        _progressBar.fillAmount = (((float) _indexCurrentPoi) / (float) _totalStep  + value / _totalStep); //get value from current player state
    }

    /// <summary>
    /// When you click on a step icon call 3DPlayer
    /// </summary>
    private void OnClickOnStep(string id)
    {
        Messenger.Broadcast<string>("_ON_CLICK_POI_BUTTON_", id);
    }
	
    #endregion

    public void OnClickOnOptionsButton()
    {
        _popupOptions.SetActive(!_popupOptions.activeSelf);
    }

    public void OnClickOnSwitchFullInterfaceButton()
    {
        ViewPreview.Instance.SwitchToClassicUI();
    }
	
    #region Notification record

    private void InitNotificationRecorder()
    {
        // Recording mode shows the anti-click overlay and the record notice, sets the title bar to
        // 120 high instead of 40, hides the options button and footer info, and turns the progress
        // bar red instead of blue.
        _antiClic.SetActive(My3DplayerManager.Instance.RecordCurrentSequence);

        _notificationRecord.SetActive(My3DplayerManager.Instance.RecordCurrentSequence);
        _TitleBarRectTransform.sizeDelta = My3DplayerManager.Instance.RecordCurrentSequence == false ? new Vector2(0, 40) : new Vector2(0, 120);

        _optionsButton.SetActive(!My3DplayerManager.Instance.RecordCurrentSequence);
        _footerInfo.SetActive(!My3DplayerManager.Instance.RecordCurrentSequence);

        _progressBar.color = My3DplayerManager.Instance.RecordCurrentSequence == false ? new Color(0, 140f / 255f, 191f / 255f) : Color.red;

        if (My3DplayerManager.Instance.RecordCurrentSequence == true)
        {
            // The footer animator is switched off and the footer rect is pinned at zero position
            // and size, so the footer stays fixed and fully visible while recording.
            _footerAnimator.enabled = false;
            _footerRectTransform.anchoredPosition = Vector2.zero;
            _footerRectTransform.sizeDelta = Vector2.zero;
            _container.alpha = 1;

            // This is an endless yoyo loop: the knob fades to half alpha over one second and back
            // until KillAnimKnob stops it.
            TweenParams tweenParam = new TweenParams();
            tweenParam.SetLoops(-1, LoopType.Yoyo);
            _knobTweenRecord = _knobRecord.DOFade(0.5f, 1).SetAs(tweenParam);
            _knobTweenRecord.Play();
        }
    }

    private void KillAnimKnob()
    {
        if (My3DplayerManager.Instance.RecordCurrentSequence == false && _knobTweenRecord != null)
        {
            // Kill(false) stops the tween without completing it, so the knob keeps its current
            // alpha. The field is then cleared so this runs only once.
            _knobTweenRecord.Kill(false);
            _knobTweenRecord = null;
        }
    }
	
    #endregion
}
