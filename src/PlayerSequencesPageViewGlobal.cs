/*
 * Sequences page of one player: Createsequences clears the rows, fills the title and description
 * fields and adds one row per sequence. AddSequence and RemoveSequence keep _sequences matched
 * with the row objects under the container. Every edit or click is handed to the global
 * controller, and the player id kept by Createsequences is what the model viewer and preview
 * buttons open.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sequences page of a player in the Global edition: the player's title and description, its
/// sequences and the actions on them (edit, preview, duplicate, invert, delete, create).
/// </summary>
public class PlayerSequencesPageViewGlobal : MonoBehaviour
{
	#region Serialized
	[SerializeField] private TMP_InputField _titleInputField;
	[SerializeField] private TMP_InputField _descriptionInputField;
	[SerializeField] private TMP_InputField _newSequenceNameInputField;
	[SerializeField] private GameObject _rowPrefab;
	[SerializeField] private Transform _sequencesContainer;
	[SerializeField] private ScrollRect _sequencesScrollRect;
	[SerializeField] private Button _newSequenceButton;
	[SerializeField] private Button _publicationButton;
	[SerializeField] private Button _modelViewerButton;
	[SerializeField] private Button _previewButton;
	[SerializeField] private Button _homeButton;
	#endregion

	/// <summary>
	/// One entry per row shown; RemoveSequence and the default new-sequence name rely on it
	/// matching the rows.
	/// </summary>
	private List<ElementRowViewGlobal> _sequences = new List<ElementRowViewGlobal>();
	/// <summary>
	/// Set by Createsequences; a null player leaves the value from the previous call.
	/// </summary>
	private string _playerId = string.Empty;

	private void Awake()
	{
		_titleInputField.onEndEdit.AddListener(OnEndEditTitle);
		_descriptionInputField.onEndEdit.AddListener(OnEndEditDescription);
		_newSequenceButton.onClick.AddListener(OnClickNewSequence);
		_publicationButton.onClick.AddListener(OnClickPublication);
		_modelViewerButton.onClick.AddListener(OnClickModelViewer);
		_previewButton.onClick.AddListener(OnClickPreview);
		_homeButton.onClick.AddListener(OnClickHome);
	}

	#region Sequences
	public void Createsequences(ModelBackEndPlayer player)
	{
		// Rows are cleared before the null check, so a null player leaves an empty list.
		DestroyExisitingsequences();
		if (player == null)
		{
			return;
		}

		_playerId = player.id.ToString();
		// Filled without raising the fields' change events; a null name or description shows as
		// empty.
		_titleInputField.SetTextWithoutNotify(player.name != null ? player.name : string.Empty);
		_descriptionInputField.SetTextWithoutNotify(player.description != null ? player.description : string.Empty);

		if (player.sequences != null)
		{
			foreach (ModelBackEndSequence sequence in player.sequences)
			{
				AddSequence(sequence);
			}
		}
	}

	public void AddSequence(ModelBackEndSequence sequence)
	{
		if (sequence == null)
		{
			return;
		}

		string id = sequence.id.ToString();
		ElementRowViewGlobal row = Instantiate(_rowPrefab, _sequencesContainer).GetComponent<ElementRowViewGlobal>();
		// The copy is made active whatever the prefab's own active state.
		row.gameObject.SetActive(true);
		// The id is captured per row, so each row's click opens the editor for its own sequence.
		row.Init(id, sequence.name, sequence.description, () => OnClickEditSequence(id));
		_sequences.Add(row);
	}

	public void RemoveSequence(string id)
	{
		ElementRowViewGlobal row = _sequences.Find(s => s.Id == id);
		if (row != null)
		{
			_sequences.Remove(row);
			// The entry leaves the list at once, while Unity destroys the object at the end of the
			// frame.
			Destroy(row.gameObject);
		}
	}

	public void DestroyExisitingsequences()
	{
		foreach (ElementRowViewGlobal row in _sequences)
		{
			Destroy(row.gameObject);
		}
		_sequences.Clear();
	}

	public void MoveDownScrollBarSequenceContainer()
	{
		// In a ScrollRect, a vertical normalized position of 0 is the bottom of the content.
		_sequencesScrollRect.verticalNormalizedPosition = 0f;
	}
	#endregion

	#region Actions
	public void OnEndEditTitle(string title)
	{
		ControlerGlobal.Instance.UpdateTitleCurrentProject(title);
	}

	public void OnEndEditDescription(string description)
	{
		ControlerGlobal.Instance.UpdateDescriptionCurrentProject(description);
	}

	public void OnClickNewSequence()
	{
		string name = _newSequenceNameInputField.text;
		if (string.IsNullOrEmpty(name))
		{
			// With no name typed, the name is the localized word for sequence plus the next row
			// count: with 3 rows it ends in " #4".
			name = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Sequence") + " #" + (_sequences.Count + 1);
		}
		ControlerGlobal.Instance.CreateSequenceForCurrentPlayer(name);
	}

	public void OnClickEditSequence(string sequenceId)
	{
		ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence(sequenceId);
	}

	public void OnClickPublication()
	{
		ControlerGlobal.Instance.OpenPublicationPageForCurrentProject();
	}

	public void OnClickModelViewer()
	{
		ControlerGlobal.Instance.OpenModelViewerSceneForPlayer(_playerId);
	}

	public void OnClickPreview()
	{
		ControlerGlobal.Instance.OpenPreviewSceneForPlayer(_playerId);
	}

	public void OnClickHome()
	{
		ControlerGlobal.Instance.OpenHomePage();
	}
	#endregion
}
