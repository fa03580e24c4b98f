/*
 * Backs the settings screen: it holds the editable profile fields, validates the full name and
 * sends profile updates to the loyalty user service. The email, password and phone number actions
 * each first store a snapshot of the current fields in the session account's UpdateModel. Each
 * then pushes its page onto the navigation stack of the main page's detail, so the pushed page
 * works from the edited values. Saving copies the update into the session only after the service
 * reports success. Logging out is handed to the session account.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Settings
{
    public class SettingsViewModel : ValidationBaseViewModel
    {
        private ISessionData _SessionData;

        private ValidatableObject<string> _FullName;
        private GenderType _Gender;
        private DateTime? _Birthday;

        private bool _ShowBirthday;
        private string _PhoneNumber;
        private string _Email;
        private bool _IsManualLoginType;

        public SettingsViewModel(ISessionData sessionData)
        {
            // FullName must exist before AddValidations runs, because the rule is registered on
            // this instance. Assigning a new FullName later would drop that rule.
            this.FullName = new ValidatableObject<string>();

            _SessionData = sessionData;

            // The default birthday is January 1 of the current year on the device clock.
            Birthday = new DateTime(DateTime.Now.Year, 1, 1);

            AddValidations();

            this.ShowBirthday = sessionData.AppData.AllowBirthday;
        }

        /// <summary>
        /// Each of these getters builds a new Command on every read.
        /// </summary>
        public ICommand UpdateUserCommand => new Command(OnUpdateUser);
        public ICommand ChangeEMailCommand => new Command(OnChangeEMail);
        public ICommand ChangePasswordCommand => new Command(OnChangePassword);
        public ICommand ChangePhoneNumberCommand => new Command(OnChangePhoneNumber);
        public ICommand LogOutCommand => new Command(OnLogOut);

        public ValidatableObject<string> FullName
        {
            get { return _FullName; }
            set { SetField(ref _FullName, value); }
        }

        public GenderType Gender
        {
            get { return _Gender; }
            set { SetField(ref _Gender, value); }
        }

        public DateTime? Birthday
        {
            get { return _Birthday; }
            set { SetField(ref _Birthday, value); }
        }

        public bool ShowBirthday
        {
            get => this._ShowBirthday;
            set { SetField(ref _ShowBirthday, value); }
        }

        public string PhoneNumber
        {
            get => _PhoneNumber;
            set { SetField(ref _PhoneNumber, value); }
        }

        public string Email
        {
            get => _Email;
            set { SetField(ref _Email, value); }
        }

        public bool IsManualLoginType
        {
            get => this._IsManualLoginType;
            set { SetField(ref _IsManualLoginType, value); }
        }

        private async void OnUpdateUser()
        {
            // When validation fails, nothing is sent and no busy state is started.
            if (Validate())
            {
                WorkStart(ResourceStrings.SettingsPage_UpdatingUser);

                // The same model instance is sent to the service and, on success, written into the
                // session, so both hold identical values.
                var updateModel = getUpdateModel();
                var result = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().UpdateLoyaltyUser(
                    updateModel);

                // A null result or null content shows no message. WorkEnded runs either way once
                // the call returns.
                if (result?.Content != null)
                {
                    if (!result.Content.Success)
                    {
                        ShowErrorToast(result.Content.Message);
                    }
                    else
                    {
                        _SessionData.Account.UpdateUserInformationInSession(updateModel);
                    }
                }

                WorkEnded();
            }
        }

        private void AddValidations()
        {
            this.FullName.RegisterValidationRule(new Infrastructure.Validations.NotNullOrEmptyRule<string>()
                {ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.CreateManualLoginPage_FullName)});
        }

        private async void OnChangeEMail()
        {
            _SessionData.Account.UpdateModel = getUpdateModel();

            // Navigation only happens when the main page is a MainPage. Otherwise the snapshot is
            // stored but no page opens.
            if (Application.Current.MainPage is MainPage main)
            {
                await (main.Detail as NavigationPage).PushAsync(new ChangeEmailPage(_SessionData));
            }
        }

        private async void OnChangePassword()
        {
            _SessionData.Account.UpdateModel = getUpdateModel();

            if (Application.Current.MainPage is MainPage main)
            {
                await (main.Detail as NavigationPage).PushAsync(new ChangePasswordPage(_SessionData,
                    PasswordChangeType.FromSettingsPage));
            }
        }

        private async void OnChangePhoneNumber()
        {
            _SessionData.Account.UpdateModel = getUpdateModel();
            if (Application.Current.MainPage is MainPage master)
            {
                // The verification page is opened in its Edit mode, reached the same way as the
                // other change pages.
                var page = new MobileVerification.MobileVerificationPage(this._SessionData,
                    LoyaltyApp.Content.MobileVerification.MobileVerificationPageType.Edit);

                await (master.Detail as NavigationPage).PushAsync(page);
            }
        }

        private async void OnLogOut()
        {
            WorkStart(ResourceStrings.WorkStart_LogOut);
            // SignOut receives the whole session data, not just the account.
            await _SessionData.Account.SignOut(_SessionData);
            WorkEnded();
        }

        private LoyaltyUserUpdateModel getUpdateModel()
        {
            // Guid comes from CurrentUserAuthentication and falls back to the default empty Guid
            // when unset. The other values are the current unsaved fields. PhoneNumber and Email
            // are not part of the model.
            return new LoyaltyUserUpdateModel()
                {SolutionId = _SessionData.AppData.SolutionId, Guid = _SessionData.Account.CurrentUserAuthentication.Guid.GetValueOrDefault(), FullName = FullName.Value, Birthday = Birthday, Gender = Gender};
        }
    }
}
