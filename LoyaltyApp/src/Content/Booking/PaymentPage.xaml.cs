/*
 * Shows the reservation's payment site in a web view. Loading is triggered when the page appears.
 * Each navigation URL is handed to the view model, which decides whether to go back or finish the
 * payment.
 */
using LoyaltyApp.Content.Base;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Booking
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentPage : LoyaltyGeneralContentPage
    {
        private PaymentPageViewModel _ViewModel;
        public PaymentPageViewModel ViewModel
        {
            get => _ViewModel;
            set => BindingContext = _ViewModel = value;
        }

        public PaymentPage(ReservationModel reservation)
        {
            ViewModel = new PaymentPageViewModel(reservation);
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so coming back to this page fetches the payment URL again.
            await ViewModel.Initialize();
        }

        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            await ViewModel.NavigatingAsync(e.Url);
        }
    }
}
