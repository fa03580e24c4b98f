/*
 * Runs each string validation rule on sample inputs. It then reads each field of the
 * create-account and mobile-verification view models by property name and checks the validity, the
 * error text and the stored value after assignment. The rules sit in a static dictionary keyed by
 * the names used in the test data.
 */
using System.Collections.Generic;
using LoyaltyApp.Content.CreateManualLogin;
using LoyaltyApp.Content.MobileVerification;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// The validation rules and what the create-account and mobile-verification view models check.
	/// </summary>
	public class ValidationTests
	{
		/// <summary>
		/// Every case reuses the same rule instance taken from this dictionary.
		/// </summary>
		static readonly Dictionary<string, IValidationRule<string>> _Rules = new Dictionary<string, IValidationRule<string>>
		{
			["NotNullOrEmpty"] = new NotNullOrEmptyRule<string>(),
			["Email"] = new EmailRule<string>(),
			["EmailOrPhoneNumber"] = new EmailOrPhoneNumberRule<string>(),
			["Numeric"] = new NumericRule<string>(),
		};

		[Theory]
		[InlineData("NotNullOrEmpty", "x", true)]
		[InlineData("NotNullOrEmpty", " ", false)]
		[InlineData("NotNullOrEmpty", null, false)]
		[InlineData("Email", "anna@example.com", true)]
		[InlineData("Email", "anna@example", false)]
		[InlineData("Email", "an na@example.com", false)]
		[InlineData("Email", null, false)]
		[InlineData("EmailOrPhoneNumber", "anna@example.com", true)]
		[InlineData("EmailOrPhoneNumber", "+4512345678", true)]
		[InlineData("EmailOrPhoneNumber", "12345678", true)]
		[InlineData("EmailOrPhoneNumber", "12 34", false)]
		[InlineData("EmailOrPhoneNumber", "anna", false)]
		[InlineData("Numeric", "0123", true)]
		[InlineData("Numeric", "+45", false)]
		[InlineData("Numeric", "", false)]
		public void RulesPassOnlyTheirValues(string rule, string value, bool passes)
		{
			Assert.Equal(passes, _Rules[rule].Check(value));
		}

		[Theory]
		[InlineData("Email", null, "Email address is required.")]
		[InlineData("Email", "fi@example", "Email address is not valid.")]
		[InlineData("Email", " fi@example.com ", null)]
		[InlineData("FullName", " ", "Full name is required.")]
		[InlineData("Password", "", "Password is required.")]
		[InlineData("PhoneNumber", "", "Phone number is required.")]
		[InlineData("PhoneNumber", "22 33", "Phone number is not valid.")]
		[InlineData("PhoneNumber", "22334455", null)]
		[InlineData("VerificationCode", "12a", "Verification code is not valid.")]
		public void ViewModelsCheckTheirFieldsInOrder(string field, string value, string error)
		{
			// Phone and code fields belong to the mobile-verification model and all other fields
			// to the create-account model; the cast to object gives the conditional a single type.
			object viewModel = field == "PhoneNumber" || field == "VerificationCode"
				? new MobileVerificationViewModel(new Session(), MobileVerificationPageType.Add)
				: (object)new CreateManualLoginViewModel(new Session());
			// The field string must match a property name exactly, or GetProperty returns null and
			// the test throws.
			var validatable = (ValidatableObject<string>)viewModel.GetType().GetProperty(field).GetValue(viewModel);
			validatable.Value = value;

			// A pass leaves no error text. A failure reports the first failing check, the required
			// check before the format check, so a null e-mail gives the required message rather
			// than the invalid one.
			Assert.Equal((error == null, error), (validatable.GetValidationResult(), validatable.ErrorText));
			// Only the e-mail is trimmed before it is checked and sent.
			Assert.Equal(field == "Email" ? value?.Trim() : value, validatable.Value);
		}
	}
}
