using System;
using System.Collections.Generic;

/// <summary>
/// One entry of the material presets tree shown by the colour panel, read from the Resources file
/// Materials/MaterialsToJson (JsonHelper.FromJson&lt;MaterialElement&gt;). A folder holds children in
/// _ListMaterialElement; a leaf holds its material. The "back" entry of an opened folder is a
/// folder wrapping the parent list, with _isBackButton set.
/// </summary>
[Serializable]
public class MaterialElement
{
	public string _name;
	public bool _isFolder;
	public ModelEditorMaterial _material;
	public List<MaterialElement> _ListMaterialElement = new List<MaterialElement>();
	public bool _isBackButton;

	[NonSerialized]
	private bool _isSelected;
	public bool IsSelected
	{
		get { return _isSelected; }
		set { _isSelected = value; }
	}

	public MaterialElement()
	{
	}

	public MaterialElement(string name, bool isFolder, ModelEditorMaterial material, List<MaterialElement> listMaterialElement, bool isBackButton = false)
	{
		_name = name;
		_isFolder = isFolder;
		_material = material;
		_ListMaterialElement = listMaterialElement ?? new List<MaterialElement>();
		_isBackButton = isBackButton;
	}
}
