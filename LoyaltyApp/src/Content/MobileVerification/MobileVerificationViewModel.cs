/*
 * Runs the screen where a user enters or changes a phone number, with an optional SMS code check.
 * When the app data turns SMS off, OnSend checks that the number is free and saves it at once.
 * Otherwise the first OnSend sends a code, keeps it in _Code and sets IsCodeSent, and a later
 * OnSend compares the typed code with it. The page type decides how the number is saved. Add
 * creates the account and signs in, and the other type updates the signed-in user's data and pops
 * the page. The country list is fetched once from the service and supplies the dial code prefixed
 * to the typed number.
 */
using FFImageLoading.Forms;
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Services.ISDCountryCode;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.MobileVerification
{
    public class MobileVerificationViewModel : ValidationBaseViewModel
    {
        private ISessionData _SessionData;

        /// <summary>
        /// Holds the code returned by the SMS service; the typed code is compared with it on the
        /// device, and it is null until a send succeeds.
        /// </summary>
        private string _Code;
        /// <summary>
        /// Add leads to account creation in CreateOrUpdateUser; any other value updates the
        /// existing user.
        /// </summary>
        private MobileVerificationPageType _MobileVerificationPageType;

        private string _Header;
        public string Header
        {
            set => SetField(ref _Header, value);
            get => _Header;
        }

        private List<ISDCountryCodeModel> _Countries;
        public List<ISDCountryCodeModel> Countries
        {
            set => SetField(ref _Countries, value);
            get => _Countries;
        }

        private ISDCountryCodeModel _SelectedCountry;
        public ISDCountryCodeModel SelectedCountry
        {
            set => SetField(ref _SelectedCountry, value);
            get => _SelectedCountry;
        }

        private ValidatableObject<string> _PhoneNumber;
        public ValidatableObject<string> PhoneNumber
        {
            set => SetField(ref _PhoneNumber, value);
            get => _PhoneNumber;
        }

        private bool _IsCodeSent;
        public bool IsCodeSent
        {
            set => SetField(ref _IsCodeSent, value);
            get => _IsCodeSent;
        }

        private bool _SkipCodeSentFlow;
        public bool SkipCodeSentFlow
        {
            set => SetField(ref _SkipCodeSentFlow, value);
            get => _SkipCodeSentFlow;
        }

        private ValidatableObject<string> _VerificationCode;
        public ValidatableObject<string> VerificationCode
        {
            set => SetField(ref _VerificationCode, value);
            get => _VerificationCode;
        }
        /// <summary>
        /// As expression-bodied properties, each read of these builds a new Command. ResendCommand
        /// calls OnSendCode directly, skipping the IsCodeSent check in OnSend.
        /// </summary>
        public ICommand SendCommand => new Command(OnSend);
        public ICommand ResendCommand => new Command(OnSendCode);

        public MobileVerificationViewModel(ISessionData sessionData, MobileVerificationPageType verificationType)
        {
            _SessionData = sessionData;
            _MobileVerificationPageType = verificationType;
            PhoneNumber = new ValidatableObject<string>();
            VerificationCode = new ValidatableObject<string>();

            // With SMS turned off the wording is the same for both page types. With SMS on, Add
            // asks for a new number and the other type asks for a number to receive a code.
            SkipCodeSentFlow = !sessionData.AppData.IsSendSMS;
            if (SkipCodeSentFlow)
            {
                Title = ResourceStrings.PhoneNumberVerificationPage_PhoneNumber;
                Header = ResourceStrings.MobileVerification_PleaseEnterYourPhoneNumber;
            }
            else
            {
                if (_MobileVerificationPageType == MobileVerificationPageType.Add)
                {
                    Title = ResourceStrings.MobileVerification_MobileVerification;
                    Header = ResourceStrings.MobileVerification_PleaseEnterNewPhoneNumber;
                }
                else
                {
                    Title = ResourceStrings.PhoneNumberVerificationPage_PhoneNumberEdit;
                    Header = ResourceStrings.MobileVerification_PleaseEnterYourPhoneNumberToReceiveCode;
                }
            }
            // Runs last, once both ValidatableObject instances exist, since the rules are attached
            // to them.
            AddValidations();
        }

        public async Task InitializePhoneCodes()
        {
            WorkStart(ResourceStrings.WorkStart_LoadingInformation);

            // The fetch runs only while Countries is null, so repeat calls reuse the list, and a
            // failed or empty reply leaves it null for a later retry.
            if (Countries == null)
            {
                var countriesResult = await TinyIoCContainer.Current.Resolve<IISDCountryCodeService>().GetISDCountryCodes(_SessionData.AppData.SolutionId);
                if (countriesResult?.Content != null)
                {
                    Countries = new List<ISDCountryCodeModel>(countriesResult.Content);
                    if(_SessionData.AppData.DefaultCountry != null)
                    {
                        // The configured country is matched by name, ignoring case; an unknown
                        // name falls back to the first country, just like a missing setting.
                        SelectedCountry = Countries.FirstOrDefault(c => c.Name.Equals(_SessionData.AppData.DefaultCountry, StringComparison.OrdinalIgnoreCase))
                            ?? Countries.FirstOrDefault();
                    }
                    else
                    {
                        SelectedCountry = Countries.FirstOrDefault();
                    }
                }
            }

            WorkEnded();
        }

        private async void OnSend()
        {
            if (SkipCodeSentFlow)
            {
                WorkStart(ResourceStrings.PhoneNumberVerification_Verification);

                // The in-use query is made before the number is validated, but a validation
                // failure decides the message shown.
                ExchangeResult<bool> isPhoneNumberInUse = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().IsSetupDataInUse(
                    _SessionData.AppData.SolutionId,
                    phoneNumber: GetPhoneNumber());

                if (!PhoneNumber.GetValidationResult())
                {
                    ShowErrorToast(PhoneNumber.ErrorText);
                }
                else if (!isPhoneNumberInUse.Content)
                {
                    await CreateOrUpdateUser();
                }
                else
                {
                    ShowErrorToast(string.Format(ResourceStrings.LoyaltyApp_MessagePattern_AlreadyExistsInTheSystem,
                        ResourceStrings.PhoneNumberVerificationPage_PhoneNumber));
                }
                WorkEnded();
            }
            else
            {
                // The first tap sends the code, and later taps verify it. A failed send leaves
                // IsCodeSent false, so the next tap tries sending again.
                if (!IsCodeSent)
                {
                    OnSendCode();
                }
                else
                {
                    WorkStart(ResourceStrings.PhoneNumberVerification_Verification);

                    if (VerificationCode.GetValidationResult())
                    {
                        // Plain ordinal string equality, so for example a typed "012345" matches
                        // only a stored "012345", not "12345".
                        if (_Code != VerificationCode.Value)
                        {
                            ShowErrorToast(ResourceStrings.PhoneNumberVerificationViewModel_IncorrectCode);
                        }
                        else
                        {
                            await CreateOrUpdateUser();
                        }
                    }
                    else
                    {
                        ShowErrorToast(VerificationCode.ErrorText);
                    }

                    WorkEnded();
                }
            }
        }

        private async Task CreateOrUpdateUser()
        {
            if (_MobileVerificationPageType == MobileVerificationPageType.Add)
            {
                // CreateUserAndSignIn reads the number from CurrentUser, so it has to be set
                // first. A successful result needs no further action here.
                _SessionData.Account.CurrentUser.PhoneNumber = GetPhoneNumber();
                ExecuteResult result = await _SessionData.Account.CreateUserAndSignIn();
                if (!result.Success)
                {
                    ShowErrorToast(result.Message);
                }
            }
            else
            {
                WorkStart(ResourceStrings.SettingsPage_UpdatingUser);

                LoyaltyUserPersonalDataUpdateModel updateModel = new LoyaltyUserPersonalDataUpdateModel()
                {
                    SolutionId = _SessionData.AppData.SolutionId,
                    Guid = _SessionData.Account.CurrentUserAuthentication.Guid.GetValueOrDefault(),
                    PhoneNumber = GetPhoneNumber(),
                    IsPhoneNumberChanged = true,
                };

                ExchangeResult<ExecuteResult> updateResult = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().UpdateLoyaltyUserPersonalData(updateModel);

                // The null-conditional chain makes a missing reply or missing Content skip both
                // branches, so nothing is saved or shown and only WorkEnded runs.
                if (updateResult?.Content?.Success == false)
                {
                    ShowErrorToast(updateResult.Content.Message);
                }
                else if (updateResult?.Content != null)
                {
                    // The session copy is updated only after the server accepts the change, and
                    // then the detail stack pops back to the previous page.
                    _SessionData.Account.UpdateUserPersonalDataInformationInSession(updateModel);
                    if (Application.Current.MainPage is MainPage mainPage)
                    {
                        await ((NavigationPage)mainPage.Detail).PopAsync();
                    }
                }
                WorkEnded();
            }
        }

        private async void OnSendCode()
        {
            WorkStart(ResourceStrings.PhoneNumberVerification_SendingCode);

            if (PhoneNumber.GetValidationResult())
            {
                ExchangeResult<bool> isPhoneNumberInUse = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().IsSetupDataInUse(_SessionData.AppData.SolutionId,
                    phoneNumber: GetPhoneNumber());
                // The code is sent only for a number that passed validation and that the service
                // reports as unused.
                if (!isPhoneNumberInUse.Content)
                {
                    await SendSMSCode(_SessionData.AppData.LoyaltyAppGuid, _SessionData.AppData.SolutionId, GetPhoneNumber());
                }
                else
                {
                    ShowErrorToast(string.Format(ResourceStrings.LoyaltyApp_MessagePattern_AlreadyExistsInTheSystem,
                        ResourceStrings.PhoneNumberVerificationPage_PhoneNumber));
                }
            }
            else
            {
                ShowErrorToast(PhoneNumber.ErrorText);
            }

            WorkEnded();
        }

        private async Task SendSMSCode(Guid loyaltyAppGuid, int solutionId, string phoneNumber)
        {
            // Clearing first means a failed send leaves no earlier code. A typed code, which
            // validation requires to be non-empty, then cannot match null.
            _Code = null;

            var result = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().SendSmsCode(loyaltyAppGuid, solutionId, phoneNumber);
            if (result?.Content != null)
            {
                if (!result.Content.Success)
                {
                    ShowErrorToast(result.Content.Message);
                }
                else
                {
                    _Code = result.Content.Code;
                    // Setting this switches OnSend from sending to verifying on the next tap.
                    IsCodeSent = true;
                }
            }
        }

        private string GetPhoneNumber()
        {
            // Concatenates the dial code and the typed digits. For example, "+1" and "5550100"
            // give "+15550100". With no country selected the null prefix adds nothing, giving
            // "5550100".
            return SelectedCountry?.DialCode + PhoneNumber.Value;
        }

        private void AddValidations()
        {
            // Each field gets a not-empty rule and a numeric rule. Their messages are built from
            // the shared "please provide" and "not valid" patterns with the field's name.
            PhoneNumber.RegisterValidationRule(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = String.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.PhoneNumberVerificationPage_PhoneNumber)
            });
            PhoneNumber.RegisterValidationRule(new NumericRule<string>
            {
                ValidationMessage = String.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.PhoneNumberVerificationPage_PhoneNumber)
            });

            VerificationCode.RegisterValidationRule(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = String.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.PhoneNumberVerificationPage_VerificationCode)
            });
            VerificationCode.RegisterValidationRule(new NumericRule<string>
            {
                ValidationMessage = String.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.PhoneNumberVerificationPage_VerificationCode)
            });
        }
    }
}
