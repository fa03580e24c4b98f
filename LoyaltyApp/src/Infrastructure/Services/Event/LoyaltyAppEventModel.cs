/*
 * One event entry: the base event fields plus information text, expiration date and Facebook link.
 */
using System;

namespace LoyaltyApp.Infrastructure.Services.Event
{
    public class LoyaltyAppEventModel : LoyaltyAppEventBaseModel
    {
        public String Information { get; set; }
        public DateTime ExpirationDate { get; set; }
        public String FacebookLink { get; set; }
    }
}
