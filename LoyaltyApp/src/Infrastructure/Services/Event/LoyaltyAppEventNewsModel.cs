/*
 * Response of GetEventsAsync, carrying the event list and the news list together.
 */
using System.Collections.Generic;
namespace LoyaltyApp.Infrastructure.Services.Event
{
    public class LoyaltyAppEventNewsModel
    {
        public List<LoyaltyAppEventModel> EventList { get; set; }
        public List<LoyaltyAppNewsModel> NewsList { get; set; }
    }
}
