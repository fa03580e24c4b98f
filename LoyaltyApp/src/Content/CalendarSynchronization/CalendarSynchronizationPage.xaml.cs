/*
 * Code-behind for a page that sizes its sync image from the screen width and binds a view model
 * built from session data resolved from the TinyIoC container.
 */
using MelreVio.App.Content.ContentPages;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.CalendarSynchronization
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarSynchronizationPage : BaseContentPage
    {
        CalendarSynchronizationViewModel _ViewModel;

        public CalendarSynchronizationViewModel ViewModel
        {
            get { return _ViewModel; }
            // Setting the field and BindingContext together keeps the page's bindings pointed at
            // the current view model.
            set { BindingContext = _ViewModel = value; }
        }

        public CalendarSynchronizationPage()
        {
            InitializeComponent();
            // The height is 71/221 of the screen width, so a width of 442 gives 142.
            syncImage.HeightRequest = App.ScreenWidth * 71 / 221;
            var sessionData = TinyIoC.TinyIoCContainer.Current.Resolve<ISessionData>();
            // Going through the setter also sets BindingContext.
            ViewModel = new CalendarSynchronizationViewModel(sessionData);
        }
    }
}
