/*
 * Drives the payment web view for one reservation. Initialize fetches the payment URL from the
 * reservations service. NavigatingAsync watches URLs under a fixed base: a reject path goes back
 * one page, and an accept path reads the payment id from the query string. It then records the
 * payment, asking for check-in when the app's flow needs it, and opens the bookings page.
 */
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.IOC;
using MelreVio.App.Core.Helpers;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Helpers;
using LoyaltyApp.Infrastructure.Services.Booking;
using LoyaltyApp.Localization;
using System.Threading.Tasks;
using TinyIoC;
using Xamarin.Forms;
using ISessionData = LoyaltyApp.Infrastructure.Session.ISessionData;

namespace LoyaltyApp.Content.Booking
{
    public class PaymentPageViewModel : ContentPageViewModelBase
    {
        private const string ExpectedUrl = "https://loyaltyappapi.example";
        /// <summary>
        /// Name of the query parameter that carries the payment id on the accept URL.
        /// </summary>
        private const string PAYMENT_KEY = "welreropaymentkey";
        private ISessionData _SessionData;

        private ReservationModel _Reservation;
        private string _WebLink;

        public PaymentPageViewModel(ReservationModel reservation)
        {
            _SessionData = TinyIoCContainer.Current.Resolve<ISessionData>();
            _Reservation = reservation;
        }

        public async Task Initialize()
        {
            WorkStart(ResourceStrings.LoadingPage_Loading);
            var result = await TinyIoCContainer.Current.Resolve<IReservationsService>()
                .GetReservationPaymentURL(_Reservation.Id);
            // A null result, null content or empty URL all show the same error and leave WebLink
            // unchanged.
            if (result?.Content != null)
            {
                if (!string.IsNullOrEmpty(result.Content.Url))
                {
                    WebLink = result.Content.Url;
                }
                else
                {
                    ShowErrorToast(ResourceStrings.PaymentPage_GetFailed);
                }
            }
            else
            {
                ShowErrorToast(ResourceStrings.PaymentPage_GetFailed);
            }

            WorkEnded();
        }

        public string WebLink
        {
            get => _WebLink;
            set => SetField(ref _WebLink, value);
        }

        public async Task NavigatingAsync(string url)
        {
            // These are prefix matches, so anything after the path, such as a query string, still
            // matches. The two checks are independent, and a URL matching neither is ignored.
            if (url.StartsWith($"{ExpectedUrl}/reject"))
            {
                await AppNavigation.Back(Application.Current.MainPage.Navigation, 1);
            }

            if (url.StartsWith($"{ExpectedUrl}/accept"))
            {
                var uri = new System.Uri(url);
                var parameters = HttpUtility.ParseQueryString(uri.Query);
                // An accept URL without the payment parameter does nothing: no service call and no
                // navigation.
                if (parameters.ContainsKey(PAYMENT_KEY))
                {
                    var paymentId = parameters[PAYMENT_KEY];
                    // Check-in is requested only when the flow is CheckinAfterPayment and the
                    // reservation is not already checked in.
                    var requireCheckin = _SessionData.AppData.LoyaltyCheckinFlow ==
                        Infrastructure.Session.LoyaltyCheckinFlow.CheckinAfterPayment && !_Reservation.IsCheckedIn;
                    WorkStart(ResourceStrings.LoadingPage_Loading);
                    var result = await TinyIoCContainer.Current.Resolve<IReservationsService>()
                        .ReservationPayment(_Reservation.Id, paymentId, requireCheckin);
                    if (result.Response?.IsSuccessStatusCode ?? false)
                    {
                        // The local reservation is marked checked in only when check-in was
                        // requested and the call succeeded.
                        if (requireCheckin)
                        {
                            //Payment Successful
                            //Checkin Successful
                            _Reservation.IsCheckedIn = true;
                        }
                    }
                    else
                    {
                        ShowErrorToast(ResourceStrings.BookingPage_Check_In_Failed);
                    }

                    WorkEnded();

                    // Reached after both success and failure, so the user always lands on the
                    // bookings page once a payment id was found.
                    await (Application.Current.MainPage as MainPage)?.GoToPage(typeof(BookingsPage));
                }
            }
        }
    }
}
