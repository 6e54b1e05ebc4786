/*
 * Shows the running sequence's title, a segmented progress bar, and the home, options and demo
 * controls at the top of the 3D player. Init sets the title key and builds one separator per poi.
 * UpdateHeaderWithIndexPoi then recolours the separators and stores the step that
 * SetProgressBarValue divides by the poi count. So for a new step it should run before progress is
 * reported.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 3D Player part painel at the top of the screen. Contain informations about the 3D player current sequence and step and return home button.
/// </summary>
public class Header3DViewPreview : AbstractWindowView
{
    #region Inspector parameters

    //The Home button
    [SerializeField] private GameObject _homeButton;

    //The container of the main title text
    [SerializeField]
    private RectTransform _titlePanelRect;

    //The main title text of the sequence.
    [SerializeField]
    private LanguageText _title;

    /// <summary>
    /// Index 0 is the inspector template, kept transparent. Clones are kept between Init calls, and
    /// any beyond the step count are disabled.
    /// </summary>
    private List<Image> _separators = new List<Image>();
    [SerializeField]
    private Color pastStepColor = Color.white;
    [SerializeField]
    private Color nextStepColor = Color.black;

    [SerializeField]
    private Image _progressBar;
    [SerializeField]
    private Image _separatorProgressBar;
    [SerializeField]
    private Transform _separatorContainer;
	
    [SerializeField]
    private Image _background;

    //when 3d player is lauched in slideshow mode we show a demo panel
    [SerializeField] private GameObject _demoModeInfo;
    
    #endregion

    #region Runtime
    private int _nbTotalPoi;
    private int _currentStep;
    private bool _startStateHomeButton = true;
    
    #endregion



    #region heritage methods


    protected override void Start()
    {
        float titleAvailableSpace = GetComponent<RectTransform>().rect.width;
        // The title panel gets the header width minus a fixed 500 units, centred with equal
        // offsets. At 1920 wide that leaves 1420, giving offsets of plus and minus 710.
        titleAvailableSpace = titleAvailableSpace - 230f - 230f - 40f;
        _titlePanelRect.offsetMax = new Vector2(titleAvailableSpace / 2f, _titlePanelRect.offsetMax.y);
        _titlePanelRect.offsetMin = new Vector2(- titleAvailableSpace / 2f, _titlePanelRect.offsetMin.y);
    }

    private void OnDestroy()
    {
        
    }

    #endregion

    #region Init, Update methods
    
    // Initialisation of the Header3D UI when sequence had launched
    public void Init(string sequenceId, List<ModelScenePOI> pois)
    {
        this._nbTotalPoi = pois.Count;
        // The title is a localization key built from the sequence id, not literal text.
        this._title.ChangeLanguageText("STex" + sequenceId);
        this.InitSeparatorsProgressBar(pois.Count);
        _startStateHomeButton = _homeButton.activeSelf;
    }

    // Change Header3D Status by the Sequence state
    public void UpdateHeaderWithIndexPoi(int indexPoi = 0)
    {
        this.UpdateProgressBarSeparator(indexPoi);
        this._currentStep = indexPoi;
    }
	
    #endregion

    #region Specific IAbstractView abstract methods

    public override float HeightWindow
    {
        // This reduces to the background height times the header's y scale divided by the canvas
        // scale ratio. A 100-high background at scale 1.5 with ratio 1 gives 150.
        get { return _background.GetComponent<RectTransform>().rect.height + (_background.GetComponent<RectTransform>().rect.height * ((transform.GetComponent<RectTransform>().localScale.y / AbstractView.AbstractInstance.GetRatioCanvasScale()) - 1)); }
    }
	
    #endregion

    #region PROGRESS BAR

    private void InitSeparatorsProgressBar(int nbStep)
    {
        if (_separators.Count == 0)
        {
            _separators.Add(_separatorProgressBar);
        }
        _separators[0].color = new Color(0, 0, 0, 0);

        if (nbStep + 1 > _separators.Count)
        {
            // The list grows to nbStep separators. With nbStep 0, only the transparent template
            // remains and all clones are disabled.
            for (int i = _separators.Count; i < nbStep; i++)
            {
                _separators.Add(Instantiate(_separators[0], _separatorContainer));
            }
        }
        for (int i = 1; i < _separators.Count; i++)
        {
            _separators[i].color = nextStepColor;
            if (i < nbStep)
            {
                _separators[i].enabled = true;
            }
            else
            {
                _separators[i].enabled = false;
            }
        }
    }

    private void UpdateProgressBarSeparator(int currentStep)
    {
        for (int i = 1; i < _separators.Count; i++)
        {
            // Separator i turns to the past colour once currentStep reaches i; at step 0, every
            // separator keeps the next-step colour.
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
    /// Sets the Header3D's progress bar value (orange progress bar)
    /// </summary>
    /// <param name="value"></param>
    public void SetProgressBarValue(float value)
    {
        // Completed steps plus the current step's fraction, divided by the poi count. With 5 pois,
        // step 2 and value 0.5, this gives 0.4 + 0.1 = 0.5.
        _progressBar.fillAmount = ((float) _currentStep / (float) _nbTotalPoi  + value / _nbTotalPoi);
    }
    #endregion
    
    #region option

    public void OnClickOnOptionsButton()
    {
        AbstractView.AbstractInstance.ShowOptionsPopup();
    }
    #endregion

    #region home button
    public void ShowHideHomeButton(bool show = true)
    {
        _homeButton.SetActive(show);
    }

    public void OnClickOnHomeButton()
    {
        Messenger.Broadcast("_ON_CLICK_HOME_BUTTON_");
    }
    #endregion

    #region demo panel
    public void UpdateSlideShowStateInfo(bool state)
    {
        _demoModeInfo.SetActive(state);
    }
    #endregion
}
