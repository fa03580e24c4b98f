/*
 * Holds a user session: the user's Guid, an access token, and whether that token is temporary.
 */
using System;
namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    public class LoyaltyUserSessionModel
    {
        public Guid LoyaltyUserGuid { get; set; }
        public string LoyaltyUserToken { get; set; }
        public bool IsTokenTemporary { get; set; }
    }
}
