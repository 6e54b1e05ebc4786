// Stand-in for the Unity engine: Application (data folders under --data / APP_DATA / ./data, platform, printed OpenURL/ExternalCall/Quit).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Files live under one data folder, the platform facts are fixed, and URLs, external calls and
	/// quitting are printed to standard output instead of acting.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32,
		Lumin = 33,
		Stadia = 34,
		PS5 = 38
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public enum SystemLanguage
	{
		Afrikaans = 0,
		Arabic = 1,
		Basque = 2,
		Belarusian = 3,
		Bulgarian = 4,
		Catalan = 5,
		Chinese = 6,
		Czech = 7,
		Danish = 8,
		Dutch = 9,
		English = 10,
		Estonian = 11,
		Faroese = 12,
		Finnish = 13,
		French = 14,
		German = 15,
		Greek = 16,
		Hebrew = 17,
		Hungarian = 18,
		Hugarian = 18,
		Icelandic = 19,
		Indonesian = 20,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Latvian = 24,
		Lithuanian = 25,
		Norwegian = 26,
		Polish = 27,
		Portuguese = 28,
		Romanian = 29,
		Russian = 30,
		SerboCroatian = 31,
		Slovak = 32,
		Slovenian = 33,
		Spanish = 34,
		Swedish = 35,
		Thai = 36,
		Turkish = 37,
		Ukrainian = 38,
		Vietnamese = 39,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string s_dataFolder;
		internal static bool s_quitRequested;
		[ThreadStatic] static bool s_inLogCallback;

		// the data folder: --data DIR (set by the start), else the APP_DATA environment variable, else ./data
		public static void SetDataFolder(string folder)
		{
			s_dataFolder = string.IsNullOrEmpty(folder) ? null : Path.GetFullPath(folder);
			PlayerPrefs.Reload();
		}

		static string Ensure(string folder)
		{
			try
			{
				Directory.CreateDirectory(folder);
			}
			catch (Exception)
			{
			}
			return folder.Replace('\\', '/');
		}

		static string DataFolder
		{
			get
			{
				if (s_dataFolder != null)
					return s_dataFolder;
				string env = Environment.GetEnvironmentVariable("APP_DATA");
				return Path.GetFullPath(string.IsNullOrEmpty(env) ? "data" : env);
			}
		}

		public static string streamingAssetsPath => Seed(Ensure(Path.Combine(DataFolder, "StreamingAssets")));

		static string s_seeded;

		// the streaming assets that ship with the build (StreamingAssets/ beside the program) are copied into the
		// data folder's once, without replacing the files already there
		static string Seed(string folder)
		{
			if (s_seeded == folder)
				return folder;
			s_seeded = folder;
			string shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
			if (!Directory.Exists(shipped))
				return folder;
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				string target = Path.Combine(folder, Path.GetRelativePath(shipped, file));
				if (File.Exists(target))
					continue;
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target);
			}
			return folder;
		}

		public static string persistentDataPath => Ensure(Path.Combine(DataFolder, "persistent"));

		/// <summary>
		/// Unity reports the real platform, the project's version and the live network state; here
		/// they are always WindowsPlayer, 1.0.0 and the local network.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;

		public static bool isMobilePlatform => false;

		public static bool isPlaying => true;

		public static string version => "1.0.0";

		public static bool runInBackground { get; set; }

		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

		// the machine's interface language (English where the engine knows no such language)
		public static SystemLanguage systemLanguage => Enum.TryParse(System.Globalization.CultureInfo.CurrentUICulture.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.English;

		public static event LogCallback logMessageReceived;

		public static event LogCallback logMessageReceivedThreaded;

		public static event Action<string> deepLinkActivated;

		public static event Action quitting;

		public static event Func<bool> wantsToQuit;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (s_inLogCallback)
				return;
			s_inLogCallback = true;
			try
			{
				logMessageReceived?.Invoke(condition, stackTrace, type);
				logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
			}
			catch (Exception)
			{
			}
			finally
			{
				s_inLogCallback = false;
			}
		}

		static void Print(string line)
		{
			Console.Out.WriteLine(line);
		}

		public static void OpenURL(string url) => Print("OpenURL " + url);

		public static void ExternalCall(string functionName, params object[] args)
		{
			string a = args == null ? "" : string.Join(", ", args.Select(x => x == null ? "null" : "\"" + Convert.ToString(x, System.Globalization.CultureInfo.InvariantCulture) + "\""));
			Print("ExternalCall " + functionName + "(" + a + ")");
		}

		public static void Quit() => Quit(0);

		public static void Quit(int exitCode)
		{
			if (wantsToQuit != null)
				foreach (Func<bool> f in wantsToQuit.GetInvocationList())
					if (!f())
						return;
			Print("Quit " + exitCode);
			s_quitRequested = true;
		}

		internal static void RaiseQuitting()
		{
			try
			{
				quitting?.Invoke();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Reset()
		{
			s_quitRequested = false;
		}
	}
}
