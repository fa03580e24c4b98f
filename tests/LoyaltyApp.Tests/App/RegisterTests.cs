using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device;
using Xunit;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// Issue 9's jobs 9-11: Facebook login, creating an account, mobile verification by SMS code.
	/// </summary>
	public class RegisterTests
	{
		/// <summary>
		/// A new user on the welcome page: the menu's "Log in" from the start page.
		/// </summary>
		static Phone Welcome()
		{
			var phone = AppHarness.Launch();
			Until(phone, "[menu]");
			phone.Tap("[menu]");
			phone.Tap("Log in");
			Until(phone, "Create new account");
			return phone;
		}

		/// <summary>
		/// Through the Facebook dialog as this profile, or cancelled (null).
		/// </summary>
		static void Facebook(Phone phone, string profile)
		{
			phone.Tap("Sign in with Facebook");
			phone.See("[web] https://www.facebook.com/v6.0/dialog/oauth?client_id=100200300400500");
			phone.Go("https://www.facebook.com/connect/login_success.html" + (profile == null ? "?error=access_denied&error_reason=user_denied"
				: "#access_token=" + AppHarness.Api.IssueFacebookToken(profile) + "&expires_in=5183999"));
		}

		/// <summary>
		/// Waits until the screen shows text, closing the popups that cover it (the licence popup
		/// shows as a page appears, so text must show on two frames running); close: then closes the
		/// popup showing text, e.g. a toast.
		/// </summary>
		static void Until(Phone phone, string text, bool close = false)
		{
			var end = DateTime.UtcNow.AddSeconds(20);
			for (var last = ""; ; Thread.Sleep(100))
			{
				var screen = phone.Screen();
				if (screen.Contains(text) && last.Contains(text))
				{
					if (close)
						phone.Back();
					return;
				}
				Assert.True(DateTime.UtcNow < end, "Not on screen: " + text + "\n" + screen);
				if (!screen.Contains(text) && screen.Contains("--- popup ---"))
					phone.Back();
				last = screen;
			}
		}

		/// <summary>
		/// Types into the entry under its label.
		/// </summary>
		static void Fill(Phone phone, string label, string value) => phone.Type(phone.Line(label) + 1, value);

		[Theory]
		[InlineData(null, "Welcome", "Sign in manually")]
		[InlineData("1004", "Log in manually", "We can't proceed without your email.")]
		[InlineData("1002", "Mobile verification", "Please enter your new phone number")]
		[InlineData("1001", "News and events", "[menu]")]
		public void FacebookLoginSignsInOrPassesOnToRegistration(string profile, string title, string text)
		{
			var phone = Welcome();
			Facebook(phone, profile);
			Until(phone, text);
			phone.See("== " + title + " ==");
			if (profile == "1001")
			{
				phone.Tap("[menu]");
				phone.See("Settings");
			}
		}

		[Fact]
		public void CreateAccountChecksTheFormAndTheBirthdayStepLeadsOnToThePhone()
		{
			var phone = Welcome();
			phone.Tap("Create new account");
			Until(phone, "Register");
			phone.Tap("Register");
			Until(phone, "Required fields cannot be left blank.", close: true);
			Fill(phone, "Full name", "Gus Dahl");
			Fill(phone, "Email address", "gus@example");
			Fill(phone, "Password", "Pins2025");
			phone.Tap("Register");
			Until(phone, "Email address is not valid.", close: true);
			Fill(phone, "Email address", "anna@example.com");
			phone.Tap("Register");
			Until(phone, "Email address already exists in the system.", close: true);
			Fill(phone, "Email address", " gus@example.com ");
			phone.Tap("Register");
			Until(phone, "Please enter your new phone number");
			lock (AppHarness.Api.Store)
				Assert.Null(AppHarness.Api.Store.ByEmail("gus@example.com"));

			phone = Welcome();
			Facebook(phone, "1003");
			Until(phone, "Please select your date of birth");
			phone.See("[date] " + DateTime.Now.Year + "-01-01");
			phone.Tap("Confirm");
			Until(phone, "Please enter your new phone number");
		}

		[Fact]
		public void SmsCodeFinishesTheRegistration()
		{
			var phone = Welcome();
			phone.Tap("Create new account");
			Until(phone, "Register");
			phone.Pick(phone.Line("[picker]"), "Female");
			Fill(phone, "Full name", "Fiona Berg");
			phone.Type("[date]", "1991-02-03");
			Fill(phone, "Email address", "fiona@example.com");
			Fill(phone, "Password", "Pins2025");
			phone.Tap("Register");
			Until(phone, "Send code");
			phone.Type("[entry]", "22 33");
			phone.Tap("Send code");
			Until(phone, "Phone number is not valid.", close: true);
			phone.Type("[entry]", "12345678");
			phone.Tap("Send code");
			Until(phone, "Phone number already exists in the system.", close: true);
			// A short number gets no code of its own: the server refuses the SMS.
			phone.Type("[entry]", "007");
			phone.Tap("Send code");
			Until(phone, "Invalid phone number", close: true);
			phone.Type("[entry]", "22334455");
			phone.Tap("Send code");
			Until(phone, "Please enter the verification code");
			phone.Tap("Submit");
			Until(phone, "Verification code is required.", close: true);
			phone.Type("[entry]", "1");
			phone.Tap("Submit");
			Until(phone, "Incorrect code.", close: true);
			phone.Tap("Resend");
			Assert.True(SpinWait.SpinUntil(() => AppHarness.Api.Outbox.Count(m => m.To == "+4522334455") == 2 && !phone.Screen().Contains("[busy]"), 10000));
			phone.Type("[entry]", AppHarness.Api.LastSecret("+4522334455"));
			// The phone stays responsive while the save waits for the server.
			lock (AppHarness.Api.Store)
				Assert.True(Task.Run(() => phone.Tap("Submit")).Wait(5000));
			Until(phone, "[menu]");
			phone.Tap("[menu]");
			phone.See("Settings");
			lock (AppHarness.Api.Store)
			{
				var member = AppHarness.Api.Store.ByEmail("fiona@example.com");
				Assert.Equal(("Fiona Berg", 2, new DateTime(1991, 2, 3), "+4522334455"), (member.FullName, member.Gender, member.Birthday, member.PhoneNumber));
			}
		}

		/// <summary>
		/// Without SMS the number is checked and saved at once; a default country that is not listed
		/// leaves the first one chosen.
		/// </summary>
		[Fact]
		public void WithoutSmsTheCheckedNumberIsSavedWithTheFirstCountry()
		{
			var setup = AppHarness.Api.Store.Setup;
			lock (AppHarness.Api.Store)
				(setup["IsSendSMS"], setup["DefaultCountry"]) = (false, "Atlantis");
			try
			{
				var phone = Welcome();
				phone.Tap("Create new account");
				Until(phone, "Register");
				Fill(phone, "Full name", "Nora Lund");
				Fill(phone, "Email address", "nora@example.com");
				Fill(phone, "Password", "Pins2025");
				phone.Tap("Register");
				Until(phone, "Please enter your phone number");
				phone.See("+45");
				phone.Type("[entry]", "22 33");
				phone.Tap("Submit");
				Until(phone, "Phone number is not valid.", close: true);
				phone.Type("[entry]", "22335566");
				phone.Tap("Submit");
				Until(phone, "[menu]");
				Assert.Null(phone.Crash);
				lock (AppHarness.Api.Store)
					Assert.Equal("+4522335566", AppHarness.Api.Store.ByEmail("nora@example.com").PhoneNumber);
			}
			finally
			{
				lock (AppHarness.Api.Store)
					(setup["IsSendSMS"], setup["DefaultCountry"]) = (true, "Denmark");
			}
		}
	}
}
