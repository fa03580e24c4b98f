/*
 * Code-behind for a Xamarin.Forms page that builds its view model from session data and a
 * verification type, binds it, and has it load phone codes whenever the page appears.
 */
using LoyaltyApp.Infrastructure.Session;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.MobileVerification
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MobileVerificationPage : Base.LoyaltyContentPage
    {
        MobileVerificationViewModel _ViewModel;
        public MobileVerificationViewModel ViewModel
        {
            get => _ViewModel;
            // Setting this also replaces the BindingContext, so the XAML bindings follow the new
            // view model.
            set => BindingContext = _ViewModel = value;
        }
        
        public MobileVerificationPage(ISessionData sessionData, MobileVerificationPageType verificationType)
        {
            InitializeComponent();
			
            ViewModel = new MobileVerificationViewModel(sessionData, verificationType);
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so phone codes reload whenever the user returns to the
            // page.
            await ViewModel.InitializePhoneCodes();
        }
    }
}
