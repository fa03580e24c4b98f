/*
 * Loads a loyalty user's punch cards for a solution from the loyalty API through
 * IWeltaRioExchangeService, with ICacheService choosing between cached and fresh data.
 * GetPunchCards picks the cache strategy and delivers the cards through a callback.
 * GetPunchCardsAsync performs the actual GET and is handed to the cache as its loader.
 * LoyaltyAppPunchCardModel is the card shape the response is deserialized into.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.PunchCard
{
    public class PunchCardService : IPunchCardService
    {
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly ICacheService _CacheService;
        private string GetBaseResource() => "loyaltyApp/PunchCard";

        public PunchCardService(IWeltaRioExchangeService exchangeService,
                                ICacheService cacheService)
        {
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }

        /// <summary>
        /// Both branches use the same key, e.g. "PunchCardService|GetPunchCards|5|" followed by the
        /// user Guid, so both read and write one cache entry per solution and user.
        /// </summary>
        public async Task
            GetPunchCards(bool fetchNew, int solutionId, Guid loyaltyUserGuid, Action<IList<LoyaltyAppPunchCardModel>> resultMethod)
        {
            if (fetchNew)
            {
                // With fetchNew true, GetServiceOrCacheValue is used with a 30-minute duration,
                // and resultMethod is then called once with whatever it returned.
                var result = await _CacheService.GetServiceOrCacheValue("PunchCardService|GetPunchCards|" + solutionId + "|" + loyaltyUserGuid,
                                                                        async () => { return await GetPunchCardsAsync(solutionId, loyaltyUserGuid); }
                                                                      , TimeSpan.FromMinutes(30));

                resultMethod.Invoke(result);
            }
            else
            {
                // Otherwise resultMethod itself is passed to GetCacheThenServiceValue, which
                // decides when and how often to call it; no duration is given on this path.
                await _CacheService.GetCacheThenServiceValue("PunchCardService|GetPunchCards|" + solutionId + "|" + loyaltyUserGuid,
                                                             async () => { return await GetPunchCardsAsync(solutionId, loyaltyUserGuid); }
                                                           , resultMethod);
            }
        }

        /// <summary>
        /// Issues a GET to loyaltyApp/PunchCard/Get with solutionId and loyaltyUserGuid as request
        /// data, and returns the whole ExchangeResult, failures included, to the cache layer.
        /// </summary>
        public async Task<MelreVio.App.Core.Exchange.ExchangeResult<IList<LoyaltyAppPunchCardModel>>>
            GetPunchCardsAsync(int solutionId, Guid loyaltyUserGuid)
        {
            return await _ExchangeService.Get<IList<LoyaltyAppPunchCardModel>>(GetBaseResource() + "/Get",
                                                                               new
                                                                               {
                                                                                   solutionId = solutionId,
                                                                                   loyaltyUserGuid = loyaltyUserGuid
                                                                               });
        }
    }

    public class LoyaltyAppPunchCardModel
    {
        public Guid PunchCardGuid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int NumberOfStamps { get; set; }

        public int StampCurrentValue { get; set; }

        public StampIcon? StampIcon { get; set; }

        public CardMode CardMode { get; set; }

        public string CouponCode { get; set; }
    }
}
