/*
 * Checks the menu, the department choice, news and events, offers and punch cards on the phone,
 * and adds two screen helpers in MenuPhone. Texts strips the line numbers from the screen so that
 * tests can compare plain texts in screen order; Qr reads a named image's PNG bytes on the main
 * thread, unpacks them by hand and decodes the QR code with ZXing. The first test removes modules
 * from the shared setup under the store's lock and puts them back in a finally block, so later
 * launches see the full module list again.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Device;
using LoyaltyApp.Localization;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// Issue 10's menu jobs: the main menu [12], the department choice [13], events and news [14],
	/// offers [15] and punch cards [16].
	/// </summary>
	public class MenuTests
	{
		[Fact]
		public void MenuShowsTheModulesTheSetupSwitchesOnAndSendsAnonymousUsersToLogin()
		{
			var store = AppHarness.Api.Store;
			var modules = (JsonArray)store.Setup["LoyaltyAppModuleConfigurations"];
			var off = new[] { "54eb49ca-fd31-4eaa-b022-34d31191561c", "170a3497-a826-4574-b9a2-e258aebef906" }; // offers, calendar
			var removed = new List<(int, JsonNode)>();
			// Walks the list from the end, so RemoveAt does not shift the entries still to be
			// checked.
			lock (store)
				for (var i = modules.Count - 1; i >= 0; i--)
					if (off.Contains((string)modules[i]["Guid"]))
					{
						// Inserted at the front so the removed entries end in ascending index
						// order; removing at 5 then 2 gives [(2, a), (5, b)], and putting a back
						// at 2 and then b at 5 restores the list exactly.
						removed.Insert(0, (i, modules[i]));
						modules.RemoveAt(i);
					}
			try
			{
				var phone = AppHarness.Launch();
				phone.Licence();
				phone.Tap("[menu]");
				var menu = new[] { "News and events", "My bookings", "My loyalty cards", "Menu card", "ExorLive", "Contacts", "Log in" };
				phone.See("Log in");
				var texts = phone.Texts();
				// Keeps each text whose line comes right after an "[item]" marker, so the menu
				// entries in their screen order.
				Assert.Equal(menu, texts.Where((t, i) => i > 0 && texts[i - 1] == "[item]"));
				// Reads the menu items from the app itself, so the names and the login flag can be
				// checked apart from the screen.
				var backdoor = JsonDocument.Parse((string)phone.Invoke("GetMenuItems")).RootElement.GetProperty("MenuItems").EnumerateArray();
				Assert.Equal(menu, backdoor.Select(m => m.GetProperty("Name").GetString()));
				Assert.Equal(new[] { "Log in" }, backdoor.Where(m => m.GetProperty("IsLogin").GetBoolean()).Select(m => m.GetProperty("Name").GetString()));

				phone.Tap("My loyalty cards");
				phone.Licence();
				// A member-only item opened by a guest leads to the welcome page instead.
				phone.See(ResourceStrings.WelcomePage_SignInManually);
			}
			finally
			{
				lock (store)
					foreach (var (i, module) in removed)
						modules.Insert(i, module);
			}
		}

		[Fact]
		public void DepartmentChoiceIsKeptAcrossRestartsAndPricesFollowItsCurrency()
		{
			var phone = AppHarness.SignIn();
			phone.Tap("[menu]");
			phone.Tap("My bookings");
			// The expected price is formatted with the department's culture, so the currency and
			// separators must match it exactly.
			phone.See(450m.ToString("c", new CultureInfo("da-DK")));
			phone.Tap("[menu]");
			phone.Tap("Welta Bowling Copenhagen");
			phone.See(ResourceStrings.ChooseDepartment);
			phone.Back();
			phone.Tap("Welta Bowling Copenhagen");
			phone.Tap("[button] Welta Bowling Malmö");
			phone.See(160m.ToString("c", new CultureInfo("sv-SE")));

			// Relaunching over the same data folder must keep the chosen department, whose news
			// then shows.
			phone = AppHarness.Launch(phone.DataDir);
			phone.Licence();
			phone.See("Midsommar hours");
			phone.Tap("[menu]");
			phone.See("Welta Bowling Malmö");
		}

		[Fact]
		public void NewsAndEventsOpenTheirDetailAndJoinOpensTheEventLink()
		{
			var phone = AppHarness.Launch();
			phone.Licence();
			phone.Tap("New lanes opened");
			phone.See("== News ==");
			phone.See("5 " + ResourceStrings.EventsTabbedPage_HoursAgo);
			phone.Back();
			phone.Licence();
			phone.Tap("[tab] Events");
			phone.Licence();
			phone.See("Friday night cosmic bowling");
			// The line three above the button is the first event in the carousel.
			phone.Tap(phone.Line("Show event") - 2); // the second event in the carousel
			phone.Tap("Show event");
			phone.See("For players under 12, bumpers on.");
			Assert.DoesNotContain(ResourceStrings.EventsContainerPage_JoinEvent, phone.Screen());
			phone.Back();
			phone.Licence();
			phone.Tap(phone.Line("Show event") - 3);
			phone.Tap("Show event");
			phone.Tap(ResourceStrings.EventsContainerPage_JoinEvent);
			phone.See("opened: https://www.facebook.com/events/1001");
		}

		/// <summary>
		/// The offer's coupon page [15], its QR code a PNG of the barcode service that decodes to the
		/// code on the screen [45].
		/// </summary>
		[Fact]
		public void OfferOpensItsCouponWithAQrCodeOfTheCode()
		{
			var phone = AppHarness.SignIn();
			phone.Tap("[menu]");
			phone.Tap("Offers and deals");
			phone.Licence();
			phone.See("Free game");
			phone.Tap("Happy hour");
			phone.See("14.03.2025 18:30");
			var code = phone.Qr("BarCodeImage");
			// The code is read from the image and must also appear as text on the page.
			Assert.StartsWith("CM", code);
			phone.See(code);
		}

		[Fact]
		public void PunchCardShowsItsStampsAndFlipsToAQrRedeemCode()
		{
			var phone = AppHarness.SignIn();
			phone.Tap("[menu]");
			phone.Tap("My loyalty cards");
			phone.Licence();
			phone.Tap(phone.Line("Beer club") - 1); // the card's image
			phone.See("Collect stamps for a free pitcher");
			// The stamps, counts and redeem link must come in this order on screen.
			Assert.Contains("3,4,5,6,Total,6,Used,2,Left,4,[tap],Redeem", string.Join(",", phone.Texts()));
			phone.Tap(ResourceStrings.PunchCardPage_Redeem);
			phone.See(ResourceStrings.PunchCardPage_RedeemCode);
			var code = phone.Qr("QRCode");
			Assert.StartsWith("PC", code);
			phone.See(code);
			// Going back to the card must show its description again.
			phone.Tap(ResourceStrings.PunchCardPage_BackToCard);
			phone.See("Collect stamps for a free pitcher");
		}
	}

	static class MenuPhone
	{
		/// <summary>
		/// The screen's numbered lines without their numbers.
		/// </summary>
		public static List<string> Texts(this Phone phone) => phone.Screen().Split('\n').Select(l => Regex.Match(l, @"^\d+ +(.*)$")).Where(m => m.Success).Select(m => m.Groups[1].Value.Trim()).ToList();

		/// <summary>
		/// Decodes the named QR image of the page on screen (a PNG of the barcode service).
		/// </summary>
		public static string Qr(this Phone phone, string name)
		{
			// The page and its image are read on the main thread, and the stream is copied to a
			// byte array there.
			var png = phone.OnMain(() =>
			{
				var page = ((NavigationPage)((MasterDetailPage)Xamarin.Forms.Application.Current.MainPage).Detail).CurrentPage;
				var bytes = new MemoryStream();
				((StreamImageSource)page.FindByName<Image>(name).Source).Stream(CancellationToken.None).Result.CopyTo(bytes);
				return bytes.ToArray();
			});
			int width = 0, height = 0;
			var data = new MemoryStream();
			// Starts after the 8-byte PNG signature; each chunk is a 4-byte length, a 4-byte type,
			// its data and a 4-byte CRC, so the next chunk starts 12 plus the length further on.
			for (var i = 8; i < png.Length; i += 12 + BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(i)))
			{
				var type = Encoding.ASCII.GetString(png, i + 4, 4);
				// The header's data begins with width and then height, each a big-endian 4-byte
				// number.
				if (type == "IHDR")
					(width, height) = (BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(i + 8)), BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(i + 12)));
				else if (type == "IDAT")
					data.Write(png, i + 8, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(i)));
			}
			var rows = new MemoryStream();
			data.Position = 0;
			// Unpacking relies on 8-bit RGBA rows, four bytes a pixel, each row led by one filter
			// byte.
			new ZLibStream(data, CompressionMode.Decompress).CopyTo(rows);
			// A row is width × 4 + 1 bytes, so for a width of 100 the bytes at 0, 401, 802 and so
			// on are the ones dropped.
			var rgba = rows.ToArray().Where((b, i) => i % (width * 4 + 1) != 0).ToArray(); // drops each row's filter byte (0: none)
			var source = new RGBLuminanceSource(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
			// The pure-barcode hint tells the reader the image holds only the code, with nothing
			// around it.
			return new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(source)), new Dictionary<DecodeHintType, object> { [DecodeHintType.PURE_BARCODE] = true }).Text;
		}
	}
}
