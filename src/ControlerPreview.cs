/*
 * Runs the VR preview player. On Awake it removes the scene's main camera, hands itself to
 * VRManager and turns off the standalone UI input module. It then waits for VR, then for the
 * language manager, before two startup checks: a Textures folder under the platform's streaming
 * assets path, and a PlayerPrefs flag for model conversion. Either check may reimport or convert
 * every local project before Init starts the project chosen by GlobalModelManager or loads the
 * preview scene. After startup, Messenger events and Update drive ModelPreview, ViewPreview and
 * LocalProjectsManager: slideshow and screen-saver timing, project download, update and delete,
 * and lazily added sandbox modules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.XR;

/// <summary>
/// Reached through the lazy Instance lookup. Startup runs through a chain of coroutines and
/// callbacks that ends in Init. Most later work is done in Messenger handlers registered in
/// InitEvents.
/// </summary>
public class ControlerPreview : AbstractControler
{
    /// <summary>
    /// Project name passed to LangManager and LoadModels whenever the app returns to the project
    /// list after a download or delete.
    /// </summary>
    public static readonly string PROJECTSELECTIONNAME = "PROJECT_SELECTION";
    /// <summary>
    /// Scene name loaded together with PROJECTSELECTIONNAME, and also as the first scene of a
    /// project in OnClickPlayButton.
    /// </summary>
    public static readonly string SEQUENCESELECTIONNAME = "SequenceSelection";

    private ModelPreview _modelPreview;
    private ViewPreview _viewPreview;

    /// <summary>
    /// Seconds without a touch in a 3D preview scene before Update starts the slideshow. This only
    /// happens while _screenSaverActive is set.
    /// </summary>
    private float _screenSaverTime = 120;
    /// <summary>
    /// Time.time of the last touch. Update also resets it every frame while no 3D preview scene is
    /// shown, so the idle count starts when a scene opens.
    /// </summary>
    private float _lastInputTime;
    /// <summary>
    /// Set to true before each UpdateProject call in the batch coroutines. UpdateProjectComplete
    /// clears it when the download-complete event fires, and the coroutine polls it each frame so
    /// projects update one at a time.
    /// </summary>
    private bool _isUpdating;
    /// <summary>
    /// Set from My3DplayerManager.AutoDemo in ModelLoaded through SetAutoDemoActive. It gates the
    /// idle slideshow in Update.
    /// </summary>
    private bool _screenSaverActive;

    private VRManager _avatarControlerVR;
    /// <summary>
    /// Set as the first step of Init. InitOrCheckTftModels and EndTftModelsHasBeenUpdated test it,
    /// so Init runs once even when several startup paths reach it.
    /// </summary>
    private bool _isInit;

    /// <summary>
    /// Sandbox modules are added as components on this GameObject the first time a Switch method
    /// runs. Until then they stay null, and every method that uses them checks for that.
    /// </summary>
    private RulerModule _rulerModule;
    private ExplodedViewModule _explodedViewModule;
    private CrossSectionModule _crossSectionModule;

    /// <summary>
    /// Number of copied files still to be written by the mobile copy. MakeInternalCopyMobile sets
    /// it to 3 or 1, and SaveFileMobile counts it down.
    /// </summary>
    private int nbfile = 3;

    private static ControlerPreview instance = null;

    /// <summary>
    /// Looks up a GameObject named "ControlerPreview" once and caches its component. The second
    /// check only logs; null is still returned to the caller.
    /// </summary>
    public static ControlerPreview Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.Find("ControlerPreview").GetComponent<ControlerPreview>();
            }

            if (instance == null)
            {
                Debug.LogError("Controler Preview try to get");
            }

            return instance;
        }
    }

    /// <summary>
    /// Gives the base class the ModelPreview singleton, which stays null until
    /// AwakeModelAndProjectLists runs.
    /// </summary>
    protected override AbstractModel AbstractModel => _modelPreview;

    protected override void Awake()
    {
        // The base Awake runs first, then the VR setup below.
        base.Awake();

        AwakeControler();
    }

    /// <summary>
    /// Also re-run by SaveFileMobile once all copied files are written. The main camera's object is
    /// destroyed before VRManager.Init receives this controller. The EventSystem's
    /// StandaloneInputModule is then disabled, and the rest of startup continues in the coroutine.
    /// </summary>
    void AwakeControler()
    {
        Destroy(Camera.main.gameObject);
        _avatarControlerVR = VRManager.Instance;
        _avatarControlerVR.Init(this);

        GameObject.Find("EventSystem").GetComponent<StandaloneInputModule>().enabled = false;

        StartCoroutine(EndAwakeControlerVRCoroutine());
    }

    /// <summary>
    /// Polls once per frame until VRManager reports IsInit. Only then is _viewPreview assigned, so
    /// loading-screen calls made before this point have no view to reach.
    /// </summary>
    private IEnumerator EndAwakeControlerVRCoroutine()
    {
        while (!_avatarControlerVR.IsInit)
        {
            yield return null;
        }

        _viewPreview = ViewPreview.Instance;

        // Check preview 
        if (My3DplayerManager.Instance.IsPreviewVersion)
        {
            LoadAndCheckVersionNumberWithServer();
        }

        //Wait langmanager to add all languages
        if (!InternalLangManager.Instance.IsInitialized())
        {
            // The delegate is removed again at the end of AwakeModelAndProjectLists, so it fires
            // only once.
            InternalLangManager.Instance.AddLanguageAddDelegate(AwakeModelAndProjectLists);
        }
        else
        {
            AwakeModelAndProjectLists();
        }
    }

    /// <summary>
    /// IsEditorMode is only logged; startup carries on either way. When only the model flag is
    /// missing, the conversion check starts directly. When materials are missing,
    /// EndMaterialUpdated later calls InitOrCheckTftModels, so the model check follows it.
    /// </summary>
    void AwakeModelAndProjectLists()
    {
        if (IsEditorMode)
        {
            Debug.LogError("Wrong Scene");
        }

        _modelPreview = ModelPreview.Instance;

        var lpm = LocalProjectsManager.Instance;

        // Both checks must pass before Init runs; otherwise the failing checks run one after the
        // other (materials first), and each ends by calling Init only while _isInit is still false,
        // so Init runs once even if both checks run.
        bool checkUpdateMaterial = MaterialsHasBeenUpdated();
        bool checkUpdateTFTtoGlbConversion = TftModelsHasBeenUpdated();

        Debug.Log("Check update material = " +checkUpdateMaterial + " tft to glb = " + checkUpdateTFTtoGlbConversion);

        if (checkUpdateMaterial && checkUpdateTFTtoGlbConversion)
        {
            Init();
        }
        else
        {
            if (!checkUpdateMaterial)
            {
                StartCoroutine(CheckMaterialHasBeenUpdated());
            }

            else if (!checkUpdateTFTtoGlbConversion)
            {
                StartCoroutine(CheckTftModelsHasBeenUpdated());
            }
        }

        // Remove lang manager delegate
        InternalLangManager.Instance.RemoveLanguageAddDelegate(AwakeModelAndProjectLists);
    }

    /// <summary>
    /// _isInit is set before anything else so re-entrant startup paths skip. Resetting
    /// _lastInputTime starts the idle count now. LangManager is initialised after the first project
    /// or scene load has been requested.
    /// </summary>
    private void Init()
    {
        _isInit = true;
        _lastInputTime = Time.time;
        _modelPreview = ModelPreview.Instance;
        Application.deepLinkActivated += OnDeepLinkActivated;

        StartWithCurrentParameters();

        LangManager.Instance.Init();
    }
    protected override void GlobalInformationsReceived(ModelExternDial globalInfo)
    {
        base.GlobalInformationsReceived(globalInfo);
    }

    /// <summary>
    /// In the global version, a Manuel project sets the manual and opens with no sequence. A Player
    /// project clears the manual and opens the given SequenceId when it is not empty. Any other
    /// project type starts nothing. The preview version initialises ModelPreview and loads its
    /// scene. Builds that are neither do nothing here.
    /// </summary>
    private void StartWithCurrentParameters()
    {
        if (My3DplayerManager.Instance.IsGlobalVersion)
        {
            //ou ouvre directement le manuel.
            //sinon ouvre selection project.
            if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
            {
                //Charge un scene avec le playerId indiqué.
                _modelPreview.SetManual(GlobalModelManager.Instance.ProjectId);
                Debug.Log("Start preview  " + GlobalModelManager.Instance.ProjectId);

                StartPreviewForProjectId(GlobalModelManager.Instance.ProjectId);
            }
            else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Player)
            {
                Debug.Log("Start preview  " + GlobalModelManager.Instance.ProjectId);
                _modelPreview.ClearManuel();
                //Si un sequence id est indiqué.
                if (GlobalModelManager.Instance.SequenceId != string.Empty)
                {
                    StartPreviewForPlayerIdAndSequenceId(GlobalModelManager.Instance.ProjectId,
                        GlobalModelManager.Instance.SequenceId);
                }
                else
                {
                    StartPreviewForProjectId(GlobalModelManager.Instance.ProjectId);
                }
            }
        }
        else if (My3DplayerManager.Instance.IsPreviewVersion)
        {
            _modelPreview.Init();
            _modelPreview.LoadScene();
        }
    }

    /// <summary>
    /// Fetches the publication's project info first. The coroutine then chooses manual or player
    /// mode and may ask for a password.
    /// </summary>
    private void StartPreviewForPublicationId(string pubID, string sequenceId = "")
    {
        StartCoroutine(DownloadProjectInfoFromPubID(pubID, sequenceId));
    }

    private void StartPreviewForProjectId(string projectId)
    {
        // "-1" is the same sequence id that StartPreviewForPlayerIdAndSequenceId sends for an
        // empty one.
        _modelPreview.InitModelForProjectAndSequenceId(projectId, "-1");
    }

    private void StartPreviewForPlayerIdAndSequenceId(string playerId, string sequenceId)
    {
        // An empty id is mapped to "-1". For example, ("p1", "") becomes ("p1", "-1"), and ("p1",
        // "s2") passes through unchanged.
        _modelPreview.InitModelForProjectAndSequenceId(playerId, sequenceId == "" ? "-1" : sequenceId);
    }

    public void StartExternalViewerForId(string id)
    {
        // The default state for the id is created before the model scene loads.
        _modelPreview.CreateNewDefaultState(id);
        _modelPreview.LoadModelSceneFromModelId(id);
    }

    /// <summary>
    /// The slideshow and screen-saver logic only runs in a 3D scene in preview mode. The
    /// edge-toggle key is checked for any scene.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (_modelPreview != null)
        {
            if (_modelPreview.Scene != null && IsPreviewMode && _modelPreview.Scene.IsScene3D())
            {
                if (_modelPreview.IsSlideshowing())
                {
                    var slideshowTimer = _modelPreview.GetSlideshowTimer();
                    // A timer at or below zero is not counted down, so the slideshow waits until
                    // something sets a positive time again.
                    if (slideshowTimer > 0)
                    {
                        // Example: a timer of 0.5 with a deltaTime of 0.6 gives -0.1. The POI time
                        // is set to -1 and the POI advances by one. A timer of 0.5 with a
                        // deltaTime of 0.2 stores 0.3.
                        slideshowTimer -= Time.deltaTime;
                        if (slideshowTimer <= 0)
                        {
                            //if timer end, call next POI
                            _modelPreview.SetPOISlideshowTime(-1);
                            _modelPreview.ChangePOIWithAdding(1);
                        }
                        else
                        {
                            _modelPreview.SetPOISlideshowTime(slideshowTimer);
                        }
                    }

                    //check for touch
                    if (Input.touchCount > 0)
                    {
                        //stopSlideshow
                        OnClickSlideShowButton(false);
                        // Any touch during a slideshow stops it and returns to POI 0.
                        _modelPreview.ChangePOIWithId(0, false);
                    }
                }
                else
                {
                    //Check if there is input, if yes, then update timer
                    if (Input.touchCount > 0)
                    {
                        _lastInputTime = Time.time;
                    }

                    //Check for screenSaverTimer, if reach max, then launchSlideShow
                    if (_screenSaverActive && Time.time > _lastInputTime + _screenSaverTime)
                    {
                        OnClickSlideShowButton(true);
                    }
                }
            }
            else
            {
                // Outside a 3D preview scene, idle time never builds up, and any running slideshow
                // is switched off.
                _lastInputTime = Time.time;

                if (_modelPreview.IsSlideshowing())
                {
                    _modelPreview.SwitchSlideShow(false, true);
                }
            }

            if (!ViewPreview.Instance.IsLoadingScreen)
            {
                // E toggles edges only when no loading screen is up and the tree view is not open.
                if (!ViewPreview.Instance.IsInsideTreeView() && Input.GetKeyDown(KeyCode.E))
                {
                    ShowHideEdges();
                }
            }
        }
    }

    /// <summary>
    /// The url is not read. In the preview version, the current menu is cleaned and the app returns
    /// to the main menu.
    /// </summary>
    private void OnDeepLinkActivated(string url)
    {
        Debug.Log("OnDeepLinkActivated");
        if (My3DplayerManager.Instance.IsPreviewVersion)
        {
            _modelPreview.CleanPreviousMenu();
            BackToMainMenu();
        }
    }

    public void PreviewCheckAndStartDeepLinkUrl()
    {
    }

    /// <summary>
    /// Every listener added here is removed again in DestroyEvents. The batch update coroutines
    /// briefly swap the download-complete handler, so it may differ while they run.
    /// </summary>
    protected override void InitEvents()
    {
        base.InitEvents();

        Messenger.AddListener("_MODEL_LOADED_", ModelLoaded);

        // ShowLoadingScreen matches the string callback through its optional infoId parameter.
        Messenger.AddListener<string>("_ON_SHOW_LOADING_SCREEN_", ShowLoadingScreen);
        Messenger.AddListener("_ON_HIDE_LOADING_SCREEN_", HideLoadingScreen);

        Messenger.AddListener("_ON_CLICK_SLIDESHOW_BUTTON_", OnClickSlideShowButtonPhysicaly);
        Messenger.AddListener("_ON_CLICK_HOME_BUTTON_", OnClickHomeButton);

        Messenger.AddListener("_ON_CLICK_PAUSE_ANIMATION_BUTTON_", OnClickPauseAnimationButton);
        Messenger.AddListener("_ON_CLICK_PLAY_ANIMATION_BUTTON_", OnClickPlayAnimationButton);
        Messenger.AddListener("_ON_CLICK_START_STOP_SANDBOX_BUTTON_", OnClickChangePreviewMode);

        Messenger.AddListener<string>("_ON_CLICK_UPDATE_PROJECT_BUTTON_", OnClickUpdateButton);
        Messenger.AddListener<string>("_ON_CLICK_DELETE_PROJECT_BUTTON_", OnClickDeleteButton);
        Messenger.AddListener<string>("_ON_CLICK_PLAY_PROJECT_BUTTON_", OnClickPlayButton);

        Messenger.AddListener("_ON_CLICK_PREVIOUSPOI_BUTTON_", OnClickPreviousPoiButton);
        Messenger.AddListener("_ON_CLICK_NEXTPOI_BUTTON_", OnClickNextPoiButton);
        Messenger.AddListener<string>("_ON_CLICK_POI_BUTTON_", OnClickPoiButton);
        Messenger.AddListener<string, int>("_ON_CLICK_SCENEMENU_BUTTON_", OnClickLoadScene);

        Messenger.AddListener("_ON_CLICK_DOWNLOAD_PLAYER_", OnClickDownloadPlayer);

        Messenger.AddListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", DownloadProjectComplete);
        Messenger.AddListener<string>("_ON_END_EDIT_PLAYER_INFO_", OnEndEditPlayerInfoReceived);

        Messenger.AddListener("_ANIMATION_STEP_ENDED", EndLastAnimationPOI);

        Messenger.AddListener("_ON_CAMERA_END_MOUVEMENT_", OnCameraEndMouvement);

        Messenger.AddListener("_ON_CLICK_REPLAY_STEP_", OnClickReplayStepVR);
        Messenger.AddListener<string>("_ON_CLICK_OPEN_PLAYER_ON_SIDE_", OpenPlayerInSidePanelVR);
    }
    protected override void DestroyEvents()
    {
        base.DestroyEvents();

        // Only the model-loaded removal is guarded by an event-table check. The others are removed
        // unconditionally before Messenger.Cleanup.
        if (Messenger.eventTable.ContainsKey("_MODEL_LOADED_"))
        {
            Messenger.RemoveListener("_MODEL_LOADED_", ModelLoaded);
        }

        Messenger.RemoveListener<string>("_ON_SHOW_LOADING_SCREEN_", ShowLoadingScreen);
        Messenger.RemoveListener("_ON_HIDE_LOADING_SCREEN_", HideLoadingScreen);

        Messenger.RemoveListener("_ON_CLICK_SLIDESHOW_BUTTON_", OnClickSlideShowButtonPhysicaly);
        Messenger.RemoveListener("_ON_CLICK_HOME_BUTTON_", OnClickHomeButton);

        Messenger.RemoveListener("_ON_CLICK_PLAY_ANIMATION_BUTTON_", OnClickPlayAnimationButton);
        Messenger.RemoveListener("_ON_CLICK_PAUSE_ANIMATION_BUTTON_", OnClickPauseAnimationButton);

        Messenger.RemoveListener<string>("_ON_CLICK_UPDATE_PROJECT_BUTTON_", OnClickUpdateButton);
        Messenger.RemoveListener<string>("_ON_CLICK_DELETE_PROJECT_BUTTON_", OnClickDeleteButton);
        Messenger.RemoveListener<string>("_ON_CLICK_PLAY_PROJECT_BUTTON_", OnClickPlayButton);

        Messenger.RemoveListener("_ON_CLICK_PREVIOUSPOI_BUTTON_", OnClickPreviousPoiButton);
        Messenger.RemoveListener("_ON_CLICK_NEXTPOI_BUTTON_", OnClickNextPoiButton);
        Messenger.RemoveListener<string>("_ON_CLICK_POI_BUTTON_", OnClickPoiButton);
        Messenger.RemoveListener<string, int>("_ON_CLICK_SCENEMENU_BUTTON_", OnClickLoadScene);
        Messenger.RemoveListener("_ON_CLICK_START_STOP_SANDBOX_BUTTON_", OnClickChangePreviewMode);

        Messenger.RemoveListener<string>("_ON_END_EDIT_PLAYER_INFO_", OnEndEditPlayerInfoReceived);

        Messenger.RemoveListener("_ON_CLICK_DOWNLOAD_PLAYER_", OnClickDownloadPlayer);

        Messenger.RemoveListener("_ANIMATION_STEP_ENDED", EndLastAnimationPOI);

        Messenger.RemoveListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", DownloadProjectComplete);

        Messenger.RemoveListener("_ON_CAMERA_END_MOUVEMENT_", OnCameraEndMouvement);

        Messenger.RemoveListener("_ON_CLICK_REPLAY_STEP_", OnClickReplayStepVR);
        Messenger.RemoveListener<string>("_ON_CLICK_OPEN_PLAYER_ON_SIDE_", OpenPlayerInSidePanelVR);

        Messenger.Cleanup();
    }

    /// <summary>
    /// Waits for the online info of the publication, then uses the first project of the merged
    /// list. A project that is not a player becomes the manual. A non-empty crypted password opens
    /// a popup: OK starts the preview and cancel hides the loading screen. An empty list shows an
    /// error on the loading screen, which stays up.
    /// </summary>
    public IEnumerator DownloadProjectInfoFromPubID(string pubID, string sequenceId = "")
    {
        var lpm = LocalProjectsManager.Instance;
        yield return StartCoroutine(lpm.AddOnlinePlayerInfoFromPublicationId(pubID));

        if (lpm.GetMergedList() != null && lpm.GetMergedList().m_Projects != null &&
            lpm.GetMergedList().m_Projects.Count > 0)
        {
            if (!LocalProjectsManager.Instance.GetMergedList().m_Projects[0].IsPlayer())
            {
                _modelPreview.SetManual(LocalProjectsManager.Instance.GetMergedList().m_Projects[0].GetId());
            }
            else
            {
                _modelPreview.ClearManuel();
            }

            if (lpm.GetMergedList().m_Projects[0].cryptedPassword != string.Empty)
            {
                HideLoadingScreen();
                _viewPreview.ShowHidePlayersSelectionView(false);
                _viewPreview.ShowAskPasswordPopup("INTERNALM3PSYSAZA_AddPassword", lpm.GetMergedList().m_Projects[0].cryptedPassword, () => { StartPreviewForPlayerIdAndSequenceId(LocalProjectsManager.Instance.GetMergedList().m_Projects[0].GetId(), sequenceId);}, HideLoadingScreen
                ,"INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
            }
            else
            {
                StartPreviewForPlayerIdAndSequenceId(LocalProjectsManager.Instance.GetMergedList().m_Projects[0].GetId(), sequenceId);
            }
        }
        else
        {
            _viewPreview.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_ERRORNOPUBLICATION");
        }
    }

    /// <summary>
    /// The loading screen is shown on both sides of a 0.01 s wait. Without internet, an error popup
    /// whose close hides the loading screen is shown. Otherwise the publication is added, and its
    /// completion returns as the download-complete event.
    /// </summary>
    private IEnumerator DownloadProject(string val)
    {
        ShowLoadingScreen();
        yield return new WaitForSeconds(0.01f);
        ShowLoadingScreen();
        if (!ResourcesManager.Instance.IsInternetConnected())
        {
            AbstractView.AbstractInstance.ShowErrorMessage("INTERNALM3PSYSAZA_NoInternetMobileTitle", HideLoadingScreen);
        }
        else
        {
            LocalProjectsManager.Instance.AddProjectFromPublicationId(val);
        }
    }

    /// <summary>
    /// Also called directly at the end of both batch update coroutines. It rebuilds the merged
    /// project list file. In the preview version it then switches language to the project list and
    /// reloads the selection scene.
    /// </summary>
    private void DownloadProjectComplete()
    {
        LocalProjectsManager.Instance.CreateMergedProjectListFile();

        if (My3DplayerManager.Instance.IsPreviewVersion)
        {
            LangManager.Instance.ChangeCurrentProject(PROJECTSELECTIONNAME);
            HideLoadingScreen();
            StartCoroutine(LoadModels(PROJECTSELECTIONNAME, SEQUENCESELECTIONNAME));
        }
    }

    /// <summary>
    /// The batch coroutines depend on the download-complete event after this call to clear
    /// _isUpdating and move on.
    /// </summary>
    private void UpdateProject(string playerId)
    {
        ShowLoadingScreen();
        LocalProjectsManager.Instance.ReimportProject(playerId);
    }

    /// <summary>
    /// Two 0.15 s waits surround the delete, then the loading screen is hidden and the project list
    /// scene is reloaded.
    /// </summary>
    private IEnumerator DeleteProject(string val)
    {
        ShowLoadingScreen();
        yield return new WaitForSeconds(0.15f);
        LocalProjectsManager.Instance.DeleteProject(val);
        yield return new WaitForSeconds(0.15f);
        HideLoadingScreen();
        StartCoroutine(LoadModels(PROJECTSELECTIONNAME, SEQUENCESELECTIONNAME));
    }

    public void OnEndEditPlayerInfoReceived(string val)
    {
        // Stores the publication code typed by the user. OnClickDownloadPlayer reads it.
        LocalProjectsManager.Instance._publicationCodeToDL = val;
    }

    /// <summary>
    /// Waits for the end of the current frame before asking ModelPreview to load the named project
    /// and sequence.
    /// </summary>
    private IEnumerator LoadModels(string projectName, string sequenceName)
    {
        yield return new WaitForEndOfFrame();

        _modelPreview.LoadSceneForProjectAndSequenceName(projectName, sequenceName);
    }

    /// <summary>
    /// Handles the model-loaded event. 3D scenes get a reflection probe and edges set from
    /// ShowEdge. Outside the external viewer they also send a statistic, set the screen saver from
    /// AutoDemo, and start recording slideshows. The loading screen is hidden here only when edges
    /// are off. InitVRAvatar runs for every loaded scene, menus included.
    /// </summary>
    private void ModelLoaded()
    {
        _modelPreview.Model3DLoaded();

        if (_modelPreview.Scene.IsScene3D())
        {
            InitReflectionProb();

            ShowHideEdge(My3DplayerManager.Instance.ShowEdge, true);
            if (!AbstractControler.IsExternalViewerMode)
            {
                My3DplayerManager.Instance.SendStatistic("Sequence Launched");
                SetAutoDemoActive(My3DplayerManager.Instance.AutoDemo);

                if (My3DplayerManager.Instance.RecordCurrentSequence)
                {
                    _modelPreview.SwitchSlideShow(true, false);
                }

                if (!My3DplayerManager.Instance.ShowEdge)
                {
                    HideLoadingScreen();
                }
            }
        }
        
        InitVRAvatar();
    }

    /// <summary>
    /// After the base step, the preview version reloads the project list in place. The global
    /// version opens the global scene instead.
    /// </summary>
    public override void BackToMainMenu()
    {
        base.BackToMainMenu();

        if (My3DplayerManager.Instance.IsPreviewVersion)
        {
            StartCoroutine(LoadBack());
        }
        else if (My3DplayerManager.Instance.IsGlobalVersion)
        {
            My3DplayerManager.Instance.OpenGlobalScene();
        }
    }

    /// <summary>
    /// Shows the loading screen and waits for the end of the frame before ModelPreview.LoadBack.
    /// The edge module is destroyed after that.
    /// </summary>
    private IEnumerator LoadBack()
    {
        ShowLoadingScreen();
        yield return new WaitForEndOfFrame();
        ModelPreview.Instance.LoadBack();
        
        DestroyEdgeModule();
    }

    /// <summary>
    /// Returns true when the end of the project was handled here. A recording ends its session. A
    /// slideshow or a non-manual project returns false. A manual shows a popup that either goes
    /// back to the menu after its last sequence or opens the next sequence.
    /// </summary>
    public bool EndCurrentProjectRead()
    {
        if (My3DplayerManager.Instance.RecordCurrentSequence)
        {
            ViewPreview.Instance.EndRecordSession();
            return true;
        }

        if (_modelPreview.IsSlideshowing())
        {
            return false;
        }

        if (_modelPreview.IsManual())
        {
            if (_modelPreview.IsLastSequenceManual())
            {
                ViewPreview.Instance.ShowMessagePopup("INTERNALM3PSYSAZA_EndManualTitle",
                    "INTERNALM3PSYSAZA_EndManualMessage", _modelPreview.LoadBack, null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_BackToMenu");
            }
            else
            {
                ViewPreview.Instance.ShowMessagePopup("INTERNALM3PSYSAZA_EndSequenceManualTitle",
                    "INTERNALM3PSYSAZA_EndSequenceManualMessage", _modelPreview.OpenNextSequenceManual, null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    public void OnClickPreviousPoiButton()
    {
        // Steps back one POI; ModelPreview decides what happens at the first one.
        _modelPreview.ChangePOIWithAdding(-1);
    }

    public void OnClickNextPoiButton()
    {
        _modelPreview.ChangePOIWithAdding(1);
    }

    public void OnClickPoiButton(string val)
    {
        // The POI id arrives as a string from the menu button.
        _modelPreview.ChangePOIWithId(val);
    }

    public void OnClickDownloadPlayer()
    {
        // An empty stored code starts no download.
        if (LocalProjectsManager.Instance._publicationCodeToDL != string.Empty)
        {
            OnClickDownloadButton(LocalProjectsManager.Instance._publicationCodeToDL);
        }
    }

    /// <summary>
    /// Example: "PROJECT_SELECTION/SequenceSelection" gives the project "PROJECT_SELECTION" and the
    /// scene "SequenceSelection". "Intro" gives an empty project and the scene "Intro". "a/b/c"
    /// keeps only "a" and "b". A manual stores the sequence index, and the model is reset before
    /// the deferred load.
    /// </summary>
    private void OnClickLoadScene(string val, int index)
    {
        ShowLoadingScreen();
        string projectName;
        string sceneName;

        if (val.Contains("/"))
        {
            projectName = val.Split('/')[0];
            sceneName = val.Split('/')[1];
        }
        else
        {
            projectName = "";
            sceneName = val;
        }

        if (_modelPreview.IsManual())
        {
            _modelPreview.SetCurrentSequenceIndexManuel(index);
        }

        _modelPreview.ResetAll(false);

        StartCoroutine(LoadModels(projectName, sceneName));
    }


    private void OnClickPauseAnimationButton()
    {
        ModelPreview.Instance.PauseAnimation();
    }

    private void OnClickPlayAnimationButton()
    {
        ModelPreview.Instance.UnPauseAnimation();
    }

    private void OnClickHomeButton()
    {
        StartCoroutine(LoadBack());
    }

    private void OnClickUpdateButton(string val)
    {
        UpdateProject(val);
    }

    /// <summary>
    /// The project found in the merged list decides the mode: a player clears the manual, anything
    /// else becomes the manual with its own id. Its selection scene then loads.
    /// </summary>
    private void OnClickPlayButton(string projectId)
    {
        var projInfo = LocalProjectsManager.Instance.GetMergedList().GetProjectModelByProjectId(projectId);
        if (projInfo.IsPlayer())
        {
            _modelPreview.ClearManuel();
        }
        else
        {
            _modelPreview.SetManual(projInfo.GetId());
        }

        StartCoroutine(LoadModels(projectId, SEQUENCESELECTIONNAME));
    }

    /// <summary>
    /// Starts the slideshow, or stops it when it runs (the button again, or a touch).
    /// </summary>
    private void OnClickSlideShowButton(bool state)
    {
        _modelPreview.SwitchSlideShow(state && !_modelPreview.IsSlideshowing());
    }

    private void OnClickDeleteButton(string val)
    {
        StartCoroutine(DeleteProject(val));
    }

    private void OnClickDownloadButton(string val)
    {
        StartCoroutine(DownloadProject(val));
    }

    /// <summary>
    /// Starts the slideshow once the finger is lifted. A touch still down would reach Update, which
    /// stops a running slideshow on any touch.
    /// </summary>
    private void OnClickSlideShowButtonPhysicaly()
    {
        StartCoroutine(LaunchSlideShowAfterReleaseClick(true));
    }

    /// <summary>
    /// Polls at each end of frame until Input.touchCount is zero.
    /// </summary>
    private IEnumerator LaunchSlideShowAfterReleaseClick(bool state)
    {
        while (Input.touchCount > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        OnClickSlideShowButton(state);
    }

    public void SetAutoDemoActive(bool active)
    {
        // True lets Update start the slideshow after _screenSaverTime seconds without a touch.
        _screenSaverActive = active;
    }

    private void OnCameraEndMouvement()
    {
        // The POI zone is moved only in preview mode, not in sandbox mode.
        if (IsPreviewMode)
        {
            _avatarControlerVR.UpdatePoiZonePosition();
        }
    }

    void EndLastAnimationPOI()
    {
        _modelPreview.EndLastAnimationPOI();
    }

    /// <summary>
    /// The base class, the view and then the VR state are updated in that order, so VR reads the
    /// state just set.
    /// </summary>
    public override void ShowLoadingScreen(string infoId = "")
    {
        base.ShowLoadingScreen(infoId);
        _viewPreview.ShowLoadingScreen(infoId);
        
        _avatarControlerVR.UpdateVRFromPlayer3DState();
    }

    /// <summary>
    /// The player state is chosen before the base call: Scene3D when a 3D scene is loaded, Menu
    /// otherwise, including when no model or scene exists yet.
    /// </summary>
    public override void HideLoadingScreen()
    {
        if (_modelPreview != null && _modelPreview.Scene != null && _modelPreview.Scene.IsScene3D())
        {
            _currentPlayerState = GlobalPlayerState.Scene3D;
        }
        else
        {
            _currentPlayerState = GlobalPlayerState.Menu;
        }

        base.HideLoadingScreen();
        _viewPreview.HideLoadingScreen();
        
        _avatarControlerVR.UpdateVRFromPlayer3DState();
    }

    #region Mobile

    /// <summary>
    /// Returns true only when both PlayerPrefs keys exist. Otherwise it starts the copy and returns
    /// false; SaveFileMobile then reruns AwakeControler when the copy finishes.
    /// </summary>
    bool CheckAndInitMobile()
    {
        var rm = ResourcesManager.Instance;

        if (PlayerPrefs.HasKey("M3PInitVersion") && PlayerPrefs.HasKey("M3PInitVersionNewLangVersion"))
        {
            return true;
        }
        else
        {
            MakeInternalCopyMobile();
            return false;
        }
    }

    /// <summary>
    /// On first run, the folders are created and three files are read from streaming assets. When
    /// only the newer language key is missing, the language file alone is read. When both keys
    /// exist, nothing is read and nbfile is unchanged.
    /// </summary>
    void MakeInternalCopyMobile()
    {
        string destination = Application.persistentDataPath + "/PROJECT_SELECTION";

        if (!PlayerPrefs.HasKey("M3PInitVersion"))
        {
            nbfile = 3;
            Directory.CreateDirectory(destination);
            Directory.CreateDirectory(destination + "/XMLs");
            ResourcesManager.Instance.LoadText(ResourcesManager.locationType.streamingAssets, "PROJECT_SELECTION",
                "PROJECT_SELECTION_langs.csv", SavePROJECTSELECTIONLangMobile, false);
            ResourcesManager.Instance.LoadText(ResourcesManager.locationType.streamingAssets, "PROJECT_SELECTION",
                "PROJECT_SELECTION_texts.csv", SavePROJECTSELECTIONTextMobile, false);
            ResourcesManager.Instance.LoadText(ResourcesManager.locationType.streamingAssets, "PROJECT_SELECTION/XMLs",
                "SequenceSelection.xml", SaveSequenceSelectionXMLMobile, false);
        }
        else if (!PlayerPrefs.HasKey("M3PInitVersionNewLangVersion"))
        {
            nbfile = 1;
            ResourcesManager.Instance.LoadText(ResourcesManager.locationType.streamingAssets, "PROJECT_SELECTION",
                "PROJECT_SELECTION_langs.csv", SavePROJECTSELECTIONLangMobile, false);
        }
    }

    void SaveSequenceSelectionXMLMobile(string file)
    {
        SaveFileMobile(Application.persistentDataPath + "/PROJECT_SELECTION/XMLs/SequenceSelection.xml", file);
    }

    void SavePROJECTSELECTIONLangMobile(string file)
    {
        SaveFileMobile(Application.persistentDataPath + "/PROJECT_SELECTION/PROJECT_SELECTION_langs.csv", file);
    }

    void SavePROJECTSELECTIONTextMobile(string file)
    {
        SaveFileMobile(Application.persistentDataPath + "/PROJECT_SELECTION/PROJECT_SELECTION_texts.csv", file);
    }

    /// <summary>
    /// File.CreateText overwrites any existing file, and WriteLine adds a line break after the
    /// content. Example: with nbfile at 3, the third save brings it to 0, stores
    /// Application.version under both keys and reruns AwakeControler.
    /// </summary>
    void SaveFileMobile(string address, string file)
    {
        StreamWriter writer = File.CreateText(address);
        writer.WriteLine(file);
        writer.Close();
        nbfile--;
        if (nbfile == 0)
        {
            PlayerPrefs.SetString("M3PInitVersionNewLangVersion", Application.version);
            PlayerPrefs.SetString("M3PInitVersion", Application.version);

            AwakeControler();
        }
    }

    /// <summary>
    /// The Textures folder is the only marker of a finished material update. EndMaterialUpdated
    /// creates it.
    /// </summary>
    bool MaterialsHasBeenUpdated()
    {
        string texturesPath = Utils.GetStreamingAssetPathForCurrentPlatform() + "/Textures";
        if (System.IO.Directory.Exists(texturesPath))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Waits for LocalProjectsManager to finish initialising before reading the merged list.
    /// Online, a project that is NotUptoDated or Updated starts the conversion; otherwise the check
    /// ends at once. Offline with no local projects, the check also ends.
    /// </summary>
    IEnumerator CheckMaterialHasBeenUpdated()
    {
        while (!LocalProjectsManager.Instance.IsInit)
        {
            yield return new WaitForEndOfFrame();
        }

        bool connectedToInternet = ResourcesManager.Instance.IsInternetConnected();
        
        if (connectedToInternet)
        {
            //Check if all project are up to date
            var mergedList = LocalProjectsManager.Instance.GetMergedList();
            if (mergedList.m_Projects != null && mergedList.m_Projects.Count > 0)
            {
                if (mergedList.m_Projects.Exists(model =>
                    model.m_State == ProjectModel.ProjectState.NotUptoDated ||
                    model.m_State == ProjectModel.ProjectState.Updated))
                {
                    StartCoroutine(ConvertMaterialForAllPlayerCoroutine());
                }
                else
                {
                    EndMaterialUpdated();
                }
            }
            else
            {
                EndMaterialUpdated();
            }
        }
        else
        {
            if (LocalProjectsManager.Instance.IsMergedListNotEmpty())
            {
                // Offline with local projects, the popup's close button goes on to the model check,
                // or calls Init once that is done, so the Textures folder is not created and the
                // check runs again at next start.
                AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_NoInternetTitle",
                    "INTERNALM3PSYSAZA_NoInternetMaterialUpdatedMessage", InitOrCheckTftModels, "INTERNALM3PSYSAZA_Close");
            }
            else
            {
                EndMaterialUpdated();
            }
        }
    }

    void OnValidateMessageUpdateMaterialPopup()
    {
        // Runs the same conversion as the online path of CheckMaterialHasBeenUpdated.
        StartCoroutine(ConvertMaterialForAllPlayerCoroutine());
    }

    /// <summary>
    /// The download-complete event is redirected to UpdateProjectComplete so reimports do not
    /// reload the project list. It is restored at the end.
    /// </summary>
    IEnumerator ConvertMaterialForAllPlayerCoroutine()
    {
        Messenger.RemoveListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", DownloadProjectComplete);
        Messenger.AddListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", UpdateProjectComplete);

        AbstractView.AbstractInstance.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_UpdateInProgress");
        Debug.Log("Start updating all player materials");
        List<ProjectModel> models = LocalProjectsManager.Instance.GetMergedList().m_Projects;
        // Only players that are not up to date are reimported, one at a time, each waiting for its
        // completion event.
        List<ProjectModel> notUpdated =
            models.FindAll(model =>
                model.m_State == ProjectModel.ProjectState.NotUptoDated && model.IsPlayer());

        //Download all not updated materials
        foreach (var model in notUpdated)
        {
            Debug.Log("Update player " + model.playerId);
            _isUpdating = true;
            UpdateProject(model.playerId);
            while (_isUpdating)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("Done converting " + model.playerId);
        }

        ShowLoadingScreen();
        AbstractView.AbstractInstance.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_UpdateInProgress");
        //Convert all updated materials
        
        
        List<ProjectModel> updated =
            models.FindAll(model =>
                model.m_State == ProjectModel.ProjectState.Updated);
        
        if (updated.Count > 0)
        {

            
            foreach (var model in updated)
            {
                Debug.Log("Convert player " + model.playerId);
                LocalProjectsManager.Instance.LoadPlayerAndConvertOldMaterial(model);
                while (LocalProjectsManager.Instance.IsConvertingAndDownloadingMaterials)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        Messenger.RemoveListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", UpdateProjectComplete);
        Messenger.AddListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", DownloadProjectComplete);
        // Called by hand because the event was pointed at UpdateProjectComplete during the loop.
        DownloadProjectComplete();
        EndMaterialUpdated();
    }

    void UpdateProjectComplete()
    {
        // Lets the waiting batch loop move to the next project.
        _isUpdating = false;
    }

    /// <summary>
    /// Creating the folder marks materials as done for later starts. The model check or Init
    /// follows.
    /// </summary>
    void EndMaterialUpdated()
    {
        string texturesPath = Utils.GetStreamingAssetPathForCurrentPlatform() + "/Textures";
        if (!Directory.Exists(texturesPath))
        {
            Directory.CreateDirectory(texturesPath);
        }


        InitOrCheckTftModels();
    }

    /// <summary>
    /// After the material check, the model check runs when it is still to do, else Init, once.
    /// </summary>
    void InitOrCheckTftModels()
    {
        if (_isInit)
            return;
        if (TftModelsHasBeenUpdated())
            Init();
        else
            StartCoroutine(CheckTftModelsHasBeenUpdated());
    }

    /// <summary>
    /// The global version never needs the conversion. Other builds rely on the flag written by
    /// EndTftModelsHasBeenUpdated.
    /// </summary>
    bool TftModelsHasBeenUpdated()
    {
        if (My3DplayerManager.Instance.IsGlobalVersion)
        {
            return true;
        }
        return PlayerPrefs.HasKey("TftModelsHasBeenUpdatedPreviewVR");
    }
    
    
    /// <summary>
    /// Follows the same steps as the material check. The offline popup differs: with local
    /// projects, its close button calls ExitApplication instead of carrying on, so Init is not
    /// reached.
    /// </summary>
    IEnumerator CheckTftModelsHasBeenUpdated()
    {
        Debug.Log("Start tft to glb conversion");
        while (!LocalProjectsManager.Instance.IsInit)
        {
            yield return new WaitForEndOfFrame();
        }

        bool connectedToInternet = ResourcesManager.Instance.IsInternetConnected();
        
        if (connectedToInternet)
        {
            //Check if all project are up to date
            var mergedList = LocalProjectsManager.Instance.GetMergedList();
            if (mergedList.m_Projects != null && mergedList.m_Projects.Count > 0)
            {
                if (mergedList.m_Projects.Exists(model =>
                    model.m_State == ProjectModel.ProjectState.NotUptoDated ||
                    model.m_State == ProjectModel.ProjectState.Updated))
                {
                    StartCoroutine(UpdateTftModelForAllPlayerCoroutine());
                }
                else
                {
                    EndTftModelsHasBeenUpdated();
                }
            }
            else
            {
                EndTftModelsHasBeenUpdated();
            }
        }
        else
        {
            if (LocalProjectsManager.Instance.IsMergedListNotEmpty())
            {
                AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_NoInternetTitle",
                    "INTERNALM3PSYSAZA_NoInternetModelsUpdatedMessage",ExitApplication,"INTERNALM3PSYSAZA_Close");
            }
            else
            {
                EndTftModelsHasBeenUpdated();
            }
        }
    }

    /// <summary>
    /// Reimports every player that is NotUptoDated or Updated, one at a time, using the same
    /// _isUpdating handshake and event swap as the material conversion.
    /// </summary>
    IEnumerator UpdateTftModelForAllPlayerCoroutine()
    {
        Messenger.RemoveListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", DownloadProjectComplete);
        Messenger.AddListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", UpdateProjectComplete);

        ShowLoadingScreen();
        AbstractView.AbstractInstance.SetLoadingScreenInfoId("INTERNALM3PSYSAZA_UpdateInProgress");
        Debug.Log("Start updating all player model from tft to glb");
        List<ProjectModel> models = LocalProjectsManager.Instance.GetMergedList().m_Projects;
        List<ProjectModel> notUpdatedOrUpdated =
            models.FindAll(model =>
                (model.m_State == ProjectModel.ProjectState.NotUptoDated ||  model.m_State == ProjectModel.ProjectState.Updated) && model.IsPlayer());

        //Update all players that are not up to date
        foreach (var model in notUpdatedOrUpdated)
        {
            Debug.Log("Update player " + model.playerId);
            _isUpdating = true;
            UpdateProject(model.playerId);
            while (_isUpdating)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("Done updating " + model.playerId);
        }

        Messenger.RemoveListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", UpdateProjectComplete);
        Messenger.AddListener("_ON_DOWNLOAD_PLAYER_COMPLETE_", DownloadProjectComplete);
        DownloadProjectComplete();
        EndTftModelsHasBeenUpdated();
    }
    
    /// <summary>
    /// The flag is written before Init, so the check is skipped on later starts. Init runs only
    /// when no earlier path has already run it.
    /// </summary>
    void EndTftModelsHasBeenUpdated()
    {
        PlayerPrefs.SetInt("TftModelsHasBeenUpdatedPreviewVR", 1);
        if (!_isInit)
        {
            Init();
        }
    }


    #endregion

    #region VR

    /// <summary>
    /// Reads Camera.main after the scene loads. When the current POI has a camera model with a
    /// background, that background configures the camera through the ref argument. VRManager then
    /// sets scale and position.
    /// </summary>
    public void InitVRAvatar()
    {
        Camera avatarCamera = Camera.main;

        if (_modelPreview.Scene.GetCurrentPOIModel().m_sceneCameraModel != null && _modelPreview.Scene.GetCurrentPOIModel().m_sceneCameraModel.m_background != null)
        {
            _modelPreview.Scene.GetCurrentPOIModel().m_sceneCameraModel.m_background.ConfigureCamera(ref avatarCamera);
        }
        
        VRManager.Instance.InitVRScaleAndPosition();
    }

    private void OpenPlayerInSidePanelVR(string id)
    {
        // Looks the project up in the merged list by id and hands it to the view's side panel.
        var projInfo = LocalProjectsManager.Instance.GetMergedList().GetProjectModelByProjectId(id);
        ViewPreview.Instance.OpenPlayerInSidePanelVR(projInfo);
    }

    private void OnClickReplayStepVR()
    {
        _modelPreview.RestartAnimation();
    }

    private void OnClickChangePreviewMode()
    {
        StartCoroutine(ChangePreviewModeCoroutine());
    }

    /// <summary>
    /// Toggles between Preview and PreviewSandBoxVR behind a loading screen, with a 0.05 s wait.
    /// Entering sandbox mode stops and finishes the current animation and turns on highlighting.
    /// Leaving it resets transforms and cross section, cleans the 3D object list, turns
    /// highlighting off and deletes rulers. The CLIP_PLANE keyword is disabled both ways.
    /// </summary>
    IEnumerator ChangePreviewModeCoroutine()
    {
        AbstractView.AbstractInstance.ShowLoadingScreen("INTERNALM3PSYSAZA_LoadingSandBoxMode");
        yield return new WaitForSeconds(0.05f);

        if (IsPreviewMode)
        {
            Shader.DisableKeyword("CLIP_PLANE");
            _modelPreview.StopAnimation();
            _modelPreview.ForcePlayCurrentAnimationToEnd();
            SetMode(UserMode.PreviewSandBoxVR);
            My3DplayerManager.Instance.SendStatistic("Free Mode Launched");

            InstantiateComponentSelectionModule();

            Camera.main.GetComponent<HighlightingEffect>().enabled = true;
            _modelPreview.InitSandboxMode();
        }
        else
        {
            Shader.DisableKeyword("CLIP_PLANE");
            SetMode(UserMode.Preview);
            DestroyComponentSelectionModule();
            ResetAssembly();
            _modelPreview.GetObject3DList().RemoveAndClean();
            Camera.main.GetComponent<HighlightingEffect>().enabled = false;
            RemoveAllRulers();
        }
        
        // When returning to preview while edges are still loading, the loading screen stays up.
        if (IsPreviewSandBoxVRMode || !IsEdgeLoading)
        {
            AbstractView.AbstractInstance.HideLoadingScreen();
        }
    }

    /// <summary>
    /// Saves the transforms of the object's children in the 3D object list; ResetTransformAssembly
    /// restores them later.
    /// </summary>
    public void SaveAssemblyTransformForGameObjectChildren(GameObject objectToSave)
    {
        _modelPreview.GetObject3DList().SaveTransformForObjectChildren(objectToSave);
    }

    /// <summary>
    /// Restores saved transforms first, then resets the cross section and removes the slicer.
    /// </summary>
    public void ResetAssembly()
    {
        ResetTransformAssembly();
        ResetAndDisableCrossSectionModule();
    }

    public void ResetTransformAssembly()
    {
        _modelPreview.GetObject3DList().LoadBackElementTransform();
    }

    /// <summary>
    /// Each stop method checks for its own module, so modules not yet created are skipped.
    /// </summary>
    public void StopAllSandboxModules()
    {
        StopRulerSandboxMode();
        StopExplodedViewSandboxModule();
        StopCrossSectionSandboxModule();
    }

    public bool IsRulerModuleActive()
    {
        return _rulerModule != null && _rulerModule.IsActive;
    }

    /// <summary>
    /// Stops every module and adds the ruler component only once. No ruler starts until
    /// StartNewRulerSandBoxModule is called.
    /// </summary>
    public void SwitchToRulerSandboxMode()
    {
        StopAllSandboxModules();
        if (_rulerModule == null)
        {
            _rulerModule = gameObject.AddComponent<RulerVRModule>();
        }
    }

    public void StartNewRulerSandBoxModule()
    {
        _rulerModule?.StartNewRuler();
    }

    public void CancelRulerSandBoxModule()
    {
        _rulerModule?.CancelRuler();
    }

    public void StopRulerSandboxMode()
    {
        // Unity's bool conversion is also false for a destroyed component, not only for null.
        if (_rulerModule)
        {
            _rulerModule.Stop();
        }
    }

    public void RemoveAllRulers()
    {
        if (_rulerModule != null)
        {
            _rulerModule.DeleteAllRulers();
        }
    }

    public bool IsExplodedViewModuleActive()
    {
        return _explodedViewModule != null && _explodedViewModule.IsModuleActive;
    }

    /// <summary>
    /// Stops the other modules, adds the component once and activates it on every call.
    /// </summary>
    public void SwitchToExplodedViewMode()
    {
        StopAllSandboxModules();
        if (_explodedViewModule == null)
        {
            _explodedViewModule = gameObject.AddComponent<ExplodedViewVRModule>();
        }

        _explodedViewModule.SetActive(true);
    }

    public void StopExplodedViewSandboxModule()
    {
        if (_explodedViewModule != null)
        {
            _explodedViewModule.SetActive(false);
        }
    }

    public bool IsCrossSectionModuleActive()
    {
        return _crossSectionModule != null && _crossSectionModule.IsModuleActive;
    }

    /// <summary>
    /// The slicer is instantiated only when the component is first added. Later calls only
    /// reactivate the module.
    /// </summary>
    public void SwitchToCrossSectionMode()
    {
        StopAllSandboxModules();
        if (_crossSectionModule == null)
        {
            _crossSectionModule = gameObject.AddComponent<CrossSectionVRModule>();
            InstantiateSlicerModule();
        }

        _crossSectionModule.SetActive(true);
    }
    
    public void ChangeCrossSectionInverse()
    {
        if (_crossSectionModule != null)
        {
            _crossSectionModule.ChangeCrossSectionInverse();
        }
    }

    /// <summary>
    /// StopSlicerModuleAndRemoveExistingSlicer runs even when no cross-section module exists.
    /// </summary>
    public void ResetAndDisableCrossSectionModule()
    {
        if (_crossSectionModule != null)
        {
            _crossSectionModule.ResetAndDisableCrossSectionModule();
        }
        StopSlicerModuleAndRemoveExistingSlicer();
    }

    /// <summary>
    /// The axis is passed to the module unchanged. The call does nothing before the module has been
    /// created.
    /// </summary>
    public void ChangeCrossSectionAxis(Vector3 axis)
    {
        if (_crossSectionModule != null)
        {
            _crossSectionModule.ChangeCrossSectionAxis(axis);
        }
    }

    public void StopCrossSectionSandboxModule()
    {
        if (_crossSectionModule != null)
        {
            _crossSectionModule.SetActive(false);
        }
    }

    #endregion
}
