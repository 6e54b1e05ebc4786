using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Help popup of one page; only one is open at a time (AbstractView.InstantiateHelpPopup).
/// </summary>
public class HelpPopupView : MonoBehaviour
{
	[SerializeField]
	private Button _closeButton;

	private HelpButtonView.HelpPage _page;

	public void Init(HelpButtonView.HelpPage page)
	{
		_page = page;
		_closeButton.onClick.RemoveAllListeners();
		_closeButton.onClick.AddListener(OnClickCloseButton);
		gameObject.SetActive(true);
	}

	public void OnClickCloseButton()
	{
		AbstractView.AbstractInstance.HideHelp();
		Destroy(gameObject);
	}
}
