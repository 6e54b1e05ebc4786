using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Publication page of a player or manual in the Global edition: published state, publication
/// code, mail sharing, and the password / expiry options kept for unlimited organisations.
/// </summary>
public class PublicationPageViewGlobal : MonoBehaviour
{
	#region Serialized
	[SerializeField] private TextMeshProUGUI _projectNameText;
	[SerializeField] private TextMeshProUGUI _publicationCodeText;
	[SerializeField] private Toggle _publishedToggle;
	[SerializeField] private Button _newCodeButton;
	[SerializeField] private Button _copyCodeButton;
	[SerializeField] private TMP_InputField _mailRecipientsInputField;
	[SerializeField] private Button _sendMailButton;
	[SerializeField] private GameObject _unlimitedOptionsContainer;
	[SerializeField] private TMP_InputField _passwordInputField;
	[SerializeField] private TMP_InputField _timeoutInputField;
	[SerializeField] private Button _applyOptionsButton;
	[SerializeField] private Button _backButton;
	#endregion

	private string _publicationCode = string.Empty;

	private void Awake()
	{
		_publishedToggle.onValueChanged.AddListener(OnValueChangedPublished);
		_newCodeButton.onClick.AddListener(OnClickNewCode);
		_copyCodeButton.onClick.AddListener(OnClickCopyCode);
		_sendMailButton.onClick.AddListener(OnClickSendMail);
		_applyOptionsButton.onClick.AddListener(OnClickApplyOptions);
		_backButton.onClick.AddListener(OnClickBack);
	}

	/// <summary>
	/// Fills the page from the project. The password and expiry options are only offered to an
	/// unlimited organisation.
	/// </summary>
	public void UpdatePublication(ModelBackEndAbstractPlayerManuel project, bool isUnlimitedOrganisation)
	{
		bool published = project != null && project.published;
		_publicationCode = published && project.publication != null && project.publication.pubCode != null ? project.publication.pubCode : string.Empty;

		_projectNameText.SetText(project != null && project.name != null ? project.name : string.Empty);
		_publicationCodeText.SetText(_publicationCode);
		_publishedToggle.SetIsOnWithoutNotify(published);
		_newCodeButton.interactable = published;
		_copyCodeButton.interactable = published && _publicationCode != string.Empty;
		_sendMailButton.interactable = published;
		_unlimitedOptionsContainer.SetActive(published && isUnlimitedOrganisation);
	}

	#region Actions
	public void OnValueChangedPublished(bool publish)
	{
		if (publish)
		{
			ControlerGlobal.Instance.PublicateCurrentPlayer();
		}
		else
		{
			ControlerGlobal.Instance.UnPublicateCurrentPlayer();
		}
	}

	public void OnClickNewCode()
	{
		ControlerGlobal.Instance.UpdatePublicationCodeForCurrentPlayer();
	}

	public void OnClickCopyCode()
	{
		ControlerGlobal.Instance.CopyTextToClipboard(_publicationCode);
	}

	public void OnClickSendMail()
	{
		string recipients = _mailRecipientsInputField.text;
		if (!string.IsNullOrEmpty(recipients))
		{
			ControlerGlobal.Instance.SendPublicationMailForCurrentProject(recipients);
			_mailRecipientsInputField.text = string.Empty;
		}
	}

	/// <summary>
	/// An empty or non-positive expiry keeps the publication without end. An empty password
	/// leaves the controller's default password value.
	/// </summary>
	public void OnClickApplyOptions()
	{
		int timeout;
		if (!int.TryParse(_timeoutInputField.text, out timeout) || timeout <= 0)
		{
			timeout = -1;
		}

		if (string.IsNullOrEmpty(_passwordInputField.text))
		{
			ControlerGlobal.Instance.UpdatePublicationWithParameters(timeout);
		}
		else
		{
			ControlerGlobal.Instance.UpdatePublicationWithParameters(timeout, _passwordInputField.text);
		}
	}

	public void OnClickBack()
	{
		ControlerGlobal.Instance.OpenSequencesPageForCurrentProject();
	}
	#endregion
}
