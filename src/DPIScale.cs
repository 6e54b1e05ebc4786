using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the CanvasScaler scale factor from the screen DPI against a base of 100.
/// </summary>
public class DPIScale : MonoBehaviour
{
    [XmlElement("DefaultDPI")]
    [SerializeField]
    public float defaultDPI = 100;
    private float actualDPI = 100;

    public void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        // Screen.dpi reads 0 when unknown; the scale is then left unchanged.
        if (Screen.dpi != 0) // when the game launch and the bundle are already loaded the screen of the ipad is not recognize yet so the dpi is 0
        {
            // Any serialized value is overwritten, so the base is always 100.
            defaultDPI = 100;
            actualDPI = Screen.dpi;

            float resoRatio = actualDPI / defaultDPI;
            // Example: 326 dpi gives 3.26, clamped to 2.5; 72 dpi gives 0.72, clamped to 0.8.
            resoRatio = Mathf.Clamp(resoRatio, 0.8f, 2.5f);

            if (gameObject.GetComponent<CanvasScaler>() != null)
            {
                gameObject.GetComponent<CanvasScaler>().scaleFactor = resoRatio;
            }
        }
    }
}
