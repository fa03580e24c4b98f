/*
 * Delivers a user's commercials for a solution to a callback, with a fetchNew flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Commercial
{
    public interface ICommercialService
    {
        Task GetCommercials(bool fetchNew, int solutionId, Guid loyaltyUserGuid, Action<IList<LoyaltyAppCommercialModel>> resultMethod);
    }
}
