/*
 * Shows a page for a given server state, with no navigation bar, whose view model is built from
 * that state and bound to the page.
 */
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Infrastructure.Configuration;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.InternetConnection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InternetConnectionPage : BaseContentPage
    {
        InternetConnectionViewModel _ViewModel;

        public InternetConnectionPage(ServerState state)
        {
            InitializeComponent();

            ViewModel = new InternetConnectionViewModel(state);

            NavigationPage.SetHasNavigationBar(this, false);
        }

        public InternetConnectionViewModel ViewModel
        {
            get => _ViewModel;
            // One chained assignment keeps the getter and the page's data bindings on the same
            // view model instance.
            set => BindingContext = _ViewModel = value;
        }
    }
}
