/*
 * Session contract holding app, account and department session data, with clearing and
 * asynchronous initialization from a server state, plus a check-in flow enum.
 */
using LoyaltyApp.Infrastructure.Configuration;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Session
{
    public interface ISessionData
    {
        AppDataSession AppData { get; set; }
        AccountSession Account { get; set; }
        DepartmentSession Department { get; set; }

        void Clear();

        Task Initialize(ServerState state);
    }

    public enum LoyaltyCheckinFlow
    {
        CheckinAfterPayment = 0,
        CheckinWithoutPayment = 1
    }
}
