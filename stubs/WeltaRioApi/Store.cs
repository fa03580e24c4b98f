// Stands in for the data store of the venue's loyalty API (WeltaRio): members and their logins, token sessions,
// devices, content, punch cards, reservations and the outbox of SMS and e-mail. Seeded from seed.json, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace WeltaRioApi
{
	public class Member
	{
		public Guid? Guid { get; set; }
		public string FullName { get; set; }
		public string Email { get; set; }
		public string PhoneNumber { get; set; }
		public int Gender { get; set; }
		public DateTime? Birthday { get; set; }
		public string Location { get; set; }
		/// <summary>Plain in the seed; a salted hash once loaded. Null: no password login.</summary>
		public string Password { get; set; }
		public bool Facebook { get; set; }
		/// <summary>The login-setup token (LoyaltyUserToken) that SignIn accepts.</summary>
		public string Token { get; set; }
		public string TempPassword { get; set; }
		public DateTime TempExpires { get; set; }
		public Dictionary<Guid, int> Stamps { get; set; } = new();
		public Dictionary<Guid, List<DateTime>> Used { get; set; } = new();
		public List<Reservation> Reservations { get; set; } = new();
		public string ExorToken { get; set; }
		public DateTime ExorExpires { get; set; }
	}

	public class Department
	{
		public int Id { get; set; }
		public Guid Guid { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public string City { get; set; }
		public string Address { get; set; }
		public string PhoneNumber { get; set; }
		public string CompanyNumber { get; set; }
		public string Email { get; set; }
		public string CenterUrl { get; set; }
		public string ImageUrl { get; set; }
		public string CultureName { get; set; }
		/// <summary>Weekly hours, Sunday first: "10:00-14:00,16:00-01:00", empty when closed.</summary>
		public string[] Week { get; set; }
		public JsonArray SiteUrlConfigurations { get; set; }

		/// <summary>The next seven open days, one entry per date.</summary>
		public List<object> OpeningHours => Enumerable.Range(0, 7).Select(i => DateTime.Today.AddDays(i))
			.Where(d => !string.IsNullOrEmpty(Week?[(int)d.DayOfWeek]))
			.Select(d => (object)new { Date = d, Hours = Week[(int)d.DayOfWeek].Split(',').Select(h => h.Split('-'))
				.Select(h => new { From = TimeSpan.Parse(h[0]), To = TimeSpan.Parse(h[1]) }).ToList() }).ToList();
	}

	public class Event
	{
		public Guid Guid { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public List<string> ImageUrls { get; set; }
		public string Information { get; set; }
		public string FacebookLink { get; set; }
		public int? DepartmentId { get; set; }
		public int InDays { get; set; }
		public int HoursAgo { get; set; }
		public DateTime ExpirationDate { get; set; }
		public DateTime CreatedDate { get; set; }
	}

	public class Offer
	{
		public Guid CommercialGuid { get; set; }
		public string Name { get; set; }
		public string ImageUrl { get; set; }
		public string Description { get; set; }
		public string Amount { get; set; }
		public string SubAmount { get; set; }
		public int CommercialType { get; set; }
		public int FromDays { get; set; }
		public int ToDays { get; set; }
	}

	public class PunchCard
	{
		public Guid PunchCardGuid { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int NumberOfStamps { get; set; }
		public int? StampIcon { get; set; }
		public int CardMode { get; set; }
	}

	public class Reservation
	{
		public int Id { get; set; }
		public int DepartmentId { get; set; }
		public int PeopleNumber { get; set; }
		public string QRCode { get; set; }
		/// <summary>Set only by a test's own call (ApiServer.MarkPaid): payment here is a billing stand-in.</summary>
		public bool BillClosed { get; set; }
		public bool IsCheckedIn { get; set; }
		public List<Line> Lines { get; set; } = new();
		public List<SubReservation> SubReservations { get; set; } = new();
		public decimal TotalAmount => Lines.Sum(l => l.Price * l.Quantity);
		public DateTime Start => SubReservations.Min(s => s.StartTime);
		public DateTime End => SubReservations.Max(s => s.EndTime);
	}

	public class Line
	{
		public string Name { get; set; }
		public decimal Price { get; set; }
		public decimal Quantity { get; set; }
	}

	public class SubReservation
	{
		public int Id { get; set; }
		public string IconUrl { get; set; }
		public int Type { get; set; }
		public string Name { get; set; }
		public int StartInMinutes { get; set; }
		public int Minutes { get; set; }
		public DateTime StartTime { get; set; }
		public DateTime EndTime { get; set; }
		public List<Lane> BowlingLanes { get; set; }
	}

	public class Lane
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int PlayersCount { get; set; }
		public List<Player> Players { get; set; } = new();
	}

	public class Player
	{
		public int Id { get; set; }
		public int LaneId { get; set; }
		public string Name { get; set; }
		public string Email { get; set; }
		public bool Bumpers { get; set; }
		public int SortOrder { get; set; }
	}

	public class Session
	{
		public string Access, Refresh;
		public DateTime AccessExpires, RefreshExpires;
		public Guid User;
		public int LoginType;
		/// <summary>The locale header the member signed in with.</summary>
		public string Locale;
	}

	public class Device
	{
		public Guid DeviceGuid;
		public Guid? User;
		public int PushProviderType;
		public string Locale, Platform;
		public DateTime Updated;
	}

	public class Payment
	{
		public string Key, Culture;
		public int ReservationId;
		public decimal Amount;
		public string Status = "Pending";
	}

	/// <summary>An SMS or e-mail the server would have sent: Kind "SMS" or "E-mail", To, the code or password in Secret.</summary>
	public record OutboxMessage(string Kind, string To, string Secret, DateTime Time);

	public class Store
	{
		public JsonObject Setup { get; set; }
		public int PlayerCountPerLane { get; set; }
		public decimal LaneHourPrice { get; set; }
		public List<Department> Departments { get; set; }
		public JsonArray CountryCodes { get; set; }
		public List<Event> Events { get; set; }
		public List<Event> News { get; set; }
		public List<Offer> Offers { get; set; }
		public List<PunchCard> PunchCards { get; set; }
		public List<Member> Members { get; set; }
		public List<JsonObject> FacebookProfiles { get; set; }

		public readonly List<Session> Sessions = new();
		public readonly List<Device> Devices = new();
		public readonly List<Payment> Payments = new();
		public readonly List<OutboxMessage> Outbox = new();
		public readonly Dictionary<string, string> Codes = new();
		public readonly Dictionary<string, string> FacebookTokens = new();
		public readonly List<JsonNode> ErrorReports = new();
		public Action<string> Log = Console.WriteLine;
		public static readonly TimeSpan AccessTtl = TimeSpan.FromHours(1);

		public int SolutionId => (int)Setup["SolutionId"];
		public Guid SetupGuid => Guid.Parse((string)Setup["Guid"]);

		/// <summary>Turns relative seed times into dates and hashes the seed passwords.</summary>
		public void Init()
		{
			var start = DateTime.Now.AddMinutes(5 - DateTime.Now.Minute % 5);
			start = start.Date.AddHours(start.Hour).AddMinutes(start.Minute);
			foreach (var e in Events) e.ExpirationDate = DateTime.Today.AddDays(e.InDays).AddHours(23);
			foreach (var n in News) n.CreatedDate = DateTime.Now.AddHours(-n.HoursAgo);
			foreach (var m in Members)
			{
				m.Password = m.Password == null ? null : Hash(m.Password);
				m.Token ??= NewToken(16);
				foreach (var s in m.Reservations.SelectMany(r => r.SubReservations))
				{
					s.StartTime = start.AddMinutes(s.StartInMinutes);
					s.EndTime = s.StartTime.AddMinutes(s.Minutes);
					foreach (var l in s.BowlingLanes ?? new())
						for (int i = 0; i < l.Players.Count; i++) { l.Players[i].Id = NextPlayerId++; l.Players[i].LaneId = l.Id; l.Players[i].SortOrder = i + 1; }
				}
			}
		}

		public int NextPlayerId = 1;

		public static string NewToken(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

		public static string Hash(string password)
		{
			var salt = RandomNumberGenerator.GetBytes(16);
			return Convert.ToHexString(salt) + ":" + Convert.ToHexString(Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32));
		}

		public static bool Verify(string hash, string password)
		{
			if (hash == null || string.IsNullOrEmpty(password)) return false;
			var parts = hash.Split(':');
			return CryptographicOperations.FixedTimeEquals(Convert.FromHexString(parts[1]),
				Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromHexString(parts[0]), 10000, HashAlgorithmName.SHA256, 32));
		}

		public static bool IsEmail(string s) => s != null && Regex.IsMatch(s, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		public static bool IsPhone(string s) => s != null && Regex.IsMatch(s, @"^\+\d{8,15}$");

		/// <summary>Drops spaces, dashes and brackets; a leading 00 becomes +.</summary>
		public static string NormPhone(string s)
		{
			if (string.IsNullOrWhiteSpace(s)) return null;
			s = Regex.Replace(s, @"[\s\-()]", "");
			return s.StartsWith("00") ? "+" + s[2..] : s;
		}

		public Member ByEmail(string email) => email == null ? null
			: Members.FirstOrDefault(m => string.Equals(m.Email?.Trim(), email.Trim(), StringComparison.OrdinalIgnoreCase));

		/// <summary>By full number, or by the number without its dial code when that matches one member only.</summary>
		public Member ByPhone(string phone)
		{
			var p = NormPhone(phone);
			if (p == null) return null;
			var m = Members.FirstOrDefault(x => NormPhone(x.PhoneNumber) == p);
			if (m == null && Regex.IsMatch(p, @"^\d{6,}$"))
			{
				var all = Members.Where(x => NormPhone(x.PhoneNumber)?.EndsWith(p) == true).ToList();
				if (all.Count == 1) m = all[0];
			}
			return m;
		}

		public Member ByEmailOrPhone(string v) => v == null ? null : v.Contains('@') ? ByEmail(v) : ByPhone(v);

		public Member ByGuid(Guid? g) => Members.FirstOrDefault(m => m.Guid == g);

		public Session NewSession(Member m, int loginType)
		{
			var s = new Session { Access = NewToken(24), Refresh = NewToken(32), AccessExpires = DateTime.UtcNow + AccessTtl,
				RefreshExpires = DateTime.UtcNow.AddDays(60), User = m.Guid.Value, LoginType = loginType };
			Sessions.Add(s);
			return s;
		}

		public void RegisterDevice(Guid device, Guid? user, int provider, string locale, string platform)
		{
			var d = Devices.FirstOrDefault(x => x.DeviceGuid == device);
			if (d == null) Devices.Add(d = new Device { DeviceGuid = device });
			(d.User, d.PushProviderType, d.Locale, d.Platform, d.Updated) = (user, provider, locale, platform, DateTime.UtcNow);
		}

		/// <summary>Writes the message to the log and keeps it in the outbox: nothing is really sent.</summary>
		public void Send(string kind, string to, string text, string secret)
		{
			Outbox.Add(new OutboxMessage(kind, to, secret, DateTime.Now));
			Log($"{kind} to {to}: {text}");
		}

		/// <summary>A per-member code (coupon or card), made once and kept.</summary>
		public string Code(Guid member, Guid item, string prefix)
		{
			var key = member + "|" + item;
			if (!Codes.TryGetValue(key, out var c))
				Codes[key] = c = prefix + RandomNumberGenerator.GetInt32(10000000, 99999999);
			return c;
		}

		public (Member, Reservation) FindReservation(int id)
		{
			foreach (var m in Members)
				foreach (var r in m.Reservations)
					if (r.Id == id) return (m, r);
			return (null, null);
		}
	}
}
