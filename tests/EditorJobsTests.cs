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
		local.Server.Grant("canUseEditorFatClient");
		run.Start(SceneList.Global);
		run.LogIn("demo", "demo1234");
		GlobalModelManager.Instance.SetPlayerId("101");
		ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
		Assert.True(run.WaitUntil(() => ModelScene3D.SceneObjects != null && !AbstractView.AbstractInstance.IsLoadingScreen));
	}

	// the sequence as the back end holds it
	static JObject ServerSequence(SceneRunner run)
	{
		string text = null;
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
			run.Drive("call ControlerEditor.LoadPOI 1");
			run.Wait(0.5f);
			Assert.Equal("2 / 2", Text("Canvas/_StepsFooterPrefab(Clone)"));

			run.Drive("call ControlerEditor.CreateNewPoiAtPosition 1");
			Assert.True(run.WaitUntil(() => ServerSequence(run)["steps"].Count() == 3));
			run.Wait(0.5f);
			Assert.Equal("2 / 3", Text("Canvas/_StepsFooterPrefab(Clone)"));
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
			run.Drive("call ControlerEditor.FixCameraOn Assembly/Shaft");
			run.Drive("call ControlerEditor.RestoreCurrentPoi");
			Assert.Equal("", ModelEditor.Instance.Scene.CurrentPOI.m_sceneCameraModel.m_cameraPositions[0].m_targetObjectName);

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
			run.Drive("key LeftControl down");
			run.Drive("mouse " + ScreenPoint("Assembly/Cover"));
			run.Drive("key LeftControl up");
			Assert.Equal(new[] { "Shaft", "Cover" }, Selection());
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
			Assert.Matches("<ObjectName>Assembly/Cover</ObjectName>.*<IsMasked>false</IsMasked>", (string)ServerSequence(run)["steps"][0]["xml"]);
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
}
