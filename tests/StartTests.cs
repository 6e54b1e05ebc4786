using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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

	/// <summary>
	/// A back end on a free loopback port that records the paths asked and answers 404.
	/// </summary>
	sealed class Backend : System.IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly string _previousUrl = EditorConfigConst.M3PURL;
		public readonly ConcurrentQueue<string> Paths = new ConcurrentQueue<string>();

		public Backend()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			string url = "http://127.0.0.1:" + port;
			_listener.Prefixes.Add(url + "/");
			_listener.Start();
			EditorConfigConst.M3PURL = EditorConfigConst.M3PURL_PROD = url;
			Listen();
		}

		async void Listen()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = await _listener.GetContextAsync();
					Paths.Enqueue(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
					context.Response.StatusCode = 404;
					context.Response.Close();
				}
			}
			catch (System.Exception)
			{
			}
		}

		public void Dispose()
		{
			EditorConfigConst.M3PURL = EditorConfigConst.M3PURL_PROD = _previousUrl;
			_listener.Close();
		}
	}
}
