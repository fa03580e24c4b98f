/*
 * Displays one news item by binding the page to its view model and sizing the image to a third of
 * the screen height.
 */
using CarouselView.FormsPlugin.Abstractions;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Event {

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : MelreVio.App.Content.ContentPages.BaseContentPage {

        NewsItemViewModel _ViewModel;
        public NewsItemViewModel ViewModel {
            get => _ViewModel;
            // Setting this also replaces BindingContext, so the page's XAML bindings follow
            // whichever view model was assigned last.
            set => BindingContext = _ViewModel = value;
        }

        public NewsPage(NewsItemViewModel viewModel) {
            ViewModel = viewModel;
            InitializeComponent();
            ImageView.HeightRequest = App.ScreenHeight / 3;
        }
    }
}
