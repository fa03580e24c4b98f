/*
 * Setup contract that hands its result to a callback, plus license type and GADimensionType enums.
 */
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup
{
    public interface ILoyaltyAppSetupService
    {
        /// <summary>
        /// The setup model arrives through resultMethod, not through the returned Task.
        /// </summary>
        Task GetSetup(Guid loyaltyAppGuid, int currentVersion, Action<LoyaltyAppSetupModel> resultMethod);
    }

    public enum LoyaltyLicenseType
    {
        None = 0,
        Pro = 1,
        Business = 2,
    }

    public enum GADimensionType
    {
        Department = 0,
    }
}
