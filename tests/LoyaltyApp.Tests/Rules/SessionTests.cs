/*
 * Runs AccountSession and AppDataSession against services wired to a local test server. The
 * server's answers depend on the request path and, for token refresh, on the refresh token in the
 * query. The tests cover sign-in from a stored refresh token, a refused sign-out, the choice
 * between the manual and external login calls, and how the module configuration sets guest access
 * and birthday entry.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// AccountSession's branches that stay off the screen, and AppDataSession's AllowAnonymous/AllowBirthday.
	/// </summary>
	public class SessionTests : WiredTests
	{
		/// <summary>
		/// The member Guid that the server returns in its user and refresh answers.
		/// </summary>
		const string Anna = "6a6e6e61-0000-0000-0000-000000000001";

		[Fact]
		public async Task StoredRefreshTokenSignsInOrIsForgottenAndARefusedSignOutKeepsTheMember()
		{
			Wire((path, response) =>
			{
				if (path == "/loyaltyApp/LoyaltyUser/Get")
					return "{\"Guid\":\"" + Anna + "\",\"FullName\":\"Anna Jensen\"}";
				if (path == "/LoyaltyApp/V2/Account/SignOut")
					return "false";
				// Any other path counts as a refresh: only the token "good" gets 200 with Success
				// true, and anything else gets 400 with Success false.
				var good = Server.Requests.Last().Request.QueryString["refreshToken"] == "good";
				response.StatusCode = good ? 200 : 400;
				return "{\"Success\":" + (good ? "true" : "false") + ",\"Guid\":\"" + Anna + "\",\"LoginType\":1}";
			});
			var session = Resolve<ISessionData>();
			var cache = Resolve<ICacheService>();

			Assert.False(session.Account.IsUserStoredInSession);
			// With no refresh token stored, SignIn fails without sending a single request.
			Assert.False(await session.Account.SignIn());
			Assert.Empty(Calls());

			cache.RefreshTokenCookie = new Cookie("Loyalty.RefreshToken", "good");
			Assert.True(await session.Account.SignIn());
			// LoginType 1 in the server's answer is read as LoginSetupType.Facebook.
			Assert.Equal(("Anna Jensen", new Guid(Anna), LoginSetupType.Facebook),
				(session.Account.CurrentUser.FullName, session.Account.CurrentUserAuthentication.Guid.Value, session.Account.CurrentUserAuthentication.LoginType));

			// The server answers false to sign-out, so the member stays authenticated and stored.
			await session.Account.SignOut(session);
			Assert.True(session.Account.IsAuthenticated && session.Account.IsUserStoredInSession);

			cache.RefreshTokenCookie = new Cookie("Loyalty.RefreshToken", "stale");
			// The stale token is refused with 400, so sign-in fails and the stored member is
			// dropped.
			Assert.False(await session.Account.SignIn());
			Assert.False(session.Account.IsUserStoredInSession);
		}

		[Fact]
		public async Task LoginTypeChoosesTheCallAndServerErrorsPassOn()
		{
			Wire((path, response) => path.EndsWith("ManualLogin")
				? "{\"Result\":null,\"Message\":\"Wrong e-mail/phone or password\",\"ContainErrors\":true}"
				: "{\"Result\":null,\"Message\":null,\"ContainErrors\":false}");
			var account = Resolve<ISessionData>().Account;

			var manual = await account.ManualLoginUser("anna@example.com", "pw", LoginSetupType.Manual, "anna@example.com");
			// With Facebook as login type and a null password, only the e-mail goes to
			// ExternalLogin; the recorded query strings show the parameters each call carries.
			var external = await account.ManualLoginUser("carla@example.com", null, LoginSetupType.Facebook, "1001");

			Assert.Equal((false, "Wrong e-mail/phone or password"), (manual.Success, manual.Message));
			Assert.Equal((false, null), (external.Success, external.Message));
			Assert.Equal(new[]
			{
				"/loyaltyApp/Account/ManualLogin?solutionId=0&emailOrPhone=anna%40example.com&password=pw ",
				"/loyaltyApp/Account/ExternalLogin?solutionId=0&email=carla%40example.com ",
			}, Calls());
			// Neither answer carries a Result, so both logins fail and the account stays signed
			// out.
			Assert.False(account.IsAuthenticated);
		}

		[Theory]
		[InlineData(null, false, false)]
		[InlineData("NewsAndEvents", true, false)]
		[InlineData("AboutUs", true, true)]
		[InlineData("OffersAndDeals,Bookings", false, true)]
		[InlineData("PunchCards,custom", true, false)]
		public void GuestUseAndBirthdayFollowTheModules(string modules, bool allowAnonymous, bool allowBirthday)
		{
			var appData = new AppDataSession
			{
				LoyaltyAppModuleConfigurations = modules?.Split(',').Select(m => new LoyaltyAppModuleConfigurationModel
				{
					Guid = m == "custom" ? Guid.NewGuid() : Enum.Parse<ModuleType>(m).GetAttributeOfType<ModuleIdentifierAttribute>().Identifier
				}).ToList()
			};
			// Going by the rows, NewsAndEvents or PunchCards allow guests, AboutUs allows both,
			// OffersAndDeals with Bookings allows birthday only, and no configuration allows
			// neither.
			Assert.Equal((allowAnonymous, allowBirthday), (appData.AllowAnonymous, appData.AllowBirthday));
		}
	}
}
