/*
 * Fills the legacy Text or TextMeshPro label on its own GameObject with localized text looked up
 * by LanguageID. IDs containing a fixed marker substring are resolved by InternalLangManager and
 * may be capitalized; all others go to LangManager. The result can be passed through Utils URL
 * conversion before it is written. Awake registers UpdateLanguageText with both managers' change
 * delegates so a language switch refreshes the label, and OnDestroy removes both registrations.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class LanguageText : MonoBehaviour
{
    public bool _convertUrl = false;
    public bool _FirstCharToUpper = false;
    public string LanguageID = string.Empty;


    /// <summary>
    /// Reads and writes go to the TextMeshPro component when one exists, otherwise to the legacy
    /// Text; the references are fetched again only when both are null.
    /// </summary>
    private string Text
    {
        get
        {
            if (textRef == null && textMeshRef == null) GetRefs();//getrefs if set to null when scene was change
            if (textMeshRef != null) return textMeshRef.text;
            else return textRef.text;
        }
        set
        {
            if (textRef == null && textMeshRef == null) GetRefs();//getrefs if set to null when scene was change
            if (textMeshRef != null) textMeshRef.text = value;
            else textRef.text = value;
        }
    }

    Text textRef;
    TextMeshProUGUI textMeshRef;

    void GetRefs()
    {
        if (gameObject != null)
        {
            textRef = gameObject.GetComponent<Text>();
            textMeshRef = gameObject.GetComponent<TextMeshProUGUI>();
        }
    }


    public void Init()
    {
        if (LanguageID != string.Empty)
            UpdateLanguageText();
    }

    public void Awake()
    {
        // The label is filled here only when it is empty, so text already set on the component
        // stays until Init, ChangeLanguageText or a language change replaces it.
        if (Text == string.Empty && LanguageID != string.Empty)
            UpdateLanguageText();


        InternalLangManager.Instance.AddLanguageChangeDelegate(UpdateLanguageText);
        LangManager.Instance.AddLanguageChangedDelegate(UpdateLanguageText);
    }


    void OnDestroy()
    {
        InternalLangManager.Instance.RemoveLanguageChangeDelegate(UpdateLanguageText);
        LangManager.Instance.RemoveLanguageChangedDelegate(UpdateLanguageText);
    }

    public void ChangeLanguageText(string s)
    {
        LanguageID = s;
        UpdateLanguageText();
    }

    public void UpdateLanguageText()
    {
        // A null ID leaves the label untouched, but an empty ID is still looked up and written.
        if (LanguageID != null)
        {
            var TextToSet = string.Empty;
            if (LanguageID.Contains("INTERNALM3PSYSAZA"))
            {
                TextToSet = InternalLangManager.Instance.GetString(LanguageID);
                if (_FirstCharToUpper)
                {
                    TextToSet = ComposeFirstCharToUpper(TextToSet);
                }
            }

            else
            {
                TextToSet = LangManager.Instance.GetString(LanguageID);
            }

            Text = _convertUrl ? Utils.ConverFindAndConvertStringToUrlInString(TextToSet) : TextToSet;
        }
    }

    /// <summary>
    /// Example: "hELLO" becomes "Hello"; a one-character string is only uppercased, and an empty
    /// string comes back empty.
    /// </summary>
    private string ComposeFirstCharToUpper(string st)
    {
        if (st.Length > 1)
        {
            return st[0].ToString().ToUpper() + st.Substring(1).ToLower();
        }
        else
        {
            return st.ToUpper();
        }
    }
}
