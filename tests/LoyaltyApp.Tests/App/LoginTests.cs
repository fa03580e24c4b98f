/*
 * Runs the start-up, sign-in and password screens on the phone against the shared API server,
 * going through every page by the text on screen. Each page opens with a licence popup, which Pass
 * waits for and closes with Back, so nearly every step is followed by Pass. Tests that change the
 * shared store setup or the API address put them back in a finally block, because later tests
 * launch against the same server and settings. Start, Menu, ManualLogin and SignIn build on one
 * another, each assuming the screen the step before it left.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using Device;
using LoyaltyApp.Infrastructure.Configuration;
using WeltaRioApi;
using Xamarin.Forms;
using Xunit;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// Start-up, sign-in and password jobs (issue 9: jobs 1-8 and 33) on the phone against the API stand-in.
	/// </summary>
	public class LoginTests
	{
		/// <summary>
		/// Part of the licence popup's text, matched on every page to know the popup is up.
		/// </summary>
		const string Licence = "has no valid licence";
		const string News = "New lanes opened";

		/// <summary>
		/// Starts the app and closes the licence popup over the news page.
		/// </summary>
		static Phone Start(string dataDir = null)
		{
			var phone = AppHarness.Launch(dataDir);
			Pass(phone);
			phone.See("News and events");
			return phone;
		}

		/// <summary>
		/// Closes the licence popup that every page shows on appearing.
		/// </summary>
		static void Pass(Phone phone)
		{
			phone.See(Licence);
			phone.Back();
		}

		static void Menu(Phone phone, string item)
		{
			// The menu can already be open when this is called, so it is opened only when the
			// master page is not on screen.
			if (!phone.Screen().Contains("== Master =="))
				phone.Tap("[menu]");
			phone.Tap(item);
			// The page a menu item opens shows its own licence popup, which is closed here.
			Pass(phone);
		}

		static void ManualLogin(Phone phone)
		{
			Menu(phone, "Log in");
			phone.Tap("Sign in manually");
			Pass(phone);
		}

		static void SignIn(Phone phone, string emailOrPhone, string password)
		{
			ManualLogin(phone);
			// The email or phone goes into the first entry line; the password entry is two screen
			// lines below it.
			phone.Type("[entry] :", emailOrPhone);
			phone.Type(phone.Line("[entry] :") + 2, password);
			phone.Tap("Sign in");
		}

		/// <summary>
		/// The members-only menu shows Settings where a guest sees Log in.
		/// </summary>
		static void SeeSignedIn(Phone phone, bool signedIn = true)
		{
			// Waits for the menu button first, so the check does not run while the previous page
			// is still loading.
			phone.See("[menu]");
			phone.Tap("[menu]");
			phone.See(signedIn ? "Settings" : "Log in");
			// The opposite item must be absent, so a menu that shows both fails.
			Assert.DoesNotContain(signedIn ? "Log in" : "Settings", phone.Screen());
		}

		/// <summary>
		/// Saves the department as the department choice does.
		/// </summary>
		static void SaveDepartment(Phone phone, string guid) => phone.OnMain(() =>
		{
			// Written on the main thread under the same key the app reads at start.
			Application.Current.Properties["LoyaltyAppDepartment"] = guid;
			// Wait blocks until the properties are saved, so a relaunch over the same data folder
			// reads the new value.
			return Application.Current.SavePropertiesAsync();
		}).Wait();

		static void EditStore(Action<Store> edit)
		{
			// Every edit of the shared store is made under its lock.
			lock (AppHarness.Api.Store)
				edit(AppHarness.Api.Store);
		}

		[Fact]
		public void StartLoadsVenueSetupAndSignsInAgainAfterRestart()
		{
			// Changed before launch so the app loads this colour with the setup; the finally block
			// puts the old colour back for later tests.
			EditStore(s => s.Setup["MainColor"] = "#1E90FF");
			try
			{
				var phone = Start();
				Assert.Equal(Color.FromHex("#1E90FF"), phone.OnMain(() => Application.Current.Resources["MainColor"]));
				phone.Tap("[menu]");
				phone.See("Welta Bowling Copenhagen");
				SignIn(phone, "anna@example.com", "Bowling123");
				Pass(phone);
				SeeSignedIn(phone);

				// The saved department comes back after a restart; one no longer listed falls back to the first.
				SaveDepartment(phone, "b7c1e2a4-1d2e-4f3a-9b8c-0a1b2c3d4e02");
				// Relaunching over the same data folder keeps the saved sign-in and department.
				phone = Start(phone.DataDir);
				SeeSignedIn(phone);
				phone.See("Welta Bowling Malmö");

				// A refresh token the server no longer knows: the cookies go and the guest menu shows.
				EditStore(s => s.Sessions.RemoveAll(x => x.User == s.ByEmail("anna@example.com").Guid));
				// A random Guid matches no listed department, so the app must fall back to the
				// first one.
				SaveDepartment(phone, Guid.NewGuid().ToString());
				phone = Start(phone.DataDir);
				SeeSignedIn(phone, false);
				phone.See("Welta Bowling Copenhagen");
			}
			finally
			{
				EditStore(s => s.Setup["MainColor"] = "#56D480");
			}
		}

		[Fact]
		public void ConnectionPageRefreshStaysWhileDownAndStartsWhenUp()
		{
			// A server of its own, down at start and up again before the second Refresh.
			var port = Core.TestServer.FreePort();
			// Starts the shared server first, so its address is ready for the finally block to
			// restore.
			_ = AppHarness.Api;
			try
			{
				// The port is free, so nothing answers here until the server below is started on
				// it.
				ExchangeSetup.WeltaRioApiURL = $"http://127.0.0.1:{port}/";
				var phone = Device.Phone.Launch(Path.Combine(Path.GetTempPath(), "loyaltyapp-" + Guid.NewGuid().ToString("N")));
				phone.See("Wooops!");
				phone.See("unavailable");
				phone.Tap("Refresh");
				// Refresh while the server is still down keeps the connection page up.
				phone.See("Wooops!");

				// The server is disposed when the block ends, after the news page has been seen.
				using (ApiHost.Start(port))
				{
					phone.Tap("Refresh");
					Pass(phone);
					phone.See("News and events");
				}
			}
			finally
			{
				ExchangeSetup.WeltaRioApiURL = AppHarness.Api.Url;
			}
		}

		[Fact]
		public void ExpiredAccessTokenIsRenewedAndAnInvalidSessionSignsOut()
		{
			var phone = Start();
			SignIn(phone, "anna@example.com", "Bowling123");
			Pass(phone);

			// Expires only the access token; the refresh token still works, so the next request
			// renews it and the cards load.
			AppHarness.Api.ExpireAccessToken("anna@example.com");
			Menu(phone, "My loyalty cards");
			phone.See("Coffee card");

			// With no session left the renewal fails and the app signs out and returns to the news
			// page.
			EditStore(s => s.Sessions.RemoveAll(x => x.User == s.ByEmail("anna@example.com").Guid));
			phone.Tap("[menu]");
			phone.Tap("Offers and deals");
			phone.See("== News and events ==");
			// The offers page's licence popup stays under the new main page's.
			while (phone.WaitFor(Licence, TimeSpan.FromSeconds(1)))
				phone.Back();
			SeeSignedIn(phone, false);
		}

		[Fact]
		public void OfflineRequestShowsCachedNewsAndTheConnectionPage()
		{
			var phone = Start();
			phone.See(News);
			try
			{
				// Points the app at an address where requests fail, so the next page load shows
				// the connection page.
				ExchangeSetup.WeltaRioApiURL = "http://127.0.0.1:9/";
				phone.Tap("[menu]");
				phone.Tap("News and events");
				Pass(phone);
				phone.See("Wooops!");
				// Restored before Refresh so the retry reaches the server and the news comes back.
				ExchangeSetup.WeltaRioApiURL = AppHarness.Api.Url;
				phone.Tap("Refresh");
				Pass(phone);
				phone.See(News);
			}
			finally
			{
				ExchangeSetup.WeltaRioApiURL = AppHarness.Api.Url;
			}
		}

		[Fact]
		public void WelcomeLeadsToFacebookManualLoginAndSignUp()
		{
			var phone = Start();
			Menu(phone, "Log in");
			phone.See("Welcome to Welta Bowling Club");
			foreach (var (button, title) in new[] { ("Sign in with Facebook", "Log in with Facebook"), ("Sign in manually", "Log in manually"), ("Create new account", "Sign up") })
			{
				phone.Tap(button);
				phone.See("== " + title + " ==");
				// Only the Facebook page opens without a licence popup; after Back the welcome
				// page shows its own again.
				if (button != "Sign in with Facebook")
					Pass(phone);
				phone.Back();
				Pass(phone);
			}

			// A new Start is needed after this edit, since the setup is read when the app starts.
			EditStore(s => s.Setup["FacebookModel"]["IsEnabled"] = false);
			try
			{
				phone = Start();
				Menu(phone, "Log in");
				phone.See("Sign in manually");
				Assert.DoesNotContain("Sign in with Facebook", phone.Screen());
			}
			finally
			{
				EditStore(s => s.Setup["FacebookModel"]["IsEnabled"] = true);
			}
		}

		[Fact]
		public void ManualLoginByPhoneOrEmailWithForcedPasswordChange()
		{
			var phone = Start();
			ManualLogin(phone);
			phone.Tap("Sign in");
			phone.See("Required fields cannot be left blank.");
			// Back closes the error popup and leaves the form as it was.
			phone.Back();
			phone.Type("[entry] :", "anna@");
			phone.Tap("Sign in");
			phone.See("Email or phone is not valid.");
			phone.Back();
			// Spaces around the phone number are accepted.
			phone.Type("[entry] :", " +4512345678 ");
			phone.Type(phone.Line("[entry] :") + 2, "Bowling123");
			phone.Tap("Sign in");
			Pass(phone);
			SeeSignedIn(phone);

			// A temporary password (sent by the server) leads to the password change first.
			using (var http = new HttpClient())
				http.PostAsync(AppHarness.Api.Url + "loyaltyApp/LoyaltyUser/ResetPassword?loyaltyAppSetupGuid=6f1c2a0e-4b7d-4c3e-9a51-2d8e7b3c9f10&solutionId=1&emailOrPhone=bo@example.com", null).Result.EnsureSuccessStatusCode();
			phone = Start();
			SignIn(phone, "bo@example.com", AppHarness.Api.LastSecret("bo@example.com"));
			Pass(phone);
			phone.Type(phone.Line("New password") + 1, "Strike2024");
			// The two fields differ on purpose, so the mismatch error must appear first.
			phone.Type(phone.Line("Confirm new password") + 1, "Strike2025");
			phone.Tap("Change password");
			phone.See("The passwords do not match.");
			phone.Back();
			phone.Type(phone.Line("Confirm new password") + 1, "Strike2024");
			phone.Tap("Change password");
			Pass(phone);
			SeeSignedIn(phone);
		}

		[Fact]
		public void ErrorPopupLinksLeadToResetOrSignUp()
		{
			var phone = Start();
			ManualLogin(phone);
			phone.Type("[entry] :", "anna@example.com");
			phone.Type(phone.Line("[entry] :") + 2, "wrong");
			phone.Tap("Sign in");
			phone.See("Your password is incorrect. You can reset it.");
			// The popup's text cannot be tapped; only its "[tap]" links can.
			Assert.Throws<ArgumentException>(() => phone.Tap("Your password is incorrect"));
			phone.Tap("[tap] reset");
			Pass(phone);
			phone.See("Choose a verification method");

			phone.Back();
			Pass(phone);
			phone.Type("[entry] :", "nobody@example.com");
			phone.Tap("Sign in");
			phone.See("The specified email is not recognized. You can create a new user.");
			phone.Tap("[tap] create");
			phone.See("== Sign up ==");
		}

		[Fact]
		public void ForgotPasswordSendsANewPasswordByEmailOrSmsAndResends()
		{
			// A default country that is not listed leaves the first one chosen.
			EditStore(s => s.Setup["DefaultCountry"] = "Atlantis");
			try
			{
				var phone = Start();
				ManualLogin(phone);
				phone.Tap("Forgot password?");
				Pass(phone);
				phone.Tap("Email");
				Pass(phone);
				phone.Tap("SEND PASSWORD");
				phone.See("Email address is required.");
				phone.Back();
				phone.Type("[entry] :", "bo@");
				phone.Tap("SEND PASSWORD");
				phone.See("Email address is not valid.");
				phone.Back();
				phone.Type("[entry] :", "bo@example.com");
				phone.Tap("SEND PASSWORD");
				phone.See("Check your email");
				phone.See("bo@example.com");
				var first = AppHarness.Api.LastSecret("bo@example.com");
				phone.Tap("Resend");
				// Resend must send a new secret, so the test waits up to 10 seconds for it to
				// change.
				Assert.True(SpinWait.SpinUntil(() => AppHarness.Api.LastSecret("bo@example.com") != first, TimeSpan.FromSeconds(10)));

				phone.Back();
				Pass(phone);
				phone.Tap("Phone");
				Pass(phone);
				phone.See("Country: Denmark (");
				// Too short to be a valid number, even with the country code.
				phone.Type("[entry] :", "+45 8765");
				phone.Tap("SEND PASSWORD");
				phone.See("Phone number is not valid.");
				phone.Back();
				phone.Type("[entry] :", "87654321");
				phone.Tap("SEND PASSWORD");
				phone.See("Check your messages");
				// The number is stored with the country code of the chosen country put in front.
				Assert.NotNull(AppHarness.Api.LastSecret("+4587654321"));
			}
			finally
			{
				EditStore(s => s.Setup["DefaultCountry"] = "Denmark");
			}
		}

		[Fact]
		public void LicencePopupCoversEveryPageUntilBack()
		{
			var phone = AppHarness.Launch();
			phone.See("Welta Bowling A/S " + Licence);
			phone.See("(behind the popup)");
			// Tapping the popup's text throws, because only Back closes it.
			Assert.Throws<ArgumentException>(() => phone.Tap(Licence));
			phone.Back();
			phone.Tap("[menu]");
			phone.Tap("Log in");
			phone.See(Licence);
			phone.Back();
			// The manual login page shows its own popup as well.
			phone.Tap("Sign in manually");
			phone.See(Licence);
		}
	}
}
