using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the colour panel's material grid: a folder (opens its children), the "back" entry
/// (a folder wrapping the parent level) or a material (applied to the selection).
/// </summary>
public class MaterialIconViewEditor : MonoBehaviour
{
	[SerializeField]
	private Button _button;
	[SerializeField]
	private TextMeshProUGUI _nameText;
	[SerializeField]
	private GameObject _folderIcon;
	[SerializeField]
	private GameObject _selectedBackground;

	private MaterialElement _materialElement;
	private UIColorPanel _colorPanel;

	public void Init(MaterialElement materialElement, UIColorPanel colorPanel)
	{
		_materialElement = materialElement;
		_colorPanel = colorPanel;

		// Names are paths ("Metal\Steel"): the last part is shown.
		string name = materialElement._name ?? string.Empty;
		int separator = name.LastIndexOf('\\');
		_nameText.text = separator >= 0 ? name.Substring(separator + 1) : name;
		_folderIcon.SetActive(materialElement._isFolder);
		_selectedBackground.SetActive(materialElement.IsSelected);

		// Folder levels are listed as rows, material levels as a grid of icons (the back entry
		// sits outside the grid).
		if (!materialElement._isBackButton)
		{
			colorPanel.SetMaterialsContainerSizeLarge(materialElement._isFolder);
		}

		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(OnClickMaterialIcon);
	}

	public void OnClickMaterialIcon()
	{
		if (_materialElement._isFolder)
		{
			_colorPanel.OnClickMaterialPresetButton(_materialElement);
		}
		else if (_materialElement._material != null)
		{
			_colorPanel.OnClickMaterialPresetButton(_materialElement._material);
		}
	}
}
