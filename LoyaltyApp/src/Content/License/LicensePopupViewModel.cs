/*
 * Supplies the text for the license popup by filling the session's company name into a localized
 * message.
 */
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;

namespace LoyaltyApp.Content.License
{
    public class LicensePopupViewModel : ContentPageViewModelBase
    {
        private readonly ISessionData _SessionData;

        public LicensePopupViewModel(ISessionData sessionData)
        {
            _SessionData = sessionData;
        }

        /// <summary>
        /// Recomputed on each read, so it reflects the company name held in session data at that
        /// moment.
        /// </summary>
        public string Text => string.Format(ResourceStrings.LicenseIsMissing, _SessionData.AppData.CompanyName);
    }
}
