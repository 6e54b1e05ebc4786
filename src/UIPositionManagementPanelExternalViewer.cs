/*
 * Lists the current page's saved part positions as shortened names, one per row. Deleting a row
 * flags the page modified and removes the transform setter at that index.
 */
using System.Collections.Generic;

public class UIPositionManagementPanelExternalViewer : AbstractUIPanelExternalViewer
{
    public void SetPositions(List<string> positionsName)
    {
        if (_genericListExternalView == null)
        {
            InstanceGenericList(1);
        }
        ClearList();

        for (int idx = 0; idx < positionsName.Count; idx++)
        {
            InstantiateElementList(ShotenNameInTwo(positionsName[idx],28,-1), RemovePositionPiece, null, false, false);
        }
    }

    private void RemovePositionPiece(int index)
    {
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.RemoveTransformSetterForIndexInCurrentPage(index);
    }
}
