/*
 * Turns the page-information panel's clicks and text edits into ControlerExternalViewer calls for
 * saving, restoring, resetting and renaming the current page, and switches the save button between
 * two looks. Saving first clears the modification flag on ViewExternalViewer. Restore and reset
 * are handed to AskUserValidationPopup as delegates instead of being called directly. Renaming
 * flags the page as modified before the controller sees the new name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIInformationsPanelExternalViewer : AbstractUIPanelExternalViewer
{
    #region Editable attributes
    [SerializeField] private TMP_InputField _inputFieldText;
    [SerializeField] private Button _saveButton;
    [SerializeField] private Image _saveButtonImage;
    [SerializeField] private Image _backgroundButton;
    #endregion

    #region Callback
    public void OnClickSavePageButton()
    {
        // The flag goes to false before the save call, and ViewExternalViewer refreshes the
        // save-button color only when the flag actually changes.
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(false);
        ControlerExternalViewer.Instance.SaveCurrentPage();
    }

    public void OnClickReloadPage()
    {
        AskUserValidationPopup(ControlerExternalViewer.Instance.RestoreCurrentPage);
    }

    public void OnClickResetPageButton()
    {
        AskUserValidationPopup(ControlerExternalViewer.Instance.ResetAllCurrentPage);
    }

    /// <summary>
    /// The page is flagged modified even if endEdit equals the current name.
    /// </summary>
    public void EditTextInputField(string endEdit)
    {
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.UpdateNameCurrentPage(endEdit);
    }
    #endregion

    #region Management UI information related to page view
    public void SetTextInputFieldNamePage(string basicNamePoi)
    {
        _inputFieldText.text = basicNamePoi;
    }

    /// <summary>
    /// With changes pending, the button is clickable and its two images take two fixed colors.
    /// Otherwise both images share one other color and the button is disabled.
    /// </summary>
    public void ChangeColorButtonSave(bool hasModification)
    {
        if (hasModification)
        {
            _saveButton.interactable = true;
            _saveButtonImage.color = new Color(0.4392f, 0.749f, 0.0f, 1.0f);
            _backgroundButton.color = new Color(0.6078432f, 0.8235294f, 0.3019608f, 1f);
        }
        else
        {
            _saveButtonImage.color = new Color(0.8207547f, 0.8013973f, 0.8013973f, 1f);
            _backgroundButton.color = new Color(0.8207547f, 0.8013973f, 0.8013973f, 1f);
            _saveButton.interactable = false;
        }
    }

    #endregion
}
