/*
 * Wraps the member endpoints as async calls that each build a relative resource from a shared
 * prefix plus an action name. Each call forwards to the injected exchange service by one of three
 * routes: Get with query data, Post with a JSON body, or PostAsParams with parameters. Each result
 * comes back wrapped in ExchangeResult. The plain models at the end are the profile, login and
 * save payloads these calls send and receive.
 */
using System;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.Models;
using Newtonsoft.Json;

namespace LoyaltyApp.Infrastructure.Services.LoyaltyUserApp
{
    /// <summary>
    /// Thin wrapper over the member endpoints under loyaltyApp/LoyaltyUser. Each call inherits the
    /// exchange layer's empty-result behavior offline or on error.
    /// </summary>
    public class LoyaltyUserAppService : ILoyaltyUserAppService
    {
        /// <summary>
        /// The only state the class holds, so instances keep nothing between calls beyond this
        /// service.
        /// </summary>
        private readonly IWeltaRioExchangeService _ExchangeService;

        public LoyaltyUserAppService(IWeltaRioExchangeService exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        /// <summary>
        /// Each method appends "/Action" to this prefix, for example
        /// "loyaltyApp/LoyaltyUser/Update". The result is relative, so the exchange service's base
        /// address decides the host.
        /// </summary>
        private string GetBaseResource() => "loyaltyApp/LoyaltyUser";

        public async Task<ExchangeResult<ApiResult<LoyaltyUserSessionModel>>> SaveLoyaltyUser(LoyaltyUserSaveModel model)
        {
            // Sent as a JSON body via Post. Passes an unset timeout, so the exchange's default
            // timeout applies.
            return await _ExchangeService.Post<ApiResult<LoyaltyUserSessionModel>>(GetBaseResource() + "/Save", model);
        }

        public async Task<ExchangeResult<ExecuteResult>> UpdateLoyaltyUser(LoyaltyUserUpdateModel model)
        {
            // Update and UpdatePersonalData go to separate actions with separate models. Both send
            // a JSON body and return a plain ExecuteResult rather than a session.
            return await _ExchangeService.Post<ExecuteResult>(GetBaseResource() + "/Update", model);
        }

        public async Task<ExchangeResult<ExecuteResult>> UpdateLoyaltyUserPersonalData(LoyaltyUserPersonalDataUpdateModel model)
        {
            return await _ExchangeService.Post<ExecuteResult>(GetBaseResource() + "/UpdatePersonalData", model);
        }

        public async Task<ExchangeResult<LoyaltyUserModel>> GetLoyaltyUserByGuid(int solutionId, Guid loyaltyUserGuid)
        {
            // The anonymous object's property names become the parameter names the endpoint
            // receives, so renaming them changes the request.
            return await _ExchangeService.Get<LoyaltyUserModel>(GetBaseResource() + "/Get", new { solutionId = solutionId, loyaltyUserGuid = loyaltyUserGuid });
        }

        public async Task<ExchangeResult<ExecuteResult>> ResetPassword(Guid loyaltyAppSetupGuid, int solutionId, string emailOrPhone)
        {
            // PostAsParams sends the fields as parameters rather than a JSON body, unlike Save and
            // Update.
            return await _ExchangeService.PostAsParams<ExecuteResult>(GetBaseResource() + "/ResetPassword", 
                                                                      new { loyaltyAppSetupGuid = loyaltyAppSetupGuid, solutionId = solutionId, emailOrPhone = emailOrPhone });
        }

        public async Task<ExchangeResult<SendSmsCodeResult>> SendSmsCode(Guid loyaltyAppSetupGuid, int solutionId, string phoneNumber)
        {
            // Has the same three-field parameter shape as ResetPassword, with the phone number in
            // place of email-or-phone, but returns SendSmsCodeResult instead of ExecuteResult.
            return await _ExchangeService.PostAsParams<SendSmsCodeResult>(GetBaseResource() + "/SendSmsCode", 
                                                                          new { loyaltyAppSetupGuid = loyaltyAppSetupGuid, solutionId = solutionId, phoneNumber = phoneNumber });
        }

        public async Task<ExchangeResult<ExecuteResult>> PhoneNumberValid(int solutionId, string phoneNumber)
        {
            // Unlike the SMS and reset calls, this sends no setup Guid, only the solution and the
            // phone number.
            return await _ExchangeService.PostAsParams<ExecuteResult>(GetBaseResource() + "/PhoneNumberValid", new { solutionId = solutionId, phoneNumber = phoneNumber });
        }

        /// <summary>
        /// Each optional filter defaults to null and goes into the data object unchanged.
        /// </summary>
        public async Task<ExchangeResult<bool>> IsSetupDataInUse(int solutionId, Guid? loyaltyUserGuid = null, string email = null, string phoneNumber = null)
        {
            // On failure Content is default(bool), which is false. Callers cannot tell "not in
            // use" apart from a failed request without checking Response.
            return await _ExchangeService.Get<bool>(GetBaseResource() + "/IsSetupDataInUse", new
            {
                solutionId = solutionId,
                loyaltyUserGuid = loyaltyUserGuid,
                email = email,
                phoneNumber = phoneNumber
            });
        }
    }

    /// <summary>
    /// Member profile returned by GetLoyaltyUserByGuid and nested inside LoyaltyUserSaveModel for
    /// saving.
    /// </summary>
    public class LoyaltyUserModel
    {
        public Guid? Guid { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public GenderType Gender { get; set; }
        public DateTime? Birthday { get; set; }
        public string Location { get; set; }
    }

    /// <summary>
    /// Login credentials: LoginType says how SetupIdentifier and AuthToken are to be read. Nested
    /// in both the save and the sign-in payloads.
    /// </summary>
    public class LoyaltyUserLoginSetupModel
    {
        public Guid? Guid { get; set; }
        public LoginSetupType LoginType { get; set; }
        public string SetupIdentifier { get; set; }
        public string AuthToken { get; set; }
    }

    /// <summary>
    /// Sign-in payload that pairs the login setup with solution, device, locale and platform
    /// context.
    /// </summary>
    public class LoyaltyUserSignInModel
    {
        public LoyaltyUserLoginSetupModel LoginSetupModel { get; set; }
        public int SolutionId { get; set; }
        public Guid? DeviceId { get; set; }
        public string Locale { get; set; }
        public string Platform { get; set; }
    }

    /// <summary>
    /// Payload for SaveLoyaltyUser, carrying the solution id at the top level beside the profile
    /// and the login setup.
    /// </summary>
    public class LoyaltyUserSaveModel
    {
        public int SolutionId { get; set; }
        public LoyaltyUserModel LoyaltyUserModel { get; set; }
        public LoyaltyUserLoginSetupModel LoyaltyUserLoginSetupModel { get; set; }
    }
}
