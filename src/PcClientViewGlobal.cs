/*
 * Download popup: Init turns the two editor buttons on or off and shows the refusal message in
 * their place, while the two external-viewer buttons stay usable. Each button passes its download
 * kind to the global controller, and closing destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup of the Global edition offering the desktop clients to download. The PC editor is only
/// offered when the organisation may use it.
/// </summary>
public class PcClientViewGlobal : MonoBehaviour
{
	[SerializeField] private Button _editorInstallerButton;
	[SerializeField] private Button _editorPortableButton;
	[SerializeField] private GameObject _editorForbiddenMessage;
	[SerializeField] private Button _externalViewerInstallerButton;
	[SerializeField] private Button _externalViewerPortableButton;
	[SerializeField] private Button _closeButton;

	private void Awake()
	{
		// Each listener casts its DownloadVersion to int for OnClickDownload, which casts it back,
		// so the value must stay a defined member of that enum.
		_editorInstallerButton.onClick.AddListener(() => OnClickDownload((int)ControlerGlobal.DownloadVersion.PCEditorInstaller));
		_editorPortableButton.onClick.AddListener(() => OnClickDownload((int)ControlerGlobal.DownloadVersion.PCEditorPortable));
		_externalViewerInstallerButton.onClick.AddListener(() => OnClickDownload((int)ControlerGlobal.DownloadVersion.PCExternalViewInstaller));
		_externalViewerPortableButton.onClick.AddListener(() => OnClickDownload((int)ControlerGlobal.DownloadVersion.PCExternalViewerPortable));
		_closeButton.onClick.AddListener(OnClickClose);
	}

	public void Init(bool canUseEditorFatClient)
	{
		_editorInstallerButton.interactable = canUseEditorFatClient;
		_editorPortableButton.interactable = canUseEditorFatClient;
		_editorForbiddenMessage.SetActive(!canUseEditorFatClient);
	}

	public void OnClickDownload(int version)
	{
		ControlerGlobal.Instance.OpenDownloadLinkForVersion((ControlerGlobal.DownloadVersion)version);
	}

	public void OnClickClose()
	{
		// Destroys the whole popup object, so showing it again needs a new instance.
		Destroy(gameObject);
	}
}
