/*
 * Delivers events and news for one department of a solution to a callback, with a fetchNew flag.
 */
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Event
{
    public interface IEventService
    {
        Task GetEvents(bool fetchNew, int solutionId, int departmentId, Action<LoyaltyAppEventNewsModel> resultMethod);
    }
}
