/*
 * Code-behind for a password-reset verification page: the constructor builds and binds a view
 * model from the verification type and session data, then hides the input group (email or mobile)
 * that type does not use. Phone codes load whenever the page appears.
 */
using System;
using LoyaltyApp.Infrastructure.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.ManualLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordVerificationPage
    {
        private ForgotPasswordVerificationPageViewModel _ViewModel;
        public ForgotPasswordVerificationPageViewModel ViewModel
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                // Setting the view model also makes it the binding context, so assigning a new one
                // rebinds the XAML.
                BindingContext = _ViewModel = value;
            }
        }

        public ForgotPasswordVerificationPage(ForgotPasswordVerificationType type, ISessionData sessionData)
        {
            InitializeComponent();
            ViewModel = new ForgotPasswordVerificationPageViewModel(type, sessionData);
            // Any other type value leaves both groups visible.
            switch (type)
            {
                case ForgotPasswordVerificationType.Email:
                    MobileGroup.IsVisible = false;
                    break;
                case ForgotPasswordVerificationType.Mobile:
                    EmailGroup.IsVisible = false;
                    break;
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so returning to the page loads the phone codes again.
            await ViewModel.InitializePhoneCodes();
        }
    }
}
