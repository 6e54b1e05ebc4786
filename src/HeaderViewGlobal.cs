using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Header of the Global edition: connected user's name, home, profile, options and disconnect
/// buttons, and the download buttons shown on the players page only.
/// </summary>
public class HeaderViewGlobal : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _userNameText;
	[SerializeField] private TextMeshProUGUI _organisationText;
	[SerializeField] private Button _homeButton;
	[SerializeField] private Button _profileButton;
	[SerializeField] private Button _optionsButton;
	[SerializeField] private Button _deconnectButton;
	[SerializeField] private GameObject _downloadContainer;
	[SerializeField] private Button _pcEditorDownloadButton;

	private void Awake()
	{
		_homeButton.onClick.AddListener(OnClickHome);
		_profileButton.onClick.AddListener(OnClickProfile);
		_optionsButton.onClick.AddListener(OnClickOptions);
		_deconnectButton.onClick.AddListener(OnClickDeconnect);
		_pcEditorDownloadButton.onClick.AddListener(OnClickPcEditorDownload);
		_userNameText.SetText(string.Empty);
		_organisationText.SetText(string.Empty);
	}

	/// <summary>
	/// Fills the header with the connected user.
	/// </summary>
	public void InitHeader()
	{
		_userNameText.SetText(GlobalModelManager.Instance.Login);

		ModelBackEndUser user = GlobalModelManager.Instance.CurrentUser;
		_organisationText.SetText(user != null && user.organisation != null && user.organisation.label != null ? user.organisation.label : string.Empty);
	}

	/// <summary>
	/// The download buttons (PC editor, clients) are only shown with the players list.
	/// </summary>
	public void UpDateDowload(bool isPlayersPage)
	{
		_downloadContainer.SetActive(isPlayersPage);
	}

	public void OnClickHome()
	{
		ControlerGlobal.Instance.OpenHomePage();
	}

	public void OnClickProfile()
	{
		ControlerGlobal.Instance.OpenProfilePage();
	}

	public void OnClickOptions()
	{
		ControlerGlobal.Instance.OpenOptionsPopupGlobal();
	}

	public void OnClickPcEditorDownload()
	{
		ControlerGlobal.Instance.OpenPcEditorDownloadPopup();
	}

	/// <summary>
	/// Disconnection: the lists are emptied, the automatic login is forgotten and the login page
	/// comes back.
	/// </summary>
	public void OnClickDeconnect()
	{
		ControlerGlobal.Instance.SaveStayConnected(false);
		_userNameText.SetText(string.Empty);
		_organisationText.SetText(string.Empty);
		ControlerGlobal.Instance.OnDeconnectHeader();
	}
}
