/*
 * Requests a solution's list of country dialing codes from the exchange service's
 * loyaltyApp/CountryCode/Get resource and returns the raw exchange result. Unlike the department
 * and setup services, it does no caching and no error tracking.
 */
using MelreVio.App.Core.Exchange;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.ISDCountryCode
{
    public class ISDCountryCodeService : IISDCountryCodeService
    {
        #region Private members
        private readonly IWeltaRioExchangeService _ExchangeService;

        private string GetBaseResource()
        {
            return $"loyaltyApp/CountryCode";
        }
        #endregion

        public ISDCountryCodeService(IWeltaRioExchangeService exchangeService) 
        {
            _ExchangeService = exchangeService;
        }
        public async Task<ExchangeResult<IList<ISDCountryCodeModel>>> GetISDCountryCodes(int solutionId)
        {
            // The result, including any failure, goes back to the caller unchecked.
            return await _ExchangeService.Get<IList<ISDCountryCodeModel>>(GetBaseResource() + "/Get", new
            {
                solutionId
            }, null, null, 0);
        }
    }
}
