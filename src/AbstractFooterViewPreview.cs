using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Abstract class defining the footer window for step by step mode
/// </summary>
public class AbstractFooterViewPreview : AbstractWindowView
{
    [SerializeField]
    protected LanguageText _descriptionLanguageText = null;
    [SerializeField]
    protected Transform _mediaContainer = null;
    [SerializeField]
    protected GameObject _MediaPrefab = null;
    [SerializeField]
    protected Animator _footerAnimator;
    /// <summary>
    /// These virtual members return null here; subclasses that use the text, button and animation
    /// methods must override them.
    /// </summary>
    protected virtual Animator _titleAnimator => null;

    protected virtual LanguageText _titleLanguageText => null;
    protected virtual LanguageText _nextTitleLanguageText => null;
    [SerializeField]
    protected TextMeshProUGUI _mesureUnitText;
    protected virtual TextMeshProUGUI _InfoStepText => null;
    protected virtual GameObject _PlayButton => null;
    protected virtual GameObject _PauseButton => null;
    protected virtual GameObject _ReplayButton => null;
    protected virtual Image _moreInfoImage => null;
    protected virtual Image _progressBarsImage => null;
    [SerializeField]
    protected RectTransform _TitleBarRectTransform;

    protected bool _isOpenDescriptionFooter = false;
    protected Tweener _blinkMoreInfo;
    protected int _totalStep = 0;

    /// <summary>
    /// -1 means no POI shown yet, so the first update always rebuilds text and media.
    /// </summary>
    protected int _indexCurrentPoi = -1;

    protected List<MediaViewElement> _medias = new List<MediaViewElement>();

    protected void OnEnable()
    {
        Messenger.AddListener("_UPDATE_MEASURE_UNIT_", UpdateMesureUnit);
    }

    public override void OnDisable()
    {
        base.OnDisable();
        Messenger.RemoveListener("_UPDATE_MEASURE_UNIT_", UpdateMesureUnit);
    }

    public void OnDestroy()
    {
        Messenger.RemoveListener("_UPDATE_MEASURE_UNIT_", UpdateMesureUnit);
        ResetBlinkTweener();
        StopAllCoroutines();
    }

    public virtual void Init(List<ModelScenePOI> pois)
    {
        ResetBlinkTweener();
        _isOpenDescriptionFooter = false;
        // A new sequence starts with no step shown, so its first step fills the footer.
        _indexCurrentPoi = -1;
        // A null pois list throws here.
        _totalStep = pois.Count;
    }

    /// <summary>
    /// Update footer for current POI being displayed
    /// </summary>
    /// <param name="poi"></param>
    public virtual void UpdateFooterWithCurrentPoi(ModelScenePOI poi, int indexPoi, bool isPaused, bool isDone)
    {
        // Text, media and the more-info state are rebuilt only when the POI index changes; play
        // buttons refresh on every call.
        if (_indexCurrentPoi != indexPoi)
        {
            SetTextForCurrentPoi(poi, indexPoi);
            InstantiateMedias(poi);
            UpdateMoreInfo();
        }

        UpdatePlayPauseButtonFooter(poi, isPaused, isDone);
        // The index is stored after the comparison so the next call can detect a change.
        _indexCurrentPoi = indexPoi;
    }

    public void ResetBlinkTweener()
    {
        if (_blinkMoreInfo != null)
        {
            // The tween is killed but the reference is kept, so UpdateMoreInfoCoroutine may still
            // call into a killed tween.
            _blinkMoreInfo.Kill(false);
        }
    }

    /// <summary>
    /// Update title, next title and description labels
    /// </summary>
    /// <param name="poi"></param>
    /// <param name="indexPoi"></param>
    protected virtual void SetTextForCurrentPoi(ModelScenePOI poi, int indexPoi)
    {
        // On the first POI the next-title is seeded so that the shift below moves the current
        // title into place.
        if(_nextTitleLanguageText.LanguageID == "")
        {
            _nextTitleLanguageText.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOITitle());
        }
        AnimateSwitchTextToNewPoi(poi);
        _descriptionLanguageText.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOIDescription());
    }

    /// <summary>
    /// Change current title/nextitle and play animation accordingly
    /// </summary>
    /// <param name="poi"></param>
    protected void AnimateSwitchTextToNewPoi(ModelScenePOI poi)
    {
        // The old next-title becomes the current title before the new next-title is set; swapping
        // these would show the wrong title.
        _titleLanguageText.ChangeLanguageText(_nextTitleLanguageText.LanguageID);
        _nextTitleLanguageText.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOITitle());
        _titleAnimator.SetTrigger("SwitchBottom");

        // The animator cannot run on an inactive object, so the title is made transparent instead.
        if (!gameObject.activeInHierarchy)
        {
            //stop animation if needed (coming from another preview type
            Color col = _titleLanguageText.GetComponent<TextMeshProUGUI>().color;
            _titleLanguageText.GetComponent<TextMeshProUGUI>().color = new Color(col.r, col.g, col.b, 0);
        }
            
    }


    public virtual void SetProgressBarValue(float value)
    {

    }

    /// <summary>
    /// Call after clicking on UI previous button
    /// </summary>
    public void OnClickPreviousButton()
    {
        Messenger.Broadcast("_ON_CLICK_PREVIOUSPOI_BUTTON_");
    }

    /// <summary>
    /// Call after clicking on UI next button
    /// </summary>
    public void OnClickNextButton()
    {
        Messenger.Broadcast("_ON_CLICK_NEXTPOI_BUTTON_");
    }


    public void UpdatePlayPauseButtonFooter(ModelScenePOI currentPoi, bool isPaused, bool isDone)
    {
        // Replay only appears for finite animations that have finished; otherwise play is shown
        // greyed out and disabled.
        if (currentPoi.m_scene3DModel.HasNotNeverEndingAnimationsToPlay())
        {
            if (isDone)
            {
                _PauseButton.SetActive(false);
                _PlayButton.SetActive(false);
                _ReplayButton.SetActive(true);
            }
            else
            {
                if (!isPaused)
                {
                    // A play button with a second child tints that child; otherwise the button's
                    // normal color changes.
                    if (_PlayButton.transform.childCount > 1)
                        _PlayButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0, 0, 0);
                    else
                    {
                        var col = _PlayButton.GetComponent<Button>().colors;
                        col.normalColor = new Color(0.6509804f, 0.6509804f, 0.6509804f);
                        _PlayButton.GetComponent<Button>().colors = col;
                    }
                    _PlayButton.GetComponent<Button>().interactable = true;
                }
                _PauseButton.SetActive(!isPaused);
                _PlayButton.SetActive(isPaused);
                _ReplayButton.SetActive(false);
            }
        }
        else
        {
            _ReplayButton.SetActive(false);
            _PauseButton.SetActive(false);
            _PlayButton.SetActive(true);

            if (_PlayButton.transform.childCount > 1)
                _PlayButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0.6509804f, 0.6509804f, 0.6509804f);
            else
            {
                var col = _PlayButton.GetComponent<Button>().colors;
                col.normalColor = new Color(0.6509804f, 0.6509804f, 0.6509804f);
                _PlayButton.GetComponent<Button>().colors = col;
            }
            _PlayButton.GetComponent<Button>().interactable = false;

        }
    }

    /// <summary>
    /// Called when the player is pause to start again the timer and information for AbstractPathStepController.
    /// </summary>
    public void OnClickOnPauseButton()
    {
        Messenger.Broadcast("_ON_CLICK_PAUSE_ANIMATION_BUTTON_");
    }

    /// <summary>
    /// Called when the player is playing to stop the timer and information for AbstractPathStepController.
    /// </summary>
    public void OnClickOnPlayButton()
    {
        Messenger.Broadcast("_ON_CLICK_PLAY_ANIMATION_BUTTON_");
    }

    /// <summary>
    /// Called when the player is playing to replay the timer and information for AbstractPathStepController.
    /// </summary>
    public void OnClickOnReplayButton()
    {
        // The current POI timer is reset before play is broadcast, so playback starts from the
        // beginning.
        ViewPreview.Instance.ResetTimerCurrentPoi();
        Messenger.Broadcast("_ON_CLICK_PLAY_ANIMATION_BUTTON_");
    }

    /// <summary>
    /// Called when the player is opening or closing the description footer of the GUI.
    /// </summary>
    public virtual void OnClickOnOpenCloseButton()
    {
        _isOpenDescriptionFooter = !_isOpenDescriptionFooter;
        _footerAnimator.SetBool("Open", _isOpenDescriptionFooter);
        UpdateMoreInfo();
    }

    /// <summary>
    /// Update more info button on GUI in Step by Step whether the information is hide or translate in blinking.
    /// </summary>
    public virtual void UpdateMoreInfo()
    {
        // Runs on ResourcesManager so the coroutine continues when this footer is inactive.
        ResourcesManager.Instance.StartCoroutine(UpdateMoreInfoCoroutine());
    }

    /// <summary>
    /// Coroutine Waiting for the language manager to be initialized
    /// </summary>
    /// <returns></returns>
    protected IEnumerator UpdateMoreInfoCoroutine()
    {
        // Waits for language data, otherwise the description text may still be empty and the
        // button would hide by mistake.
        while (!LangManager.Instance.IsInitialized())
        {
            yield return new WaitForEndOfFrame();
        }

        // With no description, no media and the footer closed, the more-info button hides.
        if (_descriptionLanguageText.GetComponent<TextMeshProUGUI>().text == "" && _medias.Count == 0 && !_isOpenDescriptionFooter)
        {
            _moreInfoImage.gameObject.SetActive(false);
            _blinkMoreInfo.Play();
            _blinkMoreInfo?.Rewind();
        }
        else if (_isOpenDescriptionFooter)
        {
            _blinkMoreInfo?.Rewind();
        }
        else
        {
            if (!_moreInfoImage.gameObject.activeSelf)
                _moreInfoImage.gameObject.SetActive(true);
            if (_blinkMoreInfo == null)
            {
                // The tween is created on first need and then restarted: a one-second alpha 1 to
                // 0.5 yo-yo with endless loops.
                _blinkMoreInfo = _moreInfoImage.DOColor(new Color(1, 1, 1, 0.5f), 1).SetLoops(-1, LoopType.Yoyo);
                _blinkMoreInfo.Play();
            }
            else
            {
                _blinkMoreInfo.Restart();
            }
        }
    }

    /// <summary>
    /// Instantiate medias in container for the current POI
    /// </summary>
    /// <param name="poi"></param>
    protected void InstantiateMedias(ModelScenePOI poi)
    {
        // Old media views are destroyed before new ones are added, so _medias only holds the
        // current POI's items.
        DestroyExisitingMedias();
        List<ModelSceneMediaMarker> mediaModels = new List<ModelSceneMediaMarker>();
        // A POI without a marker model shows no media.
        if (poi.m_sceneMarkerModel != null)
        {
            mediaModels = poi.m_sceneMarkerModel.CheckPOIMedias();
        }

        foreach (ModelSceneMediaMarker model in mediaModels)
        {
            MediaViewElement media = Instantiate(_MediaPrefab, _mediaContainer).GetComponent<MediaViewElement>();
            media.Init(model);
            _medias.Add(media);
        }
    }

    protected void DestroyExisitingMedias()
    {
        if (_medias != null && _medias.Count > 0)
        {
            foreach (MediaViewElement m in _medias)
            {
                Destroy(m.gameObject);
            }
        }
        _medias.Clear();
    }

    //---- METHODS for VR Mode ---//

    public void ShowHideMesureUnit(bool show)
    {
        // The unit label's parent is toggled, so UpdateMesureUnit only writes while that parent is
        // active in the hierarchy.
        _mesureUnitText.transform.parent.gameObject.SetActive(show);
        if (show)
        {
            _mesureUnitText.text = AbstractControler.AbstractInstance.GetCurrentUnitMeasure().ToString();
        }
    }

    public void UpdateMesureUnit()
    {
        if (_mesureUnitText.transform.parent.gameObject.activeInHierarchy)
        {
            _mesureUnitText.text = AbstractControler.AbstractInstance.GetCurrentUnitMeasure().ToString();
        }
    }

    public override float HeightWindow
    {
        get
        {
            // Open footer height comes from the first child; closed footer uses only the title
            // bar.
            if (_isOpenDescriptionFooter)
                return transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;
            else
            {
                return _TitleBarRectTransform.sizeDelta.y;
            }
        }
    }
}
