using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Part selection of the step editor and the model viewer: a click selects a part (Ctrl+click adds
/// or removes it), a click in the void clears the selection, a right click selects the part under
/// the mouse for the context menu. It also keeps the parts the step animation acts on (the
/// animation selection) with their own virtual object.
/// </summary>
public class ComponentSelectionEditorModule : AbstractComponentSelectionModule
{
	private List<Object3DElement> _animationSelectedList = new List<Object3DElement>();
	private Object3DElement _virtualAnimatedObject;

	/// <summary> The element standing for the animation selection. </summary>
	public Object3DElement VirtualAnimatedObject
	{
		get
		{
			if (_virtualAnimatedObject == null)
				ReloadVirtualAnimatedObject();
			return _virtualAnimatedObject;
		}
	}

	public override void Init()
	{
		base.Init();
		CreateVirtualSelectedObject();
		ReloadVirtualAnimatedObject();
	}

	#region Clicks

	protected override void OnLeftClickOnObject(GameObject gameObject)
	{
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
		ReloadVirtualSelectedObject();
		AbstractControler.AbstractInstance.SelectItemInTreeView();
	}

	/// <summary>
	/// A right click on a part outside the selection selects it alone; on a selected part it keeps
	/// the selection, which the context menu then acts on.
	/// </summary>
	protected override void OnRightClickOnObject(GameObject gameObject)
	{
		if (gameObject == null)
			return;
		Object3DElement element = AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject);
		if (element == null || _selectionList.Contains(element))
			return;
		AbstractControler.AbstractInstance.DeselectAllSelectedAndSelectObjects(element);
		ReloadVirtualSelectedObject();
		AbstractControler.AbstractInstance.SelectItemInTreeView();
		// the context menu opens on the part it now acts on
		AbstractView.AbstractInstance.ShowPopupWindow();
	}

	private static bool IsMultiSelectionKey()
	{
		return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
	}

	#endregion

	#region Virtual selected object

	public override void CreateVirtualSelectedObject()
	{
		if (_virtualSelectedObject == null)
			_virtualSelectedObject = new Object3DElementEditor();
		FillVirtualObject((Object3DElementEditor)_virtualSelectedObject, _selectionList);
		base.CreateVirtualSelectedObject();
		// the centre of the selection is where "centre on the selection" aims
		if (_selectionList.Count > 0)
			m_selectionCenter = CalculateBoundsForCurrentSelection().center;
	}

	public override void HideShowObjectSelected(bool forceHideIfAtLeastOneIsShow = false, bool updateXml = false)
	{
		if (_virtualSelectedObject == null)
			CreateVirtualSelectedObject();
		base.HideShowObjectSelected(forceHideIfAtLeastOneIsShow, updateXml);
	}

	/// <summary>
	/// A material given to the selection, or taken off it, is written into the current step (the
	/// default state in the model viewer).
	/// </summary>
	public override void ChangeSelection(Object3DElement.ObjectParam param)
	{
		if (_virtualSelectedObject == null)
			CreateVirtualSelectedObject();
		base.ChangeSelection(param);
		if (param != Object3DElement.ObjectParam.material)
			return;
		foreach (Object3DElementEditor element in _selectionList)
		{
			if (!_virtualSelectedObject.IsMaterialed())
			{
				element.SetIsMaterialed(false);
				element.SetMaterialedMaterial(null, true);
			}
			ModelEditor.Instance.UpdateModelSceneData(element, param);
		}
	}

	/// <summary>
	/// The virtual object stands for the list: its selections are the list, its material state is
	/// the one of the first element, and it has no part of its own when the list is empty.
	/// </summary>
	public static void FillVirtualObject(Object3DElementEditor virtualObject, List<Object3DElement> list)
	{
		virtualObject.m_selection = list;
		Object3DElementEditor first = list.Count > 0 ? list[0] as Object3DElementEditor : null;
		if (list.Count == 0)
			virtualObject.SetGameObject(null, false);
		virtualObject.SetIsMaterialed(first != null && first.IsMaterialed());
		virtualObject.SetMaterialedMaterial(first != null ? first.GetMaterialedMaterial() : null, false);
		virtualObject.m_isNotMasked = list.Count == 0 || !list.Exists(e => e != null && e.IsMasked());
	}

	#endregion

	#region Animation selection

	public void AddToAnimationSelected(GameObject gameObject)
	{
		AddToAnimationSelected(AbstractControler.AbstractInstance.GetObject3DElementForGameObject(gameObject));
	}

	/// <summary>
	/// Adds the part to the animation selection, or removes it when it is already there.
	/// </summary>
	public void AddToAnimationSelected(Object3DElement element)
	{
		if (element == null)
			return;
		if (_animationSelectedList.Contains(element))
			_animationSelectedList.Remove(element);
		else
			_animationSelectedList.Add(element);
	}

	public void RemoveToAnimationSelected(Object3DElement element)
	{
		_animationSelectedList.Remove(element);
	}

	/// <summary>
	/// Replaces the first part of the animation selection.
	/// </summary>
	public void SetAnimationSelected(Object3DElement element)
	{
		if (_animationSelectedList.Count > 0)
			_animationSelectedList[0] = element;
		else
			_animationSelectedList.Add(element);
		_animationSelectedList.RemoveAll(e => e == null);
		ReloadVirtualAnimatedObject();
	}

	public void DeselectAnimationSelected()
	{
		_animationSelectedList.Clear();
		ReloadVirtualAnimatedObject();
	}

	public List<Object3DElement> GetAnimationSelectedList()
	{
		return _animationSelectedList;
	}

	/// <summary>
	/// Rebuilds the element standing for the animation selection, named like the selection one.
	/// </summary>
	public void ReloadVirtualAnimatedObject()
	{
		if (_virtualAnimatedObject == null)
			_virtualAnimatedObject = new Object3DElementEditor();
		Object3DElementEditor virtualObject = (Object3DElementEditor)_virtualAnimatedObject;
		FillVirtualObject(virtualObject, _animationSelectedList);
		if (_animationSelectedList.Count == 1)
		{
			Object3DElement element = _animationSelectedList[0];
			virtualObject.SetName(element.GetName());
			virtualObject.SetHasMesh(element.HasMesh());
			virtualObject.SetParentModel(element.GetParentModel());
			virtualObject.SetGameObject(element.GetGameObject(), true);
		}
		else
		{
			virtualObject.SetName(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_MultiSelection"));
			virtualObject.SetHasMesh(_animationSelectedList.Count > 0 && _animationSelectedList[0].HasMesh());
			if (_animationSelectedList.Count > 0)
			{
				virtualObject.SetParentModel(_animationSelectedList[0].GetParentModel());
				virtualObject.SetGameObject(_animationSelectedList[0].GetGameObject(), false);
			}
		}
	}

	#endregion
}
