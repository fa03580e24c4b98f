/*
 * Backs a sign-up form that collects an email, password, full name, gender and optional birthday,
 * validates them, and hands a pending account to the mobile verification step. The constructor
 * creates the three validatable fields and then registers their rules through AddValidations, so
 * the rules exist before the create command can run. When the command fires and validation passes,
 * the user service is asked whether the email is already in use for this solution. If it is not,
 * user and login setup models are stored on the shared session account and the app navigates to
 * the verification page in add mode; otherwise an error toast is shown.
 */
using System;
using System.Windows.Input;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.MobileVerification;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.CreateManualLogin
{
    public class CreateManualLoginViewModel : ValidationBaseViewModel
    {
        private ISessionData _SessionData;
      
        private ValidatableObject<string> _Email;
        private ValidatableObject<string> _Password;
        private ValidatableObject<string> _FullName;
        private GenderType _Gender;
        private DateTime? _Birthday;
        private bool _ShowBirthday;
        #region ctor

        /// <summary>
        /// The fields must be created before AddValidations runs, because it registers rules on
        /// them. ShowBirthday copies the app setting only once, here.
        /// </summary>
        public CreateManualLoginViewModel(ISessionData sessionData)
        {
            // Gender starts as Male, so the form has a value even if the user never changes it.
            Gender = GenderType.Male;
            Password = new ValidatableObject<string>();
            Email = new ValidatableObject<string>();
            // Only Email gets this value manipulation; Password and FullName keep their values as
            // entered.
            Email.RegisterSpaceTrimValueManipulation();
            FullName = new ValidatableObject<string>();
            _SessionData = sessionData;
            AddValidations();
            ShowBirthday = sessionData.AppData.AllowBirthday;
        }

        #endregion


        #region Properties 
        public ImageSource LogoImage => _SessionData.AppData.LoyaltyAppSetup.LogoImageSource;

        #region - Email -

        public ValidatableObject<string> Email
        {
            get { return _Email; }
            set { SetField(ref _Email, value); }
        }

        #endregion

        #region - Password -

        public ValidatableObject<string> Password
        {
            get { return _Password; }
            set { SetField(ref _Password, value); }
        }
        #endregion

        #region - FullName -

        public ValidatableObject<string> FullName
        {
            get { return _FullName; }
            set { SetField(ref _FullName, value); }
        }
        #endregion

        #region - Gender - 

        public GenderType Gender
        {
            get { return _Gender; }
            set { SetField(ref _Gender, value); }
        }

        #endregion

        #region - Birthday -
        public DateTime? Birthday
        {
            get { return _Birthday; }
            set { SetField(ref _Birthday, value); }
        }
        #endregion

        #region - ShowBirthday - 
        public bool ShowBirthday
        {
            get { return _ShowBirthday; }
            set { SetField(ref _ShowBirthday, value); }
        }
        #endregion
        #endregion

        #region Commands
        /// <summary>
        /// Each read builds a new Command with no can-execute check, so the action is always
        /// available and validation happens inside the handler.
        /// </summary>
        public ICommand CreateUserCommand { get { return new Command(OnCreateUser); } }

        /// <summary>
        /// No account is created on the server here. The models go onto the session, and the
        /// verification page receives that same session object.
        /// </summary>
        private async void OnCreateUser()
        {
            if (Validate())
            {
                var result = await TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>().IsSetupDataInUse(_SessionData.AppData.SolutionId, null, Email.Value);
                // A true Content means the email is already taken, which leads to the error toast
                // below.
                if (!result.Content)
                {
                    var user = new LoyaltyUserModel
                    {
                        Email = Email.Value,
                        FullName = FullName.Value,
                        Birthday = Birthday,
                        Gender = Gender
                    };
                    // For manual login, the email is also the setup identifier and the password
                    // travels as the auth token.
                    var userSetup = new LoyaltyUserLoginSetupModel
                    {
                        SetupIdentifier = Email.Value,
                        AuthToken = Password.Value,
                        LoginType = LoginSetupType.Manual
                    };

                    _SessionData.Account.CurrentUser = user;
                    _SessionData.Account.CurrentUserAuthentication = userSetup;
                    // The page is pushed on the navigation stack of the current main page.
                    AppNavigation.Navigate(Application.Current.MainPage.Navigation, new MobileVerificationPage(_SessionData, MobileVerificationPageType.Add));
                }
                else
                {
                    ShowErrorToast(string.Format(ResourceStrings.LoyaltyApp_MessagePattern_AlreadyExistsInTheSystem, ResourceStrings.CreateManualLoginPage_EmailAddress));
                }
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Within each field, rules are registered in order. Email gets the non-empty rule before
        /// the format rule.
        /// </summary>
        private void AddValidations()
        {
            #region Email
            // Every message is built from a shared pattern string filled with the localized field
            // label.
            Email.RegisterValidationRule(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.CreateManualLoginPage_EmailAddress)
            });

            Email.RegisterValidationRule(new EmailRule<string>
            {
                ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.CreateManualLoginPage_EmailAddress)
            });
            #endregion

            #region - Password -
            Password.RegisterValidationRule(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.ManualLoginPage_Password)
            });
            #endregion
            #region - FullName -
            FullName.RegisterValidationRule(new NotNullOrEmptyRule<string>
            {
                ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.CreateManualLoginPage_FullName)
            });
            #endregion
        }
        #endregion
    }
}
