/*
 * Requests an ExorLive access token for a solution and loyalty user from the
 * "loyaltyApp/ExorLive/Get" resource. Unlike the commercial and event services, Get never goes
 * through the injected cache service, so each call reaches the exchange service. The token comes
 * wrapped in an ExecuteResult inside the ExchangeResult, so callers unwrap two layers.
 */
using System;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.Models;

namespace LoyaltyApp.Infrastructure.Services.ExorLive
{
    public class ExorLiveService : IExorLiveService
    {
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly ICacheService _CacheService;

        private string GetBaseResource() => "loyaltyApp/ExorLive";

        public ExorLiveService(IWeltaRioExchangeService exchangeService, ICacheService cacheService)
        {
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }

        public async Task<ExchangeResult<ExecuteResult<ExorLiveTokenModel>>> Get(int solutionId, Guid loyaltyUserGuid)
        {
            // The 25-second timeout overload is used, a little longer than the event call's 20
            // seconds.
            return await _ExchangeService.Get<ExecuteResult<ExorLiveTokenModel>>(GetBaseResource() + "/Get", new
            {
                SolutionId = solutionId,
                LoyaltyUserGuid = loyaltyUserGuid
            }, TimeSpan.FromSeconds(25));
        }
    }
}
