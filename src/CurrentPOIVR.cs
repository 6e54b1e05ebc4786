using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Shows the current POI number, title and progress on the secondary hand.
/// </summary>
public class CurrentPOIVR : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI _nbPOI;
    [SerializeField] LanguageText _titlePOI;
    [SerializeField] Image _progressBar;

    /// <summary>
    /// Init the advancement of the textview
    /// </summary>
    public void Init()
    {
        transform.SetParent(VRManager.Instance.VrController.GetSecondaryHand().transform, false);

        // The scale shrinks the canvas units down to hand size.
        transform.localScale = Vector3.one * 0.00025f;
 
        // The mounting side and rotation mirror for a left-handed user.
        if(VRManager.Instance.VrController.PrimaryHand == AbstractVRController.ControllerHand.Right)
        {
            transform.localEulerAngles = new Vector3(90, -90, 0);
            transform.localPosition = new Vector3(-0.06f, -0.0f, -0.19f);
        }
        else
        {
            transform.localEulerAngles = new Vector3(90, 90, 0);
            transform.localPosition = new Vector3(0.06f, -0.0f, 0);
        }

    }

    /// <summary>
    /// Set the current POI
    /// </summary>
    /// <param name="poi"></param>
    /// <param name="indexPoi"></param>
    public void SetCurrentPOI(ModelScenePOI poi, int indexPoi)
    {
        // The index is zero-based, so index 0 is shown as "1".
        _nbPOI.text = (indexPoi + 1).ToString();
        _titlePOI.ChangeLanguageText(poi.m_sceneMarkerModel.CheckPOITitle());
    }

    /// <summary>
    /// Set value for the UI of progress bar POI
    /// </summary>
    /// <param name="value"></param>
    public void SetProgressBarValue(float value)
    {
        // Image fillAmount is clamped to 0..1 by Unity UI.
        _progressBar.fillAmount = value;
    }
}
