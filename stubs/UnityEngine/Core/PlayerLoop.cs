// Stand-in for the Unity engine: the player loop (one frame = 1/60 s) driven by the commands on standard input.
using System;
using System.IO;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		// raised once per frame before the Update calls (tweens, web request polling, ...)
		public static event Action BeforeUpdate;

		// runs one frame
		public static void Step()
		{
			Time.Advance();
			Input.BeginFrame();
			DriverState.BeginFrame();
			SceneManagement.SceneManager.ProcessPending();

			Engine.RunStarts();

			// fixed steps of fixedDeltaTime, as many as the game time allows
			while (Time.s_fixedTime + Time.s_fixedDeltaTime <= Time.s_time + 1e-9)
			{
				Time.s_fixedTime += Time.s_fixedDeltaTime;
				Time.s_inFixedStep = true;
				try
				{
					Engine.RunMessage(Messages.FixedUpdate);
					Coroutines.RunFixedPhase();
				}
				finally
				{
					Time.s_inFixedStep = false;
				}
			}

			RaiseBeforeUpdate();

			Engine.RunStarts();
			Engine.RunMessage(Messages.Update);
			Coroutines.RunUpdatePhase();
			Engine.RunMessage(Messages.LateUpdate);
			Engine.ProcessDestroys();
			Coroutines.RunEndOfFramePhase();
			Engine.ProcessDestroys();
			Screen.EndFrame();
		}

		static void RaiseBeforeUpdate()
		{
			Action handlers = BeforeUpdate;
			if (handlers == null)
				return;
			foreach (Action a in handlers.GetInvocationList())
			{
				try
				{
					a();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		// applies one driver command as a line of the standard input does (for tests); returns the frames it asks for
		public static int Drive(string line)
		{
			return Driver.Execute(line, out _);
		}

		// runs the loop at 60 frames a second of real time (so that web requests and files can answer while
		// the game time passes), applying one driver command between frames, until the end of the input or `quit`
		public static void Run(TextReader input)
		{
			Step();
			while (!Application.s_quitRequested)
			{
				string line = input.ReadLine();
				if (line == null)
					break;
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.Out.WriteLine("> " + line);
				int frames = Driver.Execute(line, out bool quit);
				if (quit)
					break;
				System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
				for (int i = 0; i < Math.Max(1, frames) && !Application.s_quitRequested; i++)
				{
					int ahead = (int)(i * 1000L / 60 - clock.ElapsedMilliseconds);
					if (ahead > 0)
						System.Threading.Thread.Sleep(ahead);
					Step();
				}
			}
			Quit();
			Console.Out.Flush();
		}

		// OnApplicationQuit for every live behaviour, then OnDestroy for every object, as the player does when it stops
		internal static void Quit()
		{
			Application.RaiseQuitting();
			Engine.BroadcastAll(Messages.OnApplicationQuit);
			Engine.Reset();
		}

		// destroys everything and resets time, input, scenes and driver state (for tests)
		public static void Reset()
		{
			Engine.Reset();
			Coroutines.Reset();
			SceneManagement.SceneManager.Reset();
			Time.Reset();
			Input.Reset();
			DriverState.Reset();
			Screen.Reset();
			Random.Reset();
			Resources.Reset();
			PlayerPrefs.Reload();
			Application.Reset();
			RenderState.Reset();
		}
	}
}
