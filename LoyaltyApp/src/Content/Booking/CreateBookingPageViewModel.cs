/*
 * Builds the online booking link from the selected department's site configuration and the current
 * user's Guid. Once the web view reaches the configured end URL, it goes back one page.
 */
using LoyaltyApp.IOC;
using LoyaltyApp.Infrastructure.Services.Department;
using System;
using System.Linq;
using System.Threading.Tasks;
using TinyIoC;
using Xamarin.Forms;
using MelreVio.App.Content.ViewModels;

namespace LoyaltyApp.Content.Booking
{
    public class CreateBookingPageViewModel : ContentPageViewModelBase
    {
        private SiteUrlConfiguration _SiteUrlConfiguration;
        private string _WebLink;

        public CreateBookingPageViewModel()
        {
            var sessionData = TinyIoCContainer.Current.Resolve<Infrastructure.Session.ISessionData>();
            // SingleOrDefault throws if more than one OnlineBooking entry exists. A null
            // configuration list gives a null configuration.
            _SiteUrlConfiguration = sessionData.Department.SelectedDepartment.SiteUrlConfigurations
                ?.SingleOrDefault(x => x.SiteType == SiteTypeEnum.OnlineBooking);

            // Concatenating null pieces yields empty strings, so with no configuration and no user
            // the link is an empty string.
            WebLink = _SiteUrlConfiguration?.StartUrl + sessionData.Account?.CurrentUser?.Guid;
        }

        public string WebLink
        {
            get => _WebLink;
            set => SetField(ref _WebLink, value);
        }

        public async Task NavigatedAsync(string url)
        {
            // Requires an exact, non-empty match; a missing end URL never closes the page.
            if (!string.IsNullOrEmpty(_SiteUrlConfiguration?.EndtUrl)
                && _SiteUrlConfiguration.EndtUrl == url)
            {
                await AppNavigation.Back(Application.Current.MainPage.Navigation, 1);
            }
        }
    }
}
