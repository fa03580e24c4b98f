/*
 * View model for the welcome screen. It reads the welcome text, the logo and whether Facebook
 * sign-in is offered from the shared session data. It also exposes three commands, each opening a
 * login or registration page. The same session data object is handed to every page it opens.
 */
using System;
using System.Windows.Input;
using LoyaltyApp.Infrastructure.Analytics;
using LoyaltyApp.IOC;
using LoyaltyApp.Infrastructure.Session;
using Xamarin.Forms;
using LoyaltyApp.Content.FacebookLogin;
using LoyaltyApp.Content.ManualLogin;
using LoyaltyApp.Content.CreateManualLogin;
using MelreVio.App.Content.ViewModels;

namespace LoyaltyApp.Content
{
    public class WelcomeViewModel : ContentPageViewModelBase
    {
        ISessionData _SessionData;
        public WelcomeViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
        }

        /// <summary>
        /// A missing FacebookModel counts as disabled, so this returns false rather than throwing.
        /// </summary>
        public bool IsFacebookLoginAvailable => _SessionData.AppData.FacebookModel?.IsEnabled ?? false;

        /// <summary>
        /// Each read of these command properties builds a new Command instance.
        /// </summary>
        public ICommand SignInWithFacebookCommand => new Command(OnSignInWithFacebook);

        public ICommand SignInManuallyCommand => new Command(OnSignInManually);

        public ICommand CreateManualAccountCommand => new Command(OnCreateManualAccount);


        public String WelcomeText => _SessionData.AppData.LoyaltyAppSetup.WelcomeText;

        public ImageSource LogoImage => _SessionData.AppData.LoyaltyAppSetup.LogoImageSource;

		void OnSignInWithFacebook()
        {
            var analyticsService = TinyIoC.TinyIoCContainer.Current.Resolve<IAnalyticsService>();
            // A null service skips the event, and the navigation below runs either way.
            analyticsService?.LogEvent("Facebook Registration Started", "Login", "", "");

            // Pushes onto the navigation of the app's current main page, so this relies on
            // MainPage being set.
            AppNavigation.Navigate(Application.Current.MainPage.Navigation, new FacebookLoginPage(_SessionData));
        }

		void OnSignInManually()
        {
            // Unlike the other two commands, manual sign-in logs no analytics event.
            AppNavigation.Navigate(Application.Current.MainPage.Navigation, new ManualLoginPage(_SessionData));
        }

		void OnCreateManualAccount()
        {
            var analyticsService = TinyIoC.TinyIoCContainer.Current.Resolve<IAnalyticsService>();
            analyticsService?.LogEvent("Manual Login Registration Started", "Login", "", "");

            AppNavigation.Navigate(Application.Current.MainPage.Navigation, new CreateManualLoginPage(_SessionData));
        }


	}
}
