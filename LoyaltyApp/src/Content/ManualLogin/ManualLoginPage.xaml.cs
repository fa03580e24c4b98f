/*
 * Builds the manual login page and binds it to a view model created from the session data given to
 * its constructor.
 */
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Content.Base;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.ManualLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManualLoginPage : LoyaltyContentPage
    {
        private ManualLoginViewModel _ViewModel;
        public ManualLoginViewModel ViewModel
        {
            get { return _ViewModel; }
            // The setter also makes the view model the page's BindingContext, so XAML bindings
            // read from it.
            set { BindingContext = _ViewModel = value; }
        }

        public ManualLoginPage(ISessionData sessionData)
        {
            InitializeComponent();

            ViewModel = new ManualLoginViewModel(sessionData);
        }
    }
}
