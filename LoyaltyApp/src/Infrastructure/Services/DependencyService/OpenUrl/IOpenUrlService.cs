/*
 * Opens a browser URL; TryOpen takes an app URL alongside a browser URL.
 */
namespace LoyaltyApp.Infrastructure.Services.DependencyService.OpenUrl
{
    public interface IOpenUrlService
    {
        void TryOpen(string appUrl, string browserUrl);
        void Open(string browserUrl);
    }
}
