/*
 * Lets the signed-in user change their email address. The editable value starts from the session's
 * current user email and is checked by a not-empty rule and an email-format rule. When the command
 * runs and validation passes, it sends a personal-data update flagged as an email change. On
 * failure it shows the server's message; otherwise it updates the session and returns to the
 * previous page.
 */
using MelreVio.App.Core;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.Localization;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Settings
{
    public class ChangeEmailViewModel : ValidationBaseViewModel
    {
        private ISessionData _SessionData;

        public ChangeEmailViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
            // Seeded from the session, so the field opens showing the email on record; the
            // constructor needs Account.CurrentUser to be set.
            Email = new ValidatableObject<string>
            {
                Value = _SessionData.Account.CurrentUser.Email
            };

            Email.RegisterSpaceTrimValueManipulation();

            AddValidations();
        }

        private ValidatableObject<string> _Email;

        public ValidatableObject<string> Email
        {
            get { return _Email; }
            set { SetField(ref _Email, value); }
        }

        /// <summary>
        /// Each read builds a new Command bound to OnChangeEmail.
        /// </summary>
        public ICommand ChangeEmailCommand => new Command(OnChangeEmail);

        private async void OnChangeEmail()
        {
            if (Validate())
            {
                WorkStart(ResourceStrings.SettingsPage_UpdatingUser);
                // IsEmailChanged marks the email as the field this update concerns.
                var updateModel = new LoyaltyUserPersonalDataUpdateModel
                {
                    SolutionId = _SessionData.AppData.SolutionId,
                    Guid = _SessionData.Account.CurrentUserAuthentication.Guid.GetValueOrDefault(),
                    Email = Email.Value,
                    IsEmailChanged = true
                };

                var loyaltyUserAppService = TinyIoC.TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>();
                var response = await loyaltyUserAppService.UpdateLoyaltyUserPersonalData(updateModel);

                // Only an explicit Success of false counts as failure; a null response or null
                // content skips both branches, leaving the session untouched.
                if (response?.Content?.Success == false)
                {
                    ShowErrorToast(response.Content.Message);
                }
                else if (response?.Content != null)
                {
                    // The session changes only after the server accepts the update; the page is
                    // popped from the detail NavigationPage only when the main page is a MainPage.
                    _SessionData.Account.UpdateUserPersonalDataInformationInSession(updateModel);

                    if (Application.Current.MainPage is MainPage mainPage)
                    {
                        await ((NavigationPage)mainPage.Detail).PopAsync();
                    }
                }

                // Reached on every outcome, a missing answer included, after any navigation.
                WorkEnded();
            }
        }

        private void AddValidations()
        {
            // The empty check is registered before the format check.
            Email.RegisterValidationRule(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.CreateManualLoginPage_EmailAddress)
            });

            Email.RegisterValidationRule(new EmailRule<string>
            {
                ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.CreateManualLoginPage_EmailAddress)
            });
        }
    }
}
