/*
 * Acts as the external viewer's UI hub, a singleton created on first access that builds and holds
 * the header, footer controls, full and minimal settings menus, exit-isolation button and mobile
 * welcome popup. InstantiateAndUpdateUIWithObjects3D builds the UI once objects are loaded. After
 * that, the Update methods pull pages, cameras, rulers, positions and annotations from
 * ControlerExternalViewer and push them into the menus and footer. The hub also tracks whether the
 * current page has unsaved changes and shrinks the main camera viewport around the open tree view
 * and settings menu. It reports whether the pointer is over any window so 3D clicks can be
 * blocked, and switches the transform gizmo on and off.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static FooterControlsViewExternalViewer;
using static RulerPreview;
using static SettingsMenuExternalView;

public class ViewExternalViewer : AbstractView
{
    #region Prefab Manager
    [SerializeField] private GameObject _HeaderPrefab;
    [SerializeField] private GameObject _FooterControlsExternalViewerPrefab;
    [SerializeField] private GameObject _ExitIsolationUiPrefab;
    [SerializeField] private GameObject _SettingsMenuPrefab;
    [SerializeField] private GameObject _SettingsMenuMinimalPrefab;

    [SerializeField] private GameObject _mobileWelcomePopupPrefab;

    #endregion

    #region external instance variables
    private MobileWelcomePopupViewExternalViewer _mobileWelcomePopup;

    private HeaderViewExternalViewer _header;
    private SettingsMenuExternalView _settingsMenu;
    private SettingsMenuMinimalExternalView _settingsMenuMinimal;
    private FooterControlsViewExternalViewer _footerControls;
    private RectTransform _ExitIsolationUiInstanceRectTransfrom;

    /// <summary>
    /// Changed only through SetHasModificationCurrentPage.
    /// </summary>
    private bool _hasCurrentPageModification = false;

    #endregion

    #region Singleton

    private static ViewExternalViewer instance;
    /// <summary>
    /// If an object named "View" exists, its component is used; otherwise a new "View" object gets
    /// one. Init runs once, right after the instance is first found. If "View" exists without this
    /// component, instance stays null and the lookup repeats on the next access.
    /// </summary>
    public static ViewExternalViewer Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject viewGameObject = GameObject.Find("View");
                if (viewGameObject == null)
                {
                    viewGameObject = new GameObject("View");
                    instance = viewGameObject.AddComponent<ViewExternalViewer>();
                }
                else
                {
                    instance = viewGameObject.GetComponent<ViewExternalViewer>();
                }

                instance?.Init();
            }
            return instance;
        }
    }



    public bool HasCurrentPageModification { get => _hasCurrentPageModification; }
    #endregion
    #region init

    public override void Init()
    {
        base.Init();
        InstantiateCommonPrefab();

    }

    #endregion

    #region raycast check condition
    /// <summary>
    /// Nothing is clickable until the header exists or while the pointer is inside a window;
    /// otherwise the base rules decide.
    /// </summary>
    public override bool Is3DClickable()
    {
        if (_header != null && !IsInsideAnyWindow())
        {
            return base.Is3DClickable();
        }
        return false;
    }

    /// <summary>
    /// Any of the five panels reporting the pointer inside is enough, and panels not yet created
    /// are skipped. The base check covers the remaining windows.
    /// </summary>
    public override bool IsInsideAnyWindow()
    {
        if ((_header != null && _header.IsInsideWindow) ||
            (_footerControls != null && _footerControls.IsInsideWindow) ||
            (_TreeView != null && _TreeView.IsInsideWindow) ||
            (_settingsMenu != null && _settingsMenu.IsInsideWindow) ||
            (_settingsMenuMinimal != null && _settingsMenuMinimal.IsInsideWindow))
        {
            return true;
        }

        return base.IsInsideAnyWindow();
    }
    #endregion

    #region ui instantiate / desctiruct
    public void ShowHideUnitMesure(bool show)
    {
        _footerControls?.ShowHideMesureUnit(show);
    }

    public void ResizeControlSandboxFooter()
    {
        // Reads _TreeView directly, so the tree view must already exist.
        _footerControls?.MoveMesureUnitWithTreeView(_TreeView.IsOpen ? _TreeView.WidthWindow : 0);
    }

    public void MoveMinimalMenuWithTreeView()
    {
        _settingsMenuMinimal?.MoveMinimalMenuWithTreeView(_TreeView.IsOpen ? _TreeView.WidthWindow : 0);
    }

    /// <summary>
    /// The header must exist before _header is used below, and both menus must exist before
    /// UpdateAllSettingsPanels fills them. The footer is shown first and then set again from
    /// HideTools, so with tools hidden it is created, then deactivated and reset. InitTreeView runs
    /// even when HideTreeView prevented the tree view from being created.
    /// </summary>
    public void InstantiateAndUpdateUIWithObjects3D(Object3DList Objects3D)
    {
        if (_TreeView == null && !My3DplayerManager.Instance.HideTreeView)
        {
            InstantiateTreeView();
        }
        InitTreeView(Objects3D);
        ShowHideHeader(true);
        // The return to the examples is shown by the examples only.
        _header.ShowHideReturnButton();
        ShowHideFooterControls(true);
        InstantiateSettingMenu();
        InstantiateMinimalMenu();
        // Hidden tools: no footer, no menus and no way to open them from the header.
        ShowHideFooterControls(!My3DplayerManager.Instance.HideTools);
        ShowHideSettingsMenuMinimal(!My3DplayerManager.Instance.HideTools);
        _header.ShowHidePlusButtonSettingMenuMenu(!My3DplayerManager.Instance.HideTools);
        UpdateAllSettingsPanels();
    }

    /// <summary>
    /// Camera.main.rect uses 0–1 viewport units, so panel widths are scaled by the canvas ratio and
    /// divided by Screen.width. Example with ratio 1 on a 1500-wide screen: an open 300 tree view
    /// gives posX 0.2 and width 0.8, and an open 300 settings menu brings width down to 0.6. posY
    /// stays 0, so height stays 1.
    /// </summary>
    public override void ResizeCamera()
    {
        float ratio = GetRatioCanvasScale();
        float posX = 0f;
        float posY = 0f;
        float width = 1f;
        float height = 1f;

        if (_TreeView.IsOpen)
        {
            posX = _TreeView.WidthWindow * ratio / Screen.width;
            width -= posX;
        }

        if (_settingsMenu != null && _settingsMenu.IsOpen)
        {
            width -= _settingsMenu.WidthWindow * ratio / Screen.width;
        }

        height -= posY;

        Camera.main.rect = new Rect(posX, posY, width, height);
    }

    /// <summary>
    /// No canvas scaling is applied here. Example: 1920 minus a 300 tree-view rect and a 400 menu
    /// gives 1220.
    /// </summary>
    public float CalculCurrentWidthCameraRender()
    {
        float width = Screen.width;
        width = IsTreeViewNodeOpen() ? width - GetTreeViewNodeRectWindow().width : width;
        width = SettingMenuIsOpen() ? width - SettingMenuWidthSize() : width;

        return width;
    }

    /// <summary>
    /// Only creates the header; passing false never hides or removes an existing one.
    /// </summary>
    private void ShowHideHeader(bool show)
    {
        if (_header == null & show)
        {

            _header = Instantiate(_HeaderPrefab).GetComponent<HeaderViewExternalViewer>();
            _header.Initialisation();
        }
    }

    public void ShowReturnButton(bool isShow)
    {
        _header?.ShowHideReturnButton(isShow);
    }
    public void LoadBackWelcomePageMobile()
    {
        ControlerExternalViewer.Instance.LoadBackWelcomePageMobile();
    }

    public void SendNotification(String textnotif)
    {
        _header?.ShowNotification(textnotif);
    }

    public void ShowMobileWelcomePopup()
    {
        // Each call creates a new popup and overwrites the reference, so DestroyMobileWelcomePopUp
        // can reach only the latest one.
        _mobileWelcomePopup = Instantiate(_mobileWelcomePopupPrefab).GetComponent<MobileWelcomePopupViewExternalViewer>();
    }

    public void DestroyMobileWelcomePopUp()
    {
        _mobileWelcomePopup?.DestroyGameObject();
    }

    #endregion

    #region Disable/Enable Canvas
    /// <summary>
    /// Only the Canvas components are switched off, not the GameObjects, so scripts keep running
    /// and EnableActiveCanvases turns the same set back on. Inactive objects are skipped in both
    /// methods.
    /// </summary>
    public void DisableActiveCanvases()
    {
        if (_canvasTransform != null && _canvasTransform.gameObject.activeSelf)
        {
            _canvasTransform.GetComponent<Canvas>().enabled = false;
        }

        if (_footerControls != null && _footerControls.gameObject.activeSelf)
        {
            _footerControls.GetComponent<Canvas>().enabled = false;
        }

        if (_header != null && _header.gameObject.activeSelf)
        {
            _header.GetComponent<Canvas>().enabled = false;
        }
    }

    public void EnableActiveCanvases()
    {
        if (_canvasTransform != null && _canvasTransform.gameObject.activeSelf)
        {
            _canvasTransform.GetComponent<Canvas>().enabled = true;
        }

        if (_footerControls != null && _footerControls.gameObject.activeSelf)
        {
            _footerControls.GetComponent<Canvas>().enabled = true;
        }

        if (_header != null && _header.gameObject.activeSelf)
        {
            _header.GetComponent<Canvas>().enabled = true;
        }
    }
    #endregion

    #region PageMangament related

    /// <summary>
    /// The save-button color is refreshed only when the flag actually changes. The default of true
    /// lets callers mark the page modified without passing an argument.
    /// </summary>
    public void SetHasModificationCurrentPage(bool hasModification = true)
    {
        if (_hasCurrentPageModification != hasModification)
        {
            UpdateSettingMenuSaveButtonColor(hasModification);
        }

        _hasCurrentPageModification = hasModification;
    }
    #endregion

    #region public methods : Footer Ui management

    /// <summary>
    /// The footer is created on the first show only, and hiding it also resets its sandbox
    /// controls. With show false and no footer, nothing happens.
    /// </summary>
    private void ShowHideFooterControls(bool show)
    {
        if (_footerControls == null & show)
        {
            _footerControls = Instantiate(_FooterControlsExternalViewerPrefab).GetComponent<FooterControlsViewExternalViewer>();
        }
        _footerControls?.gameObject.SetActive(show);

        if (!show)
        {
            _footerControls?.ResetControlSandbox();
        }
    }


    public void ForceToggleRulerToFalse()
    {
        // Requires the footer to exist.
        _footerControls.OnClickCancelRuler();
    }

    public bool IsFooterControlsActive()
    {
        return _footerControls != null && _footerControls.IsActive;
    }

    public void UpdateFooterRulerNbTexts()//force to update the footer text
    {
        _footerControls?.UpdateRulerNbTexts(-1);//update Ui Nb Measur
    }

    public void UpdateFooterAnnotationNbTexts()//force to update the footer text
    {
        _footerControls?.UpdateAnnotationNbTexts(-1);//update Ui Nb annotation
    }

    public void SelectAnnotationIndexForFooterAnnotation()
    {
        // Turns annotation mode on if needed. The flag is then read again, so the selection update
        // runs only if the mode really is active.
        if (!_footerControls.IsAnnotationMode)
        {
            _footerControls.OnClickAnnotationButton(true);
        }

        if (_footerControls.IsAnnotationMode)
        {
            _footerControls?.UpdateSelectedAnnotationIndex();
        }
    }

    public void ResetFooterControl()
    {
        _footerControls?.ResetControlSandbox();
    }

    #endregion

    #region Minimal Setting Menu
    private void InstantiateMinimalMenu()
    {

        if (_settingsMenuMinimal == null)
        {

            _settingsMenuMinimal = Instantiate(_SettingsMenuMinimalPrefab, _canvasTransform).GetComponent<SettingsMenuMinimalExternalView>();
            _settingsMenuMinimal.SetTranformpositionSettingMenuMinimal();
        }
    }

    /// <summary>
    /// Destroy the minimal menu of the window
    /// </summary>
    public void DestroyMinimalMenuGameObject()
    {
        // Requires the minimal menu to exist.
        Destroy(_settingsMenuMinimal.gameObject);
    }

    public void ShowHideSettingsMenuMinimal(bool show)
    {
        _settingsMenuMinimal?.gameObject.SetActive(show);
    }

    /// <summary>
    /// Use this method to switch between the minima setting menu or the Main setting menu and close the corresponding gameobject
    /// </summary>
    /// <param name="switchToGlobalSettingMenu"></param>
    public void SwitchBetweenGlobalMenuAndMinimalMenu(bool switchToGlobalSettingMenu,
                                                      ExternalSettingPagePanel subPanelDefaultOpen = ExternalSettingPagePanel.None,
                                                      bool forceSubPanelChoose = false)
    {
        // Opening the full menu shows it and hides the minimal one, then opens its window on the
        // forced sub-panel when forceSubPanelChoose is set, or else on its remembered
        // _externalSettingPagePanel. It then shifts the header buttons and footer tooltips and
        // scrolls the page list to the current page. Closing reverses this and leaves the full
        // menu on the PagesManagements global sub-panel. The header, footer and both menus must
        // exist.
        if (switchToGlobalSettingMenu)
        {
            ShowHideSettingsMenu(true);
            ShowHideSettingsMenuMinimal(false);
            _settingsMenu.OnClickOpenWindow();
            _settingsMenu.ForceOpenSubPanel(forceSubPanelChoose ? subPanelDefaultOpen : _settingsMenu._externalSettingPagePanel, true);
            _header.MovePositionButtonHeader(false);
            _footerControls.MovePositionContainerToolTips(false);
            _settingsMenu.ForceScrollViewPageToCurentElement(ControlerExternalViewer.Instance.GetCurrentPageIndex(), false);
        }
        else
        {
            _settingsMenu.OnClickCloseWindow();
            _settingsMenu.ShowSubPanelGlobalSettings(ExternalSettingGlobalPanel.PagesManagements);
            ShowHideSettingsMenu(false);
            ShowHideSettingsMenuMinimal(true);
            _header.MovePositionButtonHeader(true);
            _header.ShowHidePlusButtonSettingMenuMenu(true);
            _footerControls.MovePositionContainerToolTips(true);
        }
    }
    #endregion

    #region Setting Menu

    public void ShowHideMinimaMenuAndGlobalMenuSetting(bool isMinimalShow)
    {
        // After this call exactly one of the two menus is visible.
        ShowHideSettingsMenuMinimal(isMinimalShow);
        ShowHideSettingsMenu(!isMinimalShow);
    }

    private void InstantiateSettingMenu()
    {
        if (_settingsMenu == null)
        {
            _settingsMenu = Instantiate(_SettingsMenuPrefab, _canvasTransform).GetComponent<SettingsMenuExternalView>();
            // Created hidden; ShowHideSettingsMenu or SwitchBetweenGlobalMenuAndMinimalMenu
            // reveals it later.
            _settingsMenu.gameObject.SetActive(false);
        }
    }



    public void ShowHideSettingsMenu(bool show)
    {
        _settingsMenu?.ShowHideSettingMenuGameObject(show);
    }

    /// <summary>
    /// Update all panels, for main setting menu
    /// </summary>
    public void UpdateAllSettingsPanels()
    {
        // Each update skips menus that don't exist yet, so this can run before the menus are
        // built.
        UpdateSettingsMenuPagePanel();
        UpdateSettingsMenuCamerasPanel();
        UpdateSettingsMenuRulersPanel();
        UpdateSettingsMenuPositionsPanel();
        UpdateSettingsMenuAnnotationsPanel();
    }

    #region Force subpanel
    public void UpdateSettingsMenuPagePanel()
    {
        // The minimal menu gets only the page count and current index, while the full menu gets
        // the page names.
        _settingsMenuMinimal?.SetPageMinimal(ControlerExternalViewer.Instance.GetAllPagesNames().Count, ControlerExternalViewer.Instance.GetCurrentPageIndex());
        _settingsMenu?.SetPageList(ControlerExternalViewer.Instance.GetAllPagesNames(), ControlerExternalViewer.Instance.GetCurrentPageIndex());
    }

    public void UpdateSettingsMenuCamerasPanel()
    {
        // The current camera index comes from the static ModelSceneCamera.m_cameraPositionIndex.
        _settingsMenuMinimal?.SetCameraMinimal(ControlerExternalViewer.Instance.GetCameraPositionsNbInCurrentPage(), ModelSceneCamera.m_cameraPositionIndex);
        _settingsMenu?.SetCameras(ControlerExternalViewer.Instance.GetCameraPositionsNbInCurrentPage(), ModelSceneCamera.m_cameraPositionIndex);
    }

    public void UpdateSettingsMenuPositionsPanel()
    {
        _settingsMenu?.SetPositions(ControlerExternalViewer.Instance.AnimationManager.GetTransformSettersNameList());
    }

    public void UpdateSettingsMenuRulersPanel()
    {
        _settingsMenu?.SetRulers(ControlerExternalViewer.Instance.AnimationManager.GetRulersParametersFromAnimations());
        // Ruler and annotation updates also refresh the footer counters.
        UpdateFooterRulerNbTexts();
    }

    public void UpdateSettingsMenuAnnotationsPanel()
    {
        _settingsMenu?.SetAnnotations(ControlerExternalViewer.Instance.AnimationManager.GetAnnotationsNameList());
        UpdateFooterAnnotationNbTexts();
    }

    public void OpenSettingsMenuPageSubPanel(ExternalSettingPagePanel subpanel)
    {
        // When the full menu is hidden, it is opened through the switch with the requested
        // sub-panel forced; otherwise only the sub-panel changes. Reads _settingsMenu directly, so
        // it must exist.
        if (!_settingsMenu.gameObject.activeSelf)
        {
            SwitchBetweenGlobalMenuAndMinimalMenu(true, subpanel, true);
        }
        else
        {
            _settingsMenu?.ForceOpenSubPanel(subpanel, false);
        }
    }

    public void OpenModuleSandboxMode(SandboxMode sandbox)
    {
        _footerControls?.ForceOpenModulePanel(sandbox);
    }
    #endregion

    #region public method : Updating Settings Menu
    public void CloseSettingsMenuSelectionPagePanel()
    {
        _settingsMenu?.ForceCloseSelectionPanel();
    }

    public void UpdateSettingMenuWithCurrentSelection()
    {
        _settingsMenu?.UpdateAllPanel();
    }

    public void UpdateSettingMenuSaveButtonColor(bool hasModification)
    {
        _settingsMenu?.UpdateSettingMenuSaveButtonColor(hasModification);
    }

    public void ForceSelectAnnotationIndex(int index)
    {
        _settingsMenu.ForceSelectAnnotationIndex(index);
    }

    public int GetSelectedAnnotationIndex()
    {
        return _settingsMenu.GetSelectedAnnotationIndex();
    }
    #endregion

    public bool SettingMenuIsOpen()
    {
        // Requires the full menu to exist; the print-screen flash uses this result and the width
        // below for its right margin.
        return _settingsMenu.gameObject.activeSelf;
    }

    public float SettingMenuWidthSize()
    {
        return _settingsMenu.WidthWindow;
    }
    #endregion

    /// <summary>
    /// The button is created on the first show along with its click listeners, and later shows
    /// reuse it, so the listeners are added only once. Its position is updated on every show to
    /// follow the tree view.
    /// </summary>
    public void ShowIsolationButton(bool show = true)
    {
        if (show)
        {
            if (_ExitIsolationUiInstanceRectTransfrom == null)
            {
                _ExitIsolationUiInstanceRectTransfrom = Instantiate(_ExitIsolationUiPrefab, _canvasTransform).GetComponent<RectTransform>();

                AddListenerButtonIsolation();
            }
            MoveExitIsolationButtonWithTreeView();
            _ExitIsolationUiInstanceRectTransfrom.gameObject.SetActive(true);
        }
        else
        {
            _ExitIsolationUiInstanceRectTransfrom?.gameObject.SetActive(false);
        }
    }

    private void AddListenerButtonIsolation()
    {
        // Listeners run in the order added. The tree-view reset is hooked only if the tree view
        // existed when the button was first created.
        _ExitIsolationUiInstanceRectTransfrom.gameObject.GetComponent<Button>().onClick.AddListener(ControlerExternalViewer.Instance.StopIsolation);
        if (_TreeView != null)
        {
            _ExitIsolationUiInstanceRectTransfrom.gameObject.GetComponent<Button>().onClick.AddListener(_TreeView.ResetInputFieldIsolation);
        }
    }

    public void MoveExitIsolationButtonWithTreeView()
    {
        if (_ExitIsolationUiInstanceRectTransfrom != null)
        {
            Vector2 newAnchordPosition = _ExitIsolationUiInstanceRectTransfrom.anchoredPosition;
            if (_TreeView != null)
            {
                // Example with an open 300 tree view, a 20 toggle width and the 10 margin: x
                // becomes 330. A closed tree view gives 30, and no tree view gives 10. y is kept.
                newAnchordPosition = new Vector2(_TreeView.IsOpen ? _TreeView.WidthWindow + _TreeView.WidthDeplierReplier + _margeBetweenUi : _TreeView.WidthDeplierReplier + _margeBetweenUi, newAnchordPosition.y);
            }
            else
            {
                newAnchordPosition = new Vector2(_margeBetweenUi, newAnchordPosition.y);
            }
            _ExitIsolationUiInstanceRectTransfrom.anchoredPosition = newAnchordPosition;
        }
    }

    public void SwitchToTransformMode()
    {
        // The gizmo is enabled before the move-done callback is subscribed, and StopTransformMode
        // undoes these steps in reverse order.
        EnableGizmoForCurrentSelectedComponents();
        SubscribeCallbackMoveDone(ControlerExternalViewer.Instance.SetTransformSettersForMovedParts);
    }

    public void StopTransformMode()
    {
        UnsubscribeCallbackMoveDone();
        DisableGizmo();
    }

    public void SwitchGlobalLocalTransform(bool local)
    {
        UpdateGizmoGlobalLocalTransform(local);
    }

    public bool IsTransformModeEnable()
    {
        return IsGizmoEnable();
    }

    protected void EnableGizmoForCurrentSelectedComponents()
    {
        // The gizmo is enabled even with an empty selection; each selected element's GameObject
        // then becomes a target.
        EnableGizmo();
        List<Object3DElement> selectionList = AbstractControler.AbstractInstance.GetSelectionList();
        if (selectionList.Count > 0)
        {
            foreach (Object3DElement e in selectionList)
            {
                AddTargetToGizmo(e.GetGameObject());
            }
        }
    }

    /// <summary>
    /// Margin in anchored-position units that places the exit-isolation button to the right of the
    /// tree view.
    /// </summary>
    private float _margeBetweenUi = 10f;
}
