using MelreVio.App.Content.ContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.CalendarSynchronization
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarSynchronizationOptionPage : BaseContentPage
    {
        /// <summary>
        /// Parses this page's XAML at runtime, rather than using the compiled form requested above.
        /// </summary>
        void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CalendarSynchronizationOptionPage));
        }

    }
}
