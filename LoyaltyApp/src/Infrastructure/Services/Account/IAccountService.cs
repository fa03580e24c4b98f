/*
 * Contract for account calls: signing in and out per solution, manual login by email or phone with
 * a password, external login by email, registering and unregistering a device, and refreshing
 * through a refresh token.
 */
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Account
{
	public interface IAccountService
	{
		Task<SignInResponse> SignIn(int solutionId, LoyaltyUserLoginSetupModel login);
		Task<bool> SignOut(int solutionId);
		Task<ExchangeResult<ApiResult<LoyaltyUserSessionModel>>> ManualLogin(int solutionId, string emailOrPhone, string password);
		Task<ExchangeResult<ApiResult<LoyaltyUserSessionModel>>> ExternalLogin(int solutionId, string email);
		Task<ExchangeResult<bool>> RegisterDevice(System.Guid loyaltyUserGuid);
		Task UnRegisterDevice(int solutionId, System.Guid deviceGuid);
		Task<ExchangeResult<RefreshTokenResult>> RefreshToken(string refreshToken);
	}
}
