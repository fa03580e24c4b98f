using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace LoyaltyApp.Tests.Core
{
	/// <summary>
	/// A small HTTP server on 127.0.0.1: it records each request with its body and lets the test
	/// answer it (status and cookies on the response, the returned text as body).
	/// </summary>
	sealed class TestServer : IDisposable
	{
		readonly HttpListener _Listener = new HttpListener();
		readonly Func<HttpListenerResponse, int, string> _Answer;
		public readonly List<(HttpListenerRequest Request, string Body)> Requests = new List<(HttpListenerRequest, string)>();
		public Uri Address { get; } = new Uri($"http://127.0.0.1:{FreePort()}/");

		/// <param name="answer">Gets the response and the request's number (from 1); returns the body.</param>
		public TestServer(Func<HttpListenerResponse, int, string> answer)
		{
			_Answer = answer;
			_Listener.Prefixes.Add(Address.ToString());
			_Listener.Start();
			_ = Serve();
		}

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		async Task Serve()
		{
			while (_Listener.IsListening)
			{
				var context = await _Listener.GetContextAsync();
				_ = Task.Run(() =>
				{
					int number;
					lock (Requests)
					{
						Requests.Add((context.Request, new StreamReader(context.Request.InputStream).ReadToEnd()));
						number = Requests.Count;
					}
					try
					{
						var body = Encoding.UTF8.GetBytes(_Answer(context.Response, number));
						context.Response.ContentType = "application/json";
						context.Response.OutputStream.Write(body, 0, body.Length);
						context.Response.Close();
					}
					catch (Exception) { } // the client gave up (time-out test)
				});
			}
		}

		public void Dispose() => _Listener.Close();
	}
}
