/*
 * Drives the manual sign-in screen: the user enters an email or phone and a password, each wrapped
 * in a ValidatableObject with rules registered at construction. The sign-in command validates both
 * fields and, if they pass, calls the session account's manual login. When login fails while the
 * network and server report OK, it asks the loyalty user service whether the entered email or
 * phone is already registered. It then shows an error popup offering either a password reset or
 * registration. Those two popup actions, and the matching commands, navigate to the
 * forgot-password or create-login pages with the same session data.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using LoyaltyApp.Content.ManualLogin;
using LoyaltyApp.Infrastructure.Services;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using LoyaltyApp.Localization;
using LoyaltyApp.Content.Base.Popups;
using System.Collections.Generic;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.IOC;
using LoyaltyApp.Content.Base;

namespace LoyaltyApp.Content.ManualLogin
{
	public class ManualLoginViewModel : ValidationBaseViewModel
	{
		private readonly ISessionData _SessionData;

		private ValidatableObject<string> _EmailOrPhone;
		public ValidatableObject<string> EmailOrPhone
		{
			get { return _EmailOrPhone; }
			set { SetField(ref _EmailOrPhone, value); }
		}
		
		private ValidatableObject<string> _Password;
		public ValidatableObject<string> Password
		{
			get { return _Password; }
			set { SetField(ref _Password, value); }
		}

        /// <summary>
        /// Each read of these properties builds a new Command around the matching handler.
        /// </summary>
        public ICommand SignInCommand => new Command(OnSignIn);

        public ICommand ForgotPasswordCommand => new Command(OnForgotPassword);

        public ICommand RegisterNowCommand => new Command(OnRegisterNow);

        public ImageSource LogoImage => _SessionData.AppData.LoyaltyAppSetup.LogoImageSource;
		
		public ManualLoginViewModel(ISessionData sessionData)
		{
			EmailOrPhone = new ValidatableObject<string>();
			// The field is set up to trim spaces from its value before AddValidations attaches the
			// rules below.
			EmailOrPhone.RegisterSpaceTrimValueManipulation();
			Password = new ValidatableObject<string>();

			_SessionData = sessionData;

			// This must come after both ValidatableObjects are created, because it registers rules
			// on them.
			AddValidations();
		}
		
		/// <summary>
		/// WorkStart and WorkEnded bracket the whole attempt, so the WorkEnded call is reached
		/// whether validation fails or the awaited sign-in returns.
		/// </summary>
		async void OnSignIn()
        {
            WorkStart(ResourceStrings.WorkStart_PleaseWait);
			if (Validate())
			{
				await SignIn(EmailOrPhone.Value, Password.Value);
			}

			WorkEnded();
        }
		
		async Task SignIn(string emailOrPhone, string password)
		{
			// The email or phone is passed both as the login name and as the last argument.
			var result = await _SessionData.Account.ManualLoginUser(emailOrPhone, password, LoginSetupType.Manual, emailOrPhone);

			// The popup appears only on a failed login while ExchangeSetup reports ServerState.OK;
			// on success, or when the server is unreachable, this method shows nothing.
			if (!result.Success && ExchangeSetup.GetNetworkAndServerState() == ServerState.OK)
			{
                var service = TinyIoC.TinyIoCContainer.Current.Resolve<ILoyaltyUserAppService>();
                // The second argument is null, so the lookup uses only the solution id and the
                // entered email or phone.
                var checkResult = await service.IsSetupDataInUse(_SessionData.AppData.SolutionId, null, emailOrPhone);
                // A null result or a null Content counts as false, which leads to the "not
                // recognized, create a new user" message.
                bool isSetupDataInUse = checkResult?.Content ?? false;

                var labels = new List<ErrorLabelModel>();

                // Each branch builds a three-part sentence for ErrorPopup, and only the middle
                // label carries an Action: the reset link calls OnForgotPassword and the create
                // link calls OnRegisterNow.
                if (isSetupDataInUse)
                {
                    labels.Add(new ErrorLabelModel { Text = ResourceStrings.SignIn_YourPasswordIsIncorrectYouCan });
                    labels.Add(new ErrorLabelModel { Text = ResourceStrings.SignIn_Reset, Action = () => OnForgotPassword() });
                    labels.Add(new ErrorLabelModel { Text = ResourceStrings.SignIn_It });
                }
				else
				{
                    labels.Add(new ErrorLabelModel { Text = ResourceStrings.SignIn_TheSpecifiedEmailIsNotRecognizedYouCan });
                    labels.Add(new ErrorLabelModel { Text = ResourceStrings.SignIn_Create, Action = () => OnRegisterNow() });
                    labels.Add(new ErrorLabelModel { Text = ResourceStrings.SignIn_ANewUser });
                }

                var popup = new ErrorPopup(labels);

                await Application.Current.MainPage.Navigation.PushPopupAsync(popup);
			}
		}

		async void OnForgotPassword()
		{
			// When the app is set to send SMS, the user goes to ForgotPasswordPage; otherwise
			// straight to email verification.
			if (_SessionData.AppData.IsSendSMS)
			{
				AppNavigation.Navigate(Application.Current.MainPage.Navigation, new ForgotPasswordPage(_SessionData));
			}
			else
			{
				AppNavigation.Navigate(Application.Current.MainPage.Navigation, new ForgotPasswordVerificationPage(ForgotPasswordVerificationType.Email, _SessionData));
			}
		}

		void OnRegisterNow()
		{
			AppNavigation.Navigate(Application.Current.MainPage.Navigation, new CreateManualLogin.CreateManualLoginPage(_SessionData));
		}

		void AddValidations()
		{
			EmailOrPhone.RegisterValidationRule(new NotNullOrEmptyRule<string> { ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.ManualLoginPage_EmailOrPhone) });
			// Rules are added in order, with the not-empty check ahead of the email-or-phone
			// format check.
			EmailOrPhone.RegisterValidationRule(new EmailOrPhoneNumberRule<string> { ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_ProvidedIsNotValid, ResourceStrings.ManualLoginPage_EmailOrPhone) });
			// Password gets only a not-empty rule, so any non-empty password passes local
			// validation and the server decides.
			Password.RegisterValidationRule(new NotNullOrEmptyRule<string> { ValidationMessage = string.Format(ResourceStrings.LoyaltyApp_MessagePattern_PleaseProvide, ResourceStrings.ManualLoginPage_Password) });
		}

    }
}
