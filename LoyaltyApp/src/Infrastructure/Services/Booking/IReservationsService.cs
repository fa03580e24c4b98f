/*
 * Reservation calls: the user's list is delivered through a callback, while the summary, check-in,
 * payment URL and keyed payment with a check-in flag each return an exchange result for a
 * reservation id.
 */
using MelreVio.App.Core.Exchange;
using System;
using System.Threading.Tasks;

namespace LoyaltyApp.Infrastructure.Services.Booking
{
    public interface IReservationsService
    {
        Task GetReservations(Guid loyaltyUserGuid, Action<LoyaltyReservationsResponse> resultMethod);
        Task<ExchangeResult<LoyaltyReservationSummaryResponse>> GetSummary(int reservationId);
        Task<ExchangeResult> Checkin(int reservationId);
        Task<ExchangeResult<LoyaltyReservationPaymentURLResponse>> GetReservationPaymentURL(int reservationId);
        Task<ExchangeResult<LoyaltyReservationPaymentResponse>> ReservationPayment(int reservationId, string key, bool checkin);
    }
}
