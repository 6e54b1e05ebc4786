/*
 * Drives a radial menu attached to the secondary VR controller. Each frame, Update turns the
 * joystick direction into one of eight 45-degree sectors, opens or closes the menu, and highlights
 * the matching button through Animator parameters. Init must run first: it caches the head
 * transform, subscribes the headset-specific press events and creates the current-POI info panel.
 * Presses go through ValidateMenuEvent, BackMenuEvent or BackOrValidateMenuEvent, which call
 * ValidateMenu to act on the selected sector or BackMenu to leave a sub-state. A shared
 * three-value state decides whether joystick input is read at all, and _currentMenuOpen picks
 * which button list and action table apply.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class UISecondaryHandMenu : MonoBehaviour
{
    /// <summary>
    /// Menu life cycle read by Update and the press handlers: MenuClosed shows nothing, MenuOpened
    /// lets the joystick move the selection, and SubMenuOpened freezes the selection until BackMenu
    /// returns to MenuOpened or closes the menu.
    /// </summary>
    enum SecondaryHandState
    {
        MenuClosed,
        MenuOpened,
        SubMenuOpened
    }

    /// <summary>
    /// Sent as the Animator integer "State" by SetButonState, so Unselect, Select and Activate
    /// arrive as 0, 1 and 2.
    /// </summary>
    enum StateMenuButton
    {
        Unselect,
        Select,
        Activate
    }

    /// <summary>
    /// Cast to int for the menu Animator's "MenuType" parameter, so PreviewClassic, SandBox and
    /// CrossSection are sent as 0, 1 and 2.
    /// </summary>
    enum SecondaryHandMenuType
    {
        PreviewClassic,
        SandBox,
        CrossSection
    }

    private SecondaryHandState _state;
    /// <summary>
    /// Kept after the menu closes, so tilting the stick again reopens the last menu type, and
    /// ValidateMenuEvent reads it after BackMenu to choose which module to stop.
    /// </summary>
    private SecondaryHandMenuType _currentMenuOpen;

    /// <summary>
    /// Needle in the menu centre, rotated to the joystick angle in ComputeActiveSelector.
    /// </summary>
    [SerializeField]
    private RectTransform _joystickPointer;
    /// <summary>
    /// Buttons ordered by sector index as in ButtonClassicMenu. Init reads element 1 of each of the
    /// three lists, so each list needs at least two entries. ChangeActiveSelector loops over this
    /// list's count for every menu type.
    /// </summary>
    [SerializeField]
    private List<GameObject> _buttonsClassicMenu;
    [SerializeField]
    private List<GameObject> _buttonsSandboxMenu;
    [SerializeField]
    private List<GameObject> _buttonsCrossSectionMenu;

    /// <summary>
    /// Instantiated once by InitTextInfo; the instance must carry a CurrentPOIVR component.
    /// </summary>
    [SerializeField]
    private GameObject _currentPOIPrefab; 
    /// <summary>
    /// Media count label; SetMediaNb shows or hides its parent object, not the label itself.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _currentMediaNb;

    /// <summary>
    /// Set by Init and read by Update every frame to orient the menu relative to the head.
    /// </summary>
    private Transform _head;

    // Position of the Joystick context menu (PreviewClassic)
    enum ButtonClassicMenu
    {
        /// <summary>
        /// Each value is both the index in _buttonsClassicMenu and the joystick sector picked in
        /// ComputeActiveSelector, so reordering the members moves buttons to other directions.
        /// </summary>
        Sandbox = 0,
        Previous,
        Media,
        Pois,
        Options,
        Next,
        Replay,
        Home
    };

    // Position of the Joystick context menu (SandBox)
    enum ButtonSandBoxMenu
    {
        /// <summary>
        /// ComputeActiveSelector maps angles with the classic indices for every menu type, so the
        /// sector that selects Previous (1) in the classic menu selects RulerMode here.
        /// </summary>
        ResetRuler,
        RulerMode,
        CrossSectionModule,
        ExplodedModule,
        Options,
        Empty,
        ResetTransform,
        ReturnClassicMenu
    };

    // Position of the Joystick context menu (CrossSection)
    enum ButtonCrossSectionMenu
    {
        /// <summary>
        /// Same positional indices as the other menus; Empty and Empty2 fill sectors that have no
        /// case in ValidateMenu.
        /// </summary>
        Empty,
        XAxis,
        YAxis,
        ZAxis,
        Inverse,
        Reset,
        Empty2,
        ReturnSandboxMenu
    };

    /// <summary>
    /// Sector handled on the previous joystick frame. Comparing it with _activeSelector lets Update
    /// refresh the button animators only when the sector changes; -1 means no selection.
    /// </summary>
    private int _previousActiveSelector;
    /// <summary>
    /// Selected sector, or -1 when none. It is used directly as the index into whichever button
    /// list is current.
    /// </summary>
    private int _activeSelector;

    /// <summary>
    /// Found once in Init and used only for ResetAssembly; the other controller calls go through
    /// ControlerPreview.Instance.
    /// </summary>
    private ControlerPreview _controlerPreview;

    /// <summary>
    /// Created by InitTextInfo, so every POI text method below needs Init to have run first.
    /// </summary>
    private CurrentPOIVR _currentPoiTextInfo;

    /// <summary>
    /// True in both MenuOpened and SubMenuOpened.
    /// </summary>
    public bool IsMenuOpen { get { return _state != SecondaryHandState.MenuClosed; } }

    // #################################################################################
    // ############################      Initialisation    #############################
    // #################################################################################

    /// <summary>
    /// Initialisation of the interface
    /// </summary>
    public void Init()
    {
        _controlerPreview = FindObjectOfType<ControlerPreview>();

        // Fixed scale for the menu; Update then places it at a fixed world-space offset above its
        // parent.
        transform.localScale = Vector3.one * 0.0005f;
        // Update reads _head whenever the display conditions hold, so Init must run before that
        // happens.
        _head = VRManager.Instance.VrController.Head.transform;

        _state = SecondaryHandState.MenuClosed;
        // -1 in both fields means no sector is selected.
        _previousActiveSelector = _activeSelector = -1;

        // Set specific button for the different HMDs
        switch (VRManager.Instance.CurrentHeadset)
        {
            // Vive: a thumbstick press validates, A goes back, and the index trigger does either,
            // depending on the state.
            case HeadsetType.Vive:
                VRManager.Instance.VrController.m_thumbstickSecondaryControllerOnPressUp += ValidateMenuEvent;
                VRManager.Instance.VrController.m_buttonASecondaryControllerOnPressUp += BackMenuEvent;
                // On Vive the index trigger goes back when a submenu is open and validates
                // otherwise, with only one of the two handlers running per press.
                VRManager.Instance.VrController.m_indexTriggerSecondaryControllerOnPressUp += BackOrValidateMenuEvent;
                break;
            // Oculus Rift and Rift S: the index trigger validates, and A, B and the middle trigger
            // all go back. Other headset types get no subscriptions here.
            case HeadsetType.OculusRift:
            case HeadsetType.OculusRiftS:
                VRManager.Instance.VrController.m_indexTriggerSecondaryControllerOnPressUp += ValidateMenuEvent;
                VRManager.Instance.VrController.m_buttonASecondaryControllerOnPressUp += BackMenuEvent;
                VRManager.Instance.VrController.m_buttonBSecondaryControllerOnPressUp += BackMenuEvent;
                VRManager.Instance.VrController.m_mediusTriggerSecondaryControllerOnPressUp += BackMenuEvent;
                break;
        }

        // Creates the POI panel that the later POI methods and
        // OpenPreviewClassicMenu/OpenSandboxMenu depend on.
        InitTextInfo();

        // Activates the parent of element 1 of each list, so all three button groups are enabled
        // whichever menu is shown.
        _buttonsClassicMenu[1].transform.parent.gameObject.SetActive(true);
        _buttonsCrossSectionMenu[1].transform.parent.gameObject.SetActive(true);
        _buttonsSandboxMenu[1].transform.parent.gameObject.SetActive(true);
    }

    // #################################################################################
    // #################################   Update   ####################################
    // #################################################################################

    /// <summary>
    /// Update the current menu
    /// </summary>
    public void Update()
    {
        // With no scene loaded, nothing runs: the menu keeps its state and position.
        if (ModelPreview.Instance.Scene != null)
        {
            // Check if the context menu should be display
            if (ModelPreview.Instance.Scene.IsScene3D() && !VRManager.Instance.HasSecondaryHandObjectInHandActive() && !VRManager.Instance.HasSecondaryHandLaserSelectionActive())
            {
                // Set the position and the rotation of the menu
                transform.LookAt(transform.position + (transform.position - _head.position));
                // The offset is added after the rotation and only to the parent position. It is
                // therefore along world up and ignores the controller's tilt, with a different
                // height for Vive.
                if(VRManager.Instance.CurrentHeadset == HeadsetType.Vive)
                    transform.position = transform.parent.position + new Vector3(0.0f, 60.0f, 0.0f);
                else
                    transform.position = transform.parent.position + new Vector3(0.0f, 140.0f, 0.0f);


                // The checks below compare with Vector2.zero exactly, so only an exact zero counts
                // as released and any other value counts as a direction.
                Vector2 joystickPos = VRManager.Instance.GetAxis(AbstractVRController.HandType.SecondaryHand);

                // Choose the button who will be selected
                if (_state != SecondaryHandState.SubMenuOpened)
                {
                    // If there is a direction and no menu open => show menu
                    if (joystickPos != Vector2.zero)
                    {
                        // The first tilt fires the open trigger with the previous menu type, and
                        // the selection is computed in the same frame.
                        if(_state == SecondaryHandState.MenuClosed)
                            OpenMenu();

                        ComputeActiveSelector(joystickPos);
                        // Example: holding the stick inside one sector refreshes the buttons only
                        // on the frame it enters that sector.
                        if (_previousActiveSelector != _activeSelector)
                            ChangeActiveSelector();

                        _previousActiveSelector = _activeSelector;
                    }

                    // If there is no direction and menu open => close menu
                    if (joystickPos == Vector2.zero && _state == SecondaryHandState.MenuOpened && _currentMenuOpen != SecondaryHandMenuType.CrossSection)
                        CloseMenu();
                }
            }
            else
            {
                // Close menu if needed
                if (_state != SecondaryHandState.MenuClosed)
                    CloseMenu();
            }
        }
    }

    // #################################################################################
    // ######################  Set Position and State Button  ##########################
    // #################################################################################

    /// <summary>
    /// Compute ActiveSelector from the join stick pos
    /// </summary>
    private void ComputeActiveSelector(Vector2 joystickPos)
    {
        // Compute joystick angle
        float angle = Utils.Angle(joystickPos, Vector2.down);

        // Update position of the joystick in the center of the menu
        _joystickPointer.localEulerAngles = Vector3.forward * angle;

        // Select the apropriate button
        if (_currentMenuOpen == SecondaryHandMenuType.PreviewClassic || _currentMenuOpen == SecondaryHandMenuType.SandBox || _currentMenuOpen == SecondaryHandMenuType.CrossSection)
        {
            // The sectors are 45 degrees wide and centred on multiples of 45. An angle on a
            // boundary goes to the first test that matches, so -67.5 gives Sandbox (0) and -90
            // gives Previous (1). Pois covers both ends, -180 to -157.5 and 157.5 to 180. Only an
            // angle outside -180 to 180 leaves the selector at -1.
            if (angle >= -67.5f && angle <= -22.5f)
                _activeSelector = (int)ButtonClassicMenu.Sandbox;
            else if (angle >= -112.5f && angle <= -67.5)
                _activeSelector = (int)ButtonClassicMenu.Previous;
            else if (angle >= -157.5f && angle <= -112.5f)
                _activeSelector = (int)ButtonClassicMenu.Media;
            else if ((angle >= -180f && angle <= -157.5f) || (angle <= 180f && angle >= 157.5f))
                _activeSelector = (int)ButtonClassicMenu.Pois;
            else if (angle <= 157.5f && angle >= 112.5f)
                _activeSelector = (int)ButtonClassicMenu.Options;
            else if (angle <= 112.5f && angle >= 67.5f)
                _activeSelector = (int)ButtonClassicMenu.Next;
            else if (angle >= 22.5f && angle <= 67.5f)
                _activeSelector = (int)ButtonClassicMenu.Replay;
            else if (angle >= -22.5f && angle <= 22.5f)
                _activeSelector = (int)ButtonClassicMenu.Home;
            else
                _activeSelector = -1;
        }
        else if (_currentMenuOpen == SecondaryHandMenuType.CrossSection)
        {
            if (angle >= -130f && angle <= -90f)
                _activeSelector = (int)ButtonCrossSectionMenu.Empty;
            else if (angle >= -180f && angle <= -130f)
                _activeSelector = (int)ButtonCrossSectionMenu.XAxis;
            else if (angle >= 130f && angle <= 180f)
                _activeSelector = (int)ButtonCrossSectionMenu.YAxis;
            else if (angle >= 90f && angle <= 130f)
                _activeSelector = (int)ButtonCrossSectionMenu.ZAxis;
            else if (angle >= -30f && angle <= 30f)
                _activeSelector = (int)ButtonCrossSectionMenu.Inverse;
        }
    }
    /// <summary>
    /// Close the current menu
    /// </summary>
    private void CloseMenu()
    {
        gameObject.GetComponent<Animator>().SetTrigger("CloseVRMenu");
        _state = SecondaryHandState.MenuClosed;

        // Resetting the selector before ChangeActiveSelector sends every button to Unselect,
        // because no index equals -1. No delayed coroutine starts either, since -1 matches no
        // classic button.
        _previousActiveSelector = _activeSelector = -1;
        ChangeActiveSelector();
    }

    /// <summary>
    /// Open the current menu
    /// </summary>
    private void OpenMenu()
    {
        // Only fires the trigger and changes the state. The menu shown is whatever MenuType the
        // Animator last received, which is why the Open*Menu methods set it first.
        gameObject.GetComponent<Animator>().SetTrigger("OpenVRMenu");
        _state = SecondaryHandState.MenuOpened;
    }

    /// <summary>
    /// Open classic preview mode menu
    /// </summary>
    private void OpenPreviewClassicMenu()
    {
        // MenuType is set before OpenMenu fires its trigger, and the POI panel is shown only with
        // the classic menu.
        gameObject.GetComponent<Animator>().SetInteger("MenuType", (int)SecondaryHandMenuType.PreviewClassic);
        _currentMenuOpen = SecondaryHandMenuType.PreviewClassic;
        OpenMenu();
        _currentPoiTextInfo.gameObject.SetActive(true);
    }

    /// <summary>
    /// Open sandbox preview mode menu
    /// </summary>
    private void OpenSandboxMenu()
    {
        gameObject.GetComponent<Animator>().SetInteger("MenuType", (int)SecondaryHandMenuType.SandBox);
        _currentMenuOpen = SecondaryHandMenuType.SandBox;
        OpenMenu();
        // Sandbox hides the POI panel; OpenCrossSectionMenu leaves its visibility as it was.
        _currentPoiTextInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// Open crosssection menu
    /// </summary>
    private void OpenCrossSectionMenu()
    {
        gameObject.GetComponent<Animator>().SetInteger("MenuType", (int)SecondaryHandMenuType.CrossSection);
        _currentMenuOpen = SecondaryHandMenuType.CrossSection;
        OpenMenu();
    }

    /// <summary>
    /// Update the state of the buttons from the active selector
    /// </summary>
    private void ChangeActiveSelector()
    {
        // Loops over the classic list's count even for the other menus; SetButonState's bounds
        // checks skip indices past the shorter lists.
        for (int i = 0; i < _buttonsClassicMenu.Count; i++)
        {
            StateMenuButton stateButton = StateMenuButton.Unselect;
            if (i == _activeSelector)
                stateButton = (_state == SecondaryHandState.SubMenuOpened) ? StateMenuButton.Activate : StateMenuButton.Select;

            SetButonState(i, stateButton);

            if (_currentMenuOpen == SecondaryHandMenuType.PreviewClassic)
            {
                // Wait a little before unlock Next, Previous or Home button
                ButtonClassicMenu currentButton = (ButtonClassicMenu)_activeSelector;
                // The test reads the selected button, not i. For Previous or Home, a coroutine
                // starts for every index whatever the state; for Next, only for the selected index
                // and only when it is Activate. WaitAndSetState then updates only the index still
                // equal to _activeSelector.
                if ((stateButton == StateMenuButton.Activate && currentButton == ButtonClassicMenu.Next) ||
                    currentButton == ButtonClassicMenu.Previous ||
                    currentButton == ButtonClassicMenu.Home)
                    WaitAndSetButtonState(i, StateMenuButton.Select);
            }
        }
    }

    /// <summary>
    /// Set the state of the selecte button
    /// </summary>
    private void SetButonState(int nbButton, StateMenuButton state)
    {
        // Classic menu
        if (_currentMenuOpen == SecondaryHandMenuType.PreviewClassic && _buttonsClassicMenu[nbButton] != null)
            _buttonsClassicMenu[nbButton].GetComponent<Animator>().SetInteger("State", (int)state);

        // Sandbox Menu
        else if (_currentMenuOpen == SecondaryHandMenuType.SandBox)
        {
            // Indices here can reach the classic list's count, so the bound check keeps shorter
            // lists in range; null entries are skipped.
            if (nbButton < _buttonsSandboxMenu.Count && _buttonsSandboxMenu[nbButton] != null)
                _buttonsSandboxMenu[nbButton].GetComponent<Animator>().SetInteger("State", (int)state);
        }
        // CrossSection Menu
        else if (_currentMenuOpen == SecondaryHandMenuType.CrossSection)
        {
            // Same bound and null checks as the sandbox branch.
            if (nbButton < _buttonsCrossSectionMenu.Count && _buttonsCrossSectionMenu[nbButton] != null)
                _buttonsCrossSectionMenu[nbButton].GetComponent<Animator>().SetInteger("State", (int)state);
        }
    }

    /// <summary>
    /// Make a little pause and set the new state of the selected button (avoid mistake when menu open)
    /// </summary>
    private void WaitAndSetButtonState(int nbButton, StateMenuButton state)
    {
        // Each call starts an independent coroutine on this component, so several can be pending
        // at once.
        StartCoroutine(WaitAndSetState(nbButton, state));
    }

    /// <summary>
    /// Coroutines to wait and set the state of a button
    /// </summary>
    private IEnumerator WaitAndSetState(int selectorNB, StateMenuButton state)
    {
        // After the half-second wait, the state is applied only if that sector is still selected.
        // If the stick moved or the menu closed (selector -1) in the meantime, the update is
        // dropped.
        yield return new WaitForSeconds(0.5f);
        if (selectorNB == _activeSelector)
            SetButonState(selectorNB, state);
    }
    // #################################################################################
    // ########################   Manage Current Poi Text   ############################
    // #################################################################################

    /// <summary>
    /// Init the Current POI Information interface
    /// </summary>
    private void InitTextInfo()
    {
        // Create instance
        _currentPoiTextInfo = Instantiate(_currentPOIPrefab).GetComponent<CurrentPOIVR>();

        // Set position
        SetPositionWithSecondaryHand();

        // Hide the information
        DisplayCurrentPOITextInfo(false);
    }

    /// <summary>
    /// Show or hide the interface
    /// </summary>
    public void DisplayCurrentPOITextInfo(bool display)
    {
        // Opening a menu also toggles this panel: OpenPreviewClassicMenu shows it and
        // OpenSandboxMenu hides it.
        _currentPoiTextInfo.gameObject.SetActive(display);
    }

    /// <summary>
    /// Set the position of the interface following the controller position
    /// </summary>
    public void SetPositionWithSecondaryHand()
    {
        // Positioning is delegated to CurrentPOIVR.Init; InitTextInfo calls this once, right after
        // creating the panel.
        _currentPoiTextInfo.Init();
    }

    /// <summary>
    /// Set the tiltle, description, media nb and current POI progression
    /// </summary>
    public void SetCurrentPOIInfo(ModelScenePOI poi, int indexPoi)
    {
        // The panel text and the media badge are updated together from the same POI.
        _currentPoiTextInfo.SetCurrentPOI(poi, indexPoi);
        SetMediaNb(poi);
    }

    /// <summary>
    /// Set the nb of medias and description
    /// </summary>
    private void SetMediaNb(ModelScenePOI poi)
    {
        // Example: a POI whose description resolves to non-empty text and that has two medias
        // shows 3. With no scene marker model the count stays 0 and the badge is hidden.
        int nbMedia = 0;
        // The description counts as one media only when its localized string is non-empty.
        if (poi.m_sceneMarkerModel != null && !string.IsNullOrEmpty(LangManager.Instance.GetString(poi.m_sceneMarkerModel.CheckPOIDescription())))
            nbMedia += 1;
        if (poi.m_sceneMarkerModel != null)
            nbMedia += poi.m_sceneMarkerModel.CheckPOIMedias().Count;

        if (nbMedia > 0)
        {
            _currentMediaNb.text = nbMedia.ToString();
            _currentMediaNb.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            _currentMediaNb.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Set the progress bar of the playback
    /// </summary>
    public void SetCurrentPOIProgressBar(float value)
    {
        _currentPoiTextInfo.SetProgressBarValue(value);
    }

    // #################################################################################
    // ########################     Manage Button Event     ############################
    // #################################################################################

    /// <summary>
    /// Event on primary Button : Enable to validate a button
    /// </summary>
    private void ValidateMenuEvent()
    {
        // Presses are ignored unless the player state is Scene3D.
        if (AbstractControler.CurrentPlayerState == GlobalPlayerState.Scene3D)
        {
            // When a menu with a level is opened, close this level
            if (_state == SecondaryHandState.SubMenuOpened)
            {
                // BackMenu changes only _state, so _currentMenuOpen still names the menu where the
                // sub-state began and decides which module is stopped below.
                BackMenu();

                // Show selected ruler if current mode
                if (_currentMenuOpen == SecondaryHandMenuType.SandBox)
                {
                    // Leaving the sub-state this way also ends a running ruler or exploded view,
                    // in addition to the second-press toggle in ValidateMenu.
                    if (ControlerPreview.Instance.IsRulerModuleActive())
                        ControlerPreview.Instance.StopRulerSandboxMode();
                    if (ControlerPreview.Instance.IsExplodedViewModuleActive())
                        ControlerPreview.Instance.StopExplodedViewSandboxModule();
                }
                if (_currentMenuOpen == SecondaryHandMenuType.CrossSection)
                {
                    // reset slicer on close menu
                    if (ControlerPreview.Instance.IsCrossSectionModuleActive())
                        ControlerPreview.Instance.StopCrossSectionSandboxModule();
                }
            }
            // When a menu is opened, validate the action of the active buttons
            else if (_state == SecondaryHandState.MenuOpened)
                ValidateMenu();
        }
    }

    /// <summary>
    /// Event for the Vive index trigger : go back from a submenu, else validate
    /// </summary>
    private void BackOrValidateMenuEvent()
    {
        // When going back, this path uses BackMenuEvent, which does not stop the ruler, exploded
        // view or cross-section module as the ValidateMenuEvent path does.
        if (_state == SecondaryHandState.SubMenuOpened)
            BackMenuEvent();
        else
            ValidateMenuEvent();
    }

    /// <summary>
    /// Event for pressed button B
    /// </summary>
    public void PressButtonVRStep()
    {
        // Unlike BackMenuEvent, this method makes no Scene3D check.
        if (_state == SecondaryHandState.SubMenuOpened)
            BackMenu();
    }

    /// <summary>
    /// Validate the corresponding action of the selected button
    /// </summary>
    public void ValidateMenu()
    {
        // Needs an open menu and a selected sector. A press with the stick centred, or while in a
        // sub-state, does nothing here.
        if (_state == SecondaryHandState.MenuOpened && _activeSelector != -1)
        {
            // The state is now 'SubMenuOpened' whatever the state will be change after
            _state = SecondaryHandState.SubMenuOpened;
            // The refresh shows the chosen button as Activate. Cases that set MenuOpened below do
            // not refresh again, so the look stays until the next sector change, a close, or the
            // delayed reset.
            ChangeActiveSelector();

            // Classic preview mode
            if (_currentMenuOpen == SecondaryHandMenuType.PreviewClassic && _activeSelector < _buttonsClassicMenu.Count)
            {
                switch ((ButtonClassicMenu)_activeSelector)
                {
                    // Switching to sandbox keeps the menu open and fires the open trigger again
                    // with the sandbox MenuType.
                    case ButtonClassicMenu.Sandbox:
                        _state = SecondaryHandState.MenuOpened;
                        Messenger.Broadcast("_ON_CLICK_START_STOP_SANDBOX_BUTTON_");
                        OpenSandboxMenu();
                        break;
                    case ButtonClassicMenu.Previous:
                        _state = SecondaryHandState.MenuOpened;
                        Messenger.Broadcast("_ON_CLICK_PREVIOUSPOI_BUTTON_");
                        break;
                    // Media, Pois and Options open a VR panel and stay in SubMenuOpened. Update
                    // stops reading the joystick until a back press closes the panel through
                    // BackMenu.
                    case ButtonClassicMenu.Media:
                        ViewPreview.Instance.OpenCloseMenuMediasVR(true);
                        break;
                    case ButtonClassicMenu.Pois:
                        ViewPreview.Instance.OpenCloseMenuPoisVR(true);
                        break;
                    case ButtonClassicMenu.Options:
                        ViewPreview.Instance.OpenCloseMenuOptionsVR(true);
                        break;
                    case ButtonClassicMenu.Next:
                        _state = SecondaryHandState.MenuOpened;
                        Messenger.Broadcast("_ON_CLICK_NEXTPOI_BUTTON_");
                        break;
                    case ButtonClassicMenu.Replay:
                        _state = SecondaryHandState.MenuOpened;
                        Messenger.Broadcast("_ON_CLICK_REPLAY_STEP_");
                        break;
                    // Home stays in SubMenuOpened after broadcasting.
                    case ButtonClassicMenu.Home:
                        Messenger.Broadcast("_ON_CLICK_HOME_BUTTON_");
                        break;
                }
            }
            // Sandbox Preview Mode
            else if (_currentMenuOpen == SecondaryHandMenuType.SandBox && _activeSelector < _buttonsSandboxMenu.Count)
            {
                // Default for every sandbox action; only the ruler, exploded view and options
                // branches move to SubMenuOpened.
                _state = SecondaryHandState.MenuOpened;
                switch ((ButtonSandBoxMenu)_activeSelector)
                {
                    case ButtonSandBoxMenu.ReturnClassicMenu:
                        // Leaving sandbox resets floor and ceiling transparency and broadcasts the
                        // same start/stop message used to enter it.
                        VRManager.Instance.ResetFloorAndCeilingTransparency();
                        Messenger.Broadcast("_ON_CLICK_START_STOP_SANDBOX_BUTTON_");
                        OpenPreviewClassicMenu();
                        break;
                    case ButtonSandBoxMenu.RulerMode:
                        // Stop ruler if already in ruler mode
                        if (ControlerPreview.Instance.IsRulerModuleActive())
                        {
                            ControlerPreview.Instance.StopRulerSandboxMode();
                            _state = SecondaryHandState.MenuOpened;
                        }
                        else
                        {
                            // Starting a ruler enters SubMenuOpened, so a later press routed
                            // through ValidateMenuEvent both leaves the sub-state and stops the
                            // ruler.
                            _state = SecondaryHandState.SubMenuOpened;
                            ControlerPreview.Instance.SwitchToRulerSandboxMode();
                            ControlerPreview.Instance.StartNewRulerSandBoxModule();
                        }
                        break;
                    case ButtonSandBoxMenu.ExplodedModule:
                        // Toggles like the ruler: the first validation starts the exploded view in
                        // SubMenuOpened, and a second one stops it.
                        if (ControlerPreview.Instance.IsExplodedViewModuleActive())
                        {
                            ControlerPreview.Instance.StopExplodedViewSandboxModule();
                            _state = SecondaryHandState.MenuOpened;
                        }
                        else
                        {
                            _state = SecondaryHandState.SubMenuOpened;
                            ControlerPreview.Instance.SwitchToExplodedViewMode();
                        }
                        break;
                    // The state stays MenuOpened. The cross-section menu replaces the sandbox
                    // menu, and Update does not close it when the stick is released.
                    case ButtonSandBoxMenu.CrossSectionModule:
                        OpenCrossSectionMenu();
                        ControlerPreview.Instance.SwitchToCrossSectionMode();
                        break;
                    case ButtonSandBoxMenu.Options:
                        _state = SecondaryHandState.SubMenuOpened;
                        ViewPreview.Instance.OpenCloseMenuOptionsVR(true);
                        break;
                    case ButtonSandBoxMenu.ResetTransform:
                        // Uses the instance found in Init rather than ControlerPreview.Instance.
                        _controlerPreview.ResetAssembly();
                        break;
                    case ButtonSandBoxMenu.ResetRuler:
                        // Stop current ruler
                        ControlerPreview.Instance.CancelRulerSandBoxModule();
                        // Destroy all rulers
                        ControlerPreview.Instance.RemoveAllRulers();
                        break;
                }
            }
            // CrossSection menu Mode
            else if (_currentMenuOpen == SecondaryHandMenuType.CrossSection && _activeSelector < _buttonsCrossSectionMenu.Count)
            {
                // Every cross-section action returns to MenuOpened, so the axis and inverse
                // buttons can be pressed repeatedly.
                _state = SecondaryHandState.MenuOpened;
                switch ((ButtonCrossSectionMenu)_activeSelector)
                {
                    case ButtonCrossSectionMenu.XAxis:
                        // Each axis button passes a unit vector along X, Y or Z.
                        ControlerPreview.Instance.ChangeCrossSectionAxis(new Vector3(1, 0, 0));
                        break;
                    case ButtonCrossSectionMenu.YAxis:
                        ControlerPreview.Instance.ChangeCrossSectionAxis(new Vector3(0, 1, 0));
                        break;
                    case ButtonCrossSectionMenu.ZAxis:
                        ControlerPreview.Instance.ChangeCrossSectionAxis(new Vector3(0, 0, 1));
                        break;
                    case ButtonCrossSectionMenu.Inverse:
                        ControlerPreview.Instance.ChangeCrossSectionInverse();
                        break;
                    case ButtonCrossSectionMenu.Reset:
                        ControlerPreview.Instance.ResetAndDisableCrossSectionModule();
                        break;
                    case ButtonCrossSectionMenu.ReturnSandboxMenu:
                        // Returning opens the sandbox menu; nothing here stops the cross-section
                        // module.
                        OpenSandboxMenu();
                        break;
                }
            }
        }
    }

    /// <summary>
    ///  Event for Back Button
    /// </summary>
    public void BackMenuEvent()
    {
        // Back is ignored outside a sub-state and outside Scene3D. From MenuOpened, the menu
        // closes by releasing the stick instead, except for the cross-section menu.
        if (_state == SecondaryHandState.SubMenuOpened && AbstractControler.CurrentPlayerState == GlobalPlayerState.Scene3D)
            BackMenu();
    }

    /// <summary>
    /// Comeback to previous menu (or close current menu if the first one)
    /// </summary>
    private void BackMenu()
    {
        if (_state == SecondaryHandState.SubMenuOpened)
        {
            // Closes whichever VR panels were opened from the menu.
            ViewPreview.Instance.CloseAllMenuVR();

            // If the joystick is tilted
            if (VRManager.Instance.GetAxis(AbstractVRController.HandType.SecondaryHand) != Vector2.zero)
            {
                // Stick still tilted: return to the menu, with the active button redrawn as Select
                // instead of Activate.
                _state = SecondaryHandState.MenuOpened;
                ChangeActiveSelector();
            }
            else
            {
                // Stick released: close the menu, which also clears the selection and unselects
                // every button.
                _state = SecondaryHandState.MenuClosed;
                CloseMenu();
            }
        }
    }
}
