/*
 * Lets the user edit the player names and bumper flags for one bowling lane of a reservation, then
 * saves them. The constructor loads the rows from the player config. Each PlayerModel gets
 * callbacks back into this view model, so editing a row updates the count of named players and
 * marks the page as changed. On a successful save, the named rows are sent to the player service,
 * then passed to the caller's callback, and the page is popped from the detail navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LoyaltyApp.Content.Booking.BowlingModels;
using LoyaltyApp.Content.Main;
using LoyaltyApp.Infrastructure.Services.Booking;
using LoyaltyApp.Localization;
using TinyIoC;
using Xamarin.Forms;
using MelreVio.App.Content.ViewModels;

namespace LoyaltyApp.Content.Booking
{
    public class BowlingDetailsViewModel : ContentPageViewModelBase
    {
        /// <summary>
        /// Upper limit for adding rows through the add command. The constructor still loads every
        /// player in the config, so a config with more players than this just leaves adding
        /// disabled.
        /// </summary>
        private readonly int _PlayerCountPerLane;
        private readonly int _ReservationId;
        /// <summary>
        /// Receives the lane and the named players after a successful save. It may be null, in
        /// which case the save simply skips the call.
        /// </summary>
        private readonly Action<BowlingLaneModel, List<PlayerModel>> _SaveAction;
        private BowlingLaneModel _Lane;
        private DateTime _StartTime;
        private int _RegisteredPeopleCount;
        private ObservableCollection<PlayerModel> _Players;

        public BowlingDetailsViewModel(PlayerConfigModel playerConfig,
            Action<BowlingLaneModel, List<PlayerModel>> saveAction)
        {
            _PlayerCountPerLane = playerConfig.PlayerCountPerLane;
            _SaveAction = saveAction;

            _ReservationId = playerConfig.ReservationId;
            StartTime = playerConfig.StartTime;
            Lane = playerConfig.Lane;

            Players = new ObservableCollection<PlayerModel>();
            // A null or empty player list produces one blank row hinted as player 1. Otherwise
            // hints are numbered from one, so the row at index 0 shows player 1.
            if (playerConfig.Players?.Any() == true)
            {
                for (int i = 0; i < playerConfig.Players.Count; i++)
                {
                    Players.Add(new PlayerModel
                    {
                        Name = playerConfig.Players[i].Name,
                        IsBumpersOn = playerConfig.Players[i].Bumpers,
                        Hint = string.Format(ResourceStrings.AddNamesPopupPage_HintPlayer, (i + 1)),
                        NameChanged = OnPlayerNameChanged,
                        BumpersChanged = OnBumpersChanged
                    });
                }
            }
            else
            {
                Players.Add(new PlayerModel
                {
                    Hint = string.Format(ResourceStrings.AddNamesPopupPage_HintPlayer, 1),
                    NameChanged = OnPlayerNameChanged,
                    BumpersChanged = OnBumpersChanged
                });
            }

            // Only rows with a name count. For example, names "Ann", "" and "Bo" give 2.
            RegisteredPeopleCount = GetAddedPlayers().Count;
        }

        public ICommand AddPlayerCommand => new Command(OnAddPlayerCommand);

        public ICommand SaveCommand => new Command(async () => await OnSaveCommand());

        /// <summary>
        /// Set to true by adding a row or by name and bumper callbacks, and set back to false only
        /// after a successful save.
        /// </summary>
        public bool HasUnsavedChanges { get; set; }

        public BowlingLaneModel Lane
        {
            get => _Lane;
            set => SetField(ref _Lane, value);
        }

        public DateTime StartTime
        {
            get => _StartTime;
            set => SetField(ref _StartTime, value);
        }

        public int RegisteredPeopleCount
        {
            get => _RegisteredPeopleCount;
            set => SetField(ref _RegisteredPeopleCount, value);
        }

        public ObservableCollection<PlayerModel> Players
        {
            get => _Players;
            // IsAddPlayerEnable depends on this collection, so replacing the collection must also
            // refresh that property.
            set => SetField(ref _Players, value)
                .Notify(nameof(IsAddPlayerEnable));
        }
        public bool IsAddPlayerEnable => Players.Count < _PlayerCountPerLane;

        private void OnAddPlayerCommand()
        {
            HasUnsavedChanges = true;
            // The hint number is taken before the row is added, so with two rows the new row is
            // hinted as player 3.
            Players.Add(new PlayerModel
            {
                Hint = string.Format(ResourceStrings.AddNamesPopupPage_HintPlayer, Players.Count + 1),
                NameChanged = OnPlayerNameChanged,
                BumpersChanged = OnBumpersChanged
            });
            // Adding to the collection does not raise a change for the Players property. Without
            // this line the add button's enabled state would stay stale after the limit is
            // reached.
            OnPropertyChanged(nameof(IsAddPlayerEnable));
        }

        private async Task OnSaveCommand()
        {
            WorkStart(ResourceStrings.AddNamesPopupPage_SavePlayers);

            // Rows with no name are left out, and each saved player is tagged with the current
            // lane's id.
            var players = GetAddedPlayers().Select(x => new Player
            {
                LaneId = Lane.Id,
                Name = x.Name,
                Bumpers = x.IsBumpersOn,
            }).ToList();

            var result = await TinyIoCContainer.Current.Resolve<IPlayerService>()
                .SavePlayers(_ReservationId, Lane.Id, players);
            // A result with no Response counts as a failure.
            if (result.Response?.IsSuccessStatusCode ?? false)
            {
                // The callback and the pop run only on success. On failure the page stays open
                // with its edits, still unsaved.
                HasUnsavedChanges = false;
                _SaveAction?.Invoke(Lane, GetAddedPlayers());
                // Popping only happens when the main page is a MainPage, and its Detail is assumed
                // to be a NavigationPage.
                if (Application.Current.MainPage is MainPage mainPage)
                {
                    await ((NavigationPage)mainPage.Detail).PopAsync();
                }
            }
            else
            {
                ShowErrorToast(ResourceStrings.AddNamesPopupPage_SaveFailed);
            }

            // Pairs with the WorkStart call above and runs after either branch.
            WorkEnded();
        }

        private List<PlayerModel> GetAddedPlayers()
        {
            // Null and empty names are excluded, but a name made only of spaces still counts as a
            // player.
            return Players.Where(x => !string.IsNullOrEmpty(x.Name)).ToList();
        }

        public void OnPlayerNameChanged()
        {
            // Recounted on every name edit, so clearing a name lowers the count right away.
            RegisteredPeopleCount = GetAddedPlayers().Count;
            HasUnsavedChanges = true;
        }

        public void OnBumpersChanged()
        {
            HasUnsavedChanges = true;
        }
    }
}
