// Stands in for the venue's loyalty API (WeltaRio) as the app calls it (loyaltyApp/..., LoyaltyApp/V2/..., local/...),
// for its web pages (payment, online booking, dynamic pages, images), for Facebook's OAuth dialog and Graph "me",
// and for the error-report service's "error" resource.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace WeltaRioApi
{
	/// <summary>Every JSON body the app posts, one shape for all (unknown fields are ignored).</summary>
	class Req
	{
		public int SolutionId { get; set; }
		public Guid? Guid { get; set; }
		public Guid? DeviceGuid { get; set; }
		public Guid? LoyaltyUserGuid { get; set; }
		public int PushProviderType { get; set; }
		public string Locale { get; set; }
		public string Platform { get; set; }
		public LoginSetup LoginSetupModel { get; set; }
		public Member LoyaltyUserModel { get; set; }
		public LoginSetup LoyaltyUserLoginSetupModel { get; set; }
		public string FullName { get; set; }
		public int Gender { get; set; }
		public DateTime? Birthday { get; set; }
		public string PhoneNumber { get; set; }
		public bool IsPhoneNumberChanged { get; set; }
		public string Email { get; set; }
		public bool IsEmailChanged { get; set; }
		public string Password { get; set; }
		public bool IsPasswordChanged { get; set; }
		public List<Player> Players { get; set; }
	}

	class LoginSetup
	{
		public Guid? Guid { get; set; }
		public int LoginType { get; set; }
		public string SetupIdentifier { get; set; }
		public string AuthToken { get; set; }
	}

	static partial class Api
	{
		const string PaymentHost = "https://loyaltyappapi.example";
		static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

		static IResult Fail(string message) => J(new { Success = false, Message = message });
		static readonly IResult Ok = new JsonAnswer(new { Success = true, Message = (string)null });
		static IResult ApiFail(string message) => J(new { Result = (object)null, Message = message, ContainErrors = true });

		static IResult Login(HttpContext c, Store s, Member m, int loginType, bool temporary)
		{
			var session = s.NewSession(m, loginType);
			session.Locale = c.Request.Headers["locale"];
			SetTokenCookies(c, session);
			s.Log($"{m.Email} signed in" + (temporary ? " with a temporary password" : ""));
			return J(new { Result = new { LoyaltyUserGuid = m.Guid, LoyaltyUserToken = m.Token, IsTokenTemporary = temporary }, Message = (string)null, ContainErrors = false });
		}

		static object UserJson(Member m) => new { m.Guid, m.FullName, m.Email, m.PhoneNumber, m.Gender, m.Birthday, m.Location };

		/// <summary>The member asked about in the query, checked against the access token.</summary>
		static Member QMember(HttpContext c, Store s, string key, out IResult fail)
		{
			var g = QGuid(c, key);
			Auth(c, s, g, out fail);
			var m = fail == null && QSolution(c, s) ? s.ByGuid(g) : null;
			if (fail == null && m == null) fail = Results.NotFound();
			return m;
		}

		/// <summary>A reservation at the department that belongs to the token's member.</summary>
		static Reservation Res(HttpContext c, Store s, Guid dept, int id, out IResult fail)
		{
			var session = Auth(c, s, null, out fail);
			if (fail != null) return null;
			var d = s.Departments.FirstOrDefault(x => x.Guid == dept);
			var (m, r) = s.FindReservation(id);
			if (d == null || r == null || r.DepartmentId != d.Id) fail = Results.NotFound();
			else if (m.Guid != session.User) fail = Results.StatusCode(403);
			return fail == null ? r : null;
		}

		static Lane FindLane(Reservation r, int laneId) => r?.SubReservations.SelectMany(x => x.BowlingLanes ?? new()).FirstOrDefault(l => l.Id == laneId);

		/// <summary>
		/// Tokens made here stay valid for the life of the store and are never expired, unlike
		/// Facebook's access tokens, which stop working once their lifetime runs out.
		/// </summary>
		public static string FacebookToken(Store s, string profileId)
		{
			if (!s.FacebookProfiles.Any(p => (string)p["id"] == profileId)) return null;
			var token = "EAA" + Store.NewToken(24);
			s.FacebookTokens[token] = profileId;
			return token;
		}

		public static void Map(WebApplication app, Store s)
		{
			app.MapGet("/health", () => J(new { Status = "Ok" }));

			#region Setup, departments, country codes, events (anonymous)
			app.MapGet("/loyaltyApp/Setup/Get", IResult (HttpContext c) =>
			{
				lock (s)
				{
					if (QGuid(c, "loyaltyAppGuid") != s.SetupGuid) return Results.NotFound();
					var setup = s.Setup.DeepClone();
					setup["LicenseType"] = 0; // no licence is ever granted here
					return J(setup);
				}
			});
			app.MapGet("/loyaltyApp/Department/Get", IResult (HttpContext c) => { lock (s) return QSolution(c, s) ? J(s.Departments) : Results.NotFound(); });
			app.MapGet("/loyaltyApp/CountryCode/Get", IResult (HttpContext c) => { lock (s) return QSolution(c, s) ? J(s.CountryCodes) : Results.NotFound(); });
			app.MapGet("/loyaltyApp/Event/Get", IResult (HttpContext c) =>
			{
				lock (s)
				{
					if (!QSolution(c, s)) return Results.NotFound();
					int.TryParse(Q(c, "DepartmentId"), out var d);
					return J(new
					{
						EventList = s.Events.Where(e => e.ExpirationDate >= DateTime.Now && (e.DepartmentId ?? d) == d).OrderBy(e => e.ExpirationDate)
							.Select(e => new { e.Guid, e.Name, e.Description, e.ImageUrls, e.Information, e.ExpirationDate, e.FacebookLink }),
						NewsList = s.News.Where(e => (e.DepartmentId ?? d) == d).OrderByDescending(e => e.CreatedDate)
							.Select(e => new { e.Guid, e.Name, e.Description, e.ImageUrls, e.CreatedDate }),
					});
				}
			});
			#endregion

			#region Account: logins, tokens, devices
			app.MapPost("/loyaltyApp/Account/ManualLogin", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var m = QSolution(c, s) ? s.ByEmailOrPhone(Q(c, "emailOrPhone")) : null;
					var password = c.Request.Query["password"].ToString();
					if (m != null && Store.Verify(m.Password, password)) return Login(c, s, m, 0, false);
					if (m != null && m.TempExpires > DateTime.UtcNow && Store.Verify(m.TempPassword, password)) return Login(c, s, m, 0, true);
					return ApiFail("Wrong e-mail/phone or password");
				}
			});
			app.MapPost("/loyaltyApp/Account/ExternalLogin", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var m = QSolution(c, s) ? s.ByEmail(Q(c, "email")) : null;
					return m == null ? ApiFail("No member with this e-mail")
						: !m.Facebook ? ApiFail("This account uses password login")
						: Login(c, s, m, 1, false);
				}
			});
			app.MapPost("/loyaltyApp/Account/RefreshToken", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var token = Q(c, "refreshToken");
					var session = s.Sessions.FirstOrDefault(x => x.Refresh == token && x.RefreshExpires > DateTime.UtcNow && s.ByGuid(x.User) != null);
					if (session == null) return J(new { Success = false }, 400);
					session.Access = Store.NewToken(24);
					session.AccessExpires = DateTime.UtcNow + Store.AccessTtl;
					SetTokenCookies(c, session);
					return J(new { Success = true, Guid = session.User, session.LoginType });
				}
			});
			app.MapPost("/LoyaltyApp/V2/Account/SignIn", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					var l = b?.LoginSetupModel;
					var m = l == null || b.SolutionId != s.SolutionId ? null : s.ByGuid(l.Guid) ?? s.ByEmailOrPhone(l.SetupIdentifier);
					if (m == null || l.AuthToken == null || !(l.AuthToken == m.Token || l.LoginType == 0 && Store.Verify(m.Password, l.AuthToken)))
						return Fail("Sign-in failed: unknown member or wrong token");
					if (b.DeviceGuid is Guid d && d != Guid.Empty) s.RegisterDevice(d, m.Guid, b.PushProviderType, b.Locale, b.Platform);
					SetTokenCookies(c, s.NewSession(m, l.LoginType));
					s.Log($"{m.Email} signed in");
					return J(new { Success = true, Message = (string)null });
				}
			});
			app.MapPost("/LoyaltyApp/V2/Account/SignOut", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					var token = c.Request.Cookies["Loyalty.AccessToken"];
					s.Sessions.RemoveAll(x => x.Access == token);
					foreach (var d in s.Devices.Where(d => d.DeviceGuid == b?.DeviceGuid)) d.User = null;
					return J(true);
				}
			});
			app.MapPost("/LoyaltyApp/V2/Account/RegisterDevice", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					if (b?.DeviceGuid is not Guid d || d == Guid.Empty || s.ByGuid(b.LoyaltyUserGuid) == null) return J(false);
					s.RegisterDevice(d, b.LoyaltyUserGuid, b.PushProviderType, b.Locale, b.Platform);
					return J(true);
				}
			});
			app.MapPost("/LoyaltyApp/V2/Account/UnRegisterDevice", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s) return J(s.Devices.RemoveAll(d => d.DeviceGuid == b?.DeviceGuid) > 0);
			});
			#endregion

			#region Members
			app.MapGet("/loyaltyApp/LoyaltyUser/Get", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var m = QMember(c, s, "loyaltyUserGuid", out var fail);
					return fail ?? J(UserJson(m));
				}
			});
			app.MapGet("/loyaltyApp/LoyaltyUser/IsSetupDataInUse", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var self = QGuid(c, "loyaltyUserGuid");
					return J(QSolution(c, s) && new[] { s.ByEmailOrPhone(Q(c, "email")), s.ByPhone(Q(c, "phoneNumber")) }.Any(m => m != null && m.Guid != self));
				}
			});
			app.MapPost("/loyaltyApp/LoyaltyUser/Save", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					var u = b?.LoyaltyUserModel;
					var l = b?.LoyaltyUserLoginSetupModel;
					var phone = Store.NormPhone(u?.PhoneNumber);
					var error = u == null || l == null || b.SolutionId != s.SolutionId ? "Invalid request"
						: !Store.IsEmail(u.Email?.Trim()) ? "A valid e-mail address is required"
						: string.IsNullOrWhiteSpace(u.FullName) ? "Your name is required"
						: s.ByEmail(u.Email) != null ? "This e-mail address is already in use"
						: phone != null && !Store.IsPhone(phone) ? "Invalid phone number"
						: phone != null && s.Members.Any(x => Store.NormPhone(x.PhoneNumber) == phone) ? "This phone number is already in use"
						: l.LoginType == 0 && string.IsNullOrEmpty(l.AuthToken) ? "A password is required" : null;
					if (error != null) return ApiFail(error);
					var m = new Member
					{
						Guid = Guid.NewGuid(), FullName = u.FullName.Trim(), Email = u.Email.Trim(), PhoneNumber = phone, Gender = u.Gender,
						Birthday = u.Birthday?.Date, Location = u.Location, Password = l.LoginType == 0 ? Store.Hash(l.AuthToken) : null,
						Facebook = l.LoginType == 1, Token = Store.NewToken(16),
					};
					s.Members.Add(m);
					s.Log($"Member {m.Email} created");
					return J(new { Result = new { LoyaltyUserGuid = m.Guid, LoyaltyUserToken = m.Token, IsTokenTemporary = false }, Message = (string)null, ContainErrors = false });
				}
			});
			app.MapPost("/loyaltyApp/LoyaltyUser/Update", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					var session = Auth(c, s, b?.Guid, out var fail);
					if (fail != null || b == null) return fail ?? Fail("Invalid request");
					if (string.IsNullOrWhiteSpace(b.FullName)) return Fail("Your name is required");
					var m = s.ByGuid(session.User);
					(m.FullName, m.Gender, m.Birthday) = (b.FullName.Trim(), b.Gender, b.Birthday?.Date);
					return Ok;
				}
			});
			app.MapPost("/loyaltyApp/LoyaltyUser/UpdatePersonalData", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					var session = Auth(c, s, b?.Guid, out var fail);
					if (fail != null || b == null) return fail ?? Fail("Invalid request");
					var m = s.ByGuid(session.User);
					var phone = Store.NormPhone(b.PhoneNumber);
					if (b.IsEmailChanged && !Store.IsEmail(b.Email?.Trim())) return Fail("A valid e-mail address is required");
					if (b.IsEmailChanged && s.ByEmail(b.Email) is Member o && o != m) return Fail("This e-mail address is already in use");
					if (b.IsPhoneNumberChanged && !Store.IsPhone(phone)) return Fail("Invalid phone number");
					if (b.IsPhoneNumberChanged && s.Members.Any(x => x != m && Store.NormPhone(x.PhoneNumber) == phone)) return Fail("This phone number is already in use");
					if (b.IsPasswordChanged && string.IsNullOrEmpty(b.Password)) return Fail("A password is required");
					if (b.IsEmailChanged) m.Email = b.Email.Trim();
					if (b.IsPhoneNumberChanged) m.PhoneNumber = phone;
					if (b.IsPasswordChanged) (m.Password, m.TempPassword) = (Store.Hash(b.Password), null);
					return Ok;
				}
			});
			app.MapPost("/loyaltyApp/LoyaltyUser/ResetPassword", IResult (HttpContext c) =>
			{
				lock (s)
				{
					if (QGuid(c, "loyaltyAppSetupGuid") != s.SetupGuid || !QSolution(c, s)) return Fail("Unknown app setup");
					var to = Q(c, "emailOrPhone");
					var m = s.ByEmailOrPhone(to);
					if (m == null) return Fail("No member with this e-mail or phone number");
					var password = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZabcdefghjkmnpqrstuvwxyz23456789", 8);
					(m.TempPassword, m.TempExpires) = (Store.Hash(password), DateTime.UtcNow.AddHours(24));
					if (to.Contains('@')) s.Send("E-mail", m.Email, "temporary password " + password, password);
					else s.Send("SMS", m.PhoneNumber, "temporary password " + password, password);
					return Ok;
				}
			});
			app.MapPost("/loyaltyApp/LoyaltyUser/SendSmsCode", IResult (HttpContext c) =>
			{
				lock (s)
				{
					if (QGuid(c, "loyaltyAppSetupGuid") != s.SetupGuid || !QSolution(c, s) || !(bool)s.Setup["IsSendSMS"]) return Fail("SMS is not available");
					var phone = Store.NormPhone(Q(c, "phoneNumber"));
					if (!Store.IsPhone(phone)) return Fail("Invalid phone number");
					var code = RandomNumberGenerator.GetInt32(1000, 10000).ToString();
					s.Send("SMS", phone, "verification code " + code, code);
					return J(new { Success = true, Message = (string)null, Code = code });
				}
			});
			app.MapPost("/loyaltyApp/LoyaltyUser/PhoneNumberValid", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var phone = Store.NormPhone(Q(c, "phoneNumber"));
					return !QSolution(c, s) || !Store.IsPhone(phone) ? Fail("Invalid phone number")
						: s.Members.Any(x => Store.NormPhone(x.PhoneNumber) == phone) ? Fail("This phone number is already in use") : Ok;
				}
			});
			#endregion

			#region Offers, punch cards, ExorLive
			app.MapGet("/loyaltyApp/Commercial/Get", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var m = QMember(c, s, "LoyaltyUserGuid", out var fail);
					return fail ?? J(s.Offers.Where(o => DateTime.Today.AddDays(o.FromDays) <= DateTime.Now && DateTime.Now < DateTime.Today.AddDays(o.ToDays + 1))
						.Select(o => new
						{
							o.Name, o.ImageUrl, o.Description, o.Amount, o.SubAmount, o.CommercialGuid, o.CommercialType,
							CouponCode = s.Code(m.Guid.Value, o.CommercialGuid, "CM"),
							CouponCodeUsedDates = m.Used.GetValueOrDefault(o.CommercialGuid, new()).Select(d => d.ToString("dd.MM.yyyy HH:mm")),
						}));
				}
			});
			app.MapGet("/loyaltyApp/PunchCard/Get", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var m = QMember(c, s, "loyaltyUserGuid", out var fail);
					return fail ?? J(s.PunchCards.Select(p => new
					{
						p.PunchCardGuid, p.Name, p.Description, p.NumberOfStamps, StampCurrentValue = m.Stamps.GetValueOrDefault(p.PunchCardGuid),
						p.StampIcon, p.CardMode, CouponCode = s.Code(m.Guid.Value, p.PunchCardGuid, "PC"),
					}));
				}
			});
			app.MapGet("/loyaltyApp/ExorLive/Get", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var m = QMember(c, s, "LoyaltyUserGuid", out var fail);
					if (fail != null) return fail;
					if (s.Setup["ExorLiveModel"]?["IsEnabled"]?.GetValue<bool>() != true) return Fail("ExorLive is not enabled");
					if (m.ExorExpires < DateTime.UtcNow) (m.ExorToken, m.ExorExpires) = (Store.NewToken(20), DateTime.UtcNow.AddMinutes(30));
					return J(new { Success = true, Message = (string)null, Result = new { AccessToken = m.ExorToken } });
				}
			});
			#endregion

			#region Reservations, check-in, payment, players
			app.MapGet("/local/{dept:guid}/v1/loyaltyreservations/{user:guid}", IResult (HttpContext c, Guid dept, Guid user) =>
			{
				lock (s)
				{
					Auth(c, s, user, out var fail);
					var d = s.Departments.FirstOrDefault(x => x.Guid == dept);
					var m = s.ByGuid(user);
					if (fail != null || d == null || m == null) return fail ?? Results.NotFound();
					return J(new
					{
						s.PlayerCountPerLane,
						Reservations = m.Reservations.Where(r => r.DepartmentId == d.Id && r.Start >= DateTime.Today).OrderBy(r => r.Start).Select(r => new
						{
							r.Id, Date = r.Start.Date, r.PeopleNumber, r.TotalAmount, r.BillClosed, r.IsCheckedIn, r.QRCode, DepartmentGuid = d.Guid,
							SubReservations = r.SubReservations.OrderBy(x => x.StartTime).Select(x => new
							{
								x.Id, x.IconUrl, x.Type, x.Name, x.StartTime, x.EndTime, PlayersCount = x.BowlingLanes?.Sum(l => l.PlayersCount) ?? r.PeopleNumber,
								BowlingLanes = x.BowlingLanes?.Select(l => new { l.Id, l.Name, l.PlayersCount }),
							}),
						}),
					});
				}
			});
			app.MapPost("/local/{dept:guid}/v1/loyaltyreservations/{id:int}/checkin", IResult (HttpContext c, Guid dept, int id) =>
			{
				lock (s)
				{
					var r = Res(c, s, dept, id, out var fail);
					if (fail != null) return fail;
					if (!r.IsCheckedIn)
					{
						// Check-in after payment, on the day, from 15 minutes before the first start until the end.
						if (r.TotalAmount > 0 && !r.BillClosed) return J(new { Error = "Not paid" }, 409);
						if (DateTime.Now < r.Start.AddMinutes(-15) || DateTime.Now > r.End) return J(new { Error = "Outside the check-in time" }, 409);
						r.IsCheckedIn = true;
						s.Log($"Reservation {id} checked in");
					}
					return J(new { });
				}
			});
			app.MapGet("/local/{dept:guid}/v1/loyaltyreservations/{id:int}/summary", IResult (HttpContext c, Guid dept, int id) =>
			{
				lock (s)
				{
					var r = Res(c, s, dept, id, out var fail);
					return fail ?? J(new { TotalPrice = r.TotalAmount, LoyaltyReservationPayments = r.Lines });
				}
			});
			app.MapGet("/local/{dept:guid}/v1/loyaltyreservations/{id:int}/paymenturl/{culture?}", IResult (HttpContext c, Guid dept, int id, string culture) =>
			{
				lock (s)
				{
					var r = Res(c, s, dept, id, out var fail);
					if (fail != null) return fail;
					if (r.BillClosed) return J(new { Url = (string)null, Error = "Already paid" });
					var p = new Payment { Key = Store.NewToken(16), ReservationId = id, Amount = r.TotalAmount, Culture = culture ?? "" };
					s.Payments.Add(p);
					return J(new { Url = $"{{base}}pay/{p.Key}?lang={Uri.EscapeDataString(p.Culture)}", Error = (string)null });
				}
			});
			app.MapPost("/local/{dept:guid}/v1/loyaltyreservations/{id:int}/payment/{key}/{checkin}", IResult (HttpContext c, Guid dept, int id, string key, string checkin) =>
			{
				lock (s)
				{
					var r = Res(c, s, dept, id, out var fail);
					if (fail != null) return fail;
					var p = s.Payments.FirstOrDefault(x => x.Key == key && x.ReservationId == id);
					if (p == null) return J(new { Result = false, Error = "Unknown payment key" }, 400);
					// Billing stand-in: every payment is answered unpaid; only a test's own call (ApiServer.MarkPaid) marks one paid.
					if (p.Status == "Paid")
					{
						if (checkin == "True" && !r.IsCheckedIn)
						{
							r.IsCheckedIn = true;
							s.Log($"Reservation {id} paid and checked in");
						}
						return J(new { Result = true, Error = (string)null });
					}
					s.Log($"Payment {key} for reservation {id} (check-in {checkin}) answered unpaid");
					return J(new { Result = false, Error = "The payment was not completed" }, 402);
				}
			});
			app.MapGet("/local/{dept:guid}/v1/reservations/{id:int}/{laneId:int}/players", IResult (HttpContext c, Guid dept, int id, int laneId) =>
			{
				lock (s)
				{
					var lane = FindLane(Res(c, s, dept, id, out var fail), laneId);
					return fail ?? (lane == null ? Results.NotFound() : J(new { Players = lane.Players.OrderBy(p => p.SortOrder) }));
				}
			});
			app.MapPost("/local/{dept:guid}/v1/reservations/{id:int}/{laneId:int}/players", async Task<IResult> (HttpContext c, Guid dept, int id, int laneId) =>
			{
				var b = await Body<Req>(c);
				lock (s)
				{
					var lane = FindLane(Res(c, s, dept, id, out var fail), laneId);
					if (fail != null || lane == null) return fail ?? Results.NotFound();
					var players = (b?.Players ?? new()).Where(p => !string.IsNullOrWhiteSpace(p.Name)).ToList();
					if (players.Count > (s.PlayerCountPerLane > 0 ? s.PlayerCountPerLane : 8)) return J(new { Error = "Too many players" }, 400);
					for (int i = 0; i < players.Count; i++) (players[i].Id, players[i].LaneId, players[i].SortOrder) = (s.NextPlayerId++, laneId, i + 1);
					(lane.Players, lane.PlayersCount) = (players, players.Count);
					return J(new { });
				}
			});
			#endregion

			#region Web pages: payment, online booking, dynamic pages, images
			app.MapGet("/pay/{key}", IResult (string key) =>
			{
				lock (s)
				{
					var p = s.Payments.FirstOrDefault(x => x.Key == key);
					if (p == null) return Results.NotFound();
					return Html("Payment", $"<p>Reservation {p.ReservationId}: {p.Amount.ToString("0.00", CultureInfo.InvariantCulture)}</p>"
						+ $"<p><a href=\"{PaymentHost}/accept?welreropaymentkey={p.Key}\">Pay</a></p><p><a href=\"{PaymentHost}/reject\">Cancel</a></p>");
				}
			});
			app.MapGet("/booking/done", () => Html("Booking saved", "<p>Your booking is saved.</p>"));
			app.MapGet("/booking/{dept:guid}/{user:guid}", IResult (Guid dept, Guid user) =>
			{
				lock (s)
				{
					var d = s.Departments.FirstOrDefault(x => x.Guid == dept);
					if (d == null || s.ByGuid(user) == null) return Results.NotFound();
					return Html("Book at " + d.Name, $"<form method=\"post\"><p>Date <input name=\"date\" value=\"{DateTime.Today.AddDays(1):yyyy-MM-dd}\"></p>"
						+ "<p>Time <input name=\"time\" value=\"18:00\"></p><p>Lanes <input name=\"lanes\" value=\"1\"></p><p>People <input name=\"people\" value=\"4\"></p>"
						+ "<p><button>Book</button></p></form>");
				}
			});
			app.MapPost("/booking/{dept:guid}/{user:guid}", async Task<IResult> (HttpContext c, Guid dept, Guid user) =>
			{
				var f = await c.Request.ReadFormAsync();
				lock (s)
				{
					var d = s.Departments.FirstOrDefault(x => x.Guid == dept);
					var m = s.ByGuid(user);
					if (d == null || m == null) return Results.NotFound();
					if (!DateTime.TryParse($"{f["date"]} {f["time"]}", CultureInfo.InvariantCulture, out var start) || start < DateTime.Now
						|| !int.TryParse(f["lanes"], out var lanes) || lanes is < 1 or > 4 || !int.TryParse(f["people"], out var people) || people < 1 || people > lanes * s.PlayerCountPerLane)
						return Results.BadRequest("Check the date, time, lanes and people.");
					var id = s.Members.SelectMany(x => x.Reservations).Select(r => r.Id).DefaultIfEmpty(100).Max() + 1;
					m.Reservations.Add(new Reservation
					{
						Id = id, DepartmentId = d.Id, PeopleNumber = people, QRCode = $"R{id}-{Store.NewToken(2).ToUpperInvariant()}",
						Lines = { new Line { Name = "Bowling 1 h", Price = s.LaneHourPrice, Quantity = lanes } },
						SubReservations = { new SubReservation { Id = 6000 + id, IconUrl = "{base}img/bowling.png", Name = "Bowling", StartTime = start, EndTime = start.AddHours(1),
							BowlingLanes = Enumerable.Range(1, lanes).Select(i => new Lane { Id = i, Name = "Lane " + i, PlayersCount = people / lanes + (i <= people % lanes ? 1 : 0) }).ToList() } },
					});
					s.Log($"Reservation {id} booked for {m.Email} at {d.Name} {start:yyyy-MM-dd HH:mm}");
					return Results.Redirect(Base(c) + "booking/done");
				}
			});
			app.MapGet("/pages/{**path}", (HttpContext c, string path) => Html(path,
				$"<p>Member: {WebUtility.HtmlEncode(Q(c, "loyaltyUserGuid") ?? "anonymous")}</p><p>Department: {WebUtility.HtmlEncode(Q(c, "departmentGuid") ?? "-")}</p>"));
			app.MapGet("/img/{name}", () => Results.File(Png, "image/png"));
			#endregion

			#region Facebook sign-in dialog and Graph profile
			// Unlike Facebook's dialog, this stub asks for no login; it lists the seeded profiles
			// as links instead. It also accepts any redirect_uri once client_id matches, where
			// Facebook only redirects to the URIs registered for the app.
			app.MapGet("/v6.0/dialog/oauth", IResult (HttpContext c) =>
			{
				lock (s)
				{
					var redirect = Q(c, "redirect_uri");
					if (redirect == null || Q(c, "client_id") != (string)s.Setup["FacebookModel"]?["ApplicationId"]) return Results.BadRequest("Invalid app ID or redirect_uri");
					if (Q(c, "cancel") != null) return Results.Redirect(redirect + "?error=access_denied&error_reason=user_denied&error_description=Permissions+error");
					if (Q(c, "profile") is string id)
						return FacebookToken(s, id) is string token ? Results.Redirect(redirect + "#access_token=" + token + "&expires_in=5183999") : Results.NotFound();
					var self = WebUtility.HtmlEncode(c.Request.Path + c.Request.QueryString);
					return Html("Log in with Facebook", string.Concat(s.FacebookProfiles.Select(p => $"<p><a href=\"{self}&amp;profile={p["id"]}\">Continue as {WebUtility.HtmlEncode((string)p["name"])}</a></p>"))
						+ $"<p><a href=\"{self}&amp;cancel=1\">Cancel</a></p>");
				}
			});
			app.MapGet("/v6.0/me", IResult (HttpContext c) =>
			{
				lock (s)
				{
					if (!s.FacebookTokens.TryGetValue(Q(c, "access_token") ?? "", out var id))
						return J(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, 400);
					var profile = s.FacebookProfiles.First(p => (string)p["id"] == id);
					var answer = new JsonObject();
					foreach (var field in (Q(c, "fields") ?? "name").Split(',').Append("id"))
						if (profile[field] != null) answer[field] = profile[field].DeepClone();
					return J(answer);
				}
			});
			#endregion

			// The error-report service: keeps each report and answers a RegistrationResult.
			app.MapPost("/error", async Task<IResult> (HttpContext c) =>
			{
				var b = await Body<JsonObject>(c);
				lock (s)
				{
					var type = b?["Exception"]?["TypeName"]?.ToString();
					if (string.IsNullOrWhiteSpace(type)) return J(new { TransportSuccessfull = false, TransportErrorDetails = "Exception.TypeName is required" }, 400);
					var message = b["Exception"]["Message"]?.ToString();
					var key = type + "-" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(type + message)))[..8];
					s.ErrorReports.Add(b);
					s.Log($"Error report #{s.ErrorReports.Count} {key} from {b["ApplicationName"]}: {type}: {message}");
					return J(new { OccurenceID = s.ErrorReports.Count, ErrorKey = key, FixedVersionTxt = (string)null, TransportSuccessfull = true, TransportErrorDetails = (string)null });
				}
			});
		}
	}
}
