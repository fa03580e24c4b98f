/*
 * Plain data model for a sub-reservation: id, name, icon URL, a numeric Type, start and end times,
 * player count and bowling lanes. It holds no logic.
 */
using System;
using System.Collections.Generic;

namespace LoyaltyApp.Infrastructure.Services.Booking
{
    public class LoyaltySubReservationModel
    {
        public int Id { get; set; }       
        public string IconUrl { get; set; }
        public int Type { get; set; }
        public string Name { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public int PlayersCount { get; set; }
        public List<LoyaltyBowlingLaneModel> BowlingLanes { get; set; }       
    }
}
