/*
 * Fills one project tile from a ProjectModel or a backend sample and turns clicks on it into
 * Messenger broadcasts. SetPlayer sets the title, then either loads the thumbnail or, in the VR
 * side panel, fills the description and launch state; it then shows a badge for the project state.
 * SetSamplePlayer marks the tile as a sample, which makes OnClickOnPlayer send a download request.
 * Otherwise a click asks for the side panel, or, in side-panel mode, plays the project when its
 * state allows.
 */
using System;
using Com.MadGoat.ZipUtils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerViewPreview : MonoBehaviour
{
    #region inspector parameters

    [SerializeField] private Image _imagePlayer;
    [SerializeField] private TextMeshProUGUI _titlePlayer;
    [SerializeField] private TextMeshProUGUI _descriptionPlayerVR;
    [SerializeField] private GameObject _updateButton;
    [SerializeField] private GameObject _notOnline;
    [SerializeField] private GameObject _expired;
    [SerializeField] private GameObject _deleteButton;

    [SerializeField] private Button _launchButtonVR;

    #endregion

    /// <summary>
    /// Set in SetPlayer. It decides whether a click plays the project or opens it in the side
    /// panel.
    /// </summary>
    private bool _isSidePanelVR;
    private string _id;

    private bool _isSample = false;
    private string _samplePublicationNumber;

    private ProjectModel.ProjectState _state;

    public void SetPlayer(ProjectModel playerModel, bool isSidePanelPlayerVR = false)
    {
        bool isPlayer = playerModel.IsPlayer();
        this._state = playerModel.m_State;
        this._id = playerModel.GetId();

        // Only the text before the first ';' is used as the key, and carriage returns are
        // stripped. An empty result shows the undefined-name string.
        string title = LangManager.Instance.GetString(playerModel.GetLocalizedTitle().Split(';')[0]).Replace("\r", "");
        this._titlePlayer.SetText(string.IsNullOrEmpty(title) ?
            InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_UndefinedName") : title);
        
        // The thumbnail name is the last '/' segment of the player or manual URL, chosen by
        // IsPlayer. Side-panel tiles never load it because of the else-if below.
        string[] urlTab = (isPlayer) ? playerModel.playerThumbnailUrl.Split('/') : playerModel.manuelThumbnailUrl.Split('/');
        string imageName = urlTab[urlTab.Length - 1];

        _isSidePanelVR = isSidePanelPlayerVR;
        if (_isSidePanelVR)
        {
            // Carriage returns are removed from the localized description before display.
            string description = LangManager.Instance.GetString(playerModel.GetLocalizedDescription().Split(';')[0]).Replace("\r", "");
            this._descriptionPlayerVR.SetText(string.IsNullOrEmpty(description) ? 
                InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_UndefinedDescription") : description);
            // Launching is enabled only for Updated or NotUptoDated projects, the same states
            // OnClickOnPlayer checks before it plays.
            this._launchButtonVR.interactable = (this._state == ProjectModel.ProjectState.NotUptoDated || this._state == ProjectModel.ProjectState.Updated);
            _updateButton.SetActive(this._state == ProjectModel.ProjectState.NotUptoDated);
        }
        else if (imageName != "" && !imageName.EndsWith("/") && !imageName.EndsWith("null"))
        {
            ViewPreview.Instance.LoadSpriteWithName(imageName, SetImageWithTexture);
        }

        // Each case only switches its own badge on and none turns others off. Inspector slots left
        // empty are skipped.
        switch (this._state)
        {
            case ProjectModel.ProjectState.NotOnline:
                if (_notOnline != null)
                {
                    _notOnline.SetActive(true);
                }

                break;
            case ProjectModel.ProjectState.NotUptoDated:
                if (_updateButton != null)
                {
                    _updateButton.SetActive(true);
                }

                break;
            case ProjectModel.ProjectState.Obsolete:
                if (_expired != null)
                {
                    _expired.SetActive(true);
                }
                break;
        }
    }

    private void SetImageWithTexture(Texture2D texture)
    {
        Utils.CreateAndSetSpriteFromTexture2DToImage(texture, _imagePlayer);
    }

    public void OnClickOnPlayer()
    {
        if (this._isSample)
        {
            this.OnClickOnSamplePlayer();
            return;
        }

        if (_isSidePanelVR)
        {
            // In side-panel mode, a click on a project in any other state does nothing.
            if (this._state == ProjectModel.ProjectState.Updated || this._state == ProjectModel.ProjectState.NotUptoDated) {
                ViewPreview.Instance.CleanPrefab();
                Messenger.Broadcast<string>("_ON_CLICK_PLAY_PROJECT_BUTTON_", this._id);
            }
        }
        else
        {
            Messenger.Broadcast<string>("_ON_CLICK_OPEN_PLAYER_ON_SIDE_", this._id);
        }
    }

    public void OnClickOnUpdateButton()
    {
        Messenger.Broadcast<string>("_ON_CLICK_UPDATE_PROJECT_BUTTON_", _id);
    }

    public void OnClickOnDeletePlayer()
    {
        Messenger.Broadcast<string>("_ON_CLICK_DELETE_PROJECT_BUTTON_", _id);
    }

    public void SetSamplePlayer(ModelBackEndPlayer samplePlayer)
    {
        this._isSample = true;

        this._id = samplePlayer.id.ToString();
        this._samplePublicationNumber = samplePlayer.publication.pubCode;

        _titlePlayer.text = samplePlayer.name;
        
        //Update player thumbnail image
        if (samplePlayer.thumbnail != null && samplePlayer.thumbnail.storageId != null && samplePlayer.thumbnail.storageId != string.Empty)
        {
            // The thumbnail is fetched by storage id only when one is present; otherwise the image
            // is left unchanged.
            var guid = samplePlayer.thumbnail.storageId.ToString();
            GlobalModelManager.Instance.GetTexture2DFromAttachementId(guid ,SetImageWithTexture);
        }

        _deleteButton?.SetActive(false);
    }

    private void OnClickOnSamplePlayer()
    {
        // The publication number is broadcast first, then the download request.
        Messenger.Broadcast("_ON_END_EDIT_PLAYER_INFO_", this._samplePublicationNumber);
        Messenger.Broadcast("_ON_CLICK_DOWNLOAD_PLAYER_");
    }
}
