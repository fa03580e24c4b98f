using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MelreVio.App.Content.ViewModels;
using Xamarin.Forms;

namespace LoyaltyApp.Content.Booking
{
    /// <summary>
    /// A bowling lane of one activity, with the number of players named for it.
    /// </summary>
    public class BowlingLaneModel : PropertyChangedBase
    {
        private int _PlayersCount;

        #region Public properties

        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Id of the activity the lane belongs to.
        /// </summary>
        public int SubReservationId { get; set; }

        /// <summary>
        /// True once the activity has ended; its players can no longer be changed.
        /// </summary>
        public bool IsExpired { get; set; }

        public int PlayersCount
        {
            get => _PlayersCount;
            set => SetField(ref _PlayersCount, value);
        }

        /// <summary>
        /// Set by the booking page's view model to open the players of this lane.
        /// </summary>
        public Func<BowlingLaneModel, Task> FuncShowBowlingPopup { get; set; }

        #endregion

        #region Commands

        public ICommand ShowBowlingPopupCommand => new Command(() => FuncShowBowlingPopup?.Invoke(this));

        #endregion
    }
}
