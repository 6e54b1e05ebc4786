/*
 * Collects a player name and CAD path, starts the conversion and shows its progress and missing
 * files. Awake wires the four buttons once, and OnEnable returns the page to new-player mode on
 * every opening, so SetAsUpdateAssemblyOnly must be called after the page is enabled or its mode
 * is lost. OnClickCreate then hands the path to ControlerGlobal, while the public update methods
 * fill the progress bar, current file and missing-files panel, and the cancel and missing-file
 * buttons talk to the GLTF communicator.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// New player page of the Global edition: name and CAD file of a new player (or only the CAD file
/// when the assembly of an existing player is replaced), conversion progress and missing files.
/// </summary>
public class NewPlayerPageViewGlobal : MonoBehaviour
{
	#region Serialized
	[SerializeField] private TextMeshProUGUI _titleText;
	[SerializeField] private TMP_InputField _nameInputField;
	[SerializeField] private TMP_InputField _assemblyPathInputField;
	[SerializeField] private Toggle _forceConversionToggle;
	[SerializeField] private Button _createButton;
	[SerializeField] private Button _cancelButton;
	[SerializeField] private GameObject _loadingContainer;
	[SerializeField] private Slider _loadingBar;
	[SerializeField] private TextMeshProUGUI _currentFileText;
	[SerializeField] private GameObject _missingPartContainer;
	[SerializeField] private TextMeshProUGUI _missingElementsText;
	[SerializeField] private TMP_InputField _missingFilePathInputField;
	[SerializeField] private Button _ignoreMissingButton;
	[SerializeField] private Button _setMissingFileButton;
	#endregion

	/// <summary>
	/// Chooses in OnClickCreate between replacing the assembly of an existing player and creating a
	/// new one.
	/// </summary>
	private bool _isUpdateAssemblyOnly = false;

	private void Awake()
	{
		_createButton.onClick.AddListener(OnClickCreate);
		_cancelButton.onClick.AddListener(OnClickCancel);
		_ignoreMissingButton.onClick.AddListener(OnClickIgnoreMissingFiles);
		_setMissingFileButton.onClick.AddListener(OnClickSetMissingFile);
	}

	/// <summary>
	/// Each opening starts as the creation of a new player; SetAsUpdateAssemblyOnly follows when
	/// only the assembly is replaced.
	/// </summary>
	private void OnEnable()
	{
		_isUpdateAssemblyOnly = false;
		_titleText.SetText(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_NewPlayer"));
		_nameInputField.gameObject.SetActive(true);
		_nameInputField.text = string.Empty;
		_assemblyPathInputField.text = string.Empty;
		_createButton.interactable = true;
		_loadingContainer.SetActive(false);
		UpdateLoadingBar(0f);
		UpdateLoadingCurrentFile(string.Empty);
		ShowHideMissingPart(false);
	}

	public void SetAsUpdateAssemblyOnly(ModelBackEndPlayer playerToUpdate)
	{
		_isUpdateAssemblyOnly = true;
		// A null player or null name leaves the title empty.
		_titleText.SetText(playerToUpdate != null && playerToUpdate.name != null ? playerToUpdate.name : string.Empty);
		// The name field is hidden because update mode never reads it.
		_nameInputField.gameObject.SetActive(false);
	}

	public void UpdateLoadingBar(float progress)
	{
		// Out-of-range progress is clamped, so 1.3 fills the bar as 1 and -0.2 as 0.
		_loadingBar.value = Mathf.Clamp01(progress);
	}

	public void UpdateLoadingCurrentFile(string currentFileLoading)
	{
		_currentFileText.SetText(currentFileLoading != null ? currentFileLoading : string.Empty);
	}

	public void ShowHideMissingPart(bool show)
	{
		_missingPartContainer.SetActive(show);
	}

	public void SetMissingElements(string missingElement)
	{
		_missingElementsText.SetText(missingElement != null ? missingElement : string.Empty);
	}

	#region Actions
	/// <summary>
	/// Starts the conversion of the chosen CAD file; the page then shows the progress.
	/// </summary>
	public void OnClickCreate()
	{
		string path = _assemblyPathInputField.text;
		if (string.IsNullOrEmpty(path))
		{
			// Without a path nothing starts and the create button stays usable.
			AbstractView.AbstractInstance.ShowErrorMessage("INTERNALM3PSYSAZA_ErrorMessage");
			return;
		}

		// Locks the create button so a second click cannot start another conversion; only OnEnable
		// unlocks it again.
		_createButton.interactable = false;
		_loadingContainer.SetActive(true);

		if (_isUpdateAssemblyOnly)
		{
			ControlerGlobal.Instance.UpdateAssemblyPlayer(path);
		}
		else
		{
			string name = _nameInputField.text;
			// An empty name falls back to the file name, so "C:/cad/Pump.SLDASM" gives the player
			// name "Pump".
			if (string.IsNullOrEmpty(name))
			{
				name = System.IO.Path.GetFileNameWithoutExtension(path);
			}
			ControlerGlobal.Instance.CreateNewPlayer(name, path, _forceConversionToggle.isOn);
		}
	}

	public void OnClickCancel()
	{
		ResourcesManager.GLTFCommunicator.StopAndDeleteCurrentRunningConversion();
		ControlerGlobal.Instance.OpenHomePage();
	}

	public void OnClickIgnoreMissingFiles()
	{
		ResourcesManager.GLTFCommunicator.IgnoreMissingFileAndForceConvert();
	}

	public void OnClickSetMissingFile()
	{
		// An empty path is ignored and nothing is sent.
		if (!string.IsNullOrEmpty(_missingFilePathInputField.text))
		{
			ResourcesManager.GLTFCommunicator.SetMissingFileWithPath(_missingFilePathInputField.text);
		}
	}
	#endregion
}
