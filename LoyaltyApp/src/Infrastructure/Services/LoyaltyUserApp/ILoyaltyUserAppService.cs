/*
 * Contract for saving, updating and reading loyalty users, resetting passwords, sending SMS codes
 * and checking whether setup data is in use, plus login setup and gender enums. Every call is
 * asynchronous and wraps its result in an exchange result.
 */
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.Models;
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    public interface ILoyaltyUserAppService
    {
        Task<ExchangeResult<ApiResult<LoyaltyUserSessionModel>>> SaveLoyaltyUser(LoyaltyUserSaveModel model);
        Task<ExchangeResult<ExecuteResult>> UpdateLoyaltyUser(LoyaltyUserUpdateModel model);
        Task<ExchangeResult<ExecuteResult>> UpdateLoyaltyUserPersonalData(LoyaltyUserPersonalDataUpdateModel model);
        Task<ExchangeResult<LoyaltyUserModel>> GetLoyaltyUserByGuid(int solutionId, Guid loyaltyUserGuid);
        Task<ExchangeResult<ExecuteResult>> ResetPassword(Guid loyaltyAppSetupGuid, int solutionId, string emailOrPhone);
        Task<ExchangeResult<SendSmsCodeResult>> SendSmsCode(Guid loyaltyAppSetupGuid, int solutionId, string phoneNumber);
        /// <summary>
        /// The guid, email and phone parameters default to null, so callers can pass any subset of
        /// them.
        /// </summary>
        Task<ExchangeResult<Boolean>> IsSetupDataInUse(int solutionId, Guid? loyaltyUserGuid = null, string email = null, string phoneNumber = null);
    }

    public enum LoginSetupType
    {
        Manual = 0,
        Facebook = 1,
    }

    public enum GenderType
    {
        Other = 0,
        Male = 1,
        Female = 2,
    }
}
