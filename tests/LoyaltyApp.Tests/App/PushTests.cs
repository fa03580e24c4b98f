using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Device;
using LoyaltyApp.Infrastructure.Configuration;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.DependencyService.OpenUrl;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;
using Xunit;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// Push notifications, analytics and the Android services (issue 12, jobs 34-46).
	/// </summary>
	public class PushTests
	{
		static string Push(int type, string guid) => $"{{\"title\":\"Type {type}\",\"message\":\"Tap to see\",\"notificationmessagetypeid\":\"{type}\",\"Guid\":\"{guid}\"}}";

		static readonly (int, string, string)[] Items = { (1, "c0000000-0000-4000-8000-000000000002", "== Offer =="), (2, "90000000-0000-4000-8000-000000000001", "== Loyalty card =="),
			(3, "e0000000-0000-4000-8000-000000000001", "== Events =="), (4, "e0000000-0000-4000-8000-000000000011", "== News ==") };

		[Fact]
		public void PushInTheForegroundShowsItsPopupAndOpensItsPage()
		{
			var phone = AppHarness.SignIn();
			phone.Push("{\"title\":\"Hello\",\"message\":\"Bowling tonight\"}");
			phone.See("Bowling tonight");
			foreach (var (type, guid, page) in Items)
			{
				phone.Push(Push(type, guid));
				phone.See("Type " + type);
				phone.Tap("Open");
				phone.See(page);
			}
		}

		/// <summary>
		/// Open on a push popup over a main page that is not the menu, or with the push's list not
		/// loaded, opens nothing and does not crash the app.
		/// </summary>
		[Fact]
		public void PushOpenWithoutItsPageOrItsListOpensNothing()
		{
			var phone = AppHarness.SignIn();
			try
			{
				ExchangeSetup.WeltaRioApiURL = "http://127.0.0.1:9/";
				phone.Push(Push(Items[1].Item1, Items[1].Item2));
				phone.See("Type 2");
				phone.Tap("Open");
				phone.See("Wooops!");
				Assert.Null(phone.Crash);

				phone = Phone.Launch(phone.DataDir);
				phone.See("Wooops!");
				phone.Push(Push(Items[2].Item1, Items[2].Item2));
				phone.See("Type 3");
				phone.Tap("Open");
				Assert.True(SpinWait.SpinUntil(() => !phone.Screen().Contains("--- popup ---"), 10000));
				phone.See("Wooops!");
				Assert.Null(phone.Crash);
			}
			finally
			{
				ExchangeSetup.WeltaRioApiURL = AppHarness.Api.Url;
			}
		}

		/// <summary>
		/// In the background a push goes to the tray, replacing an unopened one; opened, it reaches
		/// its page, also when the app was killed (cold start).
		/// </summary>
		[Fact]
		public void PushInTheBackgroundOpensFromTheTray()
		{
			var phone = AppHarness.SignIn();
			phone.Back();
			foreach (var (type, guid, page) in Items)
			{
				phone.See("(home screen");
				phone.Push("{\"title\":\"Hello\",\"message\":\"Bowling tonight\"}");
				phone.Push(Push(type, guid));
				phone.See("tray: Type " + type);
				phone.Open();
				phone.See(page, 30);
				phone.Kill();
			}
		}

		/// <summary>
		/// Console output (the phone's Android log) from now until the returned action restores it.
		/// </summary>
		static Action Capture(out StringWriter log)
		{
			var old = Console.Out;
			Console.SetOut(TextWriter.Synchronized(log = new StringWriter()));
			return () => Console.SetOut(old);
		}

		/// <summary>
		/// The token gives the device Guid: kept in the session, registered with the hub and, at
		/// sign-in, with the API together with the device's language (jobs 42, 43).
		/// </summary>
		[Fact]
		public void NewTokenRegistersTheDeviceWithItsLocale()
		{
			var restore = Capture(out var log);
			Java.Util.Locale.Default = new Java.Util.Locale("sv", "SE");
			try
			{
				var phone = AppHarness.SignIn();
				var token = File.ReadAllText(Path.Combine(phone.DataDir, "fcm-token"));
				var device = token.ToGuid();
				Assert.Equal(device, phone.OnMain(() => TinyIoCContainer.Current.Resolve<ISessionData>().Account.DeviceGuid));
				Assert.Contains("registered native for " + token + " with tags default," + device, log.ToString());
				var anna = new Guid("4a9e3c1b-7d2f-4e8a-b5c6-000000000001");
				lock (AppHarness.Api.Store)
				{
					Assert.Contains(AppHarness.Api.Store.Devices, d => d.DeviceGuid == device && d.User == anna && d.Locale == "sv");
					Assert.Equal("sv-SE", AppHarness.Api.Store.Sessions.Last(x => x.User == anna).Locale);
				}
			}
			finally
			{
				Java.Util.Locale.Default = null;
				restore();
			}
		}

		/// <summary>
		/// With the seed's tracking id, screen views, the registration event, the user id and the
		/// department dimension reach the log (jobs 40, 44).
		/// </summary>
		[Fact]
		public void AnalyticsLogsWithATrackingId()
		{
			var restore = Capture(out var log);
			try
			{
				AppHarness.SignIn(onWelcome: phone =>
				{
					phone.Tap("Create new account");
					phone.Licence();
					phone.Back();
					phone.Licence();
				});
			}
			finally
			{
				restore();
			}
			foreach (var hit in new[] { "&cd=Login screen", "&ea=Manual Login Registration Started", "&uid=4a9e3c1b-7d2f-4e8a-b5c6-000000000001", "&cd1=Welta Bowling Copenhagen" })
				Assert.Contains(hit, log.ToString());
		}

		/// <summary>
		/// Join event opens the browser; an app link the phone cannot open falls back to the
		/// browser address (job 46).
		/// </summary>
		[Fact]
		public void OpenUrlOpensTheLinkOrFallsBackToTheBrowser()
		{
			var phone = AppHarness.Launch();
			phone.Licence();
			phone.OnMain(() =>
			{
				TinyIoCContainer.Current.Resolve<IOpenUrlService>().TryOpen("fb://event/1001", "https://www.facebook.com/events/1001?fallback");
				return 0;
			});
			phone.See("opened: https://www.facebook.com/events/1001?fallback");
			phone.Tap("[tab] Events");
			phone.Licence();
			// The carousel's items stand above its button: swipe to the second event and back.
			phone.Tap(phone.Line("Show event") - 2);
			phone.See("Kids tournament");
			phone.Tap(phone.Line("Show event") - 3);
			phone.See("Friday night cosmic bowling");
			phone.Tap("Show event");
			phone.Tap("Join event");
			phone.See("opened: https://www.facebook.com/events/1001\n");
		}
	}
}
