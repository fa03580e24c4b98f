/*
 * Hosts the online booking web view. The view model is created before InitializeComponent so the
 * XAML bindings find it. Each completed navigation URL is forwarded to the view model, which may
 * close the page.
 */
using LoyaltyApp.Content.Base;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateBookingPage : LoyaltyGeneralContentPage
    {
        private CreateBookingPageViewModel _ViewModel;
        public CreateBookingPageViewModel ViewModel
        {
            get => _ViewModel;
            // Sets the backing field and the BindingContext together.
            set => BindingContext = _ViewModel = value;
        }

        public CreateBookingPage()
        {
            Title = ResourceStrings.CreateBookingPage_Title;
            ViewModel = new CreateBookingPageViewModel();
            InitializeComponent();
        }

        private async void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            await ViewModel.NavigatedAsync(e.Url);
        }
    }
}
