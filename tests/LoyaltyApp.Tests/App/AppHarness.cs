using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Device;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Localization;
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
			LoyaltyApp.App.AfterInitializationAction = null;
			return Phone.Launch(dataDir ?? Path.Combine(Path.GetTempPath(), "loyaltyapp-" + Guid.NewGuid().ToString("N")));
		}

		/// <summary>
		/// Launches the app and signs the member in through the menu's "Log in" and the manual
		/// login (onWelcome acts on the welcome page first), closing the licence popup of each page.
		/// </summary>
		public static Phone SignIn(string email = "anna@example.com", string password = "Bowling123", Action<Phone> onWelcome = null)
		{
			var phone = Launch();
			phone.Licence();
			phone.Tap("[menu]");
			phone.Tap("Log in");
			phone.Licence();
			onWelcome?.Invoke(phone);
			phone.Tap(ResourceStrings.WelcomePage_SignInManually);
			phone.Licence();
			phone.Type(phone.Line("Email or phone") + 1, email);
			phone.Type(phone.Line("Password") + 1, password);
			phone.Tap("Sign in");
			phone.Licence();
			return phone;
		}

		/// <summary>
		/// Closes the licence popup that pages show (the licence stand-in never grants one).
		/// </summary>
		public static void Licence(this Phone phone)
		{
			phone.See(ResourceStrings.LicenseIsMissing.Substring(3));
			phone.Back();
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
