/*
 * One news entry: the base event fields plus its creation date.
 */
using System;

namespace LoyaltyApp.Infrastructure.Services.Event
{
    public class LoyaltyAppNewsModel : LoyaltyAppEventBaseModel
    {
        public DateTime CreatedDate { get; set; }
    }
}
