/*
 * Reports whether a token refresh succeeded, with the user's Guid if present and the login type.
 */
using System;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    public class RefreshTokenResult
    {
        public bool Success { get; set; }
        public Guid? Guid { get; set; }
        public LoginSetupType LoginType { get; set; }
    }
}
