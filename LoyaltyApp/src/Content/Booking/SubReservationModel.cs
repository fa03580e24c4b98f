using System;
using System.Collections.Generic;
using System.Windows.Input;
using MelreVio.App.Content.ViewModels;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking
{
    /// <summary>
    /// One activity of a booking, or the check-in step that the booking page puts before them.
    /// </summary>
    public class SubReservationModel : PropertyChangedBase
    {
        private int _PlayersCount;
        private bool _IsDetailVisible;

        #region Public properties

        public int Id { get; set; }

        public SubReservationType SubReservationType { get; set; }

        public string Name { get; set; }

        public string IconUrl { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public bool ShowYouAreHere { get; set; }

        public int PlayersCount
        {
            get => _PlayersCount;
            set => SetField(ref _PlayersCount, value);
        }

        public List<BowlingLaneModel> BowlingLanes { get; set; }

        /// <summary>
        /// Whether the lanes are shown.
        /// </summary>
        public bool IsDetailVisible
        {
            get => _IsDetailVisible;
            set => SetField(ref _IsDetailVisible, value);
        }

        /// <summary>
        /// Set by the booking page to scroll its list to this item.
        /// </summary>
        public Action<SubReservationModel> FocusSubreservation { get; set; }

        #endregion

        #region Commands

        /// <summary>
        /// Shows or hides the lanes, then brings the item into view.
        /// </summary>
        public ICommand ChangeDetailVisibilityCommand => new Command(() =>
        {
            IsDetailVisible = !IsDetailVisible;
            FocusSubreservation?.Invoke(this);
        });

        #endregion
    }
}
