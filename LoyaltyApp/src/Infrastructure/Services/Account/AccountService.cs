/*
 * Client for the backend's account endpoints, sending every request through the exchange service.
 * Sign-in, sign-out and device registration or unregistration go to the V2 resource, while manual
 * login, external login and token refresh go to the older resource. Device-bound requests carry
 * the device Guid from session data, the current culture's two-letter language code and the
 * runtime platform. ManualLogin and ExternalLogin register the device for the returned user when a
 * session comes back. SignIn turns failed HTTP responses into a SignInResponse with a localized
 * message.
 */
using System;
using System.Threading.Tasks;
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Services.Models;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Infrastructure.Services.Account
{
    internal class AccountService : IAccountService
    {
        private readonly IWeltaRioExchangeService _ExchangeService;
        private readonly LoyaltyApp.Infrastructure.Session.ISessionData _SessionData;
        /// <summary>
        /// Two resource prefixes, differing in version and casing, are used by different endpoints.
        /// </summary>
        private string GetBaseResource() => $"loyaltyApp/Account";
        private string GetBaseResourceV2() => $"LoyaltyApp/V2/Account";
        public AccountService(LoyaltyApp.Infrastructure.Session.ISessionData sessionData, IWeltaRioExchangeService exchangeService)
        {
            _ExchangeService = exchangeService;
            _SessionData = sessionData;
        }
        public async Task<SignInResponse> SignIn(int solutionId, LoyaltyUserLoginSetupModel login)
        {
            // The device Guid may be null; sign-in sends it as null, while RegisterDevice
            // substitutes Guid.Empty.
            Guid? deviceGuid = _SessionData.Account.DeviceGuid;
            // A culture of de-DE gives "de".
            var iso2 = TinyIoCContainer.Current.Resolve<Localization.ILocalizationService>()
                .GetCurrentCultureInfo()
                .TwoLetterISOLanguageName;
            // Device.RuntimePlatform is a platform name string such as "Android" or "iOS".
            string platform = Device.RuntimePlatform;
            LoyaltyUserSignInRequestModel requestModel = new LoyaltyUserSignInRequestModel
            {
                DeviceGuid = deviceGuid,
                PushProviderType = PushProviderType.Azure,
                LoginSetupModel = login,
                SolutionId = solutionId,
                Locale = iso2,
                Platform = platform
            };

            // Only SignIn overrides the timeout, with 10 seconds; other calls use the exchange
            // service's setting.
            var responseExchange = await _ExchangeService.Post<SignInResponse>($"{GetBaseResourceV2()}/SignIn", requestModel, timeoutOverride: TimeSpan.FromSeconds(10));
            return HandleSignInResult(responseExchange);
        }
        public async Task<bool> SignOut(int solutionId)
        {
            Guid? deviceGuid = _SessionData.Account.DeviceGuid;
            var signoutRequest = new SignOutRequestModel
            {
                DeviceGuid = deviceGuid,
                SolutionId = solutionId
            };
            // Only the Content flag is returned; the status of the exchange is discarded.
            return (await _ExchangeService.Post<bool>($"{GetBaseResourceV2()}/SignOut", signoutRequest)).Content;
        }

        public async Task<ExchangeResult<ApiResult<LoyaltyUserSessionModel>>> ManualLogin(int solutionId, string emailOrPhone, string password)
        {
            // The parameters are passed as an anonymous object with solutionId, emailOrPhone and
            // password.
            var result = await _ExchangeService.PostAsParams<ApiResult<LoyaltyUserSessionModel>>($"{GetBaseResource()}/ManualLogin", new { solutionId, emailOrPhone, password });
            // The null-conditional chain skips registration when the result, its content or the
            // session is null. The registration's own result is not checked, and the login result
            // is returned as it came.
            if (result?.Content?.Result != null)
            {
                await RegisterDevice(result.Content.Result.LoyaltyUserGuid);
            }
            return result;
        }
        public async Task<ExchangeResult<ApiResult<LoyaltyUserSessionModel>>> ExternalLogin(int solutionId, string email)
        {
            var result = await _ExchangeService.PostAsParams<ApiResult<LoyaltyUserSessionModel>>($"{GetBaseResource()}/ExternalLogin", new { solutionId, email });
            if (result?.Content?.Result != null)
            {
                await RegisterDevice(result.Content.Result.LoyaltyUserGuid);
            }
            return result;
        }
        /// <summary>
        /// Returns the whole exchange result, so callers can inspect the status as well as the
        /// flag.
        /// </summary>
        public async Task<ExchangeResult<bool>> RegisterDevice(Guid loyaltyUserGuid)
        {
            Guid? deviceGuid = _SessionData.Account.DeviceGuid;
            var iso2 = TinyIoCContainer.Current.Resolve<Localization.ILocalizationService>()
                .GetCurrentCultureInfo()
                .TwoLetterISOLanguageName;
            string platform = Device.RuntimePlatform;
            var requestModel = new RegisterDeviceRequestModel()
            {
                DeviceGuid = deviceGuid ?? Guid.Empty,
                PushProviderType = PushProviderType.Azure,
                LoyaltyUserGuid = loyaltyUserGuid,
                Locale = iso2,
                Platform = platform
            };
            return await _ExchangeService.Post<bool>($"{GetBaseResourceV2()}/RegisterDevice", requestModel);
        }
        /// <summary>
        /// Takes the device Guid as an argument instead of reading it from session data; the
        /// response is not returned.
        /// </summary>
        public async Task UnRegisterDevice(int solutionId, Guid deviceGuid)
        {
            var request = new UnRegisterRequestModel()
            {
                SolutionId = solutionId,
                DeviceGuid = deviceGuid
            };
            await _ExchangeService.Post<bool>($"{GetBaseResourceV2()}/UnRegisterDevice", request);
        }

        public async Task<ExchangeResult<RefreshTokenResult>> RefreshToken(string refreshToken)
        {
            // The token is passed as an anonymous object with a single refreshToken property.
            return await _ExchangeService.PostAsParams<RefreshTokenResult>($"{GetBaseResource()}/RefreshToken", new { refreshToken, });
        }

        /// <summary>
        /// On success the server content is returned as is. On failure, an exception or a 408
        /// status gives the timeout message, and any other failure, such as a 500, gives the NotOk
        /// message. result.Response must not be null, because it is read before Exception is
        /// checked.
        /// </summary>
        private SignInResponse HandleSignInResult(ExchangeResult<SignInResponse> result)
        {
            if (result.Response.IsSuccessStatusCode == false)
            {
                if (result.Exception != null)
                {
                    System.Diagnostics.Debugger.Break();
                    return new SignInResponse
                    {
                        Success = false,
                        Message = Localization.ResourceStrings.AccountService_SignIn_Message_Timeout
                    };
                }

                if (result.Response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
                {
                    return new SignInResponse
                    {
                        Success = false,
                        Message = Localization.ResourceStrings.AccountService_SignIn_Message_Timeout
                    };
                }

                return new SignInResponse
                {
                    Success = false,
                    Message = Localization.ResourceStrings.AccountService_SignIn_Message_NotOk

                };
            }

            // Content can still report Success false; this method does not inspect it.
            return result.Content;
        }
    }
}
