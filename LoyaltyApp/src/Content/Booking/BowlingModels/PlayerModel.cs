using LoyaltyApp.Infrastructure.Services.Booking;
using MelreVio.App.Content.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking.BowlingModels
{
    public class PlayerModel : ContentPageViewModelBase
    {
        #region Private fields

        private string _Name;
        private string _Hint;
        private bool _IsBumpersOn;

        #endregion

        #region Public properties

        public string Name
        {
            get
            {
                return _Name;
            }

            set
            {
                // NameChanged fires only when SetField reports a real change, so assigning the
                // same name again raises nothing.
                SetField(ref _Name, value).OnChange(() =>
                {
                    NameChanged?.Invoke();
                });
            }
        }

        public Action NameChanged { get; set; }

        public string Hint
        {
            get
            {
                return _Hint;
            }

            set
            {
                SetField(ref _Hint, value);
            }
        }
        public bool IsBumpersOn
        {
            get
            {
                return _IsBumpersOn;
            }

            set
            {
                // BumpersChanged fires only on an actual toggle, not on re-assigning the same
                // value.
                SetField(ref _IsBumpersOn, value).OnChange(() =>
                {
                    BumpersChanged?.Invoke();
                });
            }
        }

        public Action BumpersChanged { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command, so bindings never share one instance.
        /// </summary>
        public ICommand ClearCommand
        {
            get
            {
                return new Command(OnClearCommand);
            }
        }

        private void OnClearCommand()
        {
            // Clearing sets an empty string rather than null, which also raises NameChanged when
            // the name was not already empty.
            Name = string.Empty;
        }

        #endregion
    }

    /// <summary>
    /// Holds the lane, start time and per-lane player count used to set up players for one
    /// reservation.
    /// </summary>
    public class PlayerConfigModel
    {
        #region Public properties

        public int ReservationId { get; set; }

        public DateTime StartTime { get; set; }

        public int PlayerCountPerLane { get; set; }

        public BowlingLaneModel Lane { get; set; }

        public List<Player> Players { get; set; }

        #endregion
    }
}
