/*
 * Each test runs the Global scene against a LocalServer. It grants the editor right, logs in as
 * the demo user and opens either the steps editor on player 101's sequence 201 or the model viewer
 * on player 102. It then acts through driver commands (`call`, `mouse`, `key`, `drag`, `scroll`,
 * `type`) and checks both the live scene and the JSON or XML the back end now holds. Restart keeps
 * the same server, so a reload shows what was saved.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of the steps editor and the model viewer opened from Global behind the granted editor right:
/// steps, selection, camera, step animations, medias and annotations, the default state.
/// </summary>
public class EditorJobsTests
{
	// logs in with the editor right granted and opens the steps editor on the seed player's first sequence
	static void OpenStepsEditor(LocalServer local, SceneRunner run)
	{
		// The right is granted on the server before the scene starts and the user logs in, and
		// player 101 is set before sequence 201 is opened for that current player.
		local.Server.Grant("canUseEditorFatClient");
		run.Start(SceneList.Global);
		run.LogIn("demo", "demo1234");
		GlobalModelManager.Instance.SetPlayerId("101");
		ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
		// WaitUntil's result is asserted, so a load that never ends (scene objects still null or
		// the loading screen still up) fails the test instead of running on.
		Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
		// the camera frames the model
		run.Wait(1f);
	}

	// the sequence as the back end holds it
	static JObject ServerSequence(SceneRunner run)
	{
		string text = null;
		// The answer comes through the callback, and WaitUntil polls until text is set. Each call
		// asks the back end again, so it sees the latest save.
		ResourcesManager.backendCommunicator.GetSequence("101", "201", answer => text = answer);
		Assert.True(run.WaitUntil(() => text != null));
		return JObject.Parse(text);
	}

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<TextMeshProUGUI>().text;
	}

	[Fact]
	public void StepsAreVisitedCreatedSavedRestoredAndDeleted()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			// Step index 1 is the second of the two seed steps, hence the footer 2 / 2.
			run.Drive("call ControlerEditor.LoadPOI 1");
			run.Wait(0.5f);
			Assert.Equal("2 / 2", Text("Canvas/_StepsFooterPrefab(Clone)"));

			// The new step goes in at index 1. The back end then holds three steps, the footer
			// reads 2 / 3, Shaft moves to index 2 and the ids run 0, 1, 2.
			run.Drive("call ControlerEditor.CreateNewPoiAtPosition 1");
			Assert.True(run.WaitUntil(() => ServerSequence(run)["steps"].Count() == 3));
			run.Wait(0.5f);
			Assert.Equal("2 / 3", Text("Canvas/_StepsFooterPrefab(Clone)"));
			// The filter keeps only the two seed titles, so this checks that Base still comes
			// before Shaft, whatever the new step is titled.
			Assert.Equal(new[] { "Base", "Shaft" }, ModelEditor.Instance.Scene.m_poisModel.Select(p => p.m_sceneMarkerModel.CheckPOITitle()).Where(t => t == "Base" || t == "Shaft"));
			Assert.Equal(new[] { "0", "1", "2" }, ModelEditor.Instance.Scene.m_poisModel.Select(p => p.m_id));

			// the camera view of the new step is saved with it; a change made after the save is undone by the restore
			run.Drive("call ControlerEditor.SaveCurrentCamPos");
			run.Drive("call ControlerEditor.SaveCurrentPOI");
			run.Drive("call ControlerEditor.UpdateBackUpCurrentPoi");
			run.Wait(0.5f);
			JObject saved = ServerSequence(run);
			Assert.Contains("<Position>", (string)saved["steps"][1]["xml"]);
			Assert.Equal("Shaft", (string)saved["steps"][2]["name"]);
			// Fixing the camera on Shaft would set a target name; after the restore that name is
			// empty again.
			run.Drive("call ControlerEditor.FixCameraOn Assembly/Shaft");
			run.Drive("call ControlerEditor.RestoreCurrentPoi");
			Assert.Equal("", ModelEditor.Instance.Scene.CurrentPOI.m_sceneCameraModel.m_cameraPositions[0].m_targetObjectName);

			// DeletePoi 1 1 removes the new step. The back end is back to Base and Shaft, the
			// footer reads 1 / 2 and the ids close up to 0, 1.
			run.Drive("call ControlerEditor.DeletePoi 1 1");
			Assert.True(run.WaitUntil(() => ServerSequence(run)["steps"].Count() == 2));
			run.Wait(0.5f);
			Assert.Equal("1 / 2", Text("Canvas/_StepsFooterPrefab(Clone)"));
			Assert.Equal(new[] { "Base", "Shaft" }, ServerSequence(run)["steps"].Select(s => (string)s["name"]));
			Assert.Equal(new[] { "0", "1" }, ModelEditor.Instance.Scene.m_poisModel.Select(p => p.m_id));
			Assert.Empty(run.Exceptions);
		}
	}

	// where the part is seen on the screen
	static string ScreenPoint(string part)
	{
		// Projects the centre of the part's renderer bounds through the main camera and keeps x
		// and y, separated by a space, in the form the driver's `mouse` command reads; depth is
		// dropped.
		Vector3 point = Camera.main.WorldToScreenPoint(ModelScene3D.FindSceneObject(part).GetComponent<Renderer>().bounds.center);
		return point.x + " " + point.y;
	}

	static string[] Selection()
	{
		return AbstractControler.AbstractInstance.GetSelectionList().Select(e => e.GetName()).ToArray();
	}

	[Fact]
	public void PartsAreSelectedInTheViewAndTheTreeHiddenShownAndShowTheirMetadataAndMenu()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			const string tree = "Canvas/_TreeViewPrefab(Clone)/_nodesContainer/";
			run.Drive("call TreeView.FoldUpTreeListView false");
			run.Drive("mouse " + ScreenPoint("Assembly/Shaft"));
			run.Wait(0.1f);
			Assert.Equal(new[] { "Shaft" }, Selection());
			Assert.NotNull(GameObject.Find(tree + "NodeShaft/_selectedBackground"));
			// Holding LeftControl across the second click adds Cover to the selection instead of
			// replacing Shaft, and the list keeps the click order.
			run.Drive("key LeftControl down");
			run.Drive("mouse " + ScreenPoint("Assembly/Cover"));
			run.Drive("key LeftControl up");
			Assert.Equal(new[] { "Shaft", "Cover" }, Selection());
			// A click at 40,40 hits no part and clears the selection; a click on a tree node's
			// button then selects that part alone.
			run.Drive("mouse 40 40");
			Assert.Empty(Selection());
			run.Click(tree + "NodeCover/_selectButton");
			Assert.Equal(new[] { "Cover" }, Selection());

			// hidden, the part is no longer seen nor hit, and the step holds it hidden; Tab shows it again
			run.Drive("call ControlerEditor.HideShowObjectSelected");
			Renderer cover = ModelScene3D.FindSceneObject("Assembly/Cover").GetComponent<Renderer>();
			Assert.False(cover.enabled);
			Assert.False(GameObject.Find(tree + "NodeCover/_visibilityToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
			run.Drive("call ControlerEditor.SaveCurrentPOI");
			run.Wait(0.5f);
			// The regex's `.` does not cross line breaks, so the Cover name and a later IsMasked
			// false must sit on one line of the step XML.
			Assert.Matches("<ObjectName>Assembly/Cover</ObjectName>.*<IsMasked>false</IsMasked>", (string)ServerSequence(run)["steps"][0]["xml"]);
			// with the pointer out of the tree, Tab is the shortcut
			run.Drive("mouse 40 40 none");
			run.Drive("key Tab");
			Assert.True(cover.enabled);

			run.Drive("call ViewEditor.ShowMetadataForCurrentSelectedobject");
			Assert.Contains("PartNumber: P-300", Text("Canvas/MetadataPopups/_MetadataPopupPrefab(Clone)/_contentText"));

			// a right click on a part selects it and opens the menu of its actions
			run.Drive("mouse " + ScreenPoint("Assembly/Shaft") + " right");
			run.Wait(0.1f);
			Assert.Equal(new[] { "Shaft" }, Selection());
			Assert.True(AbstractView.AbstractInstance.IsPopupVisible());
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheCameraOrbitsPansZoomsTakesTheSideViewsCentresAndIsSavedWithTheStep()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			Transform target = GameObject.Find("CameraTarget").transform;
			Transform camera = Camera.main.transform;
			// A 200-pixel left drag to the right orbits, turning the target's yaw to somewhere
			// between 1 and 90 degrees; the same drag with the right button pans it towards lower
			// x.
			run.Drive("drag 900 500 1100 500");
			run.Wait(0.5f);
			Assert.InRange(target.eulerAngles.y, 1f, 90f);
			Vector3 before = target.position;
			run.Drive("drag 100 500 300 500 right");
			Assert.True(target.position.x < before.x);
			float distance = camera.localPosition.z;
			run.Drive("scroll 3");
			run.Wait(0.1f);
			Assert.True(camera.localPosition.z > distance);
			run.Drive("key Alpha2");
			run.Wait(1f);
			// Precision 1 rounds both values to one decimal, so a yaw of 179.96 passes as 180.0
			// while 179.94 fails as 179.9; the one-second wait gives the move to the side view
			// time to end.
			Assert.Equal(180f, target.eulerAngles.y, 1);

			// F centres the model, C the selection; a part given by its path is centred too
			run.Drive("key F");
			run.Wait(1f);
			Bounds model = ModelEditor.Instance.GetCurrentModelLimits().GetBoundsLimits();
			// F puts the target on the centre of the model's bounds; C, after Cover is clicked,
			// puts it on the centre of Cover's bounds.
			Assert.Equal(model.center, target.position);
			run.Drive("mouse " + ScreenPoint("Assembly/Cover"));
			run.Drive("key C");
			run.Wait(1f);
			Vector3 cover = ModelScene3D.FindSceneObject("Assembly/Cover").GetComponent<Renderer>().bounds.center;
			Assert.Equal(cover, target.position);
			// This path starts at SceneObjects, and the target lands on Shaft's transform position
			// rather than on a bounds centre.
			run.Drive("call ControlerEditor.CenterToThisObject SceneObjects/Assembly/Shaft");
			run.Wait(1f);
			Assert.Equal(ModelScene3D.FindSceneObject("Assembly/Shaft").transform.position, target.position);

			// the view is the step's; fixed on a part, it follows the part
			run.Drive("call ControlerEditor.SaveCurrentCamPos");
			Assert.True(GameObject.Find("Canvas/_NotificationPrefab(Clone)").activeSelf);
			run.Drive("call ControlerEditor.FixCameraOn Assembly/Shaft");
			run.Drive("call ControlerEditor.SaveCurrentPOI");
			run.Wait(0.5f);
			// The saved view must hold x 0 (or -0), a yaw of 180 with any decimals, and Shaft as
			// target, in that order.
			Assert.Matches("<CameraPosition><x>-?0</x><y>180[.0-9]*</y>.*<TargetName>Assembly/Shaft</TargetName>", (string)ServerSequence(run)["steps"][0]["xml"]);
			ModelScene3D.FindSceneObject("Assembly/Shaft").transform.position += Vector3.up;
			run.Wait(0.1f);
			// Once Shaft is moved one unit up, the fixed camera's target follows it within 0.1 s.
			Assert.Equal(ModelScene3D.FindSceneObject("Assembly/Shaft").transform.position, target.position);

			// the seed player opens again on its saved view
			run.Restart();
			OpenStepsEditor(local, run);
			Assert.Equal(180f, GameObject.Find("CameraTarget").transform.eulerAngles.y, 1);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AMoveAColourAndATransparencyBecomeTheStepsAnimationsThatPlayPauseAndStop()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			Transform shaft = ModelScene3D.FindSceneObject("Assembly/Shaft").transform;
			Vector3 start = shaft.position;
			run.Drive("mouse " + ScreenPoint("Assembly/Shaft"));
			// The click makes Shaft the selection, and this call adds it to the objects the step
			// animates.
			run.Drive("call ControlerEditor.AddAllSelectObjectsToAnimationSelectedObjects");
			run.Drive("call ViewEditor.OpenPropertyManagerPanel Animation");
			run.Drive("call TransformGizmo.Translate 0 0.1 0");
			// 40 gives an alpha of 0.6 at once (1 − 40 / 100), so the value reads as a
			// transparency percentage.
			run.Drive("call AlphaAnimationTabViewEditor.OnValidateAlphaValue 40");
			Assert.Equal(0.6f, shaft.GetComponent<Renderer>().material.color.a, 3);
			run.Drive("mouse " + ScreenPoint("Assembly/Cover") + " right");
			run.Drive("call RightClickPopup.OnClickColorButton");
			run.Wait(0.1f);
			run.Drive("call UIColorPanel.OnClickColorPresetButton 0 0 255 255");
			Assert.Equal(Color.blue, ModelScene3D.FindSceneObject("Assembly/Cover").GetComponent<Renderer>().material.color);
			run.Drive("call ControlerEditor.SaveCurrentPOI");
			run.Wait(0.5f);
			// The translation's y may be 0.1 or a float just under it (0.0999...). The Shaft
			// material entry with alpha 0.6 must come before the Cover's.
			Assert.Matches("<Translate>.*<Translation><x>0</x><y>0.(1|0999)[0-9]*</y>.*<Material>.*<ObjectName>Assembly/Shaft</ObjectName>.*<a>0.6</a>.*<Material>.*<ObjectName>Assembly/Cover</ObjectName>", (string)ServerSequence(run)["steps"][0]["xml"]);

			// played, the part moves from where it was; paused, it waits; stopped, it is back
			run.Drive("call PropertyManagerViewEditor.OnClickPlayAnimation");
			run.Wait(0.5f);
			// Half a second in, the move is partway: between 0.01 and 0.09 of its 0.1 rise above
			// the start.
			Assert.InRange(shaft.position.y, start.y + 0.01f, start.y + 0.09f);
			run.Drive("call PropertyManagerViewEditor.OnClickPauseAnimation");
			float paused = shaft.position.y;
			run.Wait(0.5f);
			Assert.Equal(paused, shaft.position.y);
			// A second pause call resumes the animation. A second later the move has ended at
			// start + 0.1 (to 4 decimals) and the play button is there again.
			run.Drive("call PropertyManagerViewEditor.OnClickPauseAnimation");
			run.Wait(1f);
			Assert.Equal(start.y + 0.1f, shaft.position.y, 4);
			Assert.NotNull(GameObject.Find("Canvas/_PropertyManagerPrefab(Clone)/_playAnimationButton"));
			run.Drive("call PropertyManagerViewEditor.OnClickPlayAnimation");
			run.Wait(0.5f);
			run.Drive("call PropertyManagerViewEditor.OnClickStopAnimation");
			Assert.Equal(start, shaft.position);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AStepsMediasAreUploadedAndRemovedAndItsAnnotationsAddedAndRemoved()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			const string panel = "Canvas/_PropertyManagerPrefab(Clone)/";
			string photo = System.IO.Path.Combine(run.DataFolder, "photo.png");
			System.IO.File.WriteAllBytes(photo, new byte[] { 1, 2, 3 });
			run.Drive("call ViewEditor.OpenPropertyManagerPanel Media");
			run.Drive("call ModelEditor.AddMediaFromPathToCurrentPOI " + photo);
			Assert.True(run.WaitUntil(() => ServerSequence(run)["steps"][0]["medias"].Count() == 1));
			Assert.Equal("photo.png", (string)ServerSequence(run)["steps"][0]["medias"][0]["name"]);
			Assert.Equal("1", Text(panel + "_mediasCountText"));
			Assert.NotNull(GameObject.Find(panel + "_mediaPanel/Mediaphoto"));
			// Removal at index 0 updates the panel at once; the back end shows no media after the
			// save below.
			run.Drive("call PropertyManagerViewEditor.OnClickRemoveMedia 0");
			Assert.Equal("0", Text(panel + "_mediasCountText"));
			Assert.Null(GameObject.Find(panel + "_mediaPanel/Mediaphoto"));

			run.Drive("call PropertyManagerViewEditor.OnClickAddAnnotation");
			Assert.True(run.WaitUntil(() => Text(panel + "_annotationsCountText") == "1"));
			run.Drive("call ControlerEditor.SaveCurrentPOI");
			run.Wait(0.5f);
			JToken step = ServerSequence(run)["steps"][0];
			Assert.Empty(step["medias"]);
			Assert.Single(step["annotations"]);
			run.Drive("call PropertyManagerViewEditor.OnClickRemoveAnnotation 0");
			Assert.Equal("0", Text(panel + "_annotationsCountText"));
			run.Wait(0.5f);
			// The annotation's removal reaches the back end without a SaveCurrentPOI; half a
			// second is allowed for it.
			Assert.Empty(ServerSequence(run)["steps"][0]["annotations"]);
			Assert.Empty(run.Exceptions);
		}
	}

	// logs in with the editor right granted and opens the model viewer on the seed player "Pump"
	static void OpenModelViewer(LocalServer local, SceneRunner run)
	{
		local.Server.Grant("canUseEditorFatClient");
		run.Start(SceneList.Global);
		run.LogIn("demo", "demo1234");
		ControlerGlobal.Instance.OpenModelViewerSceneForPlayer("102");
		Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
		run.Wait(1f);
	}

	[Fact]
	public void TheModelViewersDefaultStateIsSavedAndFoundAgainAtTheNextLoad()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenModelViewer(local, run);
			// Each setting should come back from the default state: unit cm, Shaft green (0 255 0
			// 255), sky Sky3, light intensity 0.5, and the model's y position 0.2 typed into the
			// appearance panel.
			run.Drive("call ControlerEditor.SetMeasureUnit cm");
			run.Drive("mouse " + ScreenPoint("Assembly/Shaft") + " right");
			run.Drive("call RightClickPopup.OnClickColorButton");
			run.Drive("call UIColorPanel.OnClickColorPresetButton 0 255 0 255");
			run.Drive("call ViewEditor.OpenPropertyManagerPanel Environment");
			run.Drive("call UIEnvironmentPanel.OnClickEnv2DPresetButton Sky3");
			run.Drive("call UILightPanel.OnIntensityChanged 0.5");
			run.Drive("call ViewEditor.OpenPropertyManagerPanel Appearance");
			run.Type("Canvas/_PropertyManagerPrefab(Clone)/_appearancePanel/_positionYInputField", "0.2");
			// Half a second after this call, the state is read back from the back end by player
			// id; the regex also fixes the order of its entries.
			run.Drive("call ModelEditor.SendDefaultStateToBackEnd");
			run.Wait(0.5f);
			string state = null;
			ResourcesManager.backendCommunicator.GetDefaultState("102", answer => state = answer);
			Assert.True(run.WaitUntil(() => state != null));
			Assert.Matches("<Unit>cm</Unit>.*<Glb>.*<Position><x>0</x><y>0.2</y>.*<Intensity>0.5</Intensity>.*<ObjectName>Assembly/Shaft</ObjectName>.*<g>1</g>.*<Skybox>Sky3</Skybox>", state);

			run.Restart();
			OpenModelViewer(local, run);
			// After the restart each setting is back: the unit, the colour, the skybox texture's
			// name, the light intensity and the Assembly root's local y.
			Assert.Equal(MeasureUnit.cm, AbstractControler.AbstractInstance.GetCurrentUnitMeasure());
			Assert.Equal(Color.green, ModelScene3D.FindSceneObject("Assembly/Shaft").GetComponent<Renderer>().material.color);
			Assert.Equal("Sky3", RenderSettings.skybox.GetTexture("_Tex").name);
			Assert.Equal(0.5f, Object.FindObjectOfType<Light>().intensity);
			Assert.Equal(0.2f, ModelScene3D.FindSceneObject("Assembly").transform.localPosition.y, 4);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AMediaFileThatCantBeReadEndsInTheUploadErrorAndTheStepKeepsNoMedia()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			// missing.png is never written into the data folder, so the upload cannot read it.
			run.Drive("call ModelEditor.AddMediaFromPathToCurrentPOI " + System.IO.Path.Combine(run.DataFolder, "missing.png"));
			// The test polls until the error popup is active; by then neither the current step nor
			// the back end holds a media.
			Assert.True(run.WaitUntil(() => SceneRunner.Active<MessagePopupView>() != null));
			Assert.Equal("Error", GameObject.Find("Canvas/_MessagePopupPrefab(Clone)/_titleText").GetComponent<TMP_Text>().text);
			Assert.Empty(ModelEditor.Instance.Scene.CurrentPOI._medias);
			Assert.Empty(ServerSequence(run)["steps"][0]["medias"]);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void AStepWhoseBackEndStepIsMissingIsRestoredFromItsBackup()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			// the second step holds the POI of another place, so the POI has no step on the back end
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			// The sequence is read, step 1's XML is replaced by a POI with id 7, and the sequence
			// is written back before the editor opens, so the editor loads the changed sequence.
			ModelBackEndSequence sequence = ModelBackEndSequence.Deserialize(ServerSequence(run).ToString());
			sequence.steps[1].xml = "<POI><Id>7</Id></POI>";
			bool saved = false;
			ResourcesManager.backendCommunicator.UpdateSequence("101", "201", sequence, answer => saved = true);
			Assert.True(run.WaitUntil(() => saved));
			GlobalModelManager.Instance.SetPlayerId("101");
			ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));

			run.Drive("call ControlerEditor.LoadPOI 7");
			run.Wait(0.5f);
			run.Drive("call ControlerEditor.SaveCurrentCamPos");
			// The camera position saved just before is undone: restored from its backup, the POI
			// keeps id 7 and has no camera position.
			run.Drive("call ControlerEditor.RestoreCurrentPoi");
			Assert.Equal("7", ModelEditor.Instance.Scene.CurrentPOI.m_id);
			Assert.Empty(ModelEditor.Instance.Scene.CurrentPOI.m_sceneCameraModel.m_cameraPositions);
			Assert.Empty(run.Exceptions);
		}
	}
}
