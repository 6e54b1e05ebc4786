/*
 * Drives the global screen of the program: login, the lists of players and manuals, their sequence
 * pages, publication and download links. It reacts to view calls by forwarding them to singleton
 * managers. Nearly all state lives in GlobalModelManager.Instance. Methods first select a current
 * player, manual or sequence with SetPlayerId, SetManuelId or SetSequenceId, then read
 * CurrentProject, CurrentSequence and similar, so that selection must come before any call that
 * reads them. Backend work is asynchronous, so each flow is a chain of callbacks, for example
 * login, then user, then organisation rights, then the players page. ViewGlobal.Instance renders
 * pages and popups, and PlayerPrefs holds saved credentials, the stay-connected choice and the
 * news dismissal date.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ZXing.QrCode.Internal;
using System.IO;
using Newtonsoft.Json;


/// <summary>
/// Most methods here hand work to GlobalModelManager and re-render through ViewGlobal once the
/// matching callback arrives.
/// </summary>
public class ControlerGlobal : AbstractControler
{
    /// <summary>
    /// Each value except IOS maps to an AppVersionControl entry; each Portable value reuses the
    /// installer link of its pair and changes the file ending, see OpenDownloadLinkForVersion.
    /// </summary>
    public enum DownloadVersion { PCInstaller, VRInstaller, PCPortable, VRPortable, Android, IOS, PCEditorInstaller, PCEditorPortable, PCExternalViewInstaller, PCExternalViewerPortable};

    /// <summary>
    /// Name typed for a new player, kept between CreateNewPlayer and the asynchronous OnReceiveId,
    /// where it is used only when the converter returns no usable file name.
    /// </summary>
    private string _nameNewPlayer = "";

    /// <summary>
    /// Cached on first access by searching the scene for a GameObject with the exact name
    /// "ControlerGlobal" that carries this component.
    /// </summary>
    private static ControlerGlobal instance;
    public static ControlerGlobal Instance
    {
        get
        {
            if (instance == null) { instance = GameObject.Find("ControlerGlobal").GetComponent<ControlerGlobal>(); }
            return instance;
        }
    }
    /// <summary>
    /// Supplies no model to the base class; this controller reads and writes through
    /// GlobalModelManager.Instance instead.
    /// </summary>
    protected override AbstractModel AbstractModel
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Id of the player chosen for copying. It is set before the rights check or confirmation popup
    /// and read later by OnValidateDuplicatePlayer, so a second request made before confirmation
    /// replaces it.
    /// </summary>
    private string _playerToDuplicate = "";

    /// <summary>
    /// User id from before the latest TryLogin. OnReceivePlayers compares it with the new id to
    /// decide whether the local project list must be force-refreshed, then clears it, so the forced
    /// refresh happens once per account switch.
    /// </summary>
    private string _previousUserId = "";

    #region Initializer

    /// <summary>
    /// True only on a first load; it allows one automatic news popup, and CheckFreshNewsToDisplay
    /// sets it back to false after showing it.
    /// </summary>
    private bool _launchNews = false;

    /// <summary>
    /// Reading both singletons forces their creation before any page opens. Without internet the
    /// only outcome is an error popup whose callback exits. With internet, a first load fetches
    /// global server information and continues in GlobalInformationsReceived. A later load
    /// refreshes the local project list, then all backend data, then restores the page from the
    /// kept selection.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Init local project list
        var initial = LocalProjectsManager.Instance;


        // Init Global Canvas
        var initialv = ViewGlobal.Instance; // force Init

        if (!ResourcesManager.Instance.IsInternetConnected())
        {
            AbstractView.AbstractInstance.ShowErrorMessage("INTERNALM3PSYSAZA_NoInternetTitle", () => ExitApplication());
        }
        else
        {
            //Re-start
            if (My3DplayerManager.Instance.FirstLoadDone == false)
            {
                // Marked before the request is made, so any later load of this scene takes the
                // reload branch instead.
                _launchNews = true;
                My3DplayerManager.Instance.SetFirstLoadDone();
                RetrieveGlobalInformations();
            }
            else
            {
                Debug.Log("UpdateLocalProjectList");
                UpdateLocalProjectList(ReloadAllBackEndDataThenStart, true);
            }
        }
    }

    /// <summary>
    /// Runs after the base class has handled the global information. The version check starts and
    /// both language managers are initialised before the loading screen and the login page use
    /// their text keys.
    /// </summary>
    protected override void GlobalInformationsReceived(ModelExternDial globalInfo)
    {
        base.GlobalInformationsReceived(globalInfo);

        LoadAndCheckVersionNumberWithServer();

        InternalLangManager.Instance.Init();
        LangManager.Instance.Init();

        ViewGlobal.Instance.ShowLoadingScreen("INTERNALM3PSYSAZA_INIT");

        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.Login);
    }

    /// <summary>
    /// Reload path: a full clean update of all backend data, then StartWithCurrentParameters
    /// chooses the page from what GlobalModelManager still has selected.
    /// </summary>
    void ReloadAllBackEndDataThenStart()
    {
        GlobalModelManager.Instance.ForceCleanUpdateAll(StartWithCurrentParameters);
    }

    /// <summary>
    /// Chooses the start page from the kept selection. With players loaded and a project id, it
    /// opens the publication page (a one-time flag, reset here), the sequence page when the current
    /// user owns the project, or otherwise the players page. With no players loaded, it requests
    /// players and samples and lets OnReceivePlayers finish. For example, a project owned by
    /// another user falls back to the players page.
    /// </summary>
    void StartWithCurrentParameters()
    {
        //Open Connected Page directly if User and Id founded and not sequencePage            
        if (GlobalModelManager.Instance.CurrentUserPlayers != null)
        {
            if (GlobalModelManager.Instance.ProjectId != string.Empty)
            {
                if (My3DplayerManager.Instance.OpenPublicationPage)
                {
                    // The sequence page and the publication page are opened for the same id, and
                    // the publication page is opened last.
                    OpenSequencesPageForPlayerId(GlobalModelManager.Instance.ProjectId);
                    OpenPublicationPageForPlayerId(GlobalModelManager.Instance.ProjectId);
                    ViewGlobal.Instance.HideLoadingScreen();

                    My3DplayerManager.Instance.OpenPublicationPage = false;
                }
                else
                {
                    // Ownership compares ownerId, a string, with the user id turned into text by
                    // ToString; both objects are null-checked before the comparison.
                    if (GlobalModelManager.Instance.CurrentProject != null
                        && GlobalModelManager.Instance.CurrentUser != null
                        && GlobalModelManager.Instance.CurrentProject.ownerId == GlobalModelManager.Instance.CurrentUser.id.ToString())
                    {
                        OpenSequencesPageForCurrentProject();
                        ViewGlobal.Instance.HideLoadingScreen();
                    }
                    else
                    {
                        // OpenPlayersPageForCurrentUser hides the loading screen itself, so this
                        // branch needs no separate HideLoadingScreen.
                        OpenPlayersPageForCurrentUser();
                    }
                }
            }
            else
            {
                OpenPlayersPageForCurrentUser();
            }
        }
        else
        {
            // Players arrive asynchronously; OnReceivePlayers renders them and hides the loading
            // screen once the local list update ends.
            GlobalModelManager.Instance.GetAllPlayerForCurrentUser(OnReceivePlayers);
            GlobalModelManager.Instance.GetAllSamplePlayer(OnReceiveSamplePlayers);
        }

        // Runs straight after the branch, before any asynchronous result, so it uses whatever user
        // is already loaded.
        ViewGlobal.Instance.SetNameProfileHeader();
    }

    private void DestroyController()
    {
        Destroy(gameObject);
    }

    protected override void InitEvents()
    {
        base.InitEvents();
    }

    protected override void DestroyEvents()
    {
        base.DestroyEvents();
    }

    #endregion

    #region Menu Login

    /// <summary>
    /// With internationalVersion, a mailto link with a fixed recipient, a fixed subject and an
    /// empty body opens in the mail client; otherwise a password recovery web page opens in the
    /// browser.
    /// </summary>
    public void OpenForgetPasswordUrl(bool internationalVersion = false)
    {
        if (internationalVersion)
        {
            var emailTo = "info@support.example";
            var subjectText = "Password Lost - Mot de passe perdu : account@support.example";
            var bodyText = "";

            Application.OpenURL("mailto:" + emailTo + "?subject=" + subjectText + "&body=" + bodyText);
        }
        else
        {
            Application.OpenURL("https://account.example/user/password");
        }
    }

    /// <summary>
    /// Hands the callback and forceUpdate to LocalProjectsManager.CheckUpdateGlobalMode; every
    /// local list refresh in this class goes through here.
    /// </summary>
    void UpdateLocalProjectList(Callback callback, bool forceUpdate = false)
    {
        LocalProjectsManager.Instance.CheckUpdateGlobalMode(callback, forceUpdate);
    }

    public void OpenProfilePage()
    {
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.Profile);
        ViewGlobal.Instance.UpdateProfile(GlobalModelManager.Instance.CurrentUser, GlobalModelManager.Instance.OrganisationRights);
    }

    /// <summary>
    /// Clears the view and the stored user before showing the login page; the credentials saved in
    /// PlayerPrefs are not touched here.
    /// </summary>
    public void OnDeconnectHeader()
    {
        ViewGlobal.Instance.Deconnect();
        GlobalModelManager.Instance.ForgetUser();
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.Login);
    }


    public void OpenHomePage()
    {
        OpenPlayersPageForCurrentUser();
    }

    public void OpenPcEditorDownloadPopup()
    {
        ViewGlobal.Instance.OpenPcEditorDownloadPopup(GlobalModelManager.Instance.IsPremiumUser);
    }

    /// <summary>
    /// Remembers the id of the account logged in before, so OnReceivePlayers can tell whether this
    /// login switched user; the result comes back in OnLoginSuccessful.
    /// </summary>
    public void TryLogin(string login, string password)
    {
        _previousUserId = GlobalModelManager.Instance.UserId;
        GlobalModelManager.Instance.CheckLoginWithLoginAndPassword(login, password, OnLoginSuccessful);
    }

    /// <summary>
    /// Login with an existing token skips OnLoginSuccessful and continues straight in
    /// ReceiveConnectedUser.
    /// </summary>
    public void SetLoginInformation(string login, string token)
    {
        GlobalModelManager.Instance.SetUserLoginAndToken(login, token, ReceiveConnectedUser);
    }

    /// <summary>
    /// On success the user record is fetched and the chain continues in ReceiveConnectedUser; on
    /// failure the login page shows the error and the loading screen is hidden.
    /// </summary>
    public void OnLoginSuccessful(bool success)
    {
        if (success)
        {
            ViewGlobal.Instance.ShowLoadingScreen("");
            GlobalModelManager.Instance.GetUserForLoginAndPassword(ReceiveConnectedUser);
        }
        else
        {
            ViewGlobal.Instance.ShowLoginFailedLoginPage();
            ViewGlobal.Instance.HideLoadingScreen();
        }
    }

    /// <summary>
    /// Applies the organisation loading image first, then asks for the organisation rights; the
    /// players page opens only from CheckOrganisationRightToAccessEditor.
    /// </summary>
    public void ReceiveConnectedUser()
    {
        CheckOrganisationLoadingImage();
        GlobalModelManager.Instance.GetOrganisationRightsForCurrentUser(CheckOrganisationRightToAccessEditor);
        
    }

    /// <summary>
    /// Uses the organisation image when it has a storage id and the default loading image
    /// otherwise; CurrentUser and its organisation must already be loaded.
    /// </summary>
    void CheckOrganisationLoadingImage()
    {
        if (GlobalModelManager.Instance.CurrentUser.organisation.image != null
            && GlobalModelManager.Instance.CurrentUser.organisation.image.storageId != null)
            AbstractView.AbstractInstance.SetLoadingImage(GlobalModelManager.Instance.CurrentUser.organisation.image.storageId);
        else
            AbstractView.AbstractInstance.ResetLoadingImage();
    }

    /// <summary>
    /// A statistic is sent on every attempt. Access is granted when the rights allow the editor
    /// client or when the configured server is not production, so non-production servers skip the
    /// rights check. Otherwise a popup shows a message with a link put into it, and its only button
    /// quits the application.
    /// </summary>
    void CheckOrganisationRightToAccessEditor(ModelBackEndOrganisationRights rights)
    {
        My3DplayerManager.Instance.SendStatistic("Global Editor");

        if (rights.canUseEditorFatClient || EditorConfigConst.SERVER != EditorConfigConst.ServerType.Prod )
        {
            StartEditorForCurrentUser();
        }
        else
        {
           string messageWithLink =  Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_HeavyClientForbiddenAccess"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_LimitPlayersReachedLink"), "","#0645AD");
           ViewGlobal.Instance.ShowMessagePopupSimpleButtonWithMessageString("INTERNALM3PSYSAZA_HeavyClientForbiddenAccessTitle", messageWithLink, CloseApp, "INTERNALM3PSYSAZA_Close");
        }  
    }

    void CloseApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// Opens the players page and requests both player lists. Credentials are saved only on this
    /// path, after access has been granted.
    /// </summary>
    void StartEditorForCurrentUser()
    {
        ViewGlobal.Instance.SetNameProfileHeader();
        //Start Editor for the current User;
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.Players);
        GlobalModelManager.Instance.GetAllPlayerForCurrentUser(OnReceivePlayers);
        GlobalModelManager.Instance.GetAllSamplePlayer(OnReceiveSamplePlayers);
        SaveLoginAndPassword();
    }

    /// <summary>
    /// Returns either an empty list or exactly two entries: login at index 0 and decrypted password
    /// at index 1. Both keys must exist, so a stored login without a password returns an empty
    /// list.
    /// </summary>
    public List<string> GetSavedLoginAndPassword()
    {
        List<string> l = new List<string>();

        if (PlayerPrefs.HasKey("Login")
            && PlayerPrefs.HasKey("Password"))
        {
            string log = PlayerPrefs.GetString("Login");
            l.Add(log);
            string decryptedPassword = Utils.Decrypt(PlayerPrefs.GetString("Password"));
            l.Add(decryptedPassword);
        }

        return l;
    }

    /// <summary>
    /// The password is stored through Utils.Encrypt and read back with Utils.Decrypt in
    /// GetSavedLoginAndPassword, so the two must stay paired.
    /// </summary>
    private void SaveLoginAndPassword()
    {
        PlayerPrefs.SetString("Login", GlobalModelManager.Instance.Login);
        PlayerPrefs.SetString("Password", Utils.Encrypt(GlobalModelManager.Instance.Password));
    }

    public void SaveStayConnected(bool stayConnected)
    {
        // Stored as 1 or -1. Only 1 reads back as true in GetSavedStayConnectedValue, and a
        // missing key also reads as false.
        PlayerPrefs.SetInt("StayConnected", stayConnected?1:-1);
    }

    public bool GetSavedStayConnectedValue()
    {
        bool stay = false;
        if (PlayerPrefs.HasKey("StayConnected") && PlayerPrefs.GetInt("StayConnected") == 1) stay = true;

        return stay;
    }

    #endregion

    #region Players

    /// <summary>
    /// Renders the players already held by GlobalModelManager instead of asking the backend. Sample
    /// players are rendered only while the view reports them as not yet loaded. setToEnd scrolls
    /// the list to its end, which the duplicate flow uses after adding a copy.
    /// </summary>
    void OpenPlayersPageForCurrentUser(bool setToEnd = false)
    {
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.Players);
        // OnReceivePlayers also starts a local project list update, with HideLoadingScreen as its
        // callback.
        OnReceivePlayers(GlobalModelManager.Instance.CurrentUserPlayers);
        if (!ViewGlobal.Instance.HasSamplePlayersBeenLoaded())
        {        
            OnReceiveSamplePlayers(GlobalModelManager.Instance.SamplePlayers);
        }

        if (setToEnd)
        {
            ViewGlobal.Instance.SetPlayersListToTheEnd();
        }
        ViewGlobal.Instance.HideLoadingScreen();
    }

    /// <summary>
    /// Example: user A logs out and user B logs in. _previousUserId holds A's id, which differs
    /// from B's, so the local list update is forced once and the field is cleared. With the same
    /// user or no previous id, the update is not forced.
    /// </summary>
    void OnReceivePlayers(ModelBackEndPlayers players)
    {
        ViewGlobal.Instance.UpdatePlayers(players);
        bool forceUpdateGlobalList = false;
        if (!string.IsNullOrEmpty(_previousUserId) && _previousUserId != GlobalModelManager.Instance.UserId)
        {
            forceUpdateGlobalList = true;
            _previousUserId = "";
        }
        UpdateLocalProjectList(ViewGlobal.Instance.HideLoadingScreen, forceUpdateGlobalList);
    }

    public void OpenNewPlayerPage()
    {
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.NewPlayer);
        My3DplayerManager.Instance.SendStatistic("3D File Upload");
    }

    /// <summary>
    /// An empty UserId means no user is loaded; then the request is skipped and cb is never called.
    /// </summary>
    public void GetOrganisationRightsForCurrentUser(Callback<ModelBackEndOrganisationRights> cb)
    {
        if (GlobalModelManager.Instance.UserId != string.Empty)
            GlobalModelManager.Instance.GetOrganisationRightsForCurrentUser(cb);
    }

    /// <summary>
    /// Names the manual with the localized prefix and the next number: with 3 manuals already
    /// listed, the name ends in " #4".
    /// </summary>
    public void CreateNewManuel()
    {
        GlobalModelManager.Instance.CreateNewManuel(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Manual") + " #" + (GlobalModelManager.Instance.CurrentUserPlayers.manuels.Count + 1).ToString(), ReceiveNewManuel);
        My3DplayerManager.Instance.SendStatistic("Manual Created");
    }

    /// <summary>
    /// Opens the sequence page of the new manual as soon as the backend returns it.
    /// </summary>
    void ReceiveNewManuel(ModelBackEndManuel manuel)
    {
        OpenSequencesPageForManuelId(manuel.id.ToString());
    }

    void OnReceiveSamplePlayers(ModelBackEndPlayers players)
    {
        ViewGlobal.Instance.UpdateSamplePlayers(players);
    }

    /// <summary>
    /// News is fetched from the backend once and then served from GlobalModelManager.News.
    /// </summary>
    public void GetAndDisplayNews()
    {
        if (GlobalModelManager.Instance.News == null)
        {
            GlobalModelManager.Instance.GetNews(ReceiveAndDisplayNews);
        }
        else
        {
            ReceiveAndDisplayNews(GlobalModelManager.Instance.News);
        }
    }

    /// <summary>
    /// A null or empty list shows nothing; otherwise the first entry may pop up before the panel is
    /// filled.
    /// </summary>
    void ReceiveAndDisplayNews(NewsList newsList)
    {
        if (newsList != null && newsList.news.Count > 0)
        {
            CheckFreshNewsToDisplay(newsList);
            ViewGlobal.Instance.UpdateNewsPanel(newsList);
        }
    }

    /// <summary>
    /// Only the first news entry is checked. The popup opens when that entry is newer than the
    /// stored dismissal date, is not in the future, and this is the first load. Without a stored
    /// date, the fixed fallback date lets any past entry qualify.
    /// </summary>
    void CheckFreshNewsToDisplay(NewsList newsList)
    {
        DateTime lastReadTime = new DateTime(1998, 8, 24);
        if (PlayerPrefs.HasKey("lastCheckStopShowNews"))
            lastReadTime = DateTime.Parse(PlayerPrefs.GetString("lastCheckStopShowNews"));

        DateTime newsDate = System.DateTime.Parse(newsList.news[0].timestamp);
        if (newsDate > lastReadTime && newsDate < System.DateTime.Now && _launchNews)
        {
            _launchNews = false;
            OpenNewsPopup(newsList.news[0], true);
        }

    }

    public void OpenNewsPopup(News news, bool forceDisplay = false)
    {
        ViewGlobal.Instance.OpenNewsPopup(news, forceDisplay);
    }

    public void OnDoNotShowAgainNewsPopup()
    {
        // Only the date part is stored, so the cut-off that CheckFreshNewsToDisplay reads back is
        // the start of that day.
        PlayerPrefs.SetString("lastCheckStopShowNews", System.DateTime.UtcNow.ToLongDateString());
    }

    /// <summary>
    /// Clears the current player and sequence, keeps the typed name, and starts the file conversion
    /// with forceConversion; OnReceiveId continues once the converter returns an id.
    /// </summary>
    public void CreateNewPlayer(string name, string pathAssembly, bool forceConversion=false)
    {
        //Create New Player from data
        GlobalModelManager.Instance.EmptyCurrentPlayerAndSequence();
        _nameNewPlayer = name;
        ResourcesManager.GLTFCommunicator.ConvertFile(pathAssembly, OnReceiveId, forceConversion);
    }
    
    /// <summary>
    /// A null id means the conversion failed: an error popup shows and nothing is saved. Naming
    /// example: "engine.v2.step" becomes "engine.v2" without its extension, then "enginev2" once
    /// the dots are removed. If the result is empty, the name typed in CreateNewPlayer is used
    /// instead.
    /// </summary>
    public void OnReceiveId(string id, string playername = "")
    {
        if (id == null)
        {
            ViewGlobal.Instance.ShowErrorMessage("INTERNALM3PSYSAZA_ErrorMessage", null);
            return;
        }
        playername = Path.GetFileNameWithoutExtension(playername); // Isolate file name
        playername = playername.Replace(".", ""); // remove all occurences of . to not being recognized as extension.
        UpdateNewPlayerLoadingBar(1);

        playername = playername != "" ? playername : _nameNewPlayer;

        My3DplayerManager.Instance.SaveNewPlayerInfo(playername, id);
        GlobalModelManager.Instance.SetSequenceId(string.Empty);
        My3DplayerManager.Instance.OpenModelViewerScene();
    }

    /// <summary>
    /// Opens the same page as for a new player, but set to replace only the model of the current
    /// player.
    /// </summary>
    public void OpenNewPlayerPageToUpdateAssembly()
    {
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.NewPlayer);
        ViewGlobal.Instance.SetNewPlayerPageToUpdateAssemblyOnly(GlobalModelManager.Instance.CurrentPlayer);
        My3DplayerManager.Instance.SendStatistic("CAD Changed");
    }

    public void UpdateAssemblyPlayer(string pathAssembly)
    {
        //Create New Player from data

        ResourcesManager.GLTFCommunicator.ConvertFile(pathAssembly, OnReceiveUpdateId);
    }

    /// <summary>
    /// On success the old document id is backed up before CurrentPlayer.documentId takes the new
    /// one. The player is then saved with no callback, no sequence is selected, and the model
    /// viewer opens. A null id shows the error popup and leaves the player unchanged.
    /// </summary>
    public void OnReceiveUpdateId(string id, string playername = "")
    {
        if (id != null)
        {
            Debug.Log("Id tft received " + id);
            UpdateNewPlayerLoadingBar(1);
            My3DplayerManager.Instance.BackUpIdAssemblyPlayer(GlobalModelManager.Instance.CurrentPlayer.documentId);

            GlobalModelManager.Instance.CurrentPlayer.documentId = id;
            GlobalModelManager.Instance.UpdateCurrentPlayer(null);
            GlobalModelManager.Instance.SetSequenceId(string.Empty);


            //Open New Sequence Editor
            My3DplayerManager.Instance.OpenModelViewerScene();
        }
        else
        {
            ViewGlobal.Instance.ShowErrorMessage("INTERNALM3PSYSAZA_ErrorMessage", null);
        }
    }

    public void UpdateNewPlayerLoadingBar(float progress)
    {
        ViewGlobal.Instance.UpdateNewPlayerLoadingBar(progress);
    }

    public void UpdateNewPlayerCurrentFileLoading(string currentFileLoading)
    {
        ViewGlobal.Instance.UpdateNewPlayerCurrentFileLoading(currentFileLoading);
    }

    #endregion

    #region Player Sequence Common

    public void UpdateNewPlayerName(string title)
    {
        My3DplayerManager.Instance.UpdateNewPlayerTitle(title);
    }

    /// <summary>
    /// Only a changed title is sent, and the sequence page refreshes in the callback.
    /// </summary>
    public void UpdateTitleCurrentProject(string title)
    {
        if (GlobalModelManager.Instance.CurrentProject.name != title)
        {
            GlobalModelManager.Instance.CurrentProject.name = title;
            GlobalModelManager.Instance.UpdateCurrentProject(CurrentProjectUpdatedSequencePage);
        }
    }

    public void UpdateDescriptionCurrentProject(string description)
    {
        if (GlobalModelManager.Instance.CurrentProject.description != description)
        {
            GlobalModelManager.Instance.CurrentProject.description = description;
            GlobalModelManager.Instance.UpdateCurrentProject(CurrentProjectUpdatedSequencePage); 
        }
    }

    /// <summary>
    /// The language goes through ChangeLanguageProject rather than being set on the field, unlike
    /// the title and the description.
    /// </summary>
    public override void UpdateLanguageCurrentProject(string language)
    {
        if (GlobalModelManager.Instance.CurrentProject.language != language)
        {
            GlobalModelManager.Instance.ChangeLanguageProject(language, CurrentProjectUpdatedSequencePage);
        }
    }

    /// <summary>
    /// Uploads the image first; ReplaceThumbnailCurrentProject receives the resulting attachment.
    /// </summary>
    public void UpdateThumbnailCurrentProject(string pathImage)
    {
        GlobalModelManager.Instance.CreateMedia(pathImage, ReplaceThumbnailCurrentProject);
    }

    public void ReplaceThumbnailCurrentProject(ModelBackEndAttachments thumbnail)
    {
        // A failed upload is not kept as the thumbnail.
        if (thumbnail == null || thumbnail.progress < 0)
            return;
        bool receivedAttachmentIsSame = false;
        if (GlobalModelManager.Instance.CurrentProject.thumbnail != null
             && GlobalModelManager.Instance.CurrentProject.thumbnail.storageId != null
             && GlobalModelManager.Instance.CurrentProject.thumbnail.storageId != string.Empty)
        {
            // When the stored thumbnail has the same id as the received one, nothing is sent. A
            // missing or empty stored thumbnail always triggers the update.
            receivedAttachmentIsSame = GlobalModelManager.Instance.CurrentProject.thumbnail.id == thumbnail.id;
        }

        if (!receivedAttachmentIsSame)
        {
            UpdateThumbnailForCurrentProject(thumbnail);
        }
    }

    /// <summary>
    /// Assigns the thumbnail locally before saving, so the page refresh in the callback reads the
    /// new one.
    /// </summary>
    void UpdateThumbnailForCurrentProject(ModelBackEndAttachments thumbnail)
    {
        GlobalModelManager.Instance.CurrentProject.thumbnail = thumbnail;
        GlobalModelManager.Instance.UpdateCurrentProject(CurrentProjectUpdatedSequencePage);
    }

    /// <summary>
    /// Re-renders the page that matches the current project type; any other type leaves the view
    /// untouched.
    /// </summary>
    void CurrentProjectUpdatedSequencePage()
    {
        if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
        {
            ViewGlobal.Instance.UpdateManuelSequences(GlobalModelManager.Instance.CurrentManuel, GlobalModelManager.Instance.CurrentUserPlayers.players);
        }
        else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Player)
        {
            ViewGlobal.Instance.UpdatePlayerSequences(GlobalModelManager.Instance.CurrentPlayer);
        }
    }

    #endregion

    #region Manuel


    #region Creation Edition

    /// <summary>
    /// The copy starts only after confirmation; the popup's cancel action is null.
    /// </summary>
    public void DuplicateManuel(string id)
    {
        ViewGlobal.Instance.ShowMessagePopup("INTERNALM3PSYSAZA_PlayerDuplicateTitle", "INTERNALM3PSYSAZA_PlayerDuplicateMessage",
            () => {
                ViewGlobal.Instance.ShowLoadingScreen("");
                GlobalModelManager.Instance.CopyManuel(id, DuplicateManuelReceived);
            }
            , null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
    }

    /// <summary>
    /// Selects the copy as the current manual before refetching players, so
    /// OpenPlayersPageAfterUpdate opens the sequence page of the copy.
    /// </summary>
    private void DuplicateManuelReceived(ModelBackEndManuel duplicateManuel)
    {
        GlobalModelManager.Instance.SetManuelId(duplicateManuel.id);
        GlobalModelManager.Instance.GetAllPlayerForCurrentUser(OpenPlayersPageAfterUpdate);
    }

    /// <summary>
    /// No confirmation is asked. The players page opens without waiting for the delete, and only
    /// the rights display refreshes in the callback.
    /// </summary>
    public void DeleteManuel(string manuelId)
    {
        GlobalModelManager.Instance.DeleteManuel(manuelId, () => {
            ViewGlobal.Instance.UpdatePlayerRigthsPlayersPage();
        });
        OpenPlayersPageForCurrentUser();
    }
    #endregion

    #region Manuel Sequence
    /// <summary>
    /// Adds to the manual currently selected and re-renders the page once the updated manual comes
    /// back.
    /// </summary>
    public void AddSequenceToCurrentManuel(string idSequenceToAdd)
    {
        GlobalModelManager.Instance.AddSequenceToCurrentManuel(idSequenceToAdd, (ModelBackEndManuel manual) => {
            CurrentProjectUpdatedSequencePage();
        });
    }

    /// <summary>
    /// The player owning the sequence is found by scanning the sequences of every loaded player,
    /// and nothing happens if none holds the id. The manual id is saved because SetPlayerId changes
    /// the current project. The full reload after copying fills the cached lists before the manual
    /// is selected again.
    /// </summary>
    public void DuplicateSequenceAndUpdateManuelWithDuplicatedSequence(string sequenceIdToDuplicate)
    {
        Debug.Log("Manuel " + GlobalModelManager.Instance.CurrentProject.id.ToString() + " and sequence " + sequenceIdToDuplicate);
        ModelBackEndPlayer pFound = GlobalModelManager.Instance.CurrentUserPlayers.players.Find(play => play.sequences != null && play.sequences.Exists(seq => seq.id.ToString() == sequenceIdToDuplicate));
        if (pFound != null)
        {
            int backupManualId = GlobalModelManager.Instance.CurrentProject.id;

            ViewGlobal.Instance.ShowLoadingScreen("");
            // Change Current Player to duplicate sequence
            GlobalModelManager.Instance.SetPlayerId(pFound.id);
            GlobalModelManager.Instance.DuplicateSequence(sequenceIdToDuplicate, (ModelBackEndSequence newSequence) =>
            {
                // Change back current player to manual
                GlobalModelManager.Instance.ForceCleanUpdateAll(() =>
                {
                    ReceivedDuplicateSequenceFromManualModify(backupManualId, newSequence.id, sequenceIdToDuplicate);
                });

            });
        }
    }

    /// <summary>
    /// Puts the copy in the old sequence's slot. The old container's order_id is remembered (0 if
    /// it is not found), the old entry is removed, the copy is added, and the order id is applied
    /// in the callback. Example: the old sequence at order 2 is deleted and its copy takes order 2.
    /// </summary>
    private void ReceivedDuplicateSequenceFromManualModify(int manualId, int duplicatedSequenceId, string oldSequenceToDuplicateId)
    {
        Debug.Log("new seqeunce " + duplicatedSequenceId.ToString());
        GlobalModelManager.Instance.SetManuelId(manualId);
        //Backup order_id of oldsequence to destroy
        ModelBackEndManuelSequenceContainer seqFound = GlobalModelManager.Instance.CurrentManuel.sequencesContainer.Find(seq => seq.sequence_id == oldSequenceToDuplicateId);
        int orderId = 0;

        if (seqFound != null)
        {
            orderId = seqFound.order_id;
            //Destroy the old sequence in manual container
            GlobalModelManager.Instance.DeleteSequenceInCurrentManuel(seqFound.id.ToString());
        }

        //Add new duplicated sequence to the container
        GlobalModelManager.Instance.AddSequenceToCurrentManuel(duplicatedSequenceId.ToString(),
            (ModelBackEndManuel manual) =>
            {
                ReceivedDuplicateSequenceInManualAndSetOrderId(duplicatedSequenceId, orderId);
            });


    }

    /// <summary>
    /// Finds the copy's container by its sequence id, so the add must already show in
    /// CurrentManuel. After the manual is saved, the step editor opens on the copy.
    /// </summary>
    private void ReceivedDuplicateSequenceInManualAndSetOrderId(int duplicatedSequenceId, int orderID)
    {
        //Set orderId to new duplicated sequence
        GlobalModelManager.Instance.CurrentManuel.sequencesContainer.Find(seq => seq.sequence_id == duplicatedSequenceId.ToString()).order_id = orderID;

        //Update manual and open
        GlobalModelManager.Instance.UpdateCurrentManuel((ModelBackEndManuel manual) =>
        {
            OpenStepEditorForSequenceFromManuel(duplicatedSequenceId.ToString());
        });

        
    }

    #endregion

    #endregion

    #region Example Player

    /// <summary>
    /// Same confirmation flow as DuplicatePlayer but without the rights check; after confirmation
    /// the players filter is set to All.
    /// </summary>
    public void DuplicateExemplePlayer(string id)
    {
        _playerToDuplicate = id;
        ViewGlobal.Instance.ShowMessagePopup("INTERNALM3PSYSAZA_ExemplePlayerDuplicateTitle", "INTERNALM3PSYSAZA_ExemplePlayerDuplicateMessage", OnValidateDuplicateExemplePlayer, null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
    }

    #endregion

    #region Player

    /// <summary>
    /// Rights are checked before the confirmation popup. If no user is loaded,
    /// GetOrganisationRightsForCurrentUser never calls back and nothing happens.
    /// </summary>
    public void DuplicatePlayer(string id)
    {
        _playerToDuplicate = id;
        GetOrganisationRightsForCurrentUser(ReceivedOrganisationrights);
    }

    /// <summary>
    /// When no further player may be created, the popup's only button quits the application, as in
    /// the editor access check.
    /// </summary>
    private void ReceivedOrganisationrights(ModelBackEndOrganisationRights rights)
    {
        // Verify if the user can create another player
        if (rights.canCreateAnotherPlayer)
        {
            ViewGlobal.Instance.ShowMessagePopup("INTERNALM3PSYSAZA_PlayerDuplicateTitle", "INTERNALM3PSYSAZA_PlayerDuplicateMessage", OnValidateDuplicatePlayer, null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
        }
        else
        {
            string messageWithLink = Utils.ReplaceLinkWithUrl(InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_LimitPlayersReached"), InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_LimitPlayersReachedLink"), "", "#0645AD");
            ViewGlobal.Instance.ShowMessagePopupSimpleButtonWithMessageString("INTERNALM3PSYSAZA_LimitPlayersReachedTitle", messageWithLink, CloseApp, "INTERNALM3PSYSAZA_Close");
        }
        
    }

    private void OnValidateDuplicateExemplePlayer()
    {
        OnValidateDuplicatePlayer();
        ViewGlobal.Instance.ChangePlayersFilter(PlayersPageViewGlobal.FilterPlayer.All);
    }

    /// <summary>
    /// Copies the id stored in _playerToDuplicate; the loading screen stays until the players page
    /// reopens.
    /// </summary>
    private void OnValidateDuplicatePlayer()
    {
        ViewGlobal.Instance.ShowLoadingScreen("");
        GlobalModelManager.Instance.CopyPlayer(_playerToDuplicate, DuplicatePlayerReceived);
    }

    /// <summary>
    /// Selects the copy, forces a local list update, and then refetches the players.
    /// </summary>
    private void DuplicatePlayerReceived(ModelBackEndPlayer duplicatePlayer)
    {
        GlobalModelManager.Instance.SetPlayerId(duplicatePlayer.id);
        UpdateLocalProjectList(UpdatePlayersAfterDuplicate, true);
    }

    void UpdatePlayersAfterDuplicate()
    {
        GlobalModelManager.Instance.GetAllPlayerForCurrentUser(OpenPlayersPageAfterUpdate);
    }

    /// <summary>
    /// Reads players from GlobalModelManager, which the preceding fetch has filled, scrolls the
    /// list to its end, then opens the sequence page of the current project.
    /// </summary>
    void OpenPlayersPageAfterUpdate(ModelBackEndPlayers players = null)
    {
        OpenPlayersPageForCurrentUser(true);
        ViewGlobal.Instance.UpdatePlayerRigthsPlayersPage();
        OpenSequencesPageForCurrentProject();
    }

    /// <summary>
    /// Works like DeleteManuel plus a statistic; the page is reopened without waiting for the
    /// backend.
    /// </summary>
    public void DeletePlayer(string playerId)
    {
        GlobalModelManager.Instance.DeletePlayer(playerId, () => {
            ViewGlobal.Instance.UpdatePlayerRigthsPlayersPage();
        });
        My3DplayerManager.Instance.SendStatistic("Player Deleted");
        OpenPlayersPageForCurrentUser();
    }




    #endregion

    #region Sequences

    // Common Methods

    public void OpenSequencesPageForCurrentProject()
    {
        // Project types other than Manuel and Player open nothing.
        if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
        {
            OpenSequencesPageForCurrentManuel();
        }
        else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Player)
        {
            OpenSequencesPageForCurrentPlayer();
        }
    }

    /// <summary>
    /// A manual entry is removed at once without confirmation, and the page reopens. A player's
    /// sequence is deleted only after the popup is confirmed. The statistic is sent in both
    /// branches, and before the player popup is answered.
    /// </summary>
    public void DeleteSequenceForCurrentProject(string sequenceToDelete)
    {
        if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
        {
            GlobalModelManager.Instance.DeleteSequenceInCurrentManuel(sequenceToDelete);

            OpenSequencesPageForCurrentProject();
        }
        else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Player)
        {
            ViewGlobal.Instance.ShowMessagePopup("INTERNALM3PSYSAZA_SequenceDelete", "INTERNALM3PSYSAZA_DeleteSequenceConfirmation", 
                () => {
                    GlobalModelManager.Instance.DeleteSequence(sequenceToDelete);
                    ViewGlobal.Instance.RemoveSequenceFromPlayerSequencesList(sequenceToDelete);
            }, null, "INTERNALM3PSYSAZA_Cancel", "INTERNALM3PSYSAZA_OKValider");
        }

        My3DplayerManager.Instance.SendStatistic("Sequence Deleted");
    }

    /* Link to csv edition */    

    public void UpdateCSVFile(byte[] csvContent)
    {
        // The light loading screen stays until EndUpdateCSVFile hides it in the callback.
        AbstractView.AbstractInstance.ShowLightLoadingScreen();
        GlobalModelManager.Instance.UpdateCSVForCurrentProject(csvContent, EndUpdateCSVFile);
    }

    /// <summary>
    /// The language file of the current project picked in the file browser of its page.
    /// </summary>
    public void UpdateCSVFileFromPath(string csvPath)
    {
        // An empty or null path does nothing; otherwise the whole file is read into memory and
        // sent.
        if (!string.IsNullOrEmpty(csvPath))
            UpdateCSVFile(File.ReadAllBytes(csvPath));
    }

    /// <summary>
    /// Refreshes data after a CSV change. A manual reloads all backend data, any other project type
    /// refetches only the current player, and both end in EndUpdateCSVFile.
    /// </summary>
    public void EndUpdateCsvWeb()
    {
        if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
        {
            GlobalModelManager.Instance.ForceCleanUpdateAll(EndUpdateCSVFile);
        }
        else
        {
            GlobalModelManager.Instance.GetCurrentPlayerFromBackend(EndUpdateCSVFile);
        }
    }

    public void EndUpdateCSVFile()
    {
        CurrentProjectUpdatedSequencePage();
        AbstractView.AbstractInstance.HideLightLoadingScreen();
    }

    // Manuel
    public void OpenSequencesPageForManuelId(string id)
    {
        // The manual must be selected before the page opens, since the page reads CurrentManuel.
        GlobalModelManager.Instance.SetManuelId(id);
        OpenSequencesPageForCurrentManuel();
    }

    /// <summary>
    /// The player owning the sequence is selected and the manual id is handed to My3DplayerManager
    /// before the step editor opens. If no loaded player holds the sequence, only an error is
    /// logged.
    /// </summary>
    public void OpenStepEditorForSequenceFromManuel(string sequenceId)
    {
        ModelBackEndPlayer pFound = GlobalModelManager.Instance.CurrentUserPlayers.players.Find(p => p.sequences != null && p.sequences.Exists(s=>s.id.ToString() == sequenceId));
        if (pFound != null)
        {
            My3DplayerManager.Instance.SetManuel(GlobalModelManager.Instance.CurrentProject.id.ToString());
            GlobalModelManager.Instance.SetPlayerId(pFound.id);
            OpenStepEditorSceneForCurrentPlayerAndSequence(sequenceId);
        }
        else
        {
            Debug.LogError("Player not found for sequence id " + sequenceId);
        }
    }

    void OpenSequencesPageForCurrentManuel()
    {
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.ManuelSequences);
        ViewGlobal.Instance.UpdateManuelSequences(GlobalModelManager.Instance.CurrentManuel, GlobalModelManager.Instance.CurrentUserPlayers.players);
    }

    /// <summary>
    /// sequenceOrderToChange is a list index, and the order_id values written here equal list
    /// indices. Moving up index 2: entry 2 gets order 1, entry 1 gets order 2, then both indices go
    /// to Utils.Swap. Moving down mirrors this with index + 1. Index 0 moving up or the last index
    /// moving down is outside the list. The page reopens after the manual is saved.
    /// </summary>
    public void ChangeSequenceManuelOrder(int sequenceOrderToChange, bool moveUp = true)
    {
        if (moveUp)
        {
            GlobalModelManager.Instance.CurrentManuel.sequencesContainer[sequenceOrderToChange].order_id = sequenceOrderToChange - 1;
            GlobalModelManager.Instance.CurrentManuel.sequencesContainer[sequenceOrderToChange - 1].order_id = sequenceOrderToChange;
            Utils.Swap<ModelBackEndManuelSequenceContainer>(GlobalModelManager.Instance.CurrentManuel.sequencesContainer, sequenceOrderToChange - 1, sequenceOrderToChange);

        }
        else
        {
            GlobalModelManager.Instance.CurrentManuel.sequencesContainer[sequenceOrderToChange].order_id = sequenceOrderToChange + 1;
            GlobalModelManager.Instance.CurrentManuel.sequencesContainer[sequenceOrderToChange + 1].order_id = sequenceOrderToChange;
            Utils.Swap<ModelBackEndManuelSequenceContainer>(GlobalModelManager.Instance.CurrentManuel.sequencesContainer, sequenceOrderToChange + 1, sequenceOrderToChange);
        }


        GlobalModelManager.Instance.UpdateCurrentManuel((ModelBackEndManuel manuel) =>
        {
            OpenSequencesPageForCurrentManuel();
        });
    }

    /// <summary>
    /// Returns an empty string when players are not loaded or when no player holds the sequence.
    /// </summary>
    public string GetPlayerNameForManuelSequence(string sequenceId)
    {
        string playerName = "";
        if (GlobalModelManager.Instance.CurrentUserPlayers != null
            && GlobalModelManager.Instance.CurrentUserPlayers.players != null)
        {
            ModelBackEndPlayer pFound = GlobalModelManager.Instance.CurrentUserPlayers.players.Find(p => p.sequences != null && p.sequences.Exists(sequ => sequ.id.ToString() == sequenceId));
            if (pFound != null)
            {
                playerName = pFound.name;
            }
        }
        return playerName;
    }

    /// <summary>
    /// Same search as GetPlayerNameForManuelSequence, then the sequence name is read from inside
    /// the found player.
    /// </summary>
    public string GetSequenceNameForManuelSequence(string sequenceId)
    {
        string sequenceName = "";
        if (GlobalModelManager.Instance.CurrentUserPlayers != null
            && GlobalModelManager.Instance.CurrentUserPlayers.players != null)
        {
            ModelBackEndPlayer pFound = GlobalModelManager.Instance.CurrentUserPlayers.players.Find(p => p.sequences != null && p.sequences.Exists(sequ => sequ.id.ToString() == sequenceId));
            if (pFound != null)
            {
                sequenceName = pFound.sequences.Find(sequ => sequ.id.ToString() == sequenceId).name;
            }
        }
        return sequenceName;
    }


    // One Player
    public void OpenSequencesPageForPlayerId(string id)
    {
        GlobalModelManager.Instance.SetPlayerId(id);
        OpenSequencesPageForCurrentPlayer();
    }

    /// <summary>
    /// Switches the content language to the project's language before rendering, then calls
    /// CheckHelpDisplayForPage for the sequence input page.
    /// </summary>
    private void OpenSequencesPageForCurrentPlayer()
    {
        LangManager.Instance.ChangeCurrentLanguage(InternalLangManager.Instance.GetLanguageIndexFromString(GlobalModelManager.Instance.CurrentProject.language));
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.PlayerSequences);

        ViewGlobal.Instance.UpdatePlayerSequences(GlobalModelManager.Instance.CurrentPlayer);

        CheckHelpDisplayForPage(HelpButtonView.HelpPage.GlobalSequencesInputFieldPage);
    }

    /// <summary>
    /// The copy is appended to the visible list and the list is scrolled to its end, without
    /// refetching the player.
    /// </summary>
    public void DuplicateSequenceForCurrentPlayer(string sequenceToDuplicate)
    {
        ViewGlobal.Instance.ShowLoadingScreen("");
        GlobalModelManager.Instance.DuplicateSequence(sequenceToDuplicate, AddDuplicateSequenceCallback);
        My3DplayerManager.Instance.SendStatistic("Sequence Dupplicated");
    }

    private void AddDuplicateSequenceCallback(ModelBackEndSequence newSequence)
    {
        ViewGlobal.Instance.AddSequenceToPlayerSequencessList(newSequence);
        ViewGlobal.Instance.SetPlayerSequencesListToTheEnd();
        ViewGlobal.Instance.HideLoadingScreen();
    }

    /// <summary>
    /// Selects the sequence by id first; nothing is sent when it is not found or the title is
    /// unchanged.
    /// </summary>
    public void UpdateTitleSequence(int sequenceId, string title)
    {
        GlobalModelManager.Instance.SetSequenceId(sequenceId);
        if (GlobalModelManager.Instance.CurrentSequence != null && GlobalModelManager.Instance.CurrentSequence.name != title)
        {
            GlobalModelManager.Instance.CurrentSequence.name = title;
            GlobalModelManager.Instance.UpdateCurrentSequence(CurrentSequenceUpdated);
        }
    }

    public void UpdateDescriptionSequence(int sequenceId, string description)
    {
        GlobalModelManager.Instance.SetSequenceId(sequenceId);
        if (GlobalModelManager.Instance.CurrentSequence != null && GlobalModelManager.Instance.CurrentSequence.description != description)
        {
            GlobalModelManager.Instance.CurrentSequence.description = description;
            GlobalModelManager.Instance.UpdateCurrentSequence(CurrentSequenceUpdated);
        }
    }

    /// <summary>
    /// The uploaded media goes straight to UpdateThumbnailCurrentSequence, which ignores failed
    /// uploads.
    /// </summary>
    public void UpdateThumbnailSequence(int sequenceId, string pathImage)
    {
        GlobalModelManager.Instance.SetSequenceId(sequenceId);
        if (GlobalModelManager.Instance.CurrentSequence != null)
        {
            GlobalModelManager.Instance.CreateMedia(pathImage, UpdateThumbnailCurrentSequence);
        }
    }

    private void ReceiveModelBackEndAttachmentThumbnailSequence(ModelBackEndAttachments thumbnail)
    {
        ReplaceThumbnailCurrentSequence(GlobalModelManager.Instance.CurrentSequence.id, thumbnail);
    }

    /// <summary>
    /// Same comparison as ReplaceThumbnailCurrentProject: a stored thumbnail with the same id skips
    /// the update, while a missing or empty one always updates.
    /// </summary>
    public void ReplaceThumbnailCurrentSequence(int sequenceId, ModelBackEndAttachments thumbnail)
    {
        bool receivedAttachmentIsSame = false;
        GlobalModelManager.Instance.SetSequenceId(sequenceId);
        if (GlobalModelManager.Instance.CurrentSequence.thumbnail != null
             && GlobalModelManager.Instance.CurrentSequence.thumbnail.storageId != null
             && GlobalModelManager.Instance.CurrentSequence.thumbnail.storageId != string.Empty)
        {
            receivedAttachmentIsSame = GlobalModelManager.Instance.CurrentSequence.thumbnail.id == thumbnail.id;
        }

        if (!receivedAttachmentIsSame)
        {
            UpdateThumbnailCurrentSequence(thumbnail);
        }
    }

    /// <summary>
    /// A null or failed upload is ignored. The page is re-rendered right away and again when the
    /// save returns.
    /// </summary>
    void UpdateThumbnailCurrentSequence(ModelBackEndAttachments thumbnail)
    {
        if (thumbnail == null || thumbnail.progress < 0)
            return;
        GlobalModelManager.Instance.CurrentSequence.thumbnail = thumbnail;
        GlobalModelManager.Instance.UpdateCurrentSequence(CurrentSequenceUpdated);
        CurrentProjectUpdatedSequencePage();
    }

    void CurrentSequenceUpdated(ModelBackEndSequence sequence)
    {
        ViewGlobal.Instance.UpdatePlayerSequences(GlobalModelManager.Instance.CurrentPlayer);
    }

    /// <summary>
    /// The flag on My3DplayerManager is set before the step editor scene opens, and the loading
    /// screen is not hidden here.
    /// </summary>
    public void InverseSequence(string sequenceToInverse)
    {
        ViewGlobal.Instance.ShowLoadingScreen("");
        My3DplayerManager.Instance.InverseCurrentSequence = true;
        OpenStepEditorSceneForCurrentPlayerAndSequence(sequenceToInverse);
        My3DplayerManager.Instance.SendStatistic("Sequence Inverted");
    }

    public void UpdateImageLoadingOrganisation(string pathImage)
    {
        GlobalModelManager.Instance.CreateMedia(pathImage, ReplaceImageLoadingOrganisation);
    }

    /// <summary>
    /// Skips the update when the stored image has the same id as media; a missing image or an empty
    /// storage id always updates. The call below resolves to the overload that takes an attachment.
    /// </summary>
    public void ReplaceImageLoadingOrganisation(ModelBackEndAttachments media)
    {
        bool receivedAttachmentIsSame = false;
        if (GlobalModelManager.Instance.CurrentUser.organisation.image != null
             && GlobalModelManager.Instance.CurrentUser.organisation.image.storageId != null
             && GlobalModelManager.Instance.CurrentUser.organisation.image.storageId != string.Empty)
        {
            receivedAttachmentIsSame = GlobalModelManager.Instance.CurrentUser.organisation.image.id == media.id;
        }

        if (!receivedAttachmentIsSame)
        {
            UpdateImageLoadingOrganisation(media);
        }
    }

    /// <summary>
    /// Only a successful upload is applied. The loading image and the profile page reflect it
    /// locally before the server is told.
    /// </summary>
    void UpdateImageLoadingOrganisation(ModelBackEndAttachments media)
    {

        if (media != null && media.progress >= 0)
        {
            GlobalModelManager.Instance.CurrentUser.organisation.image = media;
            CheckOrganisationLoadingImage();
            OpenProfilePage();
            GlobalModelManager.Instance.SetOrganisationLoadingImageForCurrentUser(media);
        }
    }

    

    /// <summary>
    /// Clearing the image makes CheckOrganisationLoadingImage fall back to the default loading
    /// image before the server reset is sent.
    /// </summary>
    public void ResetImageLoadingOrganisation()
    {
        GlobalModelManager.Instance.CurrentUser.organisation.image = null;
        CheckOrganisationLoadingImage();
        OpenProfilePage();
        GlobalModelManager.Instance.ResetOrganisationLoadingImageForCurrentUser();
    }

    /// <summary>
    /// The new sequence comes back in AddNewSequenceCallback, which opens the step editor.
    /// </summary>
    public void CreateSequenceForCurrentPlayer(string name, string description = "", string stepName = "")
    {
        ViewGlobal.Instance.ShowLoadingScreen("");
        My3DplayerManager.Instance.SendStatistic("Sequence Created");
        GlobalModelManager.Instance.CreateSequenceForCurrentPlayer(name, description, AddNewSequenceCallback);
    }

    

    /// <summary>
    /// Expects the new sequence to arrive with at least one step. The first step is renamed with
    /// the localized step prefix and " #1", saved, and the step editor opens once the save returns.
    /// </summary>
    private void AddNewSequenceCallback(ModelBackEndSequence newSequence)
    {
        OpenSequencesPageForCurrentProject();
        ViewGlobal.Instance.SetPlayerSequencesListToTheEnd();

        GlobalModelManager.Instance.SetSequenceId(newSequence.id);
        //Add Default Step
        GlobalModelManager.Instance.CurrentSequence.steps[0].name = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_Step") + " #" + (1).ToString();
        GlobalModelManager.Instance.UpdateCurrentSequence((ModelBackEndSequence result) => { My3DplayerManager.Instance.OpenStepEditorScene(); });
    }

    #endregion

    #region Publication 

    public void OpenPublicationPageForPlayerId(string id)
    {
        GlobalModelManager.Instance.SetPlayerId(id);
        OpenPublicationPageForCurrentProject();
    }

    public void OpenPublicationPageForManuelId(string id)
    {
        GlobalModelManager.Instance.SetManuelId(id);
        OpenPublicationPageForCurrentProject();
    }

    /// <summary>
    /// An unpublished project is published first, and the page is filled in the publish callback; a
    /// published project is filled at once.
    /// </summary>
    public void OpenPublicationPageForCurrentProject()
    {
        ViewGlobal.Instance.OpenPage(ViewGlobal.GlobalPageView.Publication);
        if (GlobalModelManager.Instance.CurrentProject.published == false)
        {
            PublicateCurrentPlayer();
            ViewGlobal.Instance.ShowLoadingScreen("");
        }
        else
        {
            UpdatePublicationPage();
        }
    }

    public void PublicateCurrentPlayer()
    {
        if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Player)
        {
            My3DplayerManager.Instance.SendStatistic("Player Published");
        }
        else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
        {
            My3DplayerManager.Instance.SendStatistic("Manual Published");
        }
        GlobalModelManager.Instance.PublicateCurrentProject(UpdatePublicationPage);
    }

    /// <summary>
    /// The page is refreshed without waiting for the backend, so it shows whatever CurrentProject
    /// holds right after the call.
    /// </summary>
    public void UnPublicateCurrentPlayer()
    {
        GlobalModelManager.Instance.UnPublicateCurrentProject();
        UpdatePublicationPage();

        if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Player)
        {
            My3DplayerManager.Instance.SendStatistic("Player Unpublished");
        }
        else if (GlobalModelManager.Instance.CurrentProjectType == ProjectType.Manuel)
        {
            My3DplayerManager.Instance.SendStatistic("Manual Unpublished");
        }
    }

    public void UpdatePublicationCodeForCurrentPlayer()
    {
        GlobalModelManager.Instance.UpdatePublicationCodeForCurrentProject(UpdatePublicationPage);
    }

    /// <summary>
    /// Both parameters have defaults for callers that pass none, and they are handed to the model
    /// in password, timeout order.
    /// </summary>
    public void UpdatePublicationWithParameters(int timeout = -1, string password = "W4NfE9yCvh")
    {
        GlobalModelManager.Instance.UpdatePublicationWithParametersForCurrentProject(password, timeout, UpdatePublicationPage);
    }

    /// <summary>
    /// Ends every publication flow by rendering the project and hiding the loading screen;
    /// CurrentUser must already be loaded.
    /// </summary>
    void UpdatePublicationPage()
    {
        ViewGlobal.Instance.UpdatePublication(GlobalModelManager.Instance.CurrentProject, GlobalModelManager.Instance.CurrentUser.IsUnlimitedOrganisation());
        ViewGlobal.Instance.HideLoadingScreen();
    }
     
    /// <summary>
    /// The name of the current interface language is sent along with the recipients.
    /// </summary>
    public void SendPublicationMailForCurrentProject(string recipients)
    {
        GlobalModelManager.Instance.SendPublicationMailForCurrentProject(recipients, InternalLangManager.Instance.GetCurrentLanguageName());
        My3DplayerManager.Instance.SendStatistic("Player Shared Mail");
    }
    
    #endregion

    #region Header

    /// <summary>
    /// Example: for PCPortable, a link ending in "AppSetup.exe" becomes one ending in "App.zip".
    /// IOS uses a fixed store link, and any value not listed leaves the link empty. When the
    /// configured download host differs from the production one, that host is replaced in the link.
    /// </summary>
    public void OpenDownloadLinkForVersion(DownloadVersion version)
    {
        string link = "";
        switch (version)
        {
            case DownloadVersion.PCInstaller:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.PreviewPC);
                break;
            case DownloadVersion.PCPortable:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.PreviewPC);
                link = link.Replace("Setup.exe", ".zip");
                break;
            case DownloadVersion.VRInstaller:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.PreviewVR);
                break;
            case DownloadVersion.VRPortable:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.PreviewVR);
                link = link.Replace("Setup.exe", ".zip");
                break;
            case DownloadVersion.Android:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.PreviewAndroid);
                break;
            case DownloadVersion.IOS:
                link = "https://apps.apple.com/us/app/my3dplayer/idYOUR_APP_STORE_ID?l=fr&ls=1";
                break;
            case DownloadVersion.PCEditorInstaller:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.EditorPC);
                break;
            case DownloadVersion.PCEditorPortable:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.EditorPC);
                link = link.Replace("Setup.exe", ".zip");
                break;
            case DownloadVersion.PCExternalViewInstaller:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.ExternalViewerPC);
                break;
            case DownloadVersion.PCExternalViewerPortable:
                link = My3DplayerManager.Instance.GetDownloadLinkFromVersionControl(AppVersionControl.ExternalViewerPC);
                link = link.Replace("Setup.exe", ".zip");
                break;
            default:
                break;
        }

        if (EditorConfigConst.M3PURLDL != EditorConfigConst.M3PURLDL_PROD)
        {
            link = link.Replace(EditorConfigConst.M3PURLDL_PROD, EditorConfigConst.M3PURLDL);
        }

        Application.OpenURL(link);
    }

    #endregion

    #region 3D View/3D Edit/Preview

    /// <summary>
    /// Clearing the sequence makes the model viewer open on the player as a whole.
    /// </summary>
    public void OpenModelViewerSceneForPlayer(string id)
    {
        GlobalModelManager.Instance.SetPlayerId(id);
        GlobalModelManager.Instance.SetSequenceId(string.Empty);
        My3DplayerManager.Instance.OpenModelViewerScene();
        My3DplayerManager.Instance.SendStatistic("Player Parameters Changed");
    }

    /// <summary>
    /// DirectFromSequencesList is false when starting from the player list and true in
    /// OpenPreviewSceneForCurrentPlayerAndSequence; the scene opens after a local update.
    /// </summary>
    public void OpenPreviewSceneForPlayer(string id)
    {
        GlobalModelManager.Instance.SetPlayerId(id);
        GlobalModelManager.Instance.SetSequenceId(string.Empty);
        My3DplayerManager.Instance.DirectFromSequencesList = false;
        My3DplayerManager.Instance.UpdateLocalAndOpenPreviewScene();
    }

    /// <summary>
    /// Uses the player already selected; only the sequence is set here.
    /// </summary>
    public void OpenPreviewSceneForCurrentPlayerAndSequence(string sequenceId)
    {
        GlobalModelManager.Instance.SetSequenceId(sequenceId);
        My3DplayerManager.Instance.DirectFromSequencesList = true;
        My3DplayerManager.Instance.UpdateLocalAndOpenPreviewScene();
    }

    /// <summary>
    /// Selects the manual and also hands its id to My3DplayerManager before the preview opens.
    /// </summary>
    public void OpenPreviewSceneForManual(string id)
    {
        GlobalModelManager.Instance.SetManuelId(id);
        GlobalModelManager.Instance.SetSequenceId(string.Empty);
        My3DplayerManager.Instance.DirectFromSequencesList = false;
        My3DplayerManager.Instance.SetManuel(id);
        My3DplayerManager.Instance.UpdateLocalAndOpenPreviewScene();
    }

    /// <summary>
    /// InverseSequence and OpenStepEditorForSequenceFromManuel both come through here, and the
    /// owning player must already be selected.
    /// </summary>
    public void OpenStepEditorSceneForCurrentPlayerAndSequence(string sequenceId)
    {
        GlobalModelManager.Instance.SetSequenceId(sequenceId);
        My3DplayerManager.Instance.OpenStepEditorScene();
    }

    #endregion

    public void OpenOptionsPopupGlobal()
    {
        ViewGlobal.Instance.ShowOptionsPopupGlobal();
    }
}
