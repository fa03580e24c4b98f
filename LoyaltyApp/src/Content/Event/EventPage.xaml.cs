/*
 * Shows one event item: the constructor stores its view model as the binding context before the
 * XAML loads, then sizes the image to half the screen height.
 */
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPage : BaseContentPage

    {
        EventItemViewModel _ViewModel;
        public EventItemViewModel ViewModel
        {
            get { return _ViewModel; }
            // Assigning here updates both the field and BindingContext, so the page's bindings
            // follow any replaced view model.
            set { BindingContext = _ViewModel = value; }
        }
        public EventPage(EventItemViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();

            ImageView.HeightRequest = App.ScreenHeight / 2;
        }
    }
}
