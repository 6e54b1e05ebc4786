/*
 * Drives the Global edition end to end against a local back end. Each test starts a LocalServer
 * and a SceneRunner, logs in through LogIn, and then acts through the controllers or by clicking
 * page controls by their hierarchy path. It waits for the asynchronous work, then reads the back
 * end's own record through Projects, Project or Sequence to check the result. The helpers keep no
 * state of their own; every test disposes its run and server through using blocks and ends by
 * asserting that the run gathered no exceptions.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The Global edition's editing jobs behind the editor-access check: players, manuals, sequences, project,
/// publication and the scenes opened from its pages.
/// </summary>
public class GlobalEditingTests
{
	/// <summary>
	/// Path prefix of the players page instance under Canvas; a control's name is appended to it
	/// for run.Click.
	/// </summary>
	const string PLAYERS_PAGE = "Canvas/_PlayersPagePrefab(Clone)/";

	// logs in with the editor right, and the others that the test grants
	static void LogIn(LocalServer local, SceneRunner run, params string[] rights)
	{
		// Every right is granted on the server before the scene starts and the user logs in.
		local.Server.Grant("canUseEditorFatClient");
		foreach (string right in rights)
			local.Server.Grant(right);
		run.Start(SceneList.Global);
		run.LogIn("demo", "demo1234");
	}

	// the user's projects as the back end holds them
	static JObject Projects(SceneRunner run)
	{
		// run.Ask hands a callback to the back-end call; its result, a JSON text, is parsed into
		// an object whose arrays are keyed by kind, such as "players" and "manuels".
		return JObject.Parse(run.Ask(cb => ResourcesManager.backendCommunicator.GetAllPlayersForCurrentUser(cb)));
	}

	static JObject Project(SceneRunner run, string kind, string name)
	{
		// SingleOrDefault gives null when no project of the kind has the name and throws when two
		// do, so the tests that create same-named copies count with Where or Count instead.
		return Projects(run)[kind].Cast<JObject>().SingleOrDefault(p => (string)p["name"] == name);
	}

	static void ValidatePopup(SceneRunner run)
	{
		// A message popup must be showing, since FindObjectOfType returns null otherwise; the
		// half-second wait lets the work that follows the validation run.
		Object.FindObjectOfType<MessagePopupView>().OnClickValidatePopup();
		run.Wait(0.5f);
	}

	[Fact]
	public void ManualsAreCreatedDuplicatedFilledReorderedAndDeleted()
	{
		// The nested usings dispose the runner before the local server.
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			// The assertions expect the created manual to be named "Manual #2"; its id is kept for
			// the deletion at the end.
			ControlerGlobal.Instance.CreateNewManuel();
			run.Wait(0.5f);
			Assert.NotNull(SceneRunner.Active<ManuelSequencesPageViewGlobal>());
			JObject created = Project(run, "manuels", "Manual #2");
			Assert.NotNull(created);
			string id = (string)created["id"];

			ControlerGlobal.Instance.AddSequenceToCurrentManuel("202");
			run.Wait(0.5f);
			ControlerGlobal.Instance.AddSequenceToCurrentManuel("203");
			run.Wait(0.5f);
			// Containers are sorted by order_id rather than taken in array order, so 202 then 203
			// is the order of addition.
			Assert.Equal(new[] { "202", "203" }, Project(run, "manuels", "Manual #2")["sequencesContainer"].OrderBy(c => (int)c["order_id"]).Select(c => (string)c["sequence_id"]));
			// Moving the container at index 1 turns the order into 203, 202, as the next assertion
			// checks.
			ControlerGlobal.Instance.ChangeSequenceManuelOrder(1, true);
			run.Wait(0.5f);
			JToken[] containers = Project(run, "manuels", "Manual #2")["sequencesContainer"].OrderBy(c => (int)c["order_id"]).ToArray();
			Assert.Equal(new[] { "203", "202" }, containers.Select(c => (string)c["sequence_id"]));
			// Deletion takes the container's own id, not its sequence id; removing the first
			// container (203) leaves only 202.
			ControlerGlobal.Instance.DeleteSequenceForCurrentProject((string)containers[0]["id"]);
			run.Wait(0.5f);
			Assert.Equal(new[] { "202" }, Project(run, "manuels", "Manual #2")["sequencesContainer"].Select(c => (string)c["sequence_id"]));

			ControlerGlobal.Instance.DuplicateManuel("301");
			ValidatePopup(run);
			// The copy keeps the name "Workshop manual", so two manuals match. The second is the
			// copy, which becomes the current manual and carries two containers.
			JToken[] copies = Projects(run)["manuels"].Where(m => (string)m["name"] == "Workshop manual").ToArray();
			Assert.Equal(2, copies.Length);
			Assert.Equal((int)copies[1]["id"], GlobalModelManager.Instance.CurrentManuel.id);
			Assert.Equal(2, copies[1]["sequencesContainer"].Count());

			// Deletes "Manual #2" by the id read at creation; the view then falls back to the
			// players page.
			ControlerGlobal.Instance.DeleteManuel(id);
			run.Wait(0.5f);
			Assert.Null(Project(run, "manuels", "Manual #2"));
			Assert.NotNull(SceneRunner.Active<PlayersPageViewGlobal>());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void PlayersAndSamplesAreDuplicatedWithTheRightAndDeleted()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// Duplicating a player is tested with the canCreateAnotherPlayer right granted. After
			// the confirmation popup, two seconds are left for the copy.
			LogIn(local, run, "canCreateAnotherPlayer");
			ControlerGlobal.Instance.DuplicatePlayer("102");
			run.Wait(0.5f);
			ValidatePopup(run);
			run.Wait(2f);
			Assert.Equal(2, Projects(run)["players"].Count(p => (string)p["name"] == "Pump"));

			// Duplicating sample 501 adds a player named "Sample engine" and leaves the players
			// filter on All.
			ControlerGlobal.Instance.DuplicateExemplePlayer("501");
			ValidatePopup(run);
			run.Wait(2f);
			Assert.NotNull(Project(run, "players", "Sample engine"));
			Assert.Equal(PlayersPageViewGlobal.FilterPlayer.All, ViewGlobal.Instance.GetCurrentPlayersFilter());

			// Deleting the original 102 leaves exactly one player named "Pump", the copy.
			ControlerGlobal.Instance.DeletePlayer("102");
			run.Wait(0.5f);
			Assert.Equal(1, Projects(run)["players"].Count(p => (string)p["name"] == "Pump"));
			Assert.Empty(run.Exceptions);
		}
	}

	static JObject Sequence(JObject player, string name)
	{
		return player["sequences"].Cast<JObject>().SingleOrDefault(s => (string)s["name"] == name);
	}

	/// <summary>
	/// Writes a blank 4×4 PNG into the run's data folder and returns its full path; a second call
	/// with the same name overwrites the file.
	/// </summary>
	static string Png(SceneRunner run, string name)
	{
		string path = Path.Combine(run.DataFolder, name);
		File.WriteAllBytes(path, new Texture2D(4, 4).EncodeToPNG());
		return path;
	}

	[Fact]
	public void SequencesAreRenamedDescribedIllustratedDuplicatedAndDeleted()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			// The assertions below find player 101 under the name "Gearbox".
			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			Assert.NotNull(SceneRunner.Active<PlayerSequencesPageViewGlobal>());
			ControlerGlobal.Instance.UpdateTitleSequence(201, "Assembly A");
			run.Wait(0.3f);
			ControlerGlobal.Instance.UpdateDescriptionSequence(201, "Step by step");
			run.Wait(0.3f);
			ControlerGlobal.Instance.UpdateThumbnailSequence(201, Png(run, "sequence.png"));
			run.Wait(0.5f);
			// A path to a file that does not exist; the check at the end shows the thumbnail stays
			// "sequence.png".
			ControlerGlobal.Instance.UpdateThumbnailSequence(201, Path.Combine(run.DataFolder, "missing.png"));
			run.Wait(0.5f);
			JObject sequence = Sequence(Project(run, "players", "Gearbox"), "Assembly A");
			Assert.Equal("Step by step", (string)sequence["description"]);
			Assert.Equal("sequence.png", (string)sequence["thumbnail"]["name"]);

			ControlerGlobal.Instance.DuplicateSequenceForCurrentPlayer("202");
			run.Wait(0.5f);
			Assert.Equal(2, Project(run, "players", "Gearbox")["sequences"].Count(s => (string)s["name"] == "Maintenance"));
			// a sequence that a manual holds: the manual holds it no more
			ControlerGlobal.Instance.DeleteSequenceForCurrentProject("201");
			ValidatePopup(run);
			// With 201 removed, the original 202 and its copy remain, both named "Maintenance".
			Assert.Equal(new[] { "Maintenance", "Maintenance" }, Project(run, "players", "Gearbox")["sequences"].Select(s => (string)s["name"]));
			// The "Workshop manual" keeps only its container for 203.
			Assert.Equal(new[] { "203" }, Project(run, "manuels", "Workshop manual")["sequencesContainer"].Select(c => (string)c["sequence_id"]));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void ANewSequenceAndAnInvertedOneOpenInTheStepsEditor()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			// Creating a sequence leads to the steps editor; the new sequence holds one step,
			// "Step #1".
			ControlerGlobal.Instance.CreateSequenceForCurrentPlayer("Checks");
			Assert.True(run.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneList.StepsEditor && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal(new[] { "Step #1" }, Sequence(Project(run, "players", "Gearbox"), "Checks")["steps"].Select(s => (string)s["name"]));

			My3DplayerManager.Instance.OpenGlobalScene();
			Assert.True(run.WaitUntil(() => SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null));
			// The wait lasts until the editor holds two points of interest, the current sequence
			// is no longer 201, and loading is done.
			ControlerGlobal.Instance.InverseSequence("201");
			Assert.True(run.WaitUntil(() => Object.FindObjectOfType<ModelEditor>() != null && ModelEditor.Instance.Scene?.m_poisModel?.Count == 2 && GlobalModelManager.Instance.SequenceId != "201" && !AbstractView.AbstractInstance.IsLoadingScreen));
			// The inverted sequence is the last one in Gearbox's list; its steps by id, and the
			// editor's markers, come in the order Shaft, Base.
			JObject inverted = Project(run, "players", "Gearbox")["sequences"].Cast<JObject>().Last();
			Assert.Equal(GlobalModelManager.Instance.SequenceId, (string)inverted["id"]);
			Assert.Equal(new[] { "Shaft", "Base" }, inverted["steps"].OrderBy(s => (int)s["id"]).Select(s => (string)s["name"]));
			Assert.Equal(new[] { "Shaft", "Base" }, ModelEditor.Instance.Scene.m_poisModel.Select(poi => poi.m_sceneMarkerModel.CheckPOITitle()));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheProjectsTextsThumbnailLanguageAndCsvFileAreSaved()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			// Player 102 is renamed "Pump unit" at the next line, so later lookups use the new
			// name.
			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("102");
			ControlerGlobal.Instance.UpdateTitleCurrentProject("Pump unit");
			run.Wait(0.3f);
			ControlerGlobal.Instance.UpdateDescriptionCurrentProject("With its motor");
			run.Wait(0.3f);
			ControlerGlobal.Instance.UpdateThumbnailCurrentProject(Png(run, "pump.png"));
			run.Wait(0.5f);
			ControlerGlobal.Instance.UpdateLanguageCurrentProject("de");
			run.Wait(0.3f);
			JObject player = Project(run, "players", "Pump unit");
			Assert.Equal("With its motor", (string)player["description"]);
			Assert.Equal("pump.png", (string)player["thumbnail"]["name"]);
			Assert.Equal("de", (string)player["language"]);

			string file = Path.Combine(run.DataFolder, "texts.csv");
			// A one-row translation file for the language "de" set above, in the Id;language
			// column layout.
			File.WriteAllText(file, "Id;de\nPump_title;Pumpe\n");
			ControlerGlobal.Instance.UpdateCSVFileFromPath(file);
			run.Wait(0.5f);
			string csv = null;
			GlobalModelManager.Instance.GetCSVForCurrentProject(text => csv = text);
			Assert.True(run.WaitUntil(() => csv != null));
			// the uploaded translations, then the project's names in the file's languages
			Assert.StartsWith("Id;de\nPump_title;Pumpe\nPump unit;Pump unit\n", csv);

			// a project deleted meanwhile in another session: its change is refused and nothing breaks
			string done = null;
			// Deleted straight through the back end while the client still holds 102 as its
			// current project. The callback sets done to "" so that WaitUntil sees a non-null
			// value.
			ResourcesManager.backendCommunicator.DeletePlayer("102", () => done = "");
			Assert.True(run.WaitUntil(() => done != null));
			ControlerGlobal.Instance.UpdateTitleCurrentProject("Pump unit 2");
			run.Wait(0.5f);
			// After the refused rename, the client holds no current project.
			Assert.Null(GlobalModelManager.Instance.CurrentProject);
			Assert.Empty(run.Exceptions);
		}
	}

	// the password and expiry typed on the publication page, then applied
	static void ApplyOptions(SceneRunner run, string password, string days)
	{
		// The options are typed and applied even when their container is hidden; the server record
		// then shows whether they were stored.
		const string OPTIONS = "Canvas/_PublicationPagePrefab(Clone)/_unlimitedOptionsContainer/";
		run.Type(OPTIONS + "_passwordInputField", password);
		run.Type(OPTIONS + "_timeoutInputField", days);
		run.Click(OPTIONS + "_applyOptionsButton");
		run.Wait(0.3f);
	}

	[Fact]
	public void ThePublicationPagePublishesChangesTheCodeAppliesOptionsMailsAndUnpublishes()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			ControlerGlobal.Instance.OpenPublicationPageForPlayerId("102");
			run.Wait(0.5f);
			string code = GlobalModelManager.Instance.CurrentProject.publication.pubCode;
			Assert.Equal(code, GameObject.Find("Canvas/_PublicationPagePrefab(Clone)/_publicationCodeText").GetComponent<TMPro.TMP_Text>().text);
			// the password and expiry options are kept for unlimited organisations: no control of the page sets them
			Assert.False(SceneRunner.Active<PublicationPageViewGlobal>().transform.Find("_unlimitedOptionsContainer").gameObject.activeSelf);
			ApplyOptions(run, "secret", "30");
			// Public data fetched by publication code; an empty password and a date of 0 show that
			// nothing was stored.
			ProjectModel shared = ProjectModel.Deserialize(run.Ask(cb => ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(code, cb)));
			Assert.Equal("", shared.cryptedPassword);
			Assert.Equal(0, shared.presemptionDate);

			// Restarts the client and logs in again with the "unlimited" right as well.
			run.Restart();
			LogIn(local, run, "unlimited");
			ControlerGlobal.Instance.OpenPublicationPageForPlayerId("102");
			run.Wait(0.5f);
			// Asks for a new publication code; it must differ from the previous one.
			ControlerGlobal.Instance.UpdatePublicationCodeForCurrentPlayer();
			run.Wait(0.3f);
			string newCode = GlobalModelManager.Instance.CurrentProject.publication.pubCode;
			Assert.NotEqual(code, newCode);

			ApplyOptions(run, "secret", "30");
			shared = ProjectModel.Deserialize(run.Ask(cb => ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(newCode, cb)));
			// The stored password is the SHA-256 hash of the typed text, compared through the same
			// Encryption helper.
			Assert.Equal(Encryption.sha256_hash("secret"), shared.cryptedPassword);
			// An expiry of 30 days must land past now plus 29 days in Unix seconds; the one-day
			// slack absorbs the time the run takes.
			Assert.True(shared.presemptionDate > System.DateTimeOffset.UtcNow.AddDays(29).ToUnixTimeSeconds());
			// Empty fields clear both options.
			ApplyOptions(run, "", "");
			shared = ProjectModel.Deserialize(run.Ask(cb => ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(newCode, cb)));
			Assert.Equal("", shared.cryptedPassword);
			Assert.Equal(0, shared.presemptionDate);

			ControlerGlobal.Instance.SendPublicationMailForCurrentProject("team@example.com");
			run.Wait(0.3f);
			// The server records the mail; it must name the recipient and the new code.
			Assert.Contains(local.Server.Mails, mail => mail.Contains("team@example.com") && mail.Contains(newCode));
			ControlerGlobal.Instance.UnPublicateCurrentPlayer();
			run.Wait(0.3f);
			// Once unpublished, a lookup by the old code returns an empty text.
			Assert.Equal("", run.Ask(cb => ResourcesManager.backendCommunicator.GetPlayerInfoWithPublicationCode(newCode, cb)));
			Assert.Empty(run.Exceptions);
		}
	}

	const string NEW_PLAYER_PAGE = "Canvas/_NewPlayerPagePrefab(Clone)/";

	// a CAD file as the user picks it: the seed's converted glb, or a file no converter reads
	static string CadFile(SceneRunner run, string name)
	{
		// A fresh folder named by a GUID with no hyphens, so two calls with the same file name do
		// not collide; the loop in AReplacedCadIsTried… calls this twice with "Assembly.glb".
		string path = Path.Combine(run.DataFolder, System.Guid.NewGuid().ToString("N"), name);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		// Only names ending in ".glb" get the seed's real assembly; any other name gets a text
		// file.
		if (name.EndsWith(".glb"))
			File.Copy(Path.Combine(M3PServer.SeedFolder, "documents", "D1000", "Assembly.glb"), path);
		else
			File.WriteAllText(path, "not a CAD file");
		return path;
	}

	static bool InScene(string scene)
	{
		// True only once the named scene is active and the loading screen is gone.
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene && !AbstractView.AbstractInstance.IsLoadingScreen;
	}

	[Fact]
	public void ANewPlayerIsConvertedCheckedInTheModelViewerCreatedAndOpenedInTheStepsEditor()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run, "canCreateAnotherPlayer");
			run.Click(PLAYERS_PAGE + "_newPlayerButton");
			run.Type(NEW_PLAYER_PAGE + "_nameInputField", "Valve");
			run.Type(NEW_PLAYER_PAGE + "_assemblyPathInputField", CadFile(run, "Assembly.glb"));
			run.Click(NEW_PLAYER_PAGE + "_createButton");
			// Conversion leads to the model viewer; the player is not yet in the back end.
			Assert.True(run.WaitUntil(() => InScene(SceneList.ModelViewer) && ModelScene3D.SceneObjects != null));
			Assert.NotNull(ModelScene3D.FindSceneObject("Assembly/Shaft"));
			Assert.Null(Project(run, "players", "Valve"));

			// Validating in the model viewer creates the player and opens the steps editor.
			ViewEditor.Instance.OnClickValidateModelViewer();
			Assert.True(run.WaitUntil(() => InScene(SceneList.StepsEditor) && ModelScene3D.SceneObjects != null));
			JObject player = Project(run, "players", "Valve");
			// The new player gets a document id that starts with "D" but is not the seed's
			// "D1000".
			Assert.StartsWith("D", (string)player["documentId"]);
			Assert.NotEqual("D1000", (string)player["documentId"]);
			Assert.Equal(new[] { "Step #1" }, Sequence(player, "Sequence #1")["steps"].Select(step => (string)step["name"]));
			// The player's default state must contain a "<Glb>" element.
			Assert.Contains("<Glb>", run.Ask(cb => ResourcesManager.backendCommunicator.GetDefaultState((string)player["id"], cb)));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AFailedConversionComesBackToTheNewPlayerPageThatTheUserCanLeave()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run, "canCreateAnotherPlayer");
			run.Click(PLAYERS_PAGE + "_newPlayerButton");
			// No name is typed, and the file's contents cannot be converted, so a "Conversion
			// failed" popup is expected.
			run.Type(NEW_PLAYER_PAGE + "_assemblyPathInputField", CadFile(run, "Broken.SLDASM"));
			run.Click(NEW_PLAYER_PAGE + "_createButton");
			Assert.True(run.WaitUntil(() => SceneRunner.Active<MessagePopupView>() != null));
			Assert.Equal("Conversion failed", GameObject.Find("Canvas/_MessagePopupPrefab(Clone)/_titleText").GetComponent<TMPro.TMP_Text>().text);
			ValidatePopup(run);
			run.Click(NEW_PLAYER_PAGE + "_cancelButton");
			Assert.NotNull(SceneRunner.Active<PlayersPageViewGlobal>());
			// The back end still lists two players, so the failed attempt created none.
			Assert.Equal(2, Projects(run)["players"].Count());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AReplacedCadIsTriedInTheModelViewerThenKeptOrRolledBack()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			// Cancel runs first. The rollback returns Pump to "D1000", which the second, kept pass
			// then checks against its new id; in the other order, the rollback would not come back
			// to "D1000".
			foreach (bool keep in new[] { false, true })
			{
				ControlerGlobal.Instance.OpenSequencesPageForPlayerId("102");
				ControlerGlobal.Instance.OpenNewPlayerPageToUpdateAssembly();
				run.Type(NEW_PLAYER_PAGE + "_assemblyPathInputField", CadFile(run, "Assembly.glb"));
				run.Click(NEW_PLAYER_PAGE + "_createButton");
				Assert.True(run.WaitUntil(() => InScene(SceneList.ModelViewer) && ModelScene3D.SceneObjects != null));
				// While the model viewer is open, Pump's document id already points at the tried
				// document.
				string tried = (string)Project(run, "players", "Pump")["documentId"];
				Assert.NotEqual("D1000", tried);
				if (keep)
					ViewEditor.Instance.OnClickValidateModelViewer();
				else
					ViewEditor.Instance.OnClickCancelModelViewer();
				Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null));
				Assert.Equal(keep ? tried : "D1000", (string)Project(run, "players", "Pump")["documentId"]);
			}
			Assert.Empty(run.Exceptions);
		}
	}

	// the seed's glb whose first material takes its colour from the image file "steel.png", sent apart
	static string GlbWithImage(SceneRunner run)
	{
		byte[] glb = File.ReadAllBytes(Path.Combine(M3PServer.SeedFolder, "documents", "D1000", "Assembly.glb"));
		// In a glb file the first chunk's length sits at byte 12 and its JSON data starts at byte
		// 20, after the 12-byte header and the 8-byte chunk header.
		int length = System.BitConverter.ToInt32(glb, 12);
		JObject json = JObject.Parse(System.Text.Encoding.UTF8.GetString(glb, 20, length));
		// Adds an image with a relative uri, a texture on it, and links the first material's base
		// colour to it, so the file refers to "steel.png" outside itself.
		json["images"] = new JArray(new JObject { ["uri"] = "steel.png" });
		json["textures"] = new JArray(new JObject { ["source"] = 0 });
		json["materials"][0]["pbrMetallicRoughness"]["baseColorTexture"] = new JObject { ["index"] = 0 };
		// The JSON is padded with spaces to a multiple of four bytes; a 1001-character text
		// becomes (1001 + 3) / 4 * 4 = 1004.
		byte[] chunk = System.Text.Encoding.UTF8.GetBytes(json.ToString(Newtonsoft.Json.Formatting.None).PadRight((json.ToString(Newtonsoft.Json.Formatting.None).Length + 3) / 4 * 4));
		// Everything after the old JSON chunk, headers included, is kept as it was.
		byte[] bin = glb.Skip(20 + length).ToArray();
		string path = Path.Combine(run.DataFolder, "cad", "Assembly.glb");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			// The first eight header bytes are copied unchanged.
			writer.Write(glb, 0, 8);
			// The new total length: the 12-byte header, the JSON chunk's 8-byte header, the padded
			// JSON, and the remaining bytes.
			writer.Write(12 + 8 + chunk.Length + bin.Length);
			writer.Write(chunk.Length);
			writer.Write(0x4E4F534A);
			writer.Write(chunk);
			writer.Write(bin);
		}
		return path;
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void MissingPartsAreAskedThenGivenOrIgnored(bool give)
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run, "canCreateAnotherPlayer");
			run.Click(PLAYERS_PAGE + "_newPlayerButton");
			run.Type(NEW_PLAYER_PAGE + "_assemblyPathInputField", GlbWithImage(run));
			run.Click(NEW_PLAYER_PAGE + "_createButton");
			// Loading stops on a missing-part list that names "steel.png".
			Assert.True(run.WaitUntil(() => GameObject.Find(NEW_PLAYER_PAGE + "_missingPartContainer") != null));
			Assert.Equal("steel.png", GameObject.Find(NEW_PLAYER_PAGE + "_missingElementsText").GetComponent<TMPro.TMP_Text>().text);
			if (give)
			{
				// a folder that holds none of them leaves the list asked
				run.Type(NEW_PLAYER_PAGE + "_missingFilePathInputField", Path.Combine(run.DataFolder, "cad", "Assembly.glb"));
				run.Click(NEW_PLAYER_PAGE + "_setMissingFileButton");
				run.Wait(0.5f);
				Assert.NotNull(GameObject.Find(NEW_PLAYER_PAGE + "_missingPartContainer"));
				// The image is written to the data folder itself, not to the "cad" folder that
				// holds the glb.
				string image = Png(run, "steel.png");
				run.Type(NEW_PLAYER_PAGE + "_missingFilePathInputField", image);
				run.Click(NEW_PLAYER_PAGE + "_setMissingFileButton");
			}
			else
				run.Click(NEW_PLAYER_PAGE + "_ignoreMissingButton");
			Assert.True(run.WaitUntil(() => InScene(SceneList.ModelViewer) && ModelScene3D.SceneObjects != null));
			// With the image given or the list ignored, the model loads and holds "Assembly/Base".
			Assert.NotNull(ModelScene3D.FindSceneObject("Assembly/Base"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheModelViewerTheStepsEditorAndPreviewOpenFromThePagesAndComeBackToThePageLeft()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			LogIn(local, run);
			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			// Each editor is opened from Gearbox's sequences page; each return must land on that
			// same page.
			SceneRunner.Active<PlayerSequencesPageViewGlobal>().OnClickModelViewer();
			Assert.True(run.WaitUntil(() => InScene(SceneList.ModelViewer) && ModelScene3D.SceneObjects != null));
			ViewEditor.Instance.OnClickCancelModelViewer();
			Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null));

			// Editing 202 makes "Maintenance" the current sequence in the steps editor.
			SceneRunner.Active<PlayerSequencesPageViewGlobal>().OnClickEditSequence("202");
			Assert.True(run.WaitUntil(() => InScene(SceneList.StepsEditor) && ModelScene3D.SceneObjects != null));
			Assert.Equal("Maintenance", GlobalModelManager.Instance.CurrentSequence.name);
			ControlerEditor.Instance.BackToMainMenu();
			Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null));

			SceneRunner.Active<PlayerSequencesPageViewGlobal>().OnClickPreview();
			// Preview is waited on by its scene name and its controller's presence rather than
			// through InScene.
			Assert.True(run.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneList.Preview && Object.FindObjectOfType<ControlerPreview>() != null));
			ControlerPreview.Instance.BackToMainMenu();
			Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null));
			Assert.Empty(run.Exceptions);
		}
	}
}
