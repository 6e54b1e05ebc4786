/*
 * Drives the page-management panel by rebuilding the page list with the current page selected,
 * wiring the first/previous/next/last buttons, and turning clicks into controller calls.
 * Duplicate, new and open go through CheckAndDisplayPopupIfModificationInCurrentPage, and delete
 * goes through AskUserValidationPopup. In each case the controller call is wrapped in a delegate
 * rather than run directly. After duplicating, adding or opening a page, the list scrolls toward
 * the relevant index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Image = UnityEngine.UI.Image;

public class UIPageManagementPanelExternalViewer : AbstractUIPanelExternalViewer
{
    #region editable attribute
    [SerializeField] private UINavigationButton _navigationButton;
    #endregion

    #region public mehtod
    /// <summary>
    /// Example with 5 pages and currentPageSelected 2: row 2 is selected, first opens 0, previous
    /// 1, next 3 and last 4.
    /// </summary>
    public void SetPageList(List<string> pages, int currentPageSelected)
    {
        if (_genericListExternalView == null)
        {
            InstanceGenericList(1);
        }
        ClearList();

        for (int idx = 0; idx < pages.Count; idx++)
        {
            InstantiateElementList(pages[idx], OnClickDeletePageIndex, OnClickOpenPageIndex, idx == currentPageSelected, true);
        }

        // Each delegate captures pages and currentPageSelected from this call, so the buttons keep
        // these targets until SetPageList runs again.
        _navigationButton.InitCallBack(delegate { OnClickOpenPageIndex(0); },
                                       delegate { OnClickOpenPageIndex(currentPageSelected - 1); },
                                       delegate { OnClickOpenPageIndex(currentPageSelected + 1); },
                                       delegate { OnClickOpenPageIndex(pages.Count - 1); });

        // The callbacks above don't clamp their index. Whether each button is clickable at the
        // first or last page is left to CheckButtonIsInteractable.
        _navigationButton.CheckButtonIsInteractable(pages.Count, currentPageSelected, 1);
    }
    #endregion

    #region callback
    public void OnClickDuplicateButton()
    {
        CheckAndDisplayPopupIfModificationInCurrentPage(ControlerExternalViewer.Instance.DuplicateCurrentPage);
        // The index is read after the request is handed over, so it is whatever page is current at
        // that moment.
        ForceScrollToCurentElement(ControlerExternalViewer.Instance.GetCurrentPageIndex(), true);
    }

    public void OnClickNewPageButton()
    {
        CheckAndDisplayPopupIfModificationInCurrentPage(ControlerExternalViewer.Instance.AddAndOpenNewPage);
        ForceScrollToCurentElement(ControlerExternalViewer.Instance.GetCurrentPageIndex(), true);
    }
    #endregion

    #region list element callback
    private void OnClickDeletePageIndex(int index)
    {
        // The clicked index is captured, so the confirmed deletion targets that row.
        AskUserValidationPopup(delegate { ControlerExternalViewer.Instance.DeletePageIndex(index); });
    }

    private void OnClickOpenPageIndex(int index)
    {
        // Clicking the page that is already open does nothing, so no modification prompt appears.
        if (index != ControlerExternalViewer.Instance.GetCurrentPageIndex())
        {
            CheckAndDisplayPopupIfModificationInCurrentPage(delegate { ControlerExternalViewer.Instance.OpenPageIndex(index); });
            ForceScrollToCurentElement(index, false);
        }
    }
    #endregion
}
