using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using Device;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.DependencyService.OpenUrl;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// Push notifications, analytics and the Android services (issue 12, jobs 34-46).
	/// </summary>
	public class PushTests
	{
		static string Push(int type, string guid) => $"{{\"title\":\"Type {type}\",\"message\":\"Tap to see\",\"notificationmessagetypeid\":\"{type}\",\"Guid\":\"{guid}\"}}";

		static void Licence(Phone phone)
		{
			phone.See(ResourceStrings.LicenseIsMissing.Substring(3));
			phone.Back();
		}

		/// <summary>
		/// Launches and signs in as anna from the welcome page (after onWelcome there).
		/// </summary>
		static Phone SignedIn(Action<Phone> onWelcome = null)
		{
			var phone = AppHarness.Launch();
			Licence(phone);
			phone.Tap("[menu]");
			phone.Tap("Log in");
			Licence(phone);
			onWelcome?.Invoke(phone);
			phone.Tap("Sign in manually");
			Licence(phone);
			phone.Type(phone.Line("Email or phone") + 1, "anna@example.com");
			phone.Type(phone.Line("Password") + 1, "Bowling123");
			phone.Tap("Sign in");
			Licence(phone);
			return phone;
		}

		static readonly (int, string, string)[] Items = { (1, "c0000000-0000-4000-8000-000000000002", "== Offer =="), (2, "90000000-0000-4000-8000-000000000001", "== Loyalty card =="),
			(3, "e0000000-0000-4000-8000-000000000001", "== Events =="), (4, "e0000000-0000-4000-8000-000000000011", "== News ==") };

		[Fact]
		public void PushInTheForegroundShowsItsPopupAndOpensItsPage()
		{
			var phone = SignedIn();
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
		/// In the background a push goes to the tray; opened, it reaches its page, also when the
		/// app was killed (cold start).
		/// </summary>
		[Fact]
		public void PushInTheBackgroundOpensFromTheTray()
		{
			var phone = SignedIn();
			phone.Back();
			foreach (var (type, guid, page) in Items)
			{
				phone.See("(home screen");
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
				var phone = SignedIn();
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
				SignedIn(phone =>
				{
					phone.Tap("Create new account");
					Licence(phone);
					phone.Back();
					Licence(phone);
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
		/// The offer page's QR code is a PNG that decodes to the coupon code on the screen (job 45).
		/// </summary>
		[Fact]
		public void OfferQrDecodesToItsCouponCode()
		{
			var phone = SignedIn();
			phone.Tap("[menu]");
			phone.Tap("Offers and deals");
			Licence(phone);
			phone.Tap("Free game");
			phone.See("== Offer ==");
			var png = phone.OnMain(() =>
			{
				IEnumerable<Element> all(Element e) => ((IElementController)e).LogicalChildren.SelectMany(all).Prepend(e);
				var page = ((NavigationPage)((FlyoutPage)Xamarin.Forms.Application.Current.MainPage).Detail).CurrentPage;
				var source = all(page).OfType<Image>().Select(i => i.Source).OfType<StreamImageSource>().Single();
				var bytes = new MemoryStream();
				source.Stream(CancellationToken.None).Result.CopyTo(bytes);
				return bytes.ToArray();
			});
			phone.See(DecodeQr(png));
		}

		/// <summary>
		/// The QR code in an 8-bit RGBA PNG.
		/// </summary>
		static string DecodeQr(byte[] png)
		{
			int width = 0, height = 0;
			var data = new MemoryStream();
			for (var i = 8; i < png.Length; )
			{
				var length = png[i] << 24 | png[i + 1] << 16 | png[i + 2] << 8 | png[i + 3];
				var type = System.Text.Encoding.ASCII.GetString(png, i + 4, 4);
				if (type == "IHDR")
				{
					width = png[i + 10] << 8 | png[i + 11];
					height = png[i + 14] << 8 | png[i + 15];
				}
				else if (type == "IDAT")
					data.Write(png, i + 8, length);
				i += 12 + length;
			}
			data.Position = 0;
			var raw = new MemoryStream();
			new ZLibStream(data, CompressionMode.Decompress).CopyTo(raw);
			var rgba = raw.ToArray().Where((_, k) => k % (1 + width * 4) != 0).ToArray();
			var image = new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32)));
			return new QRCodeReader().decode(image, new Dictionary<DecodeHintType, object> { [DecodeHintType.PURE_BARCODE] = true }).Text;
		}

		/// <summary>
		/// Join event opens the browser; an app link the phone cannot open falls back to the
		/// browser address (job 46).
		/// </summary>
		[Fact]
		public void OpenUrlOpensTheLinkOrFallsBackToTheBrowser()
		{
			var phone = AppHarness.Launch();
			Licence(phone);
			phone.OnMain(() =>
			{
				TinyIoCContainer.Current.Resolve<IOpenUrlService>().TryOpen("fb://event/1001", "https://www.facebook.com/events/1001?fallback");
				return 0;
			});
			phone.See("opened: https://www.facebook.com/events/1001?fallback");
			phone.Tap("[tab] Events");
			Licence(phone);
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
