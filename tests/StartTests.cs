/*
 * Each test starts one edition's scene in a fresh SceneRunner, with no LocalServer, and checks the
 * page or state the edition reaches first and that no exception was logged.
 */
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
			// Two seconds, 120 frames, are stepped before the login page is looked for.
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
			// The data folder is new for every runner, so the first-time popup is expected.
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
}
