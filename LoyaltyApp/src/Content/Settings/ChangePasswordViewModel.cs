/*
 * View model for a screen where the user types a new password twice. The constructor keeps the
 * session and change type, creates both input fields and registers a not-empty rule on each.
 * ChangePasswordCommand runs OnChangePassword. That method validates the fields and checks that
 * the two values match. It then sends the new password through the ILoyaltyUserAppService resolved
 * from TinyIoC. On success it copies the update into the session and leaves the screen in a way
 * chosen by the change type.
 */
namespace LoyaltyApp.Content.Settings
{
    using System;
    using System.Windows.Input;

    using MelreVio.App.Core.Exchange;

    using LoyaltyApp.Content.Base;
    using LoyaltyApp.Infrastructure.Session;
    using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
    using LoyaltyApp.Infrastructure.Validations;

    using TinyIoC;

    using Xamarin.Forms;

    public class ChangePasswordViewModel : ValidationBaseViewModel
    {
        private ISessionData _SessionData;
        private PasswordChangeType _ChangeType;

        public ChangePasswordViewModel(ISessionData sessionData, PasswordChangeType type)
        {
            this._SessionData = sessionData;
            this._ChangeType = type;

            // Both fields must exist before AddValidations runs, because it registers rules on
            // them and would hit null otherwise.
            this.Password = new ValidatableObject<string>();
            this.PasswordConfirm = new ValidatableObject<string>();
            this.AddValidations();
        }

        #region Properties

        private ValidatableObject<string> _Password;

        public ValidatableObject<string> Password
        {
            get
            {
                return this._Password;
            }

            set
            {
                this.SetField(ref this._Password, value);
            }
        }

        private ValidatableObject<string> _PasswordConfirm;

        public ValidatableObject<string> PasswordConfirm
        {
            get
            {
                return this._PasswordConfirm;
            }

            set
            {
                this.SetField(ref this._PasswordConfirm, value);
            }
        }

        #endregion Properties

        #region Commands

        public ICommand ChangePasswordCommand
        {
            // Each read of the property builds a new Command bound to OnChangePassword.
            get => new Command(this.OnChangePassword);
        }

        /// <summary>
        /// Declared async void because Command takes a plain Action, so nothing awaits this method.
        /// </summary>
        private async void OnChangePassword()
        {
            if (this.Validate())
            {
                // The comparison is case-sensitive, so "Secret" and "secret" count as different
                // and show the mismatch toast.
                if (!string.Equals(this.Password.Value, this.PasswordConfirm.Value, StringComparison.InvariantCulture))
                {
                    this.ShowErrorToast(LoyaltyApp.Localization.ResourceStrings.ChangePassword_PasswordDoNotMatch);
                }
                else
                {
                    this.WorkStart(LoyaltyApp.Localization.ResourceStrings.SettingsPage_UpdatingUser);

                    // GetValueOrDefault turns a missing user Guid into Guid.Empty instead of
                    // throwing.
                    var updateModel = new LoyaltyUserPersonalDataUpdateModel
                    {
                        SolutionId = this._SessionData.AppData.SolutionId,
                        Guid = this._SessionData.Account.CurrentUserAuthentication.Guid.GetValueOrDefault(),
                        Password = this.Password.Value,
                        IsPasswordChanged = true
                    };

                    var result = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().UpdateLoyaltyUserPersonalData(updateModel);

                    // A null result or null Content shows no message and only falls through to
                    // WorkEnded.
                    if (result?.Content != null)
                    {
                        if (!result.Content.Success)
                        {
                            this.ShowErrorToast(result.Content.Message);
                        }
                        else
                        {
                            // The session is updated only after the server reports success.
                            this._SessionData.Account.UpdateUserPersonalDataInformationInSession(updateModel);

                            // When the screen was opened from login, the whole root is replaced by
                            // a new MainPage. Otherwise this page is popped from the main page's
                            // Detail navigation stack.
                            if (this._ChangeType == PasswordChangeType.FromLoginPage)
                            {
                                Application.Current.MainPage = new Main.MainPage();
                            }
                            else
                            {
                                if (Application.Current.MainPage is Main.MainPage mainPage)
                                {
                                    await ((NavigationPage)mainPage.Detail).PopAsync();
                                }
                            }
                        }
                    }

                    // Runs after a success, a server failure or an empty response alike, ending
                    // the work started before the request.
                    this.WorkEnded();
                }
            }
        }

        #endregion Commands

        /// <summary>
        /// Adds the validations.
        /// </summary>
        private void AddValidations()
        {
            // Validate in OnChangePassword relies on these rules. Each message fills the shared
            // pattern with that field's label.
            this.Password.RegisterValidationRule(
                   new NotNullOrEmptyRule<string>
                   {
                       ValidationMessage = string.Format(LoyaltyApp.Localization.ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, LoyaltyApp.Localization.ResourceStrings.ManualLoginPage_Password)
                   });

            // Matching the two entries is not a rule here; OnChangePassword checks it separately
            // after validation passes.
            this.PasswordConfirm.RegisterValidationRule(
                   new NotNullOrEmptyRule<string>
                   {
                       ValidationMessage = string.Format(LoyaltyApp.Localization.ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, LoyaltyApp.Localization.ResourceStrings.ChangePassword_PasswordConfirmation)
                   });
        }
    }
}
