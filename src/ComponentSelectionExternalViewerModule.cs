using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part selection of the external viewer: a click selects a part (Ctrl+click adds or removes it),
/// a click in the void clears the selection, a right click selects the part under the mouse. While
/// a measure or an annotation is being placed the clicks belong to that tool. In transform mode
/// the selected parts are the targets of the gizmo. The settings menu follows the selection.
/// </summary>
public class ComponentSelectionExternalViewerModule : AbstractComponentSelectionModule
{
	public override void Init()
	{
		base.Init();
		CreateVirtualSelectedObject();
	}

	#region Clicks

	protected override void OnLeftClickOnObject(GameObject gameObject)
	{
		if (IsToolUsingClicks())
			return;

		List<Object3DElement> before = new List<Object3DElement>(_selectionList);
		if (gameObject == null)
		{
			if (!IsMultiSelectionKey())
				AbstractControler.AbstractInstance.DeselectAllSelectedObjects();
		}
		else
		{
			Object3DElement element = AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject);
			if (element == null)
				return;
			if (IsMultiSelectionKey())
				AddToSelection(element);
			else
				AbstractControler.AbstractInstance.DeselectAllSelectedAndSelectObjects(element);
		}
		SelectionChanged(before);
	}

	protected override void OnRightClickOnObject(GameObject gameObject)
	{
		if (gameObject == null || IsToolUsingClicks())
			return;
		Object3DElement element = AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject);
		if (element == null || _selectionList.Contains(element))
			return;
		List<Object3DElement> before = new List<Object3DElement>(_selectionList);
		AbstractControler.AbstractInstance.DeselectAllSelectedAndSelectObjects(element);
		SelectionChanged(before);
	}

	private static bool IsToolUsingClicks()
	{
		ControlerExternalViewer controler = ControlerExternalViewer.Instance;
		return controler != null && (controler.IsRulerModuleActive() || controler.IsAnnotationModuleActive());
	}

	private static bool IsMultiSelectionKey()
	{
		return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
	}

	/// <summary>
	/// Updates the virtual object, the tree view, the gizmo targets (parts that left or joined the
	/// selection) and the settings menu.
	/// </summary>
	private void SelectionChanged(List<Object3DElement> before)
	{
		ReloadVirtualSelectedObject();
		AbstractControler.AbstractInstance.SelectItemInTreeView();

		ViewExternalViewer view = ViewExternalViewer.Instance;
		if (view == null)
			return;
		if (view.IsTransformModeEnable())
		{
			foreach (Object3DElement element in before)
			{
				if (element != null && element.GetGameObject() != null && !_selectionList.Contains(element))
					view.AddRemoveGameobjectToTranformGizmoSelection(element.GetGameObject(), false);
			}
			foreach (Object3DElement element in _selectionList)
			{
				if (element != null && element.GetGameObject() != null && !before.Contains(element))
					view.AddRemoveGameobjectToTranformGizmoSelection(element.GetGameObject(), true);
			}
		}
		view.UpdateSettingMenuWithCurrentSelection();
	}

	#endregion

	#region Virtual selected object

	public override void CreateVirtualSelectedObject()
	{
		if (_virtualSelectedObject == null)
			_virtualSelectedObject = new Object3DElementEditor();
		ComponentSelectionEditorModule.FillVirtualObject((Object3DElementEditor)_virtualSelectedObject, _selectionList);
		base.CreateVirtualSelectedObject();
	}

	public override void HideShowObjectSelected(bool forceHideIfAtLeastOneIsShow = false, bool updateXml = false)
	{
		if (_virtualSelectedObject == null)
			CreateVirtualSelectedObject();
		base.HideShowObjectSelected(forceHideIfAtLeastOneIsShow, updateXml);
	}

	public override void ChangeSelection(Object3DElement.ObjectParam param)
	{
		if (_virtualSelectedObject == null)
			CreateVirtualSelectedObject();
		base.ChangeSelection(param);
		if (param == Object3DElement.ObjectParam.material)
		{
			foreach (Object3DElementEditor element in _selectionList)
			{
				// the selection's material reset resets each part's
				if (!_virtualSelectedObject.IsMaterialed())
				{
					element.SetIsMaterialed(false);
					element.SetMaterialedMaterial(null, true);
				}
				ModelExternalViewer.Instance.UpdateModelSceneData(element, param);
			}
		}
	}

	#endregion
}
