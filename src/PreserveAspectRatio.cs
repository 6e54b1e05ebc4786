/*
 * Sizes a RawImage's RectTransform to match its texture's proportions. With both flags set,
 * UpdateAspectRatio and Update start AjustfullMedia, which fits the texture inside a fixed 758 by
 * 710 box. With only KeepHeight set, UpdateAspectRatio keeps the current height and derives the
 * width. With only KeepWidth set, nothing is resized.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class PreserveAspectRatio : MonoBehaviour
{

    [XmlElement("KeepHeight")]
    [SerializeField]
    public bool KeepHeight;
    [XmlElement("KeepWidth")]
    [SerializeField]
    public bool KeepWidth;


    private float lastScreenWidth;
    private float lastScreenHeight;

    public void OnEnable()
    {
    }

    public void Init()
    {
    }

    public void UpdateAspectRatio()
    {
        RawImage rawimage = gameObject.GetComponent<RawImage>();
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        // After the inversion below, ratio is height / width.
        float textureHeight = rawimage.mainTexture.height;
        float textureWidth = rawimage.mainTexture.width;
        float ratio = textureWidth / textureHeight;
        ratio = 1 / ratio;
        if (KeepHeight && KeepWidth)
        {
            StartCoroutine(AjustfullMedia());
        }
        else
        {
            if (KeepHeight == true)
            {
                float heigth = rectTransform.sizeDelta.y;
                // Example: height 200 and a 400x200 texture (ratio 0.5) give width 200 / 0.5 = 400.
                float width = heigth / ratio;
                // A LayoutElement takes the width as its preferred width so the parent layout
                // applies it; without one, sizeDelta is set directly.
                LayoutElement le = gameObject.GetComponent<LayoutElement>();
                if (le != null)
                {
                    le.preferredWidth = width;
                }
                else
                {
                    rectTransform.sizeDelta = new Vector2(width, heigth);
                }
            }
        }
    }

    public void Update()
    {
        // The last-size fields start at zero, so the first frame always starts a fit; if width and
        // height both change in the same frame, two coroutines are started.
        if (KeepHeight && KeepWidth)
        {
            if (lastScreenWidth != Screen.width)
            {
                lastScreenWidth = Screen.width;
                StartCoroutine(AjustfullMedia());
            }
            if (lastScreenHeight != Screen.height)
            {
                lastScreenHeight = Screen.height;
                StartCoroutine(AjustfullMedia());
            }
        }
    }

    public IEnumerator AjustfullMedia()
    {
        RawImage rawimage = gameObject.GetComponent<RawImage>();
        RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
        if (rawimage.texture != null)
        {
            float panelWidth = 758;
            float panelHeight = 710;

            float mediaRatio = (float)rawimage.mainTexture.width / (float)rawimage.mainTexture.height;
            float panelRatio = panelWidth / panelHeight;

            // The texture fills the box's width when it is wider in proportion than the box
            // (758/710 ≈ 1.068). Example: a 1920x1080 texture (ratio 1.78) gets width 758 and
            // height 758·1080/1920 = 426.375.
            bool maximizeWidth = mediaRatio > panelRatio;
            if (maximizeWidth)
            {
                float newHeight = panelWidth * rawimage.mainTexture.height / rawimage.mainTexture.width;
                rectTransform.sizeDelta = new Vector2(panelWidth, newHeight);
            }
            else
            {
                // Example: a 1080x1920 texture (ratio 0.5625) gets height 710 and width
                // 710·1080/1920 = 399.375.
                float newWidth = panelHeight * rawimage.mainTexture.width / rawimage.mainTexture.height;
                rectTransform.sizeDelta = new Vector2(newWidth, panelHeight);
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
