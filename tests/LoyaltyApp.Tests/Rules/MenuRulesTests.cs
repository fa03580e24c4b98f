using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Device;
using LoyaltyApp.Content.Base.Controls;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Content.PunchCard.CardGrid;
using LoyaltyApp.Infrastructure.Services.Department;
using LoyaltyApp.Infrastructure.Services.LoyaltyAppSetup;
using LoyaltyApp.Infrastructure.Services.PunchCard;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Infrastructure.Session.Models;
using LoyaltyApp.Localization;
using LoyaltyApp.Tests.App;
using Xamarin.Forms;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// The rules under issue 10's menu jobs: ModuleVisibilityHandler, DepartmentSession and
	/// CardGridGenerator.
	/// </summary>
	public class MenuRulesTests
	{
		/// <summary>
		/// The app, started once, for the rules that read its resources, properties and services.
		/// </summary>
		static readonly Lazy<Phone> _App = new Lazy<Phone>(() =>
		{
			var phone = AppHarness.Launch();
			phone.See(string.Format(ResourceStrings.LicenseIsMissing, ""));
			return phone;
		});

		[Theory]
		// No configuration: VisibleModules picks (99 is no module), in list order; News is off, so the first one is selected.
		[InlineData("2,6,99", null, "My bookings*,My loyalty cards,Menu card,Log in")]
		// Configured: ordered by Order, unset (0) last in list order; unconfigured modules (ExorLive too) drop out.
		[InlineData("2", "54eb49ca-fd31-4eaa-b022-34d31191561c:2,42b67695-5a6b-48f8-810a-f6f4fd6200d1:1,729c1edd-c4a5-4361-a3d5-db18435d0ddd:0",
			"Contacts,Offers and deals,News and events*,Menu card,Log in")]
		public void ModuleVisibilityShowsWhatTheSetupSwitchesOn(string visible, string configured, string menu)
		{
			var session = new Session();
			session.AppData.VisibleModules = visible.Split(',').Select(int.Parse).ToList();
			session.AppData.LoyaltyAppModuleConfigurations = configured?.Split(',').Select(c => c.Split(':'))
				.Select(c => new LoyaltyAppModuleConfigurationModel { Guid = Guid.Parse(c[0]), Order = int.Parse(c[1]) }).ToList();
			session.AppData.DynamicPages = new List<LoyaltyAppDynamicPageModel> { new LoyaltyAppDynamicPageModel { Guid = Guid.NewGuid(), Title = "Menu card" } };
			session.AppData.ExorLiveModel = new ExorLiveUserModel { IsEnabled = true };

			var modules = new ModuleVisibilityHandler(session).GetVisibleModules(session.AppData);

			Assert.Equal(menu, string.Join(",", modules.Select(m => m.Title + (m.IsSelected ? "*" : ""))));
		}

		[Theory]
		[InlineData("sv-SE", "sv-SE")]
		[InlineData("SV-se", "sv-SE")]
		[InlineData("xx-Nowhere", "da-DK")]
		[InlineData(null, "da-DK")]
		public void DepartmentCurrencyUsesItsCultureOrDanish(string cultureName, string culture)
		{
			var session = new DepartmentSession { SelectedDepartment = new LoyaltyAppDepartmentModel { CultureName = cultureName } };

			Assert.Equal(1234.5m.ToString("c", new CultureInfo(culture)), session.ToCurrency(1234.5m));
		}

		[Fact]
		public async Task DepartmentSessionRestoresTheStoredChoiceOrTheFirstDepartment()
		{
			var phone = _App.Value;
			foreach (var (stored, name) in new[] { ("b7c1e2a4-1d2e-4f3a-9b8c-0a1b2c3d4e02", "Welta Bowling Malmö"), ("not a guid", "Welta Bowling Copenhagen"), (Guid.NewGuid().ToString(), "Welta Bowling Copenhagen") })
			{
				var session = new DepartmentSession();
				await phone.OnMain(() =>
				{
					Xamarin.Forms.Application.Current.Properties[DepartmentSession.LOYALTY_APP_SELECTED_DEPARTMENT_KEY] = stored;
					return session.Initialize(1, null);
				});

				Assert.Equal(name, session.SelectedDepartment.Name);
				Assert.Equal(2, session.Departments.Count);
			}
		}

		[Theory]
		// Punch mode adds the reward slot (G), orange (!) once the stamp before it is used; unused stamps show their number.
		[InlineData(CardMode.Punch, 10, 3, null, 4, "Paid,Paid,Paid,4,5,6,7,8,9,10,Gift")]
		[InlineData(CardMode.Punch, 4, 7, null, 2, "Paid,Paid,Paid,Paid,Gift!")]
		// Gift mode draws its own icon on used stamps, the last one included.
		[InlineData(CardMode.Gift, 6, 6, StampIcon.Beer, 3, "Beer,Beer,Beer,Beer,Beer,Beer")]
		[InlineData(CardMode.Gift, 5, 0, StampIcon.Cup, 2, "1,2,3,4,5")]
		public void CardGridDrawsUsedStampsThenNumbers(CardMode mode, int stamps, int used, StampIcon? icon, int rows, string drawn)
		{
			var card = new LoyaltyAppPunchCardModel { CardMode = mode, NumberOfStamps = stamps, StampCurrentValue = used, StampIcon = icon };

			var grid = _App.Value.OnMain(() => new CardGridGenerator().GenerateGrid(card, new GridRowConfig(), false));

			var orange = (Color)Xamarin.Forms.Application.Current.Resources["Orange"];
			Assert.Equal(rows, grid.RowDefinitions.Count);
			Assert.Equal(drawn, string.Join(",", grid.Children.OfType<StackLayout>().Select(s => s.Children[0] is ImageView image
				? ((FileImageSource)image.Source).File.Split('_')[1] + (image.Foreground == orange ? "!" : "")
				: ((Label)s.Children[0]).Text)));
		}
	}
}
