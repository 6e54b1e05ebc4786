/*
 * Lists the current page's cameras, labelled with a localized word and a one-based number. Row
 * removal and selection, plus the first, previous, next and last navigation buttons, all go
 * through ControlerExternalViewer. New and save actions mark the page as modified before changing
 * it.
 */
using UnityEngine;

public class UICamerasPanelExternalViewer : AbstractUIPanelExternalViewer
{
    [SerializeField] UINavigationButton _navigationButton;
    [SerializeField] GameObject _saveButtonGameObject;

    public void SetCameras(int nbCamera, int indexCameraSelected){
        if (_genericListExternalView == null) { InstanceGenericList(1); }
        ClearList();
    
        for (int i = 0; i < nbCamera; i++)
            InstantiateElementList(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Camera") + " " + (i + 1), RemoveCameraWithIndexInCurrentPage, SelectCameraWithIndexInCurrentPage, i == indexCameraSelected);
        // The save button is shown only when at least one camera exists.
        _saveButtonGameObject.SetActive(nbCamera > 0);
        // The callbacks capture this call's count and index. With 4 cameras and index 1, they
        // select 0, 0, 2 and 3. They stay as set until SetCameras runs again.
        _navigationButton.InitCallBack(
                () => { SelectCameraWithIndexInCurrentPage(0); },
                () => { SelectCameraWithIndexInCurrentPage(indexCameraSelected - 1); },
                () => { SelectCameraWithIndexInCurrentPage(indexCameraSelected + 1); },
                () => { SelectCameraWithIndexInCurrentPage(nbCamera - 1); }
            );
        _navigationButton.CheckButtonIsInteractable(nbCamera, indexCameraSelected); 
    }

    public void OnClickNewCameraButton(){
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.AddNewCameraInCurrentPage();
        // After adding a camera, this scrolls to the static ModelSceneCamera index as the
        // controller left it.
        ForceScrollToCurentElement(ModelSceneCamera.m_cameraPositionIndex, false);
    }

    public void OnClickSaveCameraButton(){
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.UpdateCurrentCameraPositionInCurrentPage();
    }

    private void RemoveCameraWithIndexInCurrentPage(int index){
        SetCurrentPageAsModified();
        ControlerExternalViewer.Instance.RemoveCameraWithIndexInCurrentPage(index);
    }

    private void SelectCameraWithIndexInCurrentPage(int index){
        // The controller switches the camera first, and the list then scrolls to that row without
        // the temp flag.
        ControlerExternalViewer.Instance.ChangeCameraWithIndexInCurrentPage(index);
        ForceScrollToCurentElement(index, false);
    }
}
