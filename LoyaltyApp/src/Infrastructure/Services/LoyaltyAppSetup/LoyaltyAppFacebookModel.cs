/*
 * Holds a Facebook application id and whether the integration is enabled.
 */
using System;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public class LoyaltyAppFacebookModel
    {
        public string ApplicationId { get; set; }
        public bool IsEnabled { get; set; }
    }
}
