/*
 * Prepares one reservation for display and drives a single action button for checking in or
 * paying. The constructor changes the passed model in place: it marks one "you are here" entry,
 * puts a synthetic check-in entry first, and wires every bowling lane to open a player details
 * page. It then computes the player totals and the action state. The action command either calls
 * the check-in service or opens SummaryPage. Players saved on BowlingDetailsPage come back through
 * OnPlayersSaved, which updates the totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MelreVio.App.Content.ViewModels;
using LoyaltyApp.Content;
using LoyaltyApp.Content.Booking.BowlingModels;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Services.Booking;
using LoyaltyApp.Infrastructure.Session;
using TinyIoC;
using Xamarin.Forms;
using LoyaltyApp.IOC;
using LoyaltyApp.Localization;
using MelreVio.App.Core.Exchange;

namespace LoyaltyApp.Content.Booking
{
    public class BookingPageViewModel : ContentPageViewModelBase
    {
        ISessionData _SessionData;
        private ReservationModel _Reservation;
        private bool _IsAction;
        private string _ActionName;

        public BookingPageViewModel(ReservationModel model)
        {
            this._SessionData = TinyIoCContainer.Current.Resolve<ISessionData>();

            // The reservation counts as in progress only if it is checked in, has
            // sub-reservations, is dated today and its earliest start has passed. Any() stops Min
            // from throwing on an empty list.
            var isInProgress = model.IsCheckedIn &&
                model.SubReservations.Any() &&
                model.Date.Date == DateTime.Today  &&
                (model.SubReservations.Min(x => x.StartTime) <= DateTime.Now);

            if (isInProgress)
            {
                // If every sub-reservation has ended, the one ending last is marked. Otherwise the
                // latest one already started is marked. For example, with starts 18:00 and 19:00,
                // ends 19:00 and 20:00, and now 19:30, the 19:00 entry is marked.
                if (model.SubReservations.Max(x => x.EndTime) <= DateTime.Now)
                {
                    model.SubReservations.OrderByDescending(x => x.EndTime)
                                                        .First()
                                                        .ShowYouAreHere = true;
                }
                else
                {
                    model.SubReservations.Where(x => x.StartTime <= DateTime.Now)
                                         .OrderByDescending(x => x.StartTime)
                                         .First()
                                         .ShowYouAreHere = true;
                }
            }

            // This runs after the marking, so the Min here excludes the new entry. An earliest
            // start of 18:00 gives a check-in entry at 17:45. That entry is marked only for a
            // reservation dated today that is not yet in progress.
            if (model.SubReservations?.Any() == true)
            {

                model.SubReservations.Insert(0, new SubReservationModel
                {
                    StartTime = model.SubReservations.Min(x => x.StartTime)
                                                     .AddMinutes(-15),
                    SubReservationType = SubReservationType.Checkin,
                    ShowYouAreHere = !isInProgress
                                     && model.Date.Date == DateTime.Today
                });
            }

            Reservation = model;

            // Each lane tap is routed to OnShowBowlingPopup. The inserted check-in entry is
            // visited too, and the null check skips sub-reservations without lanes.
            Reservation?.SubReservations
                        .ForEach(x =>
                        {
                            x.BowlingLanes?
                                .ForEach(y =>
                                {
                                    y.FuncShowBowlingPopup = OnShowBowlingPopup;
                                });
                        });

            // Player totals are computed before Refresh sets the action label and visibility.
            RefreshPlayersCount();
            Refresh();
        }


        public ReservationModel Reservation
        {
            get { return _Reservation; }
            set { SetField(ref _Reservation, value); }
        }
      
        public bool IsAction
        {
            get { return _IsAction; }
            set { SetField(ref _IsAction, value); }
        }

        public string ActionName
        {
            get { return _ActionName; }
            set { SetField(ref _ActionName, value); }
        }

        /// <summary>
        /// True when the button is shown after check-in, which by Refresh means a total is still
        /// unpaid.
        /// </summary>
        public bool IsSettleTheBill
        {
            get
            {
                return IsAction && Reservation.IsCheckedIn;
            }
        }

        public ICommand ActionCommand
        {
            get
            {
                // Each read of the property creates a new Command.
                return new Command(async () => await OnActionCommand());
            }
        }

        /// <summary>
        /// The busy state brackets the whole method. When IsAction is false, nothing else happens.
        /// </summary>
        private async Task OnActionCommand()
        {
            WorkStart(ResourceStrings.BookingPage_CheckIn);

            if (IsAction)
            {
                if (Reservation.IsCheckedIn == false)
                {
                    // Check-in is called directly only if the app's flow allows it without payment
                    // or the reservation is already paid. Otherwise the user goes to SummaryPage.
                    if (_SessionData.AppData.LoyaltyCheckinFlow == LoyaltyCheckinFlow.CheckinWithoutPayment
                        || Reservation.IsPaid)
                    {
                        var result = await TinyIoCContainer.Current
                                                        .Resolve<IReservationsService>()
                                                        .Checkin(Reservation.Id);

                        // A null Response counts as failure. On success, Refresh switches the
                        // label away from check-in.
                        if (result.Response != null && result.Response.IsSuccessStatusCode)
                        {
                            Reservation.IsCheckedIn = true;
                            Refresh();
                        }
                        else
                        {
                            ShowErrorToast(ResourceStrings.BookingPage_Check_In_Failed);
                        }
                    }
                    else
                    {
                        AppNavigation.Navigate(Xamarin.Forms.Application.Current.MainPage.Navigation, new SummaryPage(Reservation));
                    }

                }
                else
                {
                    AppNavigation.Navigate(Xamarin.Forms.Application.Current.MainPage.Navigation, new SummaryPage(Reservation));
                }
            }


            WorkEnded();
        }

        private async Task OnShowBowlingPopup(BowlingLaneModel model)
        {
            // Expired lanes ignore taps.
            if (!model.IsExpired)
            {
                WorkStart(ResourceStrings.AddNamesPopupPage_LoadingPlayers);


			    // First throws if no sub-reservation has the lane's SubReservationId.
			    var subReservation = Reservation.SubReservations.First(x => x.Id == model.SubReservationId);
	
			    var playerModel = new PlayerConfigModel
			    {
				    ReservationId = Reservation.Id,
				    Lane = model,
				    StartTime = subReservation.StartTime,
				    PlayerCountPerLane = Reservation.PlayerCountPerLane == 0 ? 8 : Reservation.PlayerCountPerLane
			    };


                var playersResult = await TinyIoCContainer.Current
                                                           .Resolve<IPlayerService>()
                                                           .GetPlayerList(Reservation.Id, model.Id);

			    // Players is set only when the service returns at least one player; otherwise it
			    // keeps the model's default.
			    if (playersResult?.Content?.Players?.Any() == true)
			    {
				    playerModel.Players = playersResult.Content.Players;
			    }

			    // The details page is pushed only when the main page is a MainPage, whose Detail
			    // is cast to NavigationPage. OnPlayersSaved is passed along as the save callback.
			    if (Xamarin.Forms.Application.Current.MainPage is MainPage mainPage)
			    {
				    await ((NavigationPage)mainPage.Detail).PushAsync(new BowlingDetailsPage(playerModel, OnPlayersSaved));
			    }

                WorkEnded();

                playerModel = null;
            }
        }

        private void Refresh()
        {
            // The action is shown before check-in, or after check-in while a total exists and is
            // unpaid. For example, checked in, HasTotal and IsPaid gives false.
            IsAction = !Reservation.IsCheckedIn || (Reservation.HasTotal && !Reservation.IsPaid);

            ActionName = GetActionName();
        }

        void OnPlayersSaved(BowlingLaneModel lane, List<PlayerModel> playerModels)
        {
            // The lane's count becomes the number of saved players, and the sub-reservation sums
            // are then recomputed.
            lane.PlayersCount = playerModels.Count;

            RefreshPlayersCount();
        }

        void RefreshPlayersCount()
        {
            this.Reservation.SubReservations.ForEach(x => 
            {
                // Sub-reservations without lanes keep their existing PlayersCount.
                if(x.BowlingLanes?.Any() == true)
                {
                    x.PlayersCount = x.BowlingLanes.Sum(b => b.PlayersCount);
                }
            });
        }

        private string GetActionName()
        {
            string result;

            // Not checked in gives check-in. Checked in gives settle or settled depending on
            // IsPaid when there is a total, or checked-in when there is none. The result is
            // uppercased.
            if (Reservation.IsCheckedIn)
            {
                if (Reservation.HasTotal)
                {
                    if (Reservation.IsPaid)
                    {
                        result = ResourceStrings.BookingPage_SettledTheBill;
                    }
                    else
                    {
                        result = ResourceStrings.BookingPage_SettleTheBill;
                    }
                }
                else
                {
                    result = ResourceStrings.CheckedIn;
                }
            }
            else
            {
                result = ResourceStrings.BookingPage_CheckIn;
            }

            return result.ToUpper();
        }
    }
}
