/*
 * Code-behind for the change-email page: it builds the XAML, then binds it to a
 * ChangeEmailViewModel built from the session data passed to the constructor.
 */
using MelreVio.App.Content.Controls;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Validations;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeEmailPage : LoyaltyContentPage
    {
        ValidationBaseViewModel _ViewModel;
        public ValidationBaseViewModel ViewModel
        {
            get => _ViewModel;
            // Setting this property also makes the value the page's BindingContext, so the XAML
            // bindings follow whatever view model is assigned.
            set => BindingContext = _ViewModel = value;
        }


        public ChangeEmailPage(ISessionData sessionData)
        {
            InitializeComponent();

            ViewModel = new ChangeEmailViewModel(sessionData);
        }
    }
}
