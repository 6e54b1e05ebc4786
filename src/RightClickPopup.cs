using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Context menu of the current selection, opened by a right click at the mouse position. A pinned
/// menu stays open when the user clicks or drags elsewhere.
/// </summary>
public class RightClickPopup : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private GameObject _popupWindow;
	[SerializeField]
	private Toggle _pinToggle;
	[SerializeField]
	private UIColorPanel _colorPanel;

	private bool _isInPopup = false;
	private bool _isPinned = false;
	private Vector2 _openPosition;

	private void Awake()
	{
		_pinToggle.SetIsOnWithoutNotify(false);
		_pinToggle.onValueChanged.AddListener(OnClickPinPopup);
		_popupWindow.SetActive(false);
		_colorPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Opening places the menu at the mouse; closing also unpins it.
	/// </summary>
	public void ShowPopupWindow(bool setVisible = true)
	{
		if (setVisible)
		{
			_openPosition = Input.mousePosition;
			_popupWindow.SetActive(true);
			RepositionUIPopUp();
		}
		else
		{
			_popupWindow.SetActive(false);
			_colorPanel.gameObject.SetActive(false);
			_isInPopup = false;
			_isPinned = false;
			_pinToggle.SetIsOnWithoutNotify(false);
		}
	}

	/// <summary>
	/// Places the menu's top-left corner at the opening point and keeps the whole menu on screen,
	/// e.g. after its content changed size.
	/// </summary>
	public void RepositionUIPopUp()
	{
		if (!IsPopupVisible())
		{
			return;
		}

		RectTransform rectTransform = _popupWindow.GetComponent<RectTransform>();
		float scale = AbstractView.AbstractInstance.GetCanvasTransform() != null ? AbstractView.AbstractInstance.GetRatioCanvasScale() : 1f;
		float width = rectTransform.rect.width * scale;
		float height = rectTransform.rect.height * scale;

		float x = Mathf.Clamp(_openPosition.x, 0f, Mathf.Max(0f, Screen.width - width));
		float y = Mathf.Clamp(_openPosition.y, Mathf.Min(height, Screen.height), Screen.height);
		// The position is the top-left corner of the menu.
		rectTransform.position = new Vector3(x + width * rectTransform.pivot.x, y - height * (1f - rectTransform.pivot.y), 0f);
	}

	/// <summary>
	/// The colour panel of the selection (with the materials in the model viewer).
	/// </summary>
	public void OnClickColorButton()
	{
		_colorPanel.gameObject.SetActive(true);
		_colorPanel.SetPanel((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects);
	}

	public bool IsPopupVisible()
	{
		return _popupWindow.activeSelf;
	}

	public bool IsInPopUp()
	{
		return _isInPopup;
	}

	public bool IsPopupPingled()
	{
		return _isPinned;
	}

	public void OnClickPinPopup(bool pin)
	{
		_isPinned = pin;
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		_isInPopup = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		_isInPopup = false;
	}
}
