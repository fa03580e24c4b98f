/*
 * Page whose constructor loads its compiled XAML, then builds a CreateUserBirthdayViewModel from
 * the given session data and binds it as the page's context.
 */
using LoyaltyApp.Content.Base;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LoyaltyApp.Infrastructure.Session;

namespace LoyaltyApp.Content.CreateManualLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateUserBirthdayPage : LoyaltyContentPage
    {
        private CreateUserBirthdayViewModel _ViewModel;
        public CreateUserBirthdayViewModel ViewModel
        {
            get { return _ViewModel; }
            // Assigning the view model also sets BindingContext, so XAML bindings follow any
            // replacement.
            set { BindingContext = _ViewModel = value; }
        }

        public CreateUserBirthdayPage(ISessionData sessionData)
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the XAML-declared bindings already exist when the
            // context is set.
            ViewModel = new CreateUserBirthdayViewModel(sessionData);
        }
    }
}
