/*
 * Header bar of the external viewer. Its button handlers open the options popup, open a help page,
 * return to the mobile welcome page or switch the menu to its global mode. It also plays a text
 * notification and moves or toggles header buttons.
 */
using UnityEngine;

public class HeaderViewExternalViewer : AbstractWindowView
{
    [SerializeField] private Animator _notificationAnimator = null;
    [SerializeField] private LanguageText _notificationLanguageText = null;
    [SerializeField] private GameObject _notificationGameObject = null;
    [SerializeField] private RectTransform _optionButtonRectTransform = null;
    [SerializeField] private GameObject _returnButton = null;
    [SerializeField] private GameObject _plusButtonSettingMenu = null;
    [SerializeField] private RectTransform _helpButtonRectTransform = null;

    public void Initialisation()
    {
    }

    public void OnClickOnOptionsButton()
    {
        AbstractView.AbstractInstance.ShowOptionsPopup();
    }

    public void OnClickOnHelpButton()
    {
        Application.OpenURL("https://help.docs.example/");
    }

    public void OnClickOnReturnButton()
    {
        ViewExternalViewer.Instance.LoadBackWelcomePageMobile();
    }

    /// <summary>
    /// Switches to the global menu with no panel selected, then hides the plus button through its
    /// default false argument.
    /// </summary>
    public void OnClickSwitchMinimalToGlobal()
    {
        ViewExternalViewer.Instance.SwitchBetweenGlobalMenuAndMinimalMenu(true, SettingsMenuExternalView.ExternalSettingPagePanel.None, false);
        ShowHidePlusButtonSettingMenuMenu();
    }

    public void ShowNotification(string textId)
    {
        // The text is changed before the animation trigger fires, so the new message is what gets
        // shown.
        _notificationLanguageText.ChangeLanguageText(textId);
        _notificationAnimator.SetTrigger("Show");
    }

    public void MovePositionButtonHeader(bool isDefaultPosition = true)
    {
        // The non-default layout moves both buttons 325 units left (-55 to -380 and -110 to -435),
        // which keeps the 55-unit gap between them.
        _optionButtonRectTransform.anchoredPosition = isDefaultPosition ? new Vector2(-55f, -20f) : new Vector2(-380f, -20f);
        _helpButtonRectTransform.anchoredPosition = isDefaultPosition ? new Vector2(-110f, -20f) : new Vector2(-435f, -20f);
    }

    public void ShowHideReturnButton(bool isActive = false)
    {
        _returnButton.SetActive(isActive);
    }

    /// <summary>
    /// Called with no argument, it hides the plus button.
    /// </summary>
    public void ShowHidePlusButtonSettingMenuMenu(bool isActive = false)
    {
        _plusButtonSettingMenu.SetActive(isActive);
    }
}
