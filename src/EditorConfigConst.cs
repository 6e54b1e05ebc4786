using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Server addresses. Each is a setting: the environment variable of the same name (e.g.
/// M3PURL=http://host:port) wins, then a line NAME=value of the settings file "EditorConfig.txt"
/// in the working folder (or the file named by M3P_SETTINGS), then the server base M3P_SERVER,
/// which defaults to the local server http://127.0.0.1:5080. The production addresses are the
/// configured ones, so the configured server is the production server.
/// </summary>
public static class EditorConfigConst
{
	public enum ServerType
	{
		Prod,
		Preprod,
		Dev,
		LocalHost
	}

	public const string DEFAULT_SERVER = "http://127.0.0.1:5080";

	/// <summary> Server kind, set from the back-end address when the global information arrives. </summary>
	public static ServerType SERVER = ServerType.Prod;

	/// <summary> Back-end API base (no trailing slash). </summary>
	public static string M3PURL = GetSetting("M3PURL", ServerBase);
	public static string M3PURL_PROD = M3PURL;

	/// <summary> Conversion server base (ends with "/"). </summary>
	public static string WELVOZOURL = EndWithSlash(GetSetting("WELVOZOURL", ServerBase + "/"));
	public static string DATAKITURL = EndWithSlash(GetSetting("DATAKITURL", WELVOZOURL));

	/// <summary> Base of the share links; the publication code is appended. </summary>
	public static string M3PURLPUBLICATION = GetSetting("M3PURLPUBLICATION", ServerBase + "/publication/");

	/// <summary> Base of the downloads (texture packages, installers). </summary>
	public static string M3PURLDL = EndWithSlash(GetSetting("M3PURLDL", ServerBase + "/dl/"));
	public static string M3PURLDL_PROD = M3PURLDL;

	/// <summary> Statistics route. </summary>
	public static string STATSURL = GetSetting("STATSURL", ServerBase + "/stats/");

	#region Settings

	static Dictionary<string, string> _fileSettings;

	static string ServerBase
	{
		get { return TrimSlash(GetSetting("M3P_SERVER", DEFAULT_SERVER)); }
	}

	/// <summary>
	/// Value of a setting: environment variable, then settings file, then the default.
	/// </summary>
	public static string GetSetting(string name, string defaultValue)
	{
		string value = Environment.GetEnvironmentVariable(name);
		if (!string.IsNullOrEmpty(value))
			return value.Trim();

		if (_fileSettings == null)
			_fileSettings = ReadSettingsFile();
		if (_fileSettings.TryGetValue(name, out value) && !string.IsNullOrEmpty(value))
			return value;

		return defaultValue;
	}

	static Dictionary<string, string> ReadSettingsFile()
	{
		Dictionary<string, string> settings = new Dictionary<string, string>();
		string path = Environment.GetEnvironmentVariable("M3P_SETTINGS");
		if (string.IsNullOrEmpty(path))
			path = "EditorConfig.txt";
		try
		{
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					string l = line.Trim();
					if (l.Length == 0 || l.StartsWith("#"))
						continue;
					int eq = l.IndexOf('=');
					if (eq > 0)
						settings[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim();
				}
			}
		}
		catch (IOException)
		{
		}
		return settings;
	}

	static string TrimSlash(string url)
	{
		return url.TrimEnd('/');
	}

	static string EndWithSlash(string url)
	{
		return url.EndsWith("/") ? url : url + "/";
	}

	#endregion
}
