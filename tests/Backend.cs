using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// A back end on a free loopback port, pointed at by the server settings: it records the requests
/// ("METHOD /path") and answers each with what the test's responder gives (404 when it gives null).
/// </summary>
public sealed class Backend : IDisposable
{
	readonly HttpListener _listener = new HttpListener();
	readonly string _previousUrl = EditorConfigConst.M3PURL;
	readonly Func<string, string> _responder;
	public readonly ConcurrentQueue<string> Paths = new ConcurrentQueue<string>();

	public Backend(Func<string, string> responder = null)
	{
		_responder = responder ?? (request => null);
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
				string request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath;
				Paths.Enqueue(request);
				string answer = _responder(request);
				context.Response.StatusCode = answer == null ? 404 : 200;
				byte[] body = Encoding.UTF8.GetBytes(answer ?? "");
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
		catch (Exception)
		{
		}
	}

	public void Dispose()
	{
		EditorConfigConst.M3PURL = EditorConfigConst.M3PURL_PROD = _previousUrl;
		_listener.Close();
	}
}
