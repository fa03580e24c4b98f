/*
 * Loads the signed-in member's bookings and turns each server reservation into the
 * ReservationModel tree that the page binds to. Initialize shows the busy state and asks the
 * reservations service for the current user's bookings; its callback then replaces Reservations
 * and the empty-list warning. The session data is resolved once in the constructor and gives both
 * the user's Guid and the department's currency format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LoyaltyApp.Infrastructure.Services.Booking;
using LoyaltyApp.Infrastructure.Session;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using MelreVio.App.Content.ViewModels;
using TinyIoC;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking
{
    /// <summary>
    /// The member's bookings, from the cache first and then from the server.
    /// </summary>
    public class BookingsPageViewModel : ContentPageViewModelBase
    {
        private readonly ISessionData _SessionData;
        private List<ReservationModel> _Reservations;
        private bool _IsWarningMessageVisible;

        public BookingsPageViewModel()
        {
            _SessionData = TinyIoCContainer.Current.Resolve<ISessionData>();
        }

        #region Public properties

        public List<ReservationModel> Reservations
        {
            get => _Reservations;
            set => SetField(ref _Reservations, value);
        }

        /// <summary>
        /// True when there are no bookings to list.
        /// </summary>
        public bool IsWarningMessageVisible
        {
            get => _IsWarningMessageVisible;
            set => SetField(ref _IsWarningMessageVisible, value);
        }

        /// <summary>
        /// A new command is made on each read. When the main page is the master-detail one, the
        /// creation page goes on the detail's stack.
        /// </summary>
        public ICommand CreateBookingCommand => new Command(() => AppNavigation.Navigate(Application.Current.MainPage.Navigation, new CreateBookingPage()));

        #endregion

        #region Public methods

        /// <summary>
        /// The callback can run twice: with the cached bookings, then with the server's when they
        /// differ. Each run builds the list anew.
        /// </summary>
        public async Task Initialize()
        {
            WorkStart(ResourceStrings.LoadingPage_Loading);

            // Guid.Value throws when the session's current user has no Guid, so this needs a
            // signed-in account.
            await TinyIoCContainer.Current.Resolve<IReservationsService>().GetReservations(_SessionData.Account.CurrentUser.Guid.Value, response =>
            {
                // A null response or list gives an empty list, so the warning shows instead. Every
                // booking of one response gets the same PlayerCountPerLane.
                Reservations = response?.Reservations?.Select(x => ToReservationModel(x, response.PlayerCountPerLane)).ToList() ?? new List<ReservationModel>();
                IsWarningMessageVisible = !Reservations.Any();
            });

            WorkEnded();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// IsPaid comes from a closed bill and HasTotal from a positive total, so a total of 0 is
        /// treated as none. Null sub-reservations become an empty list, but null lanes stay null.
        /// IsExpired compares EndTime with the clock at build time: an activity ending at 18:00
        /// that is loaded at 17:59 stays editable until the list is built again.
        /// </summary>
        private ReservationModel ToReservationModel(LoyaltyReservationModel reservation, int playerCountPerLane)
        {
            return new ReservationModel
            {
                Id = reservation.Id,
                Date = reservation.Date,
                IsCheckedIn = reservation.IsCheckedIn,
                IsPaid = reservation.BillClosed,
                HasTotal = reservation.TotalAmount > 0,
                TotalAmountCurrency = _SessionData.Department.ToCurrency(reservation.TotalAmount),
                PlayerCountPerLane = playerCountPerLane,
                QRCode = reservation.QRCode,
                SubReservations = (reservation.SubReservations ?? new List<LoyaltySubReservationModel>()).Select(x => new SubReservationModel
                {
                    Id = x.Id,
                    SubReservationType = SubReservationType.Regular,
                    Name = x.Name,
                    IconUrl = x.IconUrl,
                    StartTime = x.StartTime,
                    EndTime = x.EndTime,
                    PlayersCount = x.PlayersCount,
                    BowlingLanes = x.BowlingLanes?.Select(y => new BowlingLaneModel
                    {
                        Id = y.Id,
                        Name = y.Name,
                        PlayersCount = y.PlayersCount,
                        SubReservationId = x.Id,
                        IsExpired = x.EndTime <= DateTime.Now
                    }).ToList()
                }).ToList()
            };
        }

        #endregion
    }
}
