using MelreVio.App.Content.ContentPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LoyaltyApp.Content.CalendarSynchronization
{
    public partial class CalendarSynchronizationOptionPage : BaseContentPage
    {
    }
}
