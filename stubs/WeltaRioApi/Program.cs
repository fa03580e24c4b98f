// Stands in for the venue's loyalty API server (WeltaRio) with Facebook's sign-in and the error-report service:
// `dotnet run -- [--port N | --urls URL] [--seed FILE]`, on 127.0.0.1:5080 unless told otherwise.
using System;

namespace WeltaRioApi
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string urls = "http://127.0.0.1:5080", seed = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") urls = "http://127.0.0.1:" + int.Parse(args[i + 1]);
				else if (args[i] == "--urls") urls = args[i + 1];
				else if (args[i] == "--seed") seed = args[i + 1];
			}
			using var server = ApiHost.Start(urls, seed);
			server.WaitForShutdownAsync().GetAwaiter().GetResult();
		}
	}
}
