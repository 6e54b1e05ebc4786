using System;

/// <summary>
/// The servers' stand-in (stubs/Server) in-process on a free loopback port, with the program's server settings
/// pointed at it for the time of a test.
/// </summary>
public sealed class LocalServer : IDisposable
{
	public readonly M3PServer Server = M3PServer.Start();
	readonly string[] _previous = { EditorConfigConst.M3PURL, EditorConfigConst.WELVOZOURL, EditorConfigConst.STATSURL, EditorConfigConst.M3PURLDL };

	public LocalServer()
	{
		Point(Server.Url, Server.Url + "/", Server.Url + "/stats/", Server.Url + "/dl/");
	}

	static void Point(string backend, string conversion, string statistics, string downloads)
	{
		EditorConfigConst.M3PURL = EditorConfigConst.M3PURL_PROD = backend;
		EditorConfigConst.WELVOZOURL = EditorConfigConst.DATAKITURL = conversion;
		EditorConfigConst.STATSURL = statistics;
		EditorConfigConst.M3PURLDL = EditorConfigConst.M3PURLDL_PROD = downloads;
	}

	public void Dispose()
	{
		Point(_previous[0], _previous[1], _previous[2], _previous[3]);
		Server.Dispose();
	}
}
