using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// News popup of the Global edition: text, optional image and link. When it pops up by itself,
/// it also offers "do not show again".
/// </summary>
public class NewsViewGlobal : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _newsText;
	[SerializeField] private Image _newsImage;
	[SerializeField] private Button _linkButton;
	[SerializeField] private Button _closeButton;
	[SerializeField] private Toggle _doNotShowAgainToggle;

	private News _news;

	private void Awake()
	{
		_linkButton.onClick.AddListener(OnClickLink);
		_closeButton.onClick.AddListener(OnClickClose);
	}

	/// <summary>
	/// forceDisplay is true when the popup opens by itself for a fresh news.
	/// </summary>
	public void SetNews(News news, bool forceDisplay)
	{
		_news = news;
		_newsText.SetText(news != null && news.Text != null ? news.Text : string.Empty);

		bool hasImage = news != null && news.Image != null;
		_newsImage.gameObject.SetActive(hasImage);
		if (hasImage)
		{
			_newsImage.sprite = Utils.CreateSpriteFromTexture2D(news.Image);
		}

		_linkButton.gameObject.SetActive(news != null && !string.IsNullOrEmpty(news.Url));
		_doNotShowAgainToggle.gameObject.SetActive(forceDisplay);
		_doNotShowAgainToggle.SetIsOnWithoutNotify(false);
	}

	public void OnClickLink()
	{
		if (_news != null && !string.IsNullOrEmpty(_news.Url))
		{
			Application.OpenURL(_news.Url);
		}
	}

	public void OnClickClose()
	{
		if (_doNotShowAgainToggle.gameObject.activeSelf && _doNotShowAgainToggle.isOn)
		{
			ControlerGlobal.Instance.OnDoNotShowAgainNewsPopup();
		}
		Destroy(gameObject);
	}
}
