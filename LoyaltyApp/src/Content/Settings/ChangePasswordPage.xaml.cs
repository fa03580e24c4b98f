/*
 * Builds the compiled XAML password-change page and binds it to a new view model made from the
 * given session data and change type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using LoyaltyApp.Content.Base;
using LoyaltyApp.Infrastructure.Session;

namespace LoyaltyApp.Content.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : LoyaltyContentPage
    {
        private ChangePasswordViewModel _ViewModel;

        public ChangePasswordViewModel ViewModel
        {
            get => _ViewModel;
            // Setting the field and BindingContext together keeps the bindings pointed at whatever
            // view model the property returns.
            set => BindingContext = _ViewModel = value;
        }

        public ChangePasswordPage(ISessionData sessionData, PasswordChangeType type)
        {
            InitializeComponent();

            ViewModel = new ChangePasswordViewModel(sessionData, type);
        }
    }
}
