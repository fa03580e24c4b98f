// Stands in for the hosting of the venue's loyalty API (WeltaRio), Facebook's sign-in and the error-report service:
// starts them on one loopback port, in this process (tests) or from Program (the start command).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WeltaRioApi
{
	public static class ApiHost
	{
		/// <summary>Starts the server on 127.0.0.1 (port 0: a free one), seeded from seedPath or the built-in seed.json.</summary>
		public static ApiServer Start(int port = 0, string seedPath = null) => Start($"http://127.0.0.1:{port}", seedPath);

		public static ApiServer Start(string urls, string seedPath)
		{
			var json = seedPath != null ? File.ReadAllText(seedPath)
				: new StreamReader(typeof(ApiHost).Assembly.GetManifestResourceStream("seed.json")).ReadToEnd();
			var store = JsonSerializer.Deserialize<Store>(json, Api.Opts);
			var server = new ApiServer(store);
			store.Init();
			var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.SetMinimumLevel(LogLevel.Warning);
			builder.WebHost.UseUrls(urls);
			var app = builder.Build();
			Api.Map(app, store);
			app.StartAsync().GetAwaiter().GetResult();
			server.App = app;
			server.Url = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/') + "/";
			store.Log($"WeltaRioApi listening on {server.Url}");
			return server;
		}
	}

	/// <summary>A running server and what tests may do with it.</summary>
	public class ApiServer : IDisposable
	{
		private readonly List<string> _Log = new();
		internal WebApplication App;

		public ApiServer(Store store)
		{
			Store = store;
			store.Log = line => { lock (_Log) _Log.Add(line); Console.WriteLine(line); };
		}

		/// <summary>Base address with a trailing slash, e.g. http://127.0.0.1:5080/.</summary>
		public string Url { get; internal set; }
		/// <summary>The state; lock it while reading or changing.</summary>
		public Store Store { get; }
		public IReadOnlyList<string> Log { get { lock (_Log) return _Log.ToList(); } }
		public IReadOnlyList<OutboxMessage> Outbox { get { lock (Store) return Store.Outbox.ToList(); } }
		/// <summary>The newest code or password sent to this e-mail or phone, or null.</summary>
		public string LastSecret(string to) => Outbox.LastOrDefault(m => string.Equals(m.To, to, StringComparison.OrdinalIgnoreCase))?.Secret;

		/// <summary>Marks a reservation paid: the only way any payment becomes paid here.</summary>
		public void MarkPaid(int reservationId)
		{
			lock (Store)
			{
				var (_, r) = Store.FindReservation(reservationId);
				if (r == null) throw new ArgumentException("No reservation " + reservationId);
				r.BillClosed = true;
				foreach (var p in Store.Payments.Where(p => p.ReservationId == reservationId)) p.Status = "Paid";
				Store.Log($"Reservation {reservationId} marked paid by the test");
			}
		}

		/// <summary>Expires the access tokens of a member (by e-mail, phone or Guid): the next call gets 401 "2".</summary>
		public void ExpireAccessToken(string member)
		{
			lock (Store)
			{
				var m = Guid.TryParse(member, out var g) ? Store.ByGuid(g) : Store.ByEmailOrPhone(member);
				foreach (var s in Store.Sessions.Where(s => s.User == m?.Guid)) s.AccessExpires = DateTime.UtcNow.AddSeconds(-1);
			}
		}

		/// <summary>A Facebook access token for a seeded profile id, as the sign-in dialog would hand out.</summary>
		public string IssueFacebookToken(string profileId)
		{
			lock (Store) return Api.FacebookToken(Store, profileId);
		}

		public Task WaitForShutdownAsync() => App.WaitForShutdownAsync();

		public void Dispose()
		{
			App?.StopAsync().GetAwaiter().GetResult();
			(App as IDisposable)?.Dispose();
		}
	}

	/// <summary>Writes wall-clock times without offset, as the app expects; reads any ISO form keeping its wall clock.</summary>
	class WallClockConverter : JsonConverter<DateTime>
	{
		public override DateTime Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => DateTimeOffset.Parse(r.GetString()).DateTime;
		public override void Write(Utf8JsonWriter w, DateTime v, JsonSerializerOptions o) => w.WriteStringValue(v.ToString("yyyy-MM-dd'T'HH:mm:ss"));
	}

	/// <summary>JSON answer: PascalCase, no trailing newline, {base} replaced by this server's address.</summary>
	class JsonAnswer(object value, int status = 200) : IResult
	{
		// Serialised at once, while the caller still holds the store's lock.
		readonly string _Json = JsonSerializer.Serialize(value, Api.Opts);

		public Task ExecuteAsync(HttpContext c)
		{
			c.Response.StatusCode = status;
			c.Response.ContentType = "application/json; charset=utf-8";
			return c.Response.WriteAsync(_Json.Replace("{base}", Api.Base(c)));
		}
	}

	/// <summary>401 whose reason phrase is the TokenValidationResult number the app reads.</summary>
	class Unauthorized(string reason) : IResult
	{
		public Task ExecuteAsync(HttpContext c)
		{
			c.Response.StatusCode = 401;
			c.Features.Get<IHttpResponseFeature>().ReasonPhrase = reason;
			return Task.CompletedTask;
		}
	}

	static partial class Api
	{
		public static readonly JsonSerializerOptions Opts = new()
		{
			PropertyNameCaseInsensitive = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			Converters = { new WallClockConverter() },
		};

		public static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}/";

		static IResult J(object o, int status = 200) => new JsonAnswer(o, status);

		static IResult Html(string title, string body) => Results.Content(
			$"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>",
			"text/html; charset=utf-8");

		/// <summary>A query value (names ignore case); empty reads as null.</summary>
		static string Q(HttpContext c, string key)
		{
			var v = c.Request.Query[key].ToString();
			return string.IsNullOrWhiteSpace(v) ? null : v.Trim();
		}

		static Guid? QGuid(HttpContext c, string key) => Guid.TryParse(Q(c, key), out var g) ? g : null;

		static bool QSolution(HttpContext c, Store s) => int.TryParse(Q(c, "solutionId"), out var i) && i == s.SolutionId;

		static async Task<T> Body<T>(HttpContext c) where T : class
		{
			try { return await JsonSerializer.DeserializeAsync<T>(c.Request.Body, Opts); }
			catch { return null; }
		}

		/// <summary>
		/// The session of the access-token cookie. No cookie: 401 "0"; unknown: 401 "1"; expired: 401 "2";
		/// another member than the one asked about: 403.
		/// </summary>
		static Session Auth(HttpContext c, Store s, Guid? user, out IResult fail)
		{
			fail = null;
			var token = c.Request.Cookies["Loyalty.AccessToken"];
			var session = string.IsNullOrEmpty(token) ? null : s.Sessions.FirstOrDefault(x => x.Access == token);
			if (string.IsNullOrEmpty(token)) fail = new Unauthorized("0");
			else if (session == null) fail = new Unauthorized("1");
			else if (session.AccessExpires < DateTime.UtcNow) fail = new Unauthorized("2");
			else if (user.HasValue && user != Guid.Empty && user != session.User) fail = Results.StatusCode(403);
			return fail == null ? session : null;
		}

		static void SetTokenCookies(HttpContext c, Session session, bool refresh = true)
		{
			var options = new CookieOptions { Path = "/", HttpOnly = true, IsEssential = true };
			c.Response.Cookies.Append("Loyalty.AccessToken", session.Access, options);
			if (refresh) c.Response.Cookies.Append("Loyalty.RefreshToken", session.Refresh, options);
		}
	}
}
