using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// This class is used to reproduce the trick of LangManager class in order to manage schematics language selection
/// as LangManager is in use for 360 Players Builder too
/// </summary>
public class InternalLangManager : MonoBehaviour 
{
	#region Singleton

	/// <summary>
	/// The instance is looked up in the scene first, so a component placed in a scene wins over the
	/// one created here.
	/// </summary>
	static InternalLangManager m_instance;
	public static InternalLangManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType(typeof(InternalLangManager)) as InternalLangManager;
			}
			if (m_instance == null)
			{
				// With none in the scene a new object is created and kept across scene loads, so a
				// single manager holds the language for the whole session.
				GameObject go = new GameObject("InternalLangManager");
				m_instance = go.AddComponent<InternalLangManager>();
                DontDestroyOnLoad(m_instance);
			}
			return m_instance;
		}
	}
	#endregion


	private int m_nCurrentLanguage = -1;
    private bool m_bIsInitialized = false;
    private int m_textOrder = -1;
    private List<string> m_langs;
    private List<string> m_langsName;
	private List<Dictionary<string, string>> m_texts;

	private Callback m_languageAddDelegate;
	private Callback m_languageChangeDelegate;

	int nColumn;

	/// <summary>
	/// Function to force initialize only... must be empty to be used
	/// </summary>
	public void Init() { }

	/// <summary>
	/// Awake function
	/// </summary>
	void Awake()
	{
        // This must run before the dictionaries load, because InitDictionaries reads the texts
        // column for m_nCurrentLanguage.
        InitInternLangPlayerPrefs();
        InitLangDictionaries();
	}

	/// <summary>
	/// Reads the stored internal language, or picks one from the system language.
	/// </summary>
	private void InitInternLangPlayerPrefs()
	{
		// With no stored choice, French maps to index 0 and every other system language to index
		// 1; only the store update is marked done (a choice stored from now on is in the new
		// order), so the pick is made again on each start until something stores "InternLang".
		if (PlayerPrefs.HasKey("InternLang") == false)
        {
			PlayerPrefs.SetInt("UpdateLangStoreDone", 1);
            if (Application.systemLanguage == SystemLanguage.French)
            {
				m_nCurrentLanguage = 0;
			}
            else
            {
				m_nCurrentLanguage = 1;
			}
		}
        else
        {
			// update languages order for store
			UpdateLangueStore();

			// get language
			m_nCurrentLanguage = int.Parse(PlayerPrefs.GetString("InternLang"));
			// A stored choice is also pushed to LangManager, so both managers start on the same
			// index.
			LangManager.Instance.ChangeCurrentLanguage(m_nCurrentLanguage);
		}
	}

    /// <summary>
    /// Initializes the lang dictionaries.
    /// </summary>
    private void InitLangDictionaries()
    {
		// Loading happens only while not initialized; callers that want a reload clear
		// m_bIsInitialized first.
		if (m_bIsInitialized == false)
        {

			// creation langues
			m_langs = new List<string>();
			m_langsName = new List<string>();

			// création textes
			m_texts = new List<Dictionary<string, string>>();

			// load langues en priorité car ça lance la suite des lectures en cascade
			LoadCSV("XMLs", "EditorProject_langs", 1, -1);
        }
    }

    /// <summary>
    /// Initializes the dictionaries.
    /// </summary>
    private void InitDictionaries()
    {
        // The texts column and the dictionary slot are both the current language index, so only
        // that language's dictionary is filled.
        LoadCSV("XMLs", "EditorProject_texts", m_nCurrentLanguage, m_nCurrentLanguage);
    }

    /// <summary>
    /// Loads the language CSV files.
    /// </summary>
    /// <param name="sPath">Path.</param>
    /// <param name="sName">Name.</param>
    /// <param name="nColmn">Column of the texts to read.</param>
    /// <param name="txtOrder">Index of the texts dictionary, -1 for the lang csv.</param>
    private void LoadCSV(string sPath, string sName, int nColmn, int txtOrder)
    {
		// Column and order are kept in fields because ParseCSV receives only the file text; a
		// second load started before the first callback would overwrite them.
		nColumn = nColmn;
		m_textOrder = txtOrder;

		// chargement des fichiers en local
		ResourcesManager.Instance.LoadText(ResourcesManager.locationType.resource, sPath, sName, new Callback<string>(ParseCSV), false);
    }

    /// <summary>
    /// Parses the languages CSV.
    /// </summary>
    /// <param name="sResources">Resources.</param>
    private void ParseCSV(string sResources)
    {
		// mise en place buffer pour les langues
		if (m_textOrder != -1 && m_texts.Count < m_textOrder + 1)
		{
			// Pads m_texts with empty dictionaries up to the slot being filled, e.g. order 2 on an
			// empty list adds three, so m_texts[m_textOrder] is always valid below.
			for (int i = m_texts.Count; i <= m_textOrder; i++)
				m_texts.Add(new Dictionary<string, string>());
		}

        // U+FEFF (65279) is the byte order mark some editors put at the start of UTF-8 files; left
        // in, it would become part of the first header cell.
        if (sResources != null && sResources != string.Empty)
        {
            // supprimer le caractère bugué quand sauvegardé en utf-8
            if (sResources[0].GetHashCode() == 65279)
            {
                // not at header
                sResources = sResources.Substring(1);
            }

            // lecture du buffer
            string[] lines = sResources.Split('\n');
            // Starts at 1 to skip the header row; rows with fewer than two cells, such as a
            // trailing empty line, are ignored.
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = lines[i].Replace("\\n", "\n").Split(';');
                if (cells.Length > 1)
                {
					// Order -1 means the languages file: column 0 is the short code and column 1
					// the full name.
					if (m_textOrder == -1)
						{
                        m_langs.Add(cells[0]);
						m_langsName.Add(cells[1]); 
					}
                    else
                    {
                        // Dictionary.Add throws on a repeated key, and on a row shorter than
                        // nColumn + 2 cells the index is out of range.
                        m_texts[m_textOrder].Add(cells[0], cells[nColumn + 1]);
                    }
                }
            }
        }

		// The languages file chains into loading the texts file; only after the texts are parsed
		// is the manager marked initialized and listeners called.
		if (m_textOrder == -1)
		{
			InitDictionaries();
		}
		else 
		{
			m_bIsInitialized = true;
	        // appel evenements
	        if (m_languageAddDelegate != null)
	            m_languageAddDelegate();
	        if (m_languageChangeDelegate != null)
	            m_languageChangeDelegate();
		}
    }
    

    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="sId">String identifier.</param>
    public string GetString(string sId)
    {
		if (m_texts == null)
        {
			InitLangDictionaries();

		}

		string sResult = string.Empty;

		if (m_texts != null && sId != null)
        {
			// An index past the loaded dictionaries returns empty text with no warning.
			if (m_nCurrentLanguage >= m_texts.Count)
            {
                sResult = "";
				return sResult;
			}

			m_texts[m_nCurrentLanguage].TryGetValue(sId, out sResult);
		}

		// TryGetValue leaves null on a missing key; that case is logged and turned into an empty
		// string.
		if (sResult == null)
        {
			Debug.LogWarning("Key not found in Internal lang csv " + sId);
			return string.Empty;
		}
        else
        {
			return sResult;
		}

	}

	/// <summary>
	/// Gets the number of languages.
	/// </summary>
	/// <returns>Number of languages</returns>
	public int GetLangCount()
	{
		return m_langs.Count;
	}

	/// <summary>
	/// Gets the name of the language.
	/// </summary>
	/// <returns>The name.</returns>
	public List<string> GetLangNames()
	{
		return m_langs;
	}

	/// <summary>
	/// Gets the name of the language by index.
	/// </summary>
	/// <returns>The name.</returns>
	/// <param name="index">Index.</param>
	public string GetLangNameByIndex(int index)
	{
		if (m_langs == null || index < 0 || index >= m_langs.Count)
        {
			return string.Empty;
		}
        else
        {
			return m_langs[index];
		}
	}

    /// <summary>
    /// Gets the name of the current language.
    /// </summary>
    /// <returns>The current language name.</returns>
    public string GetCurrentLanguageName()
    {
		if (m_langs == null)
        {
			// Clearing the flag forces a full reload when the lists were never built.
			m_bIsInitialized = false;
			InitLangDictionaries();
		}

        if (m_langs == null || m_nCurrentLanguage < 0 || m_nCurrentLanguage >= m_langs.Count)
        {
            return string.Empty;
        }
        else
        {
			return m_langs[m_nCurrentLanguage];
        }
    }

	/// <summary>
	/// Gets the current language index.
	/// </summary>
	/// <returns>The current language index.</returns>
	public int GetCurrentLanguageIndex()
	{
		return m_nCurrentLanguage;
	}

	public int GetLanguageIndexFromString(string lang)
    {
		int nResult = -1;
		if (m_langs != null)
        {
			nResult = m_langs.FindIndex(delegate (string l)
			{
				return (l == lang);
			});
		}
		return nResult;
	}

    /// <summary>
    /// Gets the name of the current language complete.
    /// </summary>
    /// <returns>The current language complete name.</returns>
    public List<string> GetCurrentLanguageCompleteNames()
    {
		if (m_langsName == null)
        {
			m_bIsInitialized = false;
			InitLangDictionaries();
		}

        if (m_langsName == null || m_nCurrentLanguage < 0 || m_nCurrentLanguage >= m_langsName.Count)
        {
			return null;
        }
        else
        {
			return m_langsName;
        }
    }

	public Dictionary<string, string> GetCurrentDictionary()
    {
		if (m_texts == null)
        {
			m_bIsInitialized = false;
			InitLangDictionaries();
		}

		if (m_texts == null)
        {
			return null;
		}
        else
        {
            // Throws when m_nCurrentLanguage is outside m_texts, e.g. before the texts file has
            // loaded.
            return m_texts[m_nCurrentLanguage];
        }
    }

	/// <summary>
	/// Changes the index of the current language.
	/// </summary>
	/// <param name="bForward">If set to <c>true</c> forward going.</param>
	public void ChangeCurrentLanguage(bool bForward)
    {
        if (bForward)
        {
            // Stepping past either end wraps around, e.g. forward from the last of 5 languages
            // goes to 0.
            if (m_nCurrentLanguage + 1 < m_langs.Count)
            {
				m_nCurrentLanguage++;
			}
            else
            {
				m_nCurrentLanguage = 0;
			}
		}
        else
        {
            if (m_nCurrentLanguage > 0)
            {
				m_nCurrentLanguage--;
			}
            else
            {
				m_nCurrentLanguage = (m_langs.Count - 1);
			}
		}

        // Switching reloads the languages and texts files; listeners are called from ParseCSV once
        // loading ends.
        m_bIsInitialized = false;
        // recharge new text
        InitLangDictionaries();
    }

	/// <summary>
	/// Changes the index of the current language.
	/// </summary>
	/// <param name="nId">Index.</param>
	public void ChangeCurrentLanguage(int nId)
	{
		// Picking the current index again does nothing, so no reload and no event.
		if (m_nCurrentLanguage == nId)
			return;

		m_nCurrentLanguage = nId;
		m_bIsInitialized = false;
		// recharge new text
		InitLangDictionaries();

		// appel evenements
		if (m_languageChangeDelegate != null)
			m_languageChangeDelegate();
	}

    /// <summary>
    /// Removes the language change delegate.
    /// </summary>
    /// <param name="del">Delete.</param>
    public void RemoveLanguageChangeDelegate(Callback del)
    {
        m_languageChangeDelegate -= del;
    }

    /// <summary>
    /// Adds the language change delegate.
    /// </summary>
    /// <param name="add">Add.</param>
    public void AddLanguageChangeDelegate(Callback add)
    {
        m_languageChangeDelegate += add;
    }
    
    /// <summary>
    /// Remove the language add delegate.
    /// </summary>
    /// <param name="del">Delete.</param>
    public void RemoveLanguageAddDelegate(Callback del)
    {
        m_languageAddDelegate -= del;
    }

    /// <summary>
    /// Adds the language add delegate.
    /// </summary>
    /// <param name="add">Add.</param>
    public void AddLanguageAddDelegate(Callback add)
    {
        m_languageAddDelegate += add;
    }

    /// <summary>
    /// Determines whether manager is initialised or not.
    /// </summary>
    /// <returns><c>true</c> if manager is initialised; otherwise, <c>false</c>.</returns>
    public bool IsInitialized()
	{
		return m_bIsInitialized;
	}

	private void UpdateLangueStore()
	{
		if (PlayerPrefs.HasKey("UpdateLangStoreDone") == false)
		{
			// One-time remap of a stored index to a new language order, 0↔1, 2→4, 3→2, 4→3; the
			// "UpdateLangStoreDone" flag keeps it from running twice.
			int nID = int.Parse(PlayerPrefs.GetString("InternLang"));
			if (nID == 0)
			{
				nID = 1;
			}
			else if (nID == 1)
            {
				nID = 0;
			}
            else if (nID == 2)
            {
				nID = 4;
			}
            else if (nID == 3)
            {
				nID = 2;
			}
            else if (nID == 4)
            {
				nID = 3;
			}

			PlayerPrefs.SetInt("UpdateLangStoreDone", 1);
			PlayerPrefs.SetString("InternLang", nID.ToString());
		}
	}

}
