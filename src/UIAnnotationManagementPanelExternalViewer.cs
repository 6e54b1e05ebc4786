/*
 * Lists the current page's annotations and keeps the selected index, which is -1 when none is
 * selected. Each row is labelled with the annotation's first two strings, each shortened to 12,
 * joined by " - ". Selecting a row or removing one notifies the footer annotation view through
 * ViewExternalViewer.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAnnotationManagementPanelExternalViewer : AbstractUIPanelExternalViewer
{
    private int _currentAnnotationSelected = -1;

    public int AnnotationSelected {
        get{
            return _currentAnnotationSelected;
        }
    }
    
    public void SetAnnotations(List<List<string>> annotations){
        // The list is created on first use. Each inner list needs at least two strings, and the
        // row at the stored index is marked selected.
        if (_genericListExternalView == null) { InstanceGenericList(1); }
        ClearList();
        for (int i = 0; i < annotations.Count; i++)
            InstantiateElementList(ShotenNameInTwo(annotations[i][0],12) + " - " + ShotenNameInTwo(annotations[i][1],12), RemoveAnnotation, SelectAnnotation, _currentAnnotationSelected == i );
    }

    public void ForceSelectAnnotationIndex(int index){
        _currentAnnotationSelected = index;
        // Unlike row selection, a forced selection highlights the row in the list and does not
        // notify the footer.
        SelectElementIndexInList(index);
        ForceScrollToCurentElement(index, true);
    }

    public void ResetSelectedAnnotation(){
        _currentAnnotationSelected = -1;
    }

    private void SelectAnnotation(int index){
        _currentAnnotationSelected = index;
        ViewExternalViewer.Instance.SelectAnnotationIndexForFooterAnnotation();
        ForceScrollToCurentElement(index, true);
    }

    private void RemoveAnnotation(int index){
        // Keeps the stored index pointing at the same annotation after a removal. With 3 selected,
        // removing 1 gives 2, removing 3 gives -1 and removing 5 leaves 3.
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.RemoveAnimationOfTypeWithIndexInCurrentPage(AnimationType.Annotation, index);
        if(_currentAnnotationSelected == index){
            _currentAnnotationSelected = -1;
        } else if(_currentAnnotationSelected > index){
            _currentAnnotationSelected--;
        }
        ViewExternalViewer.Instance.SelectAnnotationIndexForFooterAnnotation();
    }
}
