/*
 * Runs a settings window with three independent groups of sub-panels: global settings, page
 * settings and selection editing. Each group is driven by one public enum field, and its private
 * Update method rebuilds what is visible from that field, so changing a field without calling the
 * matching Update leaves the UI stale. Refreshing the page group also sets the footer sandbox mode
 * and, for some panels, fills the panel from the controller's current page. The controller pushes
 * pages, cameras, positions, rulers and annotations in through the forwarding setters.
 * UpdateSelectionPanel mirrors the controller's current selection into the selection container.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class SettingsMenuExternalView : AbstractWindowView
{
    [Header("ExternalViewer parameter")]
    [Header("Global Setting")]
    [SerializeField] GameObject _globalSettingContainer;

    [Header("Children Global Setting")]
    [SerializeField] UIPageManagementPanelExternalViewer _pageManagementPanel;
    [SerializeField] protected UIPrintScreenPanel _printScreenPanel;

    [Space(3)]
    [Header("Page Setting")]
    [SerializeField] GameObject _pageSettingContainer;
    LayoutElement _pageSettingContainerLayoutElement;
    RectTransform _pageSettingContainerRectTransform;

    [Header("Children Page Setting")]
    [SerializeField] UIInformationsPanelExternalViewer _informationPanel;
    [SerializeField] UICamerasPanelExternalViewer _cameraPanel;
    [SerializeField] UIPositionManagementPanelExternalViewer _positionManagementgPanel;
    [SerializeField] UIMesureManagementPanelExternalViewer _mesureManagementgPanel;
    [SerializeField] UIAnnotationManagementPanelExternalViewer _annotationManagementgPanel;
    [SerializeField] protected UILightPanel _lightPanel;
    [SerializeField] protected UIEnvironmentPanel _environmentPanel;
    [SerializeField] protected UITransformPanel _transformPanel;

    [Header("Tab Button")]
    [SerializeField] GameObject _cameraTab;
    [SerializeField] GameObject _positionManagementgTab;
    [SerializeField] GameObject _mesureManagementgTab;
    [SerializeField] GameObject _annotationManagementgTab;
    [SerializeField] GameObject _lightTab;
    [SerializeField] GameObject _environmentTab;
    [SerializeField] GameObject _transformTab;

    [Header("Tool Tips Button")]
    [SerializeField] GameObject _cameraToolTips;
    [SerializeField] GameObject _transformToolTips;
    [SerializeField] GameObject _lightToolTips;
    [SerializeField] GameObject _environmentToolTips;
    [SerializeField] GameObject _positionToolTips;
    [SerializeField] GameObject _mesureToolTips;
    [SerializeField] GameObject _annotationToolTips;

    [Space(3)]
    [Header("Selection Change")]
    [SerializeField] GameObject _selectionContainer;

    [Header("Children Selection Change")]
    [SerializeField] UISelectionPanel _selectionPanel;
    [SerializeField] UIColorPanel _colorPanel;
    [SerializeField] Button _apperanceHeader;
    [SerializeField] GameObject _blackScreenCoverSettingMenu;

    public enum ExternalSettingGlobalPanel
    {
        None,
        PagesManagements,
        PrintScreenPanel
    }
    /// <summary>
    /// Works as a toggle: requesting the value that is already set returns it to None. Only
    /// PrintScreenPanel changes anything beyond the always-visible page management panel.
    /// </summary>
    public ExternalSettingGlobalPanel _externalSettingGlobalPanel = ExternalSettingGlobalPanel.None;

    public enum ExternalSettingPagePanel
    {
        None,
        Cameras,
        Transform,
        Light,
        Environment,
        PositionsManagements,
        MesuresManagements,
        Annotation
    }
    /// <summary>
    /// Starts at Cameras, so the first refresh in Start shows the camera panel and its tab and sets
    /// the sandbox mode to None.
    /// </summary>
    public ExternalSettingPagePanel _externalSettingPagePanel = ExternalSettingPagePanel.Cameras;
    /// <summary>
    /// Tracks the information panel apart from the enum. ShowSubPanelSettingInformation keeps it in
    /// step, so a later full page refresh restores the user's choice and does not reset it.
    /// </summary>
    bool _informationExternalSettingPagePanelIsOpen = true;

    public enum ExternalSelectionChangePanel
    {
        None,
        Appearance
    }
    public ExternalSelectionChangePanel _externalSelectionChangePanel = ExternalSelectionChangePanel.None;

    /// <summary>
    /// Caches the page setting container's components once, before Start.
    /// UpdateSizeParentSettingPagePanel relies on the RectTransform cached here.
    /// </summary>
    void Awake(){
        _pageSettingContainerLayoutElement = _pageSettingContainer.GetComponent<LayoutElement>();
        _pageSettingContainerRectTransform = _pageSettingContainer.GetComponent<RectTransform>();
    }

    protected override void Start()
    {
        // Applies the field defaults to every panel group before Init runs.
        UpdateAllPanel();
        Init();
    }

    /// <summary>
    /// Refreshes the global, page and selection groups in that order. The page step also sets the
    /// footer sandbox mode as a side effect.
    /// </summary>
    public void UpdateAllPanel(){
        UpdateSubPanelSettingGlobal();
        UpdateSubPanelSettingPage();
        UpdateSelectionPanel();
    }

    public override void OnClickOpenWindow()
    {
        base.OnClickOpenWindow();
        // The camera is resized after the base class has opened the window, so the resize sees the
        // new window state. The close override below does the same after closing.
        AbstractView.AbstractInstance.ResizeCamera();
    }

    public override void OnClickCloseWindow()
    {
        base.OnClickCloseWindow();
        AbstractView.AbstractInstance.ResizeCamera();
    }

    public void ShowHideSettingMenuGameObject(bool isShow){
        gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Page management is always shown. The print screen panel and the black cover share one
    /// condition, so they appear together. The cover is also switched by the selection methods, so
    /// whichever runs last decides its state.
    /// </summary>
    private void UpdateSubPanelSettingGlobal(){
        _pageManagementPanel.gameObject.SetActive(true);
        _printScreenPanel.gameObject.SetActive(_externalSettingGlobalPanel == ExternalSettingGlobalPanel.PrintScreenPanel);
        _blackScreenCoverSettingMenu.SetActive(_externalSettingGlobalPanel == ExternalSettingGlobalPanel.PrintScreenPanel);
    }

    /// <summary>
    /// Each page panel and its tab is active only when the enum matches it, so at most one is
    /// visible. The information panel follows its own flag instead of the enum.
    /// </summary>
    private void UpdateSubPanelSettingPage(){
        _informationPanel.gameObject.SetActive(_informationExternalSettingPagePanelIsOpen);
        _cameraPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Cameras);
        _positionManagementgPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.PositionsManagements);
        _mesureManagementgPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.MesuresManagements);
        _annotationManagementgPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Annotation);
        _lightPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Light);
        _environmentPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Environment);
        _transformPanel.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Transform);
        ShowHideTab();
        TooltipShowHide();

        // Every case sets a footer sandbox mode. Positions, measures and annotations map to the
        // Transform, Ruler and Annotation modes, and every other case maps to None. An int cast to
        // a value outside the enum matches no case, so the mode is left unchanged.
        switch (_externalSettingPagePanel){
            case ExternalSettingPagePanel.Cameras:
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.None);
                // Scrolls only when the current page has at least one camera position. The target
                // is the static ModelSceneCamera index, and true is passed as isTempNeed.
                if(ControlerExternalViewer.Instance.GetCameraPositionsNbInCurrentPage() > 0){
                    ForceScrollViewCameraToCurentElement(ModelSceneCamera.m_cameraPositionIndex, true);
                }
                break;
            case ExternalSettingPagePanel.Light:
                // Light, Environment and Transform all switch the camera to the "modelViewerView"
                // side view before their panel is filled from the current page.
                CameraManager.Instance.SideView("modelViewerView");
                _lightPanel.SetPanel(ControlerExternalViewer.Instance.GetModelLightInCurrentPage());
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.None);
                break;
            case ExternalSettingPagePanel.Environment:
                CameraManager.Instance.SideView("modelViewerView");
                _environmentPanel.SetPanel(ControlerExternalViewer.Instance.GetModelCameraInCurrentPage());
                _environmentPanel.CheckHighLightElementAndMoveScrollViewWithTemp();
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.None);
                break;
            case ExternalSettingPagePanel.Transform:
                CameraManager.Instance.SideView("modelViewerView");
                _transformPanel.InitPanel();
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.None);
                break;
            case ExternalSettingPagePanel.PositionsManagements:
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.Transform);
                break;
            case ExternalSettingPagePanel.MesuresManagements:
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.Ruler);
                break;
            case ExternalSettingPagePanel.Annotation:
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.Annotation);
                break;
            case ExternalSettingPagePanel.None:
                ViewExternalViewer.Instance.OpenModuleSandboxMode(FooterControlsViewExternalViewer.SandboxMode.None);
                break;
        }
    }

    /// <summary>
    /// The color panel is filled only when Appearance is open, at least one object is selected and
    /// the selection is not Collada-textured. In every other case it is only hidden or shown, with
    /// no new data.
    /// </summary>
    private void UpdateSubPanelSelectionChange(){
        _colorPanel.gameObject.SetActive(_externalSelectionChangePanel == ExternalSelectionChangePanel.Appearance);
        if(_externalSelectionChangePanel == ExternalSelectionChangePanel.Appearance &&
            AbstractControler.AbstractInstance.SelectedObjects != null &&
            AbstractControler.AbstractInstance.SelectedObjects.GetSelections().Count > 0 &&
            !AbstractControler.AbstractInstance.SelectedObjects.IsColladaTextured()){
            _colorPanel.SetPanel((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects);
            _colorPanel.ShowHideRenitializeButton(AbstractControler.AbstractInstance.SelectedObjects.IsMaterialed());
        }
    }

    /// <summary>
    /// Unlike ShowSubPanelPageSetting, this calls OnExitTransformPanel only when moving from
    /// Transform to a different panel, so forcing Transform again keeps the transform panel's
    /// session.
    /// </summary>
    public void ForceOpenSubPanel(ExternalSettingPagePanel externalSubPanelSetting, bool forceOpenPage = false){
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Transform &&
            externalSubPanelSetting != ExternalSettingPagePanel.Transform){
            _transformPanel.OnExitTransformPanel();
        }
        _externalSettingPagePanel = externalSubPanelSetting;  
        UpdateSubPanelSettingPage();
    }

    public void UpdateSettingMenuSaveButtonColor(bool hasModification){
        _informationPanel.ChangeColorButtonSave(hasModification);
    }

    public void ShowSubPanelGlobalSettings(ExternalSettingGlobalPanel subPanel){
        // Toggle example: with PrintScreenPanel open, requesting PrintScreenPanel sets None and
        // hides both the print screen panel and the black cover.
        _externalSettingGlobalPanel = _externalSettingGlobalPanel == subPanel ? ExternalSettingGlobalPanel.None : subPanel;
        UpdateSubPanelSettingGlobal();
    }

    public void ShowSubPanelPageSetting(ExternalSettingPagePanel subPanel){
        // There is no toggle here. Choosing the current panel re-runs its switch case, and leaving
        // Transform, or choosing Transform again, always calls OnExitTransformPanel first.
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Transform){
            _transformPanel.OnExitTransformPanel();
        }
        _externalSettingPagePanel = subPanel;
        UpdateSubPanelSettingPage();
    }

    public void ShowSubPanelSelection(ExternalSelectionChangePanel subPanel){
        // Toggles the same way as the global group. Choosing Appearance while it is open closes it
        // to None.
        _externalSelectionChangePanel = _externalSelectionChangePanel == subPanel ? ExternalSelectionChangePanel.None : subPanel;
        UpdateSubPanelSelectionChange();
    }

    /// <summary>
    /// Sets each active child's height to its LayoutElement preferredHeight and sets the
    /// container's height to the sum. For example, active children of 100 and 250 give a container
    /// of 350, while inactive children count as 0. GetComponentInChildren returns the container's
    /// own RectTransform, and iterating a Transform visits only its direct children. Every active
    /// child needs a LayoutElement. Widths are kept as they are.
    /// </summary>
    public void UpdateSizeParentSettingPagePanel(){
        float totalHeight = 0;
        foreach (RectTransform childRectTransform in _pageSettingContainer.GetComponentInChildren<RectTransform>())
        {
            if(childRectTransform.gameObject.activeSelf)
            {
                totalHeight += childRectTransform.GetComponent<LayoutElement>().preferredHeight;
                childRectTransform.sizeDelta = new Vector2(childRectTransform.rect.width, childRectTransform.GetComponent<LayoutElement>().preferredHeight);
            }
        }
        _pageSettingContainerRectTransform.sizeDelta = new Vector2(_pageSettingContainerRectTransform.rect.width, totalHeight);
    }

    /// <summary>
    /// The tabs follow the same one-active rule as the page panels, so the open panel's tab is the
    /// only one shown.
    /// </summary>
    private void ShowHideTab(){
        _cameraTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Cameras);
        _positionManagementgTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.PositionsManagements);
        _mesureManagementgTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.MesuresManagements);
        _annotationManagementgTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Annotation);
        _lightTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Light);
        _environmentTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Environment);
        _transformTab.gameObject.SetActive(_externalSettingPagePanel == ExternalSettingPagePanel.Transform);
    }

    /// <summary>
    /// For each tab, showOnlyWhenToggleDisable is true only for the open panel's tooltip, and that
    /// tooltip is then force-hidden at once. The tooltips of all other tabs get false and are left
    /// as they are.
    /// </summary>
    private void TooltipShowHide(){
        _cameraToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.Cameras);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Cameras){_cameraToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
        
        _positionToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.PositionsManagements);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.PositionsManagements){_positionToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
            
        _mesureToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.MesuresManagements);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.MesuresManagements){_mesureToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
        
        _annotationToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.Annotation);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Annotation){_annotationToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
        
        _lightToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.Light);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Light){_lightToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
        
        _environmentToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.Environment);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Environment){_environmentToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
       
        _transformToolTips.GetComponent<ShowHideUIOnMouseOver>().showOnlyWhenToggleDisable = (_externalSettingPagePanel == ExternalSettingPagePanel.Transform);
        if(_externalSettingPagePanel == ExternalSettingPagePanel.Transform){_transformToolTips.GetComponent<ShowHideUIOnMouseOver>().ForceToHideToolTip();}
    }

    //---------------------Button Method---------------------
    public void ShowSubPanelGlobalSetting(int indexPanel){
        // These int overloads cast by declared enum order so they can be wired to buttons in the
        // Inspector. For example, 2 is PrintScreenPanel here and 3 is Light for pages. Values are
        // not range-checked.
        ShowSubPanelGlobalSettings((ExternalSettingGlobalPanel)indexPanel);
    }

    public void ShowSubPanelPageSetting(int indexPanel){
        ShowSubPanelPageSetting((ExternalSettingPagePanel)indexPanel);
    }

    public void ShowSubPanelSettingInformation(){
        // Flips the panel directly, without a full page refresh, and records the result so later
        // refreshes keep it.
        _informationPanel.gameObject.SetActive(!_informationPanel.gameObject.activeSelf);
        _informationExternalSettingPagePanelIsOpen = _informationPanel.gameObject.activeSelf;
    }

    public void ShowSubPanelSelection(int indexPanel){
        ShowSubPanelSelection((ExternalSelectionChangePanel)indexPanel);
    }

    public void OnClickSwitchGlobalToMinimalPanel(){
        // Passing false asks the view to switch from the global menu to the minimal menu.
        ViewExternalViewer.Instance.SwitchBetweenGlobalMenuAndMinimalMenu(false);
    }

    public void ShowChangeSelectionPanel(){
        _selectionPanel.gameObject.SetActive(!_selectionPanel.gameObject.activeSelf);
    }

    public void OnclickCloseSelectionPanel(){
        ForceCloseSelectionPanel();
    }

    //---------------------Controler Method---------------------
    public void SetPageList(List<string> pages, int currentPageSelected){
        // The page name field changes only when the list is non-empty and the index is below its
        // count. Otherwise it keeps its previous text.
        _pageManagementPanel.SetPageList(pages, currentPageSelected);
        if(pages.Count > 0 && currentPageSelected < pages.Count){
            _informationPanel.SetTextInputFieldNamePage(pages[currentPageSelected]);
        }
    }

    public void SetCameras(int nbCamera, int indexCameraSelected){
        _cameraPanel.SetCameras(nbCamera, indexCameraSelected);
    }

    public void SetPositions(List<string> positionsName){
        _positionManagementgPanel.SetPositions(positionsName);
    }

    public void SetRulers(List<RulerParameters> rulers){
        _mesureManagementgPanel.SetRulers(rulers);
    }

    public void SetAnnotations(List<List<string>> annotations){
        _annotationManagementgPanel.SetAnnotations(annotations);
    }

    public void ForceSelectAnnotationIndex(int index){
        _annotationManagementgPanel.ForceSelectAnnotationIndex(index);
    }

    public int GetSelectedAnnotationIndex(){
        // Returns -1 when no annotation is selected, which is the annotation panel's reset value.
        return _annotationManagementgPanel.AnnotationSelected;
    }

    public void UpdateSelectionPanel(){
        // With a selection and the container hidden, this shows the container, toggles the
        // selection group to Appearance and calls itself once. That second call takes the else
        // branch because the container is now active. The toggle gives Appearance only because
        // every path that hides the container also resets the enum to None.
        if(AbstractControler.AbstractInstance.SelectedObjects != null && AbstractControler.AbstractInstance.SelectedObjects.GetSelections().Count > 0){
            if(!_selectionContainer.activeSelf){
                _selectionContainer.SetActive(true);
                ShowSubPanelSelection(ExternalSelectionChangePanel.Appearance);
                UpdateSubPanelSelectionChange();
                UpdateSelectionPanel();
            } else {
                _selectionPanel.gameObject.SetActive(true);
                _blackScreenCoverSettingMenu.SetActive(true);
                string recursiveName = AbstractControler.AbstractInstance.SelectedObjects.GetRecursiveName();
                string name = AbstractControler.AbstractInstance.SelectedObjects.GetName();
                // Uses the object's own name when its recursive name contains "/", so a name such
                // as "Root/Part" shows the part's name. Otherwise it shows the assembly name.
                _selectionPanel.SetTitleSelection(recursiveName.Contains("/") ? name : AbstractModel.AssemblyName);
                _selectionPanel.UpdateDeleteButton();
            
                // Textured selections cannot use the color panel, so the panel is hidden and the
                // appearance header is disabled until a non-textured selection re-enables it.
                if (AbstractControler.AbstractInstance.SelectedObjects.IsColladaTextured()){
                    _colorPanel.gameObject.SetActive(false);
                    _apperanceHeader.interactable = false;
                } else {
                    _apperanceHeader.interactable = true;
                    _colorPanel.gameObject.SetActive(_externalSelectionChangePanel == ExternalSelectionChangePanel.Appearance);
                    if(_externalSelectionChangePanel == ExternalSelectionChangePanel.Appearance){
                        _colorPanel.SetPanel((Object3DElementEditor)AbstractControler.AbstractInstance.SelectedObjects);
                        _colorPanel.ShowHideRenitializeButton(AbstractControler.AbstractInstance.SelectedObjects.IsMaterialed());
                    }
                }
            }
        } else {
            // With nothing selected, this resets the selection group and hides its container, the
            // color panel and the black cover.
            _externalSelectionChangePanel = ExternalSelectionChangePanel.None;
            _selectionContainer.SetActive(false);
            _colorPanel.gameObject.SetActive(false);
            _blackScreenCoverSettingMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the container and the cover and resets the enum. The color panel and the selection
    /// panel keep their active state until the next refresh.
    /// </summary>
    public void ForceCloseSelectionPanel(){
        _selectionContainer.SetActive(false);
        _externalSelectionChangePanel = ExternalSelectionChangePanel.None;
        _blackScreenCoverSettingMenu.SetActive(false);
    }

    public void ForceScrollViewPageToCurentElement(int index, bool isTempNeed = false){
        _pageManagementPanel.ForceScrollToCurentElement(index, isTempNeed);
    }

    private void ForceScrollViewCameraToCurentElement(int index, bool isTempNeed = false){
        _cameraPanel.ForceScrollToCurentElement(index, isTempNeed);
    }
}
