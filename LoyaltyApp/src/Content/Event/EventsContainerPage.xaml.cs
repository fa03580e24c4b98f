/*
 * Shows events in a carousel sized from the screen dimensions, with the navigation bar hidden and
 * a button positioned by the carousel's item height.
 */
using LoyaltyApp.Content.Base;
using LoyaltyApp.Localization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsContainerPage : LoyaltyTrackingContentPage
    {
        public EventsContainerPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // With a screen height of 800, the carousel and its items are 400 high.
            carousel.HeightRequest = carousel.ItemHeight = App.ScreenHeight / 2;
            carousel.ItemWidth = (int) (App.ScreenWidth / 1.5);

            // The top margin tracks the item height less 20, e.g. 380 for 400-high items.
            openButton.Margin = new Thickness(0, carousel.ItemHeight - 20, 0, 0);
        }
    }
}
