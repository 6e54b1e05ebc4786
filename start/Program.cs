// The start: does the host's part (data folder, first scene, headset plugged in, scene list) and runs the player loop on standard input.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main(string[] args)
	{
		string firstScene = null;
		for (int i = 0; i < args.Length; i++)
		{
			string a = args[i];
			if (a == "--data" && i + 1 < args.Length)
				Application.SetDataFolder(args[++i]);
			else if (a.StartsWith("--data="))
				Application.SetDataFolder(a.Substring("--data=".Length));
			else if (a == "--headset" && i + 1 < args.Length)
				DriverState.ConnectHeadset(args[++i]);
			else if (!a.StartsWith("--") && firstScene == null)
				firstScene = a;
		}
		SceneList.Register();
		SceneManager.LoadScene(firstScene ?? SceneList.Global);
		PlayerLoop.Run(Console.In);
	}
}
