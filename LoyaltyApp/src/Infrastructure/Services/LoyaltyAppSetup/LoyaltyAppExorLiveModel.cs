/*
 * Holds only an enabled flag for this feature's configuration.
 */
namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppExorLiveModel
    {
        public bool IsEnabled { get; set; }
    }
}
