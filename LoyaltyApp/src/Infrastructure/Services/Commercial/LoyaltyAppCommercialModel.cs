/*
 * Holds one commercial offer as plain data: display text and image, amount strings, an identifying
 * Guid, its type, and a coupon code with the dates it was used.
 */
using System;
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.Services.Commercial
{
    public class LoyaltyAppCommercialModel
    {
        public string Name { get; set; }
        public string ImageUrl { get; set; }
        public string Description { get; set; }
        public string Amount { get; set; }
        public string SubAmount { get; set; }
        public Guid CommercialGuid { get; set; }
        public CommercialType CommercialType { get; set; }
        public string CouponCode { get; set; }
        public List<string> CouponCodeUsedDates { get; set; }
    }
}
