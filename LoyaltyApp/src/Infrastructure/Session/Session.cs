/*
 * Groups the app data, account and department sessions. Clear creates all three anew. Initialize
 * loads app data first, because Account and Department need its SolutionId and analytics
 * dimensions, and they load only when the server state is OK.
 */
using LoyaltyApp.Infrastructure.Configuration;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Session
{
    public class Session : ISessionData
    {
        public Session()
        {
            // Makes sure all three sessions are non-null right after construction.
            Clear();
        }

        public AppDataSession AppData { get; set; }

        public AccountSession Account { get; set; }

        public DepartmentSession Department { get; set; }

        /// <summary>
        /// The new instances do not keep handlers attached to the old OnSetupChanged or
        /// OnDepartmentChanged.
        /// </summary>
        public void Clear()
        {
            AppData = new AppDataSession();
            Account = new AccountSession();
            Department = new DepartmentSession();
        }

        public async Task Initialize(ServerState state)
        {
            // Crash reports are tied to this install's App Center ID.
            AppCenter.SetUserId((await AppCenter.GetInstallIdAsync()).ToString());

            await AppData.Initialize(state);

            // In any other state, only the app data is loaded.
            if (state == ServerState.OK)
            {
                await Account.Initialize(AppData.SolutionId);
                await Department.Initialize(AppData.SolutionId, AppData.GACustomDimensions);
            }
        }
    }
}
