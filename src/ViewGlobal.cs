/*
 * Builds the app's UI pages and popups from prefabs under the inherited canvas and shows one page
 * at a time. It forwards data from the controller to whichever page view needs it. Each page is
 * instantiated the first time it is shown and only toggled active after that, so its field stays
 * null until then. Many forwarding methods dereference those fields directly and need the page to
 * have been opened once; the loading-bar, missing-part and news updates check for null and drop
 * the call instead. Sibling indices keep the header and loading screen layered correctly around
 * new pages and popups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewGlobal : AbstractView
{
    /// <summary>
    /// None is the starting page and has no view, so showing or hiding it changes nothing.
    /// </summary>
    public enum GlobalPageView
    {
        Login,
        Profile,
        Players,
        NewPlayer,
        PlayerSequences,
        ManuelSequences,
        Publication,
        None
    }
    /// <summary>
    /// Set on first access to Instance and returned on every later access.
    /// </summary>
    private static ViewGlobal instance;

    /// <summary>
    /// Assigned through the Unity inspector; a component added at runtime by Instance starts with
    /// all of these unset.
    /// </summary>
    [SerializeField] private GameObject _LoginPagePrefab;
    [SerializeField] private GameObject _ProfilePagePrefab;
    [SerializeField] private GameObject _PlayersPagePrefab;
    [SerializeField] private GameObject _NewPlayerPagePrefab;
    [SerializeField] private GameObject _PlayerSequencesPagePrefab;
    [SerializeField] private GameObject _ManuelSequencesPagePrefab;
    [SerializeField] private GameObject _PublicationPagePrefab;
    [SerializeField] private GameObject _HeaderPrefab;

    [SerializeField] private GameObject _newsPopupPrefab;
    [SerializeField] private GameObject _optionPopupRecorderPrefab;
    [SerializeField] private GameObject _pcEditorPopupPrefab;
    [SerializeField] private GameObject _OptionsPopupGlobalPrefab;

    /// <summary>
    /// Null until ShowHidePage first shows that page, so null means the page has never been opened.
    /// </summary>
    private LoginPageViewGlobal _loginPageView;
    private NewPlayerPageViewGlobal _newPlayerPageView;
    private PlayersPageViewGlobal _playersPageView;
    private ProfilePageViewGlobal _profilePageView;
    private PlayerSequencesPageViewGlobal _playerSequencesPageView;
    private ManuelSequencesPageViewGlobal _manuelSequencesPageView;
    private PublicationPageViewGlobal _publicationPageView;
    private HeaderViewGlobal _headerView;
    private OptionsPopupGlobal _optionsPopupGlobal;
    /// <summary>
    /// Starting at None means the first OpenPage call has no real page to hide.
    /// </summary>
    private GlobalPageView _currentPage = GlobalPageView.None;


    /// <summary>
    /// Finds the GameObject named "View", creating it if absent, and takes its ViewGlobal. Init
    /// runs only on the access that first resolves the instance. If "View" exists without the
    /// component, an error is logged, null is returned, and the next access searches again.
    /// </summary>
    public static ViewGlobal Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject viewGameObject = GameObject.Find("View");
                if (viewGameObject == null)
                {
                    viewGameObject = new GameObject("View");
                    instance = viewGameObject.AddComponent<ViewGlobal>();
                }
                else
                {
                    instance = viewGameObject.GetComponent<ViewGlobal>();
                }
                if (instance == null)
                {
                    Debug.LogError("Can not find ViewGlobal in the View GameObject, check the call");
                }
                else
                {
                    instance.Init();
                }
            }
            return instance;
        }
    }

    public override bool IsInsideAnyWindow()
    {
        return true;
    }

    /// <summary>
    /// Creating the header inside Init means every page created later can be layered against it.
    /// </summary>
    public override void Init()
    {
        base.Init();

        InstantiateCommonPrefab();

        _headerView = Instantiate(_HeaderPrefab, _canvasTransform).GetComponent<HeaderViewGlobal>();
        // Pages are later inserted at sibling index 0, which pushes the header up. With the header
        // at 0, opening Profile puts that page at 0 and the header at 1, so the header draws over
        // the page.
        _headerView.gameObject.transform.SetSiblingIndex(0);
    }

    protected override void OnChangeRatioScreen()
    {
        base.OnChangeRatioScreen();
        // Only the Players page reacts to a screen ratio change. That page is current only after
        // ShowHidePage has created it, so its field is not null here.
        switch (_currentPage)
        {
            case GlobalPageView.Login:
                break;
            case GlobalPageView.Profile:
                break;
            case GlobalPageView.Players:
                ResizePlayersPage();
                break;
            case GlobalPageView.NewPlayer:
                break;
            case GlobalPageView.PlayerSequences:
                break;
            case GlobalPageView.ManuelSequences:
                break;
            case GlobalPageView.Publication:
                break;
            case GlobalPageView.None:
                break;
        }
    }

    public void OpenPage(GlobalPageView pageToOpen)
    {
        // Reopening the current page does nothing, so the header is not refreshed either.
        if (_currentPage != pageToOpen)
        {
            // Hiding runs before showing, and each call updates the header. The show call
            // therefore has the last word, leaving the header set for the new page.
            ShowHidePage(_currentPage, false);
            ShowHidePage(pageToOpen, true);
            _currentPage = pageToOpen;
        }
    }

    /// <summary>
    /// The page argument is the page being hidden when show is false. Hiding only ever targets a
    /// page that was already shown, or None, so it never creates a view.
    /// </summary>
    private void ShowHidePage(GlobalPageView pageToOpen, bool show)
    {
        switch (pageToOpen)
        {
            case GlobalPageView.Login:
                if (_loginPageView == null)
                {
                    _loginPageView = Instantiate(_LoginPagePrefab, _canvasTransform).GetComponent<LoginPageViewGlobal>();
                    // Index 1 places the login page just above whatever is at index 0 when it is
                    // created.
                    _loginPageView.gameObject.transform.SetSiblingIndex(1);
                }
                _loginPageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.Profile:
                if (_profilePageView == null)
                {
                    _profilePageView = Instantiate(_ProfilePagePrefab, _canvasTransform).GetComponent<ProfilePageViewGlobal>();
                    _profilePageView.gameObject.transform.SetSiblingIndex(0);
                }
                _profilePageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.Players:
                if (_playersPageView == null)
                {
                    _playersPageView = Instantiate(_PlayersPagePrefab, _canvasTransform).GetComponent<PlayersPageViewGlobal>();
                    _playersPageView.gameObject.transform.SetSiblingIndex(0);

                    // The news request runs only when the Players page is first created, not on
                    // every visit.
                    ControlerGlobal.Instance.GetAndDisplayNews();
                }
                _playersPageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.NewPlayer:
                if (_newPlayerPageView == null)
                {
                    _newPlayerPageView = Instantiate(_NewPlayerPagePrefab, _canvasTransform).GetComponent<NewPlayerPageViewGlobal>();
                    _newPlayerPageView.gameObject.transform.SetSiblingIndex(0);
                }
                _newPlayerPageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.PlayerSequences:
                if (_playerSequencesPageView == null)
                {
                    _playerSequencesPageView = Instantiate(_PlayerSequencesPagePrefab, _canvasTransform).GetComponent<PlayerSequencesPageViewGlobal>();
                    _playerSequencesPageView.gameObject.transform.SetSiblingIndex(0);
                }
                _playerSequencesPageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.ManuelSequences:
                if (_manuelSequencesPageView == null)
                {
                    _manuelSequencesPageView = Instantiate(_ManuelSequencesPagePrefab, _canvasTransform).GetComponent<ManuelSequencesPageViewGlobal>();
                    _manuelSequencesPageView.gameObject.transform.SetSiblingIndex(0);
                }
                _manuelSequencesPageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.Publication:
                if (_publicationPageView == null)
                {
                    _publicationPageView = Instantiate(_PublicationPagePrefab, _canvasTransform).GetComponent<PublicationPageViewGlobal>();
                    _publicationPageView.gameObject.transform.SetSiblingIndex(0);
                }
                _publicationPageView.gameObject.SetActive(show);
                break;
            case GlobalPageView.None:
                break;
        }

        // Guards calls that arrive before Init has created the header.
        if (_headerView != null)
        {
            // The header's download state is on only while the Players page is the one being
            // shown.
            _headerView.UpDateDowload(pageToOpen == GlobalPageView.Players);
        }
    }

    /// <summary>
    /// Needs the login page to have been opened; otherwise this throws.
    /// </summary>
    public void ShowLoginFailedLoginPage()
    {
        _loginPageView.OnLoginFail();
    }

    public void Deconnect()
    {
        // Clears the players and sequences lists on disconnect so the next account does not see
        // the previous data; a page never opened has nothing to clear.
        _playersPageView?.DestroyExisitingPlayers();
        _playersPageView?.DestroyExisitingManuels();
        _playerSequencesPageView?.DestroyExisitingsequences();
    }

    //Players page stuff

    public void UpdatePlayers(ModelBackEndPlayers players)
    {
        _playersPageView.CreatePlayers(players);
    }

    public void UpdatePlayerRigthsPlayersPage()
    {
        _playersPageView.CheckOrganisationRigths();
    }

    public bool HasSamplePlayersBeenLoaded()
    {
        // Reports the page's own flag; it throws rather than returning false if the page was never
        // opened.
        return _playersPageView.IsPlayersSampleInit;
    }

    public void UpdateSamplePlayers(ModelBackEndPlayers players)
    {
        _playersPageView.CreateSamplePlayers(players);
    }

    public void SetPlayersListToTheEnd()
    {
        _playersPageView.MoveDownScrollRectPlayerContainer();
    }
    private void ResizePlayersPage()
    {
        _playersPageView.ResizePlayersPanel();
    }

    public PlayersPageViewGlobal.FilterPlayer GetCurrentPlayersFilter()
    {
        return _playersPageView.GetCurrentPlayersFilter();
    }
    public void ChangePlayersFilter(PlayersPageViewGlobal.FilterPlayer filter)
    {
        _playersPageView.ChangePlayersFilter(filter);
    }

    /// <summary>
    /// Unlike the other Players methods, this one drops news that arrives while the page does not
    /// exist.
    /// </summary>
    public void UpdateNewsPanel(NewsList news)
    {
        if (_playersPageView != null)
        {
            _playersPageView.UpdateNewsPanel(news);
        }
    }

    //popup

    public void OpenNewsPopup(News news, bool forceDisplay)
    {
        NewsViewGlobal popUp = Instantiate(_newsPopupPrefab, _canvasTransform).GetComponent<NewsViewGlobal>();
        popUp.gameObject.transform.SetSiblingIndex(_loadingScreenViewer.transform.GetSiblingIndex());
        popUp.SetNews(news, forceDisplay);
    }
    //player sequences page stuff

    public void UpdatePlayerSequences(ModelBackEndPlayer player)
    {
        _playerSequencesPageView.Createsequences(player);
    }

    public void AddSequenceToPlayerSequencessList(ModelBackEndSequence sequence)
    {
        _playerSequencesPageView.AddSequence(sequence);
    }
    public void RemoveSequenceFromPlayerSequencesList(string id)
    {
        _playerSequencesPageView.RemoveSequence(id);
    }

    public void SetPlayerSequencesListToTheEnd()
    {
        _playerSequencesPageView.MoveDownScrollBarSequenceContainer();
    }

    // manuel sequences page stuff

    public void UpdateManuelSequences(ModelBackEndManuel manuel, List<ModelBackEndPlayer> players)
    {
        _manuelSequencesPageView.Init(manuel, players);
    }

    public void SetManuelSequencesListToTheEnd()
    {
        _manuelSequencesPageView.MoveDownScrollBarSequenceContainer();
    }

    // publication page stuff

    public void UpdatePublication(ModelBackEndAbstractPlayerManuel project, bool isUnlimitedOrganisation)
    {
        _publicationPageView.UpdatePublication(project, isUnlimitedOrganisation);
    }

    // profile page stuff

    public void UpdateProfile(ModelBackEndUser user, ModelBackEndOrganisationRights organisationRights)
    {
        _profilePageView.UpdateProfile(user, organisationRights);
    }

    // new player page stuff

    public void SetNewPlayerPageToUpdateAssemblyOnly(ModelBackEndPlayer playerToUpdate)
    {
        _newPlayerPageView.SetAsUpdateAssemblyOnly(playerToUpdate);
    }


    /// <summary>
    /// Progress and file-name updates that arrive before the new player page exists are dropped,
    /// not queued.
    /// </summary>
    public void UpdateNewPlayerLoadingBar(float progress)
    {
        if (_newPlayerPageView != null)
        {
            _newPlayerPageView.UpdateLoadingBar(progress);
        }
    }

    public void UpdateNewPlayerCurrentFileLoading(string currentFileLoading)
    {
        if (_newPlayerPageView != null)
        {
            _newPlayerPageView.UpdateLoadingCurrentFile(currentFileLoading);
        }
    }

    public void ShowHideNewPlayerMissingPart(bool show)
    {
        if (_newPlayerPageView != null)
        {
            _newPlayerPageView.ShowHideMissingPart(show);
        }
    }

    public void SetNewPlayerMissingElements(string missingElement)
    {
        if (_newPlayerPageView != null)
        {
            _newPlayerPageView.SetMissingElements(missingElement);
        }
    }

    // popup pc editor downloader
    public void OpenPcEditorDownloadPopup(bool canUseEditorFatClient)
    {
        PcClientViewGlobal popup = Instantiate(_pcEditorPopupPrefab, _canvasTransform).GetComponent<PcClientViewGlobal>();
        popup.Init(canUseEditorFatClient);
    }

    // Header stuff

    public void SetNameProfileHeader()
    {
        // Needs Init to have created the header.
        _headerView.InitHeader();
    }

    // Options global settings stuff

    public void ShowOptionsPopupGlobal()
    {
        // Unlike the other popups, this one is created once and reused on later calls.
        if (_optionsPopupGlobal == null)
        {
            _optionsPopupGlobal = Instantiate(_OptionsPopupGlobalPrefab, _canvasTransform).GetComponent<OptionsPopupGlobal>();
        }
        _optionsPopupGlobal.OnClickOpenWindow();
        _optionsPopupGlobal.gameObject.SetActive(true);
    }

    public bool IsOpenOptionsPopupGlobal()
    {
        // Reports false when the popup has never been created.
        return _optionsPopupGlobal != null && _optionsPopupGlobal.IsOpen;
    }

    // popup options for mp4 recorder

    public void ShowOptionsRecorderPopup(string sequenceId)
    {
        RecorderSettingsPopupViewGlobal popup = Instantiate(_optionPopupRecorderPrefab, _canvasTransform).GetComponent<RecorderSettingsPopupViewGlobal>();
        // Minus one puts the popup two below the loading screen. With the loading screen at 5, the
        // popup goes to 4, the previous item at 4 moves to 5, and the loading screen to 6.
        popup.transform.SetSiblingIndex(_loadingScreenViewer.transform.GetSiblingIndex()-1);
        popup.OnClickOpenWindow();
        popup.gameObject.SetActive(true);
        // The sequence id is passed only after the popup has been opened and activated.
        popup.Init(sequenceId);
    }
}
