/*
 * Pairs a country name with its international dialing code string.
 */
namespace LoyaltyApp.Infrastructure.Services.ISDCountryCode
{
    public class ISDCountryCodeModel
    {
        public string Name { get; set; }
        public string DialCode { get; set; }
    }
}
