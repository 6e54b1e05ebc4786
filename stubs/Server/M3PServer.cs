// Stands in for the servers the scripts call: the back end (BackendCommunicator, under /api/), the CAD
// conversion server (GltfCommunicator, /flow and /edrawing/*, in Conversion.cs) and the statistics server
// (/stats/). The data lives in memory, loaded at start from seed/. Every right is answered refused, whatever the
// seed says; only a test's own call to Grant changes that.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public partial class M3PServer : IDisposable
{
	readonly WebApplication _app;
	readonly object _lock = new object();

	public string Url { get; private set; }

	public static string SeedFolder
	{
		get { return Path.Combine(AppContext.BaseDirectory, "seed"); }
	}

	/// <summary>
	/// Starts the server on that address, or on a free loopback port when none is given.
	/// </summary>
	public static M3PServer Start(string url = null)
	{
		if (string.IsNullOrEmpty(url))
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		return new M3PServer(url.TrimEnd('/'));
	}

	M3PServer(string url)
	{
		Url = url;
		WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls(url);
		_app = builder.Build();
		LoadSeed(SeedFolder);
		LoadConversionSeed(SeedFolder);
		_app.Map("/api/{**route}", HandleApi);
		_app.Map("/stats/{**route}", HandleStatistic);
		MapConversion(_app);
		_app.StartAsync().GetAwaiter().GetResult();
	}

	partial void LoadConversionSeed(string seedFolder);

	partial void MapConversion(WebApplication app);

	public void WaitForShutdown()
	{
		_app.WaitForShutdown();
	}

	public void Dispose()
	{
		_app.StopAsync().GetAwaiter().GetResult();
		((IDisposable)_app).Dispose();
	}

	static async Task<byte[]> ReadBody(HttpRequest request)
	{
		using (MemoryStream memory = new MemoryStream())
		{
			await request.Body.CopyToAsync(memory);
			return memory.ToArray();
		}
	}

	static async Task Answer(HttpContext context, int status, string contentType, byte[] body)
	{
		context.Response.StatusCode = status;
		if (contentType != null)
			context.Response.ContentType = contentType;
		if (body != null)
			await context.Response.Body.WriteAsync(body, 0, body.Length);
	}
}
