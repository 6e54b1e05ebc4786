/*
 * Builds two lists of rows from a manual and a set of players, and sends every edit, add, preview,
 * publication and home action to ControlerGlobal. Init must run before the actions are useful,
 * because it sets the manual id that preview uses and fills both row lists. Each Init call first
 * destroys the rows of the previous call, so the page can be reused for another manual.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sequences page of a manual in the Global edition: the manual's ordered sequences (taken from
/// the user's players) and the players' sequences that can be added to it.
/// </summary>
public class ManuelSequencesPageViewGlobal : MonoBehaviour
{
	#region Serialized
	[SerializeField] private TMP_InputField _titleInputField;
	[SerializeField] private TMP_InputField _descriptionInputField;
	[SerializeField] private GameObject _rowPrefab;
	[SerializeField] private Transform _manuelSequencesContainer;
	[SerializeField] private Transform _availableSequencesContainer;
	[SerializeField] private ScrollRect _manuelSequencesScrollRect;
	[SerializeField] private Button _publicationButton;
	[SerializeField] private Button _previewButton;
	[SerializeField] private Button _homeButton;
	#endregion

	/// <summary>
	/// Rows of the manual in order_id order; they are kept so the next Init can destroy them.
	/// </summary>
	private List<ElementRowViewGlobal> _manuelSequences = new List<ElementRowViewGlobal>();
	private List<ElementRowViewGlobal> _availableSequences = new List<ElementRowViewGlobal>();
	/// <summary>
	/// Stays empty until Init gets a manual; a null manual leaves the previous id in place.
	/// </summary>
	private string _manuelId = string.Empty;

	private void Awake()
	{
		_titleInputField.onEndEdit.AddListener(OnEndEditTitle);
		_descriptionInputField.onEndEdit.AddListener(OnEndEditDescription);
		_publicationButton.onClick.AddListener(OnClickPublication);
		_previewButton.onClick.AddListener(OnClickPreview);
		_homeButton.onClick.AddListener(OnClickHome);
	}

	/// <summary>
	/// Fills the page with the manual and the sequences of the given players.
	/// </summary>
	public void Init(ModelBackEndManuel manuel, List<ModelBackEndPlayer> players)
	{
		// Old rows go first, even when the new manual is null, so a null manual leaves both lists
		// empty.
		DestroyRows(_manuelSequences);
		DestroyRows(_availableSequences);

		if (manuel == null)
		{
			return;
		}

		_manuelId = manuel.id.ToString();
		// Null texts become empty strings, and the fields are set without raising their change
		// events.
		_titleInputField.SetTextWithoutNotify(manuel.name != null ? manuel.name : string.Empty);
		_descriptionInputField.SetTextWithoutNotify(manuel.description != null ? manuel.description : string.Empty);

		if (manuel.sequencesContainer != null)
		{
			// The sort runs on a copy, so the manual's own list keeps its order; for example,
			// order_id 3, 1, 2 gives rows in the order 1, 2, 3.
			List<ModelBackEndManuelSequenceContainer> ordered = new List<ModelBackEndManuelSequenceContainer>(manuel.sequencesContainer);
			ordered.Sort((a, b) => a.order_id.CompareTo(b.order_id));
			foreach (ModelBackEndManuelSequenceContainer container in ordered)
			{
				// The row holds the container: removing it from the manual takes the container id.
				string sequenceId = container.sequence_id;
				// The row id is the container id, but the name, the player name and the click
				// handler all use the sequence id.
				_manuelSequences.Add(CreateRow(_manuelSequencesContainer, container.id.ToString(),
					ControlerGlobal.Instance.GetSequenceNameForManuelSequence(sequenceId),
					ControlerGlobal.Instance.GetPlayerNameForManuelSequence(sequenceId),
					() => OnClickEditSequence(sequenceId)));
			}
		}

		if (players != null)
		{
			foreach (ModelBackEndPlayer player in players)
			{
				// Players without a sequence list are skipped; every sequence of each remaining
				// player becomes an addable row.
				if (player == null || player.sequences == null)
				{
					continue;
				}
				foreach (ModelBackEndSequence sequence in player.sequences)
				{
					// A fresh local for each sequence gives each row's click handler its own id.
					string sequenceId = sequence.id.ToString();
					_availableSequences.Add(CreateRow(_availableSequencesContainer, sequenceId, sequence.name, player.name,
						() => OnClickAddSequence(sequenceId)));
				}
			}
		}
	}

	public void MoveDownScrollBarSequenceContainer()
	{
		// 0 is the bottom of the scroll view, where the most recently added manual sequence is
		// shown.
		_manuelSequencesScrollRect.verticalNormalizedPosition = 0f;
	}

	#region Actions
	public void OnEndEditTitle(string title)
	{
		ControlerGlobal.Instance.UpdateTitleCurrentProject(title);
	}

	public void OnEndEditDescription(string description)
	{
		ControlerGlobal.Instance.UpdateDescriptionCurrentProject(description);
	}

	public void OnClickAddSequence(string sequenceId)
	{
		ControlerGlobal.Instance.AddSequenceToCurrentManuel(sequenceId);
	}

	public void OnClickEditSequence(string sequenceId)
	{
		ControlerGlobal.Instance.OpenStepEditorForSequenceFromManuel(sequenceId);
	}

	public void OnClickPublication()
	{
		ControlerGlobal.Instance.OpenPublicationPageForCurrentProject();
	}

	public void OnClickPreview()
	{
		// Takes the id from the last Init, not from ControlerGlobal's current project.
		ControlerGlobal.Instance.OpenPreviewSceneForManual(_manuelId);
	}

	public void OnClickHome()
	{
		ControlerGlobal.Instance.OpenHomePage();
	}
	#endregion

	#region Private
	private ElementRowViewGlobal CreateRow(Transform container, string id, string title, string description, UnityEngine.Events.UnityAction onClick)
	{
		ElementRowViewGlobal row = Instantiate(_rowPrefab, container).GetComponent<ElementRowViewGlobal>();
		// The row is activated in case the prefab is stored inactive.
		row.gameObject.SetActive(true);
		row.Init(id, title, description, onClick);
		return row;
	}

	private void DestroyRows(List<ElementRowViewGlobal> rows)
	{
		foreach (ElementRowViewGlobal row in rows)
		{
			Destroy(row.gameObject);
		}
		rows.Clear();
	}
	#endregion
}
