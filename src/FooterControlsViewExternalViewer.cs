/*
 * Drives the footer toggles and the parameters panel for five sandbox modes (transform, ruler,
 * exploded view, cross section, annotation) and forwards each UI change to the
 * ControlerExternalViewer and ViewExternalViewer singletons and the controller's AnimationManager.
 * _currentMode holds the single active mode. StartMode first stops the previous mode through
 * StopCurrentMode, then swaps the visible sub-panel and re-syncs every footer toggle to the new
 * mode. Cross section and annotation share _currentColor, _backupColor and one colour panel, whose
 * OnUpdateColor callback is reassigned each time a colour button is clicked. Annotation editing
 * depends on the view's selected annotation index, where -1 means a new annotation is being built.
 */
using DifferenceReport3D;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to control the toggles on the footer and update the View. 
/// </summary>
public class FooterControlsViewExternalViewer : AbstractWindowView
{
    // --- Toggles footer ---
    [Header("Toggles footer")]
    [SerializeField] private Toggle _transformToggle;
    /// <summary>
    /// Footer mode toggles; StartMode sets each one from _currentMode, so at most one of them is
    /// left on.
    /// </summary>
    [SerializeField] private Toggle _rulerToggle;
    [SerializeField] private Toggle _explodedViewToggle;
    [SerializeField] private Toggle _crossSectionToggle;
    [SerializeField] private Toggle _annotationToggle;

    // --- Toggles text ---
    [Header("Toggles text")]
    [SerializeField] private List<TextMeshProUGUI> _rulerCounterText;
    /// <summary>
    /// Every label in each counter list gets the same text, and a count of zero is shown as an
    /// empty string.
    /// </summary>
    [SerializeField] private List<TextMeshProUGUI> _annoationCounterText;

    // --- Color ---
    [SerializeField]
    private Color _colorExplodedAndCrossSectionActive;

    // --- Parameters panel ---
    [Header("Parameters Panel")]
    [SerializeField]
    private LanguageText _titleParametersPanel;
    /// <summary>
    /// Root of the parameters panel; it is active only while _currentMode is not None, and
    /// MovePositionContainerToolTips shifts it sideways.
    /// </summary>
    [SerializeField]
    private GameObject _parametersPanel;
    /// <summary>
    /// Per-mode sub-panels; UpdateParametersPanelForCurrentMode activates only the one matching the
    /// current mode and always hides the colour sub-panel.
    /// </summary>
    [SerializeField]
    private GameObject _crossSectionParametersSubPanel;
    [SerializeField]
    private GameObject _explodedViewParametersSubPanel;
    [SerializeField]
    private GameObject _transformSubPanel;
    [SerializeField]
    private GameObject _rulerSubPanel;
    [SerializeField]
    private GameObject _colorSubPanel;
    [SerializeField]
    private GameObject _annotationParametersSubPanel;
    /// <summary>
    /// Shared colour picker: OnClickColorCrossSectionButton and OnClickColorAnnotationButton each
    /// seed it with _currentColor and point its OnUpdateColor at their own handler.
    /// </summary>
    [SerializeField]
    private UIColorPanel _colorPanel;

    // --- Transform ---
    [Header("Transform Panel")]
    [SerializeField] private Toggle _globalToggle;
    /// <summary>
    /// The local toggle's isOn is sent to SwitchGlobalLocalTransform when transform mode starts and
    /// whenever the axis toggles change.
    /// </summary>
    [SerializeField] private Toggle _localToggle;
    /// <summary>
    /// Both tool containers move 308 units left together when MovePositionContainerToolTips is
    /// called with false.
    /// </summary>
    [SerializeField] private RectTransform _containerTool;
    [SerializeField] private RectTransform _containerToolTipName;

    // --- ExplodedView ---
    [Header("ExplodedView Panel")]
    [SerializeField] private Slider _explodedViewSlider;
    /// <summary>
    /// The level slider's maxValue is taken from the model hierarchy depth by
    /// ComputeLevelMaxForGameObject; its value is cast to int before use.
    /// </summary>
    [SerializeField] private Slider _explodedViewLevelSlider;
    [SerializeField] private TextMeshProUGUI _explodedViewLevelMaxText;
    /// <summary>
    /// Set to true after the first level computation and not cleared anywhere in this class, so
    /// later activations of exploded view skip the computation.
    /// </summary>
    private bool _maxLevelExplodedViewInit = false;

    // --- CrossSection ---
    [Header("Cross section Panel")]
    [SerializeField] private Slider _crossSectionSlider;
    /// <summary>
    /// Each axis toggle contributes a 1 to its component of the axis vector passed to the
    /// cross-section animation.
    /// </summary>
    [SerializeField] private Toggle _xAxisCrossSectionToggle;
    [SerializeField] private Toggle _yAxisCrossSectionToggle;
    [SerializeField] private Toggle _zAxisCrossSectionToggle;
    [SerializeField] private Toggle _inverseCrossSectionToggle;
    [SerializeField] private Toggle _sliceOnlyToggle;
    [SerializeField] private Toggle _useColorCrossSectionSliceToggle;
    /// <summary>
    /// Visible only while the use-colour toggle for the slice is on.
    /// </summary>
    [SerializeField] private Button _sectionColorButton;

    // --- Ruler ---
    [Header("Ruler Panel")]
    [SerializeField] private TextMeshProUGUI _mesureUnitText;
    /// <summary>
    /// Shown only when the model has no edges, with a localized message that includes a
    /// documentation link.
    /// </summary>
    [SerializeField] private TextMeshProUGUI _rulerNoEdgesModelWarningText;
    [SerializeField] private LanguageText _rulerDescriptionText;
    /// <summary>
    /// One toggle per RulerToolMode; OnChangeRulerToolMode sets each from _currentRulerToolMode, so
    /// only the active tool is shown on.
    /// </summary>
    [SerializeField] private Toggle _defaultModeRuler;
    [SerializeField] private Toggle _radiusModeRuler;
    [SerializeField] private Toggle _lineModeRuler;
    [SerializeField] private Toggle _betweenPointsModeRuler;
    [SerializeField] private Toggle _curveModeRuler;
    [SerializeField] private Toggle _diameterModeRuler;
    [SerializeField] private Toggle _angleModeRuler;
    [SerializeField] private Toggle _3AxisModeRuler;
    /// <summary>
    /// Holds the 3-axis option, which is visible only in BetweenPoints tool mode.
    /// </summary>
    [SerializeField] private GameObject _3AxisModeContainer;
    [SerializeField] private GameObject _toolTipContainer;
    /// <summary>
    /// Shown whenever the ruler tool mode is anything other than None.
    /// </summary>
    [SerializeField] private GameObject _cancelRulerButton;

    // --- Annotation ---
    [Header("Annotation Panel")]
    [SerializeField] private GameObject _annotationUserNamePanel;
    [SerializeField] private GameObject _annotationParametersPanel;
    /// <summary>
    /// Active while an existing annotation is loaded for editing; ResetAnnotationUI hides it.
    /// </summary>
    [SerializeField] private GameObject _newannotationButton;
    [SerializeField]
    private TMP_InputField _annotationUserNameInputField;
    [SerializeField] private TMP_InputField _annotationMessageInputField;
    [SerializeField] private Toggle _positionAnnotationToggle;
    [SerializeField] private TextMeshProUGUI _positionButtonText;
    [SerializeField] private TextMeshProUGUI _targetName;
    [SerializeField] private TextMeshProUGUI _creation;
    [SerializeField] private TextMeshProUGUI _lastUpdate;
    [SerializeField] private GameObject _metadataInsertButton;
    [SerializeField] private Toggle _useColorAnnotationToggle;
    [SerializeField] private Button _annotationColorButton;
    /// <summary>
    /// Target object of the annotation being built or edited; UpdateAnnotation does nothing while
    /// it is null.
    /// </summary>
    private GameObject _gameObjectAnnotation;
    /// <summary>
    /// Hierarchy path of the target, used as the key for metadata lookups.
    /// </summary>
    private string _gameObjectRecursiveNameAnnotation;
    /// <summary>
    /// Line start and end points, taken from the annotation module's end callback or from an
    /// existing annotation animation.
    /// </summary>
    private Vector3 _startline;
    private Vector3 _endline;

    // --- Colors ---
    private Color _backupColor = Color.red;
    /// <summary>
    /// Shared working colour: the cross-section slice colour in cross-section mode and the
    /// background colour in annotation mode; loading either mode's stored parameters overwrites it.
    /// </summary>
    private Color _currentColor = Color.red;
    /// <summary>
    /// Neutral annotation background; it is stored whenever the use-colour toggle is off, and an
    /// existing annotation whose colour differs from it switches that toggle on.
    /// </summary>
    private Color _annotationDefaultColor = new Color(0.94f, 0.94f, 0.94f, 1f);
    /// <summary>
    /// Fallback slice colour when stored cross-section parameters carry no colour.
    /// </summary>
    private Color _rulerDefaultColor = Color.red;

    // -- Creation Annotation Information --
    private double _creationDateBack = -1;
    private string _creationNameBack = "";

    // --- Internal variables ---
    private Vector2 _mesureSize = Vector2.zero;
    /// <summary>
    /// Active ruler sub-tool; None means no measurement tool is running even while ruler mode is
    /// open.
    /// </summary>
    private RulerToolMode _currentRulerToolMode = RulerToolMode.None;
    private SandboxMode _currentMode = SandboxMode.None;

    /// <summary>
    /// None is the idle value: IsActive is false only for None, and StartMode(None) closes the
    /// parameters panel.
    /// </summary>
    [HideInInspector]
    public enum SandboxMode
    {
        Transform,
        Ruler,
        ExplodedView,
        CrossSection,
        Annotation,
        None
    }

    // -- Methods --

    public bool IsActive
    {
        // True whenever any sandbox mode is running.
        get => _currentMode != SandboxMode.None;
    }

    public bool IsAnnotationMode => _currentMode == SandboxMode.Annotation;

    /// <summary>
    /// Caches the unit label's container size so MoveMesureUnitWithTreeView can restore it after
    /// changing offsets. It then hides the label, listens for unit-change messages and refreshes
    /// the ruler description for the current tool mode.
    /// </summary>
    private void OnEnable()
    {
        _mesureSize = _mesureUnitText.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta;
        ShowHideMesureUnit(false);
        // The message name must match the one used by the broadcaster, or UpdateMesureUnit never
        // runs.
        Messenger.AddListener("_UPDATE_MEASURE_UNIT_", UpdateMesureUnit);

        // update the ruler text
        UpdateTextRulerForCurrentMode();
    }

    /// <summary>
    /// Undoes the message subscription and the ruler click subscription so that neither keeps
    /// calling into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        Messenger.RemoveListener("_UPDATE_MEASURE_UNIT_", UpdateMesureUnit);
        ControlerExternalViewer.Instance.UnsubscribeRulerClickCallback();
    }

    /// <summary>
    /// This method stop current Mode.
    /// </summary>
    public void ResetControlSandbox()
    {
        // The slider is reset without notification so that UpdateExplodedView does not replay the
        // explosion during the reset.
        _explodedViewSlider.SetValueWithoutNotify(1);
        StartMode(SandboxMode.None);
        // Runs after the mode stops so the exploded and cross-section toggles show whether
        // animations of their type are still on the page.
        UpdateCrossSectionAndExplodedViewToggleIfActive();
        ControlerExternalViewer.Instance.AnimationManager.ResetCrossSectionLimits();
    }



    /// <summary>
    /// Shifts the tool containers and the parameters panel by the same 308 units: with the default
    /// true, the containers sit at (0,0) and the panel at (-40,140); with false, they sit at
    /// (-308,0) and (-348,140).
    /// </summary>
    public void MovePositionContainerToolTips(bool isDefaultPosition = true)
    {
        _containerTool.anchoredPosition = isDefaultPosition ? Vector2.zero : new Vector2(-308f, 0);
        _containerToolTipName.anchoredPosition = isDefaultPosition ? Vector2.zero : new Vector2(-308f, 0);
        _parametersPanel.GetComponent<RectTransform>().anchoredPosition = isDefaultPosition ? new Vector2(-40, 140) : new Vector2(-348, 140);


    }
    // ------------------------------------------------------------------------
    #region Start and stop mode
    /// <summary>
    /// This method start a new mode if not already in it.
    /// </summary>
    /// <param name="mode">The mode to start.</param>
    private void StartMode(SandboxMode mode)
    {
        // if we are already in a mode we need to stop it
        if (_currentMode != SandboxMode.None)
            StopCurrentMode();

        // update the currentmode for the controller.
        _currentMode = mode;

        // update the panel parameters
        UpdateParametersPanelForCurrentMode();

        // set the toggle status
        _explodedViewToggle.Set(_currentMode == SandboxMode.ExplodedView);
        // Toggles are synced after the panel update; each compares against _currentMode, so for
        // None every footer toggle is switched off.
        _transformToggle.Set(_currentMode == SandboxMode.Transform);
        _rulerToggle.Set(_currentMode == SandboxMode.Ruler);
        _annotationToggle.Set(_currentMode == SandboxMode.Annotation);
        _crossSectionToggle.Set(_currentMode == SandboxMode.CrossSection);
    }

    /// <summary>
    /// This method switch off the current mode properly.
    /// </summary>
    private void StopCurrentMode()
    {
        // Transform, ruler and annotation shut down their modules. Exploded view and cross section
        // leave their animations in place and only recolour their toggles. None matches no case
        // and does nothing.
        switch (_currentMode)
        {
            case SandboxMode.Transform:
                ViewExternalViewer.Instance.StopTransformMode();
                break;
            case SandboxMode.Ruler:
                ControlerExternalViewer.Instance.StopRulerModule();
                // Stops ruler clicks from driving the description text once ruler mode is left.
                ControlerExternalViewer.Instance.UnsubscribeRulerClickCallback();
                break;
            case SandboxMode.Annotation:
                ControlerExternalViewer.Instance.StopAnnotationModule();
                break;
            case SandboxMode.ExplodedView:
                UpdateCrossSectionAndExplodedViewToggleIfActive();
                break;
            case SandboxMode.CrossSection:
                UpdateCrossSectionAndExplodedViewToggleIfActive();
                break;
        }
    }

    /// <summary>
    /// Highlights the exploded and cross-section toggles when the current page holds animations of
    /// that type; otherwise each copies the transform toggle's graphic colour, which acts as the
    /// neutral colour.
    /// </summary>
    private void UpdateCrossSectionAndExplodedViewToggleIfActive()
    {
        _explodedViewToggle.targetGraphic.color = ControlerExternalViewer.Instance.ExistsAnimationsOfTypeInCurrentPage(AnimationType.Exploded) ? _colorExplodedAndCrossSectionActive : _transformToggle.targetGraphic.color;
        _crossSectionToggle.targetGraphic.color = ControlerExternalViewer.Instance.ExistsAnimationsOfTypeInCurrentPage(AnimationType.CrossSection) ? _colorExplodedAndCrossSectionActive : _transformToggle.targetGraphic.color;
    }

    #endregion
    // ExternalViewer Page Panel method

    /// <summary>
    /// Method to open the pannel associate to the Module who is open. Also dispay the parameter panel. 
    /// </summary>
    /// <param name="mode"></param>
    public void ForceOpenModulePanel(SandboxMode mode)
    {
        // Assigning isOn (unlike Set) lets the toggle raise its value-changed event, so any
        // handler attached to it runs. ExplodedView and CrossSection do nothing here, and None
        // turns off only the transform, ruler and annotation toggles.
        switch (mode)
        {
            case SandboxMode.Transform:
                _transformToggle.isOn = true;
                break;
            case SandboxMode.Ruler:
                _rulerToggle.isOn = true;
                break;
            case SandboxMode.Annotation:
                _annotationToggle.isOn = true;
                break;
            case SandboxMode.ExplodedView:
            case SandboxMode.CrossSection:
                break;
            case SandboxMode.None:
                _rulerToggle.isOn = false;
                _annotationToggle.isOn = false;
                _transformToggle.isOn = false;
                break;
        }
    }

    // ------------------------------------------------------------------------ 
    #region Ruler
    /// <summary>
    /// function called by the ruler button, start and stop the mode. Also change the state of the toggle.
    /// </summary>
    /// <param name="value"></param>
    public void OnClickMeasureButton(bool value)
    {
        // Only state changes act: switching off while in ruler mode goes to None, and switching on
        // from any other mode starts ruler mode; repeated events for the same state are ignored.
        if (value == false && _currentMode == SandboxMode.Ruler)
        {
            StartMode(SandboxMode.None);
        }
        else if (value == true && _currentMode != SandboxMode.Ruler)
        {
            // Edge availability chooses the starting tool: Default when the model has edges,
            // BetweenPoints otherwise, because BetweenPoints does not need edges.
            bool status = AbstractControler.AbstractInstance.HasModelEdges;
            if (status)
                OnChangeRulerToolMode(RulerToolMode.Default);
            else
            {
                OnChangeRulerToolMode(RulerToolMode.BetweenPoints);
                _rulerNoEdgesModelWarningText.text = Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_NoEdgesModelSandboxRulerMessage"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DocumentationLink"));
            }

            // Without edges, every edge-based tool toggle is made non-interactive; BetweenPoints
            // and the 3-axis option remain usable.
            _rulerNoEdgesModelWarningText.gameObject.SetActive(!status);
            _defaultModeRuler.interactable = status;
            _radiusModeRuler.interactable = status;
            _lineModeRuler.interactable = status;
            _curveModeRuler.interactable = status;
            _diameterModeRuler.interactable = status;
            _angleModeRuler.interactable = status;
            // StartMode comes after the tool mode is chosen; it stops whatever mode was running
            // before and shows the ruler sub-panel.
            StartMode(SandboxMode.Ruler);
            // Each ruler click now calls UpdateTextRulerForCurrentMode with the click count and
            // ruler type, which advances the description text.
            ControlerExternalViewer.Instance.SubscribeRulerClickCallback(UpdateTextRulerForCurrentMode);
            ViewExternalViewer.Instance.OpenSettingsMenuPageSubPanel(SettingsMenuExternalView.ExternalSettingPagePanel.MesuresManagements);

        }
    }

    /// <summary>
    /// The int comes from the UI and is cast to RulerToolMode. If that tool's toggle is now on and
    /// differs from the current tool, the code switches to it. If the toggle was turned off while
    /// its tool was active, the tool mode drops to None. For example, turning Radius on while
    /// Default is active switches to Radius, and turning Radius off while Radius is active goes to
    /// None.
    /// </summary>
    public void OnClickOnChangeToolMode(int toolMode)
    {
        RulerToolMode rulerMode = (RulerToolMode)toolMode;
        if (IsOnRulerModeToggle(rulerMode))
        {
            if (_currentRulerToolMode != rulerMode)
                OnChangeRulerToolMode(rulerMode);
        }
        else
        {
            if (_currentRulerToolMode == rulerMode && _currentRulerToolMode != RulerToolMode.None)
                OnChangeRulerToolMode(RulerToolMode.None);
        }
    }

    /// <summary>
    /// The order matters: store the mode, clear any edge highlight, start or stop the ruler module,
    /// refresh the counters and cancel button, pass the mode to the module, and finally update the
    /// text, edges, toggles and tooltip position.
    /// </summary>
    private void OnChangeRulerToolMode(RulerToolMode toolMode)
    {
        _currentRulerToolMode = toolMode;

        AbstractControler.AbstractInstance.DestroyEdgeHighlight();
        if (toolMode != RulerToolMode.None)
            ControlerExternalViewer.Instance.StartNewRulerModule();
        else
            ControlerExternalViewer.Instance.StopRulerModule();

        // -1 makes the counter read RulerPreview.NbRuler instead of a forced value.
        UpdateRulerNbTexts(-1);

        _cancelRulerButton.SetActive(toolMode != RulerToolMode.None);

        ControlerExternalViewer.Instance.SetRulerModuleToolMode(_currentRulerToolMode);

        UpdateTextRulerForCurrentMode();
        // Edge-based tools show the model edges; BetweenPoints and None leave edge visibility as
        // it was.
        switch (toolMode)
        {
            case RulerToolMode.BetweenPoints:
                break;
            case RulerToolMode.None:
                break;

            default:
                AbstractControler.AbstractInstance.ShowHideEdge(true);
                break;
        }
        _3AxisModeContainer.SetActive(_currentRulerToolMode == RulerToolMode.BetweenPoints);
        _defaultModeRuler.Set(_currentRulerToolMode == RulerToolMode.Default);
        _radiusModeRuler.Set(_currentRulerToolMode == RulerToolMode.Radius);
        _lineModeRuler.Set(_currentRulerToolMode == RulerToolMode.Line);
        _betweenPointsModeRuler.Set(_currentRulerToolMode == RulerToolMode.BetweenPoints);
        _curveModeRuler.Set(_currentRulerToolMode == RulerToolMode.Curve);
        _diameterModeRuler.Set(_currentRulerToolMode == RulerToolMode.Diameter);
        _angleModeRuler.Set(_currentRulerToolMode == RulerToolMode.Angle);

        // Tooltip placement is deferred to the coroutine so that it reads the tool row's layout
        // after this frame.
        StartCoroutine(WaitAndSetTooltipPositionCoroutine());
    }

    /// <summary>
    /// Waits for the end of the frame so that the tool toggles' parent has its final offsets. It
    /// then sets the tooltip's y to that parent's offsetMax.y plus 25 and keeps its x; an
    /// offsetMax.y of 40 gives 65.
    /// </summary>
    private IEnumerator WaitAndSetTooltipPositionCoroutine()
    {
        yield return new WaitForEndOfFrame();
        _toolTipContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(_toolTipContainer.GetComponent<RectTransform>().anchoredPosition.x, _defaultModeRuler.transform.parent.GetComponent<RectTransform>().offsetMax.y + 25);

    }
    /// <summary>
    /// Returns the isOn of the toggle matching the mode; None and any value outside the listed
    /// modes fall back to the Default toggle.
    /// </summary>
    private bool IsOnRulerModeToggle(RulerToolMode mode)
    {
        switch (mode)
        {
            case RulerToolMode.Default:
                return _defaultModeRuler.isOn;
            case RulerToolMode.Radius:
                return _radiusModeRuler.isOn;
            case RulerToolMode.Line:
                return _lineModeRuler.isOn;
            case RulerToolMode.BetweenPoints:
                return _betweenPointsModeRuler.isOn;
            case RulerToolMode.Curve:
                return _curveModeRuler.isOn;
            case RulerToolMode.Diameter:
                return _diameterModeRuler.isOn;
            case RulerToolMode.Angle:
                return _angleModeRuler.isOn;
            default:
                return _defaultModeRuler.isOn;
        }
    }

    /// <summary>
    /// A click count of 0 (the default, used when the method is called without arguments) shows the
    /// start description for the current tool. Counts of 2 and 3 pick the next step's text from the
    /// ruler type. Any other count, or a type with no case, leaves the text unchanged.
    /// </summary>
    private void UpdateTextRulerForCurrentMode(int currentClick = 0, RulerPreview.RulerType rulerType = RulerPreview.RulerType.None)
    {
        if (currentClick == 0)
        {
            switch (_currentRulerToolMode)
            {
                case RulerToolMode.Default:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerAutomaticDescription");
                    break;
                case RulerToolMode.Radius:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerRadiusDescription");
                    break;
                case RulerToolMode.Line:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerLineDescription1");
                    break;
                case RulerToolMode.BetweenPoints:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_Ruler2PointsDescription1");
                    break;
                case RulerToolMode.Curve:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerCurveDescription1");
                    break;
                case RulerToolMode.Diameter:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerDiameterDescription");
                    break;
                case RulerToolMode.Angle:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerAngleDescription1");
                    break;
                case RulerToolMode.None:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerEndDescription");
                    break;
                default:
                    break;
            }
        }
        else if (currentClick == 2)
        {
            switch (rulerType)
            {
                case RulerPreview.RulerType.BetweenPoints:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_Ruler2PointsDescription2");
                    break;
                case RulerPreview.RulerType.AngleEdge:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerAngleDescription2");
                    break;
                default:
                    break;
            }
        }
        else if (currentClick == 3)
        {
            switch (rulerType)
            {
                case RulerPreview.RulerType.LineEdge:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerLineDescription2");
                    break;
                case RulerPreview.RulerType.BetweenPoints:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_Ruler2PointsDescription3");
                    break;
                case RulerPreview.RulerType.CurveEdge:
                    _rulerDescriptionText.ChangeLanguageText("INTERNALM3PSYSAZA_RulerCurveDescription2");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// This method is called to stop Ruler mode from Controller. 
    /// </summary>
    public void StopRulerMode()
    {
        // Unchecks the footer ruler toggle so the controller can close ruler mode from outside
        // this view.
        _rulerToggle.Set(false);
    }

    /// <summary>
    /// Callback associate to the reset Ruler button.
    /// </summary>
    public void OnClickOnResetRuler()
    {
        // Removes every ruler animation on the page first, then clears the tool mode, turns off
        // the 3-axis option and forces the counters blank before marking the page modified.
        ControlerExternalViewer.Instance.RemoveAllAndPlayAnimationsOfTypeInCurrentPage(AnimationType.Ruler);
        _currentRulerToolMode = RulerToolMode.None;
        OnChangeRulerToolMode(RulerToolMode.None);
        _3AxisModeRuler.Set(false, false);
        // Forcing 0 blanks the counters instead of reading RulerPreview.NbRuler.
        UpdateRulerNbTexts(0);
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);


    }

    /// <summary>
    /// Callback method of the cancel button during the stand by mode of ruler tool mode.
    /// </summary>
    public void OnClickCancelRuler()
    {
        // Cancels the measurement in progress, stops the module, then returns the UI to the None
        // tool state with the cancel button hidden.
        ControlerExternalViewer.Instance.CancelRulerModule();
        ControlerExternalViewer.Instance.StopRulerModule();
        OnChangeRulerToolMode(RulerToolMode.None);
    }

    public void OnClickOn3AxisMode(bool value)
    {
        // Forwards the 3-axis option straight to the ruler module.
        ControlerExternalViewer.Instance.SetRulerModule3AxisOption(value);
    }

    /// <summary>
    /// Methode used to update the Raulers nbs textes.
    /// </summary>
    /// <param name="forceValue"></param>
    public void UpdateRulerNbTexts(int forceValue = -1)
    {
        // -1 is the sentinel meaning "read the live count"; UpdateRulerNbTexts(0) shows blanks,
        // and UpdateRulerNbTexts() shows RulerPreview.NbRuler.
        int nb = forceValue != -1 ? forceValue : RulerPreview.NbRuler;

        foreach (TextMeshProUGUI text in _rulerCounterText)
        {
            // Zero is shown as an empty label instead of "0".
            text.SetText((nb == 0 ? "" : nb.ToString()));
        }
    }
    #region Measure Device Management functions

    /// <summary>
    /// Method to hide or show mesure unit text.
    /// </summary>
    public void ShowHideMesureUnit(bool show)
    {
        // Hides or shows the label's container; the unit text is refreshed only when it is being
        // shown.
        _mesureUnitText.transform.parent.gameObject.SetActive(show);
        if (show)
            _mesureUnitText.text = AbstractControler.AbstractInstance.GetCurrentUnitMeasure().ToString();
    }

    /// <summary>
    /// Method to update mesure unit text.
    /// </summary>
    public void UpdateMesureUnit()
    {
        // Skips the refresh while the label is hidden, since ShowHideMesureUnit refreshes the text
        // when it shows the label again.
        if (_mesureUnitText.transform.parent.gameObject.activeInHierarchy)
            _mesureUnitText.text = AbstractControler.AbstractInstance.GetCurrentUnitMeasure().ToString();
    }

    /// <param name="widthTreeView">With of the treeView.</param>
    public void MoveMesureUnitWithTreeView(float widthTreeView)
    {
        // The left offset is the tree-view width divided by this object's x scale, plus a 10
        // margin when the width is 0 and 20 otherwise; a width of 300 at scale 1.5 gives 220. The
        // bottom offset is fixed at 10.
        _mesureUnitText.transform.parent.gameObject.GetComponent<RectTransform>().offsetMin = new Vector2(widthTreeView / transform.localScale.x + (widthTreeView == 0 ? 10 : 20), 10);
        // Setting offsetMin changes the rect's size, so the size cached in OnEnable is restored
        // afterwards.
        _mesureUnitText.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = _mesureSize;
    }
    #endregion

    #endregion
    // ------------------------------------------------------------------------ 
    #region Transform
    public void OnClickTranformButton(bool value)
    {
        // Leaving transform mode returns to None and then re-applies any slice that the controller
        // decides is needed.
        if (value == false && _currentMode == SandboxMode.Transform)
        {
            StartMode(SandboxMode.None);
            ControlerExternalViewer.Instance.CheckAndApplySliceIfNeeded();
        }
        else if (value == true && _currentMode != SandboxMode.Transform)
        {
            // Entering transform mode starts the view's transform tools with the current
            // global/local choice, opens the positions settings page and removes any active
            // slicer.
            StartMode(SandboxMode.Transform);
            ViewExternalViewer.Instance.SwitchToTransformMode();
            ViewExternalViewer.Instance.SwitchGlobalLocalTransform(_localToggle.isOn);
            ViewExternalViewer.Instance.OpenSettingsMenuPageSubPanel(SettingsMenuExternalView.ExternalSettingPagePanel.PositionsManagements);
            ControlerExternalViewer.Instance.StopSlicerModuleAndRemoveExistingSlicer();
        }
    }

    /// <summary>
    /// Called when the global/local axis toggles change; only the local toggle's state is sent.
    /// </summary>
    public void OnUpdateToggleAxisGlobalLocalTransform()
    {
        ViewExternalViewer.Instance.SwitchGlobalLocalTransform(_localToggle.isOn);
    }

    public void OnClickOnResetTransform()
    {
        // Asks for confirmation first. The first lambda restores global axes, closes the
        // parameters panel and resets the assembly transform; null is passed for the second
        // action.
        AbstractView.AbstractInstance.ShowMessagePopup("INTERNALM3PSYSAZA_Reset", "INTERNALM3PSYSAZA_ResetTransformWarning",
            () =>
            {
                _globalToggle.Set(true, false);
                _localToggle.Set(false, false);
                OnClickOnCloseParametersPanel();
                ControlerExternalViewer.Instance.ResetTransformAssembly();
            },
            null,
            "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
    }
    #endregion
    // ------------------------------------------------------------------------ 
    #region Exploded View Management

    public void OnClickExplodedViewButton(bool value)
    {

        // Same on/off guard as the other mode buttons; turning exploded view off also re-applies a
        // slice if one is needed.
        if (value == false && _currentMode == SandboxMode.ExplodedView)
        {
            StartMode(SandboxMode.None);
            ControlerExternalViewer.Instance.CheckAndApplySliceIfNeeded();
        }
        else if (value == true && _currentMode != SandboxMode.ExplodedView)
        {
            // by design, we only have one clipping tool at a time:
            // if its currently active, we need to cancel it this frame

            StartMode(SandboxMode.ExplodedView);
            // The level maximum is computed from the first child of the scene root only on the
            // first activation.
            if (!_maxLevelExplodedViewInit)
            {
                ComputeLevelMaxForGameObject(ModelScene3D.SceneObjects.transform.GetChild(0).gameObject);
            }
            // Restores the sliders from the stored exploded animation, or resets them to defaults,
            // then replays the explosion.
            UpdateExplodedViewUiFromStoredAnimation();
            // Any slicer is removed after the exploded view starts.
            ControlerExternalViewer.Instance.StopSlicerModuleAndRemoveExistingSlicer();
        }
    }

    private void UpdateExplodedViewUiFromStoredAnimation()
    {
        ExplodedViewParameters parameters = ControlerExternalViewer.Instance.AnimationManager.GetExplodedViewParametersFromAnimation();
        if (parameters != null)
            SetExplodedViewUIFromParameters(parameters);
        else
        {
            ResetExplodedViewUI();

        }
        // Runs in both branches, so opening exploded view always replays the animation and marks
        // the page modified through UpdateExplodedView.
        UpdateExplodedView();
    }

    /// <summary>
    /// Marks the page modified, then explodes the first child of the scene root with scale (1,1,1),
    /// the distance slider's value and the level slider's value truncated to int.
    /// </summary>
    public void UpdateExplodedView()
    {
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);

        // explode the object
        ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayExplodedViewAnimation(ModelScene3D.SceneObjects.transform.GetChild(0).gameObject, UnityEngine.Vector3.one, _explodedViewSlider.value, (int)_explodedViewLevelSlider.value);
    }

    public void StopExplodedMode()
    {
        _explodedViewToggle.Set(false);
    }

    /// <summary>
    /// Reads the deepest child count from the controller and updates the slider maximum and its
    /// label only when that count differs from the current maximum.
    /// </summary>
    private void ComputeLevelMaxForGameObject(GameObject gameobject)
    {
        int nbMaxChildren = AbstractControler.AbstractInstance.GetMaxChildrenForGameObject(gameobject);

        //max children =  -1 with no child only one object - no change to be found
        // max children = 0 with at least on child but no grandChild
        // so when -1 we display 1 as the max level
        if (_explodedViewLevelSlider.maxValue != nbMaxChildren)
        {
            // The label shows "1" for -1, but the slider maximum stores the raw value; a count of
            // 3 gives label "3", maximum 3 and a slider value of 3.
            _explodedViewLevelMaxText.text = nbMaxChildren == -1 ? "1" : nbMaxChildren.ToString();
            _explodedViewLevelSlider.maxValue = nbMaxChildren;
            _explodedViewLevelSlider.Set(_explodedViewLevelSlider.maxValue, false);
        }
        _maxLevelExplodedViewInit = true;
    }

    /// <summary>
    /// Resets the sliders, removes every exploded animation on the page, closes the panel and marks
    /// the page modified.
    /// </summary>
    public void OnClickOnResetExplodedView()
    {
        ResetExplodedViewUI();
        ControlerExternalViewer.Instance.RemoveAllAndPlayAnimationsOfTypeInCurrentPage(AnimationType.Exploded);
        OnClickOnCloseParametersPanel();
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);

    }

    private void ResetExplodedViewUI()
    {
        // Defaults are a distance of 1 with no callback and the level at the slider maximum.
        _explodedViewSlider.SetValueWithoutNotify(1f);
        _explodedViewLevelSlider.Set(_explodedViewLevelSlider.maxValue, false);
    }

    private void SetExplodedViewUIFromParameters(ExplodedViewParameters parameters)
    {
        // Loads the stored distance and level without firing slider callbacks.
        _explodedViewSlider.Set(parameters._distance, false);
        _explodedViewLevelSlider.Set(parameters._levelImpacted, false);
    }

    #endregion

    #region Cross Section Management

    /// <summary>
    /// Opening cross-section mode loads stored parameters, or the defaults, and regenerates the
    /// cut.
    /// </summary>
    public void OnClickCrossSectionButton(bool value)
    {
        if (value == false && _currentMode == SandboxMode.CrossSection)
        {
            StartMode(SandboxMode.None);

        }
        else if (value == true && _currentMode != SandboxMode.CrossSection)
        {
            StartMode(SandboxMode.CrossSection);
            UpdateModelLimitsAndGetUpdatedSliderPosition();

        }
    }

    /// <summary>
    /// Removes the existing slicer before regenerating the cut, so the new inversion state takes
    /// effect; the cut is generated as a finished (endSlider) update.
    /// </summary>
    public void OnClickOnInverseCrossSection()
    {
        AbstractControler.AbstractInstance.StopSlicerModuleAndRemoveExistingSlicer();
        UpdateCrossSection(true, false);
    }

    /// <summary>
    /// Same sequence as inversion: remove the slicer, then regenerate with the slice-only flag read
    /// from its toggle.
    /// </summary>
    public void OnClickShowSliceOnlyCrossSection()
    {

        AbstractControler.AbstractInstance.StopSlicerModuleAndRemoveExistingSlicer();
        UpdateCrossSection(true, false);

    }
    /// <summary>
    /// Called while the slider moves; endSlider is false, so the page is not marked modified.
    /// </summary>
    public void OnChangeSlidersCrossSectionValue()
    {
        UpdateCrossSection(false, false);
    }

    /// <summary>
    /// A new axis removes the slicer and re-centres the position at 0.5 before regenerating.
    /// </summary>
    public void OnSelectAxisCrossSectionValue()
    {
        AbstractControler.AbstractInstance.StopSlicerModuleAndRemoveExistingSlicer();
        _crossSectionSlider.Set(0.5f, sendCallback: false);
        UpdateCrossSection(true, false);
    }

    /// <summary>
    /// This method Update animation for new cross section parameters calcultated for each axis. Also update the cross section slider value for the cross section axis at the same time.
    /// </summary>
    private void UpdateModelLimitsAndGetUpdatedSliderPosition()
    {
        // Uses the stored cross-section parameters if present, otherwise resets the UI to its
        // defaults.
        CrossSectionParameters parameters = ControlerExternalViewer.Instance.AnimationManager.GetCrossSectionParametersFromAnimation();
        if (parameters != null)
            SetCrossSectionUIFromParameters(parameters);
        else
        {
            ResetCrossSectionUI();
        }
        // resetLimits is true and setHasModified is false, so simply opening the mode recomputes
        // the model limits without marking the page modified.
        UpdateCrossSection(true, true, false);
    }
    /// <summary>
    /// The page is marked modified only when both endSlider and setHasModified are true; the other
    /// flags are passed on to the animation.
    /// </summary>
    private void UpdateCrossSection(bool endSlider = false, bool resetLimits = false, bool setHasModified = true)
    {
        if (setHasModified && endSlider)
            ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
        // The axis vector is (1,0,0) when only X is on; each enabled toggle adds a 1 to its
        // component.
        Vector3 currentAxisUsed = new Vector3(_xAxisCrossSectionToggle.isOn ? 1 : 0, _yAxisCrossSectionToggle.isOn ? 1 : 0, _zAxisCrossSectionToggle.isOn ? 1 : 0);
        // The colour argument is null when the use-colour toggle is off, so the animation receives
        // no slice colour.
        ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayCrossSectionAnimation(currentAxisUsed, _crossSectionSlider.value, _inverseCrossSectionToggle.isOn, _useColorCrossSectionSliceToggle.isOn ? (Color?)_currentColor : null, _sliceOnlyToggle.isOn, endSlider, resetLimits);
    }

    /// <summary>
    /// Reads the slider's own value and always marks the page modified, producing a finished update
    /// without resetting limits.
    /// </summary>
    public void OnEndCrossSectionSlider(float value)
    {
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
        Vector3 currentAxisUsed = new Vector3(_xAxisCrossSectionToggle.isOn ? 1 : 0, _yAxisCrossSectionToggle.isOn ? 1 : 0, _zAxisCrossSectionToggle.isOn ? 1 : 0);
        ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayCrossSectionAnimation(currentAxisUsed, _crossSectionSlider.value, _inverseCrossSectionToggle.isOn, _useColorCrossSectionSliceToggle.isOn ? (Color?)_currentColor : null, _sliceOnlyToggle.isOn, true, false);

    }

    public void StopCrossSectionMode()
    {
        _crossSectionToggle.Set(false);
    }

    public void OnClickOnResetCrossSection()
    {
        ResetCrossSectionUI();

        ControlerExternalViewer.Instance.RemoveAllAndPlayAnimationsOfTypeInCurrentPage(AnimationType.CrossSection);
        // Also clears the global CLIP_PLANE shader keyword once the cross-section animations are
        // gone.
        Shader.DisableKeyword("CLIP_PLANE");
        OnClickOnCloseParametersPanel();
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);

    }

    private void ResetCrossSectionUI()
    {
        // Defaults are position 0.5, the X axis only, no inversion, full model, no colour and the
        // colour button hidden.
        _crossSectionSlider.Set(0.5f, sendCallback: false);
        _xAxisCrossSectionToggle.Set(true, false);
        _yAxisCrossSectionToggle.Set(false, false);
        _zAxisCrossSectionToggle.Set(false, false);
        _inverseCrossSectionToggle.Set(false, false);
        _sliceOnlyToggle.Set(false, false);
        _useColorCrossSectionSliceToggle.Set(false, false);
        _sectionColorButton.gameObject.SetActive(false);
    }

    private void SetCrossSectionUIFromParameters(CrossSectionParameters parameters)
    {
        _crossSectionSlider.Set(parameters._positionSlider, false);
        _xAxisCrossSectionToggle.Set(parameters._axisX, false);
        _yAxisCrossSectionToggle.Set(parameters._axisY, false);
        _zAxisCrossSectionToggle.Set(parameters._axisZ, false);
        _inverseCrossSectionToggle.Set(parameters._isInversed, false);
        _sliceOnlyToggle.Set(parameters._sectionOnly, false);
        // A non-null stored colour turns the colour toggle and button on and becomes
        // _currentColor; otherwise _currentColor falls back to _rulerDefaultColor.
        _useColorCrossSectionSliceToggle.Set(parameters._colorSection != null, false);
        _sectionColorButton.gameObject.SetActive(parameters._colorSection != null);
        _currentColor = parameters._colorSection != null ? (Color)parameters._colorSection : _rulerDefaultColor;
    }


    #region COLOR
    /// <summary>
    /// Shows or hides the colour button to match the toggle, then regenerates the cut with or
    /// without colour.
    /// </summary>
    public void OnClickUseColorCrossSection()
    {
        _sectionColorButton.gameObject.SetActive(_useColorCrossSectionSliceToggle.isOn);
        UpdateCrossSection(true, false);
    }
    private void OnValidateCrossSectionColor(Color color)
    {

        // Stores a new Color built from the picked components, paints the button with it and
        // regenerates the cut.
        _currentColor = new Color(color.r, color.g, color.b, color.a);
        _sectionColorButton.targetGraphic.color = _currentColor;
        UpdateCrossSection(true, false);
    }
    #endregion

    /// <summary>
    /// Keeps the pre-edit colour in _backupColor so OnClickCancelColor can restore it, and routes
    /// the colour panel's updates to the cross-section handler.
    /// </summary>
    public void OnClickColorCrossSectionButton()
    {
        _backupColor = _currentColor;
        _colorPanel.SetPanel(_backupColor);
        _colorPanel.OnUpdateColor = UpdateColor;
    }

    /// <summary>
    /// The bool argument is not read; the panel's ActualColor is applied.
    /// </summary>
    public void UpdateColor(bool notUsed)
    {
        OnValidateCrossSectionColor(_colorPanel.ActualColor);
    }
    #endregion

    #region ANNOTATION
    /// <summary>
    /// Turning annotation off stops the annotation module before returning to None; turning it on
    /// opens the annotation settings page and fills the panel.
    /// </summary>
    public void OnClickAnnotationButton(bool value)
    {
        if (value == false && _currentMode == SandboxMode.Annotation)
        {
            ControlerExternalViewer.Instance.StopAnnotationModule();
            StartMode(SandboxMode.None);
        }
        else if (value == true && _currentMode != SandboxMode.Annotation)
        {
            StartMode(SandboxMode.Annotation);
            ViewExternalViewer.Instance.OpenSettingsMenuPageSubPanel(SettingsMenuExternalView.ExternalSettingPagePanel.Annotation);
            UpateAnnotationPanel();
        }
    }

    /// <summary>
    /// This method set the panel with the annotation if we Edit an existing annotation.
    /// </summary>
    public void UpdateSelectedAnnotationIndex()
    {
        UpateAnnotationPanel();
    }

    /// <summary>
    /// Asks for a user name first if none is set and stops there. Otherwise it clears the target
    /// and either resets the UI for a new annotation (index -1) or loads the selected annotation.
    /// An index past the page's annotation count is logged, the UI is reset and the selection is
    /// forced back to -1.
    /// </summary>
    private void UpateAnnotationPanel()
    {
        if (string.IsNullOrEmpty(My3DplayerManager.Instance.UserName))
        {
            DisplayAskUserNameAnnotationPanel(true);
            return;
        }
        else
        {
            DisplayAskUserNameAnnotationPanel(false);
        }
        _gameObjectAnnotation = null;
        int selectedAnnotationIndex = ViewExternalViewer.Instance.GetSelectedAnnotationIndex();
        if (selectedAnnotationIndex == -1)
        {
            ResetAnnotationUI();
            return;
        }
        List<ModelScene3DAnimation> allAnnotationsInCurrentPage = ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Annotation);
        // The cast assumes that every annotation-type animation on the page is a
        // ModelScene3DAnnotationAnimation.
        if (selectedAnnotationIndex < allAnnotationsInCurrentPage.Count)
            SetAnnotationParametersForAnnotationAnimation((ModelScene3DAnnotationAnimation)allAnnotationsInCurrentPage[selectedAnnotationIndex]);
        else
        {
            Debug.LogError("Out of range for the annotation selected, create new annotation");
            ResetAnnotationUI();
            ViewExternalViewer.Instance.ForceSelectAnnotationIndex(-1);
        }
    }

    /// <summary>
    /// Copies the annotation's target, line points, path, creator and dates into the backing fields
    /// and widgets so later edits rewrite the same annotation.
    /// </summary>
    private void SetAnnotationParametersForAnnotationAnimation(ModelScene3DAnnotationAnimation animation)
    {
        _gameObjectAnnotation = animation.m_GameObject;
        _startline = animation.m_lineStartPoint;
        _endline = animation.m_lineEndPoint;
        _gameObjectRecursiveNameAnnotation = animation.m_fullNameGameObject;
        _targetName.SetText(animation.m_GameObject.name);
        _creationNameBack = animation.m_creatorName;
        // Stored dates are file times held as doubles; they are cast to long and shown as dd/MM/yy
        // HH:mm followed by " - " and the author name.
        _creation.SetText(DateTime.FromFileTime((long)animation.m_creationDate).ToString("dd/MM/yy HH:mm") + " - " + animation.m_creatorName);
        _creationDateBack = animation.m_creationDate;
        _lastUpdate.SetText(DateTime.FromFileTime((long)animation.m_lastUpdateDate).ToString("dd/MM/yy HH:mm") + " - " + animation.m_lastUpdateName);
        _annotationMessageInputField.SetTextWithoutNotify(animation.m_message);
        _metadataInsertButton.SetActive(AbstractControler.AbstractInstance.HasMetadaForGameObjectPath(_gameObjectRecursiveNameAnnotation));
        _positionButtonText.SetText(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_AnnotationReposition"));
        _newannotationButton.SetActive(true);
        // This only switches the toggle on; when the colour equals the default, the toggle keeps
        // whatever state it already had.
        if (animation.m_backgroundColor != _annotationDefaultColor)
            _useColorAnnotationToggle.SetIsOnWithoutNotify(true);
        _annotationColorButton.gameObject.SetActive(_useColorAnnotationToggle.isOn);
        _annotationColorButton.targetGraphic.color = animation.m_backgroundColor;
        // The annotation's background colour becomes the shared working colour used by the colour
        // panel.
        _currentColor = animation.m_backgroundColor;
    }

    /// <summary>
    /// Update the Game object selected to be annotate and update it's metadatas.
    /// </summary>
    private void UpdateAnnotation()
    {
        //if a game object has been selected
        if (_gameObjectAnnotation != null)
        {
            //Set the new update time
            _lastUpdate.SetText(DateTime.FromFileTime(DateTime.Now.ToFileTime()).ToString("dd/MM/yy HH:mm") + " - " + My3DplayerManager.Instance.UserName);


            //test if we are editing an existing annotation 
            int selectedAnnotationIndex = ViewExternalViewer.Instance.GetSelectedAnnotationIndex();
            // Index -1 creates a new annotation with the current user as creator and now as
            // creation time; any other index rewrites that annotation, keeping the backed-up
            // creator name and date and stamping the current user and time as the last update.
            if (selectedAnnotationIndex == -1)
            {
                //update animations - new annotation
                ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayAnnotationAnimation(_gameObjectAnnotation, _startline, _endline, _annotationMessageInputField.text, _useColorAnnotationToggle.isOn ? _currentColor : _annotationDefaultColor, My3DplayerManager.Instance.UserName, DateTime.Now.ToFileTime());
            }
            else
            {
                //update animations - update existing annotation one     
                ControlerExternalViewer.Instance.AnimationManager.GenerateAndPlayAnnotationAnimation(_gameObjectAnnotation, _startline, _endline, _annotationMessageInputField.text, _useColorAnnotationToggle.isOn ? _currentColor : _annotationDefaultColor, _creationNameBack, _creationDateBack, My3DplayerManager.Instance.UserName, DateTime.Now.ToFileTime(), selectedAnnotationIndex);
            }
            // Refreshes the settings menu's annotation list after the animation changes, then
            // marks the page modified.
            ViewExternalViewer.Instance.UpdateSettingsMenuAnnotationsPanel();
            ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);

        }
    }

    /// <summary>
    /// Stops the placement module and clears every backing field and widget back to the
    /// new-annotation state.
    /// </summary>
    private void ResetAnnotationUI()
    {
        ControlerExternalViewer.Instance.StopAnnotationModule();
        _newannotationButton.SetActive(false);
        _gameObjectRecursiveNameAnnotation = null;
        _gameObjectAnnotation = null;
        _creationDateBack = -1;
        _creationNameBack = "";
        _annotationMessageInputField.SetTextWithoutNotify("");
        _useColorAnnotationToggle.Set(false, false);
        _targetName.SetText("");
        _creation.SetText("");
        _lastUpdate.SetText("");
        _annotationColorButton.targetGraphic.color = _annotationDefaultColor;
        _metadataInsertButton.SetActive(false);
        _positionAnnotationToggle.Set(false, false);
        _positionButtonText.SetText(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_AnnotationPosition"));
        // Forcing index -1 makes the next UpdateAnnotation create a new annotation instead of
        // overwriting one.
        ViewExternalViewer.Instance.ForceSelectAnnotationIndex(-1);
    }

    /// <summary>
    /// Resets everything, then assigns isOn so the position toggle raises its value-changed event
    /// for placing the new annotation.
    /// </summary>
    public void OnClickOnNewAnnotation()
    {
        ResetAnnotationUI();
        _positionAnnotationToggle.isOn = true;
    }

    /// <summary>
    /// Turning placement on starts a new annotation module and registers the end callback that
    /// receives the picked target and line; turning it off stops the module.
    /// </summary>
    public void OnClickPositionAnnotationButton(bool isOn)
    {
        if (isOn)
        {
            ControlerExternalViewer.Instance.StartNewAnnotationModule();
            ControlerExternalViewer.Instance.SubscribeAnnotationEndCallback(SetCurrentAnnotationTargetStartAndEndLine);
        }
        else
        {
            ControlerExternalViewer.Instance.StopAnnotationModule();
        }
    }

    /// <summary>
    /// Unchecks the placement toggle silently, stores the target, its path and the line points,
    /// updates the target label and metadata button, then creates or updates the annotation.
    /// </summary>
    private void SetCurrentAnnotationTargetStartAndEndLine(GameObject gameobject, Vector3 startPosition, Vector3 endposition)
    {
        _positionAnnotationToggle.Set(false, false);
        _gameObjectAnnotation = gameobject;
        _gameObjectRecursiveNameAnnotation = AbstractControler.AbstractInstance.GetObject3DElementRecursiveNameForGameObject(gameobject);
        _startline = startPosition;
        _endline = endposition;
        _targetName.SetText(gameobject.name);
        _metadataInsertButton.SetActive(AbstractControler.AbstractInstance.HasMetadaForGameObjectPath(_gameObjectRecursiveNameAnnotation));
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
        UpdateAnnotation();
    }

    public void OnClickOnInsertMetadataButton()
    {
        // Appends a space and the target's formatted metadata to the message, then saves the
        // annotation.
        _annotationMessageInputField.Set(_annotationMessageInputField.text + " " + GetFormattedMetadata(_gameObjectRecursiveNameAnnotation));
        UpdateAnnotation();
    }

    public void OnSelectEditingMessageAnnotation()
    {
        // While editing, stored <br> tags become real newlines; "a<br>b" is shown as "a" and "b"
        // on two lines.
        _annotationMessageInputField.Set(_annotationMessageInputField.text.Replace("<br>", "\n"));
    }

    /// <summary>
    /// Every message change is saved immediately and marks the page modified.
    /// </summary>
    public void OnChangeMessageAnnotation()
    {
        UpdateAnnotation();
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
    }

    public void OnEndEditingMessageAnnotation()
    {
        // On end of editing, newlines are converted back to <br> before saving, reversing
        // OnSelectEditingMessageAnnotation.
        _annotationMessageInputField.Set(_annotationMessageInputField.text.Replace("\n", "<br>"));
        UpdateAnnotation();
    }

    /// <summary>
    /// Blanks the counters, resets the editor, removes every annotation on the page, closes the
    /// panel and marks the page modified.
    /// </summary>
    public void OnClickOnResetAnnotation()
    {
        UpdateAnnotationNbTexts(0);
        ResetAnnotationUI();
        ControlerExternalViewer.Instance.RemoveAllAndPlayAnimationsOfTypeInCurrentPage(AnimationType.Annotation);
        OnClickOnCloseParametersPanel();
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);


    }

    /// <summary>
    /// Returns an empty string for an empty path or when no metadata exists; otherwise returns one
    /// line per metadata entry.
    /// </summary>
    private string GetFormattedMetadata(string recursiveNameObject)
    {
        string toReturned = "";
        if (!string.IsNullOrEmpty(recursiveNameObject) && AbstractControler.AbstractInstance.HasMetadaForGameObjectPath(recursiveNameObject))
        {
            List<Metadata> metadatas = AbstractControler.AbstractInstance.GetMetadataForObject(recursiveNameObject);
            if (metadatas != null)
            {
                foreach (Metadata item in metadatas)
                {
                    // Each line is "[Type] Title : Value", with the bracket part omitted when Type
                    // is empty; type "Mat", title "Density" and value "7.8" give "[Mat] Density :
                    // 7.8".
                    toReturned += (item.Type != string.Empty ? "[" + item.Type + "] " : "") + item.Title + " : " + item.Value + "\n";
                }
                if (toReturned != "")
                {
                    // Drops the final newline so the text does not end with a blank line.
                    toReturned = toReturned.Remove(toReturned.Length - 1, 1);
                }
            }
        }
        return toReturned;
    }

    /// <summary>
    /// Methode used to update the Annotations nbs textes.
    /// </summary>
    /// <param name="forceValue"></param>
    public void UpdateAnnotationNbTexts(int forceValue = -1)
    {
        // -1 counts the annotation animations on the current page; any other value is shown as
        // given, with 0 shown blank.
        int nb = forceValue != -1 ? forceValue : ControlerExternalViewer.Instance.GetAllAnimationsOfTypeInCurrentPage(AnimationType.Annotation).Count;

        foreach (TextMeshProUGUI text in _annoationCounterText)
        {
            text.SetText((nb == 0 ? "" : nb.ToString()));
        }
    }

    #region COLOR

    /// <summary>
    /// Shows the colour button to match the toggle, then saves so the annotation switches between
    /// the chosen colour and the default.
    /// </summary>
    public void OnClickUseColorAnnotation()
    {
        _annotationColorButton.gameObject.SetActive(_useColorAnnotationToggle.isOn);
        UpdateAnnotation();
    }
    private void OnValidateAnnotationColor(Color color)
    {

        // Stores a new Color built from the picked components, paints the button with it and saves
        // the annotation.
        _currentColor = new Color(color.r, color.g, color.b, color.a);
        _annotationColorButton.targetGraphic.color = _currentColor;
        UpdateAnnotation();
    }
    /// <summary>
    /// Callback to the color button. Open the Color Panel.
    /// </summary>
    public void OnClickColorAnnotationButton()
    {
        // Saves the pre-edit colour for cancel, then routes the colour panel's updates to the
        // annotation handler.
        _backupColor = _currentColor;
        _colorPanel.SetPanel(_backupColor);
        _colorPanel.OnUpdateColor = UpdateAnnotationColor;
    }

    /// <summary>
    /// The bool argument is not read; the panel's ActualColor is applied.
    /// </summary>
    public void UpdateAnnotationColor(bool notUsed)
    {
        OnValidateAnnotationColor(_colorPanel.ActualColor);
    }

    #endregion 

    /// <summary>
    /// Showing the name prompt hides the annotation parameters, and hiding the prompt shows them.
    /// </summary>
    public void DisplayAskUserNameAnnotationPanel(bool show)
    {
        _annotationUserNamePanel.SetActive(show);
        _annotationParametersPanel.SetActive(!show);
    }
    public void OnClickValidateUserName()
    {
        // An empty name only logs a warning and leaves the prompt open; a non-empty name is saved
        // as the user name and the panel is rebuilt.
        if (!string.IsNullOrEmpty(_annotationUserNameInputField.text))
        {
            My3DplayerManager.Instance.UserName = _annotationUserNameInputField.text;
            DisplayAskUserNameAnnotationPanel(false);
            UpateAnnotationPanel();
        }
        else
        {
            Debug.LogWarning("Empty user name");
        }
    }

    /// <summary>
    /// Applies the panel's current colour through the mode-specific handler.
    /// </summary>
    public void OnClickValidateColor()
    {
        UpdateColorFromColorPanel(_colorPanel.ActualColor);
    }

    /// <summary>
    /// Restores the colour saved when the colour panel was opened.
    /// </summary>
    public void OnClickCancelColor()
    {
        UpdateColorFromColorPanel(_backupColor);
    }

    /// <summary>
    /// Routes the colour by _currentMode and reopens that mode's parameters sub-panel; in any other
    /// mode the colour is ignored.
    /// </summary>
    private void UpdateColorFromColorPanel(Color color)
    {
        if (_currentMode == SandboxMode.Annotation)
        {
            OnValidateAnnotationColor(color);
            _annotationParametersSubPanel.SetActive(true);
        }
        else if (_currentMode == SandboxMode.CrossSection)
        {
            OnValidateCrossSectionColor(color);
            _crossSectionParametersSubPanel.SetActive(true);
        }

    }

    /// <summary>
    /// Update the panel parameters with the sube-panel corresponding to teh mode. 
    /// </summary>
    private void UpdateParametersPanelForCurrentMode()
    {
        // Titles the panel for CrossSection, ExplodedView or Ruler, and uses the transform title
        // key for any other active mode.
        if (_currentMode != SandboxMode.None)
        {
            _titleParametersPanel.ChangeLanguageText(_currentMode == SandboxMode.CrossSection ? "INTERNALM3PSYSAZA_CrossSectionParameters" : _currentMode == SandboxMode.ExplodedView ? "INTERNALM3PSYSAZA_ExplodedViewParameters" : _currentMode == SandboxMode.Ruler ? "INTERNALM3PSYSAZA_RulerParameters" : "INTERNALM3PSYSAZA_TransformParameters");
            _crossSectionParametersSubPanel.SetActive(_currentMode == SandboxMode.CrossSection);
            _explodedViewParametersSubPanel.SetActive(_currentMode == SandboxMode.ExplodedView);
            _transformSubPanel.SetActive(_currentMode == SandboxMode.Transform);
            _rulerSubPanel.SetActive(_currentMode == SandboxMode.Ruler);
            _annotationParametersSubPanel.SetActive(_currentMode == SandboxMode.Annotation);
            // The colour sub-panel is hidden on every mode change, and the settings menu's
            // selection page is closed.
            _colorSubPanel.SetActive(false);
            ViewExternalViewer.Instance.CloseSettingsMenuSelectionPagePanel();

        }
        // The panel's visibility is set in every case, so None hides it.
        _parametersPanel.SetActive(_currentMode != SandboxMode.None);
    }

    /// <summary>
    /// Closing from exploded view or transform re-applies any needed slice first, then returns to
    /// None and opens the cameras settings page.
    /// </summary>
    public void OnClickOnCloseParametersPanel()
    {
        if (_currentMode == SandboxMode.ExplodedView || _currentMode == SandboxMode.Transform)
            ControlerExternalViewer.Instance.CheckAndApplySliceIfNeeded();
        StartMode(SandboxMode.None);
        ViewExternalViewer.Instance.OpenSettingsMenuPageSubPanel(SettingsMenuExternalView.ExternalSettingPagePanel.Cameras);
    }
    #endregion
}
