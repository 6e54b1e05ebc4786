using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the tree view: fold arrow, part name, visibility toggle and the selection and
/// animation-selection highlights. The tree view owns the state; the row only shows it and
/// reports clicks.
/// </summary>
public class TreeViewNodeView : MonoBehaviour
{
	[SerializeField]
	private Button _selectButton;
	[SerializeField]
	private Button _foldButton;
	[SerializeField]
	private Toggle _visibilityToggle;
	[SerializeField]
	private TextMeshProUGUI _nameText;
	[SerializeField]
	private GameObject _selectedBackground;
	[SerializeField]
	private GameObject _animationSelectedBackground;
	[SerializeField]
	private float _indentWidth = 15f;

	public void Init(int depth, Callback onClickSelect, Callback onClickFold, Callback<bool> onVisibilityChanged)
	{
		_nameText.rectTransform.offsetMin = new Vector2(depth * _indentWidth, _nameText.rectTransform.offsetMin.y);

		_selectButton.onClick.RemoveAllListeners();
		_selectButton.onClick.AddListener(() => onClickSelect());
		_foldButton.onClick.RemoveAllListeners();
		_foldButton.onClick.AddListener(() => onClickFold());
		_visibilityToggle.onValueChanged.RemoveAllListeners();
		_visibilityToggle.onValueChanged.AddListener((bool isVisible) => onVisibilityChanged(isVisible));
	}

	public void SetName(string name)
	{
		_nameText.text = name;
	}

	/// <summary>
	/// A leaf has no fold arrow.
	/// </summary>
	public void SetFoldState(bool hasChildren, bool isFolded)
	{
		_foldButton.gameObject.SetActive(hasChildren);
		_foldButton.transform.localRotation = Quaternion.Euler(0f, 0f, isFolded ? 0f : -90f);
	}

	/// <summary>
	/// Shows the part's state without raising the toggle's event.
	/// </summary>
	public void SetVisibleState(bool isVisible)
	{
		_visibilityToggle.Set(isVisible, false);
	}

	public void SetSelected(bool isSelected)
	{
		_selectedBackground.SetActive(isSelected);
	}

	public void SetAnimationSelected(bool isSelected)
	{
		_animationSelectedBackground.SetActive(isSelected);
	}
}
