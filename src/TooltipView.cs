/*
 * Drives a tooltip's localized text, layout and show/hide animation. Awake applies the text, width
 * and alignment, then starts a coroutine that pads the text's height once layout has run.
 * ShowTooltip and HideTooltip fire animator triggers and set a flag that EndAnimation reads to
 * decide whether to deactivate the object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class TooltipView : MonoBehaviour
{
    [SerializeField] string _textId = "";

    [SerializeField] private LanguageText _trad = null;

    [SerializeField] TextAnchor _tooltipAlignment = TextAnchor.UpperCenter;

    /// <summary>
    /// A value of -1 leaves the text's preferred width unchanged.
    /// </summary>
    [SerializeField] float _maxWidth = -1;

    private bool _hide;

    void Awake()
    {
        if (_trad != null && _textId != "")
        {
            _trad.ChangeLanguageText(_textId);
        }

        if (_maxWidth != -1)
        {
            _trad.GetComponent<LayoutElement>().preferredWidth = _maxWidth;
        }

        transform.GetChild(0).GetComponent<VerticalLayoutGroup>().childAlignment = _tooltipAlignment;

        StartCoroutine(SetterCoroutine());
    }

    private System.Collections.IEnumerator SetterCoroutine()
    {
        // Waiting for the end of the frame lets layout compute the text's rect first, so a
        // 40-unit-high text gets a preferred height of 46.
        yield return new WaitForEndOfFrame();
        if (_trad != null)
        {
            if (_trad.GetComponent<RectTransform>().rect.height > 0)
            {
                _trad.GetComponent<LayoutElement>().preferredHeight = _trad.GetComponent<RectTransform>().rect.height + 6;
            }
        }
    }

    public void ShowTooltip()
    {
        _hide = false;
        if (GetComponent<Animator>().isActiveAndEnabled)
        {
            GetComponent<Animator>().SetTrigger("Show");
        }
    }

    public void HideTooltip()
    {
        // The flag is set even when the animator is inactive, so EndAnimation deactivates the
        // object only after a hide request, not after a show.
        _hide = true;
        if (GetComponent<Animator>().isActiveAndEnabled)
        {
            GetComponent<Animator>().SetTrigger("Hide");
        }
    }

    void EndAnimation()
    {
        if (_hide)
        {
            gameObject.SetActive(false);
        }
    }

    private enum TooltipAlignment
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }
}
