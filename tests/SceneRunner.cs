using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a scene from the start's scene list in a fresh engine and a fresh data folder, steps the frame clock
/// and keeps what the scripts logged.
/// </summary>
public sealed class SceneRunner : IDisposable
{
	public readonly string DataFolder;
	public readonly List<string> Exceptions = new List<string>();
	public readonly StringWriter Output = new StringWriter();
	readonly TextWriter _console = Console.Out;

	public SceneRunner()
	{
		DataFolder = Path.Combine(Path.GetTempPath(), "m3p-tests-" + Guid.NewGuid().ToString("N"));
		Application.logMessageReceived += OnLog;
		Console.SetOut(Output);
		Restart();
	}

	// a new start of the program on the same data folder (what the old one logs while it is torn down is not kept)
	public void Restart()
	{
		DG.Tweening.DOTween.KillAll();
		Application.logMessageReceived -= OnLog;
		PlayerLoop.Reset();
		Application.logMessageReceived += OnLog;
		Messenger.eventTable.Clear();
		ResourcesManager.backendCommunicator.SetToken(null);
		Application.SetDataFolder(DataFolder);
		SceneList.Register();
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Exception)
			Exceptions.Add(condition + " " + stackTrace);
	}

	public SceneRunner Start(string scene, float seconds = 1f)
	{
		SceneManager.LoadScene(scene);
		Wait(seconds);
		return this;
	}

	// steps the frames of that much game time, at the pace of real time so that web requests can answer
	public void Wait(float seconds)
	{
		for (int i = 0; i < Math.Max(1, (int)(seconds * 60)); i++)
		{
			PlayerLoop.Step();
			System.Threading.Thread.Sleep(16);
		}
	}

	// steps frames until the condition holds or the seconds have passed
	public bool WaitUntil(Func<bool> condition, float seconds = 10f)
	{
		for (int i = 0; i < (int)(seconds * 60) && !condition(); i++)
			Wait(1f / 60f);
		return condition();
	}

	// a line of the driver: what the user did, then the frames it takes
	public void Drive(string line)
	{
		Wait(Math.Max(1, PlayerLoop.Drive(line)) / 60f);
	}

	public void Click(string path)
	{
		Drive("click " + path);
		Wait(0.1f);
	}

	public void Type(string path, string text)
	{
		Drive("type " + path + " " + text);
	}

	// logs in on the Global login page and waits until the login is answered
	public void LogIn(string login, string password)
	{
		Type("Canvas/_LoginPagePrefab(Clone)/_loginInputField", login);
		Type("Canvas/_LoginPagePrefab(Clone)/_passwordInputField", password);
		Click("Canvas/_LoginPagePrefab(Clone)/_loginButton");
		Wait(1f);
	}

	// the back end's answer to one request of the client
	public string Ask(Action<Callback<string>> request)
	{
		string answer = null;
		request(info => answer = info);
		Assert.True(WaitUntil(() => answer != null));
		return answer;
	}

	public static T Active<T>() where T : Component
	{
		T found = UnityEngine.Object.FindObjectOfType<T>();
		return found != null && found.gameObject.activeInHierarchy ? found : null;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		Console.SetOut(_console);
		PlayerLoop.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
