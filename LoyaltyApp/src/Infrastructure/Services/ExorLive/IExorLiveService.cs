/*
 * Contract for asynchronously getting an ExorLive token for one loyalty user, wrapped in exchange
 * and execute results.
 */
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.Models;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.ExorLive
{
    public interface IExorLiveService
    {
        Task<ExchangeResult<ExecuteResult<ExorLiveTokenModel>>> Get(int solutionId, System.Guid loyaltyUserGuid);
    }
}
