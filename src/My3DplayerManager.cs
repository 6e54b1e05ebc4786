/*
 * Keeps one manager object alive across scene loads and holds the state the scenes share: the
 * running version, user preferences, the scene last left, and pending new-player, assembly-update,
 * inversion and manual data. The Instance getter finds or creates the object, marks it
 * DontDestroyOnLoad and calls Init, which picks the version, restores preferences from PlayerPrefs
 * and subscribes to scene loads. Preferences are written back when that instance is destroyed.
 * Scene changes go through LoadScene, which records the scene being left and raises the loading
 * flag. New-player creation and the version check run as chains of backend callbacks, each step
 * starting the next.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.Events;

public class My3DplayerManager : MonoBehaviour
{
    /// <summary>
    /// Global is the first member, so it is the value _currentVersion holds until Init assigns
    /// another one.
    /// </summary>
    public enum My3DPlayerVersion { Global, Preview, UnityEditor, ExternalViewer };

    /// <summary>
    /// The single shared instance, filled lazily by the Instance getter; Awake destroys any other
    /// copy that appears while this is set.
    /// </summary>
    private static My3DplayerManager instance;
    /// <summary>
    /// Set in Init from the controller's mode flags, or directly through ForceChangeCurrentVersion.
    /// </summary>
    private My3DPlayerVersion _currentVersion;
    private bool _firstLoadDone;
    private bool _directFromSequencesList;
    private bool _inverseCurrentSequence;
    private bool _openPublicationPage;
    /// <summary>
    /// True from a LoadScene call until OnSceneLoaded reports the new scene.
    /// </summary>
    private bool _isLoadingScene;
    private bool _recordCurrentSequence;
    private string _pathChoose;

    /// <summary>
    /// Non-null while a new player is being prepared; cleared whenever the preview or global scene
    /// is opened.
    /// </summary>
    private NewPlayerInfo _newPlayer;
    /// <summary>
    /// Thumbnail passed along when the new player is created; cleared together with _newPlayer.
    /// </summary>
    private ModelBackEndAttachments _newPlayerThumbnailAttachments;

    private string _publicationId = string.Empty;
    private string _sequencePublicationId = string.Empty;
    private string _overrideServerUrl = string.Empty;

    /// <summary>
    /// Holds the document id to restore if an assembly change is rolled back; an empty value means
    /// no update is in progress.
    /// </summary>
    private string _idAssemblyBackUp = "";

    private bool _hideTreeView;
    private bool _hideTools;
    private bool _showEdge;
    private bool _performanceSettings;
    private bool _autoDemo;
    private bool _antialiasingSettings;
    public enum Definition { Low, Medium, High }
    private Definition _modelDefinitionSettings;
    private int _rulerDecimalNumber = 1;
    private string _filterTreeView = "#name#";
    private string _userName = "";

    /// <summary>
    /// These resolution and frame-rate choices start at 1920x1080 at 60 and, unlike the other
    /// settings, are not written to PlayerPrefs.
    /// </summary>
    private int _resolutionChooseWidth = 1920;
    private int _resolutionChooseHeight = 1080;
    private int _resolutionChooseFPS = 60;

    /// <summary>
    /// Version data read from the server; OpenNewVersion and GetDownloadLinkFromVersionControl read
    /// their download links from it.
    /// </summary>
    private VersionControl _serverVersionControl = null;
    /// <summary>
    /// Newest entry of the version file bundled in Resources; stays null if that file is missing.
    /// </summary>
    private AppVersion _currentVersionControl = null;

    private StatisticSender _statisticSender = null;

    //Previous scene is used to detect if we come from preview or from global mode
    private string _previousScene = "";

    //Used for the manual use to indicate which id have to be used for the manual
    private string _manualId = "";

    /// <summary>
    /// Added to this object on first use by InitWebglMemoryChecker and shared by all the WebGL
    /// memory methods.
    /// </summary>
    WebglMemoryChecker _memoryChecker;

    /// <summary>
    /// Lookup order is the cached field, then a scene object named My3DplayerManager, then a new
    /// object. DontDestroyOnLoad and Init run whenever the field has to be filled. Because Unity
    /// reports a destroyed object as null, losing the object makes the next access recreate it and
    /// run Init again.
    /// </summary>
    public static My3DplayerManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject obj = GameObject.Find("My3DplayerManager");
                if(obj != null)
                {
                    instance = obj.GetComponent<My3DplayerManager>();
                }
                if (instance == null)
                {
                    GameObject g = new GameObject("My3DplayerManager");
                    // AddComponent runs Awake at once, while instance is still null, so this new
                    // component is not destroyed there.
                    instance = g.AddComponent<My3DplayerManager>();
                }                

                DontDestroyOnLoad(instance.gameObject);
                instance.Init();
            }
            return instance;
        }
    }

    public bool IsGlobalVersion
    {
        get { return _currentVersion == My3DPlayerVersion.Global; }
    }

    public bool IsPreviewVersion
    {
        get { return _currentVersion == My3DPlayerVersion.Preview; }
    }

    public bool IsExternalViewerVersion
    {
        get { return _currentVersion == My3DPlayerVersion.ExternalViewer; }
    }

    public bool FirstLoadDone
    {
        get { return _firstLoadDone; }
    }

    public bool DirectFromSequencesList
    {
        get { return _directFromSequencesList; }
        set { _directFromSequencesList = value; }
    }

    public bool OpenPublicationPage
    {
        get { return _openPublicationPage; }
        set { _openPublicationPage = value; }
    }

    public bool InverseCurrentSequence
    {
        get { return _inverseCurrentSequence; }
        set { _inverseCurrentSequence = value; }
    }

    public string PublicationId
    {
        get { return _publicationId; }
        set { _publicationId = value; }
    }

    public string SequencePublicationId
    {
        get { return _sequencePublicationId; }
        set { _sequencePublicationId = value; }
    }

    public string OverrideServerUrl
    {
        get { return _overrideServerUrl; }
        set { _overrideServerUrl = value; }
    }

    public bool HideTreeView
    {
        get { return _hideTreeView; }
        set { _hideTreeView = value; }
    }

    public bool HideTools
    {
        get { return _hideTools; }
        set { _hideTools = value; }
    }

    public bool ShowEdge
    {
        get { return _showEdge; }
        set { _showEdge = value; }
    }

    public bool PerformanceSettings
    {
        get { return _performanceSettings; }
        set { _performanceSettings = value; }
    }

    public bool AntiAliasinSettings
    {
        get { return _antialiasingSettings; }
        set { _antialiasingSettings = value; }
    }

    public bool AutoDemo
    {
        get { return _autoDemo; }
        set { _autoDemo = value; }
    }

    public Definition ModelDefinitionSettings
    {
        get { return _modelDefinitionSettings; }
        set { _modelDefinitionSettings = value; }
    }

    public int RulerDecimalNumber
    {
        get { return _rulerDecimalNumber; }
        set { _rulerDecimalNumber = value; }
    }

    public string FilterTreeView
    {
        get { return _filterTreeView; }
        set { _filterTreeView = value; }
    }

    public string UserName
    {
        get { return _userName; }
        set { _userName = value; }
    }

    /// <summary>
    /// Each ComeFrom check compares the name of the scene active at the last LoadScene call with a
    /// fixed scene name.
    /// </summary>
    public bool ComeFromStepEditor
    {
        get { return _previousScene == "my3DplayerStepsEditor"; }
    }

    public bool ComeFromModelViewer
    {
        get { return _previousScene == "my3DplayerModelViewer"; }
    }

    public bool ComeFromPreview
    {
        get { return _previousScene == "my3DplayerPreview"; }
    }

    public bool ComeFromGlobal
    {
        get { return _previousScene == "my3DplayerGlobal"; }
    }

    public bool IsLoadingScene
    {
        get { return _isLoadingScene; }
    }

    /// <summary>
    /// A manual is pending while _manualId is non-empty; SetBackManuel consumes it when the global
    /// scene opens.
    /// </summary>
    public bool IsManual
    {
        get { return !string.IsNullOrEmpty(_manualId);}
    }

    #region NEW_PLAYER

    public bool IsNewPlayer
    {
        get { return this._newPlayer != null; }
    }

    public ModelBackEndAttachments NewPlayerThumbnail
    {
        set { this._newPlayerThumbnailAttachments = value; }
    }

    /// <summary>
    /// Returns the attachment's storage id as text, or an empty string when no thumbnail has been
    /// set.
    /// </summary>
    public string NewPlayerThumbnailId
    {
        get
        {
            if (this._newPlayerThumbnailAttachments == null)
                return "";

            return this._newPlayerThumbnailAttachments.storageId.ToString();
        }
    }

    #endregion //NEW_PLAYER

    #region UPDATE_ASSEMBLY_PLAYER

    /// <summary>
    /// True between BackUpIdAssemblyPlayer with a non-empty id and either
    /// RollBackAssemblyPlayerChange or ValidateAssemblyPlayerUpdate.
    /// </summary>
    public bool IsUpdateAssemblyPlayer
    {
        get { return _idAssemblyBackUp != ""; }
    }

    #endregion //UPDATE_ASSEMBLY_PLAYER

    public bool RecordCurrentSequence
    {
        get { return _recordCurrentSequence; }
        set { _recordCurrentSequence = value; }
    }
    public int ResolutionChooseWidth
    {
        get { return _resolutionChooseWidth; }
        set { _resolutionChooseWidth = value; }
    }
    public string PathChoose
    {
        get { return _pathChoose; }
        set { _pathChoose = value; }
    }
    public int ResolutionChooseHeight
    {
        get { return _resolutionChooseHeight; }
        set { _resolutionChooseHeight = value; }
    }
    public int ResolutionChooseFPS
    {
        get { return _resolutionChooseFPS; }
        set { _resolutionChooseFPS = value; }
    }

    /// <summary>
    /// A component that wakes while another instance is registered removes its whole GameObject,
    /// keeping a single manager across scenes.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The three mode checks run in order and a later match overwrites an earlier one, so if both
    /// preview and editor modes are true the version ends as UnityEditor. When none match, the
    /// version stays Global. The version must be set before LoadPlayerPrefs, because that method
    /// applies some settings only in the Global version.
    /// </summary>
    private void Init()
    {
        if (AbstractControler.IsPreviewMode)
        {
            _currentVersion = My3DPlayerVersion.Preview;
        }

        if (AbstractControler.IsEditorMode)
        {
            _currentVersion = My3DPlayerVersion.UnityEditor;
        }

        if (AbstractControler.IsExternalViewerMode)
        {
            _currentVersion = My3DPlayerVersion.ExternalViewer;
            // The external viewer is switched to windowed mode whenever it starts full screen.
            if (Screen.fullScreen)
            {
                Screen.fullScreenMode = FullScreenMode.Windowed;
            }
        }

        LoadPlayerPrefs();

        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    public void ForceChangeCurrentVersion(My3DPlayerVersion version)
    {
        _currentVersion = version;
    }

    /// <summary>
    /// Duplicates destroyed in Awake also reach here, but only the registered instance saves
    /// preferences, so a duplicate's default values never overwrite the stored ones.
    /// </summary>
    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (instance == this)
            SavePlayerPrefs();
    }

    public void SetFirstLoadDone()
    {
        _firstLoadDone = true;
    }

    /// <summary>
    /// The bundled version is loaded first, because the server reply handler compares its timestamp
    /// with the server timestamp. With no connection the check is skipped and startup continues.
    /// </summary>
    public void LoadAndCheckVersionNumberWithServer()
    {
        LoadVersionNumberFromResources();
        if (ResourcesManager.Instance.IsInternetConnected())
        {
            ResourcesManager.backendCommunicator.GetVersionNumber(GetVersionNumberFromServerJson);
        }
        else
        {
            Debug.LogWarning("Not connected, don't check the version and go on");
        }
    }

    protected void LoadVersionNumberFromResources()
    {
        // The resource name depends on platform and mode. The asset text, obtained by
        // concatenating it with an empty string, is parsed as VersionControl JSON.
        TextAsset fileVersion = Resources.Load(VersionControl.GetAppVersionNameForCurrentPlatformAndMode()) as TextAsset;
        if (fileVersion != null)
        {
            var myVersion = JsonUtility.FromJson<VersionControl>(fileVersion + "");
            if (myVersion != null)
            {
                _currentVersionControl = myVersion.GetLastAppVersion();
                if (_currentVersionControl != null)
                {
                    // The timestamp string is parsed as a long and read as a Windows file time,
                    // converted to local time; a non-numeric value makes Int64.Parse throw.
                    var buildDate = DateTime.FromFileTime(System.Int64.Parse(_currentVersionControl._timestamp));
                    Debug.Log("Build date : " + buildDate.ToLongDateString());
                }
            }

        }
        else
        {
            Debug.LogError("Version Number file not found in resources");
        }
    }

    private void GetVersionNumberFromServerJson(string jsonVersionServer)
    {
        // A reply beginning with "Can't read" is taken as the server's failure text and ends the
        // check.
        if (!jsonVersionServer.StartsWith("Can't read"))
        {
            _serverVersionControl = JsonUtility.FromJson<VersionControl>(jsonVersionServer);
            if (_serverVersionControl != null)
            {
                var serverVersion = _serverVersionControl.GetLastAppVersion();
                if (serverVersion != null)
                {
                    var currentDate = DateTime.FromFileTime(System.Int64.Parse(_currentVersionControl._timestamp));
                    var onlineDate = DateTime.FromFileTime(System.Int64.Parse(serverVersion._timestamp));
                    Debug.Log("Build server date : " + onlineDate.ToLongDateString());
                    // The user is prompted only when the server build is strictly newer.
                    // HasForceUpdateToDo decides between a popup with only an Update button and
                    // one that also offers Cancel; Update always leads to OpenNewVersion.
                    if (onlineDate > currentDate)
                    {
                        if (_serverVersionControl.HasForceUpdateToDo(currentDate))
                        {
                            Debug.Log("Version not up to date, force update needed");
                            AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_UpdateVersionPopupTitle", "INTERNALM3PSYSAZA_ForceUpdateVersionPopupMessage", OpenNewVersion, "INTERNALM3PSYSAZA_Update");
                        }
                        else
                        {                            
                            Debug.Log("Version not up to date,no force update needed");
                            AbstractView.AbstractInstance.ShowMessagePopup("INTERNALM3PSYSAZA_UpdateVersionPopupTitle", "INTERNALM3PSYSAZA_UpdateVersionPopupMessage", OpenNewVersion, null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_Update");
                        }
                    }
                    else
                    {
                        Debug.Log("Version up to date, go on");
                    }
                }
            }
        }
        else
        {
            Debug.Log("Version file not found on server");
        }
    }

    /// <summary>
    /// Returns the bundled build timestamp as stored, or an empty string when no version file was
    /// loaded.
    /// </summary>
    public string GetCurrentVersionControl()
    {
        if (_currentVersionControl == null)
            return "";
        return _currentVersionControl._timestamp;
    }

    /// <summary>
    /// Opens the server's download link in the browser, then quits the application so the new
    /// version can be installed.
    /// </summary>
    private void OpenNewVersion()
    {
        Application.OpenURL(_serverVersionControl.GetDownloadLink());
        Debug.Log("Open Url new version " + _serverVersionControl.GetDownloadLink() + " and quit");
        Application.Quit();
    }

    public string GetDownloadLinkFromVersionControl(AppVersionControl version)
    {
        return _serverVersionControl.GetDownloadLink(version);
    }

    /// <summary>
    /// Statistics are sent only when the build targets the production server; the sender is created
    /// on the first call and reused.
    /// </summary>
    public void SendStatistic(string myStat)
    {
        if (EditorConfigConst.SERVER == EditorConfigConst.ServerType.Prod)
        {
            if (_statisticSender == null)
                _statisticSender = new StatisticSender();

            _statisticSender.SendStatistic(myStat);
        }
    }

    /// <summary>
    /// Adds the checker component on first use, so every WebGL memory method below can be called
    /// without setup.
    /// </summary>
    private void InitWebglMemoryChecker()
    {
        if (_memoryChecker == null)
        {
            _memoryChecker = this.gameObject.AddComponent<WebglMemoryChecker>();
        }
    }

    public void SubscribeOutOfMemoryWebgl(Callback callback)
    {
        InitWebglMemoryChecker();
        this._memoryChecker.SubscribeOutOfMemoryEvent(callback);
    }

    public void UnsubscribeAllOutOfMemoryWebgl()
    {
        InitWebglMemoryChecker();
        this._memoryChecker.ClearOutOfMemoryEvents();
    }

    /// <summary>
    /// Will only check out of memory for WEBGL
    /// </summary>
    public bool IsOutOfMemoryWebgl(int maxMemoryToCheck = -1)
    {
        InitWebglMemoryChecker();
        return this._memoryChecker.ForceCheckOutOfMemoryAndReturnValue(maxMemoryToCheck);
    }

    public void DisplayOutOfMemoryMessageWebgl()
    {
        InitWebglMemoryChecker();
        this._memoryChecker.DisplayOutOfMemoryMessage();
    }


    /// <summary>
    /// The threshold value is passed through unchanged to the checker, with 1200 used when the
    /// caller gives none.
    /// </summary>
    public void SubscribeThresholdMemoryReachedWebgl(Callback callback, uint thresholdValue = 1200u)
    {
        InitWebglMemoryChecker();
        this._memoryChecker.SubscribeThresholdMemoryEvent(callback, thresholdValue);
    }

    public void UnsubscribeThresholdMemoryReachedyWebgl()
    {
        InitWebglMemoryChecker();
        this._memoryChecker.ClearOutOfMemoryEvents();
    }

    public uint GetLastMemoryWebglValue()
    {
        // Reads the checker's last measured value directly; unlike the other memory methods it
        // does not create the checker first.
        return this._memoryChecker.LastUsedMemorySizeChecked;
    }

    /// <summary>
    /// Each key is read only if present, so a missing key keeps the field's default, except that
    /// anti-aliasing defaults to true and definition to Medium. Booleans are stored as 1 or 0, and
    /// the definition as its enum index, for example 2 for High, matching SavePlayerPrefs. The
    /// performance and anti-aliasing values are also pushed to the controller, but only in the
    /// Global version.
    /// </summary>
    private void LoadPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("RulerDecimalNumber"))
        {
            _rulerDecimalNumber = PlayerPrefs.GetInt("RulerDecimalNumber");
        }
        if (PlayerPrefs.HasKey("ShowEdgeActive"))
        {
            _showEdge = PlayerPrefs.GetInt("ShowEdgeActive") == 1;
        }
        if (PlayerPrefs.HasKey("PerformanceActive"))
        {
            _performanceSettings = PlayerPrefs.GetInt("PerformanceActive") == 1 ? true : false;

            if (IsGlobalVersion)
                AbstractControler.AbstractInstance.SetPerformanceSetting(_performanceSettings);
        }
        if (PlayerPrefs.HasKey("AutoDemoActive"))
        {
            _autoDemo = PlayerPrefs.GetInt("AutoDemoActive") == 1 ? true : false;
        }
        if (PlayerPrefs.HasKey("AntiAliasingPC"))
        {
            _antialiasingSettings = PlayerPrefs.GetInt("AntiAliasingPC") == 1 ? true : false;

            if (IsGlobalVersion)
                AbstractControler.AbstractInstance.SetAntiAliasingSetting(_antialiasingSettings);
        }
        else
        {
            _antialiasingSettings = true;
            if (IsGlobalVersion)
                AbstractControler.AbstractInstance.SetAntiAliasingSetting(_antialiasingSettings);
        }
        if (PlayerPrefs.HasKey("ModelDefinition"))
        {
            _modelDefinitionSettings = (Definition)PlayerPrefs.GetInt("ModelDefinition");
        }
        else
        {
            _modelDefinitionSettings = Definition.Medium;
        }

        if (PlayerPrefs.HasKey("FilterTreeView"))
        {
            _filterTreeView = PlayerPrefs.GetString("FilterTreeView");
        }
        if (PlayerPrefs.HasKey("UserName"))
        {
            _userName = PlayerPrefs.GetString("UserName");
        }
    }

    /// <summary>
    /// Writes every persisted setting under the same keys LoadPlayerPrefs reads. The user name is
    /// written only when non-empty, so clearing it in memory leaves the last stored name in place.
    /// </summary>
    public void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("RulerDecimalNumber", _rulerDecimalNumber);
        PlayerPrefs.SetInt("ShowEdgeActive", _showEdge ? 1 : 0);
        PlayerPrefs.SetInt("PerformanceActive", _performanceSettings ? 1 : 0);
        PlayerPrefs.SetInt("AutoDemoActive", _autoDemo ? 1 : 0);
        PlayerPrefs.SetString("FilterTreeView", _filterTreeView);
        if(!string.IsNullOrEmpty(_userName))
        {
            PlayerPrefs.SetString("UserName", _userName);
        }
        PlayerPrefs.SetInt("AntiAliasingPC", _antialiasingSettings ? 1 : 0);
        PlayerPrefs.SetInt("ModelDefinition", (int)_modelDefinitionSettings);
    }

    /// <summary>
    /// Runs after every scene load and ends the loading state that LoadScene started.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("Load Scene: " + scene.name + " controller mode is " + AbstractControler.Mode + " and curent version is " + _currentVersion + (_previousScene != "" ? " come from scene " + _previousScene : ""));
        _isLoadingScene = false;
    }

    #region SCENE_CHANGE
    public void OpenModelViewerScene()
    {
        _previousScene = SceneManager.GetActiveScene().name;
        LoadScene("my3DplayerModelViewer");
    }

    /// <summary>
    /// Shows the loading screen, refreshes the user's players from the backend, then checks local
    /// projects against global mode, and opens the preview scene only once that check calls back.
    /// </summary>
    public void UpdateLocalAndOpenPreviewScene()
    {
        AbstractView.AbstractInstance.ShowLoadingScreen("");
        GlobalModelManager.Instance.GetAllPlayerForCurrentUser((ModelBackEndPlayers players) =>
        {
            LocalProjectsManager.Instance.CheckUpdateGlobalMode(OpenPreviewScene, true);
        });
    }

    /// <summary>
    /// Leaving for the preview drops any unfinished new-player data and its thumbnail.
    /// </summary>
    public void OpenPreviewScene()
    {
        _newPlayer = null;
        _newPlayerThumbnailAttachments = null;

        _previousScene = SceneManager.GetActiveScene().name;
        LoadScene("my3DplayerPreview");
    }

    public void OpenExternalViewerScene()
    {
        _previousScene = SceneManager.GetActiveScene().name;
        LoadScene("my3DplayerExternalViewer");
    }

    public void OpenStepEditorScene()
    {
        _previousScene = SceneManager.GetActiveScene().name;
        LoadScene("my3DplayerStepsEditor");
    }

    /// <summary>
    /// Also drops new-player data and hands a pending manual id back to the model manager before
    /// loading.
    /// </summary>
    public void OpenGlobalScene()
    {
        _newPlayer = null;
        _newPlayerThumbnailAttachments = null;

        SetBackManuel();
        LoadScene("my3DplayerGlobal");
    }

    /// <summary>
    /// Every scene change passes through here, so _previousScene always names the scene that was
    /// active when the load started.
    /// </summary>
    private void LoadScene(string nameScene)
    {
        _previousScene = SceneManager.GetActiveScene().name;
        _isLoadingScene = true;

        SceneManager.LoadScene(nameScene);
    }

    #endregion

    #region NEW_PLAYER

    /// <summary>
    /// If a title was already stored by UpdateNewPlayerTitle, it is kept and only the id is
    /// replaced. For example, UpdateNewPlayerTitle("Pump") followed by SaveNewPlayerInfo("part",
    /// "42") leaves name "Pump" and id "42". Otherwise a fresh record is made from both arguments.
    /// </summary>
    public void SaveNewPlayerInfo(string name, string id)
    {
        if (this._newPlayer != null && !string.IsNullOrEmpty(this._newPlayer._name))
        {
            this._newPlayer._id = id;
            return;
        }

        this._newPlayer = new NewPlayerInfo(name, id);
    }

    public string GetNewPlayerModelId()
    {
        if (this._newPlayer != null)
            return this._newPlayer._id;

        Debug.LogError("Try to get the Tft id for a new player, but the new player is null");
        return "";
    }

    public string GetNewPlayerName()
    {
        if (this._newPlayer != null)
            return this._newPlayer._name;

        Debug.LogError("Try to get the name for a new player, but the new player is null");
        return "";
    }

    /// <summary>
    /// When no record exists yet, one is created with the title and an empty id, which
    /// SaveNewPlayerInfo later fills.
    /// </summary>
    public void UpdateNewPlayerTitle(string title)
    {
        if (this._newPlayer == null)
        {
            //We save the title only
            this._newPlayer = new NewPlayerInfo(title, "");
            return;
        }

        this._newPlayer._name = title;
    }

    /// <summary>
    /// Starts the creation chain: backend player, default state, first sequence, renamed first
    /// step, local update, then the step editor. The loading screen shown here is hidden only at
    /// the final step. Nothing happens when no new-player data was saved.
    /// </summary>
    public void CreateNewPlayerWithSavedPlayerInfo()
    {
        if (this._newPlayer != null)
        {
            AbstractView.AbstractInstance.ShowLoadingScreen("");
            this.SendNewPlayerWithParameters(this._newPlayer._name, this._newPlayer._id, this._newPlayerThumbnailAttachments);
        }
    }

    private void SendNewPlayerWithParameters(string name, string id, ModelBackEndAttachments thumbnailPlayer = null)
    {
        GlobalModelManager.Instance.CreateNewPlayer(name, id, thumbnailPlayer, this.AddNewPlayerCallback);
    }

    /// <summary>
    /// A created player is added to the cached list and made current before its default state is
    /// sent; the send's reply starts the sequence creation.
    /// </summary>
    private void AddNewPlayerCallback(ModelBackEndPlayer newPlayer)
    {
        if (newPlayer != null)
        {
            GlobalModelManager.Instance.CurrentUserPlayers.players.Add(newPlayer);
            GlobalModelManager.Instance.SetPlayerId(newPlayer.id);

            ModelEditor.Instance.SendDefaultStateToBackEnd(CreateNewSequenceForNewPlayer);
        }
        else
        {
            Debug.LogError("Receive a player null when try to create a new player");
        }
    }

    private void CreateNewSequenceForNewPlayer(string result)
    {
        // The first sequence is named from the localized "Sequence" text followed by " #1", and
        // has an empty second argument.
        GlobalModelManager.Instance.CreateSequenceForCurrentPlayer(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Sequence") + " #" + 1, "", AddNewSequenceCallback);
    }

    /// <summary>
    /// Renaming reads steps[0], so the new current sequence must contain at least one step. The
    /// rename is saved before local projects are checked, and that check's callback opens the step
    /// editor.
    /// </summary>
    private void AddNewSequenceCallback(ModelBackEndSequence newSequence)
    {
        if (newSequence != null)
        {
            //Rename default step
            GlobalModelManager.Instance.CurrentSequence.steps[0].name = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Step") + " #" + 1;
            GlobalModelManager.Instance.UpdateCurrentSequence((ModelBackEndSequence result) =>
            {
                LocalProjectsManager.Instance.CheckUpdateGlobalMode(ShowNewSequenceInStepEditor, true);
            });
        }
        else
        {
            Debug.LogError("Receive a ModelBackEndSequence null when try to create a new player");
        }
    }

    private void ShowNewSequenceInStepEditor()
    {
        OpenStepEditorScene();
        AbstractView.AbstractInstance.HideLoadingScreen();
    }

    #endregion //NEW_PLAYER

    #region UPDATE_ASSEMBLY_PLAYER

    public void BackUpIdAssemblyPlayer(string id)
    {
        this._idAssemblyBackUp = id;
    }

    /// <summary>
    /// Restores the backed-up document id on the current player, clears the backup, and opens the
    /// global scene only after the backend update has returned.
    /// </summary>
    public void RollBackAssemblyPlayerChange()
    {
        GlobalModelManager.Instance.CurrentPlayer.documentId = this._idAssemblyBackUp;
        this._idAssemblyBackUp = "";
        GlobalModelManager.Instance.UpdateCurrentPlayer(()=>
        {
            this.OpenGlobalScene();
        });
    }

    /// <summary>
    /// The result argument is not read; accepting the update just clears the backup and returns to
    /// the global scene.
    /// </summary>
    public void ValidateAssemblyPlayerUpdate(string result)
    {
        this._idAssemblyBackUp = "";
        this.OpenGlobalScene();
    }

    #endregion //UPDATE_ASSEMBLY_PLAYER

    #region INVERSE_SEQUENCE

    /// <summary>
    /// Inversion runs only when the flag has been set through InverseCurrentSequence.
    /// </summary>
    public void CheckInversion()
    {
        if (_inverseCurrentSequence)
            InverseSequence();
    }

    private void InverseSequence()
    {
        SequenceInverser inverser = new SequenceInverser();
        inverser.InverseSequence(OpenInversedSequencePopup);
    }

    /// <summary>
    /// The flag is cleared first, so a later CheckInversion does not invert again. The editor is
    /// then reset and reloads the current player with the inverted sequence's id, both converted to
    /// strings.
    /// </summary>
    private void OpenInversedSequencePopup(int inverseSequenceId)
    {
        _inverseCurrentSequence = false;
        ViewEditor.Instance.ShowLoadingScreen("");
        ModelEditor.Instance.ResetAll(false);
        ModelEditor.Instance.SetBackToFirstTimeLoad();
        ModelEditor.Instance.LoadModels(ModelEditor.Instance.PlayerId + "", inverseSequenceId + "");
    }

    #endregion //INVERSE_SEQUENCE

    #region MANUEL
    public void SetManuel(string idManuel)
    {
        _manualId = idManuel;
    }

    /// <summary>
    /// Copies the pending manual id into the model manager, clears its sequence id, and empties the
    /// local id, so the manual is handed over only once.
    /// </summary>
    private void SetBackManuel()
    {
        if(this.IsManual)
        {
            GlobalModelManager.Instance.SetManuelId(_manualId);
            GlobalModelManager.Instance.SetSequenceId(string.Empty);
            _manualId = string.Empty;
        }
    }
    #endregion //MANUEL

}

/// <summary>
/// Plain holder for the name and model id of a player that is being created, filled through
/// SaveNewPlayerInfo and UpdateNewPlayerTitle.
/// </summary>
public class NewPlayerInfo
{
    public string _name;
    public string _id;

    public NewPlayerInfo(string name, string id)
    {
        _name = name;
        _id = id;
    }
}
