using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each edition starts from its scene in the start's scene list and reaches its first page or state.
/// </summary>
public class StartTests
{
	[Fact]
	public void GlobalReachesTheLoginPageWhenTheVersionCheckFails()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Global, 2f);
			Assert.NotNull(SceneRunner.Active<LoginPageViewGlobal>());
			Assert.NotNull(GameObject.Find("Canvas/_LoginPagePrefab(Clone)/_loginButton"));
			Assert.Empty(run.Exceptions);
		}
	}

	[Theory]
	[InlineData("133485408000000001", true)]
	[InlineData("133485408000000000", false)]
	public void GlobalOffersTheUpdateOnlyWhenTheServerBuildIsNewer(string serverTimestamp, bool offered)
	{
		string versions = "{\"_appVersions\":[{\"_app\":\"EditorPC\",\"_timestamp\":\"" + serverTimestamp + "\",\"_forceUpdate\":true}]}";
		using (SceneRunner run = new SceneRunner())
		using (Backend backend = new Backend(request => request == "GET /api/versions" ? versions : null))
		{
			run.Start(SceneList.Global);
			Assert.True(run.WaitUntil(() => backend.Paths.Contains("GET /api/versions")));
			run.Wait(0.5f);
			Assert.Equal(offered, SceneRunner.Active<MessagePopupView>() != null);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void PreviewReachesTheProjectSelectionWithAnEmptyLibrary()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.Preview, 2f);
			PlayersSelectionViewPreview page = SceneRunner.Active<PlayersSelectionViewPreview>();
			Assert.NotNull(page);
			Assert.NotNull(GameObject.Find("Canvas/_PlayersSelectionPrefab(Clone)/_firstTimePopup"));
			Assert.False(AbstractView.AbstractInstance.IsLoadingScreen);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void ExternalViewerWaitsForADocument()
	{
		using (SceneRunner run = new SceneRunner())
		{
			run.Start(SceneList.ExternalViewer);
			Assert.True(ControlerExternalViewer.Instance.IsWaitingDocument);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void StepsEditorOpenedFromGlobalAsksTheBackendForItsSequence()
	{
		using (SceneRunner run = new SceneRunner())
		using (Backend backend = new Backend())
		{
			run.Start(SceneList.Global);
			GlobalModelManager.Instance.SetPlayerId("5");
			Object.FindObjectOfType<ControlerGlobal>().OpenStepEditorSceneForCurrentPlayerAndSequence("7");
			Assert.True(run.WaitUntil(() => backend.Paths.Any(p => p.Contains("/players/5/") && p.Contains("7"))), string.Join(" ", backend.Paths));
			Assert.Equal(SceneList.StepsEditor, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void ModelViewerOpenedFromGlobalAsksTheBackendForThePlayer()
	{
		using (SceneRunner run = new SceneRunner())
		using (Backend backend = new Backend())
		{
			run.Start(SceneList.Global);
			Object.FindObjectOfType<ControlerGlobal>().OpenModelViewerSceneForPlayer("5");
			Assert.True(run.WaitUntil(() => backend.Paths.Any(p => p.Contains("/players/5"))), string.Join(" ", backend.Paths));
			Assert.Equal(SceneList.ModelViewer, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Empty(run.Exceptions);
		}
	}
}
