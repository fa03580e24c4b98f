/*
 * Drives the booking screens end to end: each test launches a fresh phone, signs in through
 * Bookings, works the screens by their visible text, and checks both the screen and the API's
 * in-memory store. AddBooking writes reservations straight into that store before the phone is
 * launched, so the list the app loads already holds them. Until matches a regular expression
 * against the whole screen, whose lines begin with a number, so its patterns step to the next line
 * with \n\d+ +. The store is shared by every test, so reservations added here stay for the tests
 * that run after.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Device;
using LoyaltyApp.Content.Booking;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Localization;
using WeltaRioApi;
using Xamarin.Forms;
using Xunit;

namespace LoyaltyApp.Tests.App
{
	/// <summary>
	/// The booking jobs (issue 11): list, web booking, detail, players, check-in, summary, payment.
	/// </summary>
	public class BookingTests
	{
		/// <summary>
		/// Email of the seeded member whose bookings these tests read and edit.
		/// </summary>
		const string Anna = "anna@example.com";

		static ApiServer Api => AppHarness.Api;

		/// <summary>
		/// Single throws unless exactly one member has this email, so the seed must hold it once.
		/// </summary>
		static Member AnnaMember => Api.Store.Members.Single(m => m.Email == Anna);

		/// <summary>
		/// Launches the app, signs in and opens My bookings.
		/// </summary>
		static Phone Bookings(string email = Anna, string password = "Bowling123")
		{
			// Each call starts a new phone in a fresh data folder, so a second call in one test
			// begins signed out.
			var phone = AppHarness.SignIn(email, password);
			phone.Tap("[menu]");
			phone.Tap(ResourceStrings.MyBookings);
			phone.See("== " + ResourceStrings.MyBookings);
			return phone;
		}

		/// <summary>
		/// Adds a Copenhagen booking for Anna with this many activities (the list tells it by that
		/// count), the first starting in the given minutes, one line of 100 kr.; paid if asked.
		/// </summary>
		static int AddBooking(int activities, int startInMinutes, bool paid = false)
		{
			int id;
			// The store is changed only under its own lock, the same lock the tests take before
			// reading it.
			lock (Api.Store)
			{
				// The next id is one above the highest reservation id of any member; if that were
				// 101, the new id is 102 and its activities get ids 1020, 1021 and so on. Max
				// throws when no member has a reservation.
				id = Api.Store.Members.SelectMany(m => m.Reservations).Max(r => r.Id) + 1;
				// Local time, as the app shows times; each further activity starts one hour after
				// the one before.
				var start = DateTime.Now.AddMinutes(startInMinutes);
				AnnaMember.Reservations.Add(new Reservation
				{
					Id = id, DepartmentId = 1, PeopleNumber = 2, QRCode = "T" + id,
					Lines = { new Line { Name = "Bowling 1 h", Price = 100, Quantity = 1 } },
					SubReservations = Enumerable.Range(0, activities).Select(i => new SubReservation
						{ Id = id * 10 + i, Name = "Bowling", StartTime = start.AddHours(i), EndTime = start.AddHours(i + 1) }).ToList(),
				});
			}
			if (paid)
				Api.MarkPaid(id);
			return id;
		}

		/// <summary>
		/// Polls the screen for up to 20 seconds and fails with the whole screen, so a wrong
		/// pattern shows what was there instead.
		/// </summary>
		static void Until(Phone phone, string pattern) =>
			Assert.True(SpinWait.SpinUntil(() => Regex.IsMatch(phone.Screen(), pattern), 20000), "Not on screen: " + pattern + "\n" + phone.Screen());

		[Fact]
		public void BookingsListShowsTheBookingsOrTheEmptyWarning()
		{
			var phone = Bookings();
			// The amount line and the state line come straight after the Activities line of the
			// same booking.
			Until(phone, @"Activities\n\d+ +450,00 kr\.\n\d+ +Pending");
			phone.See("2 " + ResourceStrings.Activities);

			// A second member with no bookings gets the empty warning in place of the list.
			phone = Bookings("bo@example.com", "Strike2024");
			phone.See(ResourceStrings.NothingScheduledYet);
		}

		[Fact]
		public void CreateBookingThroughTheVenuesWebFlow()
		{
			var phone = Bookings();
			phone.Tap(ResourceStrings.BookingsPage_CreateBooking);
			phone.See("[web] " + Api.Url + "booking/");
			// Takes the address the app opened from the "[web]" line so the form can be posted to
			// the same place.
			var url = Regex.Match(phone.Screen(), @"\[web\] (\S+)").Groups[1].Value;
			Assert.Equal($"{Api.Url}booking/b7c1e2a4-1d2e-4f3a-9b8c-0a1b2c3d4e01/{AnnaMember.Guid}", url);

			// The venue's page posts its form and is redirected to the end address.
			var date = DateTime.Today.AddDays(5);
			var form = new Dictionary<string, string> { ["date"] = date.ToString("yyyy-MM-dd"), ["time"] = "19:00", ["lanes"] = "2", ["people"] = "7" };
			// Posts the form the way the venue's page would; Result blocks until the server
			// answers and a failure status throws.
			new HttpClient().PostAsync(url, new FormUrlEncodedContent(form)).Result.EnsureSuccessStatusCode();
			phone.Go(Api.Url + "booking/done");

			phone.See("== " + ResourceStrings.MyBookings);
			// The date is formatted inside OnMain, on the app's main thread, so with the culture
			// the list itself uses.
			Until(phone, Regex.Escape(phone.OnMain(() => date.ToString("D"))) + @"\n.*\n\d+ +300,00 kr\.");
		}

		[Fact]
		public void BookingDetailShowsTimelineYouAreHereAndQrCode()
		{
			var phone = Bookings();
			phone.Tap("450,00 kr.");
			phone.See("== " + ResourceStrings.MyBooking);
			var start = AnnaMember.Reservations.Single(r => r.Id == 101).Start;
			// The check-in step sits 15 minutes before the first activity: a start at 18:00 puts
			// 17:45 above the Check in and You are here lines.
			Until(phone, $@"{start.AddMinutes(-15):HH:mm}\n\d+ +Check in\n\d+ +You are here\n");

			phone.Tap("Bowling");
			phone.See("Lane 8");
			Until(phone, @"Lane 7\n\d+ +Registered names\n");
			phone.See("CHECK IN");

			Assert.Equal("R101-8F3A", phone.Qr("QRCode"));
		}

		[Fact]
		public void BowlingPlayersAreNamedPerLaneAndSaved()
		{
			var phone = Bookings();
			phone.Tap("450,00 kr.");
			phone.Tap("Bowling");
			phone.Tap("Lane 8");
			phone.See("== " + ResourceStrings.AddNamesPopupPage_AddNames);
			phone.Type(phone.Line("Player 1") + 1, "Ida");
			phone.Tap("+");
			phone.Tap("+");
			phone.Type(phone.Line("Player 3") + 1, "Karl");
			// The control five lines below the third player's label is the one saved as Bumpers
			// true for that player.
			phone.Tap(phone.Line("Player 3") + 5);
			phone.Tap("SAVE");

			// The empty second row is left out.
			Until(phone, @"Lane 8\n\d+ +Registered names\n\d+ +2\n");
			lock (Api.Store)
			{
				// Index 1 among the first activity's lanes is the lane tapped above.
				var players = AnnaMember.Reservations.Single(r => r.Id == 101).SubReservations[0].BowlingLanes[1].Players;
				Assert.Equal(new[] { "Ida:False", "Karl:True" }, players.Select(p => p.Name + ":" + p.Bumpers));
			}
		}

		[Fact]
		public void CheckInAPaidBookingOrFailOutsideItsTime()
		{
			// Starts in 5 minutes, so check-in is allowed; the second booking starts in 2880
			// minutes (two days) and is refused.
			var id = AddBooking(3, 5, paid: true);
			AddBooking(5, 2 * 24 * 60, paid: true);
			var phone = Bookings();

			phone.Tap("5 " + ResourceStrings.Activities);
			phone.Tap("CHECK IN");
			phone.See(ResourceStrings.BookingPage_Check_In_Failed);
			// The first Back closes the failure popup, the second leaves the booking detail.
			phone.Back();
			phone.Back();

			phone.Tap("3 " + ResourceStrings.Activities);
			phone.Tap("CHECK IN");
			// The button shows this text in upper case.
			phone.See(ResourceStrings.BookingPage_SettledTheBill.ToUpper());
			Until(phone, ResourceStrings.YourBooking + @"\n.*\n\d+ +Checked in\n");
			lock (Api.Store)
				Assert.True(AnnaMember.Reservations.Single(r => r.Id == id).IsCheckedIn);
		}

		[Fact]
		public void UnpaidCheckInOpensTheBillInTheDepartmentsCurrency()
		{
			var phone = Bookings();
			phone.Tap("450,00 kr.");
			phone.Tap("CHECK IN");
			phone.See("== " + ResourceStrings.SummaryPage_Summary);
			Until(phone, @"Bowling 1 h\n\d+ +300,00 kr\.\n\d+ +2 x 150\.00\n");
			Until(phone, @"Shoes\n\d+ +150,00 kr\.\n\d+ +6 x 25\.00\n");
			Until(phone, @"Total\n\d+ +450,00 kr\.\n");
		}

		[Fact]
		public void PaymentIsAnsweredUnpaidUntilATestMarksItPaid()
		{
			// Left unpaid, so the bill opens when checking in.
			var id = AddBooking(4, 5);
			var phone = Bookings();
			Func<string> pay = () =>
			{
				phone.Tap("4 " + ResourceStrings.Activities);
				phone.Tap("CHECK IN");
				phone.Tap("PAY");
				phone.See("/pay/");
				// The key is the last part of the payment address shown after "[web]".
				return Regex.Match(phone.Screen(), @"\[web\] \S+/pay/(\w+)").Groups[1].Value;
			};

			pay();
			// The reject address returns the app to the summary without paying.
			phone.Go("https://loyaltyappapi.example/reject");
			phone.See("== " + ResourceStrings.SummaryPage_Summary);
			phone.Tap("PAY");
			phone.See("/pay/");
			var key = Regex.Match(phone.Screen(), @"/pay/(\w+)").Groups[1].Value;
			phone.Go("https://loyaltyappapi.example/accept?welreropaymentkey=" + key);
			// An accepted payment is still checked with the server, and the store still marks this
			// booking unpaid, so check-in fails and the server logs it.
			phone.See(ResourceStrings.BookingPage_Check_In_Failed);
			Assert.Contains(Api.Log, l => l.Contains($"reservation {id} (check-in True) answered unpaid"));
			phone.Back();

			key = pay();
			// Marked paid before the accept address is opened, so this time check-in succeeds and
			// the app goes back to the list.
			Api.MarkPaid(id);
			phone.Go("https://loyaltyappapi.example/accept?welreropaymentkey=" + key);
			phone.See("== " + ResourceStrings.MyBookings);
			Until(phone, @"4 Activities\n\d+ +Checked in\n");
		}
	}
}
