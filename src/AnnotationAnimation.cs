/*
 * Shows an annotation panel on an animation timeline and fades it in and out with the step's time.
 * Init hands the annotation's points, text and colour to the panel, attaches linked media and
 * copies delay and duration. After that, each Update while playing and each seek through MoveTo
 * maps _cumulatedTime to an alpha. Fade applies that alpha only once the panel reports IsInit;
 * otherwise it waits in a coroutine, keeping only the latest request.
 */
using UnityEngine;

public class AnnotationAnimation : CustomAbstractAnimation
{
    [SerializeField]
    private AnnotationFacingFloatingPanel _annotationPanel;

    private ModelScene3DAnnotationAnimation _annotation;

    private Coroutine _waitInitCoroutine;

    #region Public Methods

    public void Init(ModelScene3DAnnotationAnimation annotation, GameObject linkedGameObject)
    {
        _annotation = annotation;
        string messageId;
        // The text is either a language key or literal text, depending on the app mode.
        bool isId = ComputeTextMessageAndIsId(out messageId);
        _annotationPanel.Init(linkedGameObject, _annotation.m_lineStartPoint, _annotation.m_lineEndPoint, messageId, isId, _annotation.m_backgroundColor);
        if (annotation.m_linkedMedias != null)
        {
            // Media come from the current POI of the editor scene in editor mode, and from the
            // preview scene otherwise.
            if (AbstractControler.IsEditorMode)
            {
                _annotationPanel.InstantiateMedias(ModelEditor.Instance.Scene.CurrentPOI._medias, annotation.m_linkedMedias);
            }
            else
            {
                _annotationPanel.InstantiateMedias(ModelPreview.Instance.Scene.CurrentPOI.GetMedias(), annotation.m_linkedMedias);
            }
        }


        _delay = annotation.m_delay;
        _duration = annotation.m_duration;
    }

    /// <summary>
    /// When fading, the end time is pushed back by one fade length so the fade-out can finish after
    /// the duration.
    /// </summary>
    public override void InitAnimation()
    {
        base.InitAnimation();

        if (_annotation.m_fade)
            _finalTime += _fadeTime;
    }

    public override void Play()
    {
        base.Play();
    }
    
    #endregion

    #region Private Methods

    protected override void Update()
    {
        base.Update();

        UpdateFade();
    }

    /// <summary>
    /// Jumping to the end hides a fading annotation before the annotation is killed.
    /// </summary>
    protected override void MoveToEnd()
    {
        base.MoveToEnd();

        if (_annotation.m_fade)
        {
            Fade(0f);
        }

        _annotation.Kill();
    }

    protected override void AnimateObject(float value, bool stop = false)
    {
        
    }

    /// <summary>
    /// Returns true only in preview mode when "EAnn" plus the message resolves to a non-empty
    /// string. Otherwise the literal text is returned with false, and it stays empty if no mode
    /// matches.
    /// </summary>
    private bool ComputeTextMessageAndIsId(out string messageId)
    {
        messageId = "";

        if (AbstractControler.IsPreviewMode)
        {
            string stringForId = "EAnn" + _annotation.m_message;
            if (LangManager.Instance.GetString(stringForId) != string.Empty)
            {
                messageId = "EAnn" + _annotation.m_message;
                return true;
            }
            else
            {
                messageId = _annotation.m_message;
            }
        }
        else if (AbstractControler.IsEditorMode)
        {
            messageId = Utils.ConverFindAndConvertStringToUrlInString(ModelEditor.Instance.GetAnnotationTextForId(_annotation.m_message));
        }
        else if (AbstractControler.IsExternalViewerMode)
        {
            // The external viewer prefixes a smaller line with m_lastUpdateName and the date, read
            // as a Windows file time and formatted day/month/year.
            messageId = "<size=60%>" + _annotation.m_lastUpdateName + " " + System.DateTime.FromFileTime((System.Int64)_annotation.m_lastUpdateDate).ToString("dd/MM/yy HH:mm") + "</size>\n" + _annotation.m_message;
        }
        return false;
    }

    private void UpdateFade()
    {
        if (isInit && isPlaying)
        {
            UpdateFadeWithCumulatedTime();
        }
    }

    /// <summary>
    /// An end time of -1 means none, so the duration is used; otherwise the delay is removed, e.g.
    /// an end time of 5 with a delay of 2 gives 3.
    /// </summary>
    protected override float GetEndTimeValue(float endTime)
    {
        float endTimeValue = 0f;

        if (endTime != -1f)
        {
            endTimeValue = endTime - _delay;
        }
        else
        {
            endTimeValue = _duration;
        }
        return endTimeValue;
    }

    protected override void MoveTo(float timeToMoveTo, bool fwd = true)
    {
        _cumulatedTime = timeToMoveTo;

        UpdateFadeWithCumulatedTime();
    }

    /// <summary>
    /// A time of -1 shows the panel fully. The fade-in runs over the first 0.175, so t = 0.0875
    /// gives alpha 0.5. Full alpha then holds until the duration, or for good in whole-step mode.
    /// After that, the fade-out gives 1 - (t - duration) / 0.175, so a duration of 3 with t =
    /// 3.0875 gives 0.5.
    /// </summary>
    private void UpdateFadeWithCumulatedTime()
    {
        if (_annotation.m_fade)
        {
            if (_cumulatedTime == -1)
            {
                if (_annotationPanel.CanvasGroupAlpha != 1)
                {
                    Fade(1f);
                    return;
                }
            }
            else if (_cumulatedTime <= _fadeTime)
            {
                var alphaValue = (_cumulatedTime <= 0 ? 0 : _cumulatedTime / _fadeTime);
                if (_annotationPanel.CanvasGroupAlpha != alphaValue)
                {
                    Fade(alphaValue);
                    return;
                }
            }
            else if (_cumulatedTime <= _duration || (_annotation.m_lastTheWholeStep && _cumulatedTime >= _fadeTime))
            {
                if (_annotationPanel.CanvasGroupAlpha != 1)
                {
                    Fade(1);
                    // With no duration and whole-step mode, reaching full alpha ends the animation
                    // through the end callback.
                    if (_endCallback != null && _duration == -1 && _annotation.m_lastTheWholeStep)
                        _endCallback();
                    return;
                }
            }
            else if (!_annotation.m_lastTheWholeStep && _cumulatedTime > _duration)
            {
                var alphaValue = (_cumulatedTime - _duration) / (_fadeTime);
                Fade(1 - alphaValue);
                return;
            }
        }
        else
        {
            // Without fading, the panel is hidden at or before time 0 and shown while time is
            // positive and either within the duration or in whole-step mode.
            if (_cumulatedTime <= 0)
            {
                if (_annotationPanel.CanvasGroupAlpha != 0)
                    Fade(0);
            }
            if ((_annotation.m_lastTheWholeStep && _cumulatedTime > 0) || (!_annotation.m_lastTheWholeStep && _cumulatedTime > 0 && _cumulatedTime <= _duration))
            {
                if (_annotationPanel.CanvasGroupAlpha != 1)
                {
                    Fade(1);
                    if (_endCallback != null && _duration == -1 && _annotation.m_lastTheWholeStep)
                        _endCallback();
                }
            }
        }
    }

    /// <summary>
    /// Any pending wait is cancelled first, so only the latest value is applied; force skips the
    /// init check.
    /// </summary>
    private void Fade(float value, bool force = false)
    {
        if (_waitInitCoroutine != null)
        {
            StopCoroutine(_waitInitCoroutine);
            _waitInitCoroutine = null;
        }

        if (force || _annotationPanel.IsInit)
        {
            _annotationPanel.SetCanvasAndLineAlpha(value);

            // In editor mode, a zero alpha also stops the panel's per-frame updates and leaves the
            // annotation editing state.
            if (AbstractControler.IsEditorMode)
            {
                if (value == 0 && ViewEditor.Instance.IsInsideAnnotation)
                    ViewEditor.Instance.SetInsideAnnotation(false);

                _annotationPanel.SetVisible(value == 0 ? false : true);
            }
        }
        else if (!_annotationPanel.IsInit)
        {
            _waitInitCoroutine = StartCoroutine(WaitInitToFadeCoroutine(value));
        }
    }

    /// <summary>
    /// Checks once per frame until the panel finishes its own init, then retries.
    /// </summary>
    private System.Collections.IEnumerator WaitInitToFadeCoroutine(float value)
    {
        while(!_annotationPanel.IsInit)
        {
            yield return new WaitForEndOfFrame();
        }

        Fade(value);
    }

    #endregion

    /// <summary>
    /// Fade length, in the same time units as _cumulatedTime.
    /// </summary>
    private float _fadeTime = 0.175f;
}
