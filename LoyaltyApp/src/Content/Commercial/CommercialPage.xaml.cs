/*
 * Wraps one commercial model in a view model that serves as the page's binding context, then sizes
 * the named XAML elements as fractions of the screen height.
 */
using LoyaltyApp.Infrastructure.Services.Commercial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommercialPage
    {
        private CommercialViewModel _ViewModel;
        public CommercialViewModel ViewModel
        {
            get => _ViewModel;
            // Setting the field and BindingContext together keeps bindings pointed at the current
            // view model.
            set => BindingContext = _ViewModel = value;
        }
        
        public CommercialPage(LoyaltyAppCommercialModel loyaltyAppCommercial)
        {
            ViewModel = new CommercialViewModel(loyaltyAppCommercial);
            InitializeComponent();

            // Named elements exist only after InitializeComponent, so sizing must follow it.
            BackgroundImage.HeightRequest = App.ScreenHeight / 2.5;

            HeaderGrid.Margin = new Thickness(0, App.ScreenHeight / 30, 0, 0);
            CommercialImage.HeightRequest = App.ScreenHeight / 4;
            CommercialFrame.Margin = new Thickness(0, App.ScreenHeight / 6, 0, 0);

            // Both sides derive from screen height, so the barcode stays square, e.g. 800 gives
            // 160 by 160.
            BarCodeImage.HeightRequest = App.ScreenHeight / 5;
            BarCodeImage.WidthRequest = App.ScreenHeight / 5;
        }
    }
}
