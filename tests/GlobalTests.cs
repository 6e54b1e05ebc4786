/*
 * Drives the Global scene through SceneRunner against an M3PServer that LocalServer starts, and
 * checks the update offer at start, login and the remembered session, disconnection, the editor
 * and players rights, the players, manuals and samples lists, the local copy of projects, news,
 * the profile's organisation image, the download links and raw back-end answers. Each test opens a
 * LocalServer and then a SceneRunner in nested using blocks, so the runner is disposed first and
 * the server settings are restored last. The helpers read the UI by GameObject.Find on Canvas
 * paths, and most tests end by asserting that the runner recorded no exceptions.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Global edition's jobs against the servers' stand-in: start, login, rights, lists, news and profile.
/// </summary>
public class GlobalTests
{
	/// <summary>
	/// Each prefix ends with a slash so that a child's name can be appended, and "(Clone)" is the
	/// name Unity gives an instantiated prefab.
	/// </summary>
	const string LOGIN_PAGE = "Canvas/_LoginPagePrefab(Clone)/";
	const string PLAYERS_PAGE = "Canvas/_PlayersPagePrefab(Clone)/";
	const string POPUP = "Canvas/_MessagePopupPrefab(Clone)/";

	/// <summary>
	/// GameObject.Find returns null for a missing or inactive object, so the next call throws; use
	/// it only where the object must be there, and use Shown where it may be absent.
	/// </summary>
	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<TMP_Text>().text;
	}

	static bool Shown(string path)
	{
		// GameObject.Find finds only active objects, so a hidden element gives null here and
		// counts as not shown instead of throwing.
		GameObject found = GameObject.Find(path);
		return found != null && found.activeInHierarchy;
	}

	static string[] Rows(string container)
	{
		return Rows(GameObject.Find(PLAYERS_PAGE + container).transform);
	}

	/// <summary>
	/// Keeps the active direct children that carry an ElementRowViewGlobal and returns the text of
	/// each one's first TMP_Text, in child order; for example, two active rows titled Gearbox and
	/// Pump give {"Gearbox", "Pump"}. First throws if a matching row has no TMP_Text.
	/// </summary>
	static string[] Rows(Transform parent)
	{
		return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i)).Where(row => row.gameObject.activeSelf && row.GetComponent<ElementRowViewGlobal>() != null)
			.Select(row => row.GetComponentsInChildren<TMP_Text>().First().text).ToArray();
	}

	/// <summary>
	/// The two server timestamps differ only in the last digit, so the pair pins the boundary: the
	/// larger one is offered as an update and the other is not.
	/// </summary>
	[Theory]
	[InlineData("133485408000000001", true)]
	[InlineData("133485408000000000", false)]
	public void StartOffersTheUpdateOnlyWhenTheServerBuildIsNewer(string serverTimestamp, bool offered)
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// The build is published before Start, and Start waits 2 seconds, so the version check
			// has answered before the popup is read.
			local.Server.PublishBuild("EditorPC", serverTimestamp, false);
			run.Start(SceneList.Global, 2f);
			Assert.True(Shown(LOGIN_PAGE + "_loginButton"));
			Assert.Equal(offered, Shown(POPUP + "_titleText"));
			if (offered)
			{
				Assert.Equal("New version", Text(POPUP + "_titleText"));
				// Validating the update popup opens the installer's download URL under the
				// server's /dl/ route and then quits; both calls show up as lines in run.Output.
				Object.FindObjectOfType<MessagePopupView>().OnClickValidatePopup();
				Assert.Contains("OpenURL " + local.Server.Url + "/dl/EditorPCSetup.exe", run.Output.ToString());
				Assert.Contains("Quit", run.Output.ToString());
			}
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void LoginShowsThePlayersPageAndRemembersTheUserForTheNextStart()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// Without this right the login is refused, as
			// WithoutTheEditorRightTheLoginIsRefusedWithItsPopup shows.
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			// The toggle is set before LogIn so that the session is kept; after Restart, the
			// second Start reaches the players page without a new LogIn.
			GameObject.Find(LOGIN_PAGE + "_stayConnectedToggle").GetComponent<Toggle>().isOn = true;
			run.LogIn("demo", "demo1234");
			Assert.True(Shown(PLAYERS_PAGE + "_playersContainer"));
			Assert.Equal("demo", Text("Canvas/_HeaderPrefab(Clone)/_userNameText"));
			Assert.Equal("Demo Workshop", Text("Canvas/_HeaderPrefab(Clone)/_organisationText"));

			run.Restart();
			run.Start(SceneList.Global, 2f);
			Assert.True(Shown(PLAYERS_PAGE + "_playersContainer"));
			Assert.Equal("demo", GlobalModelManager.Instance.CurrentUser.login);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AWrongPasswordIsRefusedWithItsMessage()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "wrong");
			Assert.True(Shown(LOGIN_PAGE + "_loginFailedMessage"));
			// After a failed login the password field is emptied, no user is set and no Login key
			// is written to PlayerPrefs.
			Assert.Equal("", GameObject.Find(LOGIN_PAGE + "_passwordInputField").GetComponent<TMP_InputField>().text);
			Assert.Null(GlobalModelManager.Instance.CurrentUser);
			Assert.False(PlayerPrefs.HasKey("Login"));
			run.Click(LOGIN_PAGE + "_forgetPasswordButton");
			Assert.Contains("OpenURL https://account.example/user/password", run.Output.ToString());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void DisconnectForgetsTheSessionAndShowsTheLoginPage()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			// The container is captured before disconnecting because GameObject.Find cannot reach
			// it once it is hidden; its rows are checked afterwards to be cleared.
			Transform players = GameObject.Find(PLAYERS_PAGE + "_playersContainer").transform;
			run.Click("Canvas/_HeaderPrefab(Clone)/_deconnectButton");
			Assert.True(Shown(LOGIN_PAGE + "_loginButton"));
			Assert.False(Shown(PLAYERS_PAGE + "_playersContainer"));
			Assert.Null(GlobalModelManager.Instance.CurrentUser);
			Assert.Empty(Rows(players));

			// the session token is gone: the back end refuses the user's data
			string answer = null;
			// An answer of null means the callback has not run yet; the refused request gives an
			// empty string.
			ResourcesManager.backendCommunicator.GetUserWithLogin(info => answer = info);
			Assert.True(run.WaitUntil(() => answer != null));
			Assert.Equal("", answer);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void WithoutTheEditorRightTheLoginIsRefusedWithItsPopup()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// Nothing is granted here, so the demo user lacks canUseEditorFatClient.
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			Assert.Equal("Access denied", Text(POPUP + "_titleText"));
			Assert.False(Shown(PLAYERS_PAGE + "_playersContainer"));
			Assert.False(PlayerPrefs.HasKey("Login"));
			Object.FindObjectOfType<MessagePopupView>().OnClickValidatePopup();
			Assert.Contains("Quit", run.Output.ToString());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void WithoutThePlayersRightANewOrDuplicatedPlayerIsRefused()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			// Only the editor right is granted, so the new-player button is disabled and
			// duplicating player 101 opens a Limit reached popup, while the user's player count
			// stays at 2.
			Assert.False(GameObject.Find(PLAYERS_PAGE + "_newPlayerButton").GetComponent<Button>().interactable);
			ControlerGlobal.Instance.DuplicatePlayer("101");
			run.Wait(0.5f);
			Assert.Equal("Limit reached", Text(POPUP + "_titleText"));
			Assert.Equal(2, GlobalModelManager.Instance.CurrentUserPlayers.players.Count);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void ThePlayersPageListsTheUsersProjectsAndSamplesAndStoresThemLocally()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			Assert.Equal(new[] { "Gearbox", "Pump" }, Rows("_playersContainer"));
			Assert.Equal(new[] { "Workshop manual" }, Rows("_manuelsContainer"));
			Assert.False(Shown(PLAYERS_PAGE + "_samplePlayersContainer"));
			// The Samples filter shows the samples container and hides the players container,
			// which is why the second Rows call can find it.
			ViewGlobal.Instance.ChangePlayersFilter(PlayersPageViewGlobal.FilterPlayer.Samples);
			Assert.Equal(new[] { "Sample engine" }, Rows("_samplePlayersContainer"));
			Assert.False(Shown(PLAYERS_PAGE + "_playersContainer"));

			// the local-projects check that follows the lists keeps a copy of each project
			string list = Path.Combine(Application.streamingAssetsPath, "LocalProjectLists.json");
			// The check runs behind the loading screen, so waiting for it to end makes the stored
			// list and files complete. The ids are sorted so that the assertion does not depend on
			// the order in which they are stored.
			Assert.True(run.WaitUntil(() => !AbstractView.AbstractInstance.IsLoadingScreen, 30f));
			Assert.Equal(new[] { "101", "102", "301" }, ProjectListModel.Load(list).m_Projects.Select(p => p.GetId()).OrderBy(id => id));
			Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "101", "XMLs", "201.xml")));
			Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "101", "Models3D", "D1000_sd.zip")));
			// a manual made in another session of the same user appears when the lists are loaded again
			using (System.Net.Http.HttpClient other = new System.Net.Http.HttpClient())
			{
				// A second HttpClient logs in as the same user, reads the token from the JSON
				// answer and sends it as a Bearer header to create a manual. Result blocks because
				// the test is synchronous.
				string login = other.PostAsync(local.Server.Url + "/api/auth/login", Json("{\"login\":\"demo\",\"password\":\"demo1234\"}")).Result.Content.ReadAsStringAsync().Result;
				other.DefaultRequestHeaders.Add("Authorization", "Bearer " + Newtonsoft.Json.Linq.JObject.Parse(login)["token"]);
				Assert.True(other.PostAsync(local.Server.Url + "/api/manuels", Json("{\"name\":\"Field manual\"}")).Result.IsSuccessStatusCode);
			}
			// Opening the Global scene again reloads the lists. The new manual is listed after the
			// existing one.
			My3DplayerManager.Instance.OpenGlobalScene();
			Assert.True(run.WaitUntil(() => Shown(PLAYERS_PAGE + "_manuelsContainer") && Rows("_manuelsContainer").Length == 2));
			Assert.Equal(new[] { "Workshop manual", "Field manual" }, Rows("_manuelsContainer"));

			// a library kept from before the models were GLB files is reimported at the next load: its projects, refused
			// without the contract, are passed over, then fetched again
			PlayerPrefs.DeleteKey("TftModelsHasBeenUpdatedGlobal");
			My3DplayerManager.Instance.OpenGlobalScene();
			Assert.True(run.WaitUntil(() => PlayerPrefs.HasKey("TftModelsHasBeenUpdatedGlobal") && Shown(PLAYERS_PAGE + "_playersContainer") && !AbstractView.AbstractInstance.IsLoadingScreen, 30f));
			Assert.Equal(new[] { "1000", "101", "102", "301" }, ProjectListModel.Load(list).m_Projects.Select(p => p.GetId()).OrderBy(id => id));

			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AFreshNewsPopsUpUntilTheUserAsksNotToSeeItAgain()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			Assert.Equal("The steps editor can now invert a sequence.", Text(PLAYERS_PAGE + "_newsText"));
			NewsViewGlobal popup = SceneRunner.Active<NewsViewGlobal>();
			Assert.NotNull(popup);
			// The toggle is set before closing. After a restart and a new login, the news panel of
			// the page is still shown but the popup is not.
			GameObject.Find("Canvas/_newsPopupPrefab(Clone)/_doNotShowAgainToggle").GetComponent<Toggle>().isOn = true;
			popup.OnClickClose();

			run.Restart();
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			Assert.True(Shown(PLAYERS_PAGE + "_newsPanel"));
			Assert.Null(SceneRunner.Active<NewsViewGlobal>());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheProfilePageSetsAndResetsTheOrganisationLoadingImage()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			run.Click("Canvas/_HeaderPrefab(Clone)/_profileButton");
			Assert.Equal("Demo Workshop", Text("Canvas/_ProfilePagePrefab(Clone)/_organisationText"));
			Assert.Equal("Yes", Text("Canvas/_ProfilePagePrefab(Clone)/_editorRightText"));
			Assert.Equal("No", Text("Canvas/_ProfilePagePrefab(Clone)/_playersRightText"));

			// A 4x4 texture saved as a PNG in the runner's data folder is picked as the image.
			// After one second the organisation has a non-empty storageId, the reset button is
			// enabled, and the back end returns the same id.
			string image = Path.Combine(run.DataFolder, "logo.png");
			Texture2D texture = new Texture2D(4, 4);
			File.WriteAllBytes(image, texture.EncodeToPNG());
			Object.FindObjectOfType<ProfilePageViewGlobal>().OnSelectOrganisationImage(image);
			run.Wait(1f);
			string storageId = GlobalModelManager.Instance.CurrentUser.organisation.image.storageId;
			Assert.NotEmpty(storageId);
			Assert.True(GameObject.Find("Canvas/_ProfilePagePrefab(Clone)/_resetOrganisationImageButton").GetComponent<Button>().interactable);
			Assert.Equal(storageId, ReloadedUser(run).organisation.image.storageId);

			run.Click("Canvas/_ProfilePagePrefab(Clone)/_resetOrganisationImageButton");
			run.Wait(0.5f);
			// The user is reloaded from the back end because the reset has to be stored on the
			// server, not only in the client's CurrentUser.
			Assert.Null(ReloadedUser(run).organisation.image);
			Assert.Empty(run.Exceptions);
		}
	}

	// the user as the back end now answers it
	static ModelBackEndUser ReloadedUser(SceneRunner run)
	{
		// Asks the back end for the current user, waits for the callback, and deserializes the
		// JSON answer into ModelBackEndUser.
		string answer = null;
		ResourcesManager.backendCommunicator.GetUserWithLogin(info => answer = info);
		run.WaitUntil(() => answer != null);
		return ModelBackEndUser.Deserialize(answer);
	}

	[Fact]
	public void TheOptionsPopupAndTheDownloadLinksOfTheVersionList()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			run.Click("Canvas/_HeaderPrefab(Clone)/_optionsButton");
			Assert.True(ViewGlobal.Instance.IsOpenOptionsPopupGlobal());
			// PCPortable and VRInstaller resolve to PreviewPC.zip and PreviewVRSetup.exe under the
			// downloads URL, which LocalServer points at the server's /dl/ route.
			ControlerGlobal.Instance.OpenDownloadLinkForVersion(ControlerGlobal.DownloadVersion.PCPortable);
			ControlerGlobal.Instance.OpenDownloadLinkForVersion(ControlerGlobal.DownloadVersion.VRInstaller);
			Assert.Contains("OpenURL " + local.Server.Url + "/dl/PreviewPC.zip", run.Output.ToString());
			Assert.Contains("OpenURL " + local.Server.Url + "/dl/PreviewVRSetup.exe", run.Output.ToString());
			Assert.Empty(run.Exceptions);
		}
	}

	static System.Net.Http.StringContent Json(string json)
	{
		// Wraps a JSON body as UTF-8 content with the application/json media type, for the direct
		// HTTP calls to the server.
		return new System.Net.Http.StringContent(json, System.Text.Encoding.UTF8, "application/json");
	}

	[Fact]
	public void TheBackEndAnswersASessionOnlyAndTellsUnknownProjects()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			BackendCommunicator backend = ResourcesManager.backendCommunicator;
			run.Start(SceneList.Global);
			// Run.Ask waits for a callback's string. Before login, the players list and the
			// sequences of unknown project 501 both answer an empty string, while the sequence
			// list of project 101 is answered without a session.
			Assert.Equal("", run.Ask(cb => backend.GetAllPlayersForCurrentUser(cb)));
			Assert.Equal("", run.Ask(cb => backend.GetXMLSequenceListForPlayerId("501", cb)));
			Assert.Contains("SequenceTitle", run.Ask(cb => backend.GetXMLSequenceListForPlayerId("101", cb)));

			run.LogIn("demo", "demo1234");
			// After login, the players list holds Pump. An unknown player id and an unknown
			// publication code answer an empty string, while the player info route answers a JSON
			// body with a NOT_FOUND status.
			Assert.Contains("\"Pump\"", run.Ask(cb => backend.GetAllPlayersForCurrentUser(cb)));
			Assert.Equal("", run.Ask(cb => backend.GetPlayerbyID("999", cb)));
			Assert.Contains("status\":\"NOT_FOUND\"", run.Ask(cb => backend.GetPlayerInfoWithPlayerId("999", cb)));
			Assert.Equal("", run.Ask(cb => backend.GetPlayerInfoWithPublicationCode("NOCODE", cb)));
		}
	}
}
