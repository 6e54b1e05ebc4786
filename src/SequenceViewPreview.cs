/*
 * Fills a preview card for one sequence point of interest: SetSequence sets title and description,
 * asks ViewPreview to load the image by callback, and builds a path parameter. Clicking broadcasts
 * that parameter with the stored index, so SetSequence must run first.
 */
using UnityEngine;
using UnityEngine.UI;
public class SequenceViewPreview : MonoBehaviour
{
    [SerializeField]
    private Image _imageSequence;
    [SerializeField]
    private LanguageText _title;
    [SerializeField]
    private LanguageText _description;
    string _param;
    /// <summary>
    /// Stays -1 until SetSequence runs.
    /// </summary>
    int _index = -1;
    public void SetSequence(ModelScenePOI poi, int index)
    {
        _index = index;
       
        _title.ChangeLanguageText(poi.m_sceneMarkerModel.CheckSequenceTitle());
        _description.ChangeLanguageText(poi.m_sceneMarkerModel.CheckSequenceDescription());
        ModelSceneMarkerTexture markerTexture = poi.m_sceneMarkerModel.CheckSequenceImage();
        if (markerTexture != null)
        {
            string spriteName = markerTexture.m_spriteName;
            // The image is only requested when the url exists and ends with neither "/" nor
            // "null"; otherwise the image is left unchanged.
            if (markerTexture.m_url != null  && !markerTexture.m_url.EndsWith("/") && !markerTexture.m_url.EndsWith("null")) {
                ViewPreview.Instance.LoadSpriteWithName(spriteName, SetImageWithTexture);
            }
        }
        if (poi.m_id.Contains("|"))
        {
            // Example: id "Proj A|Seq 1" becomes "ProjA/Seq1".
            _param = poi.m_id.Replace("|", "/").Replace(" ","");               
        }
        else 
        {
            string playerProjectName = poi.m_sceneMarkerModel.CheckPlayerProjectName();
            // Example: player "P" and sequence "S" give "P/S"; an empty player name gives just
            // "S".
            _param = playerProjectName != string.Empty ? playerProjectName + "/" : "";
            _param += poi.m_sceneMarkerModel.CheckSequenceProjectName();      
        }


    }
    private void SetImageWithTexture(Texture2D texture)
    {
        Utils.CreateAndSetSpriteFromTexture2DToImage(texture, _imageSequence);
    }

    public void OnClickOnSequence()
    {
        Messenger.Broadcast<string, int>("_ON_CLICK_SCENEMENU_BUTTON_", _param, _index);
    }


}
