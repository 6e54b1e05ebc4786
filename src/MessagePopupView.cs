/*
 * Builds a reusable message popup in one of several layouts: plain messages with one, two or three
 * buttons, a password prompt or setter, grey and green special buttons, and a read-only text
 * field. Each public init method first calls UpdateUIWithPopupType to set the layout, the main
 * button icon and the checkbox. It then fills in language texts and stores the callbacks in shared
 * fields. The button handlers later read those fields, so a callback stays in place until a later
 * init overwrites it. OnClickValidatePopup and OnClickCancelPopup close the popup through
 * AbstractView.AbstractInstance.HideMessagePopup before running the stored callback, unless the
 * layout or the close flag keeps it open.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopupView : AbstractWindowView {
    /// <summary>
    /// Runs from OnClickValidatePopup. The password inits store SetNewPassword or ComparePassword
    /// here instead of a caller's callback.
    /// </summary>
    private Callback _onValidateCallback;
    private Callback _onCancelCallback;
    private Callback _onThirdButtonCallback;
    private Callback<bool> _onCheckBoxCallback;
    private Callback<string> _onSetPasswordCallback;
    private Callback _onGoodPasswordCallback;

    [SerializeField] private LanguageText _messageText;
    [SerializeField] private LanguageText _titleText;
    [SerializeField] private GameObject _passwordParent;
    [SerializeField] private TMPro.TMP_InputField _passwordInputField;
    [SerializeField] private GameObject _badPassword;
    
    [SerializeField] private GameObject _threeButtonsContainer;
    [SerializeField] private LanguageText _cancelText;
    [SerializeField] private LanguageText _validateText;
    [SerializeField] private Image _validateImage;
    [SerializeField] private GameObject _secondButton;
    [SerializeField] private GameObject _checkBoxContainer;
    [SerializeField] private LanguageText _checkBoxText;
    [SerializeField] private GameObject _readableInputFieldParent;
    [SerializeField] private TMPro.TMP_InputField _readableInputField;
    
    [SerializeField] private GameObject _thirdButton;
    [SerializeField] private LanguageText _thirdButtonText;

    [SerializeField] private GameObject _specialGreyGreenButtonsContainer;
    [SerializeField] private LanguageText _specialGreyButton1Text;
    [SerializeField] private LanguageText _specialGreyButton2Text;
    [SerializeField] private LanguageText _specialGreenButtonText;

    [SerializeField] private Sprite _checkValidateSprite;
    [SerializeField] private Sprite _continueSprite;
    [SerializeField] private Sprite _copyPasteSprite;
    
    /// <summary>
    /// Read by OnClickCancelPopup to decide whether the second or grey button closes the popup. The
    /// special layouts store the inverse of doNotCloseOnClickOnGreyButton here; the other inits
    /// that set it use true.
    /// </summary>
    private bool _closePopupOnCancelButtonClick = true;
    
    /// <summary>
    /// Holds the value set by AskPasswordPopup. ComparePassword checks the hash of the typed text
    /// against it.
    /// </summary>
    private string _cryptedPasswordResult;

    private enum PopupType {
        Message2Buttons,
        Message1Buttons,
        PasswordAsk,
        PasswordSet,
        MessageBeginButton,
        Message3Buttons,
        SpecialGreyGreenButton,
        SpecialGreyGreenGreyButton,
        InputFieldReadableOnlyOneButton,
        InputFieldReadableOnlyTwoButtons,
    }

    private enum MainButtonIconType {
        None,
        Validate,
        Continue,
        Copy
    }
    
    /// <summary>
    /// Set by UpdateUIWithPopupType. OnClickValidatePopup reads it so that a password prompt stays
    /// open until ComparePassword accepts the input.
    /// </summary>
    private PopupType _popupType;
    
    public void InitPopup(string titleId, string messageId, Callback validateCallback, Callback cancelCallback, string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider") {
        UpdateUIWithPopupType(PopupType.Message2Buttons);

        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _cancelText.ChangeLanguageText(cancelId);
        _validateText.ChangeLanguageText(validateId);
        _onValidateCallback = validateCallback;
        _onCancelCallback = cancelCallback;
        
        _closePopupOnCancelButtonClick = true;
    }
    public void InitPopup(string titleId, string messageId, Callback validateCallback, string validateId = "INTERNALM3PSYSAZA_Close") {
        UpdateUIWithPopupType(PopupType.Message1Buttons);

        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _validateText.ChangeLanguageText(validateId);
        _onValidateCallback = validateCallback;
        
        _closePopupOnCancelButtonClick = true;
    }

    public void InitPopupWithMessage(string titleId, string message, Callback validateCallback,
        string validateId = "INTERNALM3PSYSAZA_Close") {
        UpdateUIWithPopupType(PopupType.Message1Buttons);

        _titleText.ChangeLanguageText(titleId);
        // Sets the message as literal text on the TextMeshProUGUI that shares the message object,
        // not through a language id. That component must be present on the same object.
        _messageText.GetComponent<TMPro.TextMeshProUGUI>().SetText(message);
        _validateText.ChangeLanguageText(validateId);
        _onValidateCallback = validateCallback;
        
        _closePopupOnCancelButtonClick = true;
    }

    public void InitPopup(string titleId, string messageId, Callback validateCallback, string validateId = "INTERNALM3PSYSAZA_Close",
        Callback<bool> OnTickCheckBoxCallback = null, string checkBoxId = "INTERNALM3PSYSAZA_DoNotShowAgain", bool checkBoxIsOnAtStart = false)
    {
        // Passing true here shows the checkbox and clears any earlier checkbox callback. The new
        // callback is assigned afterwards, a few lines below.
        UpdateUIWithPopupType(PopupType.Message1Buttons, true, checkBoxIsOnAtStart);

        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _validateText.ChangeLanguageText(validateId);
        _checkBoxText.ChangeLanguageText(checkBoxId);
        _onCheckBoxCallback = OnTickCheckBoxCallback;
        _onValidateCallback = validateCallback;
        _closePopupOnCancelButtonClick = true;
    }
    
    public void InitPopup(string titleId, string messageId, Callback validateCallback, string validateId = "INTERNALM3PSYSAZA_OKValider",
        Callback cancelCallback = null, string cancelId = "INTERNALM3PSYSAZA_Cancel",
        Callback<bool> OnTickCheckBoxCallback = null, string checkBoxId = "INTERNALM3PSYSAZA_DoNotShowAgain", bool checkBoxIsOnAtStart = false
        ){
        UpdateUIWithPopupType(PopupType.Message2Buttons, true, checkBoxIsOnAtStart);

        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _validateText.ChangeLanguageText(validateId);
        _cancelText.ChangeLanguageText(cancelId);
        _checkBoxText.ChangeLanguageText(checkBoxId);
        _onCheckBoxCallback = OnTickCheckBoxCallback;
        _onValidateCallback = validateCallback;
        _onCancelCallback = cancelCallback;
        _closePopupOnCancelButtonClick = true;
    }
    public void InitPopup(string titleId, string messageId, Callback validateCallback, string validateId = "INTERNALM3PSYSAZA_OKValider", Callback thirdButtonCallback = null, string thirdButtonId = "INTERNALM3PSYSAZA_OKValider", Callback cancelCallback = null, string cancelId = "INTERNALM3PSYSAZA_Cancel") {
        UpdateUIWithPopupType(PopupType.Message3Buttons);

        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _validateText.ChangeLanguageText(validateId);
        _cancelText.ChangeLanguageText(cancelId);
        _thirdButtonText.ChangeLanguageText(thirdButtonId);
        _onValidateCallback = validateCallback;
        _onCancelCallback = cancelCallback;
        _onThirdButtonCallback = thirdButtonCallback;
        
        _closePopupOnCancelButtonClick = true;
    }

    public void InitPopupWithStartButton(string titleId, string messageId, Callback continueCallback, Callback<bool> OnTickCheckBoxCallback = null) {
        // Uses the one-button layout with the Continue icon and a visible checkbox that starts
        // unticked.
        UpdateUIWithPopupType(PopupType.Message1Buttons, true, false, MainButtonIconType.Continue);
        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _validateText.ChangeLanguageText("INTERNALM3PSYSAZA_Begin");
        _onValidateCallback = continueCallback;
        
        _checkBoxText.ChangeLanguageText("INTERNALM3PSYSAZA_DoNotShowAgain");
        _onCheckBoxCallback = OnTickCheckBoxCallback;
        
        _closePopupOnCancelButtonClick = true;
    }
    
    public void InitPopupSpecialGreyGreenButtons(string titleId, string messageId, Callback greyButtonCallback, string greyButtonTextId,
        Callback greenButtonCallback, string greenButtonTextId, bool doNotCloseOnClickOnGreyButton = true, bool isMessageId = true) {
        UpdateUIWithPopupType(PopupType.SpecialGreyGreenButton);
        
        _titleText.ChangeLanguageText(titleId);
        // When isMessageId is false, messageId is shown as raw text rather than looked up as a
        // language id.
        if (isMessageId)
        {
            _messageText.ChangeLanguageText(messageId);
        }
        else
        {
            _messageText.GetComponent<TMPro.TextMeshProUGUI>().SetText(messageId);
        }
        _specialGreyButton1Text.ChangeLanguageText(greyButtonTextId);
        _specialGreenButtonText.ChangeLanguageText(greenButtonTextId);
        // The green button uses the validate slot and the grey button uses the cancel slot. The
        // grey button therefore closes the popup only when doNotCloseOnClickOnGreyButton is false;
        // its callback runs either way.
        _onValidateCallback = greenButtonCallback;
        _onCancelCallback = greyButtonCallback;
        _closePopupOnCancelButtonClick = !doNotCloseOnClickOnGreyButton;
    }
    public void InitPopupSpecialWithOneGrayOneGreenAndAThirdGrayButtons(string titleId, string messageId, 
        Callback greyButton1Callback, string greyButton1TextId,
        Callback greenButtonCallback, string greenButtonTextId,
        Callback greyButton2Callback, string greyButton2TextId,
        bool doNotCloseOnClickOnGreyButton = true) {
        UpdateUIWithPopupType(PopupType.SpecialGreyGreenGreyButton);
        _titleText.ChangeLanguageText(titleId);
        _messageText.ChangeLanguageText(messageId);
        _specialGreyButton1Text.ChangeLanguageText(greyButton1TextId);
        _specialGreyButton2Text.ChangeLanguageText(greyButton2TextId);
        _specialGreenButtonText.ChangeLanguageText(greenButtonTextId);
        _onValidateCallback = greenButtonCallback;
        _onCancelCallback = greyButton1Callback;
        // The second grey button uses the third-button slot. OnClickThirdButtonPopup closes the
        // popup on every click, whatever doNotCloseOnClickOnGreyButton says.
        _onThirdButtonCallback = greyButton2Callback;
        _closePopupOnCancelButtonClick = !doNotCloseOnClickOnGreyButton;
    }
    public void InitPopupInputFieldReadOnlyWithOneButton(string titleId, string messageString, Callback buttonCallback, string buttonTextId, string inputfieldText, bool copyPasteIcon = true)
    {
        // The checkbox stays hidden. copyPasteIcon picks the Copy sprite for the single button, or
        // the Validate sprite when false.
        UpdateUIWithPopupType(PopupType.InputFieldReadableOnlyOneButton, false, false,copyPasteIcon?MainButtonIconType.Copy:MainButtonIconType.Validate);

        _titleText.ChangeLanguageText(titleId);
        _messageText.GetComponent<TMPro.TextMeshProUGUI>().SetText(messageString);
        _validateText.ChangeLanguageText(buttonTextId);
        _onValidateCallback = buttonCallback;
        _readableInputField.Set(inputfieldText);
        
    }

    public void InitPopupInputFieldReadOnlyWithTwoButtons(string titleId, string messageString, Callback button1Callback, string button1TextId, Callback button2Callback, string button2TextId, string inputfieldText, bool copyPasteIcon = true)
    {
        UpdateUIWithPopupType(PopupType.InputFieldReadableOnlyTwoButtons, false, false, copyPasteIcon ? MainButtonIconType.Copy : MainButtonIconType.Validate);

        _titleText.ChangeLanguageText(titleId);
        _messageText.GetComponent<TMPro.TextMeshProUGUI>().SetText(messageString);
        _validateText.ChangeLanguageText(button1TextId);
        _onValidateCallback = button1Callback;
        _readableInputField.Set(inputfieldText);
        // The second button uses the cancel slot, so whether it closes the popup depends on the
        // current value of _closePopupOnCancelButtonClick.
        _onCancelCallback = button2Callback;
        _cancelText.ChangeLanguageText(button2TextId);
    }
    
    /// <summary>
    /// Shows and hides every part of the popup for the given layout. For example, Message1Buttons
    /// shows the three-button container and hides the second and third buttons and the special
    /// container. SpecialGreyGreenButton hides the three-button container and shows the special
    /// container, without the second grey button. The password layouts hide the message and show
    /// the password field.
    /// </summary>
    private void UpdateUIWithPopupType(PopupType type, bool checkBoxActive = false, bool checkBoxValue = false, MainButtonIconType iconMainButton = MainButtonIconType.Validate) {
        _popupType = type;
        // The read-only field parent may be unassigned, so it is toggled only when present.
        if(_readableInputFieldParent != null)
            _readableInputFieldParent.SetActive(type == PopupType.InputFieldReadableOnlyOneButton || type == PopupType.InputFieldReadableOnlyTwoButtons);
        _passwordParent.SetActive(type == PopupType.PasswordAsk || type == PopupType.PasswordSet);
        _messageText.gameObject.SetActive(type != PopupType.PasswordAsk && type != PopupType.PasswordSet);
        
        _thirdButton.SetActive(type == PopupType.Message3Buttons);
        _threeButtonsContainer.SetActive(type != PopupType.SpecialGreyGreenButton 
                                         && type != PopupType.SpecialGreyGreenGreyButton);
        _secondButton.SetActive(type != PopupType.Message1Buttons && type != PopupType.InputFieldReadableOnlyOneButton );

        // The special container may be unassigned. The second grey button's parent is toggled only
        // when the container exists.
        if (_specialGreyGreenButtonsContainer != null) {
            _specialGreyGreenButtonsContainer.SetActive(type == PopupType.SpecialGreyGreenButton 
                                                        || type == PopupType.SpecialGreyGreenGreyButton);
            _specialGreyButton2Text.transform.parent.gameObject.SetActive(type == PopupType.SpecialGreyGreenGreyButton);
        }

        // Each password layout starts with an empty field, the placeholder text set and the
        // bad-password marker hidden, so nothing is left over from an earlier prompt.
        if (type == PopupType.PasswordAsk || type == PopupType.PasswordSet) {
            _passwordInputField.placeholder.GetComponent<LanguageText>().ChangeLanguageText("INTERNALM3PSYSAZA_AddPassword");
            _badPassword.gameObject.SetActive(false);
            _passwordInputField.Set("");
        }

        switch (iconMainButton)
        {
            case MainButtonIconType.Validate:
                _validateImage.sprite = _checkValidateSprite;
                break;
            case MainButtonIconType.Continue:
                _validateImage.sprite = _continueSprite;
                break;
            case MainButtonIconType.Copy:
                _validateImage.sprite = _copyPasteSprite;
                break;
            // None clears the sprite rather than keeping the previous one.
            case MainButtonIconType.None:
                _validateImage.sprite = null;
                break;
        }

        _checkBoxContainer.SetActive(checkBoxActive);
        // The stored checkbox callback is cleared before isOn is set. Any value-changed notice
        // from that assignment then finds no callback left from an earlier use of the popup. The
        // Toggle must sit on the container's first child.
        if (checkBoxActive) {
            _onCheckBoxCallback = null;
            _checkBoxContainer.transform.GetChild(0).GetComponent<Toggle>().isOn = checkBoxValue;
        }
    }

    /// <summary>
    /// The close step is skipped for PasswordAsk. There the stored callback is ComparePassword,
    /// which closes the popup only when the password matches. Every other layout closes first and
    /// then runs the callback.
    /// </summary>
    public void OnClickValidatePopup() {
        if (_popupType != PopupType.PasswordAsk) {
            AbstractView.AbstractInstance.HideMessagePopup();
            gameObject.SetActive(false);
        }

        
        if (_onValidateCallback != null) {
            _onValidateCallback.Invoke();
        }
    }

    public void OnClickCancelPopup() {
        // When the flag is false, the popup stays open and the cancel callback still runs.
        if (_closePopupOnCancelButtonClick) {
            AbstractView.AbstractInstance.HideMessagePopup();
            gameObject.SetActive(false);
        }

        if (_onCancelCallback != null) {
            _onCancelCallback.Invoke();
        }
    }

    /// <summary>
    /// Closes the popup on every click before running the third callback, with no flag check.
    /// </summary>
    public void OnClickThirdButtonPopup() {
        AbstractView.AbstractInstance.HideMessagePopup();
        gameObject.SetActive(false);

        if (_onThirdButtonCallback != null) {
            _onThirdButtonCallback.Invoke();
        }
    }
    /// <summary>
    /// Forwards the toggle value to the callback stored by the latest checkbox init. It does
    /// nothing after UpdateUIWithPopupType has cleared that callback and no new one has been set.
    /// </summary>
    public void OnClickOnToggle(bool value) {
        if (_onCheckBoxCallback != null) {
            _onCheckBoxCallback.Invoke(value);
        }
    }

    public void SetPasswordPopup(string titleId, Callback<string> onSetPasswordCallback, string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider") {
        UpdateUIWithPopupType(PopupType.PasswordSet);

        _titleText.ChangeLanguageText(titleId);
        // Clears any earlier cancel callback, so Cancel only closes the password-setting popup.
        _onCancelCallback = null;
        _cancelText.ChangeLanguageText(cancelId);
        _validateText.ChangeLanguageText(validateId);
        // OnClickValidatePopup closes the popup and then calls SetNewPassword. That passes the
        // typed text to the caller's callback.
        _onValidateCallback = SetNewPassword;
        _onSetPasswordCallback = onSetPasswordCallback;
        _closePopupOnCancelButtonClick = true;
    }

    /// <summary>
    /// Passes the field text as typed, so an empty field produces an empty string.
    /// </summary>
    private void SetNewPassword() {
        if (_onSetPasswordCallback != null) {
            _onSetPasswordCallback.Invoke(_passwordInputField.text);
        }
    }

    public void AskPasswordPopup(string titleId, string cryptedPasswordToEnter, Callback goodPasswordCallback, Callback cancelCallback, string cancelId = "INTERNALM3PSYSAZA_Cancel", string validateId = "INTERNALM3PSYSAZA_OKValider") {
        UpdateUIWithPopupType(PopupType.PasswordAsk);
        
        _titleText.ChangeLanguageText(titleId);
        _cryptedPasswordResult = cryptedPasswordToEnter;
        _cancelText.ChangeLanguageText(cancelId);
        _validateText.ChangeLanguageText(validateId);
        // Validation goes through ComparePassword. The good-password callback runs only on a
        // match, and Cancel closes the popup and runs cancelCallback.
        _onValidateCallback = ComparePassword;
        _onCancelCallback = cancelCallback;
        _onGoodPasswordCallback = goodPasswordCallback;
        _closePopupOnCancelButtonClick = true;
    }

    private void ComparePassword()
    {
        // Compares with string ==, so the stored value must match exactly what
        // Encryption.sha256_hash returns for the correct password.
        if (Encryption.sha256_hash(_passwordInputField.text)==_cryptedPasswordResult)
        {
            // The popup is hidden before the callback runs, as the other close paths do.
            AbstractView.AbstractInstance.HideMessagePopup();
            gameObject.SetActive(false);

            if (_onGoodPasswordCallback != null) {
                _onGoodPasswordCallback.Invoke();
            }
        }
        else
        {
            // On a mismatch the popup stays open and the bad-password marker is shown. The marker
            // is hidden again only when UpdateUIWithPopupType sets up the next password layout.
            _badPassword.SetActive(true);
        }
    }
}
