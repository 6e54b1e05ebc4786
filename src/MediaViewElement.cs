using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One media button of a step (picture, movie, document, audio), or the step description entry of
/// the VR media list. A click opens the media through the view.
/// </summary>
public class MediaViewElement : MonoBehaviour
{
	[SerializeField]
	private Button _button;
	[SerializeField]
	private TextMeshProUGUI _nameText;

	private ModelSceneMediaMarker _media;
	private bool _isDescription = false;

	public void Init(ModelSceneMediaMarker media)
	{
		_media = media;
		_isDescription = false;
		_nameText.text = media.m_name;
		gameObject.name = "Media" + media.m_name;
		SetClickListener();
	}

	/// <summary>
	/// The description entry shows the step description text of the VR media list.
	/// </summary>
	public void InitDescription()
	{
		_media = null;
		_isDescription = true;
		_nameText.text = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Description");
		gameObject.name = "MediaDescription";
		SetClickListener();
	}

	public void OnClickMedia()
	{
		if (_isDescription)
		{
			UI3DVR ui3DVR = GetComponentInParent<UI3DVR>();
			if (ui3DVR != null)
			{
				ui3DVR.ShowDescriptionText();
			}
		}
		else if (_media != null)
		{
			AbstractView.AbstractInstance.OpenMedia(_media.m_name, _media.m_mediaType);
		}
	}

	private void SetClickListener()
	{
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnClickMedia);
	}
}
