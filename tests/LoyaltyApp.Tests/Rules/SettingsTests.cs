/*
 * Checks settings rules against real session and view-model objects: how long a cached access
 * token lasts, how the nullable date picker switches colour, and how the e-mail and password
 * fields validate and then update the session. The constructor registers the session assembly's
 * types in the shared TinyIoC container and gives the session a current user, so each test starts
 * from that user's e-mail. Change installs a login record before it applies an update, because the
 * login type decides whether the update reaches the stored login identifier and token.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Content.Settings;
using LoyaltyApp.Infrastructure.Services.ExorLive;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Session.Models;
using TinyIoC;
using Xamarin.Forms;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// ExorLiveUserModel's token window, the birthday picker and the change-email and change-password
	/// rules (issue 10).
	/// </summary>
	public class SettingsTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so this session starts fresh
		/// every time.
		/// </summary>
		readonly Session _Session = new Session();

		public SettingsTests()
		{
			// As the loading page does: the session and analytics these rules resolve.
			TinyIoCContainer.Current.AutoRegister(new[] { typeof(Session).Assembly });
			// This address is the starting value that the change-email view model shows in the
			// e-mail test.
			_Session.Account.CurrentUser = new LoyaltyUserModel { Email = "anna@example.com" };
		}

		void Change(LoginSetupType login, LoyaltyUserPersonalDataUpdateModel change)
		{
			// The login record is reset before each update, so both calls in a test start from the
			// same identifier and token, and the assertion that follows can only see what the
			// update wrote.
			_Session.Account.CurrentUserAuthentication = new LoyaltyUserLoginSetupModel { LoginType = login, SetupIdentifier = "anna@example.com", AuthToken = "Bowling123" };
			_Session.Account.UpdateUserPersonalDataInformationInSession(change);
		}

		[Fact]
		public async Task ExorLiveTokenIsKeptThirtyMinutesAfterItsFetch()
		{
			var model = new ExorLiveUserModel();
			var token = new ExecuteResult<ExorLiveTokenModel> { Success = true, Result = new ExorLiveTokenModel { AccessToken = "t1" } };
			// Reflection lets the test set the private fetch time directly instead of waiting; if
			// a field name here does not match, GetField returns null and the test throws.
			var fetched = typeof(ExorLiveUserModel).GetField("_AccessTokenTime", BindingFlags.NonPublic | BindingFlags.Instance);
			typeof(ExorLiveUserModel).GetField("_TokenModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(model, token);
			// The token is set but the fetch time still holds its default value, which lies
			// outside the window, so the token does not count.
			Assert.False(model.HasAccessToken);

			// 29.9 minutes ago is just inside the thirty-minute window, so the stored result
			// object itself is returned; Assert.Same checks that it is the same instance, not a
			// new fetch.
			fetched.SetValue(model, DateTime.Now.AddMinutes(-29.9));
			Assert.True(model.HasAccessToken);
			Assert.Same(token, await model.GetAccessToken());

			// Past the window the token is dropped and fetched again: nothing, as ExorLive is off here.
			fetched.SetValue(model, DateTime.Now.AddMinutes(-30));
			// At thirty minutes, plus the time the test takes to run, the token no longer counts.
			Assert.False(model.HasAccessToken);
			Assert.Null(await model.GetAccessToken());
		}

		[Fact]
		public void BirthdayPickerHidesNoDateAndShowsADateInItsOwnColour()
		{
			var picker = new CustomDatePicker { TextColor = Color.Black };
			picker.NullableDate = null;
			// Null is set a second time without a change in value, yet the text must still end up
			// white, which hides the empty date.
			picker.NullableDate = null;
			Assert.Equal(Color.White, picker.TextColor);
			// As a binding does, past the property's setter.
			picker.SetValue(CustomDatePicker.NullableDateProperty, new DateTime(1990, 4, 5));
			// Once a date arrives, the black set at construction comes back and the date is copied
			// into Date.
			Assert.Equal((Color.Black, new DateTime(1990, 4, 5)), (picker.TextColor, picker.Date));
		}

		[Fact]
		public void ChangeEmailTakesATrimmedValidAddressThatRenamesAManualLogin()
		{
			var email = new ChangeEmailViewModel(_Session).Email;
			Assert.Equal("anna@example.com", email.Value);
			// The cases run in order on one field: an empty value fails the required check, a
			// value with no @ fails the format check, and a padded address passes, which leaves
			// the trimmed value for the next assertion.
			foreach (var (value, error) in new[] { ("", "Email address is required."), ("anna.at.example", "Email address is not valid."), (" anna.holm@example.com  ", null) })
			{
				email.Value = value;
				Assert.Equal(error == null, email.GetValidationResult());
				Assert.Equal(error, email.ErrorText);
			}
			Assert.Equal("anna.holm@example.com", email.Value);

			// With a non-manual login only the user's e-mail changes, and the login identifier
			// keeps the old address.
			Change(LoginSetupType.Facebook, new LoyaltyUserPersonalDataUpdateModel { Email = email.Value, IsEmailChanged = true });
			Assert.Equal(("anna.holm@example.com", "anna@example.com"), (_Session.Account.CurrentUser.Email, _Session.Account.CurrentUserAuthentication.SetupIdentifier));
			Change(LoginSetupType.Manual, new LoyaltyUserPersonalDataUpdateModel { Email = email.Value, IsEmailChanged = true });
			Assert.Equal("anna.holm@example.com", _Session.Account.CurrentUserAuthentication.SetupIdentifier);
		}

		[Fact]
		public void ChangePasswordNeedsBothEntriesAndBecomesAManualLoginsToken()
		{
			var model = new ChangePasswordViewModel(_Session, PasswordChangeType.FromSettingsPage);
			// || only runs the second check when the first fails; since both must fail here, both
			// error texts below get set.
			Assert.False(model.Password.GetValidationResult() || model.PasswordConfirm.GetValidationResult());
			Assert.Equal(("Password is required.", "Password confirmation is required."), (model.Password.ErrorText, model.PasswordConfirm.ErrorText));
			(model.Password.Value, model.PasswordConfirm.Value) = ("Spare2025", "Spare2024");
			// Both pass: whether they match is checked only when the change is sent.
			Assert.True(model.Password.GetValidationResult() & model.PasswordConfirm.GetValidationResult());

			Change(LoginSetupType.Facebook, new LoyaltyUserPersonalDataUpdateModel { Password = "Spare2025", IsPasswordChanged = true });
			Assert.Equal("Bowling123", _Session.Account.CurrentUserAuthentication.AuthToken);
			// Only a manual login stores the new password as its token; the non-manual login above
			// kept the old one.
			Change(LoginSetupType.Manual, new LoyaltyUserPersonalDataUpdateModel { Password = "Spare2025", IsPasswordChanged = true });
			Assert.Equal("Spare2025", _Session.Account.CurrentUserAuthentication.AuthToken);
		}
	}
}
