/*
 * Payload inside ExorLiveService.Get's result, holding just the access token string.
 */
using System;

namespace LoyaltyApp.Infrastructure.Services.ExorLive
{
    public class ExorLiveTokenModel
    {
        public String AccessToken { get; set; }
    }
}
