using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Localization;
using Xunit;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// The start job (issue 7): the phone launches MainActivity, the loading page checks the server.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void StartShowsTheAppOrTheConnectionPage()
		{
			var phone = AppHarness.Launch();
			phone.See(ResourceStrings.LicenseIsMissing.Substring(3));
			phone.Back();
			phone.See("News and events");

			ExchangeSetup.WeltaRioApiURL = "http://127.0.0.1:9/";
			phone = Device.Phone.Launch(phone.DataDir);
			phone.See(ResourceStrings.InternetConnectionPage_Wooops);
		}
	}
}
