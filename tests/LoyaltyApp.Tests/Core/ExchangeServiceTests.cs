/*
 * Exercises BaseExchangeService through a minimal subclass pointed at a local TestServer. Each
 * TestServer gets a responder, which is called with the response and the request number n,
 * counting from 1. The tests then assert on the recorded requests with their bodies, and on the
 * result's Content, Cookies, Response and WebExceptionStatus. Between them they cover query and
 * header building for GET, JSON bodies for POST, retrying on failing status codes, and transport
 * failures.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MelreVio.App.Core.ErrorHandling;
using MelreVio.App.Core.Exchange;
using Xunit;

namespace LoyaltyApp.Tests.Core
{
	/// <summary>
	/// The exchange job (issue 2): a subclass of BaseExchangeService against a listener on 127.0.0.1.
	/// </summary>
	public class ExchangeServiceTests
	{
		/// <summary>
		/// JSON shape used for bodies and results; LibraryJobsTests reuses it through an alias.
		/// </summary>
		public class Item
		{
			public string Name { get; set; }
			public int Count { get; set; }
		}

		class Exchange : BaseExchangeService
		{
			/// <summary>
			/// With no culture requested, the locale header comes from ErrorHandlerLocaleProvider,
			/// which gives "en" in the POST test.
			/// </summary>
			public Exchange(Uri baseAddress) : base(new ErrorHandlerLocaleProvider())
			{
				BaseAddress = baseAddress;
			}
		}

		[Fact]
		public async Task GetSendsQueryLocaleAndCookiesAndReadsJson()
		{
			CultureInfo.CurrentCulture = new CultureInfo("da-DK"); // a decimal comma; the change stays inside this async test
			using var server = new TestServer((response, n) =>
			{
				response.AppendCookie(new Cookie("token", "t2"));
				return "{\"Result\":{\"Name\":\"cup\",\"Count\":2},\"ContainErrors\":false}";
			});
			var result = await new Exchange(server.Address).Get<ApiResult<Item>>("api/items",
				new { q = "a b", at = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc), price = 1.5m },
				requestedCulture: new CultureInfo("da-DK"), cookies: new List<Cookie> { new Cookie("session", "s1") });

			var (request, _) = Assert.Single(server.Requests);
			// The anonymous object's properties become query parameters in declaration order. The
			// space is sent as %20, the UTC DateTime in round-trip form with escaped colons, and
			// 1.5m as "1.5" despite the da-DK culture.
			Assert.Equal("GET /api/items?q=a%20b&at=2024-05-01T12%3A00%3A00.0000000Z&price=1.5", $"{request.HttpMethod} {request.RawUrl}");
			Assert.Equal(("da-DK", "session=s1"), (request.Headers["locale"], request.Headers["Cookie"]));
			Assert.Equal(("cup", 2), (result.Content.Result.Name, result.Content.Result.Count));
			// A cookie set by the server is returned in result.Cookies.
			Assert.Equal("token=t2", Assert.Single(result.Cookies).ToString());
		}

		[Fact]
		public async Task PostSendsJsonBodyWithTheProviderLocale()
		{
			using var server = new TestServer((response, n) => "{\"Name\":\"saved\"}");
			var result = await new Exchange(server.Address).Post<Item>("api/items", new Item { Name = "cup", Count = 2 });

			var (request, body) = Assert.Single(server.Requests);
			Assert.Equal(("POST", "/api/items", "en"), (request.HttpMethod, request.RawUrl, request.Headers["locale"]));
			Assert.Equal(("application/json; charset=utf-8", "{\"Name\":\"cup\",\"Count\":2}"), (request.ContentType, body));
			Assert.Equal("saved", result.Content.Name);
		}

		[Theory]
		[InlineData(2, 5, 3, true)]  // two failures, then the first success ends the retries
		[InlineData(2, 1, 2, false)] // retries run out: default content, the last response kept
		public async Task RetriesStopAtTheFirstSuccess(int failures, int maxRetries, int attempts, bool success)
		{
			using var server = new TestServer((response, n) =>
			{
				// With failures = 2, requests 1 and 2 get 500 and request 3 gets 200. maxRetries 5
				// stops there after three attempts, while maxRetries 1 allows only two, both
				// failing, which leaves null Content and the last 500 response.
				response.StatusCode = n <= failures ? 500 : 200;
				return "{\"Name\":\"ok\"}";
			});
			var result = await new Exchange(server.Address).Post<Item>("api/items", new Item { Name = "cup" }, maxRetries: maxRetries);

			Assert.Equal(attempts, server.Requests.Count);
			Assert.All(server.Requests, x => Assert.Contains("cup", x.Body)); // each attempt carries the body
			Assert.Equal((success, success ? "ok" : null), (result.Response.IsSuccessStatusCode, result.Content?.Name));
		}

		[Theory]
		[InlineData(false, WebExceptionStatus.ConnectFailure)] // nothing listens
		[InlineData(true, WebExceptionStatus.Timeout)]         // the answer comes after timeoutOverride
		public async Task TransportFailureComesBackAsAStatus(bool slowServer, WebExceptionStatus status)
		{
			// The slow server sleeps 2 s, well past the 300 ms timeout. Without it, a free port
			// where nothing listens gives a connection failure. Either way no Response is
			// returned.
			using var server = slowServer ? new TestServer((response, n) => { Thread.Sleep(2000); return "{}"; }) : null;
			var address = server?.Address ?? new Uri($"http://127.0.0.1:{TestServer.FreePort()}/");

			var result = await new Exchange(address).Get<Item>("api/items", timeoutOverride: TimeSpan.FromMilliseconds(300), maxRetries: 1);

			Assert.Equal(status, result.WebExceptionStatus);
			Assert.Null(result.Response);
		}
	}
}
