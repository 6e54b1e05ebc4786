using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Header of the settings menu's selection section: name of the selected part and the button
/// hiding (deleting from the page) the selection.
/// </summary>
public class UISelectionPanel : AbstractUIPanelExternalViewer
{
	[SerializeField] private TextMeshProUGUI _titleSelectionText;
	[SerializeField] private Button _deleteButton;

	private void Awake()
	{
		_deleteButton.onClick.AddListener(OnClickDeleteSelection);
	}

	public void SetTitleSelection(string title)
	{
		_titleSelectionText.SetText(ShotenNameInTwo(title));
	}

	/// <summary>
	/// The button is only usable with something selected.
	/// </summary>
	public void UpdateDeleteButton()
	{
		var selection = AbstractControler.AbstractInstance.GetSelectionList();
		_deleteButton.interactable = selection != null && selection.Count > 0;
	}

	public void OnClickDeleteSelection()
	{
		var selection = AbstractControler.AbstractInstance.GetSelectionList();
		if (selection == null || selection.Count == 0)
		{
			return;
		}

		AbstractControler.AbstractInstance.ReloadVirtualSelectedObject();
		AbstractControler.AbstractInstance.HideShowObjectSelected(true);
		AbstractView.AbstractInstance.UpdateTreeView();
		SetCurrentPageAsModified();
		UpdateDeleteButton();
	}
}
