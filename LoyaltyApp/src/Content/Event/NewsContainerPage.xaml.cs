/*
 * A compiled XAML page on LoyaltyTrackingContentPage that loads its markup and hides the
 * navigation bar.
 */
using LoyaltyApp.Content.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.Event
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsContainerPage : LoyaltyTrackingContentPage
    {
        #region Constructors

        public NewsContainerPage()
        {
            InitializeComponent();
            // This only takes effect when a NavigationPage hosts this page.
            NavigationPage.SetHasNavigationBar(this, false);
        }

        #endregion
    }
}
