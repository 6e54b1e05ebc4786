/*
 * Drives the project selection screen: Init reads the merged project list and either shows the
 * first-time popup for an empty list or builds one prefab row per project and hides the side
 * panel. Sample players are fetched asynchronously into a separate container, and closing them
 * reruns Init. Rows from both paths are tracked in the shared _players list, so
 * DestroyExisitingPlayers clears either kind. The numeric keypad writes each digit or pasted
 * number into two input fields kept identical, one shown with the player layout and one without.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayersSelectionViewPreview : MonoBehaviour {

	[SerializeField] private GameObject _firstTimePopup;
	[SerializeField] private GameObject _exemplePlayersPanel;
	[SerializeField] private GameObject _exemplePlayersContainer;
	[SerializeField] private GameObject _playersContainer;
	[SerializeField] private GameObject _playerPrefab;
	[SerializeField] private TMP_InputField _InputFieldWithPlayerVR;
	[SerializeField] private TMP_InputField _InputFieldWithoutPlayerVR;
	[SerializeField] private GameObject _WithPlayerParentVR;
	[SerializeField] private PlayerViewPreview _SidePanelPlayerVR;

	/// <summary>
	/// Holds project rows and sample rows alike; entries destroyed elsewhere stay here until
	/// DestroyExisitingPlayers clears the list.
	/// </summary>
	private List<PlayerViewPreview> _players = new List<PlayerViewPreview>();

	public void Init() {
		ProjectListModel projectListModel = LocalProjectsManager.Instance.GetMergedList();
		// When the list or its projects are null, neither the popup nor the rows change, but the
		// sample panel is still hidden below.
		if (projectListModel != null && projectListModel.m_Projects != null) {
			if (projectListModel.m_Projects.Count == 0) {
				ShowHideFirstTimePopup(true);
			} else {
				ShowHideFirstTimePopup(false);
				CreatePlayers(projectListModel.m_Projects);
				// Passing null hides the side panel until a project is opened in it.
				OpenPlayerInSidePanelVR(null);
			}
		}

		ShowHideSamplePanel(false);
	}

	/// <summary>
	/// The popup and the player layout parent are always shown opposite each other.
	/// </summary>
	public void ShowHideFirstTimePopup(bool show = true) {
		_firstTimePopup.SetActive(show);
		_WithPlayerParentVR.SetActive(!show);
	}

	public void CreatePlayers(List<ProjectModel> players) {
		DestroyExisitingPlayers();

		if (players != null && players.Count > 0) {
			foreach (ProjectModel projectModel in players) {
				InstantiatePlayer(projectModel);
			}
		}
	}

	private void InstantiatePlayer(ProjectModel playerModel) {
		var player = Instantiate(_playerPrefab, _playersContainer.transform).GetComponent<PlayerViewPreview>();
		player.SetPlayer(playerModel, false);
		_players.Add(player);
	}

	public void DestroyExisitingPlayers() {
		if (_players != null && _players.Count > 0) {
			foreach (var player in _players) {
				// The null check uses Unity's equality, so rows that were already destroyed, such
				// as sample rows, are skipped.
				if (player != null) Destroy(player.gameObject);
			}
		}
		_players.Clear();
	}

	public void OnEndEditPublicationNumber(string id) {
		Messenger.Broadcast("_ON_END_EDIT_PLAYER_INFO_", id);
	}
	public void OnValidatePublicationNumber() {
		Messenger.Broadcast("_ON_CLICK_DOWNLOAD_PLAYER_");
		OnCancelPublicationNumber();
	}

	#region SAMPLE PLAYERS

	private void ShowHideSamplePanel(bool show = true) {
		if (_exemplePlayersPanel != null) {
			_exemplePlayersPanel.SetActive(show);
		}
	}

	public void DisplaySamplePlayers() {
		ShowHideSamplePanel(true);
		GlobalModelManager.Instance.GetAllSamplePlayer(OnReceiveSamplePlayers);
	}

	private void OnReceiveSamplePlayers(ModelBackEndPlayers players) {
		if (players != null && players.players != null) {
			DestroyExisitingSamplePlayers();
			foreach (ModelBackEndPlayer sample in players.players) {
				InstantiateSamplePlayer(sample);
			}
		}
	}

	private void InstantiateSamplePlayer(ModelBackEndPlayer sample) {
		var player = Instantiate(_playerPrefab, _exemplePlayersContainer.transform).GetComponent<PlayerViewPreview>();
		player.SetSamplePlayer(sample);
		_players.Add(player);
	}

	/// <summary>
	/// Finds rows through the container's children rather than through _players, which keeps their
	/// now-destroyed references.
	/// </summary>
	public void DestroyExisitingSamplePlayers() {
		if (_exemplePlayersContainer.transform.childCount > 0) {
			var playerInChildren = _exemplePlayersContainer.transform.GetComponentsInChildren<PlayerViewPreview>();
			foreach (var player in playerInChildren) {
				Destroy(player.gameObject);
			}
		}
	}

	public void OnClickOnCloseSamplePlayers() {
		Init();
	}
	#endregion
	#region PLAYER SELECTION VR

	public void OpenPlayerInSidePanelVR(ProjectModel player) {
		_SidePanelPlayerVR.gameObject.SetActive(player != null);
		if(player != null) {
			_SidePanelPlayerVR.SetPlayer(player, true);
		}
	}

	#endregion

	#region PUBLIC NUMBER KEYBOARD

	public void OnCancelPublicationNumber() {
		ClearInputFields();
	}
	public void OnPastePublicationNumber() {
		int number = -1;
		// Only clipboard text that parses as an int is accepted; for example "0042" becomes 42 and
		// is written back as "42".
		if (int.TryParse(GUIUtility.systemCopyBuffer, out number)) {
			_InputFieldWithPlayerVR.text = number.ToString();
			_InputFieldWithoutPlayerVR.text = number.ToString();
		}
	}
	public void OnClickOnIntButton(string value) {
		_InputFieldWithPlayerVR.text += value;
		_InputFieldWithoutPlayerVR.text += value;
	}
	private void ClearInputFields() {
		_InputFieldWithPlayerVR.Set(string.Empty);
		_InputFieldWithoutPlayerVR.Set(string.Empty);
	}

	#endregion

}
