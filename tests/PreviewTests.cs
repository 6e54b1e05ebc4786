/*
 * Drives the Preview scene through SceneRunner against an M3PServer that LocalServer starts. It
 * covers adding projects by publication code under the contractUnlimited right, updates, expiry,
 * passwords and deletion in the local library, downloads and their progress, playing sequences
 * step by step, the slideshow, manuals that chain sequences from several projects, opening Preview
 * from the Global scene for previews and recording, and the classic and minimal interfaces.
 * Controls are reached through run.Drive commands: "call Type.Method args", optionally prefixed by
 * a hierarchy path, and "broadcast EVENT args" for a Messenger event. StartWithProject calls
 * AddProject, which waits through WaitForTheLibrary; OpenFirstProject and then OpenSequence lead
 * to a playing sequence. The library is read from LocalProjectLists.json and from the folders
 * under Application.streamingAssetsPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Preview edition against the servers' stand-in: its library of projects added by publication code (behind the
/// contract check), their download, the playing of players and manuals, the recording and the sync opened from the
/// Global edition, and its interfaces. Its controls are the calls the missing scene wired (the driver's call).
/// </summary>
public class PreviewTests
{
	const string SELECTION = "Canvas/_PlayersSelectionPrefab(Clone)/";
	const string SIDE_PANEL = SELECTION + "_SidePanelPlayerVR/";
	/// <summary>
	/// The side panel's path nests under SELECTION, so its controls are found inside the
	/// project-selection prefab.
	/// </summary>
	const string SEQUENCES = "Canvas/_SequencesSelectionPrefab(Clone)/";
	const string HEADER = "Canvas/_Header3DPrefab(Clone)/";
	const string FOOTER = "Canvas/_Footer3DPrefab(Clone)/";
	const string POPUP = "Canvas/_MessagePopupPrefab(Clone)/";

	static string Text(string path)
	{
		// Like GameObject.Find, this throws when the object is inactive or missing; Shown is the
		// check for elements that may be hidden.
		return GameObject.Find(path).GetComponent<TMP_Text>().text;
	}

	static bool Shown(string path)
	{
		GameObject found = GameObject.Find(path);
		return found != null && found.activeInHierarchy;
	}

	static string Stored(params string[] path)
	{
		// The parts are joined first and then placed under streaming assets; for example,
		// Stored("101", "XMLs", "202.xml") gives streamingAssets/101/XMLs/202.xml.
		return Path.Combine(Application.streamingAssetsPath, Path.Combine(path));
	}

	// the projects of the local library, as stored
	static string[] Library()
	{
		// The ids keep their stored order, and the tests compare that order, so adding GEAR01 and
		// then MANU01 gives {"101", "301"}.
		return ProjectListModel.Load(Stored("LocalProjectLists.json")).m_Projects.Select(p => p.GetId()).ToArray();
	}

	// the titles on the cards of the project selection
	static string[] Cards()
	{
		// A hidden container gives no cards instead of a null reference, because Find cannot reach
		// an inactive object.
		if (!Shown(SELECTION + "_playersContainer"))
			return new string[0];
		Transform container = GameObject.Find(SELECTION + "_playersContainer").transform;
		// Takes the _titlePlayer text of each active card, in child order; a card without that
		// child throws.
		return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).gameObject).Where(card => card.activeSelf)
			.Select(card => card.transform.Find("_titlePlayer").GetComponent<TMP_Text>().text).ToArray();
	}

	static bool InScene(string scene)
	{
		// Compares the name of the active scene with the SceneList names the tests pass.
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene;
	}

	// a change the user makes on the back end in another session (the Global edition)
	static void Backend(LocalServer local, HttpMethod method, string route, string json)
	{
		// Logs in as the demo user on its own HttpClient, sends the JSON with the Bearer token to
		// /api/ plus the route, and asserts success, so a refused change stops the test at this
		// point.
		using (HttpClient other = new HttpClient())
		{
			string login = other.PostAsync(local.Server.Url + "/api/auth/login", new StringContent("{\"login\":\"demo\",\"password\":\"demo1234\"}", Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
			other.DefaultRequestHeaders.Add("Authorization", "Bearer " + Newtonsoft.Json.Linq.JObject.Parse(login)["token"]);
			Assert.True(other.SendAsync(new HttpRequestMessage(method, local.Server.Url + "/api/" + route) { Content = new StringContent(json, Encoding.UTF8, "application/json") }).Result.IsSuccessStatusCode);
		}
	}

	// the publication code typed on the keypad of the project selection and validated
	static void AddProject(SceneRunner run, string code)
	{
		// The code goes through the end-of-edit handler first and then through validation, as
		// typing on the keypad and confirming would.
		run.Drive("call PlayersSelectionViewPreview.OnEndEditPublicationNumber " + code);
		run.Drive("call PlayersSelectionViewPreview.OnValidatePublicationNumber");
		WaitForTheLibrary(run);
	}

	// the end of a change of the library: its loading screen gone (or a popup shown) and the selection listed again
	static void WaitForTheLibrary(SceneRunner run)
	{
		// A refused add ends with a popup rather than the loading screen, so either outcome ends
		// the wait. The extra 0.3 seconds lets the selection be listed again before the cards are
		// read.
		Assert.True(run.WaitUntil(() => !AbstractView.AbstractInstance.IsLoadingScreen || Shown(POPUP + "_titleText")));
		run.Wait(0.3f);
	}

	// game time that passes with nothing to wait for (frames not paced on real time)
	static void Idle(float seconds)
	{
		// Runs seconds times 60 frames; for example, Idle(10.5f) steps 630 frames and Idle(95f)
		// steps 5700, so long delays pass without waiting on a real clock.
		for (int frame = 0; frame < seconds * 60; frame++)
			PlayerLoop.Step();
	}

	// the Preview started with the contract granted, on a library that holds the project of that code
	static void StartWithProject(LocalServer local, SceneRunner run, string code)
	{
		// The right is granted before Start, so the contract check accepts the add.
		local.Server.Grant("contractUnlimited");
		run.Start(SceneList.Preview, 2f);
		AddProject(run, code);
	}

	// the first card of the library opened in the side panel, then launched: its sequence list
	static void OpenFirstProject(SceneRunner run)
	{
		// The first call, with no path, reaches the first card found and opens it in the side
		// panel. The second call targets the side panel's copy and launches the project.
		run.Drive("call PlayerViewPreview.OnClickOnPlayer");
		run.Drive("call " + SIDE_PANEL + "PlayerViewPreview.OnClickOnPlayer");
		Assert.True(run.WaitUntil(() => Shown(SEQUENCES + "Sequence0") && !AbstractView.AbstractInstance.IsLoadingScreen));
	}

	static void OpenSequence(SceneRunner run, int index)
	{
		run.Drive("call " + SEQUENCES + "Sequence" + index + "/SequenceViewPreview.OnClickOnSequence");
		// The wait needs the footer's step text, the Assembly/Cover object of the loaded model,
		// and the first point of interest, so the tests begin at step 1.
		Assert.True(run.WaitUntil(() => Shown(FOOTER + "_InfoStepPCText") && ModelScene3D.FindSceneObject("Assembly/Cover") != null && ModelPreview.Instance.Scene.GetCurrentPOIindex() == 0));
	}

	// the title of the step shown by the footer, once its title has switched
	static string StepTitle()
	{
		return Text(FOOTER + "_nextTitlePCLanguageText");
	}

	// the progress bar of the header: the steps done and the playing of the current one
	static float Progress()
	{
		// FillAmount goes from 0 to 1, and it reaches 1 when the last step has finished playing.
		return GameObject.Find(HEADER + "_progressBar").GetComponent<Image>().fillAmount;
	}

	static float CoverHeight()
	{
		// The local y of the cover is what the cover-lifting animation changes.
		return ModelScene3D.FindSceneObject("Assembly/Cover").transform.localPosition.y;
	}

	// the library a download leaves, kept for a run of the program when M3P_PREVIEW_LIBRARY names a folder
	static void KeepLibrary(SceneRunner run)
	{
		string keep = Environment.GetEnvironmentVariable("M3P_PREVIEW_LIBRARY");
		if (string.IsNullOrEmpty(keep))
			return;
		// The directories are created first, so empty ones are kept and each File.Copy has its
		// target folder. Copy overwrites files already in the kept folder.
		foreach (string folder in Directory.GetDirectories(run.DataFolder, "*", SearchOption.AllDirectories))
			Directory.CreateDirectory(Path.Combine(keep, Path.GetRelativePath(run.DataFolder, folder)));
		foreach (string file in Directory.GetFiles(run.DataFolder, "*", SearchOption.AllDirectories))
		{
			File.Copy(file, Path.Combine(keep, Path.GetRelativePath(run.DataFolder, file)), true);
		}
	}

	#region library

	[Fact]
	public void AProjectAddedByItsCodeIsListedAfterARestartAndDeleted()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartWithProject(local, run, "GEAR01");
			// After the add, the library holds one project: its card is titled Gearbox and its id
			// is 101.
			Assert.Equal(new[] { "Gearbox" }, Cards());
			Assert.Equal(new[] { "101" }, Library());

			run.Restart();
			run.Start(SceneList.Preview, 2f);
			Assert.Equal(new[] { "Gearbox" }, Cards());
			run.Drive("call PlayerViewPreview.OnClickOnPlayer");
			Assert.Equal("Gearbox", Text(SIDE_PANEL + "_titlePlayer"));
			Assert.Equal("Gearbox assembly", Text(SIDE_PANEL + "_descriptionPlayerVR"));
			Assert.True(GameObject.Find(SIDE_PANEL + "_launchButtonVR").GetComponent<Button>().interactable);
			// The server project has not changed since the download, so no update is offered.
			Assert.False(Shown(SIDE_PANEL + "_updateButton"));

			run.Drive("call " + SIDE_PANEL + "PlayerViewPreview.OnClickOnDeletePlayer");
			// Deleting the only project shows the first-time popup of an empty library and removes
			// its folder.
			Assert.True(run.WaitUntil(() => Shown(SELECTION + "_firstTimePopup")));
			Assert.False(Shown(SELECTION + "_WithPlayerParentVR"));
			Assert.Empty(Library());
			Assert.False(Directory.Exists(Stored("101")));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AProjectChangedOnTheServerIsOfferedForUpdateAndUpdated()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartWithProject(local, run, "GEAR01");
			// Replaces sequence 202 of player 101 on the server with a single step named Shaft.
			// After a restart, the side panel offers the update.
			Backend(local, HttpMethod.Put, "players/101/sequences/202", "{\"name\":\"Maintenance\",\"steps\":[{\"id\":0,\"name\":\"Shaft\",\"xml\":\"\",\"medias\":[],\"annotations\":[]}]}");
			run.Restart();
			run.Start(SceneList.Preview, 2f);
			run.Drive("call PlayerViewPreview.OnClickOnPlayer");
			Assert.True(Shown(SIDE_PANEL + "_updateButton"));

			run.Drive("call " + SIDE_PANEL + "PlayerViewPreview.OnClickOnUpdateButton");
			WaitForTheLibrary(run);
			// The update rewrites 202.xml with the new step's name and leaves the library with the
			// single project 101.
			Assert.Contains("<Value>Shaft</Value>", File.ReadAllText(Stored("101", "XMLs", "202.xml")));
			run.Drive("call PlayerViewPreview.OnClickOnPlayer");
			Assert.False(Shown(SIDE_PANEL + "_updateButton"));
			Assert.Equal(new[] { "101" }, Library());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AProjectWhoseExpiryDateHasPassedIsShownExpiredAndCannotBeLaunched()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// Publishing with a 30-day delay before the add stores an expiry date between 29 and
			// 31 days from now, counting 86400 seconds per day.
			Backend(local, HttpMethod.Put, "projects/101/publication/config", "{\"expires\":true,\"delay\":\"30\",\"pwd\":\"\"}");
			StartWithProject(local, run, "GEAR01");
			ProjectListModel stored = ProjectListModel.Load(Stored("LocalProjectLists.json"));
			double now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			Assert.InRange(stored.m_Projects[0].presemptionDate, now + 29 * 86400, now + 31 * 86400);

			// thirty-one days later, as the date stored with the project says
			stored.m_Projects[0].presemptionDate = now - 86400;
			stored.Save(Stored("LocalProjectLists.json"));
			run.Restart();
			run.Start(SceneList.Preview, 2f);
			// With the stored date set to a day ago, the merged list marks the project Obsolete,
			// the panel shows it as expired, and launching it opens no sequence list.
			Assert.Equal(ProjectModel.ProjectState.Obsolete, LocalProjectsManager.Instance.GetMergedList().m_Projects[0].m_State);
			run.Drive("call PlayerViewPreview.OnClickOnPlayer");
			Assert.True(Shown(SIDE_PANEL + "_expired"));
			Assert.False(GameObject.Find(SIDE_PANEL + "_launchButtonVR").GetComponent<Button>().interactable);
			run.Drive("call " + SIDE_PANEL + "PlayerViewPreview.OnClickOnPlayer");
			run.Wait(0.5f);
			Assert.False(Shown(SEQUENCES + "Sequence0"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AddingRefusesAnUnknownCodeAndAPublicationWithoutContract()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Preview, 2f);
			// Nothing is granted here. An unknown code gets its message, and validating the popup
			// closes it before the next add.
			AddProject(run, "NOPE42");
			Assert.Equal("Unknown publication code.", Text(POPUP + "_messageText"));
			run.Drive("call MessagePopupView.OnClickValidatePopup");

			AddProject(run, "GEAR01");
			// Without the contract, the known code is refused after its check: the loading screen
			// is gone, the library is still empty and no project folder is written.
			Assert.Equal("This project cannot be opened in this application.", Text(POPUP + "_messageText"));
			Assert.False(AbstractView.AbstractInstance.IsLoadingScreen);
			Assert.True(Shown(SELECTION + "_firstTimePopup"));
			Assert.Empty(Library());
			Assert.False(Directory.Exists(Stored("101")));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void APasswordIsAskedAndCheckedBeforeTheDownload()
	{
		using (SceneRunner run = new SceneRunner())
		{
			// a library from a server that granted the contract
			using (LocalServer before = new LocalServer())
				StartWithProject(before, run, "GEAR01");
			using (LocalServer local = new LocalServer())
			{
				Backend(local, HttpMethod.Put, "players/101/sequences/202", "{\"name\":\"Maintenance\",\"steps\":[{\"id\":0,\"name\":\"Shaft\",\"xml\":\"\",\"medias\":[],\"annotations\":[]}]}");
				Backend(local, HttpMethod.Put, "projects/101/publication/config", "{\"expires\":false,\"delay\":\"\",\"pwd\":\"secret\"}");
				run.Restart();
				run.Start(SceneList.Preview, 2f);
				// its update, which asks no password, is refused without the contract; the next add asks it again
				run.Drive("call PlayerViewPreview.OnClickOnPlayer");
				run.Drive("call " + SIDE_PANEL + "PlayerViewPreview.OnClickOnUpdateButton");
				WaitForTheLibrary(run);
				Assert.Equal("This project cannot be opened in this application.", Text(POPUP + "_messageText"));
				run.Drive("call MessagePopupView.OnClickValidatePopup");
				local.Server.Grant("contractUnlimited");
				AddProject(run, "GEAR01");
				// Once the right is granted, adding the password-protected project opens a
				// password popup before any download.
				Assert.True(Shown(POPUP + "_passwordInputField"));
				Assert.Equal("Project password", Text(POPUP + "_titleText"));

				run.Type(POPUP + "_passwordInputField", "wrong");
				run.Drive("call MessagePopupView.OnClickValidatePopup");
				// A wrong password shows the bad-password mark and stores nothing; the right one
				// downloads the project and lists a single card.
				Assert.True(Shown(POPUP + "_badPassword"));
				Assert.Empty(Library());

				run.Type(POPUP + "_passwordInputField", "secret");
				run.Drive("call MessagePopupView.OnClickValidatePopup");
				Assert.True(run.WaitUntil(() => Cards().Length == 1 && !AbstractView.AbstractInstance.IsLoadingScreen));
				Assert.Equal(new[] { "101" }, Library());
				Assert.Empty(run.Exceptions);
			}
		}
	}

	[Fact]
	public void APlayerDeletedFromTheLibraryKeepsTheFilesAManualOfTheLibraryUses()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartWithProject(local, run, "GEAR01");
			// The manual MANU01 uses the files of projects 101 and 102, so deleting the player
			// leaves the manual as the only card but keeps folder 101.
			AddProject(run, "MANU01");
			run.Drive("call PlayerViewPreview.OnClickOnDeletePlayer");
			WaitForTheLibrary(run);
			Assert.Equal(new[] { "Workshop manual" }, Cards());
			Assert.Equal(new[] { "301" }, Library());
			Assert.True(File.Exists(Stored("101", "XMLs", "201.xml")));

			// Deleting the manual, the last project, empties the library and removes every folder,
			// including those the manual used.
			run.Drive("call PlayerViewPreview.OnClickOnDeletePlayer");
			Assert.True(run.WaitUntil(() => Shown(SELECTION + "_firstTimePopup")));
			Assert.False(Directory.Exists(Stored("101")) || Directory.Exists(Stored("102")) || Directory.Exists(Stored("301")));
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region download

	[Fact]
	public void APlayerAndAManualAreDownloadedWithTheirFilesShowingProgressUntilComplete()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("contractUnlimited");
			run.Start(SceneList.Preview, 2f);
			foreach (string code in new[] { "GEAR01", "MANU01" })
			{
				List<string> progress = new List<string>();
				run.Drive("call PlayersSelectionViewPreview.OnEndEditPublicationNumber " + code);
				run.Drive("call PlayersSelectionViewPreview.OnValidatePublicationNumber");
				// The predicate runs on each wait step, so it samples the progress text while it
				// is shown; the first sample must be 0% and the last 100%.
				Assert.True(run.WaitUntil(() =>
				{
					if (Shown("Canvas/_LoadingScreenViewPrefab(Clone)/_progressText"))
						progress.Add(Text("Canvas/_LoadingScreenViewPrefab(Clone)/_progressText"));
					return !AbstractView.AbstractInstance.IsLoadingScreen;
				}));
				Assert.Equal("0%", progress.First());
				Assert.Equal("100%", progress.Last());
			}
			Assert.True(run.WaitUntil(() => Cards().Length == 2));
			Assert.Equal(new[] { "Gearbox", "Workshop manual" }, Cards());
			Assert.Equal(new[] { "101", "301" }, Library());
			// Adding the manual 301 also stores the files of sequence 203 from project 102, which
			// the manual uses.
			foreach (string file in new[] { "101/XMLs/SequenceSelection.xml", "101/XMLs/201.xml", "101/XMLs/202.xml", "101/101_langs.csv", "101/101_texts.csv",
				"101/Interface/Medias/cover.png", "101/Models3D/D1000_sd.zip", "101/Models3D/D1000_md.zip", "101/Models3D/D1000_hd.zip", "101/Models3D/Assembly.zip",
				"301/XMLs/SequenceSelection.xml", "301/301_langs.csv", "301/301_texts.csv", "102/XMLs/203.xml", "102/102_texts.csv", "102/Models3D/D1000_sd.zip" })
				Assert.True(File.Exists(Stored(file)), file);
			// Entries of the sequence selection are identified as project|sequence, and the
			// project-selection texts hold a title key for each project.
			Assert.Contains("<Id>101|202</Id>", File.ReadAllText(Stored("101", "XMLs", "SequenceSelection.xml")));
			Assert.Contains("project301_title;Workshop manual", File.ReadAllText(Stored("PROJECT_SELECTION", "PROJECT_SELECTION_texts.csv")));
			// The library is kept last, once it holds both projects.
			KeepLibrary(run);
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region playing

	[Fact]
	public void ASequencePlaysStepByStepWithItsProgressAndMedias()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartWithProject(local, run, "GEAR01");
			OpenFirstProject(run);
			Assert.Equal("Assembly", Text(SEQUENCES + "Sequence0/_title"));
			Assert.Equal("Maintenance", Text(SEQUENCES + "Sequence1/_title"));
			OpenSequence(run, 0);
			Assert.Equal("Assembly", Text(HEADER + "_title"));
			// The loaded model holds three meshes, named by their paths from the scene root.
			Assert.Equal(new[] { "Assembly/Base", "Assembly/Shaft", "Assembly/Cover" }, ModelScene3D.SceneObjects.GetComponentsInChildren<MeshFilter>().Select(f => ModelScene3D.GetRecursiveNamePath(f.gameObject)));
			Assert.Equal("Step 1/2", Text(FOOTER + "_InfoStepPCText"));
			run.Drive("call Footer3DViewPreview.OnClickNextButton");
			Assert.True(run.WaitUntil(() => Text(FOOTER + "_InfoStepPCText") == "Step 2/2"));
			Assert.Equal("Shaft", StepTitle());
			// the project's text language switched: its texts file gives the step's title in German, then back
			run.Drive("broadcast _ON_CLICK_CHANGE_LANG_ 4");
			Assert.True(run.WaitUntil(() => StepTitle() == "Welle"));
			run.Drive("broadcast _ON_CLICK_CHANGE_LANG_ 0");
			Assert.True(run.WaitUntil(() => StepTitle() == "Shaft"));
			run.Drive("call Footer3DViewPreview.OnClickPreviousButton");
			Assert.True(run.WaitUntil(() => Text(FOOTER + "_InfoStepPCText") == "Step 1/2"));
			Assert.Equal("Base", StepTitle());
			// The point-of-interest index is zero-based, so 1 opens step 2, the last one; after it
			// plays, the progress bar is full.
			run.Drive("call ControlerPreview.OnClickPoiButton 1");
			Assert.True(run.WaitUntil(() => Text(FOOTER + "_InfoStepPCText") == "Step 2/2"));
			Assert.True(run.WaitUntil(() => Progress() == 1f));

			// the step of the second sequence lifts the cover: it plays once the avatar stands on its zone
			run.Drive("call Header3DViewPreview.OnClickOnHomeButton");
			Assert.True(run.WaitUntil(() => Shown(SEQUENCES + "Sequence1") && !AbstractView.AbstractInstance.IsLoadingScreen));
			OpenSequence(run, 1);
			float start = CoverHeight();
			// The call starts the step's animation as the avatar reaching its zone would. A pause
			// after 0.5 seconds leaves the cover 5 to 40 units up, and both the height and the
			// progress stay unchanged while paused.
			run.Drive("call ModelPreview.PlayAnimationIfNotAllreadyPlayed");
			run.Wait(0.5f);
			run.Drive("call Footer3DViewPreview.OnClickOnPauseButton");
			Assert.True(Shown(FOOTER + "_PlayPCButton"));
			float paused = CoverHeight();
			float progress = Progress();
			Assert.InRange(paused, start + 5f, start + 40f);
			run.Wait(0.5f);
			Assert.Equal(paused, CoverHeight());
			Assert.Equal(progress, Progress());
			// Played to the end within 3 seconds, the cover stands 50 units above its start and
			// the progress is 1, to three decimals. Replaying restarts the lift from below 40
			// units.
			run.Drive("call Footer3DViewPreview.OnClickOnPlayButton");
			Assert.True(run.WaitUntil(() => Shown(FOOTER + "_ReplayPCButton"), 3f));
			Assert.Equal(start + 50f, CoverHeight(), 3);
			Assert.Equal(1f, Progress(), 3);
			run.Drive("call Footer3DViewPreview.OnClickOnReplayButton");
			run.Wait(0.5f);
			Assert.InRange(CoverHeight(), start, start + 40f);
			Assert.True(Shown(FOOTER + "_PausePCButton"));

			// Opening the step's media shows its picture, which is 8 pixels wide.
			run.Click(FOOTER + "_mediaContainer/Mediacover/_button");
			RawImage picture = GameObject.Find("Canvas/_UI3DVRPrefab(Clone)/_mediaImageDisplay").GetComponent<RawImage>();
			Assert.True(run.WaitUntil(() => picture.texture != null));
			Assert.Equal(8, picture.texture.width);

			// the first sequence opened again, at the same step index: the footer shows its own step
			run.Drive("call Header3DViewPreview.OnClickOnHomeButton");
			Assert.True(run.WaitUntil(() => Shown(SEQUENCES + "Sequence0") && !AbstractView.AbstractInstance.IsLoadingScreen));
			OpenSequence(run, 0);
			Assert.Equal("Step 1/2", Text(FOOTER + "_InfoStepPCText"));
			Assert.Equal("Base", StepTitle());
			Assert.False(Shown(FOOTER + "_mediaContainer/Mediacover"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheSlideshowStartsAndStopsByItsButtonAndStartsAfterTheIdleTime()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// The flag is set before the scene starts so that the idle screen saver is active.
			PlayerPrefs.SetInt("AutoDemoActive", 1);
			StartWithProject(local, run, "GEAR01");
			OpenFirstProject(run);
			OpenSequence(run, 0);
			run.Drive("call ViewPreview.OnClickSlideShowButton");
			// Starting the slideshow on step 1 moves to step 2 and shows the demo-mode mark in the
			// header.
			Assert.True(run.WaitUntil(() => ModelPreview.Instance.IsSlideshowing() && Text(FOOTER + "_InfoStepPCText") == "Step 2/2"));
			Assert.True(Shown(HEADER + "_demoModeInfo"));
			// each step is shown ten seconds at least, then the next one (after the last, the first)
			Idle(10.5f);
			// From the last step, the next slide is step 1.
			Assert.True(run.WaitUntil(() => Text(FOOTER + "_InfoStepPCText") == "Step 1/2"));
			run.Drive("call ViewPreview.OnClickSlideShowButton");
			Assert.True(run.WaitUntil(() => !ModelPreview.Instance.IsSlideshowing()));
			Assert.False(Shown(HEADER + "_demoModeInfo"));

			// two minutes after the sequence opened, with no touch, the screen saver starts it
			Idle(95f);
			Assert.False(ModelPreview.Instance.IsSlideshowing());
			Idle(20f);
			Assert.True(ModelPreview.Instance.IsSlideshowing());
			Assert.True(Shown(HEADER + "_demoModeInfo"));
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region manual

	[Fact]
	public void AManualListsItsSequencesOffersTheNextAtTheEndAndGoesBackToTheListAndTheLibrary()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartWithProject(local, run, "MANU01");
			OpenFirstProject(run);
			Assert.Equal("Assembly", Text(SEQUENCES + "Sequence0/_title"));
			Assert.Equal("Overview", Text(SEQUENCES + "Sequence1/_title"));
			OpenSequence(run, 0);
			// On the last step, going to the next point of interest ends the sequence with a
			// popup.
			run.Drive("call ControlerPreview.OnClickPoiButton 1");
			run.Drive("call ControlerPreview.OnClickNextPoiButton");
			Assert.True(run.WaitUntil(() => Shown(POPUP + "_titleText")));
			Assert.Equal("End of the sequence", Text(POPUP + "_titleText"));

			// the next sequence is the pump's
			run.Drive("call MessagePopupView.OnClickValidatePopup");
			Assert.True(run.WaitUntil(() => Shown(HEADER + "_title") && Text(HEADER + "_title") == "Overview" && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal("Overview", StepTitle());
			// Validating moves on to the manual's next sequence, which comes from project 102;
			// ending it gives the End of the manual popup and then the manual's sequence list.
			Assert.Equal("102", ModelPreview.Instance.ProjectName);
			run.Drive("call ControlerPreview.OnClickNextPoiButton");
			Assert.True(run.WaitUntil(() => Shown(POPUP + "_titleText")));
			Assert.Equal("End of the manual", Text(POPUP + "_titleText"));
			run.Drive("call MessagePopupView.OnClickValidatePopup");
			Assert.True(run.WaitUntil(() => Shown(SEQUENCES + "Sequence1") && !AbstractView.AbstractInstance.IsLoadingScreen));

			// From the manual's list, BackToMainMenu returns to the library, which holds only the
			// manual.
			run.Drive("call ControlerPreview.BackToMainMenu");
			Assert.True(run.WaitUntil(() => Cards().Length == 1 && Shown(SELECTION + "_playersContainer") && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal(new[] { "Workshop manual" }, Cards());
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region from the Global edition

	// the Preview of the manual MANU01 opened from its page in Global, until its list shows that last row
	static void PreviewManual(SceneRunner run, int lastRow)
	{
		// The Preview button of manual 301's page switches scenes. The wait needs row lastRow, so
		// a manual with one more sequence passes a higher index.
		ControlerGlobal.Instance.OpenSequencesPageForManuelId("301");
		SceneRunner.Active<ManuelSequencesPageViewGlobal>().OnClickPreview();
		Assert.True(run.WaitUntil(() => InScene(SceneList.Preview) && Shown(SEQUENCES + "Sequence" + lastRow) && !AbstractView.AbstractInstance.IsLoadingScreen, 30f));
	}

	[Fact]
	public void TheRecorderSettingsOpenPreviewThatRecordsTheSequenceThroughAndEndsBackInGlobal()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			// Opens the recorder settings for sequence 202 and sets a 1280x720 capture before
			// validating.
			run.Drive("call ViewGlobal.ShowOptionsRecorderPopup 202");
			run.Type("Canvas/_optionPopupRecorderPrefab(Clone)/_widthInputField", "1280");
			run.Type("Canvas/_optionPopupRecorderPrefab(Clone)/_heightInputField", "720");
			run.Drive("call RecorderSettingsPopupViewGlobal.OnClickValidate");
			Assert.True(run.WaitUntil(() => InScene(SceneList.Preview) && ModelScene3D.FindSceneObject("Assembly/Cover") != null, 30f));
			Assert.True(run.WaitUntil(() => SceneRunner.Active<RecorderUIViewPreview>() != null));
			// While recording, the minimal header shows its notification, the classic footer is
			// hidden, and the main camera renders into a texture 1280 pixels wide.
			Assert.True(Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_notificationRecord"));
			Assert.False(Shown(FOOTER + "_InfoStepPCText"));
			Assert.Equal(1280, Camera.main.targetTexture.width);
			float start = CoverHeight();
			// The cover reaches its full 50-unit lift within 5 seconds, with 0.001 allowed for
			// float rounding.
			Assert.True(run.WaitUntil(() => CoverHeight() >= start + 50f - 0.001f, 5f));

			// At the end of the recording, the program returns to the Global player page and
			// clears the record flag.
			Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null, 15f));
			Assert.False(My3DplayerManager.Instance.RecordCurrentSequence);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void PreviewFromGlobalBringsTheLibraryUpToDateThenPlaysThePlayerOrTheManual()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			Assert.True(run.WaitUntil(() => !AbstractView.AbstractInstance.IsLoadingScreen, 30f));
			// Sequence 201 is changed once the lists have loaded, so only the Preview opened next
			// can bring it in.
			Backend(local, HttpMethod.Put, "players/101/sequences/201", "{\"name\":\"Fitting\",\"steps\":[{\"id\":0,\"name\":\"Lid\",\"xml\":\"\",\"medias\":[],\"annotations\":[]}]}");

			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			SceneRunner.Active<PlayerSequencesPageViewGlobal>().OnClickPreview();
			Assert.True(run.WaitUntil(() => InScene(SceneList.Preview) && Shown(SEQUENCES + "Sequence0") && !AbstractView.AbstractInstance.IsLoadingScreen, 30f));
			// The update runs before the sequence list is shown: 201.xml already holds the new
			// step, and the list and footer show the new name and the single step.
			Assert.Contains("<Value>Lid</Value>", File.ReadAllText(Stored("101", "XMLs", "201.xml")));
			// the renamed sequence and its new step are titled as the project now names them
			Assert.Equal("Fitting", Text(SEQUENCES + "Sequence0/_title"));
			OpenSequence(run, 0);
			Assert.Equal("Fitting", Text(HEADER + "_title"));
			Assert.Equal("Step 1/1", Text(FOOTER + "_InfoStepPCText"));
			Assert.Equal("Lid", StepTitle());
			run.Drive("call Header3DViewPreview.OnClickOnHomeButton");
			Assert.True(run.WaitUntil(() => Shown(SEQUENCES + "Sequence0") && !AbstractView.AbstractInstance.IsLoadingScreen));
			// Opened from Global, BackToMainMenu goes back to the Global page it came from rather
			// than to the library.
			run.Drive("call ControlerPreview.BackToMainMenu");
			Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<PlayerSequencesPageViewGlobal>() != null));

			// renamed and described again: the manual that holds it lists it so
			Backend(local, HttpMethod.Put, "players/101/sequences/201", "{\"name\":\"Refitting\",\"description\":\"Lid first\"}");
			PreviewManual(run, 1);
			Assert.Equal("Refitting", Text(SEQUENCES + "Sequence0/_title"));
			Assert.Equal("Lid first", Text(SEQUENCES + "Sequence0/_description"));
			run.Drive("call ControlerPreview.BackToMainMenu");
			Assert.True(run.WaitUntil(() => InScene(SceneList.Global) && SceneRunner.Active<ManuelSequencesPageViewGlobal>() != null));

			// a sequence added to the manual is titled too
			Backend(local, HttpMethod.Post, "manuels/301/sequences", "{\"sequence_id\":\"202\"}");
			PreviewManual(run, 2);
			Assert.Equal(new[] { "Refitting", "Overview", "Maintenance" }, Enumerable.Range(0, 3).Select(i => Text(SEQUENCES + "Sequence" + i + "/_title")));
			OpenSequence(run, 1);
			Assert.Equal("Overview", StepTitle());
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion

	#region interfaces

	[Fact]
	public void TheClassicAndMinimalInterfacesSwitchBothWaysAndTheOptionsPopupShowsTheEdges()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			StartWithProject(local, run, "GEAR01");
			OpenFirstProject(run);
			OpenSequence(run, 1);
			// The minimal interface hides the classic header and footer.
			run.Drive("call ViewPreview.ActiveMinimalUI");
			Assert.True(Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_titleMinimalLanguageText"));
			Assert.False(Shown(FOOTER + "_InfoStepPCText"));
			Assert.False(Shown(HEADER + "_title"));
			// another sequence, from the list: the minimal footer shows its first step
			void ReopenFromList(int index, string firstTitle)
			{
				// Broadcasting the home event leads back to the sequence list, as the header's
				// home button would.
				run.Drive("broadcast _ON_CLICK_HOME_BUTTON_");
				Assert.True(run.WaitUntil(() => Shown(SEQUENCES + "Sequence" + index) && !AbstractView.AbstractInstance.IsLoadingScreen));
				run.Drive("call " + SEQUENCES + "Sequence" + index + "/SequenceViewPreview.OnClickOnSequence");
				Assert.True(run.WaitUntil(() => !AbstractView.AbstractInstance.IsLoadingScreen && ModelPreview.Instance.Scene.GetCurrentPOIindex() == 0));
				Assert.True(run.WaitUntil(() => Text("Canvas/_FooterHeaderMinimalPrefab(Clone)/_nextTitleMinimalLanguageText") == firstTitle));
			}
			ReopenFromList(0, "Base");
			Assert.False(Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_mediaContainer/Mediacover"));
			// back to the one-step sequence: the second step's button is hidden
			Assert.True(Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_stepsContainer/_stepProgressBar(Clone)"));
			ReopenFromList(1, "Cover");
			Assert.False(Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_stepsContainer/_stepProgressBar(Clone)"));
			// The options button toggles the popup, so the check compares against the state before
			// the click.
			bool options = Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_popupOptions");
			run.Drive("call FooterHeaderMinimalViewPreview.OnClickOnOptionsButton");
			Assert.NotEqual(options, Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_popupOptions"));

			run.Drive("call FooterHeaderMinimalViewPreview.OnClickOnSwitchFullInterfaceButton");
			// each footer hears a change of the measure unit once, however often it was hidden and shown
			Delegate[] unitListeners = Messenger.eventTable["_UPDATE_MEASURE_UNIT_"].GetInvocationList();
			// Each registered target must appear once in the invocation list, so no footer has
			// subscribed twice.
			Assert.Equal(unitListeners.Length, unitListeners.Select(listener => listener.Target).Distinct().Count());
			Assert.True(Shown(FOOTER + "_InfoStepPCText"));
			Assert.True(Shown(HEADER + "_title"));
			Assert.False(Shown("Canvas/_FooterHeaderMinimalPrefab(Clone)/_titleMinimalLanguageText"));

			run.Drive("call Header3DViewPreview.OnClickOnOptionsButton");
			Assert.True(Shown("Canvas/_OptionsPopupViewPrefab(Clone)/_toggleShowEdge"));
			run.Click("Canvas/_OptionsPopupViewPrefab(Clone)/_toggleShowEdge");
			// Showing edges adds an Edge child to the Shaft mesh, active, and sets ShowEdge on
			// My3DplayerManager.
			Assert.True(run.WaitUntil(() => ModelScene3D.FindSceneObject("Assembly/Shaft").transform.Find("Edge") != null));
			Assert.True(ModelScene3D.FindSceneObject("Assembly/Shaft").transform.Find("Edge").gameObject.activeInHierarchy);
			Assert.True(My3DplayerManager.Instance.ShowEdge);
			Assert.Empty(run.Exceptions);
		}
	}

	#endregion
}
