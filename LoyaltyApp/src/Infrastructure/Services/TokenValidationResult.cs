/*
 * Token check outcome: no cookie, invalid, expired, or valid.
 */
namespace LoyaltyApp.Infrastructure.Services
{
    public enum TokenValidationResult
    {
        CookieNotProvided,
        NotValid,
        Expired,
        Valid
    }
}
