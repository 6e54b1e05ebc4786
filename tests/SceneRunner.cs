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

	public SceneRunner()
	{
		DG.Tweening.DOTween.KillAll();
		PlayerLoop.Reset();
		Messenger.eventTable.Clear();
		DataFolder = Path.Combine(Path.GetTempPath(), "m3p-tests-" + Guid.NewGuid().ToString("N"));
		Application.SetDataFolder(DataFolder);
		Application.logMessageReceived += OnLog;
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

	public static T Active<T>() where T : Component
	{
		T found = UnityEngine.Object.FindObjectOfType<T>();
		return found != null && found.gameObject.activeInHierarchy ? found : null;
	}

	public void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		PlayerLoop.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
