/*
 * Loads the combined event and news payload for a solution and department through the exchange
 * service, behind a cache. GetEvents uses fetchNew to choose between awaiting
 * GetServiceOrCacheValue and invoking the callback once, or handing the callback to
 * GetCacheThenServiceValue. Both paths build the same key, so they share entries. GetEventsAsync
 * performs the GET with a 20-second timeout.
 */
using System;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;

namespace LoyaltyApp.Infrastructure.Services.Event
{
    public class EventService : IEventService
    {
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly ICacheService _CacheService;

        private string GetBaseResource() => "loyaltyApp/Event";

        public EventService(IWeltaRioExchangeService exchangeService, ICacheService cacheService)
        {
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }

        public async Task GetEvents(bool fetchNew, int solutionId, int departmentId, Action<LoyaltyAppEventNewsModel> resultMethod)
        {
            if (fetchNew)
            {
                // The key holds solutionId and departmentId, such as
                // "EventService|GetEvents|3|12", so each department keeps its own 30-minute entry.
                var result = await _CacheService.GetServiceOrCacheValue("EventService|GetEvents|" + solutionId + "|" + departmentId, () => GetEventsAsync(solutionId, departmentId), TimeSpan.FromMinutes(30));
                resultMethod.Invoke(result);
            }
            else
            {
                await _CacheService.GetCacheThenServiceValue("EventService|GetEvents|" + solutionId + "|" + departmentId, () => GetEventsAsync(solutionId, departmentId), resultMethod);
            }
        }

        public async Task<ExchangeResult<LoyaltyAppEventNewsModel>> GetEventsAsync(int solutionId, int departmentId)
        {
            return await _ExchangeService.Get<LoyaltyAppEventNewsModel>(GetBaseResource() + "/Get", new
            {
                SolutionId = solutionId,
                DepartmentId = departmentId
            }, TimeSpan.FromSeconds(20));
        }
    }
}
