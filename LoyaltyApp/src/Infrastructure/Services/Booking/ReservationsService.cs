/*
 * Lists a loyalty user's reservations, checks a reservation in, reads its price summary and
 * fetches or confirms its payment. Every request goes under "local/{department
 * guid}/v1/loyaltyreservations". GetReservations does not return its data; it passes the callback
 * to the cache service, which receives GetReservationsAsync as the call that loads fresh data. The
 * other methods go straight to the exchange service and return its result. The session's selected
 * department is read again on every call.
 */
using MelreVio.App.Core.Exchange;
using LoyaltyApp.Localization;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using TinyIoC;

namespace LoyaltyApp.Infrastructure.Services.Booking
{
    public class ReservationsService : IReservationsService
    {
        private readonly ICacheService _CacheService;
        protected Session.ISessionData _SessionData { get; set; }
        protected IExchangeService _ExchangeService { get; set; }

        /// <summary>
        /// Member access here throws NullReferenceException if the session has no Department or
        /// SelectedDepartment, so no request is built.
        /// </summary>
        private string GetBaseResource()
        {
            return $"local/{_SessionData.Department.SelectedDepartment.Guid}/v1/loyaltyreservations";
        }

        /// <summary>
        /// The IWeltaRioExchangeService instance is kept as IExchangeService, so it must be
        /// convertible to that interface.
        /// </summary>
        public ReservationsService(Session.ISessionData sessionData, IWeltaRioExchangeService exchangeService, ICacheService cacheService)
        {
            _SessionData = sessionData;
            _ExchangeService = exchangeService;
            _CacheService = cacheService;
        }

        /// <summary>
        /// The returned Task carries no value, and results arrive only through resultMethod.
        /// Whether that callback runs once or more depends on the cache service.
        /// </summary>
        public async Task GetReservations(Guid loyaltyUserGuid, Action<LoyaltyReservationsResponse> resultMethod)
        {
            // The key includes the user guid, so each user gets a separate cache entry, for
            // example "ReservationsService|GetReservations|{guid}".
            await _CacheService.GetCacheThenServiceValue(cacheKey: $"ReservationsService|GetReservations|{loyaltyUserGuid}",
                serviceMethodCall: async () => { return await GetReservationsAsync(loyaltyUserGuid); },
                postResultMethod: resultMethod);
        }

        /// <summary>
        /// This is public, so callers can skip the cache and get the raw exchange result, including
        /// its failure state.
        /// </summary>
        public async Task<ExchangeResult<LoyaltyReservationsResponse>> GetReservationsAsync(Guid loyaltyUserGuid)
        {
            return await _ExchangeService.Get<LoyaltyReservationsResponse>(GetBaseResource() + "/" + loyaltyUserGuid.ToString());
        }

        public async Task<ExchangeResult> Checkin(int reservationId)
        {
            // The POST sends no body, since the reservation id in the path is the only input.
            return await _ExchangeService.Post<ExchangeResult>(GetBaseResource() + $"/{reservationId}/checkin");
        }

        public async Task<ExchangeResult<LoyaltyReservationSummaryResponse>> GetSummary(int reservationId)
        {
            return await _ExchangeService.Get<LoyaltyReservationSummaryResponse>(GetBaseResource() + $"/{reservationId}/summary");
        }

        public async Task<ExchangeResult<LoyaltyReservationPaymentURLResponse>> GetReservationPaymentURL(int reservationId)
        {
            // The localization service is resolved from the global container at call time, not
            // injected, so the culture in effect at the moment of the call is used.
            // CultureInfo.Name gives a value such as "en-US", so reservation 7 requests
            // ".../7/paymenturl/en-US".
            string currentLanguage = TinyIoCContainer.Current.Resolve<ILocalizationService>().GetCurrentCultureInfo().Name;
            return await _ExchangeService.Get<LoyaltyReservationPaymentURLResponse>(GetBaseResource() + $"/{reservationId}/paymenturl/{currentLanguage}");
        }

        public async Task<ExchangeResult<LoyaltyReservationPaymentResponse>> ReservationPayment(int reservationId, string key, bool checkin)
        {
            // The key and the check-in flag go into the path, not a body. A bool formats as "True"
            // or "False", so reservation 7, key "abc" and checkin true give
            // ".../7/payment/abc/True".
            return await _ExchangeService.PostAsParams<LoyaltyReservationPaymentResponse>(GetBaseResource() + $"/{reservationId}/payment/{key}/{checkin}");
        }
    }

    public class LoyaltyReservationsResponse
    {
        public int PlayerCountPerLane { get; set; }
        public List<LoyaltyReservationModel> Reservations { get; set; }
    }

    public class LoyaltyReservationModel
    {
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public int PeopleNumber { get; set; }
        public decimal TotalAmount { get; set; }
        public bool BillClosed { get; set; }
        public bool IsCheckedIn { get; set; }
        public string QRCode { get; set; }
        /// <summary>
        /// This is nullable, so a reservation may come back without a department.
        /// </summary>
        public Guid? DepartmentGuid { get; set; }
        public List<LoyaltySubReservationModel> SubReservations { get; set; }
    }

    public class LoyaltyBowlingLaneModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int PlayersCount { get; set; }
    }

    public class LoyaltyReservationSummaryResponse
    {
        public decimal TotalPrice { get; set; }
        public List<LoyaltyReservationSummaryPaymentModel> LoyaltyReservationPayments { get; set; }
    }

    public class LoyaltyReservationSummaryPaymentModel
    {
        public string Name { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Quantity is decimal, not int, so fractional quantities survive deserialization.
        /// </summary>
        public decimal Quantity { get; set; }
    }

    public class LoyaltyReservationPaymentURLResponse
    {
        public string Url { get; set; }
        public string Error { get; set; }
    }

    public class LoyaltyReservationPaymentResponse
    {
        public bool Result { get; set; }
        public string Error { get; set; }
    }
}
