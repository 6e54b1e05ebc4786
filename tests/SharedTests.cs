/*
 * Each test starts an edition's scene in a fresh SceneRunner, sometimes inside a LocalServer so
 * the server settings reach the in-process server. It drives the scene with driver lines such as
 * key, click, call and broadcast, then reads the outcome from objects found by their hierarchy
 * path, from PlayerPrefs or from the captured console output. Settings meant to outlast a start
 * are checked after Restart, which starts the program again on the same data folder, and every
 * test ends by asserting that no exception was logged.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// What every edition shares: the interface language, the popups, quality and screen options, quitting, the
/// statistics, the memory check and the user's settings kept in PlayerPrefs from one start to the next.
/// </summary>
public class SharedTests
{
	/// <summary>
	/// Path prefixes of the cloned message and options popups under the Canvas; a child's name is
	/// appended to form the full path given to GameObject.Find.
	/// </summary>
	const string POPUP = "Canvas/_MessagePopupPrefab(Clone)/";
	const string OPTIONS = "Canvas/_OptionsPopupViewPrefab(Clone)/";

	/// <summary>
	/// Reads a TextMeshPro text when the object has one, else the legacy UI Text; a path that finds
	/// nothing, or an object with neither component, throws a NullReferenceException and fails the
	/// test rather than returning null.
	/// </summary>
	static string Text(string path)
	{
		GameObject found = GameObject.Find(path);
		TMP_Text tmp = found.GetComponent<TMP_Text>();
		return tmp != null ? tmp.text : found.GetComponent<Text>().text;
	}

	/// <summary>
	/// False both for a missing object and for an inactive one, so it can be asserted on popups
	/// that have closed or were never built.
	/// </summary>
	static bool Shown(string path)
	{
		GameObject found = GameObject.Find(path);
		return found != null && found.activeInHierarchy;
	}

	static bool On(string path)
	{
		return GameObject.Find(path).GetComponent<Toggle>().isOn;
	}

	// the title of the quit prompt that Escape opens
	static string QuitTitle(SceneRunner run)
	{
		// 0.1 s is six frames at the runner's 60 per second, stepped so the prompt exists before
		// its title is read.
		run.Drive("key Escape");
		run.Wait(0.1f);
		return Text(POPUP + "_titleText");
	}

	[Fact]
	public void TheInterfaceLanguageChosenInTheOptionsSwitchesTheTextsOnScreenAndIsKept()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Global);
			Assert.Equal("Quit", QuitTitle(run));
			// Sent while the prompt is open: the texts already on screen switch to French without
			// reopening it, as the next asserts check.
			run.Drive("broadcast _ON_CLICK_CHANGE_INTERN_LANG_ 0");
			Assert.Equal("Quitter", Text(POPUP + "_titleText"));
			Assert.Equal("Annuler", Text(POPUP + "_cancelText"));

			// Restart keeps only the data folder, so the French title must come back from the
			// stored InternLang value.
			run.Restart();
			run.Start(SceneList.Global);
			Assert.Equal("Quitter", QuitTitle(run));
			Assert.Equal("0", PlayerPrefs.GetString("InternLang"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheSystemLanguageIsTakenAtTheFirstStart()
	{
		// The UI culture is process-wide, so the finally block puts it back before later tests,
		// which run one at a time, start.
		CultureInfo culture = CultureInfo.CurrentUICulture;
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			using (SceneRunner run = new SceneRunner())
			{
				run.Start(SceneList.ExternalViewer);
				Assert.Equal("Quitter", QuitTitle(run));
				Assert.False(PlayerPrefs.HasKey("InternLang"));
				Assert.Empty(run.Exceptions);
			}
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	[Theory]
	[InlineData(SceneList.Global)]
	[InlineData(SceneList.Preview)]
	[InlineData(SceneList.ExternalViewer)]
	public void TheQuitPromptQuitsOrStays(string edition)
	{
		using (SceneRunner run = new SceneRunner())
		{
			// Two seconds, 120 frames, let each edition finish its start before Escape is pressed.
			run.Start(edition, 2f);
			Assert.Equal("Quit", QuitTitle(run));
			run.Drive("call MessagePopupView.OnClickCancelPopup");
			Assert.False(Shown(POPUP + "_titleText"));
			// The quit is detected as the text Quit 0 in the console output the runner captures;
			// cancelling must not print it.
			Assert.DoesNotContain("Quit 0", run.Output.ToString());

			QuitTitle(run);
			run.Drive("call MessagePopupView.OnClickValidatePopup");
			Assert.Contains("Quit 0", run.Output.ToString());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void F11SwitchesBetweenFullScreenAndWindowed()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Preview);
			// Works from whichever mode the screen starts in: if it starts full screen, windowed
			// is false, the first F11 must make fullScreen false and the second true again.
			bool windowed = !Screen.fullScreen;
			run.Drive("key F11");
			Assert.Equal(windowed, Screen.fullScreen);
			run.Drive("key F11");
			Assert.Equal(!windowed, Screen.fullScreen);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheQualityFollowsTheLKeyAndTheOptionsInTheStepsEditor()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			GlobalModelManager.Instance.SetPlayerId("101");
			ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
			// The editor counts as ready once its scene objects exist and the loading screen is
			// gone; half a second more, 30 frames, is stepped before the first key.
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			run.Wait(0.5f);

			run.Drive("key L");
			Assert.True(My3DplayerManager.Instance.PerformanceSettings);
			run.Drive("call ViewEditor.ShowOptionsPopup");
			Assert.True(On(OPTIONS + "_togglePerformance"));
			run.Click(OPTIONS + "_toggleAntiAliasing");
			Assert.False(My3DplayerManager.Instance.AntiAliasinSettings);
			run.Click(OPTIONS + "_togglePerformance");
			Assert.False(My3DplayerManager.Instance.PerformanceSettings);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheUserSettingsAreKeptAcrossTwoStarts()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Global);
			run.Drive("broadcast _ON_CLICK_CHANGE_INTERN_LANG_ 0");
			run.Drive("call ViewGlobal.ShowOptionsPopup");
			run.Click(OPTIONS + "_togglePerformance");
			run.Click(OPTIONS + "_toggleAntiAliasing");
			run.Drive("call ViewGlobal.ShowOptionsPopupGlobal");
			run.Drive("call OptionsPopupGlobal.OnClickOnDoNotShowAgain true");

			run.Restart();
			run.Start(SceneList.Global);
			run.Drive("call ViewGlobal.ShowOptionsPopup");
			// Each setting must now come from what the first start stored: performance on,
			// anti-aliasing off, the news toggle on and the shortcuts text in French.
			Assert.True(On(OPTIONS + "_togglePerformance"));
			Assert.False(On(OPTIONS + "_toggleAntiAliasing"));
			run.Drive("call ViewGlobal.ShowOptionsPopupGlobal");
			Assert.True(On("Canvas/_OptionsPopupGlobalPrefab(Clone)/_toggleShowNews"));
			Assert.Contains("raccourcis", Text("Canvas/_OptionsPopupGlobalPrefab(Clone)/_shortcutsText"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheStatisticsOfTheEditionsReachTheStatisticsServer()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			// Statistics[0] is read once the count reaches 1 and Statistics[1] once it reaches 2,
			// so each entry is checked against the tool opened just before it.
			Assert.True(run.WaitUntil(() => local.Server.Statistics.Count == 1));
			// The body is matched as text, so the key and value must appear exactly as quoted,
			// with no spaces around the colon.
			Assert.Contains("\"tool_name\":\"Global Editor\"", local.Server.Statistics[0]);
			Assert.Contains("\"product_name\":\"my3dplayer\"", local.Server.Statistics[0]);

			GlobalModelManager.Instance.SetPlayerId("101");
			ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
			Assert.True(run.WaitUntil(() => local.Server.Statistics.Count == 2));
			Assert.Contains("\"tool_name\":\"StepEditor\"", local.Server.Statistics[1]);
			Assert.Contains("Statistic: ", run.Output.ToString());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheMemoryCheckWarnsAtTheThresholdShowsItsPopupOutOfMemoryAndThenStops()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Preview, 2f);
			int thresholds = 0, outOfMemory = 0;
			My3DplayerManager.Instance.SubscribeThresholdMemoryReachedWebgl(() => thresholds++, 1);
			My3DplayerManager.Instance.SubscribeOutOfMemoryWebgl(() => outOfMemory++);
			Assert.True(run.WaitUntil(() => thresholds == 1));
			Assert.Contains("Memory threshold detected", run.Output.ToString());
			Assert.InRange(My3DplayerManager.Instance.GetLastMemoryWebglValue(), 2u, 1800u);
			Assert.False(Shown(POPUP + "_titleText"));

			// The out of memory answer is immediate, but its callback and the File too heavy popup
			// with its Copy button are only checked after 0.2 s of frames.
			Assert.True(My3DplayerManager.Instance.IsOutOfMemoryWebgl(1));
			run.Wait(0.2f);
			Assert.Equal(1, outOfMemory);
			Assert.Equal("File too heavy", Text(POPUP + "_titleText"));
			Assert.Equal("Copy", Text(POPUP + "_validateText"));

			// past the limit the check no longer runs, so no new threshold is reported
			My3DplayerManager.Instance.SubscribeThresholdMemoryReachedWebgl(() => thresholds++, 1);
			run.Wait(0.5f);
			Assert.Equal(1, thresholds);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheHelpPopupOpensOnTheFirstVisitOfItsPageOnly()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			Assert.True(run.WaitUntil(() => SceneRunner.Active<HelpPopupView>() != null));
			run.Drive("call HelpPopupView.OnClickCloseButton");
			run.Wait(0.1f);
			Assert.Null(SceneRunner.Active<HelpPopupView>());
			// Closing the popup stores 1 under the page's help key, and the second visit below
			// must then find no popup.
			Assert.Equal(1, PlayerPrefs.GetInt("GlobalSequencesInputFieldPageHelp"));

			ControlerGlobal.Instance.OpenSequencesPageForPlayerId("101");
			run.Wait(2f);
			Assert.Null(SceneRunner.Active<HelpPopupView>());
			Assert.Empty(run.Exceptions);
		}
	}
}
