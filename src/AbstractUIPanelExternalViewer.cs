/*
 * Base behaviour for setting-menu panels that show one dynamic list: InstanceGenericList creates
 * the list prefab under this panel, and the other helpers then add rows, select them, clear them
 * and scroll through that one list. The add and scroll helpers dereference the list without a null
 * check, so InstanceGenericList must run first. Unsaved-change state lives on ViewExternalViewer;
 * the popup helpers read it or reset it before they run the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbstractUIPanelExternalViewer : MonoBehaviour
{
    [Header("Prefab inside panel")]
    [SerializeField] private GameObject _prefabGameObjectGenericListExternalViewer = null;
    /// <summary>
    /// Null until InstanceGenericList runs, and replaced on each later call.
    /// </summary>
    protected DynamicListSettingMenuExternalView _genericListExternalView = null;

    protected virtual void InstanceGenericList(int siblingIndex = 0)
    {
        _genericListExternalView = Instantiate(_prefabGameObjectGenericListExternalViewer, gameObject.transform).GetComponent<DynamicListSettingMenuExternalView>();
        // The sibling index puts the list among the panel's children, so 0 places it before any
        // existing children.
        _genericListExternalView.gameObject.transform.SetSiblingIndex(siblingIndex);
    }

    protected virtual void InstantiateElementList(string name, 
        Callback<int> callbackDelete = null, 
        Callback<int> callbackSelect = null, 
        bool isSelected = false,
        bool isSelectable = true)
    {
        _genericListExternalView.InstantiateFullElementList(name, callbackDelete, callbackSelect, isSelected, isSelectable);
    }

    /// <summary>
    /// Same as InstantiateElementList, but it turns the row icon on; the text then starts 20 units
    /// from the left.
    /// </summary>
    protected virtual void InstantiateElementListWithIcon(string name,
        Callback<int> callbackDelete = null,
        Callback<int> callbackSelect = null,
        bool isSelected = false,
        bool isSelectable = true,
        Sprite iconSprite = null)
    {
        _genericListExternalView.InstantiateFullElementList(name, callbackDelete, callbackSelect, isSelected, isSelectable, true, iconSprite);
    }

    /// <summary>
    /// Safe to call before InstanceGenericList; it destroys the row objects and leaves the list
    /// component in place.
    /// </summary>
    protected void ClearList()
    {
        if(_genericListExternalView != null)
        {
            _genericListExternalView.ClearList();

        }

    }

    /// <summary>
    /// Returns null when no list has been created yet, and otherwise returns the live list itself.
    /// </summary>
    protected List<BasicElementListSettingMenuExternalView> GetAllElementInList()
    {
        return _genericListExternalView?.ListOfBasicElement;
    }

    protected void SelectElementIndexInList(int index)
    {
        // If the list is null, the lifted comparison with a null count is false, so the loop does
        // not run. An index of -1 or any other out-of-range value deselects every row.
        for(int i = 0; i < _genericListExternalView?.ListOfBasicElement.Count; i++)
        {
            _genericListExternalView.ListOfBasicElement[i].SetElementAsSelected(i == index);

        }
    }

    public void ForceScrollToCurentElement(int index, bool isTempNeed = false)
    {
        // Scrolling happens only while the setting menu is open and this panel is active.
        if(ViewExternalViewer.Instance.SettingMenuIsOpen() && gameObject.activeSelf)
        {
            _genericListExternalView.ForceScrollToCurentElement(index, isTempNeed);
        }
    }

    protected void CheckAndDisplayPopupIfModificationInCurrentPage(Callback callback, string messageId = null)
    {
        // With unsaved changes, both popup actions clear the modified flag before calling back;
        // one action saves the page and the other restores it. Without changes, the callback runs
        // at once.
        if(ViewExternalViewer.Instance.HasCurrentPageModification)
        {
            AbstractView.AbstractInstance.ShowMessagePopup("INTERNALM3PSYSAZA_Warning", (messageId != null) ? messageId : "INTERNALM3PSYSAZA_SaveWarningPopUpExternal",
                () => { ControlerExternalViewer.Instance.SaveCurrentPage(); ViewExternalViewer.Instance.SetHasModificationCurrentPage(false); if (callback != null) callback(); },
                () => { ControlerExternalViewer.Instance.RestoreCurrentPage(); ViewExternalViewer.Instance.SetHasModificationCurrentPage(false); if (callback != null) callback(); },
                "INTERNALM3PSYSAZA_CancelModifications", "INTERNALM3PSYSAZA_Save");
        }
        else
        {
            if (callback != null) callback();
        }
    }

    protected void AskUserValidationPopup(Callback callback, string messageId = null){
        // Only the first action runs the callback; the second is null, so that choice just closes
        // the popup.
        AbstractView.AbstractInstance.ShowMessagePopup("INTERNALM3PSYSAZA_Warning", (messageId != null) ? messageId : "INTERNALM3PSYSAZA_SaveWarningPopUpExternal",
            callback, null,
            "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
    }

    protected void SetCurrentPageAsModified()
    {
        ViewExternalViewer.Instance.SetHasModificationCurrentPage(true);
    }

    protected string ShotenNameInTwo(string nameWantedShorten, int sizeToCut = 28, int letterLeftRight = -1)
    {
        // By default, half of sizeToCut is kept from each end; with 28 that is 14.
        if (letterLeftRight == -1)
        {
            letterLeftRight = Mathf.RoundToInt(sizeToCut / 2f);
        }

        if (!string.IsNullOrEmpty(nameWantedShorten))
        {
            // For a 40-character name with the defaults, this keeps the first 14 characters, adds
            // "[...]" and then the last 14 characters, giving 33 characters. Null, empty and
            // 28-character or shorter names come back unchanged.
            if (nameWantedShorten.Length > sizeToCut)
            {
                nameWantedShorten = nameWantedShorten
                    .Remove(letterLeftRight, nameWantedShorten.Length - letterLeftRight)
                    .Insert(letterLeftRight, "[...]" + nameWantedShorten.Substring(nameWantedShorten.Length - letterLeftRight, letterLeftRight));
            }
        }

        return nameWantedShorten;
    }
}
