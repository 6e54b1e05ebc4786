using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 3D player part panel at the bottom of the screen. Contain informations about the 3D player current state, history of pois.
/// </summary>
public class Footer3DViewPreview : AbstractFooterViewPreview
{
    #region inspector parameters

    //pc animator
    [SerializeField] private Animator _titlePCAnimator;
    //pc title text
    [SerializeField] private LanguageText _titlePCLanguageText;

    //pc text next title
    [SerializeField] private LanguageText _nextTitlePCLanguageText;

    //pc text of hotspot id / number of total hotspots
    [SerializeField] private TMPro.TextMeshProUGUI _InfoStepPCText;

    //pc play button
    [SerializeField] private GameObject _PlayPCButton;

    //pc pause button
    [SerializeField] private GameObject _PausePCButton;

    //pc replay button
    [SerializeField] private GameObject _ReplayPCButton;

    //pc more info image which request you to show or hide a panel containing a description of the current station pois
    [SerializeField] private Image _moreInfoPCImage;
    
    /// <summary>
    /// Row prefab cloned once per poi by InstantiatePOIList; it must carry a PoiElementViewPreview
    /// component or the GetComponent result is null.
    /// </summary>
    [SerializeField] private GameObject _PoiPrefab;
    [SerializeField] private Transform _poiListContainer;
    [SerializeField] private Animator _poiListAnimator;
    [SerializeField] private RectTransform _listPoiParentRectTransform;
    [SerializeField] private RectTransform _listPoiContentRectTransform;

    //pc black progress bar
    [SerializeField] private Image _progressBarImage;


    //mobile animator
    [SerializeField] private Animator _titleMobileAnimator;
    //mobile title text
    [SerializeField] private LanguageText _titleMobileLanguageText;

    //mobile text next title
    [SerializeField] private LanguageText _nextTitleMobileLanguageText;

    //mobile text of hotspot id / number of total hotspots
    [SerializeField] private TMPro.TextMeshProUGUI _InfoStepMobileText;

    //mobile play button
    [SerializeField] private GameObject _PlayMobileButton;
    
    //mobile pause button
    [SerializeField] private GameObject _PauseMobileButton;
    
    //mobile replay button
    [SerializeField] private GameObject _ReplayMobileButton;

    //mobile more info image which request you to show or hide a panel containing a description of the current station pois
    [SerializeField] private Image _moreInfoMobileImage;
    
    [SerializeField] private GameObject _PoiMobilePrefab;
    [SerializeField] private Transform _poiListMobileContainer;
    [SerializeField] private Animator _poiListMobileAnimator;
    [SerializeField] private RectTransform _listPoiParentMobileRectTransform;
    [SerializeField] private RectTransform _listPoiContentMobileRectTransform;

    //mobile black progress bar
    [SerializeField] private Image _progressBarMobileImage;

    [SerializeField] protected GameObject _seeMoreInfoText;
    [SerializeField] protected GameObject _seeLessInfoText;

    #endregion

    /// <summary>
    /// Rows created for the current sequence, in poi order, so list index i matches poi index i.
    /// </summary>
    private List<PoiElementViewPreview> _poiList = new List<PoiElementViewPreview>();

    #region header's properties
    
    protected override Animator _titleAnimator
    {
        get { return _titlePCAnimator; }
    }
    
    protected override LanguageText _titleLanguageText
    {
        get { return _titlePCLanguageText; }
    }

    protected override LanguageText _nextTitleLanguageText
    {
        get { return _nextTitlePCLanguageText; }
    }

    protected override TMPro.TextMeshProUGUI _InfoStepText
    {
        get { return _InfoStepPCText; }
    }

    /// <summary>
    /// Get concerned buttons
    /// </summary>
    protected override GameObject _PlayButton
    {
        get { return _PlayPCButton; }
    }
    
    protected override GameObject _PauseButton
    {
        get { return _PausePCButton; }
    }
    
    protected override GameObject _ReplayButton
    {
        get { return _ReplayPCButton; }
    }

    protected override Image _moreInfoImage
    {
        get { return _moreInfoPCImage; }
    }
    #endregion
    
    #region footer's properties

    //the black progress bar
    protected override Image _progressBarsImage
    {
        get { return _progressBarImage; }
    }

    #endregion
    
    /// <summary>
    /// Initialize Footer 3D UI when the sequence is launched
    /// </summary>
    /// <param name="pois"></param>
    public override void Init(List<ModelScenePOI> pois)
    {
        // Called again for every launched sequence, so the old rows are destroyed before new ones
        // are built; the base closes the description panel and counts the steps, the denominator
        // of the step text, so it matches the number of rows just built.
        this.InstantiatePOIList(pois);
        base.Init(pois);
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
        // Highlights the row whose index equals indexPoi; an out-of-range index leaves every row
        // unselected.
        this.SelectPoiInListAsCurrent(indexPoi);
    }

    protected override void SetTextForCurrentPoi(ModelScenePOI poi, int indexPoi)
    {
        // The next title is only seeded when it has no language id yet; later switches go through
        // AnimateSwitchTextToNewPoi.
        if (_nextTitleLanguageText.LanguageID == "")
            _nextTitleLanguageText.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOITitle());
        
        AnimateSwitchTextToNewPoi(poi);

        // Steps are shown 1-based: indexPoi 2 of 5 pois reads as "Step 3/5".
        _InfoStepText.text = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Step") + " " + (indexPoi + 1).ToString() + "/" +
                             _totalStep.ToString();
        _descriptionLanguageText.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOIDescription()); 
    }

    public override void UpdateMoreInfo()
    {
        base.UpdateMoreInfo();    //Animation
        // Runs after the base call so the see more / see less labels reflect the already toggled
        // _isOpenDescriptionFooter.
        this.UpdateMoreInfoButtons();    //InfoText
    }

    protected void UpdateMoreInfoButtons()
    {
        _seeLessInfoText.SetActive(_isOpenDescriptionFooter);
        _seeMoreInfoText.SetActive(!_isOpenDescriptionFooter);
    }
    
    /// <summary>
    /// Sets the Footer3D's progress bar value (black progress bar)
    /// </summary>
    /// <param name="value"></param>
    public override void SetProgressBarValue(float value)
    {
        // Here the value is written as is, unlike the minimal footer, which spreads it over the
        // current step's share.
        _progressBarsImage.fillAmount = value;
    }
    
    /// <summary>
    /// Rebuild the list of poi elements for the given pois
    /// </summary>
    private void InstantiatePOIList(List<ModelScenePOI> pois)
    {
        this.DestroyExisitingPois();

        // A null or empty list leaves the container empty after the old rows are gone.
        if (pois != null && pois.Count > 0)
        {
            for (int i = 0; i < pois.Count; i++)
            {
                PoiElementViewPreview p = Instantiate(_PoiPrefab, _poiListContainer).GetComponent<PoiElementViewPreview>();
                // Only the first row is flagged as current at creation; later selection goes
                // through SelectPoiInListAsCurrent.
                p.InitPoi(pois[i], i == 0, i);
                this._poiList.Add(p);
            }
        }
    }

    private void DestroyExisitingPois()
    {
        if (_poiList != null && _poiList.Count > 0)
        {
            foreach (PoiElementViewPreview p in _poiList)
            {
                Destroy(p.gameObject);
            }
        }
        // Cleared after destroying so destroyed rows are never selected again.
        this._poiList.Clear();
    }

    private void SelectPoiInListAsCurrent(int currentPoiIndex)
    {
        if (_poiList != null && _poiList.Count > 0)
        {
            for (int i = 0; i < _poiList.Count; i += 1)
            {
                _poiList[i].SelectUnSelectPoi(i == currentPoiIndex);
            }
        }
    }

    /// <summary>
    /// Special for Unity: set right height for scrollview when you add nodes to the listView
    /// </summary>
    public void CheckHeightPOIList()
    {
        // The viewport first takes the full content height so every row fits.
        this._listPoiParentRectTransform.sizeDelta = new Vector2(this._listPoiParentRectTransform.sizeDelta.x, this._listPoiContentRectTransform.sizeDelta.y);
        
        // Height of this view minus a net 50 units; for a 400 unit view the list is capped at 350.
        float sizeMaking = this.GetComponent<RectTransform>().sizeDelta.y - 60 + 10;
        // The cap only applies when it is positive and smaller than the content, so short lists
        // keep their natural height.
        if (sizeMaking > 0 && sizeMaking < this._listPoiParentRectTransform.sizeDelta.y) {
            this._listPoiParentRectTransform.sizeDelta = new Vector2(this._listPoiParentRectTransform.sizeDelta.x, sizeMaking );
        }
    }

    public void ClosePoiMenu()
    {
        this._poiListAnimator.SetTrigger("Close");
    }

}
