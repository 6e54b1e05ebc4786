/*
 * Keeps one shared, in-memory copy of the backend data for the session: the user, organisation
 * rights, the player and manuel lists, the current project and sequence, and news. It wraps calls
 * to ResourcesManager.backendCommunicator and turns each JSON reply into that cache before calling
 * back the caller. Most requests store the caller's callback in one field per kind, and the
 * matching receive method calls it and then clears it, so a second request of the same kind sent
 * before the reply replaces the first callback and only logs a warning. Sequence requests instead
 * queue their callbacks and take them out in order. Selection works by id: Set*Id methods store
 * the id and resolve the object from the loaded list. Get* methods try the cache, then reload the
 * whole list once, then fetch by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shape of the news JSON read with JsonUtility in GetNews; field names must match the JSON keys
/// for JsonUtility to fill them.
/// </summary>
[System.Serializable]
public class NewsList
{
	/// <summary>
	/// A List rather than an array, so JsonUtility fills it as a serializable list field.
	/// </summary>
	public List<News> news;
	public UPArrow[] upArrows;
}

/// <summary>
/// Array wrapper for News entries, serializable so JsonUtility can fill it.
/// </summary>
[System.Serializable]
public class NewsContainer
{
	public News[] news;
}

[System.Serializable]
public class News
{
    public string Url;
    public string Text;
    public Texture2D Image;
    public string timestamp;
}

/// <summary>
/// Pair of an image URL and a redirection URL, read from the news JSON as part of NewsList.
/// </summary>
[System.Serializable]
public class UPArrow
{
	public string UrlImage;
	public string UrlRedirection;
}

/// <summary>
/// Created on first use of Instance. All state lives on that one component, so every caller shares
/// the same cached user, project and sequence.
/// </summary>
public class GlobalModelManager : MonoBehaviour
{
    private static GlobalModelManager instance;
    public static GlobalModelManager Instance
    {
        get
        {
            // Unity's overloaded == also treats a destroyed component as null, so a destroyed
            // manager is rebuilt here on the next access. No search is made for a manager already
            // in the scene.
            if (instance == null)
            {
                GameObject gameObject = new GameObject("GlobalModelManager");
                instance = gameObject.AddComponent<GlobalModelManager>();
                // DontDestroyOnLoad is only called in play mode; in edit mode the object is
                // created without it.
                if (Application.isPlaying)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            return instance;
        }
    }

    
    private ModelBackEndUser _user;
    public ModelBackEndUser CurrentUser { get => _user; }
    
    private ModelBackEndOrganisationRights _organisationRights;
    public ModelBackEndOrganisationRights OrganisationRights { get => _organisationRights; }
    
    private ModelBackEndPlayers _players;
    public ModelBackEndPlayers CurrentUserPlayers { get => _players; }

    private ModelBackEndPlayers _sampleplayers;
    public ModelBackEndPlayers SamplePlayers { get => _sampleplayers; }

    
    /// <summary>
    /// Holds either a ModelBackEndPlayer or a ModelBackEndManuel. CurrentPlayer and CurrentManuel
    /// cast it and return null when it is the other type or unset.
    /// </summary>
    private ModelBackEndAbstractPlayerManuel _project;
    public ModelBackEndAbstractPlayerManuel CurrentProject { get => _project; }
    public ModelBackEndPlayer CurrentPlayer
    {
        get
        {
            if (_project is ModelBackEndPlayer)
                return (ModelBackEndPlayer)_project;
            else
                return null;
        }
    }

    public ModelBackEndManuel CurrentManuel
    {
        get
        {
            if (_project is ModelBackEndManuel)
                return (ModelBackEndManuel)_project;
            else
                return null;
        }
    }

    public ProjectType CurrentProjectType
    {
        get
        {
            // With no project selected the type is Player, so ChangeLanguageProject,
            // UpdateCurrentProject and the CSV methods take their player branch.
            if (_project == null)
                return ProjectType.Player;
            return _project.GetProjectType(); 
        }
    }

    
    private ModelBackEndSequence _sequence;
    public ModelBackEndSequence CurrentSequence { get => _sequence; }

    private NewsList _news;
    public NewsList News { get => _news; }

    private string _login = string.Empty;
    public string UserId { get => _userId; }
    private string _projectId = string.Empty;
    public string ProjectId { get => _projectId; }
    /// <summary>
    /// Returns the current player's documentId, which CreateNewPlayer fills from its assemblyId
    /// argument. It is an empty string when the project is a manuel or none is selected.
    /// </summary>
    public string JsonId {
        get
        {
            if (CurrentPlayer == null)
                return "";
            return CurrentPlayer.documentId;
        }
    }

    

    private string _sequenceId = string.Empty;
    public string SequenceId { get => _sequenceId; }

    public string Login { get => _login; }
    private string _password = string.Empty;
    public string Password { get => _password; }

    private string _userId = string.Empty;
    /// <summary>
    /// Unlike the other callback fields, sequence callbacks are queued. Each sequence reply
    /// dequeues one from the head, so replies are matched to callbacks in arrival order, not by
    /// sequence id.
    /// </summary>
    Queue<Callback<ModelBackEndSequence>> _callbackSequence = new Queue<Callback<ModelBackEndSequence>>();
    /// <summary>
    /// Set when GetSequenceForCurrentSequenceId has already asked for a list reload during the
    /// current request. This stops a second reload and sends the next miss to the by-id fetch.
    /// </summary>
    private bool _sequenceListReloaded = false;
    

    //Is premium user
    private bool _isPremiumUser = false;
    /// <summary>
    /// Read from the loaded organisation rights; it stays false until
    /// GetOrganisationRightsForCurrentUser has parsed a reply.
    /// </summary>
    public bool IsPremiumUser 
    {
        get
        {
            if (_organisationRights == null)
                return false;
            return _organisationRights.canUseEditorFatClient;
        }    
    }

    /// <summary>
    /// Falls back to 1 until organisation rights are loaded.
    /// </summary>
    public int NbPlayerMax 
    {
        get
        {
            if (_organisationRights == null)
                return 1;
            return _organisationRights.playerMaxAllowed;
        }
    }

    

    /// <summary>
    /// Clears only the cached objects and keeps _projectId and _sequenceId. A later
    /// GetCurrentPlayer or GetCurrentSequence therefore resolves the same ids again from the list
    /// or the backend. EmptyCurrentProjectAndSequence clears the ids as well.
    /// </summary>
    public void EmptyCurrentPlayerAndSequence()
    {
        _project = null;
        _sequence = null;
    }

    public void SetLoginInfo(string login,string password)
    {
        _login = login;
        _password = password;
    }

    /// <summary>
    /// Disconnection: the session token, the user and its data are forgotten. The last user id is
    /// kept, so a login with another account is still told apart.
    /// </summary>
    public void ForgetUser()
    {
        _user = null;
        _players = null;
        _organisationRights = null;
        EmptyCurrentProjectAndSequence();
        SetLoginInfo(string.Empty, string.Empty);
        ResourcesManager.backendCommunicator.SetToken(string.Empty);
    }

    /// <summary>
    /// The credentials are stored before the check because the communicator call receives only the
    /// result callback.
    /// </summary>
    public void CheckLoginWithLoginAndPassword(string login, string password, Callback<bool> loginResultCallback)
    {
        SetLoginInfo(login, password);
        ResourcesManager.backendCommunicator.CheckLoginWithLoginAndPassword(loginResultCallback);
    }

    #region RECOVER FROM BACKEND

    //GET USER
    private Callback _callbackGeneric;
    /// <summary>
    /// _callbackGeneric is shared with SetUserLoginAndToken, GetCurrentPlayerFromBackend and
    /// UpdateCurrentPlayer. Overlapping calls to any of them overwrite each other's callback.
    /// </summary>
    public void GetUserForLoginAndPassword(Callback callback = null)
    {
        if (_callbackGeneric != null)
            Debug.LogWarning("Warning : a callback Generic is already set ... check your computing order");

        _callbackGeneric = callback;
        ResourcesManager.backendCommunicator.GetUserWithLogin(ModelBackendUserReceived);
    }

    public void SetUserLoginAndToken(string Login, string Token, Callback callback = null)
    {
        if (_callbackGeneric != null)
            Debug.LogWarning("Warning : a callback generic is already set ... check your computing order");

        _callbackGeneric = callback;

        // Login by token has no password, so a fixed placeholder text is stored in its place.
        _login = Login; _password = "NotSETTED";
        // The token is handed to the communicator before the user request is issued.
        ResourcesManager.backendCommunicator.SetToken(Token);
        ResourcesManager.backendCommunicator.GetUserWithLogin(ModelBackendUserReceived);
    }

    /// <summary>
    /// When the reply does not parse, _user becomes null, _userId keeps its old value and the
    /// callback stays pending. The next request of this kind then logs the warning.
    /// </summary>
    void ModelBackendUserReceived(string info)
    {
        _user = ModelBackEndUser.Deserialize(info);
        if (_user != null)
        {
            // A non-empty _userId is what lets GetOrganisationRightsForCurrentUser proceed and
            // lets the player and sequence lookups reload the whole list.
            _userId = _user.id.ToString();
            if (_callbackGeneric != null)
            {
                _callbackGeneric();
                _callbackGeneric = null;
            }
        }
    }

    //SET ORGANISATION

    public void SetOrganisationLoadingImageForCurrentUser(ModelBackEndAttachments imageLoading)
    {
        ResourcesManager.backendCommunicator.UpdateOrganisationLoadingImage(imageLoading, (info) =>
        {
            ModelBackEndOrganisation modelBackendOrganisation = ModelBackEndOrganisation.Deserialize(info);
        });
    }

    public void ResetOrganisationLoadingImageForCurrentUser()
    {
        ResourcesManager.backendCommunicator.ResetOrganisationLoadingImage();
    }

    //GET ORGANISATION
    public void GetOrganisationRightsForCurrentUser(Callback<ModelBackEndOrganisationRights> cb)
    {
        // Requires a user fetched earlier; otherwise it returns without calling cb.
        if (UserId == string.Empty)
        {
            Debug.LogWarning("Warning : Try to get ModelBackEndOrganisation but the user is  not set");
            return;
        }

        ResourcesManager.backendCommunicator.GetOrganisationRights((info) =>
        {
            _organisationRights = ModelBackEndOrganisationRights.Deserialize(info);
            // cb is only called on a successful parse. On failure _organisationRights becomes
            // null, so IsPremiumUser reads false and NbPlayerMax reads 1.
            if(_organisationRights != null)
            {
                _isPremiumUser = _organisationRights.canUseEditorFatClient;
                cb(_organisationRights);
            }
        });
    }

    //GET ALL PLAYER FOR CURRENT USER
    private Callback<ModelBackEndPlayers> _callbackPlayers;
    public void GetAllPlayerForCurrentUser(Callback<ModelBackEndPlayers> callback = null)
    {
        if (_callbackPlayers != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPlayers is already set ... check your computing order");

        _callbackPlayers = callback;
        ResourcesManager.backendCommunicator.GetAllPlayersForCurrentUser(ListModelBackendPlayersReceived);
    }

    /// <summary>
    /// After storing the list it fires, in this order, the pending players callback, then a pending
    /// player lookup, then a pending sequence lookup. This is how the one-time reload paths of
    /// GetPlayerForCurrentPlayerId and GetSequenceForCurrentSequenceId continue.
    /// </summary>
    void ListModelBackendPlayersReceived(string info)
    {
        _players = ModelBackEndPlayers.Deserialize(info);

        if(_callbackPlayers != null)
        {
            _callbackPlayers(_players);
            _callbackPlayers = null;
        }

        // Resumes a GetCurrentPlayer whose cache lookup missed. _playerListReloaded is now true,
        // so a second miss goes to GetPlayerbyID instead of another reload.
        if(_callbackPlayer != null && _projectId != string.Empty)
        {
            GetPlayerForCurrentPlayerId();
        }

        // Resumes a queued sequence lookup the same way; _sequenceListReloaded is true, so a
        // second miss fetches by id.
        if (_callbackSequence != null && _callbackSequence.Count > 0 && _sequenceId != string.Empty)
        {
            GetSequenceForCurrentSequenceId();
        }
    }

    public void GetAllSamplePlayer(Callback<ModelBackEndPlayers> callback = null)
    {
        ResourcesManager.backendCommunicator.GetAllSamplePlayers((info) =>
        {
            // This reply is a bare JSON array, so it is wrapped as an object before parsing:
            // "[...]" becomes "{"players":[...]}", which ModelBackEndPlayers.Deserialize reads
            // into its players list.
            info = "{\"players\":"+info+"}";
            _sampleplayers = ModelBackEndPlayers.Deserialize(info);
            callback(_sampleplayers);
        });
    }

    /// <summary>
    /// Clears the ids as well as the objects, so nothing is selected afterwards and later lookups
    /// have no id to resolve.
    /// </summary>
    public void EmptyCurrentProjectAndSequence()
    {
        _project = null;
        _sequence = null;
        _projectId = string.Empty;
        _sequenceId = string.Empty;
    }

    //UPDATE CURRENT PROJECT AND UPDATE BACKEND
    private Callback _callbackProject;
    /// <summary>
    /// Sends the language change for _projectId. The reply is routed by CurrentProjectType to the
    /// player or manuel receiver, which replaces _project.
    /// </summary>
    public void ChangeLanguageProject(string language,Callback callback= null)
    {
        if (_callbackProject != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndAbstractPlayerManuel is already set ... check your computing order");

        _callbackProject = callback;

        if (CurrentProjectType == ProjectType.Manuel)
        {
            ResourcesManager.backendCommunicator.UpdateLanguageManuel(_projectId, language, ReceiveUpdatedCurrentProjectManuel);
        }
        else
        {
            ResourcesManager.backendCommunicator.UpdateLanguagePlayer(_projectId, language, ReceiveUpdatedCurrentProjectPlayer);
        }
    }

    public void UpdateCurrentProject(Callback callback = null)
    {
        if (_callbackProject != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndAbstractPlayerManuel is already set ... check your computing order");

        _callbackProject = callback;

        if (CurrentProjectType == ProjectType.Manuel)
        {
            ResourcesManager.backendCommunicator.UpdateManuel(CurrentManuel, ReceiveUpdatedCurrentProjectManuel);
        }
        else
        {
            ResourcesManager.backendCommunicator.UpdatePlayer(CurrentPlayer, ReceiveUpdatedCurrentProjectPlayer);
        }
    }

    /// <summary>
    /// Replaces _project with the reply. The matching list entry is then swapped for it, and the
    /// old entry's ownerId is written onto the new object so it survives the replacement.
    /// </summary>
    void ReceiveUpdatedCurrentProjectPlayer(string info)
    {
        _project = ModelBackEndPlayer.Deserialize(info);
        if (_project == null)
            Debug.LogError("Warning : receive a ModelBackEndPlayer null");

        if (_players != null && _project != null)
        {
            int foundIndex = _players.players.FindIndex((p) => p.id == _project.id);
            if (foundIndex != -1)
            {
                string ownerId = _players.players[foundIndex].ownerId;
                // After this the list entry and _project are the same instance, so later edits to
                // CurrentPlayer are seen through _players too.
                _players.players[foundIndex] = CurrentPlayer;
                _players.players[foundIndex].ownerId = ownerId;
            }
        }

        if (_callbackProject != null)
            _callbackProject();
        _callbackProject = null;
    }

    /// <summary>
    /// Same merge as the player receiver, applied to the manuels list.
    /// </summary>
    void ReceiveUpdatedCurrentProjectManuel(string info)
    {
        _project = ModelBackEndManuel.Deserialize(info);
        if (_project == null)
            Debug.LogError("Warning : receive a ModelBackEndManuel null");

        if (_players != null && _project != null)
        {
            int foundIndex = _players.manuels.FindIndex((p) => p.id == _project.id);
            if (foundIndex != -1) { string ownerId = _players.manuels[foundIndex].ownerId; _players.manuels[foundIndex] = CurrentManuel; _players.manuels[foundIndex].ownerId = ownerId; }
        }

        if (_callbackProject != null)
            _callbackProject();
        _callbackProject = null;
    }

    //GET CURRENT PROJECT TYPE PLAYER
    public void SetProjectId(string projectId)
    {
        _projectId = projectId;
        if (_players != null)
        {
            _project = _players.players.Find((p) => p.id.ToString() == _projectId);
            if (_project == null)
                _project = _players.manuels.Find((p) => p.id.ToString() == _projectId);
        }
    }

    /// <summary>
    /// Searches only the players list, so given a manuel id _project becomes null while _projectId
    /// holds that id.
    /// </summary>
    public void SetPlayerId(string playerId)
    {
        _projectId = playerId;
        if (_players != null)
            _project = _players.players.Find((p) => p.id.ToString() == _projectId);
    }

    public void SetPlayerId(int playerId)
    {
        SetPlayerId(playerId.ToString());
    }

    //GET CURRENT PLAYER FROM STORE
    Callback<ModelBackEndPlayer> _callbackPlayer;
    private bool _playerListReloaded = false;
    /// <summary>
    /// Resetting the flag lets each new request reload the list at most once.
    /// </summary>
    public void GetCurrentPlayer(Callback<ModelBackEndPlayer> callback = null)
    {
        if (_callbackPlayer != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPlayer is already set ... check your computing order");

        _callbackPlayer = callback;
        _playerListReloaded = false;
        GetPlayerForCurrentPlayerId();
    }

    void GetPlayerForCurrentPlayerId()
    {
        // Fast path: the selected object already matches the id.
        if(_project != null && _project.id.ToString() == _projectId)
        {
            if(_callbackPlayer != null)
                _callbackPlayer(CurrentPlayer);
            _callbackPlayer = null;
            return;
        }

        // Second path: the id is present in the loaded list.
        if (_players != null)
        {
            if(null != _players.players.Find((p) => p.id.ToString() == _projectId) || null != _players.manuels.Find((p) => p.id.ToString() == _projectId) )
            {
                _project = _players.players.Find((p) => p.id.ToString() == _projectId);
                if(_callbackPlayer != null)
                    _callbackPlayer(CurrentPlayer);
                _callbackPlayer = null;
                return;
            }
        }

        // With a known user the whole list is reloaded. ListModelBackendPlayersReceived then calls
        // back into this method while _callbackPlayer and _projectId are still set; the list is
        // reloaded once per request, then the player is fetched by id.
        if (_userId != string.Empty && !_playerListReloaded)
        {
            _playerListReloaded = true;
            GetAllPlayerForCurrentUser();
            return;
        }

        // Last resort once the list was reloaded or no user is known: fetch this one player from
        // the backend.
        ResourcesManager.backendCommunicator.GetPlayerbyID(_projectId, ModelBackendPlayerReceived);
    }

    /// <summary>
    /// assemblyId is stored as the player's documentId, which is what JsonId later returns.
    /// </summary>
    public void CreateNewPlayer(string name, string assemblyId, ModelBackEndAttachments thumbnailPlayer = null, Callback<ModelBackEndPlayer> callback = null)
    {
        if (_callbackPlayer != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPlayer is already set ... check your computing order");

        _callbackPlayer = callback;

        ModelBackEndPlayer newPlayer = new ModelBackEndPlayer();
        newPlayer.name = name;
        newPlayer.documentId = assemblyId;

        if (thumbnailPlayer != null)
        {
            newPlayer.thumbnail = thumbnailPlayer;
        }
 
        ResourcesManager.backendCommunicator.CreatePlayer(newPlayer, NewModelBackendPlayerReceived);
    }

    /// <summary>
    /// The created player becomes the current project and gets the current UserId as ownerId; the
    /// _players list is left unchanged here.
    /// </summary>
    void NewModelBackendPlayerReceived(string info)
    {
        _project = ModelBackEndPlayer.Deserialize(info);
        _project.ownerId = UserId;
        if (_callbackPlayer != null)
            _callbackPlayer(CurrentPlayer);
        _callbackPlayer = null;
    }

    //FORCE UPDATE AND UPDATE BACKEND
    public void GetCurrentPlayerFromBackend(Callback callback = null)
    {
        if (_callbackGeneric != null)
            Debug.LogWarning("Warning : a callback generic is already set ... check your computing order");

        _callbackGeneric = callback;

        ResourcesManager.backendCommunicator.GetPlayerbyID(_projectId, ReceiveUpdatedCurrentPlayer);
    }

    public void UpdateCurrentPlayer(Callback callback = null)
    {
        if (_callbackGeneric != null)
            Debug.LogWarning("Warning : a callback generic is already set ... check your computing order");

        _callbackGeneric = callback;

        ResourcesManager.backendCommunicator.UpdatePlayer(CurrentPlayer, ReceiveUpdatedCurrentPlayer);
    }

    /// <summary>
    /// Same merge as ReceiveUpdatedCurrentProjectPlayer, except the caller's callback is taken from
    /// _callbackGeneric.
    /// </summary>
    void ReceiveUpdatedCurrentPlayer(string info)
    {
        _project = ModelBackEndPlayer.Deserialize(info);
        if (_project == null)
            Debug.LogError("Warning : receive a ModelBackEndPlayer null");

        if (_players != null)
        {
            int foundIndex = _players.players.FindIndex((p) => p.id == _project.id);
            if (foundIndex != -1) { string ownerId = _players.players[foundIndex].ownerId; _players.players[foundIndex] = CurrentPlayer; _players.players[foundIndex].ownerId= ownerId; }
        }

        if (_callbackGeneric != null)
            _callbackGeneric();
        _callbackGeneric = null;
    }

    /// <summary>
    /// One-way call with no callback; local state is not touched.
    /// </summary>
    public void SetCurrentPlayerUpdated()
    {
        ResourcesManager.backendCommunicator.SetPlayerUpdated(_projectId);
    }

    /// <summary>
    /// Reply to the by-id fetch. It becomes the current project but is not merged into _players.
    /// </summary>
    void ModelBackendPlayerReceived(string info)
    {
        _project = ModelBackEndPlayer.Deserialize(info);
        if (_callbackPlayer != null)
            _callbackPlayer(CurrentPlayer);
        _callbackPlayer = null;
    }

    /// <summary>
    /// The local entry is removed at once, without waiting for the backend; callback is passed
    /// straight to the communicator.
    /// </summary>
    public void DeletePlayer(string playerId, Callback callback)
    {
        ResourcesManager.backendCommunicator.DeletePlayer(playerId, callback);
        int i = _players.players.FindIndex((p) => p.id.ToString() == playerId);
        if(i != -1)
        {
            _players.players.RemoveAt(i);
        }
    }

    /// <summary>
    /// The source player is selected as the current project before the copy is requested. The copy
    /// itself does not become current.
    /// </summary>
    public void CopyPlayer(string playerId, Callback<ModelBackEndPlayer> callback, string suffix = "")
    {
        SetPlayerId(playerId);
        if (_callbackPlayer != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPlayer is already set ... check your computing order");

        _callbackPlayer = callback;

        ResourcesManager.backendCommunicator.DuplicatePlayer(playerId, ReceivedDuplicateModelBackEndPlayer,suffix);
    }

    /// <summary>
    /// The duplicate is appended to the cached list, while the current project stays the source
    /// player.
    /// </summary>
    void ReceivedDuplicateModelBackEndPlayer(string duplicatePlayer)
    {
        ModelBackEndPlayer newModelBackendPlayer = ModelBackEndPlayer.Deserialize(duplicatePlayer);
        if (newModelBackendPlayer != null)
        {
            if(_players != null)
                _players.players.Add(newModelBackendPlayer);
            // Copies whose name contains "|AnnotFix" go through a new LanguageTextXmlFixer
            // component before the caller hears back. The callback is moved to a local and the
            // field cleared first, so the field is free while the fix runs.
            if (newModelBackendPlayer.name.Contains("|AnnotFix"))
            {
                Callback<ModelBackEndPlayer> callbackEndFix = null;
                if (_callbackPlayer != null)
                    callbackEndFix = _callbackPlayer;
                _callbackPlayer = null;

                gameObject.AddComponent<LanguageTextXmlFixer>().CheckPlayer(newModelBackendPlayer, () =>
                {
                    Debug.Log("End Fix LanguageText annotation & media player");
                    if (callbackEndFix != null)
                        callbackEndFix(newModelBackendPlayer);
                });
            }
            else
            {
                if (_callbackPlayer != null)
                    _callbackPlayer(newModelBackendPlayer);
                _callbackPlayer = null;
            }
        }
    }

    //MANUEL PART
    Callback<ModelBackEndManuel> _callbackManuel;
    /// <summary>
    /// The caller's callback fires only after two round-trips: the create, then the update sent
    /// from NewModelBackendManuelReceived.
    /// </summary>
    public void CreateNewManuel(string name, Callback<ModelBackEndManuel> callback)
    {
        if (_callbackManuel != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndManuel is already set ... check your computing order");

        _callbackManuel = callback;

        ModelBackEndManuel newManuel = new ModelBackEndManuel();
        newManuel.name = name;

        ResourcesManager.backendCommunicator.CreateManuel(newManuel, NewModelBackendManuelReceived);
    }

    /// <summary>
    /// The new manuel is added to the list and made current with the user as owner. It is then sent
    /// straight back as an update, whose reply reaches ReceiveUpdatedCurrentManuel.
    /// </summary>
    void NewModelBackendManuelReceived(string info)
    {
        _project = ModelBackEndManuel.Deserialize(info);
        if (_project != null)
            _players.manuels.Add((ModelBackEndManuel)_project);
        _project.ownerId = UserId;
        ResourcesManager.backendCommunicator.UpdateManuel(CurrentManuel, ReceiveUpdatedCurrentManuel);

    }

    public void UpdateCurrentManuel(Callback<ModelBackEndManuel> callback)
    {
        if (_callbackManuel != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndManuel is already set ... check your computing order");

        _callbackManuel = callback;

        ResourcesManager.backendCommunicator.UpdateManuel(CurrentManuel, ReceiveUpdatedCurrentManuel);
    }

    /// <summary>
    /// Merges the reply into the manuels list the same way the player receivers do, keeping the
    /// list entry's ownerId.
    /// </summary>
    void ReceiveUpdatedCurrentManuel(string info)
    {
        _project = ModelBackEndManuel.Deserialize(info);
        if (_project == null)
            Debug.LogError("Warning : receive a ModelBackEndManuel null");

        if (_players != null)
        {
            int foundIndex = _players.manuels.FindIndex((p) => p.id == _project.id);
            if (foundIndex != -1) { string ownerId = _players.manuels[foundIndex].ownerId; _players.manuels[foundIndex] = CurrentManuel; _players.manuels[foundIndex].ownerId = ownerId; }
        }

        if (_callbackManuel != null)
        {
            // The field is cleared before the callback runs, so a callback that starts another
            // manuel request keeps its new callback.
            Callback<ModelBackEndManuel> currentCallback = _callbackManuel;
            _callbackManuel = null;
            currentCallback(CurrentManuel);
        }
            
    }

    /// <summary>
    /// Searches only the manuels list; a player id leaves _project null.
    /// </summary>
    public void SetManuelId(string manuelId)
    {
        _projectId = manuelId;
        if (_players != null)
            _project = _players.manuels.Find((p) => p.id.ToString() == _projectId);
    }

    public void SetManuelId(int manuelId)
    {
        SetManuelId(manuelId.ToString());
    }

    /// <summary>
    /// As in DeletePlayer, the local entry is removed without waiting for the backend.
    /// </summary>
    public void DeleteManuel(string manuelId, Callback callback)
    {
        ResourcesManager.backendCommunicator.DeleteManuel(manuelId, callback);
        int i = _players.manuels.FindIndex((p) => p.id.ToString() == manuelId);
        if (i != -1)
        {
            _players.manuels.RemoveAt(i);
        }
    }

    public void CopyManuel(string manuelId, Callback<ModelBackEndManuel> callback, string suffix = "")
    {
        SetManuelId(manuelId);
        if (_callbackManuel != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndManuel is already set ... check your computing order");

        _callbackManuel = callback;

        ResourcesManager.backendCommunicator.DuplicateManuel(manuelId, ReceivedDuplicateModelBackEndManuel, suffix);
    }

    /// <summary>
    /// Unlike the player copy, there is no fix step: the duplicate is appended and the callback
    /// fires directly.
    /// </summary>
    void ReceivedDuplicateModelBackEndManuel(string duplicateManuel)
    {
        ModelBackEndManuel newModelBackendManuel = ModelBackEndManuel.Deserialize(duplicateManuel);
        if (newModelBackendManuel != null)
        {
            if (_players != null)
                _players.manuels.Add(newModelBackendManuel);

            if (_callbackManuel != null)
                _callbackManuel(newModelBackendManuel);
            _callbackManuel = null;
        }
    }

    /// <summary>
    /// Expects the current project to be a manuel. The local container is removed first, then the
    /// delete is sent with no callback.
    /// </summary>
    public void DeleteSequenceInCurrentManuel(string sequenceId)
    {
        ModelBackEndManuelSequenceContainer sequenceContainer = CurrentManuel.sequencesContainer.Find(sequ => sequ.id.ToString() == sequenceId);
        if (sequenceContainer != null)
            CurrentManuel.sequencesContainer.Remove(sequenceContainer);
        ResourcesManager.backendCommunicator.DeleteSequenceManuel(_projectId, sequenceId);
    }

    //PUBLICATION PART
    Callback _callbackPublication;
    /// <summary>
    /// The publication methods share _callbackPublication and all reply to
    /// CurrentModelBackEndPublicationReceived, which stores the result on the current project.
    /// </summary>
    public void GetCurrentProjectPublication(Callback callback = null)
    {
        if (_callbackPublication != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPublication is already set ... check your computing order");
        _callbackPublication = callback;

        ResourcesManager.backendCommunicator.GetPublicationForProjectId(_projectId, CurrentModelBackEndPublicationReceived);
    }

    public void PublicateCurrentProject(Callback callback = null)
    {
        if (_callbackPublication != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPublication is already set ... check your computing order");
        _callbackPublication = callback;

        ResourcesManager.backendCommunicator.PublicateProjectForProjectId(ProjectId, CurrentModelBackEndPublicationReceived);
    }

    public void UpdatePublicationCodeForCurrentProject(Callback callback = null)
    {
        if (_callbackPublication != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPublication is already set ... check your computing order");
        _callbackPublication = callback;

        ResourcesManager.backendCommunicator.ChangePublicationIdForProjectId(ProjectId, CurrentModelBackEndPublicationReceived);
    }

    /// <summary>
    /// timeout above zero sets expires with the delay as a decimal string, so 30 becomes "30"; zero
    /// or below clears both. The default password value works as a marker: passing it, or leaving
    /// it out, clears pwd, while any other value sets access to private with that pwd.
    /// </summary>
    public void UpdatePublicationWithParametersForCurrentProject(string password = "W4NfE9yCvh", int timeout = -1, Callback callback = null)
    {
        if (_callbackPublication != null)
            Debug.LogWarning("Warning : a callback for ModelBackEndPublication is already set ... check your computing order");
        _callbackPublication = callback;

        ModelBackEndPublicationConfig publicationConfig = new ModelBackEndPublicationConfig();

        //if there is a timeout
        if (timeout > 0)
        {
            publicationConfig.expires = true;
            publicationConfig.delay = timeout.ToString();
        }
        else // else we need to remove it
        {
            publicationConfig.delay = "";
            publicationConfig.expires = false;
        }

        //if there is a password
        if (password != "W4NfE9yCvh")
        {
            publicationConfig.access = "private";
            publicationConfig.pwd = password;
        }
        else // else we need to remove password
        {
            publicationConfig.pwd = "";
        }

        ResourcesManager.backendCommunicator.UpdatePublicationConfigPlayerForProjectId(ProjectId, publicationConfig, CurrentModelBackEndPublicationReceived);
    }

    /// <summary>
    /// On a parsed reply, the current project is marked published and given the publication;
    /// _project must be set. If parsing fails, the callback stays pending.
    /// </summary>
    void CurrentModelBackEndPublicationReceived(string publication)
    {
        ModelBackEndPublication backendPub = ModelBackEndGeneric<ModelBackEndPublication>.Deserialize(publication);
        if(backendPub != null)
        {
            _project.published = true;
            _project.publication = backendPub;

            if (_callbackPublication != null)
            {
                _callbackPublication();
                _callbackPublication = null;
            }
        }
    }

    /// <summary>
    /// Local state changes at once, before the backend request completes, and no callback is
    /// offered.
    /// </summary>
    public void UnPublicateCurrentProject()
    {
        _project.published = false;
        _project.publication = null;

        ResourcesManager.backendCommunicator.RemovePublicationForPlayerId(ProjectId);
    }

    /// <summary>
    /// Needs _project.publication from an earlier publication reply. The URL is
    /// EditorConfigConst.M3PURLPUBLICATION followed by the pubCode.
    /// </summary>
    public void SendPublicationMailForCurrentProject(string recipients, string language)
    {
        ModelBackEndMail mail = new ModelBackEndMail();
        mail.language = language;
        mail.pubCode = _project.publication.pubCode;
        mail.pubUrl = EditorConfigConst.M3PURLPUBLICATION + _project.publication.pubCode;
        mail.recipients = recipients;
        ResourcesManager.backendCommunicator.SendPublicationMail(mail);
    }

    //SEQUENCE part
    public void AddSequenceToCurrentManuel(string idSequence, Callback<ModelBackEndManuel> callback)
    {
        if (_callbackManuel != null)
            Debug.LogWarning("Warning : a callback ModelBackEndManuel is already set ... check your computing order");

        _callbackManuel = callback;

        ResourcesManager.backendCommunicator.CreateSequenceContainer(_projectId, idSequence, ReceiveNewSequenceContainer);
    }

    void ReceiveNewSequenceContainer(string info)
    {
        ModelBackEndManuelSequenceContainer result = ModelBackEndManuelSequenceContainer.Deserialize(info);
        if(result != null)
        {
            if (CurrentManuel.sequencesContainer == null)
                CurrentManuel.sequencesContainer = new List<ModelBackEndManuelSequenceContainer>();
            CurrentManuel.sequencesContainer.Add(result);
            // order_id is the new container's index: if the list holds 3 containers after the add,
            // it gets 2.
            CurrentManuel.sequencesContainer[CurrentManuel.sequencesContainer.Count - 1].order_id = (CurrentManuel.sequencesContainer.Count - 1);
            ResourcesManager.backendCommunicator.UpdateManuel(CurrentManuel, ReceiveUpdatedCurrentManuel);
        }
    }


    //GET CURRENT SEQUENCE FROM STORE
    public void SetSequenceId(string sequenceId)
    {
        // An empty id clears the sequence. Otherwise the sequence is looked up in
        // CurrentPlayer.sequences, so the current project has to be a player.
        _sequenceId = sequenceId;
        if(string.IsNullOrEmpty(_sequenceId))
        {
            _sequence = null;
            return;
        }
        // Without a project, _sequence keeps its old object while the id changes.
        // GetSequenceForCurrentSequenceId compares ids, so that object is not returned for the new
        // id.
        if (_project != null)
            _sequence = CurrentPlayer.sequences.Find((s) => s.id.ToString() == _sequenceId);
    }

    public void SetSequenceId(int sequenceId)
    {
        SetSequenceId(sequenceId.ToString());
    }

    public void GetSequenceForSequenceId(string sequenceId, Callback<ModelBackEndSequence> callback = null)
    {
        SetSequenceId(sequenceId);
        GetCurrentSequence(callback);
    }

    /// <summary>
    /// A null callback is not queued, so the reply to this request dequeues whatever callback is at
    /// the head, if there is one.
    /// </summary>
    public void GetCurrentSequence(Callback<ModelBackEndSequence> callback = null)
    {
        if (callback != null)
            _callbackSequence.Enqueue(callback);
        _sequenceListReloaded = false;
        GetSequenceForCurrentSequenceId();
    }

    void GetSequenceForCurrentSequenceId()
    {
        // Fast path: the cached sequence already has this id. If no callback is queued, nothing
        // else happens.
        if (_sequence != null && _sequence.id.ToString() == _sequenceId)
        {
            if (_callbackSequence != null && _callbackSequence.Count > 0)
            {
                _callbackSequence.Dequeue().Invoke(_sequence);
            }

            return;
        }

        // Second path: the sequence is in the current player's list.
        if (_project != null && CurrentPlayer.sequences.Exists((s) => s.id.ToString() == _sequenceId))
        {
            _sequence = CurrentPlayer.sequences.Find((s) => s.id.ToString() == _sequenceId);
            if (_callbackSequence != null && _callbackSequence.Count > 0)
            {
                _callbackSequence.Dequeue().Invoke(_sequence);
            }
            return;
        }

        // After the reload, ListModelBackendPlayersReceived calls this method again, because the
        // queue still holds the callback and _sequenceId is still set; the list is reloaded once
        // per request, then the sequence is fetched by id.
        if (_userId != string.Empty && !_sequenceListReloaded)
        {
            _sequenceListReloaded = true;
            GetAllPlayerForCurrentUser();
            return;
        }

        // The flag is reset here so the next request starts with its one reload available again.
        _sequenceListReloaded = false;
        ResourcesManager.backendCommunicator.GetSequence(_projectId, _sequenceId, CurrentModelBackendSequenceReceived);
    }

    //FORCE UPDATE AND UPDATE BACKEND
    public void UpdateCurrentSequence(Callback<ModelBackEndSequence> callback = null)
    {
        if (_sequence != null)
        {
            if (callback != null)
                _callbackSequence.Enqueue(callback);
            ResourcesManager.backendCommunicator.UpdateSequence(_projectId, _sequenceId, _sequence, CurrentModelBackendSequenceReceived);
        }
    }

    /// <summary>
    /// The reply is written into both the list entry and CurrentPlayer, which may be separate
    /// objects. SetSequenceId then resolves _sequence from CurrentPlayer.sequences. On a failed
    /// parse _sequence becomes null and no callback is dequeued.
    /// </summary>
    void CurrentModelBackendSequenceReceived(string sequence)
    {
        _sequence = ModelBackEndSequence.Deserialize(sequence);
        if (_sequence != null)
        {
            if (_players != null && _project != null)
            {
                int foundPlayerIndex = _players.players.FindIndex((p) => p.id == _project.id);
                int foundSequenceIndex = CurrentPlayer.sequences.FindIndex((p) => p.id == _sequence.id);

                if (foundPlayerIndex != -1 && foundSequenceIndex != -1)
                {
                    _players.players[foundPlayerIndex].sequences[foundSequenceIndex] = _sequence;
                    CurrentPlayer.sequences[foundSequenceIndex] = _sequence;
                }
            }
            SetSequenceId(_sequence.id);
            if (_callbackSequence != null && _callbackSequence.Count > 0)
            {
                _callbackSequence.Dequeue().Invoke(_sequence);
            }
        }
    }

    //CREATE SEQUENCE
    public void CreateSequenceForCurrentPlayer(string name, string description, Callback<ModelBackEndSequence> callback = null)
    {
        if (callback != null)
            _callbackSequence.Enqueue(callback);
        ModelBackEndSequence newSequence = new ModelBackEndSequence();
        newSequence.name = name;
        newSequence.description = description;
        ResourcesManager.backendCommunicator.CreateSequence(_projectId, newSequence, AddModelBackEndSequenceReceived);
    }

    /// <summary>
    /// Appends the new sequence to the current player and selects it. A callback is dequeued even
    /// when parsing failed, and then receives null.
    /// </summary>
    void AddModelBackEndSequenceReceived(string sequence)
    {
        _sequence = ModelBackEndSequence.Deserialize(sequence);
        if (_sequence != null)
        {
            CurrentPlayer.sequences.Add(_sequence);
            SetSequenceId(_sequence.id);
        }
        if (_callbackSequence != null && _callbackSequence.Count > 0)
        {
            _callbackSequence.Dequeue().Invoke(_sequence);
        }
    }

    //UPDATE SEQUENCE
    public void UpdateSequence(string playerId, ModelBackEndSequence sequenceToSend, Callback<ModelBackEndSequence> callback = null)
    {
        if(_sequence != null)
        {
            if (callback != null)
                _callbackSequence.Enqueue(callback);
            ResourcesManager.backendCommunicator.UpdateSequence(playerId, sequenceToSend.id.ToString(), sequenceToSend, ModelBackendSequenceReceived);
        }
    }

    public void DeleteSequence(string sequenceId, string playerId = "")
    {
        // An empty playerId means the current project. The local removal below always uses
        // CurrentPlayer, whatever playerId was given.
        playerId = playerId == "" ? _projectId : playerId;
        ResourcesManager.backendCommunicator.DeleteSequence(playerId, sequenceId);
        ModelBackEndSequence sequence = CurrentPlayer.sequences.Find(sequ => sequ.id.ToString() == sequenceId);
        if (sequence != null)
            CurrentPlayer.sequences.Remove(sequence);
    }

    public void DuplicateCurrentSequence(Callback<ModelBackEndSequence> callback = null, string suffix = "")
    {
        if (callback != null)
            _callbackSequence.Enqueue(callback);
        ResourcesManager.backendCommunicator.DuplicateSequence(_projectId, _sequenceId, ModelBackendSequenceDuplicatedReceived, suffix);
    }

    public void DuplicateSequence(string sequenceId, Callback<ModelBackEndSequence> callback = null, string suffix = "")
    {
        if (callback != null)
            _callbackSequence.Enqueue(callback);
        ResourcesManager.backendCommunicator.DuplicateSequence(_projectId, sequenceId, ModelBackendSequenceDuplicatedReceived, suffix);
    }

    /// <summary>
    /// The duplicate replaces a same-id entry in the current player's list or is appended; the
    /// current sequence does not change.
    /// </summary>
    void ModelBackendSequenceDuplicatedReceived(string info)
    {
        ModelBackEndSequence sequence = ModelBackEndSequence.Deserialize(info);
        if (CurrentPlayer != null)
        {
            int index = CurrentPlayer.sequences.FindIndex((seq) => seq.id == sequence.id);
            if (index != -1)
            {
                CurrentPlayer.sequences[index] = sequence;
            }
            else
                CurrentPlayer.sequences.Add(sequence);
        }

        // As with player copies, names containing "|AnnotFix" go through a LanguageTextXmlFixer
        // before the dequeued callback runs.
        if (sequence.name.Contains("|AnnotFix"))
        {
            Callback<ModelBackEndSequence> callbackEndFix = null;
            if (_callbackSequence != null && _callbackSequence.Count > 0)
            {
                callbackEndFix = _callbackSequence.Dequeue();
            }

            gameObject.AddComponent<LanguageTextXmlFixer>().CheckSequence(sequence, () =>
            {
                Debug.Log("End check sequence");
                if (callbackEndFix != null)
                    callbackEndFix(sequence);
            });
        }
        else
        {
            if (_callbackSequence != null && _callbackSequence.Count > 0)
            {
                _callbackSequence.Dequeue().Invoke(sequence);
            }
        }
    }

    /// <summary>
    /// Here the callback is dequeued and run before the current player's list is updated with the
    /// reply.
    /// </summary>
    void ModelBackendSequenceReceived(string info)
    {
        ModelBackEndSequence sequence = ModelBackEndSequence.Deserialize(info);

        if (_callbackSequence != null && _callbackSequence.Count > 0)
        {
            _callbackSequence.Dequeue().Invoke(sequence);
        }

        if (CurrentPlayer != null)
        {
            int index = CurrentPlayer.sequences.FindIndex((seq) => seq.id == sequence.id);
            if (index != -1)
            {
                CurrentPlayer.sequences[index] = sequence;
            }
            else
                CurrentPlayer.sequences.Add(sequence);
        }
    }

    //ANNOTATION PART
    public void CreateEmptyAnnotationForCurrentPlayer(string stepId, Callback<ModelBackEndAnnotation> callback)
    {
        // The annotation is created with the literal text "Empty". callback runs only on a parsed
        // reply; otherwise an error is logged.
        ResourcesManager.backendCommunicator.CreateAnnotation(_projectId, stepId, "Empty", (result) =>
        {
            ModelBackEndAnnotation annotation = ModelBackEndAnnotation.Deserialize(result);
            if (annotation != null)
                callback(annotation);
            else
                Debug.LogError("Warning : receive a ModelBackEndAnnotation null");
        });
    }

    public void DeleteAnnotation(string stepId,string annotationId)
    {
        ResourcesManager.backendCommunicator.DeleteAnnotation(stepId, annotationId);
    }

    //FORCE UPDATE ALL
    private Callback _callbackUpdateAll;
    /// <summary>
    /// Clears the cached list, project and sequence but keeps their ids. It then chains list
    /// reload, project resolve and sequence resolve, and calls back once the chain ends.
    /// </summary>
    public void ForceCleanUpdateAll(Callback callback)
    {
        if (_callbackUpdateAll != null)
            Debug.LogWarning("Warning : a callback for Force Clean Update All is already set ... check your computing order");

        _callbackUpdateAll = callback;

        _players = null;
        _project = null;
        _sequence = null;

        GetAllPlayerForCurrentUser(ReceivedPlayersToUpdateAll);
    }

    void ReceivedPlayersToUpdateAll(ModelBackEndPlayers players)
    {
        if (string.IsNullOrEmpty(_projectId))
        {
            if (_callbackUpdateAll != null)
            {
                _callbackUpdateAll();
                _callbackUpdateAll = null;
            }
        }
        else
        {
            // Resolves the kept id against the freshly loaded list.
            SetProjectId(_projectId);
            if (CurrentProject != null)
            {
                if (CurrentProjectType == ProjectType.Player)
                    GetCurrentPlayer(ReceivedPlayerToUpdateAll);
                else
                {
                    if (_callbackUpdateAll != null)
                    {
                        _callbackUpdateAll();
                        _callbackUpdateAll = null;
                    }
                }
            }
        }
    }

    void ReceivedPlayerToUpdateAll(ModelBackEndPlayer player)
    {
        if (string.IsNullOrEmpty(_sequenceId))
        {
            if (_callbackUpdateAll != null)
            {
                _callbackUpdateAll();
                _callbackUpdateAll = null;
            }
        }
        else
        {
            // _sequence is null after the clear, so GetCurrentSequence resolves it from
            // CurrentPlayer.sequences, falling back to a reload or a by-id fetch.
            GetCurrentSequence(ReceivedSequenceToUpdateAll);
        }
    }

    void ReceivedSequenceToUpdateAll(ModelBackEndSequence sequence)
    {
        if (_callbackUpdateAll != null)
        {
            _callbackUpdateAll();
            _callbackUpdateAll = null;
        }
    }

    //Default State Part
    public void GetDefaultStateForCurrentPlayer(Callback<string> callback = null)
    {
        // Pass-through: the raw reply string goes to the callback with no caching.
        ResourcesManager.backendCommunicator.GetDefaultState(_projectId, callback);
    }

    public void UpdateDefaultStateForCurrentPlayer(string defaultState, Callback<string> callback = null)
    {
        ResourcesManager.backendCommunicator.UpdatePlayerDefaultState(_projectId, defaultState, callback);
    }

    //CURRENT XML PART
    public void GetXMLSequencesListForCurrentPlayer(Callback<string> callback = null)
    {
        // XML list methods are pass-throughs keyed by the current ids; the raw XML string reaches
        // the callback.
        ResourcesManager.backendCommunicator.GetXMLSequenceListForPlayerId(_projectId, callback);
    }

    public void GetXMLStepsListForCurrentPlayerAndSequence(Callback<string> callback = null)
    {
        ResourcesManager.backendCommunicator.GetXMLStepList(_projectId, _sequenceId, callback);
    }

    public void GetXMLStepsListForSequenceId(string sequenceId, Callback<string> callback = null)
    {
        ResourcesManager.backendCommunicator.GetXMLStepList(_projectId, sequenceId, callback);
    }

    public void GetXMLSequencesListForCurrentManual(Callback<string> callback = null)
    {
        ResourcesManager.backendCommunicator.GetXmlSequenceListForManuelId(_projectId, callback);
    }

    //Media API
    public void CreateMedia(string pathMedia, Callback<ModelBackEndAttachments> mediaCallback)
    {
        // The two CreateMedia overloads upload from a path or from bytes, and both parse the reply
        // into ModelBackEndAttachments.
        ResourcesManager.backendCommunicator.CreateMedia(pathMedia, (info) =>
        {
            mediaCallback(ModelBackEndAttachments.Deserialize(info));
        });
    }

    public void CreateMedia(string fileName, byte[] file, Callback<ModelBackEndAttachments> mediaCallback)
    {
        ResourcesManager.backendCommunicator.CreateMedia(fileName, file, (info) =>
        {
            mediaCallback(ModelBackEndAttachments.Deserialize(info));
        });
    }

    public void DeleteMedia(string mediaStorageId)
    {
        ResourcesManager.backendCommunicator.DeleteMedia(mediaStorageId);
    }

    //API MEDIA
    public void GetTexture2DFromAttachementId(string storageIdMedia, Callback<Texture2D> textureCallback)
    {
        ResourcesManager.backendCommunicator.GetMediaTexture2DById(storageIdMedia, textureCallback);
    }

    public void GetNews(Callback<NewsList> cb)
    {
        // News is fetched once and cached for the life of this instance; later calls return the
        // cached copy without a request.
        if(_news == null)
        {
            ResourcesManager.backendCommunicator.GetNews((news) =>
            {
                _news = JsonUtility.FromJson<NewsList>(news);
                cb(_news);
            });
        } else
        {
            cb(_news);
        }
    }

    //CSV
    public void GetCSVForCurrentProject(Callback<string> callbackCsv)
    {
        // Plain pass-through of the project's text file, chosen by project type.
        if (CurrentProjectType == ProjectType.Player)
        {
            ResourcesManager.backendCommunicator.GetTextFileForPlayer(_projectId, (csv) =>
            {
                callbackCsv(csv);
            });
        }
        else
        {
            ResourcesManager.backendCommunicator.GetTextFileForManuel(_projectId, (csv) =>
            {
                callbackCsv(csv);
            });
        }
    }

    /// <summary>
    /// After the upload, a player is refreshed on its own through GetCurrentPlayerFromBackend. A
    /// manuel triggers ForceCleanUpdateAll, which reloads the list, project and sequence.
    /// </summary>
    public void UpdateCSVForCurrentProject(byte[] csv, Callback callbackProjectUpdated)
    {
        if (CurrentProjectType == ProjectType.Player)
        {
            ResourcesManager.backendCommunicator.UpdateLangFileLanguageTextForPlayer(_projectId, csv, (res) =>
            {
                GetCurrentPlayerFromBackend(() =>
                {
                    callbackProjectUpdated();
                });
            });
        }
        else
        {
            ResourcesManager.backendCommunicator.UpdateLangFileLanguageTextForManuel(_projectId, csv, (res) =>
            {
                ForceCleanUpdateAll(() =>
                {
                    callbackProjectUpdated();
                });
            });
        }
    }

    #endregion
}
