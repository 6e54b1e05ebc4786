/*
 * Players page: CreatePlayers rebuilds the player and manual rows, CreateSamplePlayers rebuilds
 * the sample rows separately, and ApplyFilter then shows or hides the three containers by the
 * current filter. Each row's click is bound to its own id and handed to the global controller.
 * Creating a player stays disabled until the controller's rights callback allows it. The news
 * panel shows the first news item when there is one.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Players page of the Global edition: the user's players and manuals, the sample players that
/// can be copied, a filter between them, and the news panel.
/// </summary>
public class PlayersPageViewGlobal : MonoBehaviour
{
	/// <summary>
	/// Chooses the containers ApplyFilter shows: All shows players and manuals but not samples, and
	/// Samples shows only the samples.
	/// </summary>
	public enum FilterPlayer
	{
		All,
		Players,
		Manuels,
		Samples
	}

	#region Serialized
	[SerializeField] private GameObject _rowPrefab;
	[SerializeField] private Transform _playersContainer;
	[SerializeField] private Transform _manuelsContainer;
	[SerializeField] private Transform _samplePlayersContainer;
	[SerializeField] private ScrollRect _playersScrollRect;
	[SerializeField] private Button _newPlayerButton;
	[SerializeField] private Button _newManuelButton;
	[SerializeField] private GameObject _newsPanel;
	[SerializeField] private TextMeshProUGUI _newsText;
	#endregion

	private List<ElementRowViewGlobal> _players = new List<ElementRowViewGlobal>();
	private List<ElementRowViewGlobal> _manuels = new List<ElementRowViewGlobal>();
	private List<ElementRowViewGlobal> _samplePlayers = new List<ElementRowViewGlobal>();
	private FilterPlayer _currentFilter = FilterPlayer.All;
	/// <summary>
	/// Becomes true the first time CreateSamplePlayers gets a non-null list and is never set back
	/// to false here.
	/// </summary>
	private bool _isPlayersSampleInit = false;

	public bool IsPlayersSampleInit { get { return _isPlayersSampleInit; } }

	#region Mono
	private void Awake()
	{
		_newPlayerButton.onClick.AddListener(OnClickNewPlayer);
		_newManuelButton.onClick.AddListener(OnClickNewManuel);
		// Hidden until UpdateNewsPanel finds at least one news item.
		_newsPanel.SetActive(false);
	}
	#endregion

	#region Lists
	public void CreatePlayers(ModelBackEndPlayers players)
	{
		// Only the player and manual rows are rebuilt; sample rows are left to
		// CreateSamplePlayers.
		DestroyExisitingPlayers();
		DestroyExisitingManuels();

		if (players != null)
		{
			if (players.players != null)
			{
				foreach (ModelBackEndPlayer player in players.players)
				{
					// The id is declared inside the loop, so each row's click captures its own
					// value rather than the last one.
					string id = player.id.ToString();
					_players.Add(CreateRow(_playersContainer, id, player.name, player.description, () => OnClickOpenPlayer(id)));
				}
			}
			if (players.manuels != null)
			{
				foreach (ModelBackEndManuel manuel in players.manuels)
				{
					string id = manuel.id.ToString();
					_manuels.Add(CreateRow(_manuelsContainer, id, manuel.name, manuel.description, () => OnClickOpenManuel(id)));
				}
			}
		}

		ApplyFilter();
		// Rights are asked again after each rebuild, which disables the new-player button until
		// the answer comes.
		CheckOrganisationRigths();
	}

	public void CreateSamplePlayers(ModelBackEndPlayers players)
	{
		foreach (ElementRowViewGlobal row in _samplePlayers)
		{
			Destroy(row.gameObject);
		}
		_samplePlayers.Clear();

		if (players != null && players.players != null)
		{
			foreach (ModelBackEndPlayer player in players.players)
			{
				string id = player.id.ToString();
				_samplePlayers.Add(CreateRow(_samplePlayersContainer, id, player.name, player.description, () => OnClickDuplicateSample(id)));
			}
			_isPlayersSampleInit = true;
		}

		ApplyFilter();
	}

	public void DestroyExisitingPlayers()
	{
		foreach (ElementRowViewGlobal row in _players)
		{
			Destroy(row.gameObject);
		}
		_players.Clear();
	}

	public void DestroyExisitingManuels()
	{
		foreach (ElementRowViewGlobal row in _manuels)
		{
			Destroy(row.gameObject);
		}
		_manuels.Clear();
	}

	/// <summary>
	/// Creating a player is only offered when the organisation may have another one (refused
	/// until the rights say otherwise).
	/// </summary>
	public void CheckOrganisationRigths()
	{
		// Disabled first so it cannot be used while the rights request is pending.
		_newPlayerButton.interactable = false;
		ControlerGlobal.Instance.GetOrganisationRightsForCurrentUser((ModelBackEndOrganisationRights rights) =>
		{
			// Unity's null check is true once this page is destroyed, so a late answer does not
			// touch its button; null rights keep the button disabled.
			if (this != null)
			{
				_newPlayerButton.interactable = rights != null && rights.canCreateAnotherPlayer;
			}
		});
	}

	public void MoveDownScrollRectPlayerContainer()
	{
		_playersScrollRect.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// The rows are laid out by the page's layout groups; only the scroll position is kept.
	/// </summary>
	public void ResizePlayersPanel()
	{
		float position = _playersScrollRect.verticalNormalizedPosition;
		// Clamps the current position into 0..1; for example 1.2 becomes 1 and -0.1 becomes 0.
		_playersScrollRect.verticalNormalizedPosition = Mathf.Clamp01(position);
	}

	public FilterPlayer GetCurrentPlayersFilter()
	{
		return _currentFilter;
	}

	public void ChangePlayersFilter(FilterPlayer filter)
	{
		_currentFilter = filter;
		ApplyFilter();
	}

	public void UpdateNewsPanel(NewsList news)
	{
		bool hasNews = news != null && news.news != null && news.news.Count > 0;
		_newsPanel.SetActive(hasNews);
		// Only the first news item's text is shown; with none, the text is cleared.
		_newsText.SetText(hasNews ? news.news[0].Text : string.Empty);
	}

	#endregion

	#region Actions
	public void OnClickNewPlayer()
	{
		ControlerGlobal.Instance.OpenNewPlayerPage();
	}

	public void OnClickNewManuel()
	{
		ControlerGlobal.Instance.CreateNewManuel();
	}

	public void OnClickOpenPlayer(string id)
	{
		ControlerGlobal.Instance.OpenSequencesPageForPlayerId(id);
	}

	public void OnClickOpenManuel(string id)
	{
		ControlerGlobal.Instance.OpenSequencesPageForManuelId(id);
	}

	public void OnClickDuplicateSample(string id)
	{
		ControlerGlobal.Instance.DuplicateExemplePlayer(id);
	}

	#endregion

	#region Private
	private ElementRowViewGlobal CreateRow(Transform container, string id, string title, string description, UnityEngine.Events.UnityAction onClick)
	{
		ElementRowViewGlobal row = Instantiate(_rowPrefab, container).GetComponent<ElementRowViewGlobal>();
		// The copy is made active whatever the prefab's own active state.
		row.gameObject.SetActive(true);
		row.Init(id, title, description, onClick);
		return row;
	}

	private void ApplyFilter()
	{
		// For example, with Players only the players container is active, and with Samples only
		// the samples container.
		_playersContainer.gameObject.SetActive(_currentFilter == FilterPlayer.All || _currentFilter == FilterPlayer.Players);
		_manuelsContainer.gameObject.SetActive(_currentFilter == FilterPlayer.All || _currentFilter == FilterPlayer.Manuels);
		_samplePlayersContainer.gameObject.SetActive(_currentFilter == FilterPlayer.Samples);
	}
	#endregion
}
