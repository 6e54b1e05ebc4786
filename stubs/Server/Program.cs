// Runs the servers' stand-in alone: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		string url = "http://127.0.0.1:5080";
		for (int i = 0; i + 1 < args.Length; i++)
		{
			if (args[i] == "--urls")
				url = args[i + 1];
		}
		using (M3PServer server = M3PServer.Start(url))
		{
			Console.WriteLine("Listening on " + server.Url);
			server.WaitForShutdown();
		}
	}
}
