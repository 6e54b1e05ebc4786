using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Popup listing the metadata (title: value) of one object. Several can be open at once; the view
/// keeps the list of open popups.
/// </summary>
public class MetadataPopupViewEditor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private TextMeshProUGUI _titleText;
	[SerializeField]
	private TextMeshProUGUI _contentText;
	[SerializeField]
	private Button _closeButton;

	private bool _isInPopup = false;
	private AbstractView _view;

	/// <summary>
	/// The view that keeps the list of open popups (the one that created this popup).
	/// </summary>
	private void Awake()
	{
		_view = AbstractView.AbstractInstance;
	}

	public void Init(string name, List<Metadata> metadatas)
	{
		_closeButton.onClick.RemoveAllListeners();
		_closeButton.onClick.AddListener(OnCloseButtonClick);
		_titleText.text = name;

		StringBuilder content = new StringBuilder();
		if (metadatas != null)
		{
			foreach (Metadata metadata in metadatas)
			{
				if (content.Length > 0)
				{
					content.Append("\n");
				}
				content.Append(metadata.Title).Append(": ").Append(metadata.Value);
			}
		}
		_contentText.text = content.ToString();
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The popup leaves the view's list when it is destroyed at the end of the frame, so closing
	/// every popup in one loop is safe.
	/// </summary>
	public void OnCloseButtonClick()
	{
		_isInPopup = false;
		Destroy(gameObject);
	}

	public bool IsInPopUp()
	{
		return _isInPopup;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_isInPopup = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_isInPopup = false;
	}

	private void OnDestroy()
	{
		if (_view != null)
		{
			_view.RemoveMetadataPopup(this);
		}
	}
}
