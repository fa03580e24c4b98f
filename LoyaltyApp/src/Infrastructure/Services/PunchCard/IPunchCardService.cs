/*
 * Punch card contract that delivers cards through a callback, plus card mode and stamp icon enums.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.PunchCard
{
    public interface IPunchCardService
    {
        Task GetPunchCards(bool fetchNew, int solutionId, Guid loyaltyUserGuid, Action<IList<LoyaltyAppPunchCardModel>> resultMethod);
    }

    /// <summary>
    /// Members start at 1, so a default-valued CardMode matches no member.
    /// </summary>
    public enum CardMode
    {
        Punch = 1,
        Gift = 2,
    }

    public enum StampIcon
    {
        Beer = 1,
        Cup = 2,
        Dining_Room = 3,
        Shopping_Bag = 4,
    }
}
