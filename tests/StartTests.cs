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
	public void StepsEditorOpenedFromGlobalReceivesItsSequence()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			GlobalModelManager.Instance.SetPlayerId("101");
			ControlerGlobal.Instance.OpenStepEditorSceneForCurrentPlayerAndSequence("201");
			Assert.True(run.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneList.StepsEditor && GlobalModelManager.Instance.CurrentSequence != null));
			Assert.Equal("Assembly", GlobalModelManager.Instance.CurrentSequence.name);
			Assert.Equal(SceneList.StepsEditor, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Empty(run.Exceptions);
		}
	}

	[Fact]
	public void ModelViewerOpenedFromGlobalReceivesThePlayer()
	{
		using (LocalServer local = new LocalServer())
		using (SceneRunner run = new SceneRunner())
		{
			local.Server.Grant("canUseEditorFatClient");
			run.Start(SceneList.Global);
			run.LogIn("demo", "demo1234");
			ControlerGlobal.Instance.OpenModelViewerSceneForPlayer("102");
			Assert.True(run.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneList.ModelViewer && GlobalModelManager.Instance.CurrentPlayer != null));
			Assert.Equal("Pump", GlobalModelManager.Instance.CurrentPlayer.name);
			Assert.Equal(SceneList.ModelViewer, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.Empty(run.Exceptions);
		}
	}
}
