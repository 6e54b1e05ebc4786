/*
 * Runs the steps editor, the model viewer and the ExternalViewer end to end through a SceneRunner
 * against a LocalServer, and checks the loaded parts, materials, POIs, metadata, edges, keyboard
 * focus and a language switch. Each test owns both objects in using blocks, so they are disposed
 * when it ends, even after a failed assert. OpenStepsEditor opens sequence 201 of player 101, and
 * Parts lists the loaded meshes by path for comparison. Tests use WaitUntil to wait for the state
 * they check, usually scene objects present and the loading screen gone, and each ends by
 * requiring that the run recorded no exception.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The converted model (download, glb, edges and metadata) in the steps editor, the model viewer and the
/// ExternalViewer, against the servers' stand-in.
/// </summary>
public class EditorTests
{
	// logs in with the editor right granted and opens the steps editor on the seed player's first sequence
	static void OpenStepsEditor(LocalServer local, SceneRunner run)
	{
		local.Server.Grant("canUseEditorFatClient");
		run.Start(SceneList.Global);
		run.LogIn("demo", "demo1234");
		// The player is set before the open call, which takes only the sequence id and acts on the
		// current player.
		GlobalModelManager.Instance.SetPlayerId("101");
		ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
		// Both conditions are needed, since the scene objects can exist while the loading screen
		// is still up; a false result from WaitUntil fails here instead of letting later asserts
		// run on a half-loaded scene.
		Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
	}

	static string[] Parts()
	{
		// MeshFilters come in hierarchy order, so the expected arrays read Base, Shaft, Cover.
		// Children named "Edge" are the edge overlays and are left out, and
		// GetComponentsInChildren without its includeInactive argument skips inactive objects;
		// each remaining one maps to its recursive path, e.g. "Assembly/Shaft".
		return ModelScene3D.SceneObjects.GetComponentsInChildren<MeshFilter>().Where(f => f.gameObject.name != "Edge").Select(f => ModelScene3D.GetRecursiveNamePath(f.gameObject)).ToArray();
	}

	[Fact]
	public void TheStepsEditorLoadsTheModelAndTheSequenceSteps()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			Assert.Equal(new[] { "Assembly/Base", "Assembly/Shaft", "Assembly/Cover" }, Parts());
			MeshFilter shaft = ModelScene3D.FindSceneObject("Assembly/Shaft").GetComponent<MeshFilter>();
			Assert.Equal(24, shaft.sharedMesh.vertexCount);
			// Renderer bounds are in world space, so the height includes the transforms' scale;
			// the float is compared as a double rounded to 3 decimal places.
			Assert.Equal(150f, shaft.GetComponent<Renderer>().bounds.size.y, 3);
			Assert.Equal(new Color(0.8f, 0.55f, 0.2f, 1f), shaft.GetComponent<Renderer>().sharedMaterials[0].color);
			// The POI titles come from the sequence, in order; no POI is titled Cover.
			Assert.Equal(new[] { "Base", "Shaft" }, ModelEditor.Instance.Scene.m_poisModel.Select(poi => poi.m_sceneMarkerModel.CheckPOITitle()));

			// Unfolded first: FindObjectsOfType returns only components on active objects, so node
			// views must be shown to be listed.
			Object.FindObjectOfType<TreeView>().FoldUpTreeListView(false);
			string[] nodes = Object.FindObjectsOfType<TreeViewNodeView>().Select(node => node.gameObject.name).ToArray();
			Assert.Contains("NodeShaft", nodes);
			Assert.Contains("NodeCover", nodes);

			// the part is on a layer that the scene's main camera sees, and a ray from it hits the part itself
			Camera camera = Camera.main;
			// Layer n is seen when bit n of the mask is set; e.g. layer 8 gives 1 << 8 = 256, and
			// a mask without that bit gives 0.
			Assert.NotEqual(0, camera.cullingMask & (1 << shaft.gameObject.layer));
			Vector3 center = shaft.GetComponent<Renderer>().bounds.center;
			// The ray aims at the bounds centre and hits only if the shaft has a collider; the
			// first hit being the shaft means no collider lies between it and the camera.
			Assert.True(Physics.Raycast(camera.transform.position, center - camera.transform.position, out RaycastHit hit));
			Assert.Equal(shaft.gameObject, hit.collider.gameObject);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheModelViewerLoadsThePlayersModelWithItsMetadata()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			ControlerGlobal.Instance.OpenModelViewerSceneForPlayer("102");
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal(new[] { "Assembly/Base", "Assembly/Shaft", "Assembly/Cover" }, Parts());
			Assert.Equal("Brass", AbstractControler.AbstractInstance.GetMetadataForObject("Assembly/Shaft").Single(m => m.Title == "Material").Value);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void EdgesQualityAndTabInTheStepsEditor()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			AbstractView.AbstractInstance.ShowOptionsPopup();
			// GameObject.Find resolves only active objects, so the popup must be shown first;
			// "(Clone)" is the suffix Unity gives instantiated prefabs.
			Toggle edges = GameObject.Find("Canvas/_OptionsPopupViewPrefab(Clone)/_toggleShowEdge").GetComponent<Toggle>();
			// Setting isOn from code fires onValueChanged as a click would; the half-second wait
			// lets the edges be built over several frames.
			edges.isOn = true;
			run.Wait(0.5f);
			Transform edge = ModelScene3D.FindSceneObject("Assembly/Shaft").transform.Find("Edge");
			Assert.True(edge.gameObject.activeInHierarchy);
			Bounds part = edge.parent.GetComponent<Renderer>().bounds;
			// The overlay must cover exactly the part: same bounds size and centre as its parent's
			// renderer.
			Assert.Equal(part.size, edge.GetComponent<Renderer>().bounds.size);
			Assert.Equal(part.center, edge.GetComponent<Renderer>().bounds.center);
			edges.isOn = false;
			run.Wait(0.1f);
			// The same Transform is read again, so the overlay is kept and deactivated, and the
			// manager's ShowEdge flag follows the toggle.
			Assert.False(edge.gameObject.activeInHierarchy);
			Assert.False(My3DplayerManager.Instance.ShowEdge);

			// Tab moves down the fields of the open window, Shift+Tab up; the appearance panel's fields too
			run.Click("Canvas/_OptionsPopupViewPrefab(Clone)/_toggleAntiAliasing");
			run.Drive("key LeftShift down");
			run.Drive("key Tab");
			run.Drive("key LeftShift up");
			Assert.Equal("_togglePerformance", EventSystem.current.currentSelectedGameObject.name);
			run.Drive("key Tab");
			Assert.Equal("_toggleAntiAliasing", EventSystem.current.currentSelectedGameObject.name);
			// a click on a field puts the pointer over its window, so Tab there leaves the selected part shown
			Object.FindObjectOfType<OptionsPopupView>().OnClickCloseWindow();
			run.Drive("call TreeView.FoldUpTreeListView false");
			run.Click("Canvas/_TreeViewPrefab(Clone)/_nodesContainer/NodeShaft/_selectButton");
			run.Drive("call ViewEditor.OpenPropertyManagerPanel Appearance");
			run.Click("Canvas/_PropertyManagerPrefab(Clone)/_appearancePanel/_positionXInputField");
			run.Drive("key Tab");
			Assert.Equal("_positionYInputField", EventSystem.current.currentSelectedGameObject.name);
			run.Drive("key LeftShift down");
			run.Drive("key Tab");
			run.Drive("key LeftShift up");
			Assert.Equal("_positionXInputField", EventSystem.current.currentSelectedGameObject.name);
			Assert.True(ModelScene3D.FindSceneObject("Assembly/Shaft").GetComponent<Renderer>().enabled);
			// The pointer moves, with no button, to a screen point away from the panels before the
			// key shortcut below.
			run.Drive("mouse 40 40 none");

			// L switches the quality once the windows are closed
			bool performance = My3DplayerManager.Instance.PerformanceSettings;
			run.Drive("key L");
			Assert.Equal(!performance, My3DplayerManager.Instance.PerformanceSettings);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheExternalViewerOpensTheSeedDocumentWithItsEdgesAndMetadata()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.ExternalViewer);
			// The document opens from a message as the web page sends it; no grant or login
			// precedes it in this edition.
			run.Drive("send ControlerExternalViewer OpenDocument D1000");
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal(new[] { "Assembly/Base", "Assembly/Shaft", "Assembly/Cover" }, Parts());
			Assert.Equal("P-300", AbstractControler.AbstractInstance.GetMetadataForObject("Assembly/Cover").Single(m => m.Title == "PartNumber").Value);
			// Here the E key switches the edges on, where the steps editor used the options
			// toggle.
			run.Drive("key E");
			run.Wait(0.5f);
			Assert.True(ModelScene3D.FindSceneObject("Assembly/Cover/Edge").activeInHierarchy);
			Assert.Empty(run.Exceptions);
		}
	}

	// a converted document holding the seed's glb alone, as another client sends it; its id
	static string AddConvertedGlbOnly(string server)
	{
		// Zips Assembly.glb from the seed's D1000 folder as the only entry, posts it to
		// add-converted and returns the id the server answers.
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
		using (System.IO.MemoryStream zip = new System.IO.MemoryStream())
		{
			// leaveOpen is true and the archive is disposed at the end of its using, before
			// zip.ToArray: disposing writes the zip's central directory, and leaveOpen keeps the
			// MemoryStream readable afterwards.
			using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true))
			using (System.IO.Stream entry = archive.CreateEntry("Assembly.glb").Open())
				entry.Write(System.IO.File.ReadAllBytes(System.IO.Path.Combine(M3PServer.SeedFolder, "documents", "D1000", "Assembly.glb")));
			// An empty POST to authenticate; the text between the first two double quotes of the
			// answer is the key, and .Result blocks until each request completes.
			string token = http.PostAsync(server + "/flow?module=portal&cmd=authenticate", new System.Net.Http.ByteArrayContent(new byte[0])).Result.Content.ReadAsStringAsync().Result.Split('"')[1];
			string answer = http.PostAsync(server + "/edrawing/add-converted?_AuthenticationKey=" + token, new System.Net.Http.ByteArrayContent(zip.ToArray())).Result.Content.ReadAsStringAsync().Result;
			return answer.Split('"')[1];
		}
	}

	[Fact]
	public void ADocumentThatIsNotOnTheServerEndsInTheLoadErrorAndOneWithoutXmlLoadsWithoutEdges()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.ExternalViewer);
			// D999 is not held by the server: the load ends in a message popup and no scene
			// objects are built.
			run.Drive("send ControlerExternalViewer OpenDocument D999");
			Assert.True(run.WaitUntil(() => SceneRunner.Active<MessagePopupView>() != null));
			Assert.Null(ModelScene3D.SceneObjects);

			string withoutXml = AddConvertedGlbOnly(local.Server.Url);
			// Restart gives a fresh run after the failed load, so the second open starts from a
			// new scene.
			run.Restart();
			run.Start(SceneList.ExternalViewer);
			run.Drive("send ControlerExternalViewer OpenDocument " + withoutXml);
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal(3, Parts().Length);
			// With only the glb sent, GetMetadataForObject returns null rather than an empty list.
			Assert.Null(AbstractControler.AbstractInstance.GetMetadataForObject("Assembly/Cover"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void TheStepsEditorSwitchesTheProjectsLanguageAndOpensAgain()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			OpenStepsEditor(local, run);
			run.Drive("call ControlerEditor.UpdateLanguageCurrentProject de");
			// The waits run in order, teardown then rebuild; waiting only for a non-null scene
			// could pass on the old one before the reload starts.
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects == null));
			Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
			Assert.Equal("de", GlobalModelManager.Instance.CurrentProject.language);
			// run.Ask hands a callback to the back end's player request and returns its answer
			// text, so this checks that the language was stored for player 101 and not only kept
			// in memory.
			Assert.Contains("\"language\":\"de\"", run.Ask(cb => ResourcesManager.backendCommunicator.GetPlayerbyID("101", cb)));
			Assert.Equal("201", GlobalModelManager.Instance.SequenceId);
			Assert.Empty(run.Exceptions);
		}
	}
}
