/*
 * Opens links, either straight in the browser or first trying an app-specific URL and falling back
 * to the browser URL when that throws.
 */
using LoyaltyApp.Infrastructure.Services.DependencyService.OpenUrl;
using Xamarin.Forms;

[assembly: Dependency(typeof(LoyaltyApp.Droid.Services.OpenUrlService))]
namespace LoyaltyApp.Droid.Services
{
    public class OpenUrlService : IOpenUrlService
    {
        public void Open(string browserUrl)
        {
            Device.OpenUri(new System.Uri(browserUrl)); // Direct to Browser
        }

        /// <summary>
        /// Any exception, including a malformed appUrl, triggers the browser fallback; a failure
        /// there propagates to the caller.
        /// </summary>
        public void TryOpen(string appUrl, string browserUrl)
        {
            try {
                Device.OpenUri(new System.Uri(appUrl)); // Try to open app
            }
            catch {
                Device.OpenUri(new System.Uri(browserUrl)); // If exception, open in browser
            }
        }
    }
}
