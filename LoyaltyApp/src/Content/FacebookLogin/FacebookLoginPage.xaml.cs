/*
 * Drives a browser-based Facebook sign-in. The web view loads the view model's dialog URL and is
 * hidden while any navigation is in progress. After each completed navigation, the URL is checked
 * first for an access token, which is handed to the view model. Failing that, it is checked for an
 * error, which pops this page. Any other URL simply shows the view again.
 */
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Content;
using LoyaltyApp.Content.MobileVerification;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.FacebookLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FacebookLoginPage : BaseContentPage
    {
        private FacebookLoginViewModel _ViewModel;
        public FacebookLoginViewModel ViewModel
        {
            get => _ViewModel;
            set => BindingContext = _ViewModel = value;
        }

        public FacebookLoginPage(ISessionData sessionData)
        {
            InitializeComponent();

            ViewModel = new FacebookLoginViewModel(sessionData);
        }

        private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The view stays hidden until Navigated decides, so it remains hidden whenever the
            // landed URL carries a token or an error.
            webView.IsVisible = false;
        }
        private async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            string accessToken = ViewModel.ExtractAccessTokenFromUrl(e.Url);

            // Both extractors return an empty string when their marker text is absent, which is
            // exactly what these comparisons test for.
            if (accessToken != "")
                await ViewModel.ProcessLoginResult(accessToken);
            else
            {
                string errorToken = ViewModel.ExtractErrorFromUrl(e.Url);

                if (errorToken != "")
                    await AppNavigation.Back(Application.Current.MainPage.Navigation, 1);
                else
                    webView.IsVisible = true;
            }
        }
    }
}
