using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Device;
using LoyaltyApp.Infrastructure.Configuration;
using WeltaRioApi;
using Xunit;

// Forms, TinyIoC, the phone and the settings are process-wide: no test runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// Starts the app as the start command does: the API stand-in on a free loopback port, the
	/// settings pointed at it, and the phone launching the app in a fresh data folder.
	/// </summary>
	public static class AppHarness
	{
		static readonly Lazy<ApiServer> _Api = new Lazy<ApiServer>(() =>
		{
			var api = ApiHost.Start();
			foreach (var name in new[] { "LOYALTYAPP_API_URL", "LOYALTYAPP_FACEBOOK_GRAPH_URL", "MELREVIO_ERRORHANDLER_URL" })
				Environment.SetEnvironmentVariable(name, api.Url);
			return api;
		});

		public static ApiServer Api => _Api.Value;

		public static Phone Launch(string dataDir = null)
		{
			ExchangeSetup.WeltaRioApiURL = Api.Url;
			// A launch is a new process on a phone: nothing is pending from an earlier one.
			LoyaltyApp.App.AfterInitialiazaitionAction = null;
			return Phone.Launch(dataDir ?? Path.Combine(Path.GetTempPath(), "loyaltyapp-" + Guid.NewGuid().ToString("N")));
		}

		/// <summary>
		/// Waits until the screen shows text; fails with the screen otherwise.
		/// </summary>
		public static void See(this Phone phone, string text, int seconds = 20)
		{
			Assert.True(phone.WaitFor(text, TimeSpan.FromSeconds(seconds)), "Not on screen: " + text + "\n" + phone.Screen());
		}

		/// <summary>
		/// The number of the first screen line holding text, once the screen has settled (not busy
		/// and unchanged for a moment), so that the number still holds when it is used.
		/// </summary>
		public static int Line(this Phone phone, string text)
		{
			Assert.True(SpinWait.SpinUntil(() =>
			{
				var screen = phone.Screen();
				Thread.Sleep(200);
				return screen.Contains(text) && !screen.Contains("[busy]") && screen == phone.Screen();
			}, 20000), "Not on screen: " + text + "\n" + phone.Screen());
			return phone.Screen().Split('\n').Select(l => Regex.Match(l, @"^(\d+) (.*)$")).Where(m => m.Success && m.Groups[2].Value.Contains(text))
				.Select(m => int.Parse(m.Groups[1].Value)).First();
		}

		public static void Tap(this Phone phone, string text) => phone.Tap(phone.Line(text));

		public static void Type(this Phone phone, string text, string value) => phone.Type(phone.Line(text), value);
	}
}
