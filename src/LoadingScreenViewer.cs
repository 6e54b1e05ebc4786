using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen loading page: progress bar, a language-id info line, a free top line and the
/// organisation image (the default image when none is set).
/// </summary>
public class LoadingScreenViewer : MonoBehaviour
{
	#region Attributes
	[SerializeField]
	private Image _progressBar;
	[SerializeField]
	private TextMeshProUGUI _progressText;
	[SerializeField]
	private LanguageText _infoText;
	[SerializeField]
	private TextMeshProUGUI _topInfoText;
	[SerializeField]
	private Image _loadingImage;
	[SerializeField]
	private Sprite _defaultLoadingSprite;

	private float _percentage = 0f;
	#endregion

	#region Public Methods
	/// <summary>
	/// The value is a fraction: 0..1 for the download phase; callers with a second phase (texture
	/// loading) pass 1..2, which fills the bar again from empty.
	/// </summary>
	public void SetProgressBarPercentage(float percentage)
	{
		float fraction = percentage > 1f ? percentage - 1f : percentage;
		_percentage = Mathf.Clamp01(fraction);
		_progressBar.fillAmount = _percentage;
		_progressText.text = Mathf.RoundToInt(_percentage * 100f) + "%";
	}

	public void SetInfoTextId(string infoId)
	{
		_infoText.ChangeLanguageText(infoId);
	}

	public void SetTopInfoText(string text)
	{
		_topInfoText.text = text;
		_topInfoText.gameObject.SetActive(!string.IsNullOrEmpty(text));
	}

	public void SetLoadingImage(Sprite image)
	{
		_loadingImage.sprite = image;
	}

	public void ResetLoadingImage()
	{
		_loadingImage.sprite = _defaultLoadingSprite;
	}
	#endregion
}
