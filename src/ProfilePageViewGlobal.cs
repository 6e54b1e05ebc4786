using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Profile page of the Global edition: the connected user, the organisation, its rights and the
/// organisation image used on the loading screen.
/// </summary>
public class ProfilePageViewGlobal : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _loginText;
	[SerializeField] private TextMeshProUGUI _organisationText;
	[SerializeField] private TextMeshProUGUI _editorRightText;
	[SerializeField] private TextMeshProUGUI _playersRightText;
	[SerializeField] private Image _organisationImage;
	[SerializeField] private Button _resetOrganisationImageButton;
	[SerializeField] private Button _homeButton;

	private void Awake()
	{
		_resetOrganisationImageButton.onClick.AddListener(OnClickResetOrganisationImage);
		_homeButton.onClick.AddListener(OnClickHome);
	}

	/// <summary>
	/// Fills the page. Missing rights are shown as refused.
	/// </summary>
	public void UpdateProfile(ModelBackEndUser user, ModelBackEndOrganisationRights organisationRights)
	{
		_loginText.SetText(GlobalModelManager.Instance.Login);
		_organisationText.SetText(user != null && user.organisation != null && user.organisation.label != null ? user.organisation.label : string.Empty);

		bool canUseEditor = organisationRights != null && organisationRights.canUseEditorFatClient;
		bool canCreatePlayer = organisationRights != null && organisationRights.canCreateAnotherPlayer;
		_editorRightText.SetText(InternalLangManager.Instance.GetString(canUseEditor ? "INTERNALM3PSYSAZA_Yes" : "INTERNALM3PSYSAZA_No"));
		_playersRightText.SetText(InternalLangManager.Instance.GetString(canCreatePlayer ? "INTERNALM3PSYSAZA_Yes" : "INTERNALM3PSYSAZA_No"));

		_organisationImage.sprite = AbstractView.OrganisationSprite;
		_resetOrganisationImageButton.interactable = user != null && user.organisation != null && user.organisation.image != null;
	}

	/// <summary>
	/// Picked image file (from the file browser of the page).
	/// </summary>
	public void OnSelectOrganisationImage(string pathImage)
	{
		if (!string.IsNullOrEmpty(pathImage))
		{
			ControlerGlobal.Instance.UpdateImageLoadingOrganisation(pathImage);
		}
	}

	public void OnClickResetOrganisationImage()
	{
		ControlerGlobal.Instance.ResetImageLoadingOrganisation();
	}

	public void OnClickHome()
	{
		ControlerGlobal.Instance.OpenHomePage();
	}
}
