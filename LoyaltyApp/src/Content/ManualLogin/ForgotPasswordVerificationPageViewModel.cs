/*
 * Drives a forgot-password page that collects either an email address or a phone number, fixed by
 * the type given to the constructor, and asks the loyalty user service to send reset instructions
 * to it. The constructor sets the page texts and registers validation rules only for the field
 * that matches the type. In mobile mode InitializePhoneCodes should be awaited before sending,
 * because it fills Countries and picks the country whose dial code is prefixed to the typed
 * number. SendCommand validates, requests the reset, sets IsCodeSent on success and records which
 * address or number was used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.ISDCountryCode;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.ManualLogin
{
    public class ForgotPasswordVerificationPageViewModel : ValidationBaseViewModel
    {
        private ISessionData _SessionData;
        /// <summary>
        /// Fixed at construction; it selects the page texts, the validation rules and which field
        /// OnSend reads.
        /// </summary>
        private ForgotPasswordVerificationType _Type;

        private string _Header;
        private string _Text;
        private List<ISDCountryCodeModel> _Countries;
        private ISDCountryCodeModel _SelectedCountry;
        private ValidatableObject<string> _PhoneNumber;
        private ValidatableObject<string> _Email;
        private bool _IsCodeSent;

        private string _SelectedSourceName;

        public ForgotPasswordVerificationPageViewModel(ForgotPasswordVerificationType type, ISessionData sessionData)
        {
            Email = new ValidatableObject<string>();
            // Only Email gets this value manipulation; PhoneNumber has none registered, so its
            // value is used as entered.
            Email.RegisterSpaceTrimValueManipulation();
            PhoneNumber = new ValidatableObject<string>();

            _SessionData = sessionData;
            _Type = type;

            // A type value matching neither case leaves Title, Header and Text unset, and
            // AddValidations registers no rules for it.
            switch (_Type)
            {
                case ForgotPasswordVerificationType.Email:
                    Title = ResourceStrings.ForgotPassword_EmailVerification;
                    Header = ResourceStrings.ForgotPassword_EnterYourEmailBelowToReceiveYourPasswordResetInstructions;
                    Text = ResourceStrings.ForgotPassword_CheckYourEmail;
                    break;
                case ForgotPasswordVerificationType.Mobile:
                    Title = ResourceStrings.ForgotPassword_PhoneVerification;
                    Header = ResourceStrings.ForgotPassword_EnterYourPhoneNumberBelowToReceiveYourPasswordResetInstructions;
                    Text = ResourceStrings.ForgotPassword_CheckYourMessages;
                    break;
            }

            AddValidations();
        }

        public string Header
        {
            get { return _Header; }
            set { SetField(ref _Header, value); }
        }

        public string Text
        {
            get { return _Text; }
            set { SetField(ref _Text, value); }
        }

        public List<ISDCountryCodeModel> Countries
        {
            get { return _Countries; }
            set { SetField(ref _Countries, value); }
        }

        public ISDCountryCodeModel SelectedCountry
        {
            get { return _SelectedCountry; }
            set { SetField(ref _SelectedCountry, value); }
        }

        public ValidatableObject<string> PhoneNumber
        {
            get { return _PhoneNumber; }
            set { SetField(ref _PhoneNumber, value); }
        }

        public ValidatableObject<string> Email
        {
            get { return _Email; }
            set { SetField(ref _Email, value); }
        }

        public bool IsCodeSent
        {
            get { return _IsCodeSent; }
            set { SetField(ref _IsCodeSent, value); }
        }

        public string SelectedSourceName
        {
            get { return _SelectedSourceName; }
            set { SetField(ref _SelectedSourceName, value); }
        }

        /// <summary>
        /// A new Command instance is created each time this property is read.
        /// </summary>
        public ICommand SendCommand => new Command(OnSend);

        public async Task InitializePhoneCodes()
        {
            WorkStart(ResourceStrings.WorkStart_LoadingInformation);
            // Countries is fetched at most once; later calls skip the fetch but still pass through
            // WorkStart and WorkEnded. For the email type Countries stays null, so every call does
            // nothing else.
            if (Countries == null)
            {
                if (_Type == ForgotPasswordVerificationType.Mobile)
                {
                    var http = await TinyIoCContainer.Current.Resolve<IISDCountryCodeService>().GetISDCountryCodes(_SessionData.AppData.SolutionId);
                    // A null response or null content leaves Countries null, so the next call
                    // tries the fetch again.
                    if (http != null && http.Content != null)
                    {
                        Countries = new List<ISDCountryCodeModel>(http.Content);
                        if (_SessionData.AppData.DefaultCountry != null)
                        {
                            // Matched by country name ignoring case; when no name matches, the
                            // first entry is selected.
                            SelectedCountry = Countries.FirstOrDefault(c => c.Name.Equals(_SessionData.AppData.DefaultCountry, StringComparison.OrdinalIgnoreCase))
                                ?? Countries.FirstOrDefault();
                        }
                        else
                        {
                            SelectedCountry = Countries.FirstOrDefault();
                        }
                    }
                }
            }

            WorkEnded();
        }

        async void OnSend()
        {
            // WorkEnded below also runs when validation fails, so the busy state started here is
            // ended in that case too.
            WorkStart(ResourceStrings.WorkStart_ResettingPassword);
            if (Validate())
            {
                switch (_Type)
                {
                    case ForgotPasswordVerificationType.Email:
                        await Request(_SessionData.AppData.SolutionId, Email.Value);
                        // SelectedSourceName is set whether or not the request succeeded, so only
                        // IsCodeSent tells the page that the reset was sent.
                        SelectedSourceName = Email.Value;
                        break;
                    case ForgotPasswordVerificationType.Mobile:
                        // GetPhoneNumber is evaluated again after the await, so the recorded
                        // number reflects SelectedCountry and PhoneNumber as they are once the
                        // request has finished.
                        await Request(_SessionData.AppData.SolutionId, GetPhoneNumber());
                        SelectedSourceName = GetPhoneNumber();
                        break;
                }
            }
            WorkEnded();
        }

        /// <summary>
        /// SelectedCountry stays null when country codes were not loaded; the typed digits are then
        /// used without a dial code.
        /// </summary>
        string GetPhoneNumber()
        {
            // String concatenation treats a null operand as empty: with DialCode "+44" and Value
            // "7700" the result is "+447700"; with no country it is "7700"; with both null it is
            // an empty string.
            return SelectedCountry?.DialCode + PhoneNumber.Value;
        }

        /// <summary>
        /// A null or unsuccessful response with no message leaves IsCodeSent false and shows
        /// nothing. Reading http.Content assumes the service call itself returned a non-null
        /// result.
        /// </summary>
        async Task Request(int solutionId, string emailOrPhone)
        {
            var http = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().ResetPassword(_SessionData.AppData.LoyaltyAppGuid, solutionId, emailOrPhone);

            // A null Content or a null Success both count as failure here.
            if (http.Content?.Success ?? false)
            {
                IsCodeSent = true;
            }
            else if (!string.IsNullOrEmpty(http.Content?.Message))
            {
                // Content is known to be non-null at this point because the preceding check found
                // a non-empty Message on it.
                ShowMessageToast(http.Content.Message);
            }
        }

        void AddValidations()
        {
            switch (_Type)
            {
                case ForgotPasswordVerificationType.Email:
                    // The emptiness rule is registered before the format rule, so empty input is
                    // reported as missing rather than as invalid.
                    Email.RegisterValidationRule(new NotNullOrEmptyRule<string>
                    {
                        ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.CreateManualLoginPage_EmailAddress)
                    });
                    Email.RegisterValidationRule(new EmailRule<string>
                    {
                        ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.CreateManualLoginPage_EmailAddress)
                    });
                    break;
                case ForgotPasswordVerificationType.Mobile:
                    PhoneNumber.RegisterValidationRule(new NotNullOrEmptyRule<string>
                    {
                        ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.PhoneNumberVerificationPage_PhoneNumber)
                    });
                    // NumericRule sees only the typed digits; the dial code is joined on later in
                    // GetPhoneNumber, so any non-digit characters in it never reach this rule.
                    PhoneNumber.RegisterValidationRule(new NumericRule<string>
                    {
                        ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.PhoneNumberVerificationPage_PhoneNumber)
                    });
                    break;
            }
        }
    }
}
