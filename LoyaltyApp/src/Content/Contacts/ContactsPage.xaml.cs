/*
 * Xamarin.Forms page that creates a ContactsViewModel from the session data it is given, binds the
 * page to it, and calls its Initialize each time the page appears.
 */
using LoyaltyApp.Infrastructure.Session;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MelreVio.App.Content.ContentPages;

namespace LoyaltyApp.Content.Contacts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsPage : BaseContentPage
    {
        private ContactsViewModel _ViewModel;

        public ContactsViewModel ViewModel 
        { 
            get
            {
                return _ViewModel;
            }

            set
            {
                // Assigning the view model also replaces BindingContext, so XAML bindings follow
                // whichever model was set last.
                BindingContext = _ViewModel = value;
            }
        }

        public ContactsPage(ISessionData sessionData)
        {
            InitializeComponent();

            ViewModel = new ContactsViewModel(sessionData);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, so returning to the page calls Initialize again.
            ViewModel.Initialize();
        }
    }
}
