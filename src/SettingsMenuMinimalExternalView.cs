/*
 * Shows a compact page and camera stepper. Its arrow buttons ask the controller to move by +1 or
 * -1, and the controller then calls SetPageMinimal and SetCameraMinimal with a count and a
 * zero-based index. Those setters show the index one-based and enable each arrow only when a step
 * in that direction exists. The menu is anchored at the lower-left corner with a fixed offset,
 * which MoveMinimalMenuWithTreeView shifts right by a tree view's width.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SettingsMenuMinimalExternalView : AbstractWindowView
{
    //start position 40, 28
    Vector2 _defaultPositionNonMobile = new Vector2(40, 28);
    
    [SerializeField] Button _previousPageButton;
    [SerializeField] Button _nextPageButton;

    [SerializeField] Button _previousCameraButton;
    [SerializeField] Button _nextCameraButton;

    [SerializeField] TextMeshProUGUI _currentPage;
    [SerializeField] TextMeshProUGUI _currentCamera;

    public void OnClickOpenNextPage(){
        ControlerExternalViewer.Instance.OpenPageWithAdding(1);
    }

    public void OnClikcOpenPreviousPage(){
        ControlerExternalViewer.Instance.OpenPageWithAdding(-1);
    }

    public void OnClickOpenNextCamera(){
        ControlerExternalViewer.Instance.ChangeCameraWithAddingInCurrentPage(1);
    }

    public void OnClikcOpenPreviousCamera(){
        ControlerExternalViewer.Instance.ChangeCameraWithAddingInCurrentPage(-1);
    }

    public void SetPageMinimal(int numberPages, int currentPageSelected){
        // Displays a one-based number, so index 0 shows "1".
        _currentPage.text = (currentPageSelected + 1).ToString();
        CheckButtonPageInteractable(numberPages, currentPageSelected);
    }

    public void SetCameraMinimal(int nbCamera, int indexCameraSelected){
        // Shows an empty label when no camera is selected (negative index) or the page has no
        // cameras. Otherwise index 2 shows "3".
        _currentCamera.text = indexCameraSelected < 0 || nbCamera == 0 ? "" : (indexCameraSelected+1).ToString();
        CheckButtonCameraIsInteractable(nbCamera, indexCameraSelected);
    }

    public void SetTranformpositionSettingMenuMinimal(){
        // Pivot and both anchors are set to the lower-left corner, so the default (40, 28) is
        // measured from that corner.
        transform.GetComponent<RectTransform>().pivot = Vector2.zero;
        transform.GetComponent<RectTransform>().anchorMax = Vector2.zero;
        transform.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        transform.GetComponent<RectTransform>().anchoredPosition = _defaultPositionNonMobile;
    }

    public void MoveMinimalMenuWithTreeView(float widthTreeView){
        // Keeps the default vertical offset and adds the tree view width to the horizontal one.
        // For example, a width of 300 gives (340, 28).
        transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(widthTreeView + _defaultPositionNonMobile.x, _defaultPositionNonMobile.y);
    }

    private void CheckButtonPageInteractable(int numberPages, int currentPageSelected){
        // Example: with 3 pages and index 2, previous is enabled and next is disabled because 2 +
        // 1 is not below 3.
        if(numberPages > 0){
            _previousPageButton.interactable = currentPageSelected >= 1;
            _nextPageButton.interactable = currentPageSelected + 1 < numberPages;
        } else {
            _previousPageButton.interactable = false;
            _nextPageButton.interactable = false;
        }
    }

    private void CheckButtonCameraIsInteractable(int nbCamera, int indexCameraSelected){
        // Both camera arrows stay disabled unless there are at least two cameras. Example: with 4
        // cameras and index 3, only previous is enabled.
        if(nbCamera > 1){
            _previousCameraButton.interactable = indexCameraSelected > 0;
            _nextCameraButton.interactable = indexCameraSelected < nbCamera - 1;
        } else {
            _previousCameraButton.interactable = false;
            _nextCameraButton.interactable = false;
        }
    }
}
