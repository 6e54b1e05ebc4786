/*
 * Options window that holds the news popup toggle and a shortcuts text. The text is rebuilt from
 * language strings at start and on every language change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsPopupGlobal : AbstractWindowView
{
    [SerializeField] Toggle _toggleShowNews;
    [SerializeField] TextMeshProUGUI _shortcutsText;
    private void Awake()
    {
        // The toggle is on when the stop-showing-news key is present in PlayerPrefs.
        if (!PlayerPrefs.HasKey("lastCheckStopShowNews")) {
            _toggleShowNews.Set(false);//keep news popup
        }
        else
            _toggleShowNews.Set(true); 

        DisplayShortcutsForCurrentMode();
        // Registering here must be paired with the removal in OnDestroy.
        InternalLangManager.Instance.AddLanguageChangeDelegate(DisplayShortcutsForCurrentMode);
    }

    private void OnDestroy()
    {
        InternalLangManager.Instance.RemoveLanguageChangeDelegate(DisplayShortcutsForCurrentMode);
        DisplayShortcutsForCurrentMode();
    }

    public void OnClickOnValidate() {
        OnClickCloseWindow();
        gameObject.SetActive(false);
        // Destroying the object triggers OnDestroy, which unregisters the language delegate.
        Destroy(gameObject);
    }

    public void OnClickOnDoNotShowAgain(bool value)
    {
        // The toggle is handled only while this object is itself active.
        if (gameObject.activeSelf)
        {
            if (value) {
                ControlerGlobal.Instance.OnDoNotShowAgainNewsPopup();
            } else
                PlayerPrefs.DeleteKey("lastCheckStopShowNews");//show news popup again
        }
    }
    void DisplayShortcutsForCurrentMode()
    {
        _shortcutsText.SetText(Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_ShortcutsList"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_ShortcutsLink"),"","#0645AD"));
    }
}
