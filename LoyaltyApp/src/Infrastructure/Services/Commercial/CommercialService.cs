/*
 * Loads loyalty-app commercials for one solution and loyalty user from the exchange service,
 * behind a cache. GetCommercials picks the cache strategy from fetchNew. With true, it awaits
 * GetServiceOrCacheValue and passes that one result to resultMethod. With false, it hands
 * resultMethod to GetCacheThenServiceValue, which decides when to call it. Both branches use the
 * same key, so they share cache entries. GetCommercialsAsync does the actual GET.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;

namespace LoyaltyApp.Infrastructure.Services.Commercial
{
    public class CommercialService : ICommercialService
    {
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly ICacheService _CacheService;

        private string GetBaseResource() => "loyaltyApp/Commercial";

        public CommercialService(IWeltaRioExchangeService exchangeService, ICacheService cacheService)
        {
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }

        public async Task GetCommercials(bool fetchNew, int solutionId, Guid loyaltyUserGuid, Action<IList<LoyaltyAppCommercialModel>> resultMethod)
        {
            if (fetchNew)
            {
                // The key joins the solution and user, so solutionId 7 gives
                // "CommercialService|GetCommercials|7|" plus the Guid text, and each user gets a
                // separate entry that is kept for 30 minutes.
                var result = await _CacheService.GetServiceOrCacheValue("CommercialService|GetCommercials|" + solutionId + "|" + loyaltyUserGuid, () => GetCommercialsAsync(solutionId, loyaltyUserGuid), TimeSpan.FromMinutes(30));
                resultMethod.Invoke(result);
            }
            else
            {
                await _CacheService.GetCacheThenServiceValue("CommercialService|GetCommercials|" + solutionId + "|" + loyaltyUserGuid, () => GetCommercialsAsync(solutionId, loyaltyUserGuid), resultMethod);
            }
        }

        public async Task<ExchangeResult<IList<LoyaltyAppCommercialModel>>> GetCommercialsAsync(int solutionId, Guid loyaltyUserGuid)
        {
            // No timeout is passed here, unlike the event and ExorLive calls, so the exchange
            // service's default applies.
            return await _ExchangeService.Get<IList<LoyaltyAppCommercialModel>>(GetBaseResource() + "/Get", new
            {
                SolutionId = solutionId,
                LoyaltyUserGuid = loyaltyUserGuid
            });
        }
    }
}
