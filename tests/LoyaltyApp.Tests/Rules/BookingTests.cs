/*
 * Runs the booking screens' view models against a DispatchProxy registered in TinyIoC as
 * IReservationsService, so every view model that resolves the service reaches the fake. The fake
 * records each call as text and answers with a preset HTTP status. Reservations are built relative
 * to the current time, so expiry, the position marker and the check-in row depend on how far the
 * start lies from now. Launch starts the app and, on its main thread, signs a member into the
 * session before swapping in the fake. The remaining tests then read results through the session,
 * the navigation stack and the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Device;
using LoyaltyApp.Content.Booking;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Services.Booking;
using LoyaltyApp.Infrastructure.Services.Department;
using LoyaltyApp.Infrastructure.Services.LoyaltyUserApp;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.Localization;
using LoyaltyApp.Tests.App;
using MelreVio.App.Core.Exchange;
using TinyIoC;
using Xamarin.Forms;
using Xunit;

namespace LoyaltyApp.Tests.Rules
{
	/// <summary>
	/// IReservationsService for the rule tests: keeps the calls and answers each with Status;
	/// GetReservations hands Reservations to its callback, other answers carry no content.
	/// </summary>
	public class FakeReservations : DispatchProxy
	{
		/// <summary>
		/// Each entry is the method name with its non-delegate arguments joined by commas, such as
		/// Checkin(7) or ReservationPayment(7,K1,True); tests compare these strings directly.
		/// </summary>
		public readonly List<string> Calls = new List<string>();
		public HttpStatusCode Status;
		/// <summary>
		/// Passed unchanged to GetReservations' callback, so it is null when a test sets nothing.
		/// </summary>
		public LoyaltyReservationsResponse Reservations;

		public static FakeReservations Register(HttpStatusCode status = HttpStatusCode.OK)
		{
			var service = DispatchProxy.Create<IReservationsService, FakeReservations>();
			TinyIoCContainer.Current.Register(service);
			// The proxy object is itself a FakeReservations, so casting through object exposes
			// Calls and Status on the very instance the container hands out.
			var fake = (FakeReservations)(object)service;
			fake.Status = status;
			return fake;
		}

		protected override object Invoke(MethodInfo method, object[] args)
		{
			// Delegates are left out of the text; every other argument is formatted with its own
			// ToString, so a bool prints as True or False.
			Calls.Add(method.Name + "(" + string.Join(",", args.Where(a => !(a is Delegate))) + ")");
			// GetReservations gets its callback as the second argument and is answered through it
			// synchronously, before the completed task is returned.
			if (method.Name == nameof(IReservationsService.GetReservations))
			{
				((Action<LoyaltyReservationsResponse>)args[1])(Reservations);
				return Task.CompletedTask;
			}
			// Every other method is treated as returning Task<T>, where T is ExchangeResult or a
			// type derived from it, read from the generic argument.
			var type = method.ReturnType.GetGenericArguments()[0];
			// A derived result type is built with six null constructor arguments, so it needs a
			// six-parameter constructor; plain ExchangeResult uses its parameterless one.
			var result = (ExchangeResult)(type == typeof(ExchangeResult) ? new ExchangeResult() : Activator.CreateInstance(type, null, null, null, null, null, null));
			result.Response = new HttpResponseMessage(Status);
			// Task.FromResult is closed over T by reflection, so the returned task matches the
			// method's declared Task<T> and not Task<ExchangeResult>.
			return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type).Invoke(null, new object[] { result });
		}
	}

	/// <summary>
	/// Booking rules: reservations to models, the booking page's timeline and its choice between
	/// check-in and payment, and the payment page's accept and reject addresses.
	/// </summary>
	public class BookingTests
	{
		/// <summary>
		/// A booking whose two activities of an hour follow each other, the first starting at
		/// start; the first has lanes of 3 and 2 players.
		/// </summary>
		static ReservationModel Booking(DateTime start, bool checkedIn = false, bool paid = false) => new ReservationModel
		{
			Id = 7, Date = start.Date, IsCheckedIn = checkedIn, IsPaid = paid, HasTotal = true,
			SubReservations = new List<SubReservationModel>
			{
				new SubReservationModel { Id = 1, StartTime = start, EndTime = start.AddHours(1), PlayersCount = 9, BowlingLanes = new List<BowlingLaneModel>
					{ new BowlingLaneModel { Id = 7, SubReservationId = 1, PlayersCount = 3, IsExpired = start.AddHours(1) <= DateTime.Now }, new BowlingLaneModel { Id = 8, SubReservationId = 1, PlayersCount = 2 } } },
				new SubReservationModel { Id = 2, StartTime = start.AddHours(1), EndTime = start.AddHours(2), PlayersCount = 4 },
			},
		};

		/// <summary>
		/// Launches the app (its main page under the licence popup), lets its session take a member
		/// as signed in and puts a fake in place of the reservation service.
		/// </summary>
		static (Phone, FakeReservations) Launch(HttpStatusCode status)
		{
			var phone = AppHarness.Launch();
			// Waits until the licence message, from its fourth character on, is on screen, so the
			// app has finished launching before the session is touched.
			phone.See(ResourceStrings.LicenseIsMissing.Substring(3));
			return (phone, phone.OnMain(() =>
			{
				// A fresh Guid on the current user is all the session gets here; the signed-in
				// member has no other data.
				TinyIoCContainer.Current.Resolve<ISessionData>().Account.CurrentUser = new LoyaltyUserModel { Guid = Guid.NewGuid() };
				return FakeReservations.Register(status);
			}));
		}

		/// <summary>
		/// Casts the current main page to MainPage, so it works only while the launched app's
		/// master-detail page is showing.
		/// </summary>
		static Page Top => ((MainPage)Application.Current.MainPage).Detail.Navigation.NavigationStack.Last();

		[Fact]
		public void ReservationsMapToModelsWithExpiredLanesAndPlayersPerLane()
		{
			var session = new Session();
			session.Account.CurrentUser = new LoyaltyUserModel { Guid = Guid.NewGuid() };
			session.Department.SelectedDepartment = new LoyaltyAppDepartmentModel { CultureName = "da-DK" };
			TinyIoCContainer.Current.Register<ISessionData>(session);
			var fake = FakeReservations.Register();
			var now = DateTime.Now;
			fake.Reservations = new LoyaltyReservationsResponse
			{
				PlayerCountPerLane = 6,
				Reservations = new List<LoyaltyReservationModel>
				{
					new LoyaltyReservationModel { Id = 1, Date = DateTime.Today, TotalAmount = 450, QRCode = "Q1", SubReservations = new List<LoyaltySubReservationModel>
					{
						new LoyaltySubReservationModel { Id = 11, StartTime = now.AddHours(-2), EndTime = now.AddHours(-1), PlayersCount = 5,
							BowlingLanes = new List<LoyaltyBowlingLaneModel> { new LoyaltyBowlingLaneModel { Id = 7, PlayersCount = 3 }, new LoyaltyBowlingLaneModel { Id = 8, PlayersCount = 2 } } },
						new LoyaltySubReservationModel { Id = 12, StartTime = now.AddHours(1), EndTime = now.AddHours(2), PlayersCount = 4,
							BowlingLanes = new List<LoyaltyBowlingLaneModel> { new LoyaltyBowlingLaneModel { Id = 9, PlayersCount = 4 } } },
					} },
					new LoyaltyReservationModel { Id = 2, Date = DateTime.Today.AddDays(2), BillClosed = true, IsCheckedIn = true },
				},
			};
			var list = new BookingsPageViewModel();
			// Initialize is awaited with Wait, and the fake runs its callback inline, so the list
			// is filled when Wait returns.
			list.Initialize().Wait();

			Assert.False(list.IsWarningMessageVisible);
			var (first, second) = (list.Reservations[0], list.Reservations[1]);
			// 450 formatted with the department's da-DK culture gives "450,00 kr.", and
			// PlayerCountPerLane is copied from the response's 6.
			Assert.Equal((1, "450,00 kr.", true, false, false, 6), (first.Id, first.TotalAmountCurrency, first.HasTotal, first.IsPaid, first.IsCheckedIn, first.PlayerCountPerLane));
			Assert.NotNull(first.BarcodeImageSource);
			// Each activity renders as Id:Players:lanes, with each lane as
			// Id/SubReservationId/Players/IsExpired. The activity that ended an hour ago has
			// expired lanes and the one an hour ahead does not, and every lane takes its
			// activity's id.
			Assert.Equal(new[] { "11:5:7/11/3/True,8/11/2/True", "12:4:9/12/4/False" }, first.SubReservations.Select(s =>
				$"{s.Id}:{s.PlayersCount}:" + string.Join(",", s.BowlingLanes.Select(l => $"{l.Id}/{l.SubReservationId}/{l.PlayersCount}/{l.IsExpired}"))));
			// A reservation with no amount and no activities maps to no total, an empty timeline
			// and no barcode, while BillClosed shows up as IsPaid.
			Assert.Equal((false, true, true, 0, (ImageSource)null), (second.HasTotal, second.IsPaid, second.IsCheckedIn, second.SubReservations.Count, second.BarcodeImageSource));

			fake.Reservations = new LoyaltyReservationsResponse();
			// An empty response, with no reservation list, turns the warning on.
			list.Initialize().Wait();
			Assert.True(list.IsWarningMessageVisible);
		}

		[Theory]
		[InlineData(false, 0, 10, "Checkin")]
		[InlineData(true, 0, -30, "1")]
		[InlineData(true, 0, -90, "2")]
		[InlineData(true, 0, -180, "2")]
		[InlineData(false, 1, 0, "")]
		public void BookingPageAddsTheCheckInRowAndTheYouAreHereMarker(bool checkedIn, int days, int startInMinutes, string marker)
		{
			TinyIoCContainer.Current.Register<ISessionData>(new Session());
			// For example, with the booking checked in and starting 90 minutes ago, the first
			// activity has ended and the second is running, so the marker sits on activity 2.
			var start = DateTime.Now.AddDays(days).AddMinutes(startInMinutes);
			var page = new BookingPageViewModel(Booking(start, checkedIn));
			var timeline = page.Reservation.SubReservations;

			// The check-in row is inserted ahead of the activities and starts 15 minutes before
			// the first one.
			Assert.Equal((SubReservationType.Checkin, start.AddMinutes(-15)), (timeline[0].SubReservationType, timeline[0].StartTime));
			// Not checked in and starting in ten minutes marks the check-in row. Checked in 30
			// minutes after the start marks activity 1, and 90 or 180 minutes after it marks
			// activity 2, even once that activity has ended. A booking a day ahead shows no
			// marker.
			Assert.Equal(marker, string.Join(",", timeline.Where(s => s.ShowYouAreHere).Select(s => s.SubReservationType == SubReservationType.Checkin ? "Checkin" : s.Id.ToString())));
			// The first activity's 9 is replaced by its lanes' sum, 3 + 2 = 5; the second has no
			// lanes and keeps 4; the check-in row counts 0.
			Assert.Equal(new[] { 0, 5, 4 }, timeline.Select(s => s.PlayersCount));
			Assert.All(timeline[1].BowlingLanes, l => Assert.NotNull(l.FuncShowBowlingPopup));

			// An ended activity's lanes take no tap.
			foreach (var lane in timeline[1].BowlingLanes.Where(l => l.IsExpired))
			{
				// Only lane 7 can be expired, and only once the first activity has ended, so for a
				// future start this loop body never runs.
				lane.ShowBowlingPopupCommand.Execute(null);
				Assert.False(page.IsBusy);
			}
		}

		[Theory]
		[InlineData(LoyaltyCheckinFlow.CheckinWithoutPayment, false, false, HttpStatusCode.OK, "CHECK IN", "Checkin(7)", "SETTLE THE BILL")]
		[InlineData(LoyaltyCheckinFlow.CheckinAfterPayment, true, false, HttpStatusCode.OK, "CHECK IN", "Checkin(7)", "BILL SETTLED")]
		[InlineData(LoyaltyCheckinFlow.CheckinWithoutPayment, false, false, HttpStatusCode.Conflict, "CHECK IN", "Checkin(7)", "Check-in failed.")]
		[InlineData(LoyaltyCheckinFlow.CheckinAfterPayment, false, false, HttpStatusCode.OK, "CHECK IN", "", "Summary")]
		[InlineData(LoyaltyCheckinFlow.CheckinAfterPayment, false, true, HttpStatusCode.OK, "SETTLE THE BILL", "", "Summary")]
		public void BookingActionChecksInOrSendsToPayment(LoyaltyCheckinFlow flow, bool paid, bool checkedIn, HttpStatusCode status, string action, string call, string result)
		{
			// The fake answers every call with the row's status, so Conflict makes the check-in
			// call fail.
			var (phone, fake) = Launch(status);
			var (name, calls, after) = phone.OnMain(() =>
			{
				// The flow is set on the session the app resolves, before the view model is built.
				TinyIoCContainer.Current.Resolve<ISessionData>().AppData.LoyaltyCheckinFlow = flow;
				var page = new BookingPageViewModel(Booking(DateTime.Now.AddMinutes(10), checkedIn, paid));
				var before = page.ActionName;
				// Under CheckinAfterPayment an unpaid or already checked-in booking makes no call
				// and opens the summary; otherwise the booking is checked in through Checkin(7), 7
				// being the booking's Id.
				page.ActionCommand.Execute(null);
				// The outcome is "Summary" when the action pushed the summary page, and otherwise
				// the action's new label.
				return (before, string.Join(";", fake.Calls), Top is SummaryPage ? "Summary" : page.ActionName);
			});

			Assert.Equal(action, name);
			Assert.Equal(call, calls);
			// An expected result ending in a full stop is a message to find on screen rather than
			// a label, as with the failed check-in on Conflict.
			if (result.EndsWith("."))
				phone.See(result);
			else
				Assert.Equal(result, after);
		}

		[Theory]
		[InlineData("https://loyaltyappapi.example/reject", false, HttpStatusCode.OK, "", false)]
		[InlineData("https://loyaltyappapi.example/accept?other=K1", false, HttpStatusCode.OK, "", false)]
		[InlineData("https://loyaltyappapi.example/accept?welreropaymentkey=K1", false, HttpStatusCode.OK, "ReservationPayment(7,K1,True)", true)]
		[InlineData("https://loyaltyappapi.example/accept?welreropaymentkey=K1", true, HttpStatusCode.OK, "ReservationPayment(7,K1,False)", true)]
		[InlineData("https://loyaltyappapi.example/accept?welreropaymentkey=K1", false, HttpStatusCode.PaymentRequired, "ReservationPayment(7,K1,True)", false)]
		public void PaymentPageActsOnTheAcceptAndRejectAddresses(string url, bool checkedIn, HttpStatusCode status, string call, bool nowCheckedIn)
		{
			var (phone, fake) = Launch(status);
			// The row's checkedIn sets the third payment argument: True when the booking is not
			// yet checked in, False when it already is.
			var booking = Booking(DateTime.Now.AddMinutes(10), checkedIn);
			// An extra page is pushed so that the reject case can be seen to pop one page; pages
			// counts the stack including that page.
			var pages = phone.OnMain(() =>
			{
				((MainPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new ContentPage());
				return Top.Navigation.NavigationStack.Count;
			});
			// Only the accept address that carries the welreropaymentkey query key leads to
			// ReservationPayment; the row with other=K1 makes no call.
			phone.OnMain(() => new PaymentPageViewModel(booking).NavigatingAsync(url)).Wait();

			// Only the first recorded call is compared, and an empty call list compares as the
			// empty string.
			Assert.Equal(call, fake.Calls.FirstOrDefault() ?? "");
			// A payment answered with OK marks the booking checked in, while PaymentRequired
			// leaves it as it was.
			Assert.Equal(nowCheckedIn, booking.IsCheckedIn);
			// Any payment call, whatever its answer, ends on the bookings page.
			Assert.Equal(call != "", phone.OnMain(() => Top is BookingsPage));
			if (url.EndsWith("reject"))
				Assert.Equal(pages - 1, phone.OnMain(() => Top.Navigation.NavigationStack.Count));
			// Any status other than OK shows the check-in failure message.
			if (status != HttpStatusCode.OK)
				phone.See(ResourceStrings.BookingPage_Check_In_Failed);
		}
	}
}
