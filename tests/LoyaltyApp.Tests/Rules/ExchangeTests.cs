using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Tests.Core;
using MelreVio.App.Core.Exchange;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TinyIoC;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// Wires the app's services as its loading page does (TinyIoC's scan), in a fresh data folder,
	/// against a server that answers the health check and otherwise (path, response) => body.
	/// </summary>
	public abstract class WiredTests : IDisposable
	{
		readonly string _ApiUrl = ExchangeSetup.WeltaRioApiURL;
		private protected TestServer Server;

		protected void Wire(Func<string, HttpListenerResponse, string> answer)
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("loyaltyapp-").FullName);
			BlobCache.ApplicationName = "LoyaltyApp";
			TinyIoCContainer.Current.Register<IFilesystemProvider>(new SimpleFilesystemProvider());
			TinyIoCContainer.Current.AutoRegister(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWith("LoyaltyApp.") || a.FullName.StartsWith("MelreVio.")));
			Server = new TestServer((response, n) =>
			{
				var path = Server.Requests[n - 1].Request.Url.AbsolutePath;
				return path == "/health" ? "{}" : answer(path, response);
			});
			ExchangeSetup.WeltaRioApiURL = Server.Address.ToString();
		}

		/// <summary>
		/// The requests but the health checks, as "path?query token" with the access-token cookie.
		/// </summary>
		protected List<string> Calls() => Server.Requests.Where(r => r.Request.RawUrl != "/health")
			.Select(r => r.Request.RawUrl + " " + r.Request.Cookies["Loyalty.AccessToken"]?.Value).ToList();

		protected static T Resolve<T>() where T : class => TinyIoCContainer.Current.Resolve<T>();

		public void Dispose()
		{
			Server?.Dispose();
			ExchangeSetup.WeltaRioApiURL = _ApiUrl;
		}
	}

	/// <summary>
	/// Token handling in TokenExchangeService, JSON repair and empty results in WeltaRioExchangeService,
	/// and CacheService's three read strategies.
	/// </summary>
	public class ExchangeTests : WiredTests
	{
		public class Item
		{
			public int Count { get; set; }
		}

		static string Unauthorized(HttpListenerResponse response, string reason)
		{
			response.StatusCode = 401;
			response.StatusDescription = reason;
			return "";
		}

		[Fact]
		public async Task TokensTravelInCookiesAndAnExpiredAccessTokenIsRenewedOnce()
		{
			var refreshOk = true;
			var counts = new Dictionary<string, int>();
			Wire((path, response) =>
			{
				var count = counts[path] = counts.GetValueOrDefault(path) + 1;
				switch (path)
				{
					case "/loyaltyApp/Account/RefreshToken": return "{\"Success\":" + (refreshOk ? "true" : "false") + "}";
					case "/LoyaltyApp/V2/Account/SignOut": return "false";
					case "/expired" when count % 2 == 1: return Unauthorized(response, "2");
					case "/unknown": return Unauthorized(response, "1");
					case "/login":
						// One cookie a response: this listener folds several into one Set-Cookie line.
						response.AppendCookie(count == 1 ? new Cookie("Loyalty.RefreshToken", "r1") : new Cookie("Loyalty.AccessToken", "a1"));
						break;
				}
				return "{\"Count\":" + count + "}";
			});
			var exchange = Resolve<IWeltaRioExchangeService>();

			await exchange.PostAsParams<Item>("login", new { });
			await exchange.PostAsParams<Item>("login", new { });
			Assert.Equal("r1", new CacheService().RefreshTokenCookie.Value);
			Assert.Equal(2, (await exchange.Get<Item>("expired")).Content.Count);
			refreshOk = false;
			var failed = await exchange.Get<Item>("expired");
			var unknown = await exchange.Get<Item>("unknown");

			Assert.Equal((HttpStatusCode.Unauthorized, null), (failed.Response.StatusCode, failed.Content));
			Assert.Equal(HttpStatusCode.Unauthorized, unknown.Response.StatusCode);
			Assert.Equal(new[]
			{
				"/login? ", "/login? ",
				"/expired? a1", "/loyaltyApp/Account/RefreshToken?refreshToken=r1 ", "/expired? a1",
				"/expired? a1", "/loyaltyApp/Account/RefreshToken?refreshToken=r1 ",
				"/unknown? a1", "/LoyaltyApp/V2/Account/SignOut a1",
			}, Calls());
		}

		[Theory]
		[InlineData("[1,2", "[1,2]")]
		[InlineData("{\"Count\":3", "{\"Count\":3}")]
		[InlineData("{\"Count\":3]", "{\"Count\":3}")]
		public async Task TruncatedJsonIsClosed(string body, string repaired)
		{
			Wire((path, response) => body);
			var result = await Resolve<IWeltaRioExchangeService>().Get<JToken>("x");
			Assert.Equal(repaired, result.Content.ToString(Formatting.None));
		}

		[Fact]
		public async Task FailuresComeBackAsEmptyOrContentlessResults()
		{
			Wire((path, response) =>
			{
				response.StatusCode = path == "/error" ? 500 : 200;
				return path == "/nested" ? "{\"A\":[1" : "{\"Count\":1}";
			});
			var exchange = Resolve<IWeltaRioExchangeService>();

			var error = await exchange.Get<Item>("error");
			Assert.Equal((HttpStatusCode.InternalServerError, null), (error.Response.StatusCode, error.Content));
			// A nested structure cut short is not repaired: the reading fails and the result is empty.
			var nested = await exchange.Post<Item>("nested", new { });
			Assert.Equal((null, null, 0), (nested.Content, nested.Response, nested.Cookies.Count));
		}

		[Fact]
		public async Task CacheStrategies()
		{
			Wire((path, response) => "{}");
			var cache = Resolve<ICacheService>();
			var calls = 0;
			string server = "s1";
			Func<Task<ExchangeResult<string>>> service = () =>
			{
				calls++;
				return Task.FromResult(new ExchangeResult<string>(server, null, null));
			};
			var posted = new List<string>();

			// Cache, then service: the first read waits for the server; later reads post the stored
			// value, and the server's value too when it differs (then stored).
			await cache.GetCacheThenServiceValue("a", service, posted.Add);
			await cache.GetCacheThenServiceValue("a", service, posted.Add);
			server = "s2";
			await cache.GetCacheThenServiceValue("a", service, posted.Add);
			SpinWait.SpinUntil(() => posted.Count == 4, TimeSpan.FromSeconds(5));
			Assert.Equal(new[] { "s1", "s1", "s1", "s2" }, posted.OrderBy(p => p));

			// Service, or cache when the server gives nothing; default when neither has it.
			Assert.Equal("s2", await cache.GetServiceOrCacheValue("b", service, TimeSpan.FromMinutes(30)));
			server = null;
			Assert.Equal("s2", await cache.GetServiceOrCacheValue("b", service, TimeSpan.FromMinutes(30)));
			Assert.Null(await cache.GetServiceOrCacheValue("c", service, TimeSpan.FromMinutes(30)));

			// Cache, or service when nothing is stored or the entry has expired.
			server = "s3";
			calls = 0;
			Assert.Equal("s2", await cache.GetCacheOrServiceValue("b", service, TimeSpan.FromMinutes(30)));
			Assert.Equal("s3", await cache.GetCacheOrServiceValue("d", service, TimeSpan.FromMilliseconds(200)));
			Thread.Sleep(300);
			server = "s4";
			Assert.Equal("s4", await cache.GetCacheOrServiceValue("d", service, TimeSpan.FromMinutes(30)));
			Assert.Equal(2, calls);

			cache.RefreshTokenCookie = new Cookie("Loyalty.RefreshToken", "r1");
			await cache.Clear();
			server = null;
			Assert.Null(await cache.GetServiceOrCacheValue("a", service, TimeSpan.FromMinutes(30)));
			Assert.Null(new CacheService().RefreshTokenCookie);
		}
	}
}
