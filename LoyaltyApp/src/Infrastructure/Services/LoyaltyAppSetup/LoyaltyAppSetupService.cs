/*
 * Loads the app setup for a given app Guid and version from the exchange service's
 * loyaltyApp/Setup/Get resource. GetSetup sends the call through the cache service's
 * GetCacheThenServiceValue, with GetSetupAsync as the fetch delegate and a callback that receives
 * the model. GetSetupAsync makes the request, reports any non-success response to App Center crash
 * tracking, and then returns the result unchanged.
 */
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.Models;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppSetupService : ILoyaltyAppSetupService
    {
        #region Private members
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly ICacheService _CacheService;

        private string GetBaseResource()
        {
            return $"loyaltyApp/Setup";
        }
        #endregion

        public LoyaltyAppSetupService(
            IWeltaRioExchangeService exchangeService,
            ICacheService cacheService)
        {
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }

        public async Task GetSetup(Guid loyaltyAppGuid, int currentVersion, Action<LoyaltyAppSetupModel> resultMethod)
        {
            // The key holds both the Guid and the version, so raising currentVersion from 3 to 4
            // reads a different entry from the one stored for version 3.
            await _CacheService.GetCacheThenServiceValue($"LoyaltyAppSetupService|GetSetup|{loyaltyAppGuid}|{currentVersion}", async () =>
            {
                return await GetSetupAsync(loyaltyAppGuid, currentVersion);
            }, resultMethod);
        }

        public async Task<ExchangeResult<LoyaltyAppSetupModel>> GetSetupAsync(Guid loyaltyAppGuid, int currentVersion)
        {

            var result = await _ExchangeService.Get<LoyaltyAppSetupModel>(GetBaseResource() + "/Get", new
            {
                loyaltyAppGuid,
                currentVersion
            });
            // Comparing with true treats a null result, a null Response and a non-success status
            // alike as failure. Unlike the department service, which looks for null Content, this
            // check uses the HTTP status.
            if (result?.Response?.IsSuccessStatusCode != true)
            {
                var DictionaryToTrack = new Dictionary<string, string>
                {
                    {"LoyaltyAppGuid",loyaltyAppGuid.ToString()},
                    {"SetupVersion",currentVersion.ToString() },
                    {"StatusCode",result?.Response?.StatusCode.ToString()??"result.Response is Null"},
                    {"ReasonPhrase",result?.Response?.ReasonPhrase??"result.Response is Null"}
                };
                Crashes.TrackError(new Exception($"ILoyaltyAppSetupService.GetSetup wrong response"), DictionaryToTrack);
            }
            // The result is returned even after a failure is reported, so callers get the same
            // object either way.
            return result;
        }



    }
}
