/*
 * Builds a scrollable list of row prefabs and keeps them in creation order. Each row is told its
 * position at creation, and a click on it selects that row, runs the caller's callback and then
 * highlights only that row. Clearing destroys every row, so numbering starts again at 0. Scrolling
 * uses the row's local y position through the custom scroll handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicListSettingMenuExternalView : MonoBehaviour
{
    [SerializeField] private GameObject _parentContainerList = null;
    [SerializeField] private GameObject _basicElementList = null;
    [SerializeField] private ScrollRectHandlerCustom _scrollRectHandlerCustom = null;

    private List<BasicElementListSettingMenuExternalView> _listOfBasicElement = new List<BasicElementListSettingMenuExternalView>();
    public List<BasicElementListSettingMenuExternalView> ListOfBasicElement { get { return _listOfBasicElement; } }

    public void InstantiateFullElementList(string name, Callback<int> callbackRemove,  Callback<int> callbackSelected, 
        bool isSelected = false, bool isSelectable = true, bool isActiveIcon = false, Sprite iconSprite = null)
    {
        // The new row is added to the end of the list, so the IndexOf call below gives Count - 1
        // (for example, 0 for the first row).
        BasicElementListSettingMenuExternalView instance = Instantiate(_basicElementList, _parentContainerList.transform)
            .GetComponent<BasicElementListSettingMenuExternalView>();
        _listOfBasicElement.Add(instance);

        // The wrapper runs the caller's callback first and then moves the highlight, so the caller
        // sees the previous selection state.
        Callback<int> callbackElementListSelected =(int index) => { 
            if(callbackSelected != null)
            {
                callbackSelected.Invoke(index);
            }
            HightlightBlueElementList(index);
        };
        instance.SetUpElementList(_listOfBasicElement.IndexOf(instance), name, callbackRemove, callbackElementListSelected, isActiveIcon, iconSprite, isSelected, isSelectable);

    }

    public float NumberOfElementInList()
    {
        return _listOfBasicElement.Count;
    }

    /// <summary>
    /// Every row is updated, so exactly one row is highlighted when the index is in range, and none
    /// otherwise.
    /// </summary>
    public void HightlightBlueElementList(int index)
    {

        for(int i = 0; i < _listOfBasicElement.Count; i++)
        {
            _listOfBasicElement[i].SetElementAsSelected(i == index);
        }
    }

    public void ClearList()
    {
        for(int i = 0; i < _listOfBasicElement.Count; i++)
        {
            Destroy(_listOfBasicElement[i].gameObject);
        }
        _listOfBasicElement.Clear();
    }
    public void ForceScrollToCurentElement(int index, bool isTempNeed = false)
    {
        // The deferred path waits two end-of-frame points before it reads the row position.
        if(isTempNeed){
             StartCoroutine(ScrollToCurentElementCoroutine(index));
        }
        else{
            ScrollToCurentElement(index);
        }
    }

    private void ScrollToCurentElement(int  index){
        // The handler is recalculated even when the index is -1; only a non-negative index
        // scrolls.
        _scrollRectHandlerCustom.RecalculValue();

        if (index > -1)
        {
            // The index must be below the row count, because it indexes the list directly.
            _scrollRectHandlerCustom.CalculPosYContentWithTemp(_listOfBasicElement[index].GetComponent<RectTransform>().localPosition.y);
        }
    }

    private IEnumerator ScrollToCurentElementCoroutine(int index)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ScrollToCurentElement(index);
    }
}
