using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// LangManager => manage language system. Language is completly integer based, so ... be patient !
/// langs are contained in 2 Lists (text[has the same count of Dictionnaries]/langs) and dictionnaries are used
/// </summary>
public class LangManager : MonoBehaviour 
{
	#region Singleton

	static LangManager m_instance;
	public static LangManager Instance
    {
		get
        {
			if (m_instance == null)
            {
				// The instance is looked up in the scene first; only when none exists is one
				// created and kept across scene loads.
				m_instance = FindObjectOfType(typeof (LangManager)) as LangManager;
			}
			if (m_instance == null)
            {
				GameObject go = new GameObject("LangManager");
				m_instance = go.AddComponent<LangManager> ();
                // keeps instance between levels
                DontDestroyOnLoad(m_instance);
            }
            
			return m_instance;
		}
	}
    #endregion

    /// <summary>
    /// the langs available
    /// </summary>
	[NonSerialized]
	private List<bool> _m_langsAvailable = new List<bool>();
    /// <summary>
    /// the current language index
    /// </summary>
    private int m_nCurrentLanguage;
    /// <summary>
    /// Language is Initialised ?
    /// </summary>
    private bool m_bIsInitialized = false;
    /// <summary>
    /// List of languages
    /// </summary>
    private List<string> m_langs;
	/// <summary>
	/// List of languages full name
	/// </summary>
	private List<string> m_langsName;
    /// <summary>
    /// Dictionaries of texts, one per language
    /// </summary>
    private List<Dictionary<string, string>> m_texts;
	private LanguageChangedDelegate m_languageAddDelegate;
    private LanguageChangedDelegate m_languageChangeDelegate;
	/// <summary>
	///	the current project name.
	/// </summary>
	private string m_sProjectName = string.Empty;
	/// <summary>
	///	Is current file is lang file ? false for texts file.
	/// </summary>
	private bool m_isLangFile = true;

	/// <summary>
	/// Function to force initialize only... must be empty to be used
	/// </summary>
	public void Init()
    {
		// In the global version the call returns early; either way, touching Instance is what
		// creates the manager.
		if (My3DplayerManager.Instance.IsGlobalVersion)
			return;
	}

	/// <summary>
	/// Awake function
	/// </summary>
	void Awake()
	{
        InitLangDictionaries();
    }

    /// <summary>
    /// Determines whether manager is initialised or not.
    /// </summary>
    /// <returns><c>true</c> if manager is initialised; otherwise, <c>false</c>.</returns>
    public bool IsInitialized()
    {
        return m_bIsInitialized;
    }

    /// <summary>
    /// Checks the dictionnary is loaded.
    /// </summary>
    /// <returns><c>true</c>, if dictionnary is loaded, <c>false</c> otherwise.</returns>
    private bool CheckDictionnaryIsLoaded()
    {
        if (m_bIsInitialized == false)
        {
            InitLangDictionaries();
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Initializes the lang dictionaries.
    /// </summary>
    private void InitLangDictionaries()
    {
		// The project name is taken once from the active mode's model and then kept until
		// ChangeCurrentProject replaces it.
		if (m_sProjectName == string.Empty)
        {
			if (AbstractControler.IsEditorMode)
            {
				m_sProjectName = ModelEditor.Instance.ProjectName;
			}
            else if (AbstractControler.IsExternalViewerMode)
            {
				m_sProjectName = ModelExternalViewer.Instance.ProjectName;
			}
            else if (AbstractControler.IsPreviewMode)
            {
				m_sProjectName = ModelPreview.Instance.ProjectName;
			}
		}

		if (m_bIsInitialized == false)
        {

			// creation langues
			m_langs = new List<string>();
			m_langsName = new List<string>();

			// création textes
			m_texts = new List<Dictionary<string, string>>();

			// load langues en priorité car ça lance la suite des lectures en cascade
			if (AbstractControler.IsEditorMode)
            {
				// The editor reads both files from Resources without an extension; preview and
				// external viewer read "<project>/<project>_langs.csv" from StreamingAssets.
				LoadCSV("XMLs", m_sProjectName + "_langs", true);
            }
            else if (AbstractControler.IsPreviewMode || AbstractControler.IsExternalViewerMode)
            {
                LoadCSV(m_sProjectName, m_sProjectName + "_langs.csv", true);
            }
        }
    }

	/// <summary>
	/// Cleans all. Languages will be reinitialized.
	/// </summary>
	public void CleanAll()
	{
		// Only clears state; nothing reloads until InitLangDictionaries runs again.
		m_bIsInitialized = false;
		m_langs = new List<string>();
		m_langsName = new List<string>();
		m_texts = new List<Dictionary<string, string>>();
    }

	public void ReloadDictionnary()
    {
		InitDictionaries();
	}

	/// <summary>
	/// Initializes the dictionaries.
	/// </summary>
	private void InitDictionaries()
    {
        // A placeholder file is written when the project selection texts are missing.
        string sShcematicsFilePath = Application.streamingAssetsPath + "/PROJECT_SELECTION/PROJECT_SELECTION_texts.csv";
        if (File.Exists(sShcematicsFilePath) == false)
        {
            Utils.SaveIOFileText
                (sShcematicsFilePath
                , "Test;Test;Test" + "\n" +
                "Void;;"
                );
        }
		if (AbstractControler.IsEditorMode)
        {
			LoadCSV("XMLs", m_sProjectName + "_texts", false);
		}
        else
        {
			// AbstractControler.IsPreviewMode || IsExternalViewerMode
			LoadCSV(m_sProjectName, m_sProjectName + "_texts.csv", false);
		}
	}

	/// <summary>
	/// Loads the language CSV files.
	/// </summary>
	/// <param name="sPath">Path.</param>
	/// <param name="sName">Name.</param>
	/// <param name="isLangFile">If <c>true</c> this is a lang csv to load.</param>
	private void LoadCSV(string sPath, string sName, bool isLangFile = true)
    {
		// set kind of file
		m_isLangFile = isLangFile;

		// chargement des fichiers en local
		if (AbstractControler.IsEditorMode)
        {
			ResourcesManager.Instance.LoadText(ResourcesManager.locationType.resource, sPath, sName, new Callback<string>(ParseCSV), false);
		}
        else
        {
			ResourcesManager.Instance.LoadText(ResourcesManager.locationType.streamingAssets, sPath, sName, new Callback<string>(ParseCSV), false);
		}
	}

	/// <summary>
	/// Parses the languages CSV.
	/// </summary>
	/// <param name="sResources">Resources.</param>
	private void ParseCSV(string sResources)
    {
		// tester si c'est le fichier des langues ou celui des textes
		if (m_isLangFile)
        {
			// mise en place des langues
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
				for (int i = 1; i < lines.Length; i++)
                {
					string[] cells = lines[i].Replace("\\n", "\n").Split(';');
					if (cells.Length > 1)
                    {
						m_langs.Add(cells[0]);
						m_langsName.Add(cells[1]); 
					}
				}
			}

			// charger les textes
			InitDictionaries();
		}
        else
        {
			// Texts are kept only when the file has content; an empty file leaves m_bIsInitialized
			// false and fires no events.
			if (sResources != null && sResources != string.Empty)
            {
				// initialiser les listes
				m_texts = new List<Dictionary<string, string>>();

				// préparer les dictionnaires
				for (int i = 0; i < m_langs.Count; i++)
                {
					// One dictionary per language read from the languages file; column lang + 1 of
					// each row holds that language's text.
					m_texts.Add(new Dictionary<string, string>());
				}

				// supprimer le caractère bugué quand sauvegardé en utf-8
				if (sResources[0].GetHashCode() == 65279)
                {
					// not at header
					sResources = sResources.Substring(1);
				}

				// lecture du buffer
				string[] lines = sResources.Split('\n');
				for (int i = 1; i < lines.Length; i++)
                {
					string[] cells = lines[i].Replace("\\n", "\n").Split(';');
					// si le tableau n'est pas vide et qu'il n'a pas déjà été ajouté (cas de sauvegardes multiples fautives)
					if (cells.Length > 1 && m_texts.Count > 0 && !m_texts[0].ContainsKey(cells[0]))
                    {
						for (int lang = 0; lang < m_texts.Count; lang++)
                        {
							// Short rows fill only the languages they have columns for; a lookup
							// in the others then fails and GetString falls back to empty.
							if (lang + 1 < cells.Length)
                            {
								m_texts[lang].Add(cells[0], cells[lang + 1]);
							}
						}
					}
				}
                
				// init done
				m_bIsInitialized = true;

				// appel evenements
				if (m_languageAddDelegate != null)
					m_languageAddDelegate();
				if (m_languageChangeDelegate != null)
					m_languageChangeDelegate();
			}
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

        string result = string.Empty;

        if (m_texts != null && sId != null)
        {
            // With an index past the loaded dictionaries, the text from the first language is used
            // as a fallback.
            if (m_nCurrentLanguage >= m_texts.Count)
            {
                result = "";
                if (sId != string.Empty)
                {
                    if (m_texts.Count > 0)
                    {
                        m_texts[0].TryGetValue(sId, out result);
                    }

                    Debug.Log("Pb possible when get language text for id : " + sId);
                }
            }
            else
            {
                m_texts[m_nCurrentLanguage].TryGetValue(sId, out result);
            }
        }

        if (result == null)
        {
            return string.Empty;
        }
        else
        {
            // Texts store line breaks and semicolons as placeholders because ';' splits the cells;
            // here they are turned back into real characters.
            result = result.Replace("{{CR+LF}}", "\r\n");
            result = result.Replace("{{Semicolon}}", ";");
            return result;
        }

    }

    public List<bool> GetCurrentDictionnarieLanguageAvailable(string valueToTest)
    {
        if (string.IsNullOrEmpty(valueToTest) == false)
        {
            _m_langsAvailable = new List<bool>();
            
            if (m_bIsInitialized == true && m_texts != null && m_texts != null)
            {
                foreach (Dictionary<string, string> oneLangDictionnary in m_texts)
                {
                    string result = string.Empty;
                    // One entry per loaded language, true only when the key exists with a
                    // non-empty text; the list stays empty while not initialized.
                    if (oneLangDictionnary.TryGetValue(valueToTest, out result))
                    {
                        if (string.IsNullOrEmpty(result))
                        {
                            _m_langsAvailable.Add(false);
                        }
                        else
                        {
                            _m_langsAvailable.Add(true);
                        }
                    }
                    else
                    {
                        _m_langsAvailable.Add(false);
                    }
                }
            }

        }

        return _m_langsAvailable;
    }

    public int GetLangCount()
	{
		return m_langs.Count;
	}

	/// <summary>
	/// Gets the name of the language.
	/// </summary>
	/// <returns>The name.</returns>
	public List<string> GetLangNames() {
		return m_langs;
	}

    /// <summary>
    /// Gets the name of the current language.
    /// </summary>
    /// <returns>The current language name.</returns>
    public string GetCurrentLanguageName()
    {
        // When not loaded, this starts a load and returns empty text at once; callers get values
        // after the change events fire.
        if (CheckDictionnaryIsLoaded() == true)
        {
            if (m_langs == null || m_nCurrentLanguage < 0 || m_nCurrentLanguage >= m_langs.Count)
            {
                return string.Empty;
            }
            else
            {
                return m_langs[m_nCurrentLanguage];
            }
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Gets the name of the current language complete.
    /// </summary>
    /// <returns>The current language complete name.</returns>
    public List<string> GetCurrentLanguageCompleteNames()
    {
        if (CheckDictionnaryIsLoaded() == true)
        {
            if (m_langsName == null || m_nCurrentLanguage < 0 || m_nCurrentLanguage >= m_langsName.Count)
            {
                return null;
            }
            else
            {
                return m_langsName;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Gets the current dictionary.
    /// </summary>
    /// <returns>The current dictionary.</returns>
    public Dictionary<string, string> GetCurrentDictionary()
    {
        if (CheckDictionnaryIsLoaded() == true)
        {
            // Throws when m_nCurrentLanguage is outside m_texts.
            return m_texts[m_nCurrentLanguage];
        }
        else
        {
            return null;
        }
    }

	/// <summary>
	/// Changes the current project.
	/// </summary>
	/// <param name="sProjectName">The project name.</param>
	public void ChangeCurrentProject(string sProjectName)
    {
		if (sProjectName != null)
        {
			m_sProjectName = sProjectName;
			m_bIsInitialized = false;
			InitLangDictionaries();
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
            if (m_nCurrentLanguage + 1 < m_langs.Count)
            {
                var lcLanguage = m_nCurrentLanguage + 1;
                ChangeCurrentLanguage(lcLanguage);
            }
            else
            {
                ChangeCurrentLanguage(0);
            }
        }
        else
        {
            if (m_nCurrentLanguage > 0)
            {
                ChangeCurrentLanguage(m_nCurrentLanguage - 1);
            }
            else
            {
                ChangeCurrentLanguage(m_langs.Count - 1);
            }
        }
    }

    /// <summary>
    /// Changes the index of the current language.
    /// </summary>
    /// <param name="nId">Index.</param>
    public void ChangeCurrentLanguage(int nId)
    {
		if (m_nCurrentLanguage == nId)
			return;

		// When loaded, all languages are already in memory, so only the events fire; otherwise the
		// files are loaded and events fire at the end of parsing.
		m_nCurrentLanguage = nId;

		/* Reinit or only change strings */
        if (m_bIsInitialized == true)
        {
			// appel evenements
			if (m_languageAddDelegate != null)
				m_languageAddDelegate();
			if (m_languageChangeDelegate != null)
				m_languageChangeDelegate();
        }
        else
        {
			// recharge new text
			InitLangDictionaries();
		}
    }

	/// <summary>
	/// Changes the index of the current language.
	/// </summary>
	/// <param name="lang">The language.</param>
	public void ChangeCurrentLanguage(string lang)
	{
        // An unknown language code is ignored and the current language stays.
        if (m_langs.Contains(lang) == true)
        {
			int nIndex = m_langs.IndexOf(lang);
			ChangeCurrentLanguage(nIndex);
		}
	}

    /// <summary>
    /// Removes the language change delegate.
    /// </summary>
    /// <param name="del">Delete.</param>
    public void RemoveLanguageChangedDelegate(LanguageChangedDelegate del)
    {
        m_languageChangeDelegate -= del;
    }

    /// <summary>
    /// Adds the language change delegate.
    /// </summary>
    /// <param name="add">Add.</param>
    public void AddLanguageChangedDelegate(LanguageChangedDelegate add)
    {
        m_languageChangeDelegate += add;
    }

    /// <summary>
    /// Remove the language add delegate.
    /// </summary>
    /// <param name="del">Delete.</param>
    public void RemoveLanguageAddDelegate(LanguageChangedDelegate del)
    {
        m_languageAddDelegate -= del;
    }

    /// <summary>
    /// Adds the language add delegate.
    /// </summary>
    /// <param name="add">Add.</param>
    public void AddLanguageAddDelegate(LanguageChangedDelegate add)
    {
        m_languageAddDelegate += add;
    }

	/// <summary>
	/// Resets the delegate.
	/// </summary>
	public void ResetDelegate()
    {
		m_languageChangeDelegate = null;
		m_languageAddDelegate = null;
	}

}
