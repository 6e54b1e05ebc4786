/*
 * Bottom bar with two buttons. SetUpButtons gives each button a language key and a callback, and
 * each click forwards to its stored callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomButtonSettingMenuExternalView : MonoBehaviour
{
    [Header("Button and languageID")]
    [SerializeField] private Button _leftButton = null;
    [SerializeField] private LanguageText _leftButtonText = null;
    [SerializeField] private Button _rightButton = null;
    [SerializeField] private LanguageText _rightButtonText = null;

    private Callback _onClickLeftButton = null;
    private Callback _onClickRightButton = null;

    private void OnClickLeftButton()
    {
        _onClickLeftButton?.Invoke();
    }
    private void OnClickRightButton()
    {
        _onClickRightButton?.Invoke();
    }

    /// <summary>
    /// The callbacks can be null; a click then does nothing. Each call adds another listener to
    /// each button.
    /// </summary>
    public void SetUpButtons(string textContentLeftButton, Callback callbackLeftButton, string textContentRightButton,  Callback callbackRightButton)
    {
        _leftButtonText.LanguageID = textContentLeftButton;
        _onClickLeftButton = callbackLeftButton;
        _leftButton.onClick.AddListener(OnClickLeftButton);
        _rightButtonText.LanguageID = textContentRightButton;
        _onClickRightButton = callbackRightButton;
        _rightButton.onClick.AddListener(OnClickRightButton);
    }
}
