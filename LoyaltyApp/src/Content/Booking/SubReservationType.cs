/*
 * Two kinds of sub-reservation: a regular one or a check-in.
 */
namespace LoyaltyApp.Content.Booking
{
    public enum SubReservationType
    {
        Regular,
        Checkin
    }
}
