/*
 * Keeps the player and manual projects stored under the platform's streaming assets folder in step
 * with the backend, and builds the list shown for project selection. A lazily created singleton
 * loads the local list from LocalProjectLists.json, can fetch online info for each entry, and
 * merges both into copies marked Updated, NotUptoDated, NotOnline or Obsolete. Downloads go
 * through backend callbacks that write files into a folder named by the project id. The folder
 * paths, progress counters and busy flags are shared fields: DownloadPlayer or DownloadManuel set
 * them, and the save callbacks read them when they fire. The global-mode update removes, adds and
 * refreshes local projects against the current user's lists, awaiting each download through
 * _isUpdating or _isProcessingAPlayer before it starts the next.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using TMPro;
using System;
using System.Xml.Serialization;
using System.Linq;

/// <summary>
/// Local projects manager singleton class
/// Use for get mergedlist for project selection preview or client viewer for themes
/// </summary>
public class LocalProjectsManager : MonoBehaviour
{
    #region Singleton

    /// <summary>
    /// Backing field for the singleton; null until Instance is first read.
    /// </summary>
    private static LocalProjectsManager instance;

    /// <summary>
    /// Creates the manager on first access: a new GameObject gets the component, the list path is
    /// computed, and Initialization starts as a coroutine on the new instance. StartCoroutine runs
    /// Initialization up to its first yield, so the getter can return before setup ends (in preview
    /// mode with internet it yields while online info arrives); callers that need the lists wait
    /// for IsInit.
    /// </summary>
    public static LocalProjectsManager Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject("LocalProjectsManager");
                instance = go.AddComponent<LocalProjectsManager>();

                // Must run before Initialization starts, because Initialization's first step
                // checks the file at this path.
                instance.ComputePathString();

                instance.StartCoroutine(instance.Initialization());
            }

            return instance;
        }
    }
    #endregion

    /// <summary>
    /// Full path of LocalProjectLists.json in the platform's streaming assets folder; empty until
    /// ComputePathString runs from Instance.
    /// </summary>
    private string LOCALPROJECTLISTPATH = string.Empty;

    /// <summary>
    /// Online info per project, filled answer by answer in AddOnlineProjectInfo; null until the
    /// first answer arrives.
    /// </summary>
    private ProjectListModel m_OnlineProjectList;
    /// <summary>
    /// The list persisted at LOCALPROJECTLISTPATH; each add through AddProjectToLocalFile and each
    /// removal through DeleteLocalProject saves it again.
    /// </summary>
    private ProjectListModel m_LocalProjectList;
    /// <summary>
    /// Normally rebuilt by CreateMergedProjectListFile from copies of the local entries with
    /// computed states, and handed out by GetMergedList; AddOnlinePlayerInfoFromPublicationId
    /// points it at the online list instead.
    /// </summary>
    private ProjectListModel m_MergedProjectList;

    /// <summary>
    /// When true, ReceiveProjectInfo shows the password popup for a protected project; the admin
    /// and reimport paths clear it for one answer, and every answer sets it back.
    /// </summary>
    private bool _needpassword = true;

    /// <summary>
    /// Publication code of the project being added; StartDownloadProject copies it onto the model
    /// as publicationId and then empties it.
    /// </summary>
    public string _publicationCodeToDL = string.Empty;
    /// <summary>
    /// Id of the player DownloadPlayer last started; "-1" before any.
    /// </summary>
    private string _playerId = "-1";
    /// <summary>
    /// Target file of the step list being fetched. SaveStepListFile writes there and empties it,
    /// and DownloadPlayer waits for that before it asks for the next sequence.
    /// </summary>
    private string _playerSequenceFilePATH = string.Empty;
    /// <summary>
    /// Base name of the model zip; SaveAssemblyXmlZipFile derives the _sd, _md and _hd file names
    /// from it.
    /// </summary>
    private string _playerGlbZippedPath = string.Empty;
    private string _playerAssemblyXmlPATH = string.Empty;
    private string _playerModels3DPATH = string.Empty;
    /// <summary>
    /// Which model definitions to request; set from the server's conversion status before each
    /// model download.
    /// </summary>
    private bool _hdModelAvailable = true;
    private bool _mdModelAvailable = true;
    private static bool _playerMaterialsHaveBeenUpdated;
    List<string> _playerIdInManuelToDownload = new List<string>();
    /// <summary>
    /// Count of finished download steps, divided by _totalMaxProgression for the loading bar.
    /// </summary>
    private int _progression;
    private int _totalMaxProgression;
    /// <summary>
    /// True while the first sequence's materials are converted and their textures fetched;
    /// DownloadPlayer waits until it clears.
    /// </summary>
    private bool _isConvertingAndDownloadingMaterials;

    /// <summary>
    /// Folder paths of the project being downloaded, set by DownloadPlayer or DownloadManuel. The
    /// save callbacks read them when they fire, so they write into whichever download set these
    /// last.
    /// </summary>
    private string _projectPATH = string.Empty;
    private string _projectXMLPATH = string.Empty;
    private string _projectMediaPATH = string.Empty;
    private string _projectInterfacePATH = string.Empty;
    private string _projectSelectionInterfacePATH = string.Empty;
    private string _organisationInterfacePATH = string.Empty;
    private string _projectCSVPATH = string.Empty;

    /// <summary>
    /// Backend answers still awaited. It is set to the number of requests, and AddOnlineProjectInfo
    /// lowers it by one per answer.
    /// </summary>
    private int _numberOfProjectToCheckUpdate;
    /// <summary>
    /// Set only at the end of Initialization; WaitInitCheckUpdateGlobalMode waits for it.
    /// </summary>
    private bool _isInit;
    /// <summary>
    /// Set by AddProjectToLocalFromProjectId; cleared by OnDownloadPlayerComplete or by a not-found
    /// or empty answer.
    /// </summary>
    private bool _isProcessingAPlayer;
    /// <summary>
    /// Busy flag for an asynchronous conversion-status query; each coroutine that starts one polls
    /// it every frame.
    /// </summary>
    private bool _isCheckingModelStatus;
    private bool _isDownloading3DModelAndSwTexture;
    /// <summary>
    /// Set by the global update before each reimport or refresh. DownloadProject clears it when a
    /// download ends, and the error paths clear it when none starts, so the update handles one
    /// project at a time.
    /// </summary>
    private bool _isUpdating;
    /// <summary>
    /// Lang and text CSV saves not yet done; starts at 2 for each project.
    /// </summary>
    private int _textDownloadingLeft;
    /// <summary>
    /// Set when the server reports no model definition at all for the requested id.
    /// </summary>
    private bool _notFoundError;

    public bool IsConvertingAndDownloadingMaterials { get { return _isConvertingAndDownloadingMaterials; } }

    public bool IsInit { get { return _isInit; } }

    public string PlayerId { get { return _playerId; } }

    /// <summary>
    /// Runs setup in a fixed order: make sure the local file exists, load it, then build a first
    /// merged list, which has no online list yet and so marks entries by internet status alone. In
    /// preview mode with internet it waits for online info on every local project, then rebuilds
    /// the list so states reflect server versions. The selection view is shown only after that, and
    /// _isInit is set last.
    /// </summary>
    private IEnumerator Initialization()
    {
        if (!IsLocalProjectFileExist())
        {
            CreateNewLocalProjectFile();
        }

        LoadLocalProjectFile();

        CreateMergedProjectListFile();

        if (AbstractControler.IsPreviewMode)
        {
            if (ResourcesManager.Instance.IsInternetConnected())
            {
                yield return StartCoroutine(DownloadProjectList());
                CreateMergedProjectListFile();
            }
            else
            {
                CreateMergedProjectListFile();
            }

            ViewPreview.Instance.SetPlayerSelectionView();
        }

        _isInit = true;
    }

    private void ComputePathString()
    {
        LOCALPROJECTLISTPATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/LocalProjectLists.json";
    }

    /// <summary>
    /// Asks the backend about each local project, by pubCode when set, else by publicationId; an
    /// entry with neither is taken off the count at once. Example: three projects, one with no
    /// code, give a count of 3, lowered to 2 here and to 0 by the two AddOnlineProjectInfo answers,
    /// which ends the wait.
    /// </summary>
    IEnumerator DownloadProjectList()
    {
        _numberOfProjectToCheckUpdate = m_LocalProjectList.m_Projects.Count;

        foreach (ProjectModel pm in m_LocalProjectList.m_Projects)
        {
            if (pm.pubCode != "")
            {
                ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(pm.pubCode, AddOnlineProjectInfo);
            }
            else if (pm.publicationId != "")
            {
                ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(pm.publicationId, AddOnlineProjectInfo);
            }
            else
            {
                _numberOfProjectToCheckUpdate--;
            }
        }

        while (_numberOfProjectToCheckUpdate > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// If we need to add a project from an url with an offline trial publication id
    /// Because we're not in global mode here
    /// Coroutine used to wait the back response
    /// </summary>
    public IEnumerator AddOnlinePlayerInfoFromPublicationId(string pubID)
    {
        // A single request, so its one answer ends the wait.
        _numberOfProjectToCheckUpdate = 1;
        ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(pubID, AddOnlineProjectInfo);

        while (_numberOfProjectToCheckUpdate > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        // Plain assignment: both fields now hold the same list object, with no states computed,
        // until CreateMergedProjectListFile builds a new merged list.
        m_MergedProjectList = m_OnlineProjectList;
    }

    /// <summary>
    /// If we need to add a project from an url with an offline trial publication id in admin mode
    /// Because we're in admin mode here we skip the password popup
    /// </summary>
    public void AddProjectInfoWithoutPasswordFromPublicationId(string publicationID)
    {
        // Applies to one answer only, since ReceiveProjectInfo sets the flag back to true.
        _needpassword = false;
        AddProjectFromPublicationId(publicationID);
    }

    /// <summary>
    /// Used to start the process to get back data from internet and add it to project selection
    /// </summary>
    /// <param name="publicationID"></param>
    public void AddProjectFromPublicationId(string publicationID)
    {
        // Kept so StartDownloadProject can store it on the model once the answer reaches
        // ReceiveProjectInfo.
        _publicationCodeToDL = publicationID;
        ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(publicationID, ReceiveProjectInfo);
    }

    /// <summary>
    /// Requests info by player id or manual id; the answer goes through ReceiveProjectInfo, as for
    /// a publication-code request.
    /// </summary>
    private void AddProjectFromProjectId(string projectId, bool isPlayer)
    {
        if (isPlayer)
        {
            ResourcesManager.backendCommunicator.GetPlayerInfoWithPlayerId(projectId, ReceiveProjectInfo);
        }
        else
        {
            ResourcesManager.backendCommunicator.GeManuelInfoWitManuelId(projectId, ReceiveProjectInfo);
        }
    }

    /// <summary>
    /// Handles the answer for a project the user adds or reimports. An empty answer shows the
    /// wrong-publication error, and a model without contractUnlimited is refused. Otherwise the
    /// download starts at once, unless the password flag is set and cryptedPassword is neither
    /// empty nor the text "null". In that case the popup decides: confirm starts the download,
    /// cancel shows the selection view again and hides the loading screen.
    /// </summary>
    void ReceiveProjectInfo(string json)
    {
        ProjectModel tempProjectModel = null;

        if (json != string.Empty)
        {
            tempProjectModel = ProjectModel.Deserialize(json);

            // The contract is checked before the password, so a refused contract never shows the
            // popup.
            if (!tempProjectModel.contractUnlimited)
            {
                Messenger.Broadcast("_ON_HIDE_LOADING_SCREEN_");
                AbstractView.AbstractInstance.ShowErrorMessage("INTERNALM3PSYSAZA_VRNotAllowedPlayer");
                // No download starts: a reimport waiting on _isUpdating is released, and the next
                // answer asks for the password again.
                _isUpdating = false;
                _needpassword = true;
                return;
            }

            if (_needpassword)
            {
                if (tempProjectModel.cryptedPassword != string.Empty && tempProjectModel.cryptedPassword != "null")
                {
                    ViewPreview.Instance.ShowHidePlayersSelectionView(false);
                    ViewPreview.Instance.ShowAskPasswordPopup("INTERNALM3PSYSAZA_AddPassword", tempProjectModel.cryptedPassword, () =>
                    {
                        StartDownloadProject(tempProjectModel);
                    }, () =>
                    {
                        ViewPreview.Instance.ShowHidePlayersSelectionView(true);
                        Messenger.Broadcast("_ON_HIDE_LOADING_SCREEN_");
                    }, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
                }
                else
                {
                    StartDownloadProject(tempProjectModel);
                }
            }
            else
            {
                StartDownloadProject(tempProjectModel);
            }
        }
        else
        {
            Messenger.Broadcast("_ON_HIDE_LOADING_SCREEN_");
            AbstractView.AbstractInstance.ShowErrorMessage("INTERNALM3PSYSAZA_WrongPubId");
            _isUpdating = false;
        }

        // Reset after every answer. In the popup case the callbacks run later and do not read this
        // flag.
        _needpassword = true;
    }

    /// <summary>
    /// Use to reimport a project if conversion 3D main lod for instance not finished or for temporary glb url
    /// </summary>
    /// <param name="projectId"></param>
    public void ReimportProject(string projectId)
    {
        // Returns at once and the work runs in ReimportProjectCoroutine; callers that must wait
        // poll _isUpdating.
        StartCoroutine(ReimportProjectCoroutine(projectId));
    }

    /// <summary>
    /// Looks up the project in the merged list, force-deletes its files and local entry, including
    /// all of a manual's players, then fetches it again with the password popup skipped. Preview
    /// mode fetches by publication code, pubCode first, else publicationId; other modes fetch by
    /// project id. The id must be in the merged list, since pmodel is used without a null check.
    /// </summary>
    private IEnumerator ReimportProjectCoroutine(string val)
    {
        yield return new WaitForSeconds(0.15f);
        ProjectModel pmodel = GetMergedProjectModelByProjectId(val);
        // The merged list is not rebuilt here, so pmodel still holds the data used below after its
        // files and local entry are gone.
        CheckAndDeleteProjectFromProjectModel(pmodel, true);

        if (pmodel.pubCode != "")
        {
            _publicationCodeToDL = pmodel.pubCode;
        }
        else if (pmodel.publicationId != "")
        {
            _publicationCodeToDL = pmodel.publicationId;
        }

        _needpassword = false;

        if (AbstractControler.IsPreviewMode)
        {
            AddProjectFromPublicationId(_publicationCodeToDL);
        }
        else
        {
            AddProjectFromProjectId(val, pmodel.IsPlayer());
        }
    }

    /// <summary>
    /// To delete a project, if project are child in a manual, check if the other manual in which these player are included are presents
    /// If not presents we remove them definitively but not if manual is not deleted yet 
    /// Do not remove the common thumbnail if it exists in other project
    /// </summary>
    /// <param name="projectId"></param>
    public void DeleteProject(string projectId)
    {
        // Deletes through the merged-list model, then rebuilds the merged list so the selection no
        // longer shows the project. An id missing from the merged list is only logged.
        ProjectModel pModel = GetMergedProjectModelByProjectId(projectId);
        if (pModel != null)
        {
            CheckAndDeleteProjectFromProjectModel(pModel);
            CreateMergedProjectListFile();
        }
        else
        {
            Debug.LogWarning("Project list was not found in merged projects for the project id " + projectId + ", maybe it is in local, please check");
        }
    }

    /// <summary>
    /// A player's files are kept while any local manual still lists it, and only its local entry
    /// goes. A manual removes each of its players whose id IsPlayertIdContainsInProject does not
    /// report in the local list, then removes its own files and entry. forceDelete bypasses both
    /// checks. A null project does nothing.
    /// </summary>
    void CheckAndDeleteProjectFromProjectModel(ProjectModel project, bool forceDelete = false)
    {
        if (project != null)
        {
            if (project.IsPlayer())
            {
                bool filesCanBeDeleted = forceDelete || !m_LocalProjectList.IsPlayertIdContainsInAnyManual(project.playerId);

                //check if player is in manuel
                if (filesCanBeDeleted)
                {
                    //if no manual holds the player, delete player files and remove from local file
                    DeleteProjectFileAndFromLocalProject(project);
                }
                else
                {
                    //delete player from local file, let the file for manual	
                    DeleteLocalProject(project);
                }
            }
            else
            {
                if (project.publicationInfos != null)
                {
                    //For every player, check if there are not in any others manual
                    foreach (ProjectModel p in project.publicationInfos)
                    {
                        bool filesCanBeDeleted = forceDelete || !m_LocalProjectList.IsPlayertIdContainsInProject(p.playerId);
                        if (filesCanBeDeleted)
                        {
                            DeleteProjectFileAndFromLocalProject(p);
                        }
                    }
                }

                DeleteProjectFileAndFromLocalProject(project);
            }
        }
    }

    /// <summary>
    /// Removes the folder, CSV lines and thumbnail first, then the local entry, whose removal saves
    /// the local file.
    /// </summary>
    void DeleteProjectFileAndFromLocalProject(ProjectModel project)
    {
        Debug.Log("Delete file and from local " + project.GetId());
        DeleteProject(project);
        DeleteLocalProject(project);
    }

    /// <summary>
    /// Callback for online info. The pending count drops before parsing, so an answer that
    /// deserializes to null still counts as received but adds nothing. The online list is created
    /// on first use. Each model also goes through the language update, which runs only until its
    /// PlayerPrefs key is set.
    /// </summary>
    void AddOnlineProjectInfo(string json)
    {
        _numberOfProjectToCheckUpdate--;

        ProjectModel p = ProjectModel.Deserialize(json);
        if (m_OnlineProjectList == null)
        {
            m_OnlineProjectList = new ProjectListModel();
        }
        if (m_OnlineProjectList.m_Projects == null)
        {
            m_OnlineProjectList.m_Projects = new List<ProjectModel>();
        }
        if (p != null)
        {
            CheckUpdateLanguageTextProjectList(p);
            m_OnlineProjectList.m_Projects.Add(p);
        }
    }
    #region Project List models

    bool IsLocalProjectFileExist()
    {
        if (File.Exists(LOCALPROJECTLISTPATH))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts an empty list with _lastUpdateAll at -1, or the organisation's lastUpdated when a
    /// user is known, and writes it so the load that follows finds the file. With -1, any
    /// organisation timestamp above -1 makes the global update run.
    /// </summary>
    void CreateNewLocalProjectFile()
    {
        m_LocalProjectList = new ProjectListModel();
        m_LocalProjectList._lastUpdateAll = -1;

        if (GlobalModelManager.Instance.CurrentUser != null)
        {
            m_LocalProjectList._lastUpdateAll = GlobalModelManager.Instance.CurrentUser.organisation.lastUpdated;
        }

        SaveLocalProjectFile();
    }

    void SaveLocalProjectFile()
    {
        m_LocalProjectList.Save(LOCALPROJECTLISTPATH);
    }

    void LoadLocalProjectFile()
    {
        m_LocalProjectList = ProjectListModel.Load(LOCALPROJECTLISTPATH);
    }

    /// <summary>
    /// Stores a copy made by the ProjectModel copy constructor: it replaces the entry with the same
    /// id or is appended, is marked Updated, and the file is saved. Null is ignored.
    /// </summary>
    void AddProjectToLocalFile(ProjectModel pM)
    {
        if (pM != null)
        {
            int index = m_LocalProjectList.GetProjectModelIndexByProjectId(pM.GetId());
            if (index != -1)
            {
                m_LocalProjectList.m_Projects[index] = new ProjectModel(pM);
                m_LocalProjectList.m_Projects[index].m_State = ProjectModel.ProjectState.Updated;
            }
            else
            {
                ProjectModel npm = new ProjectModel(pM);
                npm.m_State = ProjectModel.ProjectState.Updated;
                m_LocalProjectList.m_Projects.Add(npm);
            }

            SaveLocalProjectFile();
        }
    }

    /// <summary>
    /// Removes the first entry with the same playerId for a player, or the same manuelId for a
    /// manual. When none matches, Find gives null and Remove(null) removes nothing, but the file is
    /// still saved.
    /// </summary>
    void DeleteLocalProject(ProjectModel pM)
    {
        if (pM.IsPlayer())
        {
            m_LocalProjectList.m_Projects.Remove(m_LocalProjectList.m_Projects.Find(item => item.playerId == pM.playerId));
        }
        else
        {
            m_LocalProjectList.m_Projects.Remove(m_LocalProjectList.m_Projects.Find(item => item.manuelId == pM.manuelId));
        }

        SaveLocalProjectFile();
    }

    void StartDownloadProject(ProjectModel tempProjectModel)
    {
        // The publication code is put on the model before it is saved locally and before it joins
        // the online list, then cleared for the next add.
        tempProjectModel.publicationId = _publicationCodeToDL;
        AddOnlineProjectInfo(tempProjectModel.Serialize());
        // StartCoroutine runs DownloadProject up to its first yield, so the download is under way
        // before the local entry is saved and the merged list rebuilt; the selection shows the
        // project while its files still arrive.
        StartCoroutine(DownloadProject(tempProjectModel));
        AddProjectToLocalFile(tempProjectModel);
        m_MergedProjectList = new ProjectListModel();
        CreateMergedProjectListFile();

        _publicationCodeToDL = string.Empty;
    }

    /// <summary>
    /// Removes the project folder under streaming assets, the title and description lines from the
    /// selection CSV, and the thumbnail png. Example: id "42" gives the folder ".../42/". An id
    /// that resolves outside streaming assets, such as "..", fails IsPathInsideFolder and the
    /// folder is left. The thumbnail is found in _projectSelectionInterfacePATH, as the latest
    /// download set it, under the URL's last segment plus .png.
    /// </summary>
    void DeleteProject(ProjectModel pM)
    {
        if (string.IsNullOrEmpty(pM.GetId()))
        {
            Debug.LogError("Try to remove a project with a null id ! Check what happened");
            return;
        }

        string projectId = pM.GetId();

        string projectFolder = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + projectId + "/";

        if (!IsPathInsideFolder(projectFolder, Utils.GetStreamingAssetPathForCurrentPlatform()))
        {
            Debug.LogError("Project id " + projectId + " does not point to a project folder");
        }
        else if (Directory.Exists(projectFolder))
        {
            Directory.Delete(projectFolder, true);
        }

        // Lines go only when they match exactly the title and description strings the model gives
        // now.
        DeleteLineToCSVFile(pM.GetLocalizedTitle(), "_texts");
        DeleteLineToCSVFile(pM.GetLocalizedDescription(), "_texts");

        string[] url = pM.GetThumbnailUrl().Split('/');
        string interfaceName = url[url.Length - 1];

        if (File.Exists(_projectSelectionInterfacePATH + "/" + interfaceName + ".png"))
        {
            File.Delete(_projectSelectionInterfacePATH + "/" + interfaceName + ".png");
        }
    }

    /// <summary>
    /// Fetches info for a player or manual by id and waits each frame until the download it starts
    /// calls OnDownloadPlayerComplete, or the answer is not found or empty. The global update adds
    /// projects one after another through this wait.
    /// </summary>
    IEnumerator AddProjectToLocalFromProjectId(string projectId, bool isPlayer)
    {
        _isProcessingAPlayer = true;
        if (isPlayer)
        {
            ResourcesManager.backendCommunicator.GetPlayerInfoWithPlayerId(projectId, ReceiveProjectInfoDownloadAndAddDirectlyToLocal);

        }
        else
        {
            ResourcesManager.backendCommunicator.GeManuelInfoWitManuelId(projectId, ReceiveProjectInfoDownloadAndAddDirectlyToLocal);
        }

        while (_isProcessingAPlayer)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// An answer containing a NOT_FOUND status ends the wait and stores nothing. A valid answer
    /// starts the download and saves the local entry, with no contract or password check;
    /// _isProcessingAPlayer stays set until the download completes.
    /// </summary>
    void ReceiveProjectInfoDownloadAndAddDirectlyToLocal(string json)
    {
        if (json.Contains("status\":\"NOT_FOUND\""))
        {
            Debug.LogWarning("NOT_FOUND");
            _isProcessingAPlayer = false;
            return;
        }

        if (json != string.Empty)
        {
            ProjectModel tempProjectModel = ProjectModel.Deserialize(json);
            StartCoroutine(DownloadProject(tempProjectModel));
            AddProjectToLocalFile(tempProjectModel);
        }
        else
        {
            Debug.LogWarning("error happend");
            _isProcessingAPlayer = false;
        }
    }

    /// <summary>
    /// Fetches fresh info for an existing local project by its id and downloads it again.
    /// updateJson is passed to DownloadProject as downloadGlb, so false refreshes texts and images
    /// but not the model zips. For a player, datakitConvertStillRuning is copied from the old model
    /// onto the new one before it is saved. An empty answer clears _isUpdating so the caller's wait
    /// ends.
    /// </summary>
    void UpdateLocalProject(ProjectModel project, bool updateJson = false)
    {
        if (project.IsPlayer())
        {
            ResourcesManager.backendCommunicator.GetPlayerInfoWithPlayerId(project.playerId, (json) =>
            {
                if (json != string.Empty)
                {
                    ProjectModel pmToDL = ProjectModel.Deserialize(json);
                    StartCoroutine(DownloadProject(pmToDL, updateJson));
                    pmToDL.datakitConvertStillRuning = project.datakitConvertStillRuning;
                    AddProjectToLocalFile(pmToDL);
                }
                else
                {
                    _isUpdating = false;
                }
            });
        }
        else
        {
            ResourcesManager.backendCommunicator.GeManuelInfoWitManuelId(project.manuelId, (json) =>
            {
                if (json != string.Empty)
                {
                    ProjectModel pmToDL = ProjectModel.Deserialize(json);
                    StartCoroutine(DownloadProject(pmToDL, updateJson));
                    AddProjectToLocalFile(pmToDL);
                }
                else
                {
                    _isUpdating = false;
                }
            });
        }
    }

    public ProjectListModel GetMergedList()
    {
        return m_MergedProjectList;
    }

    /// <summary>
    /// The merged list must exist; Initialization builds it.
    /// </summary>
    ProjectModel GetMergedProjectModelByProjectId(string projectId)
    {
        return m_MergedProjectList.GetProjectModelByProjectId(projectId);
    }

    /// <summary>
    /// Rebuilds the merged list from copies of the local entries; the local list itself is not
    /// changed. With online info, each copy is compared with the online version for its player or
    /// manual id: 0 gives NotOnline, a version equal to GetLastModification gives Updated, any
    /// other gives NotUptoDated. Example: local 5 and online 6 give NotUptoDated; online 5 gives
    /// Updated.
    /// </summary>
    public void CreateMergedProjectListFile()
    {
        m_MergedProjectList = null;
        m_MergedProjectList = new ProjectListModel();
        m_MergedProjectList.m_Projects = new List<ProjectModel>();

        if (m_OnlineProjectList != null && m_OnlineProjectList.m_Projects.Count > 0)
        {
            foreach (ProjectModel project in m_LocalProjectList.m_Projects)
            {
                ProjectModel pm = new ProjectModel(project);

                double newVersion = m_OnlineProjectList.CheckProjectModelVersionForProjectId(pm.IsPlayer()?pm.playerId:pm.manuelId);
                if (newVersion == 0)
                {
                    pm.m_State = ProjectModel.ProjectState.NotOnline;
                }
                else if (pm.GetLastModification() == newVersion)
                {
                    pm.m_State = ProjectModel.ProjectState.Updated;
                }
                else
                {
                    pm.m_State = ProjectModel.ProjectState.NotUptoDated;
                }

                // An expiry date in Unix seconds; 0 means none. Once it has passed, the project is
                // shown as expired whatever its version.
                if (DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds > pm.presemptionDate && pm.presemptionDate != 0)
                {
                    pm.m_State = ProjectModel.ProjectState.Obsolete;
                }

                m_MergedProjectList.m_Projects.Add(pm);
            }
        }
        else
        {
            //If projectlist is empty and there is internet it means we cannot communicate with the server so we set the project like Not Online
            if (ResourcesManager.Instance.IsInternetConnected())
            {
                foreach (ProjectModel prModel in m_LocalProjectList.m_Projects)
                {
                    ProjectModel pm = new ProjectModel(prModel);
                    pm.m_State = ProjectModel.ProjectState.NotOnline;
                    m_MergedProjectList.m_Projects.Add(pm);
                }
            }
            else//If projectlist is empty and we're not connected to internet it means we don't need to communicate with the server so we set the projects like Updated
            {
                foreach (ProjectModel prModel in m_LocalProjectList.m_Projects)
                {
                    ProjectModel pm = new ProjectModel(prModel);
                    pm.m_State = ProjectModel.ProjectState.Updated;
                    m_MergedProjectList.m_Projects.Add(pm);
                }
            }
        }
    }

    public bool IsMergedListNotEmpty()
    {
        return m_MergedProjectList != null && m_MergedProjectList.m_Projects != null && m_MergedProjectList.m_Projects.Count > 0;
    }

    #endregion

    #region Project and player

    /// <summary>
    /// Download project and player files in local folder for Manuels and players
    /// </summary>
    /// <param name="pmToDL"></param>
    /// <param name="downloadGlb"></param>
    /// <returns></returns>
    IEnumerator DownloadProject(ProjectModel pmToDL, bool downloadGlb = true)
    {
        // _isUpdating is cleared once the player or manual download, models included when
        // requested, has run to its end; an early stop inside DownloadPlayer or DownloadManuel
        // also reaches this line.
        if (pmToDL.IsPlayer())
        {
            yield return DownloadPlayer(pmToDL, downloadGlb);
        }
        else
        {
            yield return DownloadManuel(pmToDL, downloadGlb);
        }
        _isUpdating = false;
    }

    /// <summary>
    /// Downloads one player into &lt;streaming assets&gt;/&lt;id&gt;. In order: folders, the
    /// sequence list and both CSVs, the loading image and thumbnail (not awaited), sequence
    /// thumbnails and media (one at a time), each sequence's step XML (one at a time), textures for
    /// the first sequence's materials, and then the model zips. The material step reads the first
    /// sequence XML back from disk, so it has to come after the step XMLs are saved.
    /// </summary>
    IEnumerator DownloadPlayer(ProjectModel pmToDL, bool downloadGlb = true, bool isInManuel = false)
    {
        _playerMaterialsHaveBeenUpdated = false;
        _playerId = pmToDL.GetId();
        Debug.Log("DownloadPlayer " + _playerId);
        yield return new WaitForSeconds(0.001f);
        if (pmToDL != null)
        {
            _projectPATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + pmToDL.GetId();
            _projectXMLPATH = _projectPATH + "/XMLs";
            _playerModels3DPATH = _projectPATH + "/Models3D";
            _playerGlbZippedPath = _playerModels3DPATH + "/" + pmToDL.documentId + ".zip";
            _playerAssemblyXmlPATH = _playerModels3DPATH + "/Assembly.zip";
            _projectMediaPATH = _projectPATH + "/Interface/Medias";
            _projectInterfacePATH = _projectPATH + "/Interface";
            _projectSelectionInterfacePATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/PROJECT_SELECTION/Interface";
            _organisationInterfacePATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/Organisation/Interface";
            _projectCSVPATH = _projectPATH + "/" + pmToDL.GetId();

            // Refuses an id that resolves outside streaming assets, or a documentId whose zip
            // resolves outside Models3D, such as "../../x". A player outside a manual still
            // broadcasts completion, so a waiting caller is released.
            if (!IsPathInsideFolder(_projectPATH, Utils.GetStreamingAssetPathForCurrentPlatform()) || !IsPathInsideFolder(_playerGlbZippedPath, _playerModels3DPATH))
            {
                Debug.LogError("Player " + pmToDL.GetId() + " has an id or document id that does not point inside its folder");
                if (!isInManuel)
                {
                    OnDownloadPlayerComplete();
                }
                yield break;
            }

            Directory.CreateDirectory(_projectPATH);
            Directory.CreateDirectory(_projectXMLPATH);
            Directory.CreateDirectory(_playerModels3DPATH);
            Directory.CreateDirectory(_projectInterfacePATH);
            Directory.CreateDirectory(_projectSelectionInterfacePATH);
            Directory.CreateDirectory(_projectMediaPATH);
            Directory.CreateDirectory(_organisationInterfacePATH);

            // Expected progress steps: 4 + 2 × (1 if there is a player thumbnail URL, plus
            // sequence thumbnails, media and sequences). Example: a thumbnail, 2 sequence
            // thumbnails, 1 medium and 3 sequences give 4 + 2 × 7 = 18.
            _totalMaxProgression = 4 + ((string.IsNullOrEmpty(pmToDL.playerThumbnailUrl) ? 0 : 1) + (pmToDL.sequencesThumbnailUrlList.Length) + (pmToDL.playerMediaUrlList.Length) + (pmToDL.sequencesIdList != null ? pmToDL.sequencesIdList.Length : 0)) * 2;

            ResourcesManager.backendCommunicator.GetXMLSequenceListForPlayerId(pmToDL.GetId(), SaveSequenceFile);

            // SaveLangFile and SaveTextFile each lower this; the sequence list save does not.
            _textDownloadingLeft = 2;
            ResourcesManager.backendCommunicator.GetLangFileForPlayer(pmToDL.GetId(), SaveLangFile);
            ResourcesManager.backendCommunicator.GetTextFileForPlayer(pmToDL.GetId(), SaveTextFile);

            if (!string.IsNullOrEmpty(pmToDL.loadingImageUrl))
            {
                // A URL ending in "/" has an empty last segment, so no file name; such URLs and
                // those ending in "null" are logged and skipped.
                if (!pmToDL.loadingImageUrl.EndsWith("/") && !pmToDL.loadingImageUrl.EndsWith("null"))
                {
                    StartCoroutine(DownloadLoadingImage(pmToDL.loadingImageUrl));
                }
                else
                {
                    Debug.LogWarning("Loading image url setted as " + pmToDL.loadingImageUrl + " please check");
                }
            }

            if (!string.IsNullOrEmpty(pmToDL.GetThumbnailUrl()))
            {
                if (!pmToDL.GetThumbnailUrl().EndsWith("/") && !pmToDL.GetThumbnailUrl().EndsWith("null"))
                {
                    StartCoroutine(DownloadThumbail(pmToDL.GetThumbnailUrl(), true));
                }
                else
                {
                    Debug.LogWarning("Player thumbnail url setted as " + pmToDL.GetThumbnailUrl() + " please check");
                }
            }
            // Sequence thumbnails go to the project's own Interface folder (isPlayer false); the
            // player thumbnail goes to the shared selection folder.
            if (pmToDL.sequencesThumbnailUrlList.Length != 0)
            {
                foreach (string s in pmToDL.sequencesThumbnailUrlList)
                {
                    if (!s.EndsWith("/") && !s.EndsWith("null"))
                    {
                        yield return StartCoroutine(DownloadThumbail(s, false));
                    }
                    else
                    {
                        Debug.LogWarning("Vignette sequence url setted as " + s + " please check");
                    }
                }
            }

            if (pmToDL.playerMediaUrlList.Length != 0)
            {
                foreach (URLWithType url in pmToDL.playerMediaUrlList)
                {
                    if (!url.url.EndsWith("/") && !url.url.EndsWith("null"))
                    {
                        yield return StartCoroutine(DownloadMedia(url.url, url.extension));
                    }
                    else
                    {
                        Debug.LogWarning("Media url setted as " + url.ToString() + " please check");
                    }
                }
            }

            //Download different sequences
            if (pmToDL.sequencesIdList != null)
            {
                foreach (string s in pmToDL.sequencesIdList)
                {
                    // Only one step list is pending at a time: this path is the slot
                    // SaveStepListFile writes to and then empties, which ends the wait below.
                    _playerSequenceFilePATH = _projectXMLPATH + "/" + s + ".xml";

                    ResourcesManager.backendCommunicator.GetXMLStepList(pmToDL.GetId(), s, SaveStepListFile);

                    while (_playerSequenceFilePATH != string.Empty)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            // Runs after all step XMLs are saved, because it reads the first one back from disk.
            LoadPlayerAndConvertOldMaterial(pmToDL);

            AddTitleAndDescriptionForProjectToCSV(pmToDL);

            // Waits for the material textures and both CSVs; the loading image and thumbnail
            // downloads are not awaited.
            while (_isConvertingAndDownloadingMaterials || _textDownloadingLeft > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            // Completion is broadcast once: by the model step for a player on its own, by
            // DownloadManuel for the players of a manual.
            if (downloadGlb)
            {
                yield return CheckDocumentInfoAndDownloadGltfAndSwMaterial(pmToDL, !isInManuel);
            }
            else if (!isInManuel)
            {
                OnDownloadPlayerComplete();
            }
        }
    }

    /// <summary>
    /// Downloads a manual into &lt;streaming assets&gt;/&lt;id&gt;: sequence list, lang and text
    /// CSVs, loading image and thumbnail, then, only in the preview version, each listed player
    /// through DownloadPlayer in manual mode. Completion is broadcast once at the end, and also
    /// when the id is refused.
    /// </summary>
    IEnumerator DownloadManuel(ProjectModel pmToDL, bool downloadGlb = true)
    {
        Debug.Log("Download Manual " + pmToDL.GetId());
        _playerMaterialsHaveBeenUpdated = false;
        yield return new WaitForSeconds(0.001f);

        if (pmToDL != null)
        {
            _projectPATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + pmToDL.GetId();
            _projectXMLPATH = _projectPATH + "/XMLs";
            _projectSelectionInterfacePATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/PROJECT_SELECTION/Interface";
            _organisationInterfacePATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/Organisation/Interface";
            _projectCSVPATH = _projectPATH + "/" + pmToDL.GetId();

            if (!IsPathInsideFolder(_projectPATH, Utils.GetStreamingAssetPathForCurrentPlatform()))
            {
                Debug.LogError("Manual id " + pmToDL.GetId() + " does not point to a project folder");
                OnDownloadPlayerComplete();
                yield break;
            }

            Directory.CreateDirectory(_projectPATH);
            Directory.CreateDirectory(_projectXMLPATH);
            Directory.CreateDirectory(_organisationInterfacePATH);
            Directory.CreateDirectory(_projectSelectionInterfacePATH);

            // Progress steps: 2 × (4, plus 1 if a manual thumbnail URL exists, plus the number of
            // players). Example: a thumbnail and 3 players give 2 × 8 = 16.
            _totalMaxProgression = (4 + (string.IsNullOrEmpty(pmToDL.manuelThumbnailUrl) ? 0 : 1) + (pmToDL.publicationInfos != null ? pmToDL.publicationInfos.Length : 0)) * 2;

            _textDownloadingLeft = 2;
            ResourcesManager.backendCommunicator.GetXmlSequenceListForManuelId(pmToDL.GetId(), SaveSequenceFile);

            ResourcesManager.backendCommunicator.GetLangFileForManuel(pmToDL.GetId(), SaveLangFile);
            ResourcesManager.backendCommunicator.GetTextFileForManuel(pmToDL.GetId(), SaveTextFile);

            if (!string.IsNullOrEmpty(pmToDL.loadingImageUrl))
            {
                if (!pmToDL.loadingImageUrl.EndsWith("/") && !pmToDL.loadingImageUrl.EndsWith("null"))
                {
                    StartCoroutine(DownloadLoadingImage(pmToDL.loadingImageUrl));
                }
                else
                {
                    Debug.LogWarning("Loading image url setted as " + pmToDL.loadingImageUrl + " please check");
                }
            }

            if (!string.IsNullOrEmpty(pmToDL.GetThumbnailUrl()))
            {
                Debug.Log(pmToDL.GetThumbnailUrl());
                if (!pmToDL.GetThumbnailUrl().EndsWith("/") && !pmToDL.GetThumbnailUrl().EndsWith("null"))
                {
                    StartCoroutine(DownloadThumbail(pmToDL.GetThumbnailUrl(), true));
                }
                else
                {
                    Debug.LogWarning("Manuel thumbnail url setted as " + pmToDL.GetThumbnailUrl() + " please check");
                }
            }

            AddTitleAndDescriptionForProjectToCSV(pmToDL);

            // The CSV saves must land before the player loop, because each DownloadPlayer call
            // overwrites _projectCSVPATH and the other path fields the callbacks read.
            while (_textDownloadingLeft > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            if (My3DplayerManager.Instance.IsPreviewVersion && pmToDL.publicationInfos != null)
            {
                foreach (ProjectModel m in pmToDL.publicationInfos)
                {
                    // Players are downloaded one after another, and they broadcast no completion
                    // of their own.
                    yield return DownloadPlayer(m, downloadGlb, true);
                }
            }

            OnDownloadPlayerComplete();
        }
    }

    /// <summary>
    /// Broadcasts completion and releases the wait in AddProjectToLocalFromProjectId.
    /// </summary>
    void OnDownloadPlayerComplete()
    {
        Messenger.Broadcast("_ON_DOWNLOAD_PLAYER_COMPLETE_");
        Debug.Log("process player done");
        _isProcessingAPlayer = false;
    }

    /// <summary>
    /// Saves under the URL's last segment plus .png: the selection folder for a player or manual
    /// thumbnail, the project's Interface folder otherwise. Example: ".../thumbs/abc" is saved as
    /// abc.png. The request runs as a coroutine on ResourcesManager, and ReceiveTexture writes the
    /// file.
    /// </summary>
    IEnumerator DownloadThumbail(string url, bool isPlayer = true)
    {
        string[] decomp = url.Split('/');
        string vignetteTypeName = decomp[decomp.Length - 1];

        string vignettePath = (isPlayer ? _projectSelectionInterfacePATH : _projectInterfacePATH) + "/" + vignetteTypeName + ".png";

        yield return ResourcesManager.Instance.StartCoroutine(ResourcesManager.backendCommunicator.GetRequestTextureAndReturnWithString(url, vignettePath, ReceiveTexture));
    }

    /// <summary>
    /// Same naming as DownloadThumbail, but into the organisation Interface folder.
    /// </summary>
    IEnumerator DownloadLoadingImage(string url)
    {
        string[] decomp = url.Split('/');
        string vignetteTypeName = decomp[decomp.Length - 1];

        string vignettePath = _organisationInterfacePATH + "/" + vignetteTypeName + ".png";

        yield return ResourcesManager.Instance.StartCoroutine(ResourcesManager.backendCommunicator.GetRequestTextureAndReturnWithString(url, vignettePath, ReceiveTexture));
    }

    /// <summary>
    /// The MIME type picks the extension and the request kind. png and jpeg both become .png
    /// through the texture request, which ReceiveTexture re-encodes as PNG; pdf and mp4 are saved
    /// as raw bytes. Other types download nothing and add no progress step.
    /// </summary>
    IEnumerator DownloadMedia(string url, string mediatype)
    {
        string[] decomp = url.Split('/');
        string mediaTypeName = decomp[decomp.Length - 1];
        string mediaPath = _projectMediaPATH + "/" + mediaTypeName;

        switch (mediatype)
        {
            case "image/png":
            case "image/jpeg":
                mediaPath += ".png";
                yield return ResourcesManager.Instance.StartCoroutine(ResourcesManager.backendCommunicator.GetRequestTextureAndReturnWithString(url, mediaPath, ReceiveTexture));
                break;

            case "application/pdf":
                mediaPath += ".pdf";
                yield return ResourcesManager.Instance.StartCoroutine(ResourcesManager.backendCommunicator.GetRequestBytesAndReturnWithString(url, mediaPath, ReceiveBytes));
                break;

            case "video/mp4":
            case "video/mpg4":
                mediaPath += ".mp4";
                yield return ResourcesManager.Instance.StartCoroutine(ResourcesManager.backendCommunicator.GetRequestBytesAndReturnWithString(url, mediaPath, ReceiveBytes));
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Adds the localized title and description lines to the shared selection texts CSV, skipping a
    /// field that is null or contains the text "null". Any exception is logged and swallowed, so
    /// the download goes on.
    /// </summary>
    void AddTitleAndDescriptionForProjectToCSV(ProjectModel pmToDL)
    {
        try
        {
            if (pmToDL.localizedPlayerTitle != null && !pmToDL.localizedPlayerTitle.Contains("null"))
            {
                AddLineToCSVFile(pmToDL.GetLocalizedTitle(), "_texts");
            }

            if (pmToDL.localizedPlayerDescription != null && !pmToDL.localizedPlayerDescription.Contains("null"))
            {
                AddLineToCSVFile(pmToDL.GetLocalizedDescription(), "_texts");
            }
        }
        catch
        {
            Debug.LogError("Error when add line to csv");
        }
    }

    /// <summary>
    /// The first semicolon field is the key: every line with the same key is replaced by the new
    /// line, and the line is appended only when none matched. The whole file is rewritten; if the
    /// CSV does not exist nothing is written. Example: adding "T1;Title" to a file holding "T1;Old"
    /// leaves one line "T1;Title".
    /// </summary>
    void AddLineToCSVFile(string lineToAdd, string suffixFile = "_texts")
    {
        string[] res = lineToAdd.Split(';');
        //replace line with the same start ex : FR;Français by FR;french
        string targetCSV = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + ControlerPreview.PROJECTSELECTIONNAME + "/" + ControlerPreview.PROJECTSELECTIONNAME + suffixFile + ".csv";

        if (File.Exists(targetCSV))
        {
            List<string> lineList = new List<string>(File.ReadAllLines(targetCSV));
            bool isLineSearchAlreadyiNCSV = false;

            for (int i = 0; i < lineList.Count; i++)
            {
                // A line whose first field is the same key is replaced.
                if (lineList[i].Split(';')[0] == res[0])
                {
                    lineList[i] = lineToAdd;
                    isLineSearchAlreadyiNCSV = true;
                }
            }

            if (!isLineSearchAlreadyiNCSV)
            {
                lineList.Add(lineToAdd);
            }

            File.WriteAllLines(targetCSV, lineList.ToArray());
        }
    }

    /// <summary>
    /// Removes only the first line equal to the given text; with no match the file is rewritten
    /// unchanged, and a missing file is left alone.
    /// </summary>
    void DeleteLineToCSVFile(string lineToRemove, string suffixFile = "_texts")
    {
        string targetCSV = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + ControlerPreview.PROJECTSELECTIONNAME + "/" + ControlerPreview.PROJECTSELECTIONNAME + suffixFile + ".csv";

        if (File.Exists(targetCSV))
        {
            List<string> lineList = new List<string>(File.ReadAllLines(targetCSV));
            lineList.Remove(lineToRemove);
            File.WriteAllLines(targetCSV, lineList.ToArray());
        }
    }

    /// <summary>
    /// Same filters as AddTitleAndDescriptionForProjectToCSV, but each line goes through
    /// UpdateLineCSVFile, which moves it to the end of the file.
    /// </summary>
    void UpdateNameAndDescriptionForProjectToCSV(ProjectModel pmToDL)
    {
        try
        {
            if (pmToDL.localizedPlayerTitle != null && !pmToDL.localizedPlayerTitle.Contains("null"))
            {
                UpdateLineCSVFile(pmToDL.GetLocalizedTitle(), "_texts");
            }

            if (pmToDL.localizedPlayerDescription != null && !pmToDL.localizedPlayerDescription.Contains("null"))
            {
                UpdateLineCSVFile(pmToDL.GetLocalizedDescription(), "_texts");
            }
        }
        catch
        {
            Debug.LogError("Error when add line to csv");
        }
    }

    void UpdateLineCSVFile(string lineToUpdate, string suffixFile = "_texts")
    {
        //replace line with the same start ex : FR;Français by FR;french
        string targetCSV = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + ControlerPreview.PROJECTSELECTIONNAME + "/" + ControlerPreview.PROJECTSELECTIONNAME + suffixFile + ".csv";

        if (File.Exists(targetCSV))
        {
            string startLine = lineToUpdate.Split(';')[0];

            List<string> lineList = new List<string>(File.ReadAllLines(targetCSV));
            // Removes only the first line whose first field is the same key, then appends the new
            // line at the end.
            lineList.Remove(lineList.Find(line => line.Split(';')[0] == startLine));
            // When no line had the key, Find gives null, nothing is removed, and the line is just
            // appended.
            lineList.Add(lineToUpdate);
            File.WriteAllLines(targetCSV, lineList.ToArray());
        }
    }

    /// <summary>
    /// Chooses the model definitions to fetch, then downloads them. Outside the global version MD
    /// and HD are both requested. In the global version the server's status decides: nothing ready,
    /// or MD alone, requests neither; otherwise MD and HD follow their flags. If either is missing,
    /// the local entry is marked datakitConvertStillRuning, and the global update checks it again
    /// later. Example: SD and MD ready, HD not, requests MD only and sets the flag.
    /// </summary>
    IEnumerator CheckDocumentInfoAndDownloadGltfAndSwMaterial(ProjectModel projectModel, bool broadcastCompleteDownload = true)
    {
        _mdModelAvailable = true;
        _hdModelAvailable = true;
        if (My3DplayerManager.Instance.IsGlobalVersion)
        {
            _isCheckingModelStatus = true;
            ModelScene3DGlb glbLoader = new ModelScene3DGlb(projectModel.documentId);
            glbLoader.GetConvertStatusForAllDefinitions((sd, md, hd) =>
            {
                if (!sd && !md && !hd)
                {
                    _hdModelAvailable = false;
                    _mdModelAvailable = false;
                    Debug.LogError("Error, no glb file on server");
                }
                else if (!sd && md && !hd)
                {
                    _hdModelAvailable = false;
                    _mdModelAvailable = false;
                }
                else
                {
                    _hdModelAvailable = hd;
                    _mdModelAvailable = md;
                    if (!md || !hd)
                    {
                        int index = m_LocalProjectList.m_Projects.FindIndex(p => p.documentId == projectModel.documentId);
                        if (index != -1)
                        {
                            // Changes the entry in memory only; it reaches the file at the next
                            // save of the local list.
                            m_LocalProjectList.m_Projects[index].datakitConvertStillRuning = true;
                        }
                    }
                }
                _isCheckingModelStatus = false;
            });

            while (_isCheckingModelStatus)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        yield return DownloadGltfAndSwMaterial(projectModel.documentId, broadcastCompleteDownload, _mdModelAvailable, _hdModelAvailable);
    }

    /// <summary>
    /// Starts the model download with the assembly XML included, then waits until the success or
    /// the failure callback clears the flag; both are DownloadModel3DAndMaterialDone. Each received
    /// zip goes to SaveAssemblyXmlZipFile. The GLTF communicator's zip is cleared afterwards, and
    /// completion is broadcast only when asked.
    /// </summary>
    IEnumerator DownloadGltfAndSwMaterial(string documentId, bool broadcastCompleteDownload = true, bool downloadMd = true, bool downloadHd = true)
    {
        _isDownloading3DModelAndSwTexture = true;

        bool exportAssemblyXml = true;
        ModelScene3DGlb glbLoader = new ModelScene3DGlb(documentId);
        Debug.Log("Download md " + downloadMd + " and hd " + downloadHd);
        glbLoader.DownloadOnlineZipToStoreAndDownloadMatFromXml(exportAssemblyXml, downloadMd, downloadHd, SaveAssemblyXmlZipFile, DownloadModel3DAndMaterialDone, DownloadModel3DAndMaterialDone);

        while (_isDownloading3DModelAndSwTexture)
        {
            yield return new WaitForEndOfFrame();
        }

        ResourcesManager.GLTFCommunicator.ClearZipFile();

        if (broadcastCompleteDownload)
        {
            OnDownloadPlayerComplete();
        }
    }

    /// <summary>
    /// Names the file by definition. For documentId d1, the SD, MD and HD zips become
    /// Models3D/d1_sd.zip, d1_md.zip and d1_hd.zip, and the assembly XML becomes
    /// Models3D/Assembly.zip. Progress is not counted in external viewer mode.
    /// </summary>
    private void SaveAssemblyXmlZipFile(byte[] zip, ModelVersion version)
    {
        if (!AbstractControler.IsExternalViewerMode)
        {
            AddProgressionAndUpdateProgressBar();
        }

        string zipFileToSave = "";

        switch (version)
        {
            case ModelVersion.SD:
                zipFileToSave = _playerGlbZippedPath.Replace(".zip", "_sd.zip");
                break;
            case ModelVersion.MD:
                zipFileToSave = _playerGlbZippedPath.Replace(".zip", "_md.zip");
                break;
            case ModelVersion.HD:
                zipFileToSave = _playerGlbZippedPath.Replace(".zip", "_hd.zip");
                break;
            case ModelVersion.XML:
                zipFileToSave = _playerAssemblyXmlPATH;
                break;
            default:
                break;
        }

        SaveFile(zipFileToSave, zip);
    }

    /// <summary>
    /// File will have the name of the sequence id
    /// </summary>
    /// <param name="toSave"></param>
    private void SaveStepListFile(string toSave)
    {
        toSave = Utils.ReplaceAllSpecialCharcterEncodedInString(toSave);
        AddProgressionAndUpdateProgressBar();
        SaveFile(_playerSequenceFilePATH, toSave);

        if (_playerMaterialsHaveBeenUpdated)
        {
            ResourcesManager.Instance.StartCoroutine(DownloadPackagesTexturesAndSkyboxCoroutine(ModelScene.ManualLoadFromText(toSave)));
            _playerMaterialsHaveBeenUpdated = true;
        }

        _playerSequenceFilePATH = string.Empty;
    }

    /// <summary>
    /// File will be SequenceSelection.xml for the main menu
    /// </summary>
    /// <param name="toSave"></param>
    private void SaveSequenceFile(string toSave)
    {
        // Every call writes the same name in the current project's XMLs folder, replacing any
        // earlier file.
        string fileName = _projectXMLPATH + "/SequenceSelection.xml";
        AddProgressionAndUpdateProgressBar();
        SaveFile(fileName, toSave);
    }

    /// <summary>
    /// File will be player/PlayerId_langs.csv
    /// </summary>
    /// <param name="toSave"></param>
    private void SaveLangFile(string toSave)
    {
        // Example: player 42 gives <streaming assets>/42/42_langs.csv. Each save lowers the count
        // DownloadPlayer and DownloadManuel wait on.
        string fileName = _projectCSVPATH + "_langs.csv";
        AddProgressionAndUpdateProgressBar();
        SaveFile(fileName, toSave);
        _textDownloadingLeft--;
    }

    /// <summary>
    /// File will be player/PlayerId_texts.csv
    /// </summary>
    /// <param name="toSave"></param>
    private void SaveTextFile(string toSave)
    {
        string fileName = _projectCSVPATH + "_texts.csv";
        AddProgressionAndUpdateProgressBar();
        SaveFile(fileName, toSave);
        _textDownloadingLeft--;
    }

    /// <summary>
    /// File.CreateText replaces an existing file, and WriteLine adds a line break after the
    /// content.
    /// </summary>
    private void SaveFile(string filename, string contener)
    {
        StreamWriter sr = File.CreateText(filename);
        sr.WriteLine(contener);
        sr.Close();
    }

    private void SaveFile(string filename, MemoryStream stream)
    {
        SaveFile(filename, stream.ToArray());
    }

    private void SaveFile(string filename, byte[] bytes)
    {
        File.WriteAllBytes(filename, bytes);
    }

    /// <summary>
    /// Every answer counts as a progress step, even a null texture, which writes nothing. A
    /// non-null texture is PNG-encoded whatever format was downloaded.
    /// </summary>
    void ReceiveTexture(Texture2D texture, string path)
    {
        AddProgressionAndUpdateProgressBar();

        if (texture != null)
        {
            File.WriteAllBytes(path, texture.EncodeToPNG());
        }

        texture = null;
    }

    /// <summary>
    /// Writes the bytes as received; null counts as a step but writes nothing.
    /// </summary>
    void ReceiveBytes(byte[] bytes, string path)
    {
        AddProgressionAndUpdateProgressBar();

        if (bytes != null)
        {
            File.WriteAllBytes(path, bytes);
        }

        bytes = null;
    }

    #endregion

    #region OldMaterial convert in new private membre
    /// <summary>
    /// Reads the first sequence's XML from &lt;streaming assets&gt;/&lt;playerId&gt;/XMLs and hands
    /// it to ConvertSceneMaterial, and the flag stays set until its texture downloads end. With no
    /// sequences the flag is cleared at once, so DownloadPlayer does not wait for it.
    /// </summary>
    public void LoadPlayerAndConvertOldMaterial(ProjectModel model)
    {
        if (model.sequencesIdList != null && model.sequencesIdList.Length != 0)
        {
            _isConvertingAndDownloadingMaterials = true;
            ResourcesManager.Instance.LoadText(ResourcesManager.locationType.streamingAssets, Path.Combine(model.playerId, "XMLs"), model.sequencesIdList[0] + ".xml", ConvertSceneMaterial, false);
        }
        else
        {
            _isConvertingAndDownloadingMaterials = false;
        }
    }

    /// <summary>
    /// The text is HTML-decoded before it is parsed into a scene.
    /// </summary>
    void ConvertSceneMaterial(string sceneText)
    {
        ModelScene scene = null;

        sceneText = System.Net.WebUtility.HtmlDecode(sceneText);
        scene = ModelScene.ManualLoadFromText(sceneText);

        StartCoroutine(DownloadTextureAndSkyboxCoroutine(scene));
    }

    /// <summary>
    /// Clears the flag DownloadPlayer waits on, once textures and skybox are done.
    /// </summary>
    IEnumerator DownloadTextureAndSkyboxCoroutine(ModelScene scene)
    {
        yield return ResourcesManager.Instance.StartCoroutine(DownloadPackagesTexturesAndSkyboxCoroutine(scene));
        _isConvertingAndDownloadingMaterials = false;
    }

    /// <summary>
    /// Converts the scene's old material animations, flagging versions below 1.4 to the converter,
    /// and gets back a count of textures to load. Only a nonzero count leads to the downloads:
    /// first the default state's material textures, then the skybox, each awaited. The coroutines
    /// run on ResourcesManager.
    /// </summary>
    public static IEnumerator DownloadPackagesTexturesAndSkyboxCoroutine(ModelScene ms)
    {
        int nbTexturesToLoad = 0;

        if (ms.m_defaultStateModel != null)
        {
            nbTexturesToLoad = OldAnimationSystemConverter.UpDateOldMaterialAnimation(ms, (ms.m_defaultStateModel.m_scene3DModel.m_versionNumber < 1.4f));
        }

        if (nbTexturesToLoad != 0)
        {
            AbstractView.AbstractInstance.SetLoadingScreenPercentage(((float)0 / ((float)nbTexturesToLoad)) + 1f);

            yield return ResourcesManager.Instance.StartCoroutine(DownloadTexturesPackagesFormDefaultStateCoroutine(ms, nbTexturesToLoad+1));
            yield return ResourcesManager.Instance.StartCoroutine(DownloadSkyBoxCoroutine(ms, nbTexturesToLoad+1));
        }
    }

    /// <summary>
    /// Fetches the camera background's skybox into Textures/CubeMaps when one is named.
    /// </summary>
    static IEnumerator DownloadSkyBoxCoroutine(ModelScene ms, int nbTexturesToLoad)
    {
        //Load Skybox into xml
        string skyboxName = ms.m_defaultStateModel.m_sceneCameraModel.Background.m_skybox;

        if (!string.IsNullOrEmpty(skyboxName))
        {
            yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(skyboxName, "CubeMaps"));
        }

        AbstractView.AbstractInstance.SetLoadingScreenPercentage(((float)nbTexturesToLoad / ((float)nbTexturesToLoad)) + 1f);
    }

    /// <summary>
    /// Walks the default state's animations. The foreach casts each element to
    /// ModelScene3DMaterialAnimation, so each one must be of that type. Six texture names per
    /// material are fetched in turn into Textures/MaterialTextures, skipping names that are empty
    /// or equal to "-666", and the bar moves once per animation.
    /// </summary>
    static IEnumerator DownloadTexturesPackagesFormDefaultStateCoroutine(ModelScene ms, int nbTexturesToLoad)
    {
        string FolderType = "MaterialTextures";
        int progession = 0;

        List<ModelScene3DAnimation> animations = ms.m_defaultStateModel.m_scene3DModel.m_animations;

        foreach (ModelScene3DMaterialAnimation scene3DMaterialAnimation in animations)
        {
            ModelEditorMaterial material = scene3DMaterialAnimation.m_material;

            //Albedo Texture
            if (!string.IsNullOrEmpty(material.m_albedoTextureName) && material.m_albedoTextureName!="-666")
            {
                yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(material.m_albedoTextureName, FolderType));
            }

            //Metalic Texture
            if (!string.IsNullOrEmpty(material.m_metallicTextureName) && material.m_metallicTextureName != "-666")
            {
                yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(material.m_metallicTextureName, FolderType));
            }

            //Normal Texture
            if (!string.IsNullOrEmpty(material.m_NormalTextureName) && material.m_NormalTextureName != "-666")
            {
                yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(material.m_NormalTextureName, FolderType));
            }

            //Height Texture
            if (!string.IsNullOrEmpty(material.m_HeightTextureName) && material.m_HeightTextureName != "-666")
            {
                yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(material.m_HeightTextureName, FolderType));
            }

            //Occlusion Texture
            if (!string.IsNullOrEmpty(material.m_OcclusionTextureName) && material.m_OcclusionTextureName != "-666")
            {
                yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(material.m_OcclusionTextureName, FolderType));
            }

            //Emission Texture
            if (!string.IsNullOrEmpty(material.m_EmissionTextureName) && material.m_EmissionTextureName != "-666")
            {
                yield return ResourcesManager.Instance.StartCoroutine(DownLoadTexturePackageCoroutine(material.m_EmissionTextureName, FolderType));
            }

            AbstractView.AbstractInstance.SetLoadingScreenPercentage(((float)progession++ / ((float)nbTexturesToLoad)) + 1f);
        }
    }

    /// <summary>
    /// Downloads a texture to &lt;streaming
    /// assets&gt;/Textures/&lt;FolderType&gt;/&lt;textureName&gt;. If that file already exists,
    /// nothing happens and the callback is not called. Names that resolve outside the folder are
    /// refused. Outside CubeMaps, the first path segment of the name becomes a subfolder:
    /// "metal/steel" creates Textures/MaterialTextures/metal. Request errors are only logged.
    /// </summary>
    public static IEnumerator DownLoadTexturePackageCoroutine(string textureName, string FolderType, Material mat = null, string textureType = null, Callback<Material, string, Texture> callback = null)
    {
        string texturesFolder = Utils.GetStreamingAssetPathForCurrentPlatform() + "/Textures/" + FolderType;
        string pathToSavePackage = texturesFolder + "/" + textureName;

        if (!IsPathInsideFolder(pathToSavePackage, texturesFolder))
        {
            Debug.LogWarning("Texture name " + textureName + " does not point inside " + FolderType);
            yield break;
        }

        if (!File.Exists(pathToSavePackage))
        {
            CreateDirectoryToSaveTexturePackage("/Textures/" + FolderType + "/" + (FolderType!="CubeMaps"?textureName.Split('/').First():""));

            string uri = EditorConfigConst.M3PURLDL + Utils.ComposeTexturePathForCurrentPlatform(textureName, FolderType);
            using (UnityWebRequest www = UnityWebRequest.Get(uri))
            {
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
                {
                    Debug.LogWarning("Error get request " + uri + " " + www.error);
                }
                else
                {
                    // Checked again after the request, because another coroutine may have written
                    // the same texture during the wait.
                    if (!File.Exists(pathToSavePackage))
                    {
                        File.WriteAllBytes(pathToSavePackage, www.downloadHandler.data);
                    }

                    if (callback != null)
                    {
                        // Called only after a successful request, with the texture that
                        // ResourcesManager.LoadTexture returns for the name.
                        callback(mat, textureType, ResourcesManager.Instance.LoadTexture(textureName));
                    }
                }
                www.Dispose();
            }
        }
    }

    /// <summary>
    /// Resolves both to full paths, then requires the path to start, by ordinal comparison, with
    /// the folder plus a separator. Example: with folder /data, path /data/42 passes; /data/../x
    /// resolves to /x and fails; /data2 fails because the folder is compared as "/data/"; the
    /// folder itself fails too.
    /// </summary>
    private static bool IsPathInsideFolder(string path, string folder)
    {
        char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        string fullFolder = Path.GetFullPath(folder).TrimEnd(separators) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path).TrimEnd(separators);
        return fullPath.StartsWith(fullFolder, StringComparison.Ordinal);
    }

    /// <summary>
    /// The argument is relative to streaming assets and starts with a slash.
    /// </summary>
    public static void CreateDirectoryToSaveTexturePackage(string directies)
    {
        if (!Directory.Exists(Utils.GetStreamingAssetPathForCurrentPlatform() + directies))
        {
            Directory.CreateDirectory(Utils.GetStreamingAssetPathForCurrentPlatform() + directies);
        }
    }

    #endregion

    /// <summary>
    /// Both the success and the failure callback, so the wait ends either way.
    /// </summary>
    private void DownloadModel3DAndMaterialDone()
    {
        _isDownloading3DModelAndSwTexture = false;
    }

    /// <summary>
    /// Runs until a PlayerPrefs key exists: each online answer rewrites the project's title and
    /// description CSV lines and its lang file. When the pending count reaches zero, the selection
    /// langs file is rewritten with a fixed list of five languages and the key is set.
    /// AddOnlineProjectInfo lowers the count before calling here, so zero means the last answer of
    /// the batch.
    /// </summary>
    private void CheckUpdateLanguageTextProjectList(ProjectModel pmToDL)
    {
        if (!PlayerPrefs.HasKey("UpdateLanguageTextProjectSelection"))
        {
            UpdateNameAndDescriptionForProjectToCSV(pmToDL);
            UpdateLangProjectCSV(pmToDL);

            if (_numberOfProjectToCheckUpdate == 0)
            {
                PlayerPrefs.SetInt("UpdateLanguageTextProjectSelection", 1);
                Debug.Log("check project");

                string targetCSV = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + ControlerPreview.PROJECTSELECTIONNAME + "/" + ControlerPreview.PROJECTSELECTIONNAME + "_langs.csv";
                File.Delete(targetCSV);
                SaveFile(targetCSV, "id;name\nFR;Français\nEN;English\nES;Espanol\nIT;Italiano\nDE;Deutsch");
            }
        }
    }

    /// <summary>
    /// Overwrites &lt;id&gt;/&lt;id&gt;_langs.csv with the fixed five-language list, creating the
    /// folder when needed, and repeats this for each player a manual lists; File.Delete does not
    /// fail on a missing file.
    /// </summary>
    private void UpdateLangProjectCSV(ProjectModel project)
    {
        string targetCSV = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + project.GetId() + "/" + project.GetId() + "_langs.csv";
        Directory.CreateDirectory(Path.GetDirectoryName(targetCSV));
        File.Delete(targetCSV);
        SaveFile(targetCSV, "id;name\nFR;Français\nEN;English\nES;Espanol\nIT;Italiano\nDE;Deutsch");

        if (!project.IsPlayer() && project.publicationInfos != null && project.publicationInfos.Length != 0)
        {
            foreach (ProjectModel pm in project.publicationInfos)
            {
                UpdateLangProjectCSV(pm);
            }
        }
    }

    /// <summary>
    /// updateDone runs either when no update is needed or after the update finishes.
    /// </summary>
    public void CheckUpdateGlobalMode(Callback updateDone, bool forceUpdate = false)
    {
        StartCoroutine(WaitInitCheckUpdateGlobalMode(updateDone, forceUpdate));
    }

    /// <summary>
    /// Waits frame by frame until Initialization has ended, the local list is loaded and a user is
    /// known. The update runs when the organisation's lastUpdated is newer than the stored
    /// _lastUpdateAll, a model is left to download, it is forced, or the reimport keyed by
    /// TftModelsHasBeenUpdatedGlobal has not run; otherwise updateDone is called at once.
    /// </summary>
    public IEnumerator WaitInitCheckUpdateGlobalMode(Callback updateDone, bool forceUpdate = false)
    {
        while (!_isInit || m_LocalProjectList == null || GlobalModelManager.Instance.CurrentUser == null)
        {
            yield return null;
        }

        Debug.Log("Check tft to glb done = " + IsTftToGlbUpdateDone());

        if ((((m_LocalProjectList._lastUpdateAll < GlobalModelManager.Instance.CurrentUser.organisation.lastUpdated) || m_LocalProjectList.HasModelLeftToDownload()) || forceUpdate) || !IsTftToGlbUpdateDone())
        {
            StartCoroutine(UpdateLocalPlayersInGlobalModeCoroutine(updateDone));
        }
        else
        {
            Debug.Log("Local Player uptodate");
            if (updateDone != null)
            {
                updateDone();
            }
        }
    }

    /// <summary>
    /// Brings the local projects in line with the current user's players and manuals, each step
    /// finishing before the next. It removes stale entries, reimports every player once, adds new
    /// players and then new manuals, and redownloads players whose conversion has finished. It then
    /// refreshes players and manuals updated on the server, stores the organisation timestamp and
    /// calls updateDone.
    /// </summary>
    IEnumerator UpdateLocalPlayersInGlobalModeCoroutine(Callback updateDone)
    {
        List<ModelBackEndManuel> currentManuels = GlobalModelManager.Instance.CurrentUserPlayers.manuels;
        List<ModelBackEndPlayer> currentPlayers = GlobalModelManager.Instance.CurrentUserPlayers.players;

        // A local entry is stale when no current player (for a player) or no current manual (for a
        // manual) has its id. Example: local players 1 and 2 against current players 2 and 3 mark
        // player 1.
        List<ProjectModel> projetToRemove = m_LocalProjectList.m_Projects.Where(storedPlayer => (storedPlayer.IsPlayer() && currentPlayers.All(player => storedPlayer.playerId != player.id.ToString()))
        || (!storedPlayer.IsPlayer() && currentManuels.All(manual => storedPlayer.manuelId != manual.id.ToString()))).ToList<ProjectModel>();

        if (projetToRemove.Count > 0)
        {
            foreach (ProjectModel p in projetToRemove)
            {
                if (p.IsPlayer())
                {
                    Debug.Log("Remove local player " + p.playerId);
                }
                else
                {
                    Debug.Log("Remove local manual " + p.manuelId);
                }

                if (!string.IsNullOrEmpty(p.GetId()))
                {
                    // Players still listed by a local manual keep their files; see
                    // CheckAndDeleteProjectFromProjectModel.
                    CheckAndDeleteProjectFromProjectModel(p);
                }
            }
        }

        int counter = 0;

        Debug.Log("Check from tft to glb already done " + IsTftToGlbUpdateDone());

        if (!IsTftToGlbUpdateDone())
        {
            Debug.Log("Start updating all player model from tft to glb");

            foreach (ModelBackEndPlayer player in currentPlayers)
            {
                AbstractView.AbstractInstance.SetLoadingScreenTopText(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DownloadPlayerLocalNb") + " : " + (++counter) + "/" + currentPlayers.Count);
                ProjectModel pro = m_LocalProjectList.m_Projects.Find(p => p.playerId == player.id.ToString());

                if (pro != null)
                {
                    string projectIdToUpdate = pro.playerId;
                    Debug.Log("Reimport local player " + projectIdToUpdate + " update json to glb " + true);
                    // The merged list still holds the project after this removal, so
                    // ReimportProjectCoroutine finds it there.
                    DeleteProjectFileAndFromLocalProject(pro);
                    _isUpdating = true;
                    ReimportProject(projectIdToUpdate);
                    // ReimportProject returns at once. _isUpdating is cleared by DownloadProject
                    // when the new download ends, or by ReceiveProjectInfo when none starts, so
                    // players are reimported one at a time.
                    while (_isUpdating)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }

            // Marks the reimport as done, so later checks skip it.
            PlayerPrefs.SetInt("TftModelsHasBeenUpdatedGlobal", 1);
            AbstractView.AbstractInstance.ClearLoadingScreenTopText();
        }

        counter = 0;

        // Computed after the removals and reimports, so a player whose reimport left no local
        // entry is downloaded again here.
        List<ModelBackEndPlayer> newPlayers = currentPlayers.FindAll(allPlayer => !m_LocalProjectList.m_Projects.Exists(storedProject => storedProject.IsPlayer() && storedProject.playerId == allPlayer.id.ToString())).ToList<ModelBackEndPlayer>();


        if (newPlayers.Count > 0)
        {
            foreach (ModelBackEndPlayer p in newPlayers)
            {
                AbstractView.AbstractInstance.SetLoadingScreenTopText(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DownloadPlayerLocalNb") + " : " + (++counter) + "/" + newPlayers.Count);
                Debug.Log("Add local player " + p.id + " " + p.publication?.pubCode);
                yield return StartCoroutine(AddProjectToLocalFromProjectId(p.id.ToString(), true));
            }
            AbstractView.AbstractInstance.ClearLoadingScreenTopText();
        }

        List<ModelBackEndManuel> newManuels = currentManuels.FindAll(allManuals => !m_LocalProjectList.m_Projects.Exists(storedProject => !storedProject.IsPlayer() && storedProject.manuelId == allManuals.id.ToString())).ToList<ModelBackEndManuel>();

        if (newManuels.Count > 0)
        {
            counter = 0;
            foreach (ModelBackEndManuel p in newManuels)
            {
                AbstractView.AbstractInstance.SetLoadingScreenTopText(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_DownloadManuelLocalNb") + " : " + (++counter) + "/" + newManuels.Count);
                Debug.Log("Add local manuel " + p.id + " " + p.publication?.pubCode);
                yield return StartCoroutine(AddProjectToLocalFromProjectId(p.id.ToString(), false));
            }
            AbstractView.AbstractInstance.ClearLoadingScreenTopText();
        }

        foreach (ModelBackEndPlayer player in currentPlayers)
        {
            if (!newPlayers.Exists(added => added.id == player.id))
            {
                int index = m_LocalProjectList.m_Projects.FindIndex(p => p.playerId == player.id.ToString());

                if (index != -1)
                {
                    ProjectModel localProject = m_LocalProjectList.m_Projects[index];
                    // Set by CheckDocumentInfoAndDownloadGltfAndSwMaterial when MD or HD was still
                    // missing.
                    if (localProject.datakitConvertStillRuning)
                    {
                        string projectIdToUpdate = m_LocalProjectList.m_Projects[index].playerId;

                        _isCheckingModelStatus = true;
                        ModelScene3DGlb glbLoader = new ModelScene3DGlb(m_LocalProjectList.m_Projects[index].documentId);
                        glbLoader.GetConvertStatusForAllDefinitions((sd, md, hd) =>
                        {
                            _hdModelAvailable = hd;
                            _mdModelAvailable = md;
                            _isCheckingModelStatus = false;
                        });

                        while (_isCheckingModelStatus)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        // The files are replaced only when MD and HD are both ready. The flag is
                        // cleared first, and UpdateLocalProject copies it onto the new model, so
                        // the saved entry no longer asks for a recheck.
                        if (_mdModelAvailable && _hdModelAvailable)
                        {
                            localProject.datakitConvertStillRuning = false;
                            Debug.Log("Update local player " + projectIdToUpdate + " to load left converted glb file ");
                            DeleteProjectFileAndFromLocalProject(localProject);
                            _isUpdating = true;
                            UpdateLocalProject(localProject, true);
                            while (_isUpdating)
                            {
                                yield return new WaitForEndOfFrame();
                            }
                        }
                        else
                        {
                            Debug.Log("Do not Update local player " + projectIdToUpdate + " to load left converted glb file ");
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("LocalPlayer " + player.id + " doesn't exists, check ! It should exist");
                }
            }
        }

        foreach (ModelBackEndPlayer player in currentPlayers)
        {
            if (!newPlayers.Exists(added => added.id == player.id))
            {
                ProjectModel pro = m_LocalProjectList.m_Projects.Find(p => p.playerId == player.id.ToString());

                if (pro != null)
                {
                    // A server timestamp newer than the stored one triggers a refresh. Example: an
                    // unchanged lastUpdatedDocumentId gives updateGlb false, so the files stay and
                    // only texts and images are fetched again.
                    if (player.lastUpdated > pro.playerLastModification)
                    {
                        bool updateGlb = pro.lastUpdatedDocumentId != player.lastUpdatedDocumentId;
                        string projectIdToUpdate = pro.playerId;
                        Debug.Log("Update local player " + projectIdToUpdate + " update json " + updateGlb);

                        //Update glb file only if document id has changed
                        if (updateGlb)
                        {
                            DeleteProjectFileAndFromLocalProject(pro);
                        }
                        _isUpdating = true;
                        UpdateLocalProject(pro, updateGlb);
                        while (_isUpdating)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("LocalPlayer " + player.id + " doesn't exists, check ! It should exist");
                }
            }
        }

        foreach (ModelBackEndManuel manuel in currentManuels)
        {
            if (!newManuels.Exists(added => added.id == manuel.id))
            {
                ProjectModel pro = m_LocalProjectList.m_Projects.Find(p => p.manuelId == manuel.id.ToString());

                if (pro != null)
                {
                    // Called with updateJson left false, so any players DownloadManuel fetches
                    // skip their model zips.
                    if (manuel.lastUpdated > pro.manuelLastModification)
                    {
                        Debug.Log("Update manuel " + pro.manuelId);
                        _isUpdating = true;
                        UpdateLocalProject(pro);
                        while (_isUpdating)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                }
                else
                {
                    Debug.LogWarning("LocalManual " + manuel.id + " doesn't exists, check ! It should exist");
                }
            }
        }

        // Stored only after every step, so an update that stops early is repeated at the next
        // check.
        m_LocalProjectList._lastUpdateAll = GlobalModelManager.Instance.CurrentUser.organisation.lastUpdated;
        SaveLocalProjectFile();

        if (updateDone != null)
        {
            updateDone();
        }
    }

    /// <summary>
    /// The key's presence alone counts, whatever its value.
    /// </summary>
    bool IsTftToGlbUpdateDone()
    {
        return PlayerPrefs.HasKey("TftModelsHasBeenUpdatedGlobal");
    }

    /// <summary>
    /// Used in external viewer (theme) to not download every time the model but just the first time
    /// </summary>
    /// <param name="id"></param>
    /// <param name="endCallback"></param>
    public void DownloadModelsForId(string id, Callback endCallback)
    {
        // Models count as present when the id's folder holds more than one zip anywhere below it.
        // Example: Assembly.zip plus 42_sd.zip make two, so endCallback runs at once,
        // synchronously; Assembly.zip alone leads to a new download.
        if (Directory.Exists(Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id) && Directory.GetFiles(Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id, "*.zip", SearchOption.AllDirectories).Length > 1)
        {
            endCallback();
        }
        else
        {
            StartCoroutine(DownloadAndStoreModelsForModelId(id, endCallback));
        }
    }

    /// <summary>
    /// Fetches the models for an id used as both folder and document id; the conversion status
    /// picks MD and HD as in CheckDocumentInfoAndDownloadGltfAndSwMaterial, without marking any
    /// local entry. If the id resolves outside streaming assets or nothing is ready, an error popup
    /// appears whose button exits the application, and endCallback is not called.
    /// </summary>
    IEnumerator DownloadAndStoreModelsForModelId(string id, Callback endCallback)
    {
        _notFoundError = false;
        Debug.Log("DownloadAndStoreModelsForModelId " + id);

        if (!IsPathInsideFolder(Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id, Utils.GetStreamingAssetPathForCurrentPlatform()))
        {
            AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_Error", "INTERNALM3PSYSAZA_ErrorLoadingAssembly", AbstractControler.AbstractInstance.ExitApplication, "INTERNALM3PSYSAZA_Close");
            yield break;
        }

        _playerGlbZippedPath = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id + "/Models3D/" + id + ".zip";
        _playerAssemblyXmlPATH = Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id + "/Models3D/Assembly.zip";

        _isCheckingModelStatus = true;
        ModelScene3DGlb glbLoader = new ModelScene3DGlb(id);
        glbLoader.GetConvertStatusForAllDefinitions((sd, md, hd) =>
        {
            if (!sd && !md && !hd)
            {
                _notFoundError = true;
            }
            else if (!sd && md && !hd)
            {
                _hdModelAvailable = false;
                _mdModelAvailable = false;
            }
            else
            {
                _hdModelAvailable = hd;
                _mdModelAvailable = md;
            }
            _isCheckingModelStatus = false;
        });

        while (_isCheckingModelStatus)
        {
            yield return new WaitForEndOfFrame();
        }

        if (_notFoundError)
        {
            AbstractView.AbstractInstance.ShowMessagePopupSimpleButton("INTERNALM3PSYSAZA_Error", "INTERNALM3PSYSAZA_ErrorLoadingAssembly", AbstractControler.AbstractInstance.ExitApplication, "INTERNALM3PSYSAZA_Close");
            yield break;
        }

        Directory.CreateDirectory(Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id);
        Directory.CreateDirectory(Utils.GetStreamingAssetPathForCurrentPlatform() + "/" + id + "/Models3D");

        _isDownloading3DModelAndSwTexture = true;

        bool exportAssemblyXml = true;
        // Both completion callbacks clear the flag, so a failed download also ends the wait and
        // still reaches endCallback.
        glbLoader.DownloadOnlineZipToStoreAndDownloadMatFromXml(exportAssemblyXml, _mdModelAvailable, _hdModelAvailable, SaveAssemblyXmlZipFile, () => { _isDownloading3DModelAndSwTexture = false; }, () => { _isDownloading3DModelAndSwTexture = false; });

        while (_isDownloading3DModelAndSwTexture)
        {
            yield return new WaitForEndOfFrame();
        }

        ResourcesManager.GLTFCommunicator.ClearZipFile();

        endCallback();
    }

    /// <summary>
    /// In external viewer mode, trims cached project folders when the component is destroyed.
    /// Folders whose path contains PROJECT_SELECTION, SteamVR or Textures are left out, and of the
    /// rest only the five newest by creation time are kept. Example: eight folders lose the three
    /// oldest.
    /// </summary>
    void OnDestroy()
    {
        if (AbstractControler.IsExternalViewerMode)
        {
            List<string> l = Directory.GetDirectories(Utils.GetStreamingAssetPathForCurrentPlatform()).ToList();
            l.RemoveAll(name => name.Contains("PROJECT_SELECTION") || name.Contains("PROJECT_SELECTION_langs") || name.Contains("SteamVR") || name.Contains("Textures"));

            if (l.Count > 5)
            {
                //Remove the oldest project
                List<KeyValuePair<string, DateTime>> dates = new List<KeyValuePair<string, DateTime>>();

                foreach (string s in l)
                {
                    dates.Add(new KeyValuePair<string, DateTime>(s, Directory.GetCreationTime(s)));
                }

                dates = dates.OrderBy(d=>d.Value).ToList();

                for (int i = 0; i < dates.Count - 5; i++)
                {
                    Debug.Log("Delete directory" + dates[i].Key);
                    Directory.Delete(dates[i].Key, true);
                }
            }
        }
    }

    /// <summary>
    /// Shows the share of finished steps: _progression over _totalMaxProgression, each callback
    /// adding one. Example: 9 of 18 shows 0.5.
    /// </summary>
    private void AddProgressionAndUpdateProgressBar()
    {
        _progression++;
        AbstractView.AbstractInstance.SetLoadingScreenPercentage(((float)_progression / ((float)_totalMaxProgression)));
    }
}
