/*
 * Runs app startup behind a loading screen, showing a progress message before each step. It
 * registers services in TinyIoC on a background task, checks network and server state, then
 * initializes session data and analytics and picks the first page. ConfigureTinyIoC must finish
 * first, because every later Resolve call depends on its registrations.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MelreVio.App.Content.ViewModels;
using MelreVio.App.Core.Localization;
using LoyaltyApp.Content.InternetConnection;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Analytics;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.PushNotifications;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content
{
	public class LoadingViewModel : ContentPageViewModelBase
	{
		Thickness _ImageMargin;
		public Thickness ImageMargin
		{
			get { return _ImageMargin; }
			set { SetField(ref _ImageMargin, value); }
		}

		/// <summary>
		/// A stored user who signs in, or any user when anonymous use is allowed, gets MainPage;
		/// otherwise the login page shows. A server state other than OK shows
		/// InternetConnectionPage instead.
		/// </summary>
		public async Task Initialize()
		{
			WorkStart(ResourceStrings.LoadingPage_Loading);

			await ConfigureTinyIoC();

			WorkStart(ResourceStrings.LoadingPage_ConfiguringAnalytics);
			var serverState = ExchangeSetup.GetNetworkAndServerState();

			if (serverState == ServerState.OK)
			{
				WorkStart(ResourceStrings.LoadingPage_GettingApplicationInformation);
				var sessionData = TinyIoCContainer.Current.Resolve<ISessionData>();
				await sessionData.Initialize(serverState);
				// The tracking id comes with the setup.
				TinyIoCContainer.Current.Resolve<IAnalyticsService>().Initialize();

				WorkStart(ResourceStrings.LoadingPage_GettingYourPersonalData);
				// A stored user counts only if SignIn succeeds, so a failed sign-in falls through
				// to the anonymous or login branch.
				var userFromSessionExists = sessionData.Account.IsUserStoredInSession;
				if (userFromSessionExists)
					userFromSessionExists = await sessionData.Account.SignIn();

				if (userFromSessionExists)
				{
					Application.Current.MainPage = new MainPage();
					App.AfterInitializationAction?.Invoke();
				}
				else if (sessionData.AppData.AllowAnonymous)
				{
					Application.Current.MainPage = new MainPage();
					App.AfterInitializationAction?.Invoke();
				}
				else
					AppNavigation.ShowLoginPage();
			}
			else
				Application.Current.MainPage = new InternetConnectionPage(serverState);

			// Reached on every branch, including the connection-failure page.
			WorkEnded(null);
		}

		async Task ConfigureTinyIoC()
		{
			await Task.Factory.StartNew(() =>
			{
				// Only assemblies whose full names start with these prefixes are scanned; ordinal
				// comparison keeps the match independent of culture.
				var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWith("LoyaltyApp.", StringComparison.Ordinal) || a.FullName.StartsWith("MelreVio.", StringComparison.Ordinal));
				TinyIoCContainer.Current.AutoRegister(assemblies);
				// The error service's English-only provider must not give the app's locale header.
				TinyIoCContainer.Current.Register((ICurrentLocaleProvider)TinyIoCContainer.Current.Resolve<ILocalizationService>());

				// Runs after registration, since the push service is resolved from the container.
				TinyIoCContainer.Current.Resolve<IPushNotificationsService>().Configure(PushNotificationsServiceConfiguration.Default);
			});
		}
	}
}
