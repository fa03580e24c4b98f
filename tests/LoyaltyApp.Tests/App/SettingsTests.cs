/*
 * Drives the app on a simulated phone against the harness API, covering the calendar, contacts,
 * dynamic page and ExorLive menu modules and the settings screens. Start launches the app and
 * dismisses the licence popup. Menu opens the master menu only when it is not already showing.
 * SignIn goes through the manual sign-in form, and Settings adds a fresh member to the shared
 * Store and signs in as that member. Tests that change a seed department, a setup value or
 * ExchangeSetup.WeltaRioApiURL put the old value back in finally, so later tests see the seed
 * data. Member fields that the app saves later are read through Until, which polls under
 * lock(Store).
 */
using System;
using System.Threading;
using Device;
using LoyaltyApp.Infrastructure.Configuration;
using WeltaRioApi;
using Xunit;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// The menu's calendar, contacts, dynamic page and ExorLive modules and the settings jobs (issue 10: jobs 24-32)
	/// on the phone against the API stand-in.
	/// </summary>
	public class SettingsTests
	{
		const string Anna = "4a9e3c1b-7d2f-4e8a-b5c6-000000000001";
		const string Copenhagen = "b7c1e2a4-1d2e-4f3a-9b8c-0a1b2c3d4e01";

		/// <summary>
		/// The harness API's data, shared by every test in the run; changes made here go under
		/// lock(Store).
		/// </summary>
		static Store Store => AppHarness.Api.Store;

		/// <summary>
		/// Starts the app and closes the licence popup over the news page.
		/// </summary>
		static Phone Start()
		{
			var phone = AppHarness.Launch();
			Pass(phone);
			phone.See("News and events");
			return phone;
		}

		/// <summary>
		/// Closes the licence popup that pages derived from LoyaltyContentPage show on appearing.
		/// </summary>
		static void Pass(Phone phone)
		{
			// Back dismisses the popup and stays on the page, so callers run Pass once after each
			// navigation that shows the popup.
			phone.See("has no valid licence");
			phone.Back();
		}

		static void Menu(Phone phone, string item)
		{
			// Taps [menu] only when the master list is not already on screen, so Menu works both
			// from a page and from an open menu.
			if (!phone.Screen().Contains("== Master =="))
				phone.Tap("[menu]");
			phone.Tap(item);
		}

		static Phone SignIn(string email, string password = "Bowling123", Phone phone = null)
		{
			// A phone passed in keeps its session, so a test can browse as a guest first and sign
			// in later in the same run.
			phone ??= Start();
			Menu(phone, "Log in");
			Pass(phone);
			phone.Tap("Sign in manually");
			Pass(phone);
			phone.Type("[entry] :", email);
			// The password entry is located two screen lines below the first "[entry] :" line,
			// which holds the email.
			phone.Type(phone.Line("[entry] :") + 2, password);
			phone.Tap("Sign in");
			Pass(phone);
			return phone;
		}

		/// <summary>
		/// A member of the test's own (password Pins2024), signed in at Settings; the seed members stay as they are.
		/// </summary>
		static (Phone, Member) Settings()
		{
			var id = Guid.NewGuid();
			var member = new Member { Guid = id, FullName = "Mia Berg", Email = id.ToString("N")[..8] + "@example.com",
				PhoneNumber = "+4520" + Random.Shared.Next(100000, 999999), Password = Store.Hash("Pins2024"), Token = Store.NewToken(16) };
			lock (Store)
				Store.Members.Add(member);
			var phone = SignIn(member.Email, "Pins2024");
			Menu(phone, "Settings");
			Pass(phone);
			return (phone, member);
		}

		static void Until(Func<bool> done)
		{
			// The app saves in the background, so the condition is polled for up to 10 s instead
			// of read once, taking the Store lock on every check.
			Assert.True(SpinWait.SpinUntil(() => { lock (Store) return done(); }, 10000));
		}

		[Fact]
		public void CalendarLinkOpensAndItsGmailOptionOpensOrCopies()
		{
			var phone = SignIn("anna@example.com");
			Menu(phone, "Calendar synchronization");
			var link = "https://fitness.bookingcenter.example/" + AppHarness.Api.Url + "pages/center/copenhagen/api/CustomerICal/" + Anna + ".ics";
			phone.Tap(link);
			phone.See("opened: " + link);
			phone.Tap("If you have Gmail");
			// The webcal line opens the Google Calendar render address, and the line two below it
			// copies the plain https link to the clipboard.
			phone.Tap("cid=webcal://");
			phone.See("opened: https://www.google.com/calendar/render?cid=webcal://fitness.bookingcenter.example/");
			phone.Tap(phone.Line("cid=webcal://") + 2);
			phone.See("Your personal address has been copied to the clipboard.");
			phone.See("clipboard: " + link);
		}

		[Fact]
		public void ContactsShowTheVenueAndOpenDialerMailAndLink()
		{
			var phone = Start();
			Menu(phone, "Contacts");
			phone.See("Vesterbrogade 10, 1620 Copenhagen V");
			phone.See("Opening hours");
			phone.See("10:00 - 14:00");
			phone.Tap("Read more");
			phone.See("Read less");
			phone.Tap("+4533112233");
			phone.See("opened: tel:+4533112233");
			phone.Tap("cph@weltabowling.example");
			phone.See("opened: mailto:cph@weltabowling.example?subject=Feedback Welta Bowling Copenhagen");
			phone.Tap(phone.Line("Useful links") + 1);
			phone.See("opened: " + AppHarness.Api.Url + "pages/center/copenhagen");

			var venue = Store.Departments[0];
			var (description, centerUrl) = (venue.Description, venue.CenterUrl);
			try
			{
				// With an empty description and CenterUrl set to "copenhagen", the page must show
				// neither the Read more toggle nor the tappable venue link.
				lock (Store)
					(venue.Description, venue.CenterUrl) = ("", "copenhagen");
				phone = Start();
				Menu(phone, "Contacts");
				phone.See("Opening hours");
				Assert.DoesNotContain("Read more", phone.Screen());
				Assert.DoesNotContain("[tap] Welta Bowling Copenhagen", phone.Screen());
			}
			finally
			{
				lock (Store)
					(venue.Description, venue.CenterUrl) = (description, centerUrl);
			}
		}

		[Fact]
		public void DynamicPageCarriesTheDepartmentAndTheSignedInMember()
		{
			var phone = Start();
			Menu(phone, "Menu card");
			var page = "[web] " + AppHarness.Api.Url + "pages/menu/copenhagen?";
			phone.See(page + "departmentGuid=" + Copenhagen);
			SignIn("anna@example.com", phone: phone);
			Menu(phone, "Menu card");
			phone.See(page + "loyaltyUserGuid=" + Anna + "&departmentGuid=" + Copenhagen);
		}

		[Fact]
		public void ExorLiveOpensWithTheMembersTokenAndShowsServerErrors()
		{
			var phone = Start();
			var exorLive = Store.Setup["ExorLiveModel"];
			try
			{
				lock (Store)
					exorLive["IsEnabled"] = false;
				SignIn("bo@example.com", "Strike2024", phone);
				Menu(phone, "ExorLive");
				phone.See("Server error: ExorLive is not enabled");
				phone.Back();

				// With no server answering, the error text is not checked; Back then leads to the
				// connection page, and the app must not crash.
				ExchangeSetup.WeltaRioApiURL = "http://127.0.0.1:9/";
				Menu(phone, "ExorLive");
				phone.See("Server error: ");
				phone.Back();
				phone.See("Wooops!");
				Assert.Null(phone.Crash);
			}
			finally
			{
				ExchangeSetup.WeltaRioApiURL = AppHarness.Api.Url;
				lock (Store)
					exorLive["IsEnabled"] = true;
			}
			// Refresh runs only after the address and the flag are restored, so the web view opens
			// with the member's ExorToken.
			phone.Tap("Refresh");
			phone.See("[web] https://auth.exorlive.com/?access_token=" + Store.ByEmail("bo@example.com").ExorToken);
		}

		[Fact]
		public void SettingsSavesNameBirthdayAndGender()
		{
			var (phone, member) = Settings();
			phone.See("[entry] : Mia Berg");
			// Blanking the name triggers the required-fields popup, and Back closes that popup
			// before the real edits.
			phone.Type("[entry] : Mia Berg", "");
			phone.Tap("Update");
			phone.See("Required fields cannot be left blank.");
			phone.Back();
			phone.Type(phone.Line("Full name") + 1, "Mia Holm");
			phone.Type("[date]", "1991-06-02");
			phone.Pick(phone.Line("[picker]"), "Male");
			phone.Tap("Update");
			// Picking "Male" is stored as Gender 1.
			Until(() => (member.FullName, member.Birthday, member.Gender) == ("Mia Holm", new DateTime(1991, 6, 2), 1));
		}

		[Fact]
		public void ChangeEmailChecksTheAddressAndSavesIt()
		{
			var (phone, member) = Settings();
			// Prefixing the member's own unique address keeps the new address unique as well.
			var email = "mia.holm." + member.Email;
			phone.Tap(member.Email);
			Pass(phone);
			phone.Type("[entry] : " + member.Email, "mia.at.example");
			phone.Tap("Update email");
			phone.See("Email address is not valid.");
			phone.Back();
			// The surrounding spaces are typed on purpose: the final assertion expects the stored
			// address without them.
			phone.Type("[entry] :", "  " + email + " ");
			// With the server out of reach the answer is empty: the connection page shows and the
			// address stays.
			try
			{
				ExchangeSetup.WeltaRioApiURL = "http://127.0.0.1:9/";
				phone.Tap("Update email");
				phone.See("Wooops!");
				Assert.Null(phone.Crash);
			}
			finally
			{
				ExchangeSetup.WeltaRioApiURL = AppHarness.Api.Url;
			}
			// Refresh retries against the restored address, and a second tap on Update email goes
			// through.
			phone.Tap("Refresh");
			Pass(phone);
			phone.Tap("Update email");
			Pass(phone);
			phone.See(email);
			Assert.Equal(email, member.Email);
		}

		[Fact]
		public void ChangePhoneNumberVerifiesTheSmsCode()
		{
			var (phone, member) = Settings();
			phone.Tap(member.PhoneNumber);
			Pass(phone);
			// Keeps the member's last six digits behind "30": for example +4520123456 becomes
			// "30123456", which is expected back as +4530123456.
			var number = "30" + member.PhoneNumber[^6..];
			phone.Type("[entry] :", number);
			phone.Tap("Send code");
			phone.See("Please enter the verification code");
			// Appending "0" to the real secret gives a code that must be rejected.
			phone.Type("[entry] :", AppHarness.Api.LastSecret("+45" + number) + "0");
			phone.Tap("Submit");
			phone.See("Incorrect code.");
			phone.Back();
			phone.Type("[entry] :", AppHarness.Api.LastSecret("+45" + number));
			phone.Tap("Submit");
			Pass(phone);
			phone.See("+45" + number);
			Assert.Equal("+45" + number, member.PhoneNumber);
		}

		[Fact]
		public void ChangePasswordNeedsMatchingEntries()
		{
			var (phone, member) = Settings();
			phone.Tap("Change your password");
			Pass(phone);
			phone.Type("[entry] :", "Spare2025");
			phone.Type(phone.Line("[entry] :") + 2, "Spare2024");
			// The repeat entry is two lines below the first entry line, and the save control is
			// three lines below it.
			phone.Tap(phone.Line("[entry] :") + 3);
			phone.See("The passwords do not match.");
			phone.Back();
			phone.Type(phone.Line("[entry] :") + 2, "Spare2025");
			phone.Tap(phone.Line("[entry] :") + 3);
			Pass(phone);
			phone.See("== Settings ==");
			// Store.Verify compares the typed password with the stored hash.
			Until(() => Store.Verify(member.Password, "Spare2025"));
		}

		[Fact]
		public void SignOutLeavesAGuest()
		{
			var phone = SignIn("bo@example.com", "Strike2024");
			Menu(phone, "Settings");
			Pass(phone);
			phone.Tap("Log out");
			Pass(phone);
			Menu(phone, "Log in");
			Pass(phone);
			// After Log out, the Log in item leads to the Welcome page, as it does for a new
			// guest.
			phone.See("== Welcome ==");
		}
	}
}
