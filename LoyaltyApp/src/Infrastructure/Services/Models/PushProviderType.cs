/*
 * Enumerates push providers; AppCenter is zero, so it is the enum's default value.
 */
namespace LoyaltyApp.Infrastructure.Services.Models
{
    public enum PushProviderType
    {
        AppCenter = 0,
        Azure = 1
    }
}
