/*
 * Fetches a solution's departments from the exchange service's loyaltyApp/Department/Get resource
 * and reports empty responses to App Center crash tracking. GetDepartments passes
 * GetDepartmentsAsync to the cache service's GetCacheThenServiceValue as the fetch delegate,
 * together with the caller's callback for the list. GetDepartmentsAsync makes the request itself
 * and can be called directly without the cache.
 */
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.Event;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Department
{
    public class LoyaltyAppDepartmentService : ILoyaltyAppDepartmentService
    {
        #region Private members
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly ICacheService _CacheService;

        private string GetBaseResource()
        {
            return $"loyaltyApp/Department";
        }
        #endregion
        public LoyaltyAppDepartmentService(
            IWeltaRioExchangeService exchangeService,
            ICacheService cacheService)
        {
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }
        public async Task GetDepartments(int solutionId, Action<IList<LoyaltyAppDepartmentModel>> resultMethod)
        {
            // The key embeds the solution id, so solution 12 gives
            // LoyaltyAppDepartmentService|GetDepartments|12 and each solution gets its own entry.
            await _CacheService.GetCacheThenServiceValue($"LoyaltyAppDepartmentService|GetDepartments|{solutionId}", 
                async () =>{ return  await GetDepartmentsAsync(solutionId);},
                resultMethod);
        }
        public async Task<ExchangeResult<IList<LoyaltyAppDepartmentModel>>> GetDepartmentsAsync(int solutionId)
        {
            var result = await _ExchangeService.Get<IList<LoyaltyAppDepartmentModel>>(GetBaseResource() + "/Get", new
            {
                solutionId
            }, TimeSpan.FromSeconds(5));
            // A null result and null Content both count as failure, but the result is still
            // returned unchanged, so callers must handle missing content.
            if (result?.Content == null)
            {
                // The null-conditional fallbacks let the report be built even when result or
                // Response is null.
                var DictionaryToTrack = new Dictionary<string, string>
                {
                    {"SolutionId",solutionId.ToString()},
                    {"StatusCode",result?.Response?.StatusCode.ToString()??"result.Response is Null"},
                    {"ReasonPhrase",result?.Response?.ReasonPhrase??"result.Response is Null"}
                };
                Crashes.TrackError(new Exception($"ILoyaltyAppDepartmentService.GetDepartments wrong response"), DictionaryToTrack);
            }
            return result;
        }
    }
}
